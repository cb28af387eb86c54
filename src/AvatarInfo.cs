/*
 * Shows the player's nickname, level, role icon and coin count. Awake subscribes to the four
 * server change events so that later updates reach the matching setters. Start then fills every
 * field once from the current player, and OnDestroy removes the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AvatarInfo : MonoBehaviour {

    public Text NameText;
    public Text LevelText;
    public Image UserIcon;
    public Text CoinAmount;

    private void Awake()
    {
        KBEngine.Event.registerOut("set_nickname", this, "SetNickName");
        KBEngine.Event.registerOut("set_coin", this, "SetCoin");
        KBEngine.Event.registerOut("set_level", this, "SetLevel");
        KBEngine.Event.registerOut("set_mainRole", this, "SetMainRole");
    }
	
    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

	// Use this for initialization
	void Start () {
        KBEngine.LobbyAvatar avatar = KBEngine.KBEngineApp.app.player() as KBEngine.LobbyAvatar;
        SetNickName(avatar.Nickname);
        SetLevel(avatar.Level);
        SetMainRole(avatar.MainRole);
        SetCoin(avatar.Coin);
	}

    void SetLevel(byte level)
    {
        LevelText.text = "LEVEL " + level;
    }

    void SetNickName(string name)
    {
        NameText.text = name;
    }

    void SetMainRole(KBEngine.Role mainRole)
    {
        // The icon is the sprite named "avatar" in the role's resource.
        Sprite icon = mainRole.resource.Load<Sprite>("avatar");
        UserIcon.sprite = icon;
        Transform face = UserIcon.transform.parent;
        // Stopping a running punch and resetting the scale keeps quick successive role changes
        // from leaving the frame at a drifted size.
        face.DOKill();
        face.localScale = Vector3.one;
        face.DOPunchScale(new Vector3(0.1f, 0.1f), 0.4f, 10);
    }

	public void SetCoin(uint coin)
	{
		// The count starts from the number currently shown, so the text must already hold an
		// integer. If a count is cut off midway, the next one resumes from the figure on screen.
		int shownCoin = int.Parse(CoinAmount.text);
		int targetCoin = System.Convert.ToInt32(coin);
		// Each coin of difference adds 0.05 s, capped at 0.5 s. Going from 100 to 104 takes 0.2 s;
		// going from 100 to 200 takes 0.5 s.
		float duration = Mathf.Clamp(Mathf.Abs(targetCoin - shownCoin) * 0.05f, 0, 0.5F);
		// An earlier count still running stops, so the last amount is the one left shown.
		CoinAmount.DOKill();
		// SetTarget(CoinAmount) ties the tween to the text, which is what lets the DOKill above
		// find it.
		DOTween.To(() => shownCoin, x => CoinAmount.text = x.ToString(), targetCoin, duration).SetEase(Ease.Linear).SetTarget(CoinAmount);
	}
}
