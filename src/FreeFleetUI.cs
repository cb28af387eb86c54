/*
 * Shows the free fleet chest as a countdown while its time lies ahead and a reward state once it
 * is reached, with no key condition. Awake caches the player and subscribes to set_freeFleetTime,
 * and both Start and that event call SetFreeFleetTime. CountdownText reschedules itself each
 * second with Invoke and calls SetFreeFleetTime again at expiry. A click opens the cooldown window
 * while counting, or requests the fleet when it is due.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KBEngine;
using System.Linq;
using System;

public class FreeFleetUI : MonoBehaviour, IPointerClickHandler {

    private LobbyAvatar avatar;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Text timeText;

    private Fleet FreeFleet
    {
        get
        {
            return avatar.freeFleet;
        }
    }

    public double DeltaTime
    {
        get
        {
            return FreeFleet.Time - ServerTime.Tick;
        }
    }

    private void Awake()
    {
        avatar = KBEngine.KBEngineApp.app.player() as LobbyAvatar;
        KBEngine.Event.registerOut("set_freeFleetTime", this, "SetFreeFleetTime");
    }

    private void Start()
    {
        SetFreeFleetTime(avatar.freeFleet);
    }

    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    private void SetFreeFleetTime(Fleet fleet)
    {
        if (fleet.Time <= ServerTime.Tick)
        {
            anim.SetTrigger("Reward");
            timeText.text = "打開!";
            // Stops any pending tick, since the timer has finished.
            CancelInvoke();
        }
        else
        {
            anim.SetTrigger("Countdown");
            CountdownText();
        }
    }

    private void CountdownText()
    {
        // The fleet is read before the check, so at expiry SetFreeFleetTime gets the object read
        // at the start of this tick.
        Fleet fleet = FreeFleet;
        if (DeltaTime > 0)
        {
            TimeSpan timeLeft = TimeSpan.FromSeconds(DeltaTime);

            string day = timeLeft.Days >= 1 ? string.Format("{0:D1}天", timeLeft.Days) : string.Empty;
            string hours = timeLeft.Hours >= 1 ? string.Format("{0:D1}小時", timeLeft.Hours) : string.Empty;
            string minutes = timeLeft.Minutes >= 1 ? string.Format("{0:D1}分鐘", timeLeft.Minutes) : string.Empty;
            string seconds = string.Format("{0:D1}秒", timeLeft.Seconds);

            var times = new string[] { day, hours, minutes, seconds };
            // Same display as the merchant fleet: leading empty units are dropped and at most two
            // parts are shown.
            times = times.SkipWhile(t => string.IsNullOrEmpty(t)).ToArray();
            if (times.Length > 1)
            {
                timeText.text = string.Format("{0}{1}", times[0], times[1]);
            }
            else
            {
                timeText.text = string.Format("{0}", times[0]);
            }

            Invoke("CountdownText", 1f);
        }
        else
        {
            SetFreeFleetTime(fleet);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Fleet fleet = FreeFleet;
        // Only the remaining time decides between the window and the request.
        if (DeltaTime > 0)
        {
            var popUpManager = GameObject.FindGameObjectWithTag("PopUpCanvas").GetComponent<PopUpManager>();
            popUpManager.ShowWindow<ChestCooldownWindow, Fleet>(fleet);
        }
        else
        {
            avatar.ReqFreeFleet();
        }
    }
}
