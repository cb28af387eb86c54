/*
 * Shows one leaderboard row for a single GameAvatar. Start styles the row when it is the local
 * player's and sets the name and crown, and Update polls Score each frame. The set_hasTreasure
 * event, subscribed in Awake and dropped in OnDestroy, shows or hides the crown.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using KBEngine;

public class AvatarRank : MonoBehaviour
{
	public Image fillImage;
	public GameAvatar avatar;
	public Transform crowIcon;
	public GameObject Background;
	public Text nickname;
	public Text score;
	public int prevScore;

	void Awake ()
	{
		KBEngine.Event.registerOut ("set_hasTreasure", this, "SetHasTreasure");
	}

	void OnDestroy ()
	{
		KBEngine.Event.deregisterOut (this);
	}

	void Start ()
	{
		if (avatar.isPlayer ()) {
			nickname.color = new Color (1f, 0.7764706f, 0.34117648f);
			nickname.fontSize = 34;
			Background.SetActive (true);
		}
		nickname.text = avatar.nickname;
		SetHasTreasure (avatar);
	}

	void Update ()
	{
		int newScore = Mathf.FloorToInt (avatar.Score / 6);
		fillImage.fillAmount = avatar.Score % 6 / 6;
		// The text update and punch run only when the score divided by 6 changes; DOKill plus the
		// scale reset stop overlapping punches from compounding.
		if (prevScore != newScore) {
			prevScore = newScore;
			score.text = newScore.ToString ();
			score.transform.DOKill ();
			score.transform.localScale = Vector3.one;
			score.transform.DOPunchScale (new Vector3 (0.3f, 0.3f), 0.3f, 10, 1f);
		}
	}

	void SetHasTreasure (GameAvatar avatar)
	{
		// The event is raised for any avatar, so each row ignores all but its own.
		if (this.avatar == avatar) {
			if (this.avatar.hasTreasure) {
				crowIcon.gameObject.SetActive (true);
				crowIcon.localScale = Vector3.one;
				crowIcon.DOPunchScale (new Vector3 (0.3f, 0.3f), 0.3f, 10, 1f);
			} else {
				crowIcon.gameObject.SetActive (false);
			}
		}
	}
}
