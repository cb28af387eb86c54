/*
 * Shows a fleet's chest and the countdown until the fleet finishes. SetContent stores the fleet,
 * fills the chest block, sets the hint and ad button, and starts TimeUpdate. TimeUpdate redraws
 * the remaining time each second until DeltaTime is no longer positive, then switches to the
 * completed look. "set_freeFleetTime" and "set_merchantFleet" rerun SetFleetUI, which ignores any
 * fleet but the one shown. A rewarded ad goes from ShowAdervertise to HandleShowResult, which asks
 * the player avatar to speed up the free or the merchant fleet.
 */
using KBEngine;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ChestCooldownWindow : Window<KBEngine.Fleet>
{
    [SerializeField] Text fleetName;
    [SerializeField] Image fleetImage;
    [SerializeField] Text totalCard;
    [SerializeField] Text bottomRarity2Card;
    [SerializeField] Text bottomRarity3Card;
    [SerializeField] Button adButton;
    [SerializeField] Animator anim;
    [SerializeField] Text timeText;
    [SerializeField] Text hintText;
    Fleet fleet;
    /// <summary>
    /// This is recomputed on every read. TimeUpdate treats it as seconds, and it is positive while
    /// the fleet is still running. It reads fleet, so SetContent must have set that first.
    /// </summary>
    double DeltaTime { get { return fleet.Time - ServerTime.Tick; } }
    private void Awake()
    {
        // Both events lead to SetFleetUI. Its reference check keeps updates for the other fleet
        // from changing this window.
        KBEngine.Event.registerOut("set_freeFleetTime", this, "SetFleetUI");
        KBEngine.Event.registerOut("set_merchantFleet", this, "SetFleetUI");
    }

    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    protected override void SetContent(Fleet fleet)
    {
        this.fleet = fleet;
        SetChestUI(fleet.Chest);
        SetFleetUI(fleet);
        // The coroutine starts after fleet is set, because its loop reads DeltaTime.
        StartCoroutine(TimeUpdate());
    }
    /// <summary>
    /// 設定計時相關的介面元素
    /// </summary>
    /// <param name="fleet">垂釣或商店艦隊</param>
    private void SetFleetUI(Fleet fleet)
    {
        // The other fleet's changes are not this window's.
        if (fleet != this.fleet)
            return;
        if (DeltaTime > 0)
            SetUnCompeteUI(fleet);
        else
            SetCompleteUI(fleet);
    }
    /// <summary>
    /// 設定未完成時相關的介面元素
    /// </summary>
    /// <param name="fleet">垂釣或商店艦隊</param>
    private void SetUnCompeteUI(Fleet fleet)
    {
        // AdAmount counts the ad speed-ups left. The button is shown only while at least one
        // remains.
        if (fleet.AdAmount > 0)
        {
            adButton.gameObject.SetActive(true);
            hintText.text = "觀看廣告免費加速30分鐘!";
        }
        else
        {
            adButton.gameObject.SetActive(false);
            hintText.text = "免費加速次數已用盡!";
        }
    }
    /// <summary>
    /// 設定完成時相關的介面元素
    /// </summary>
    /// <param name="fleet">垂釣或商店艦隊</param>
    private void SetCompleteUI(Fleet fleet)
    {
        // A finished fleet needs no speed-up, so the ad button is hidden.
        adButton.gameObject.SetActive(false);
        LobbyAvatar player = KBEngineApp.app.player() as LobbyAvatar;
        //同商店艦隊
        if (fleet == player.merchantFleet)
        {
            hintText.text = "對戰中累計5分可兌換箱子!";
            timeText.text = string.Format("{0}/{1}", Mathf.Min(fleet.KeyAmount,fleet.UnlockAmount), fleet.UnlockAmount);
        }
        else
        {
            hintText.text = "完成!";
        }
    }
    /// <summary>
    /// 設定箱子相關的UI
    /// </summary>
    /// <param name="chest">所屬箱子</param>
    private void SetChestUI(Chest chest)
    {
        fleetName.text = chest.Name;
        fleetImage.sprite = chest.IconSprite;
        totalCard.text = "x" + chest.CardAmount.ToString();
        // The counts of rarer cards are the card total divided by each rate, floored. With 20
        // cards, RareRate 10 and SuperRate 50, the rare line reads "x2" and the super-rare line's
        // parent is hidden. Fewer than one rare card hides the ancestor three levels above the
        // rare text instead.
        if (Mathf.Floor(chest.CardAmount / chest.RareRate) >= 1)
        {
            bottomRarity2Card.text = "x" + Mathf.FloorToInt(chest.CardAmount / chest.RareRate).ToString();
            if (Mathf.Floor(chest.CardAmount / chest.SuperRate) >= 1)
            {
                bottomRarity3Card.text = Mathf.FloorToInt(chest.CardAmount / chest.SuperRate).ToString();
            }
            else
                bottomRarity3Card.transform.parent.gameObject.SetActive(false);
        }
        else
            bottomRarity2Card.transform.parent.parent.parent.gameObject.SetActive(false);

    }
    /// <summary>
    /// 時間更新
    /// </summary>
    private IEnumerator TimeUpdate()
    {
        // The animator gets "Countdown" when the loop starts and "Ready" when it ends.
        anim.SetTrigger("Countdown");
        while (DeltaTime > 0)
        {
            // FromSeconds takes the double directly, so fractions of a second fall into the
            // Milliseconds part, which is not shown.
            var timeSpan = TimeSpan.FromSeconds(DeltaTime);
            var dayStr = timeSpan.Days >= 1 ? string.Format("{0:D1}天", timeSpan.Days) : string.Empty;
            var hourStr = timeSpan.Hours >= 1 ? string.Format("{0:D1}小時", timeSpan.Hours) : string.Empty;
            var minsStr = timeSpan.Minutes >= 1 ? string.Format("{0:D1}分鐘", timeSpan.Minutes) : string.Empty;
            var secStr = string.Format("{0:D1}秒", timeSpan.Seconds);
            string[] strs = new string[] { dayStr, hourStr, minsStr, secStr };
            // Empty units are dropped so only the two largest nonzero units show, e.g. 3700
            // seconds reads as 1小時1分鐘 and 3605 as 1小時5秒; seconds are always present, so the
            // array never ends up empty.
            strs = strs.Where(str => !string.IsNullOrEmpty(str)).ToArray();
            if (strs.Length > 1)
                timeText.text = string.Format("{0}{1}", strs[0], strs[1]);
            else
                timeText.text = string.Format("{0}", strs[0]);
            // The text refreshes once a second, so the countdown can lag the true time by up to a
            // second.
            yield return new WaitForSeconds(1f);
        }
        anim.SetTrigger("Ready");
        // The completed look is set here as soon as the timer runs out, without waiting for a
        // fleet event.
        SetCompleteUI(fleet);
    }
    /// <summary>
    /// 播放獎勵廣告以加速艦隊
    /// </summary>
    public void ShowAdervertise()
    {
        // While an ad plays, the button is disabled to block a second show, and HandleShowResult
        // enables it again. With no ad ready, it stays usable and a hint is shown.
        if (Advertisement.IsReady())
        {
            adButton.interactable = false;
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            adButton.interactable = true;
            hintText.text = "目前沒有廣告提供商，請稍後再試!";
        }

    }

    private void HandleShowResult(ShowResult result)
    {
        // Only a fully watched ad sends the speed-up request. A skipped or failed ad puts the
        // result's enum name in the hint.
        if (result == ShowResult.Finished)
        {
            LobbyAvatar player = KBEngineApp.app.player() as LobbyAvatar;
            // Any fleet other than the player's free fleet is treated as the merchant fleet.
            if (fleet == player.freeFleet)
                player.ReqFreeFleetAd();
            else
                player.ReqMerchantFleetAd();
        }
        else
            hintText.text = result.ToString();
        adButton.interactable = true;
    }
}
