/*
 * Shows the merchant fleet chest: a countdown while its time lies ahead, then either a reward
 * state or key progress. Awake caches the player and subscribes to set_merchantFleet, and both
 * Start and that event call SetMerchantFleet to pick the animator state. CountdownText reschedules
 * itself once a second through Invoke. When time runs out it calls SetMerchantFleet again so the
 * display switches to ready or reward. A click opens the cooldown window or asks the server for
 * the fleet.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KBEngine;
using System;
using System.Linq;


public class ExpeditionaryFleetUI : MonoBehaviour, IPointerClickHandler {

	private LobbyAvatar avatar;
    public Animator fleetAnim;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private Text timeText;

    private Fleet MerchantFleet
    {
        get
        {
            return avatar.merchantFleet;
        }
    }

    /// <summary>
    /// Time left until the fleet's time. It is positive while counting, and CountdownText reads it
    /// as seconds.
    /// </summary>
    public double DeltaTime
    {
        get
        {
            return MerchantFleet.Time - ServerTime.Tick;
        }
    }

    private void Awake()
    {
        KBEngine.Event.registerOut("set_merchantFleet", this, "SetMerchantFleet");
        avatar = KBEngine.KBEngineApp.app.player() as LobbyAvatar;
    }

    private void Start()
    {
		SetMerchantFleet(avatar.merchantFleet);
    }

    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

	private void SetMerchantFleet(KBEngine.Fleet fleet)
	{
		// The trigger name carries the fleet id; an Id of 3 fires "fleet_3".
		fleetAnim.SetTrigger("fleet_" + fleet.Id);

		if (fleet.Time <= ServerTime.Tick)
		{
            if (fleet.IsSatisfied)
            {
                anim.SetTrigger("Reward");                
                timeText.text = "打開!";
            }
            else
            {
                anim.SetTrigger("Ready");
                // Keys are capped at the unlock amount, so holding 7 keys with 5 needed shows
                // "5/5".
                timeText.text =  Mathf.Min(fleet.KeyAmount, fleet.UnlockAmount) + "/" + fleet.UnlockAmount;
            }
            
			// Stops any pending countdown tick, since the timer has finished.
			CancelInvoke();
		}
		else
		{
			anim.SetTrigger("Countdown");
			// Draws the first tick at once, and that tick schedules the following ones.
			CountdownText();
		}
	}

    private void CountdownText()
    {
        if (DeltaTime > 0)
        {
            TimeSpan timeLeft = TimeSpan.FromSeconds(DeltaTime);

            string day = timeLeft.Days >= 1 ? string.Format("{0:D1}天", timeLeft.Days) : string.Empty;
            string hours = timeLeft.Hours >= 1 ? string.Format("{0:D1}小時", timeLeft.Hours) : string.Empty;
            string minutes = timeLeft.Minutes >= 1 ? string.Format("{0:D1}分鐘", timeLeft.Minutes) : string.Empty;            
            string seconds = string.Format("{0:D1}秒", timeLeft.Seconds);

            var times = new string[] { day, hours, minutes, seconds };
            // Only leading empty units are skipped, and then the first two parts are shown. For 1
            // day, 0 hours and 5 minutes, the hours part stays as an empty second entry, so just
            // "1天" appears. For 2 h 3 min 4 s, "2小時3分鐘" appears.
            times = times.SkipWhile(t => string.IsNullOrEmpty(t)).ToArray();
            if (times.Length > 1)
            {
                timeText.text = string.Format("{0}{1}", times[0], times[1]);
            }
            else
            {
                // Under one minute only the seconds part is left.
                timeText.text = string.Format("{0}", times[0]);
            }

            Invoke("CountdownText", 1f);
        }
        else
        {
            // Rereads the avatar's current fleet so the ready or reward branch is chosen.
            SetMerchantFleet(avatar.merchantFleet);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Fleet fleet = MerchantFleet; 
        // The cooldown window opens while time remains or while the key condition is unmet; only a
        // due, satisfied fleet sends the request.
        if (DeltaTime > 0 || !fleet.IsSatisfied)
        {
            var popUpManager = GameObject.FindGameObjectWithTag("PopUpCanvas").GetComponent<PopUpManager>();
            popUpManager.ShowWindow<ChestCooldownWindow, Fleet>(fleet);
        }
        else
        {
            avatar.ReqMerchantFleet();
        }
    }
}
