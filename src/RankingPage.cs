/*
 * Shows a leaderboard of the player's Facebook friends. ReqFBList asks the Graph API for the
 * user's friends and passes their ids to the server through the lobby avatar. While the page is
 * enabled, the server's OnGetFbidList reply, a JSON array of entries with fbid, elo and level,
 * replaces every rank unit. The units are then sorted by score and numbered, and each one fills in
 * its name and picture later from its own Graph requests.
 */
using Facebook.Unity;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using LitJson;
using DG.Tweening;

public class RankingPage : LobbyPage
{

    [SerializeField]
    private RankUnit rankUnitPrefab;
    [SerializeField]
    private Transform unitParent;
    [SerializeField]
    private Sprite[] NoSprites;
    [SerializeField]
    private Sprite DefaultSprite;

    private LobbyAvatar lobbyAvatar;

    void Awake()
    {
        lobbyAvatar = KBEngineApp.app.player() as LobbyAvatar;
    }

    private void OnEnable()
    {
        // Subscribed only while enabled, so a reply that arrives while the page is hidden is
        // dropped and the list stays as it was.
        KBEngine.Event.registerOut( "OnGetFbidList", this, "OnGetFbidListComplete");
    }

    private void OnDisable()
    {
        KBEngine.Event.deregisterOut(this);
    }

    private void OnGetFbidListComplete(string json)
    {
        var dataArray = JsonMapper.ToObject<JsonData[]>(json);

        DestroyUnits();
        InstantiateUnits(dataArray);
        OrderUnitsSibling();
    }

    void DestroyUnits()
    {
        // Destroy is deferred to the end of the frame, so the old units are detached to keep them
        // out of OrderUnitsSibling in the same call.
        foreach(Transform unit in unitParent)
        {
            Destroy(unit.gameObject);
        }
        unitParent.DetachChildren();
    }

    void InstantiateUnits( JsonData[] jsonData)
    {
        for (var i = 0; i < jsonData.Length; i++)
        {
            this.CreateRankUnit(jsonData[i]);
        }
    }

    void OrderUnitsSibling()
    {
        RankUnit[] rankUnits = unitParent.GetComponentsInChildren<RankUnit>();
        // Sorts by the elo text parsed back into an integer, and int.Parse throws if that text is
        // not a number; ties keep their JSON order and still get distinct ranks.
        rankUnits = rankUnits.OrderByDescending(u => int.Parse(u.ScoreText.text)).ToArray();

        for (int i = 0; i < rankUnits.Length; i++)
        {
            rankUnits[i].RankText.text = (i + 1).ToString();
            // Moving each unit to the end in sorted order leaves the children in rank order, e.g.
            // scores 1200, 900, 900 become ranks 1, 2, 3.
            rankUnits[i].transform.SetAsLastSibling();
            // The first NoSprites.Length ranks get their own icons, and lower ranks share the
            // default one.
            if (i < NoSprites.Length)
                rankUnits[i].RankIcon.sprite = NoSprites[i];
            else
                rankUnits[i].RankIcon.sprite = DefaultSprite;
        }
    }

    void CreateRankUnit(JsonData jsonData)
    {
        RankUnit unit = Instantiate<RankUnit>(rankUnitPrefab);
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        unit.transform.SetParent(unitParent, false);

        unit.FBid = jsonData["fbid"].ToString();
        unit.ScoreText.text = jsonData["elo"].ToString();
        unit.LevelText.text = jsonData["level"].ToString();

        // Both Graph requests are asynchronous, so the name and picture arrive later and in either
        // order, while score and level are set right away.
        FB.API(unit.FBid, HttpMethod.GET, (IGraphResult graphResult) =>
        {
            // A failed request has no name; the unit keeps its blank one.
            if (graphResult.ResultDictionary != null && graphResult.ResultDictionary.ContainsKey("name"))
                unit.NameText.text = graphResult.ResultDictionary["name"].ToString();
        });
        FB.API(unit.FBid + "/picture?height=128&width=128", HttpMethod.GET, (IGraphResult graphResult) =>
        {
            // The rect assumes the returned texture is exactly 128x128, the size asked for in the
            // query; a failed request has none and the unit keeps its icon.
            if (graphResult.Texture != null)
                unit.UserIcon.sprite = Sprite.Create(
                                graphResult.Texture,
                                new Rect(0, 0, 128, 128),
                                new Vector2());
        });
    }

    #region UI method

    public void ReqFBList(string userID)
    {
        FB.API(userID + "?fields=id,friends", HttpMethod.GET, (IGraphResult result) =>
        {
            if (result.Error == null)
            {
                JsonData total = JsonMapper.ToObject<JsonData>(result.RawResult);
                // Re-serialises the friends data array so it can be parsed as an array of entries,
                // then keeps only each friend's id, as an object list, for the server call.
                JsonData[] friends = JsonMapper.ToObject<JsonData[]>(total["friends"]["data"].ToJson());
                var friendlist = friends.Select(item => (object)item["id"].ToString()).ToList();
                lobbyAvatar.ReqGetFbidList(friendlist);
            }
            else
            {
                Debug.Log(result.Error);
            }
        });
    }
    #endregion
}
