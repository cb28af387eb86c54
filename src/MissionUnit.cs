/*
 * Draws one mission row: progress bar, count, reward and info text. Tokens in the info text are
 * replaced by names from GameData. "UpdateMission" redraws the row only when the event's mission
 * is, by reference, the one shown. The OK button asks the MissionAvatar to complete the mission
 * only if it is already complete, and shows a prompt otherwise.
 */
using System.Text.RegularExpressions;
using GameDefination;
using KBEngine;

using UnityEngine;
using UnityEngine.UI;

public class MissionUnit : MonoBehaviour
{
    public Image amountBar;
    public Text amountText;
    public Text infoText;
    public Image awardIcon;
    public Text awardAmountText;
    public Mission KBMission { get; private set; }


    [Header("Prefab")]
    public Sprite fullBarSprite;

    private void Awake()
    {
        KBEngine.Event.registerOut("UpdateMission", this, "OnMissionUpdate");
    }
    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }
    private void OnMissionUpdate(Mission mission)
    {
        if (KBMission == mission)
            SetMission(mission);
    }


    public void SetMission(Mission mission)
    {
        KBMission = mission;
        // The float cast keeps the fraction: 2 of 5 gives 0.4.
        amountBar.fillAmount = (float)KBMission.amount / KBMission.frequency;
        if (KBMission.IsComplete)
        {
            amountBar.sprite = fullBarSprite;
            // A complete mission shows its target on both sides, so any surplus still reads as "5
            // / 5".
            amountText.text = string.Format("{0} / {0}", KBMission.frequency);
        }
        else
            amountText.text = string.Format("{0} / {1}", KBMission.amount, KBMission.frequency);
        awardIcon.sprite = mission.awardResource.Icon;
        awardAmountText.text = mission.awardAmount.ToString();

        // This matches tokens such as {"role":3}, a quoted word key and a number. "Win with
        // {"role":3}" becomes "Win with " plus GameData.Role[3].name.
        Regex reg = new Regex(@"{\""(\w*)\"":(\d*)}", RegexOptions.IgnoreCase);
        Match match = reg.Match(mission.info);
        infoText.text = mission.info;
        while (match.Success)
        {
            var sub = match.Groups[0].ToString();
            string type = match.Groups[1].ToString().ToLower();
            // \d* also matches no digits, and int.Parse rejects that with FormatException.
            int id = int.Parse(match.Groups[2].ToString());
            // Matches come from the original info while replacements go into the text, so the
            // match is advanced before the switch. Replace swaps every copy of the token at once.
            // An unknown key leaves the token as written.
            match = match.NextMatch();

            switch (type)
            {
                case "role":
                    infoText.text = infoText.text.Replace(sub, GameData.Role[id].name);
                    break;
                case "item":
                    infoText.text = infoText.text.Replace(sub, GameData.Item[id].name);
                    break;
                case "spell":
                    infoText.text = infoText.text.Replace(sub, GameData.Spell[id].name);
                    break;
                default:
                    break;
            }
        }
    }

    public void OKButtonClick()
    {
        // The completion request is sent with the mission's id through the player cast to
        // MissionAvatar.
        if (KBMission.IsComplete)
        {
            MissionAvatar avatar = KBEngineApp.app.player() as MissionAvatar;
            avatar.ReqCompleteMission(KBMission.id);
        }
        else
            KBEngine.Event.fireOut("ShowPrompt", "任務尚未完成!");
    }
}
