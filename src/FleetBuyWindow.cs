/*
 * Fills a fleet purchase dialog. The buy button calls the product's Transaction, and the chest
 * block is filled from the chest whose id is the product index plus 5.
 */
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
public class FleetBuyWindow : Window<ProductUI>
{

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private Text fleetName;
    [SerializeField]
    private Image fleetImage;
    [SerializeField]
    private Text totalCard;
    [SerializeField]
    private Text bottomRarity2Card;
    [SerializeField]
    private Text bottomRarity3Card;


    protected override void SetContent(ProductUI productUI)
    {
        buyButton.onClick.AddListener(productUI.Transaction);
        priceText.text = productUI.coinPrice.ToString();
        // For example, index 0 looks up chest 5. Convert.ToByte throws OverflowException if index
        // + 5 falls outside 0–255.
        SetChestInfo(Chest.GetChest(System.Convert.ToByte(productUI.index + 5)));
    }

    private void SetChestInfo(Chest chest)
    {
        fleetName.text = chest.Name;
        fleetImage.sprite = chest.IconSprite;
        totalCard.text = "x" + chest.CardAmount.ToString();
        // This uses the same floored-rate layout as ChestCooldownWindow.SetChestUI. A ratio below
        // one hides the whole rarer-card block; otherwise only a missing super-rare count hides
        // its line.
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
}
