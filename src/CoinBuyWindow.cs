/*
 * Fills a coin purchase dialog from a ProductUI: price, amount, icon and provided sprite. The buy
 * button calls that product's Transaction.
 */
using DG.Tweening;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class CoinBuyWindow : Window<ProductUI>
{
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text amountText;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Image provideImage;
    [SerializeField]
    private Button buyButton;
    protected override void SetContent(ProductUI productUI)
    {
        buyButton.onClick.AddListener(productUI.Transaction);
        priceText.text = productUI.coinPrice.ToString();
        amountText.text = productUI.amount.ToString();
        iconImage.sprite = productUI.imageIcon.sprite;
        provideImage.sprite = productUI.provideSprite;
    }

}
