using KBEngine;
using UnityEngine;
using UnityEngine.UI;

public class CardBuyWindow : Window<ProductCardUI>
{
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private Image rarityImage;
    [SerializeField]
    private Button buyButton;

    protected override void SetContent(ProductCardUI productUI)
    {
        buyButton.onClick.AddListener(productUI.Transaction);
        // The price mirrors the product slot: the Coin requirement, "交換" for an exchange, and
        // hidden when sold out.
        priceText.gameObject.SetActive(productUI.priceText.IsActive());
        priceText.text = productUI.priceText.text;
        nameText.text = productUI.shopItem.productResource.Name;
        iconImage.sprite = productUI.imageIcon.sprite;
        rarityImage.sprite = productUI.rarityImage.sprite;
    }
}
