/*
 * Fills a role purchase window from a shop entry. Role stats come from game data by the entry's
 * index, and the cost shown comes from a CardAttribute built on the role's card with 1 as its
 * first argument. Price, icon and buy action are copied from the entry itself.
 */
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class RoleBuyWindow : Window<ProductRoleUI>
{
	[SerializeField] private Image roleImage;
	[SerializeField] private Text nameText;
	[SerializeField] private Text priceText;
	[SerializeField] private Text speedText;
	[SerializeField] private Text toughnessText;
	[SerializeField] private Text cdText;
	[SerializeField] private Text sizeText;
	[SerializeField] private Button buyButton;

	protected override void SetContent(ProductRoleUI productUI)
	{
		var roleData = GameDefination.GameData.Role[productUI.index];
		var cardData = GameDefination.GameData.GetCardData(roleData.ctype, roleData.cid);
		var cardAttribute = new CardAttribute(1, cardData);

		// Clicking buy calls the entry's Transaction.
		buyButton.onClick.AddListener(productUI.Transaction);
		buyButton.image.sprite = productUI.priceImage.sprite;
		roleImage.sprite = productUI.imageIcon.sprite;
		priceText.gameObject.SetActive(productUI.priceText.IsActive());
		priceText.text = productUI.priceText.text;
		nameText.text = roleData.name;
		speedText.text = roleData.speed.ToString();
		toughnessText.text = roleData.toughness.ToString();
		cdText.text = cardAttribute.EpCost.ToString();
		// Sizes 1 to 3 map to S, M and L; any other value shows a question mark.
		switch (roleData.size)
		{
			case 1:
				sizeText.text = "S";
				break;
			case 2:
				sizeText.text = "M";
				break;
			case 3:
				sizeText.text = "L";
				break;
			default:
				sizeText.text = "?";
				break;
		}
	}
}
