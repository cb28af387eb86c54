/*
 * Lobby shop page that animates its product slots in and resends saved in-app purchase receipts.
 * On start, all ProductUI children are scaled to zero, and receipts that ProductUI saved under
 * Transaction:0 to Transaction:2 are validated again and resent. The server's OnRemoveReceipt
 * event deletes each saved key whose receipt matches. PageAwake grows every slot back to full
 * size.
 */
using KBEngine;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using DG.Tweening;

public class ShopPage : LobbyPage
{
    
    #region Unity Event

    void Awake()
    {
        KBEngine.Event.registerOut("OnRemoveReceipt", this, "OnRemoveReceipt");
    }

    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    private void Start()
    {
        this.SetAllProductScaleToZero();
        this.RestoreAllReceipt();
    }

    #endregion

    void OnRemoveReceipt(string receipt)
    {
        // Scans only slot indices 0 to 2, matching the keys ProductUI writes; each key holding
        // this exact receipt is deleted.
        for (int i = 0; i < 3; i++)
        {
            string k = string.Format("Transaction:{0}", i);
            if (PlayerPrefs.HasKey(k) && PlayerPrefs.GetString(k).Equals(receipt))
            {
                PlayerPrefs.DeleteKey(k);
            }
        }
    }

    void RestoreAllReceipt()
    {
        var shopAvatar = KBEngineApp.app.player() as ShopAvatar;

        for (int i = 0; i < 3; i++)
        {
            string k = string.Format("Transaction:{0}", i);
            if (PlayerPrefs.HasKey(k))
            {
                // Recovers the slot index from the key, e.g. Transaction:2 gives 2, and sends it
                // with the receipt.
                byte v = byte.Parse(k.Split(':')[1]);
                string receipt = PlayerPrefs.GetString(k);

                // Receipts that fail validation stay stored and are tried again on the next start.
                if (ValidateTransaction(receipt))
                    shopAvatar.ReqReceipt(receipt, v);
            }
        }
    }
    bool ValidateTransaction(string receipt)
    {
        bool TransactionValid = true;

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

    private void SetAllProductScaleToZero()
    {
        var KBProducts = base.GetComponentsInChildren<ProductUI>();
        for (int i = 0; i < KBProducts.Length; i++)
        {
            // A zero-length tween sets the scale at once, hiding the slots until PageAwake grows
            // them.
            KBProducts[i].transform.DOScale(0, 0);
        }
    }

    protected override void PageAwake()
    {
        var KBProducts = base.GetComponentsInChildren<ProductUI>();

        for (int i = 0; i < KBProducts.Length; i++)
        {
            // Random durations of 0.2 to 0.4 seconds and delays of up to 0.25 seconds stagger the
            // slots, and OutBack briefly overshoots size 1 before settling.
            var duration = Random.Range(0.2f, 0.4f);
            var delay = Random.Range(0f, 0.25f);
            KBProducts[i].transform.DOScale(1, duration).SetDelay(delay).SetEase(Ease.OutBack);
        }
    }
}
