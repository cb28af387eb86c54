/*
 * Lets the player pick a nickname, checks it locally, sends it to the server and closes when the
 * set_nickname event reports the change.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class NameWindow : Window
{
	public Text inputText;
	public Text stateText;
	public Image windowImage;

	private void Awake()
	{
		KBEngine.Event.registerOut("set_nickname", this, "NickNameChangeEvent");
	}

	private void OnDestroy()
	{
		KBEngine.Event.deregisterOut(this);
	}

	private void NickNameChangeEvent(object old)
	{
		Close();
	}

	public void OnConfirm()
	{
		var player = KBEngineApp.app.player() as LobbyAvatar;
		// Accepts 2 to 8 characters. The first must be a Latin letter or a CJK ideograph, and the
		// rest may also be digits. For example, "a1" passes and "1a" fails.
		var regex = new Regex("^[a-zA-Z\u4e00-\u9fa5][a-zA-Z0-9\u4e00-\u9fa5]{1,7}$");
		if (regex.IsMatch(inputText.text))
		{
			stateText.text = "等待伺服器確認";
			player.ReqChangeNickname(inputText.text);
		}
		else
		{
			stateText.text = "名稱需中英數2~8個字，且首字不為數字。";
		}
	}
}
