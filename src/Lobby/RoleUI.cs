/*
 * Shows the player's main role: portrait, name, size letter, speed, toughness and the linked
 * card's EP cost. It fills in from the avatar at Start, and again whenever the engine fires
 * set_mainRole while the object is enabled.
 */
namespace Lobby
{
	using UnityEngine;
	using UnityEngine.UI;

	public class RoleUI : MonoBehaviour
	{
		#region Role Attribute Elements

		[SerializeField]
		private Image imageIcon;

		[SerializeField]
		private Image smallImageIcon;

		[SerializeField]
		private Text nameText;

		[SerializeField]
		private Text sizeText;

		[SerializeField]
		private Text speedText;

		[SerializeField]
		private Text toughnessText;

		[SerializeField]
		private Text cooldownText;

		#endregion Role Attribute Elements

		public KBEngine.Role KBRole { get; private set; }

		private void OnEnable()
		{
			KBEngine.Event.registerOut("set_mainRole", this, "SetRole");
		}

		private void OnDisable()
		{
			KBEngine.Event.deregisterOut(this);
		}

		void Start ()
		{
			var avatar = KBEngine.KBEngineApp.app.player() as KBEngine.LobbyAvatar;
			// Gives the portrait its own material instance, built from the default UI shader.
			this.imageIcon.material = new Material(Shader.Find("UI/Default"));
			SetRole(avatar.MainRole);
		}

		public void SetRole(KBEngine.Role role)
		{
			this.imageIcon.sprite = role.resource.Icon;
			this.smallImageIcon.sprite = role.resource.Icon;
			this.nameText.text = role.resource.Name;
			// Sizes 1 to 3 map to S, M and L. Any other value leaves the previous text.
			switch (role.attribute.Size)
			{
			case 1:
				this.sizeText.text = "S";
				break;
			case 2:
				this.sizeText.text = "M";
				break;
			case 3:
				this.sizeText.text = "L";
				break;
			}
			this.speedText.text = role.attribute.Speed.ToString();
			this.toughnessText.text = role.attribute.Toughness.ToString();
			this.cooldownText.text = GameDefination.GameData.GetCardData(role.CardType, role.CardId).epCost;
			this.KBRole = role;
		}

	}
}
