/*
 * Shows a player's profile: elo, level, name, wins, avatar and favourite cards. For the local
 * player it builds a JsonData with the same keys the server reply uses, so SetAttributes serves
 * both paths. For another id it sends a request. The reply arrives through "OnGetFbidInfo", which
 * calls the Facebook Graph API for the picture and fills the fields in that call's callback.
 * GraphicsShowUp then fades the panels' children in.
 */
using System.Collections.Generic;
using KBEngine;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Linq;
using DG.Tweening;

public class FBProfileWindow : Window<string>
{
    [SerializeField] private Transform upperPanel;
    [SerializeField] private Transform bottomPanel;
    [SerializeField] Text eloText;
    [SerializeField] Text winAmountText;
    [SerializeField] Text levelText;
    [SerializeField] Text nameText;
    [SerializeField] Button iconButton;
    [SerializeField] Image[] favoriteCards;

    /// <summary>
    /// The Graph API path in OnGetFBInfoComplete uses the id from the latest SetContent.
    /// </summary>
    string userID;
    private void Awake()
    {
        KBEngine.Event.registerOut("OnGetFbidInfo", this, "OnGetFBInfoComplete");
    }
    private void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }

    protected override void SetContent(string userID)
    {
        this.userID = userID;
        LobbyAvatar lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;
        // An empty id or the player's own FBid means the local profile, which is built from the
        // avatar without a server request.
        if (string.IsNullOrEmpty(userID) || userID == lobbyAvatar.FBid)
        {
            JsonData queryData = new JsonData();
            // Values are stored as strings to match the ToString reads in SetAttributes.
            queryData["elo"] = lobbyAvatar.elo.ToString();
            queryData["level"] = lobbyAvatar.Level.ToString();
            queryData["nickname"] = lobbyAvatar.Nickname;
            queryData["winAmount"] = lobbyAvatar.WinAmount.ToString();
            queryData["mainRole"] = lobbyAvatar.MainRole.resource.id.ToString();

            SetAttributes(queryData);
            //直接由卡片介面讀取
            GameResource[] cardResource = lobbyAvatar.Cards.Where(card => card.slot > 0).Select(card => card.resource).ToArray();
            SetFavoriteCards(cardResource);
            GraphicsShowUp();
        }
        else
            lobbyAvatar.ReqGetFbidInfo(userID);
    }

    private void OnGetFBInfoComplete(string json)
    {
        JsonData jsonData = JsonMapper.ToObject<JsonData>(json);
        // The fields are filled inside the Graph API callback, so they update only after that
        // request returns.
        FB.API(userID + "/picture?height=128&width=128", HttpMethod.GET, (IGraphResult graphResult) =>
         {
             var queryData = JsonMapper.ToObject<JsonData[]>(jsonData["card"].ToJson());
             var cardResource = queryData.Select(data =>
              {
                  // type and id are parsed as bytes. Text that is not a number in 0–255 throws
                  // here.
                  var type = byte.Parse(data["type"].ToString());
                  var id = byte.Parse(data["id"].ToString());
                  return new GameResource(type, id);
              }).ToArray();

             SetAttributes(jsonData);
             SetFavoriteCards(cardResource);
             GraphicsShowUp();
         });
    }

    private void SetAttributes(JsonData attribute)
    {
        eloText.text = attribute["elo"].ToString();
        levelText.text = attribute["level"].ToString();
        nameText.text = attribute["nickname"].ToString();
        winAmountText.text = attribute["winAmount"].ToString();
        // The main role id becomes a Role resource, whose "avatar" sprite is loaded for the icon
        // button.
        Sprite iconSprite = new GameResource(GameResource.Type.Role, attribute["mainRole"].ToString()).Load<Sprite>("avatar");
        iconButton.image.sprite = iconSprite;
    }
    private void SetFavoriteCards(GameResource[] cardResources)
    {
        // The loop runs over the card count, so favoriteCards must be at least that long. Slots
        // past the count keep their earlier sprites.
        for (int i = 0; i < cardResources.Length; i++)
        {
            favoriteCards[i].sprite = cardResources[i].Icon;
        }
    }

    private void GraphicsShowUp()
    {
        List<Graphic> lightGfxs = upperPanel.GetComponentsInChildren<Graphic>().ToList();
        // GetComponentsInChildren also returns the panel's own Graphic. Removing it leaves only
        // the children to animate.
        lightGfxs.Remove(upperPanel.GetComponent<Graphic>());

        List<Graphic> darkGfxs = bottomPanel.GetComponentsInChildren<Graphic>().ToList();
        darkGfxs.Remove(bottomPanel.GetComponent<Graphic>());

        //淡入
        for (int i = 0; i < lightGfxs.Count; i++)
        {
            lightGfxs[i].DOFade(1, 0.25f).SetEase(Ease.OutQuart);
        }
        for (int i = 0; i < darkGfxs.Count; i++)
        {
            // From() plays the scale from 0.75 back to each element's current scale, while it
            // fades to full opacity.
            darkGfxs[i].transform.DOScale(0.75f, 0.25f).From();
            darkGfxs[i].DOFade(1, 0.25f).SetEase(Ease.OutQuart);
        }
    }
}
