/*
 * Base for a shop slot: it holds the item, its index and price, handles press feedback and
 * long-press timing, and receives Unity IAP purchase callbacks. SetShopItem stores the item and
 * then calls the overridable RefreshProduct; card and role slots override Transaction,
 * LongPressEvent and ClickEvent. Pointer-down plays a press tween and starts a 0.3 second timer
 * that fires LongPressEvent unless pointer-up stops it first. A completed IAP purchase saves its
 * receipt under a key built from the slot index and, once validated locally, sends it to the
 * server.
 */
using DG.Tweening;
using KBEngine;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

[RequireComponent(typeof(DOTweenAnimation))]
public class ProductUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [Header("Product Information")]
    public ShopItem shopItem;
    public ShopAvatar.ShopType purchaseType;
    public int index;
    public int coinPrice;
    public int amount;
    public Sprite provideSprite;

    [Header("Product Appearance")]
    public Image imageIcon;
    public Text priceText;

    /// <summary>
    /// Static, so one long-press timer is shared by all slots, and a press elsewhere starts no new
    /// timer while one is pending.
    /// </summary>
    static Coroutine LPCoroutine;

    public virtual void SetShopItem(ShopItem shopItem, int index)
    {
        this.index = index;
        this.shopItem = shopItem;
        this.RefreshProduct();
    }

    protected virtual void RefreshProduct()
    {
        // Shows whatever coinPrice already holds, such as an inspector value; nothing here sets
        // it.
        priceText.text = coinPrice.ToString();
        imageIcon.sprite = shopItem.productResource.Icon;
    }

    public virtual void Transaction()
    {
        ShopAvatar shopAvatar = KBEngineApp.app.player() as ShopAvatar;
        LobbyAvatar lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;

        if (lobbyAvatar.Coin < coinPrice)
            KBEngine.Event.fireOut( "ShowPrompt", "金幣不足!");
        else
            shopAvatar.ReqTrade(purchaseType, Convert.ToByte(index));
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Relies on DOTweenAnimation components with the ids down and exit; pausing first stops
        // the running tween before the next one restarts from its beginning.
        this.GetComponent<DOTweenAnimation>().DOPause();
        this.GetComponent<DOTweenAnimation>().DORestartById("down");

        if(LPCoroutine == null)
            LPCoroutine = StartCoroutine(TryLongPress());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.GetComponent<DOTweenAnimation>().DOPause();
        this.GetComponent<DOTweenAnimation>().DORestartById("exit");

        if (LPCoroutine != null)
        {
            // Releasing within 0.3 seconds stops the timer before LongPressEvent runs.
            StopCoroutine(LPCoroutine);
            LPCoroutine = null;
        }
    }

    // A slot disabled while pressed gets no pointer-up; its timer stops with it.
    void OnDisable()
    {
        LPCoroutine = null;
    }

    IEnumerator TryLongPress()
    {
        yield return new WaitForSeconds(0.3f);
        this.LongPressEvent();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        this.ClickEvent();
    }

    #region Unity IAP Callback

    public void IAPPurchaseComplete(Product product)
    {
        var shopAvatar = KBEngineApp.app.player() as ShopAvatar;

        // Saved before validation, so ShopPage can resend receipts for indices 0 to 2 on start; it
        // deletes one when the server fires OnRemoveReceipt with it.
        PlayerPrefs.SetString(string.Format("Transaction:{0}", this.index), product.receipt);

        // Only receipts that pass local validation reach the server; a failed one stays saved.
        if (ValidateTransaction(product.receipt))
            shopAvatar.ReqReceipt(product.receipt, Convert.ToByte(index));

        Debug.LogFormat("OnPurchaseComplete: Product: '{0}'", product.definition.storeSpecificId);
    }

    bool ValidateTransaction(string receipt)
    {
        bool TransactionValid = true;

        // Checks the receipt locally against the Google Play and Apple tangle data and the app
        // identifier; Validate throws IAPSecurityException on failure, which turns the result
        // false.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            TransactionValid = false;
        }
        return TransactionValid;
    }

    public void IAPPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user.
        Debug.LogErrorFormat("OnPurchaseFailed: Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
    }

    #endregion

    /// <summary>
    /// Empty hooks, so slots without details ignore presses.
    /// </summary>
    public virtual void LongPressEvent() { }

    public virtual void ClickEvent() { }

}
