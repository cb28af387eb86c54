/*
 * Fills the card shop's two rows of product slots from the shop avatar's trade lists and keeps a
 * refresh countdown label up to date. Awake caches the player entity as a ShopAvatar, and Start
 * copies each list entry into the slot of the same index. The CountDown coroutine, started on each
 * enable, ticks once a second and compares the shop's update time with the server clock. Once that
 * time has passed, it asks the server to update the shop every second until the update time moves
 * ahead.
 */
using DG.Tweening;
using KBEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class CardShop : MonoBehaviour
{
    private ShopAvatar _shopAvatar;

    public Text RefreshTimeText;

    [SerializeField]
    private ProductCardUI[] CardProduct;

    [SerializeField]
    private ProductCardUI[] ExchangeProduct;

    /// <summary>
    /// Time left until the shop refresh, which CountDown treats as seconds; zero or negative means
    /// the refresh is due.
    /// </summary>
    public double DeltaTime
    {
        get { return _shopAvatar.CardShopUpdateTime - ServerTime.Tick; }
    }

    private void Awake()
    {
        _shopAvatar = KBEngineApp.app.player() as ShopAvatar;
    }

    private void Start()
    {
        var CardShopItems = _shopAvatar.TradeList[ShopAvatar.ShopType.BuyCard];
        // Assumes CardProduct and ExchangeProduct have at least as many slots as the server sends items.
        for (var i = 0; i < CardShopItems.Count; i++)
        {
            // The loop index doubles as the slot's trade index, which ProductCardUI sends with
            // trade requests and matches against OnTrade events.
            CardProduct[i].SetShopItem(CardShopItems[i], i);
        }
        var ExchangeItems = _shopAvatar.TradeList[ShopAvatar.ShopType.ExchangeCard];
        for (var i = 0; i < ExchangeItems.Count; i++)
        {
            ExchangeProduct[i].SetShopItem(ExchangeItems[i], i);
        }
    }

    private void OnEnable()
    {
        this.StartCoroutine(CountDown());
    }

    IEnumerator CountDown()
    {
        while (true)
        {
            if (DeltaTime > 0)
            {
                var timeLeft = TimeSpan.FromSeconds(DeltaTime);
                // TimeSpan splits the seconds into parts, e.g. 90061 seconds gives 1 day, 1 hour,
                // 1 minute and 1 second; days, hours and minutes under one become empty strings,
                // while seconds are always present.
                string day = (timeLeft.Days >= 1) ? string.Format("{0:D1}天", timeLeft.Days) : string.Empty;
                string hours = (timeLeft.Hours >= 1) ? string.Format("{0:D1}小時", timeLeft.Hours) : string.Empty;
                string minutes = (timeLeft.Minutes >= 1) ? string.Format("{0:D1}分鐘", timeLeft.Minutes) : string.Empty;
                string seconds = string.Format("{0:D1}秒", timeLeft.Seconds);

                string[] str = { day, hours, minutes, seconds };
                // Empty units are dropped so the text shows the two largest units present,
                // e.g. 3725 seconds gives "1小時2分鐘後更新" and 3605 seconds "1小時5秒後更新".
                str = str.Where(x => !string.IsNullOrEmpty(x)).ToArray<string>();
                // With only seconds left, e.g. 42, one element remains and the single-unit format
                // is used.
                if (str.Length > 1)
                    RefreshTimeText.text = string.Format("{0}{1}後更新", str[0], str[1]);
                else
                    RefreshTimeText.text = string.Format("{0}後更新", str[0]);

            }
            else
            {
                // Sent again on each tick while the time stays due, because nothing here waits for
                // the reply.
                _shopAvatar.ReqUpdateCardShop();
            }
            yield return new WaitForSeconds(1f);
        }
    }
}
