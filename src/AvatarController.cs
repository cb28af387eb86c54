/*
 * Drives the local player's on-screen controls. A tap toggles between a card panel and an emoji
 * panel, and a drag turns the avatar. Awake caches the player's avatar, and Start loads the emoji
 * sprite before it shows the controls. While the controller is enabled it listens for
 * "AvatarIsDie", which GameAvatarUnit fires on death and on revival. GameAvatarUnit enables this
 * component when the game starts.
 */
using UltimateIsometricToolkit.physics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using KBEngine;
using System;
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using UnityEngine.Events;

public class AvatarController : MonoBehaviour, IDragHandler, IBeginDragHandler
{
    public enum Mode
    {
        Card,
        Emoji,
        Hide
    }

    #region Property
    public Mode ButtonMode
    {
        get;
        private set;
    }
    #endregion

    #region Component
    [SerializeField]
    private UnityEvent SwitchToCard, SwitchToEmoji;
    [SerializeField]
    private GameObject dieUi;

    [SerializeField]
    private Image emojiUi;

    [SerializeField]
    private Sprite closeSprite;

    /// <summary>
    /// Holds the loaded emoji sprite so Card mode can put it back after Emoji mode has shown
    /// closeSprite.
    /// </summary>
    private Sprite expandSprite;
    #endregion

    private bool isDrag;
    KBEngine.GameAvatar _avatar;

    #region Unity Message
    private void Awake()
    {
        // Cached once; InitialEmoji and ChangeFront both read it.
        _avatar = KBEngine.KBEngineApp.app.player() as KBEngine.GameAvatar;
    }

    // Registers on each enable and drops every registration in OnDisable, so only a disabled
    // controller stops reacting to death events.
    private void OnEnable()
    {
        KBEngine.Event.registerOut("AvatarIsDie", this, "AvatarIsDie");
    }

    private void OnDisable()
    {
        KBEngine.Event.deregisterOut(this);
    }

    private void Start()
    {
        // Must run before any SetButtonMode(Card), because Card mode restores expandSprite.
        InitialEmoji();

        // Start sets the mode directly, so neither inspector event fires at startup.
        ButtonMode = Mode.Card;
        ShowUi(true);
    }

    #endregion

    private void InitialEmoji()
    {
        Sprite emojiSprite = _avatar.View.resource.Load<Sprite>("emoji/emoji");
        emojiUi.sprite = emojiSprite;
        expandSprite = emojiSprite;
    }

    /// <summary>
    /// Records the mode, swaps the button sprite and fires the matching inspector event. Hide only
    /// deactivates the emoji image, and any value not listed falls through to Hide.
    /// </summary>
    private void SetButtonMode(Mode mode)
    {
        switch (mode)
        {
            case Mode.Card:
                ButtonMode = Mode.Card;
                emojiUi.sprite = expandSprite;
                SwitchToCard.Invoke();
                break;
            case Mode.Emoji:
                ButtonMode = Mode.Emoji;
                emojiUi.sprite = closeSprite;
                SwitchToEmoji.Invoke();
                break;
            case Mode.Hide:
            default:
                ButtonMode = Mode.Hide;
                emojiUi.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Card and Emoji alternate; once in Hide, every call stays in Hide.
    /// </summary>
    public void SwitchButtonMode()
    {
        if (ButtonMode == Mode.Emoji)
        {
            SetButtonMode(Mode.Card);
        }
        else if (ButtonMode == Mode.Card)
        {
            SetButtonMode(Mode.Emoji);
        }
        else
        {
            SetButtonMode(Mode.Hide);
        }
    }

    public void ShowUi(bool isShow)
    {
        // Before the game has started this does nothing, so the controls keep whatever active
        // state they had. Only direct children are toggled.
        if (GameManager.IsGameStart)
        {
            for (int i = 0, size = transform.childCount; i < size; i++)
            {
                transform.GetChild(i).gameObject.SetActive(isShow);
            }
        }
    }

    /// <summary>
    /// On death it hides the controls and shows dieUi. On revival it also resets to Card mode,
    /// which restores the expand sprite and fires SwitchToCard.
    /// </summary>
    public void AvatarIsDie(bool isDie)
    {
        ShowUi(!isDie);
        dieUi.SetActive(isDie);
        if(!isDie)
        {
            SetButtonMode(Mode.Card);
        }
    }
    #region Drag Event
    public void OnDrag(PointerEventData eventData)
    {
        if (isDrag)
        {
            // Drags within 10 screen units of the press point are ignored, so a slight finger
            // wobble does not turn the avatar.
            if (Vector2.Distance(eventData.position, eventData.pressPosition) > 10f)
            {
                Vector3 offset = eventData.position - eventData.pressPosition;
                ChangeFront(Isometric.UnityToIsoSpace(offset));
            }
        }
    }

    /// <summary>
    /// The dominant iso axis picks the facing. For example, (4,0,-1) is x-dominant and positive,
    /// giving 3, while (-1,0,5) is z-dominant and positive, giving 0. Equal magnitudes go to the z
    /// branch.
    /// </summary>
    void ChangeFront(Vector3 offset)
    {
        byte front;
        if (Math.Abs(offset.x) > Math.Abs(offset.z))
        {
            front = Convert.ToByte(offset.x > 0 ? 3 : 1);
        }
        else
        {
            front = Convert.ToByte(offset.z > 0 ? 0 : 2);
        }
        _avatar.ChangeFront(front);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
    }

    #endregion
}
