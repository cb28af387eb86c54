/*
 * Keeps the lobby's arena button and mission badge in step with the player entity. Awake caches
 * the player as an arena avatar and subscribes to server events, Start draws the first state, and
 * each later event redraws either the button sprites or the badge. A click plays a join or leave
 * sound chosen from the current arena state, then sends the same join request whatever that state
 * is. OnDestroy removes the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ArenaPage : LobbyPage {

    /// <summary>
    /// Set once in Awake; the button methods read arenaState from this field on every call.
    /// </summary>
    KBEngine.ArenaAvatar arenaAvatar;
    public AudioClip JoinArenaSound;
    public AudioClip LeaveArenaSound;
    public Button ArenaButton;
    public Image missionTip;

    [SerializeField]
    Sprite ExclamationMark;
    [SerializeField]
    Sprite QuestionMark;

    [SerializeField]
    Sprite stanbySprite;
    [SerializeField]
    Sprite stanbyPressSprite;
    [SerializeField]
    Sprite cancelSprite;
    [SerializeField]
    Sprite cancelPressSprite;

    void Start()
    {
        Refresh();
    }

    void Refresh()
    {        
        // SetArenaState ignores its argument, so the field is passed here only to match the
        // signature.
        SetArenaState(arenaAvatar);
        SetMissionTip();
    }    

    void Awake()
    {         
        // Set before the registrations, as their events can fire before Start.
        arenaAvatar = KBEngine.KBEngineApp.app.player() as KBEngine.ArenaAvatar;
        KBEngine.Event.registerOut("set_arenaState", this, "SetArenaState");
        KBEngine.Event.registerOut("AddMission", this, "OnAddMission");
        KBEngine.Event.registerOut("UpdateMission", this, "OnUpdateMission");
        KBEngine.Event.registerOut("OnMissionWindowClose", this, "OnMissionWindowClose");
    }        
    
	void OnDestroy()
    {
        KBEngine.Event.deregisterOut(this);
    }


    void SetMissionTip()
    {
        var avatar = KBEngine.KBEngineApp.app.player() as KBEngine.LobbyAvatar;

        // A complete mission takes priority over open ones. With three missions and one complete,
        // the badge shows the question mark. With only open missions it shows the exclamation
        // mark, and an empty list hides it.
        if (avatar.missions.Any(mission => mission.IsComplete))
        {
            missionTip.gameObject.SetActive(true);
            missionTip.sprite = QuestionMark;
        }
        else if (avatar.missions.Count > 0)
        {
            missionTip.gameObject.SetActive(true);
            missionTip.sprite = ExclamationMark;
        }
        else
        {
            missionTip.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The mission argument is unused; the badge is recomputed from the whole mission list.
    /// </summary>
    void OnUpdateMission(KBEngine.Mission mission)
    {
        SetMissionTip();
    }

    void OnMissionWindowClose()
    {
        SetMissionTip();
    }

    /// <summary>
    /// The added mission is ignored too; the whole list is checked again.
    /// </summary>
    void OnAddMission(KBEngine.Mission mission)
    {
        SetMissionTip();
    }

    public void OnClickArenaButton()
    {
        // States other than Nothing and Standby play no sound, but the request below is still
        // sent.
        switch (arenaAvatar.arenaState)
        {
            case KBEngine.ArenaAvatar.State.Nothing:
                GetComponent<AudioSource>().clip = JoinArenaSound;
                GetComponent<AudioSource>().Play();
                break;
            case KBEngine.ArenaAvatar.State.Standby:
                GetComponent<AudioSource>().clip = LeaveArenaSound;
                GetComponent<AudioSource>().Play();
                break;
        }
        // Argument 0 is sent in every state. The resulting state arrives later through
        // set_arenaState, which redraws the button.
        arenaAvatar.reqJoinArena(0);
    }

    public void UpdateArenaButtonSprite()
    {
        // The Show trigger fires on every call, even when the sprites end up unchanged.
        ArenaButton.GetComponent<Animator>().SetTrigger("Show");
        Sprite graphicSprite = null;
        Sprite pressSprite = null;
        // Any other state leaves both sprites null, so SetButtonSprites keeps whatever the button
        // already shows.
        switch (arenaAvatar.arenaState)
        {
            case KBEngine.ArenaAvatar.State.Nothing:
                graphicSprite = stanbySprite;
                pressSprite = stanbyPressSprite;
                break;
            case KBEngine.ArenaAvatar.State.Standby:
                graphicSprite = cancelSprite;
                pressSprite = cancelPressSprite;
                break;
        }

        SetButtonSprites(graphicSprite, pressSprite);
    }

    public void SetArenaState(KBEngine.ArenaAvatar avatar)
    {
        UpdateArenaButtonSprite();
    }

    private void SetButtonSprites(Sprite graphicSprite, Sprite pressSprite)
    {
        // Both sprites must be given. If either is null, the button is not touched.
        if (graphicSprite != null && pressSprite != null)
        {
            ArenaButton.GetComponent<Image>().sprite = graphicSprite;

            // A new SpriteState replaces the button's whole set, so any highlighted, selected or
            // disabled sprites are dropped and only the pressed one remains.
            var spriteState = new SpriteState();
            spriteState.pressedSprite = pressSprite;
            ArenaButton.spriteState = spriteState;
        }
    }
}
