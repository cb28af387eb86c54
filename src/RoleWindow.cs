/*
 * Role picker window. Awake reorders the role cards so roles the avatar has come first and loads
 * them into a horizontal snap scroller. Start jumps to the avatar's main role, and each scroll
 * change fills the detail panel and refocuses the cards. Opening moves the shared icon image from
 * the main camera's space into the window camera's placeholder and fades the panel in. Closing
 * moves the icon back, fades the panel out and hides the window. OnUseRole sends the chosen role
 * only if the avatar has it.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using KBEngine;

public class RoleWindow : Window<RoleSelection> {
    /// <summary>
    /// Holds the icon tween from the latest open or close; each new one replaces it after DOKill
    /// stops the old tweens on the icon.
    /// </summary>
    public static Sequence IconSequence { get; private set; }

    [Header("Parameter")]
    [SerializeField] private float fadeTime = 0.3f;
    /// <summary>
    /// Id of the role shown in the panel; OnUseRole looks the role up again from this id instead of
    /// keeping the Role.
    /// </summary>
    [SerializeField] private byte CurrentRoleId;

    [Header("Object in Scene")]
    [SerializeField] private Camera windowCamera;
    [SerializeField] private Image iconImage;
    [SerializeField] private Image freeImage;
    [SerializeField] private Button goButton;

    [SerializeField] private Text freeText;
    [SerializeField] private Text nameText;
    [SerializeField] private Text skillNameText;
    [SerializeField] private Text skillInfoText;
    [SerializeField] private Text roleInfoText;
    [SerializeField] private Text speedText;
    [SerializeField] private Text toughnessText;
    [SerializeField] private Text cooldownText;

    [SerializeField] private RectTransform RolePlaceHolder;
    [SerializeField] private HorizontalScrollSnap RoleScrollSnap;

    [SerializeField] private Graphic[] noNeedToFadeGraphics;
    [SerializeField] private RoleSelection[] RoleSelections;

    /// <summary>
    /// Parent of the icon before opening, restored on close so the icon goes back where it came
    /// from.
    /// </summary>
    private Transform originalParent;
    LobbyAvatar avatar;

    private void Awake() {
        // Cached once. Every lookup here reads Roles and FreeRoles from it, so the player must
        // already be a LobbyAvatar when the window wakes.
        avatar = KBEngineApp.app.player() as LobbyAvatar;
        // A material of the icon's own, so the shader SetContent sets leaves other graphics alone.
        iconImage.material = new Material(Shader.Find("UI/Default"));
        SetRoleSelection();
    }

    protected override void OnEnable() {
        base.OnEnable();
        // Card materials are rebuilt on every enable, so a card turns from grey to colour if the
        // avatar gained the role since the last opening.
        SetRoleImageGrey();
    }

    private void Start() {
        // FindIndex gives -1 when no card matches the main role's id, and that value is passed to
        // GoToScreen as is.
        int index = RoleSelections.ToList().FindIndex(r => r.roleId == avatar.MainRole.resource.id);
        RoleScrollSnap.GoToScreen(index);
    }

    #region Override

    protected override void OpenRendering() {
        base.OpenRendering();
        originalParent = iconImage.transform.parent;
        // Converting through screen space keeps the icon at the same spot on screen while it moves
        // from the main camera's canvas to the window camera's placeholder.
        var screenPos = Camera.main.WorldToScreenPoint(iconImage.transform.position);
        iconImage.transform.position = windowCamera.ScreenToWorldPoint(screenPos);
        iconImage.transform.SetParent(RolePlaceHolder);

        iconImage.DOKill();
        // The joined tweens run together over fadeTime: the icon slides to the placeholder's
        // centre, becomes fully opaque and grows to 1.1, and its raycasts switch off as it starts.
        IconSequence =
            DOTween.Sequence()
                .SetTarget(iconImage)
                .Join(iconImage.transform.DOLocalMove(Vector2.zero, fadeTime))
                .Join(iconImage.DOFade(1, fadeTime))
                .Join(iconImage.transform.DOScale(1.1f, fadeTime))
                .OnStart(() => iconImage.raycastTarget = false);

        gameObject.SetActive(true);
        // Every child graphic except the listed ones animates from transparent to its current
        // alpha; DOKill first stops any close fade still running.
        var fadeGraphics = GetComponentsInChildren<Graphic>().Except(noNeedToFadeGraphics).ToArray();
        for (int i = 0; i < fadeGraphics.Length; i++) {
            fadeGraphics[i].DOKill();
            fadeGraphics[i].DOFade(0, fadeTime).From();
        }
    }

    protected override void CloseRendering() {
        Effect.Instance.CreateAudio(CloseAudio, transform.position);
        var blurCamera = Camera.main.GetComponent<BlurCamera>();
        // The blur eases down to 0 before it is switched off, rather than being cut at once.
        blurCamera.DOInteration(0, 0.2f).OnComplete(() => blurCamera.SetBlur(false));
        var screenPos = windowCamera.WorldToScreenPoint(iconImage.transform.position);
        iconImage.transform.position = Camera.main.ScreenToWorldPoint(screenPos);
        iconImage.transform.SetParent(originalParent);

        iconImage.DOKill();
        IconSequence =
            DOTween.Sequence()
                .SetTarget(iconImage)
                .Join(iconImage.transform.DOLocalMove(Vector2.zero, fadeTime))
                .Join(iconImage.DOFade(TelescopicBrake.valueY, fadeTime))
                .Join(iconImage.transform.DOScale(TelescopicBrake.valueY, fadeTime))
                .OnComplete(() => iconImage.raycastTarget = true);

        // Each graphic fades to 0 and then snaps back to its own alpha right away, so the next
        // open starts from it. EndClose runs once all fades are done.
        var seq = DOTween.Sequence();
        var fadeGraphics = GetComponentsInChildren<Graphic>().Except(noNeedToFadeGraphics).ToArray();
        for (int i = 0; i < fadeGraphics.Length; i++) {
            fadeGraphics[i].DOKill();
            // The alpha is read after DOKill, so a graphic caught mid-fade is restored to that
            // partial value, not to its full value.
            var alpha = fadeGraphics[i].color.a;
            var fadeOutAndBack = DOTween.Sequence()
                .Append(fadeGraphics[i].DOFade(0, fadeTime))
                .Append(fadeGraphics[i].DOFade(alpha, 0));
            seq.Join(fadeOutAndBack);
        }
        seq.OnComplete(EndClose);
    }

    protected override void SetContent(RoleSelection selection) {
        CurrentRoleId = selection.roleId;
        var roleResource = selection.RoleResource;
        // FindRole gives null when the role is neither owned nor free; that branch greys the icon,
        // hides the stats and hides the go button.
        Role role = FindRole(CurrentRoleId);

        iconImage.sprite = roleResource.Icon;
        if (role != null) {
            iconImage.material.shader = Shader.Find("UI/Default");
            var roleData = GameDefination.GameData.Role[roleResource.id];
            var cardData = GameDefination.GameData.GetCardData(roleData.ctype, roleData.cid);
            speedText.text = roleData.speed.ToString();
            toughnessText.text = roleData.toughness.ToString();
            // Every "lv" in the card's cost formula is replaced by 1, so the shown cooldown is the
            // level-one value; a formula "10-lv" would show 9.
            cooldownText.text = new B83.ExpressionParser.ExpressionParser().EvaluateExpression(cardData.epCost.Replace("lv", "1")).Value.ToString();
            skillNameText.text = cardData.name;
            skillInfoText.text = cardData.AP1;
            goButton.gameObject.SetActive(true);
        } else {
            iconImage.material.shader = Shader.Find("UI/Default Grey");
            skillNameText.text = "-";
            skillInfoText.text = "解鎖後開放";
            speedText.text = "??";
            toughnessText.text = "??";
            cooldownText.text = "??";
            goButton.gameObject.SetActive(false);
        }
        nameText.text = roleResource.Name;
        roleInfoText.text = roleResource.Info;
        // The badge and the label are checked separately: a free role that is not in Roles shows
        // the free badge together with "未擁有".
        freeImage.gameObject.SetActive(avatar.FreeRoles.Any(r => r.resource.id == roleResource.id));
        freeText.text = avatar.Roles.Any(r => r.resource.id == roleResource.id) ? "已擁有" : "未擁有";
    }

    /// <summary>
    /// Only hides the window instead of destroying it as the base does, so it can be opened again
    /// with its cards in place.
    /// </summary>
    public override void EndClose() {
        gameObject.SetActive(false);
        InvokeCloseEvent();
    }
    #endregion

    private void SetRoleImageGrey() {
        for (int i = 0; i < RoleSelections.Length; i++) {
            if (FindRole(RoleSelections[i].roleId) != null) {
                // Each card gets its own new material, so changing one card's shader cannot affect
                // the others.
                RoleSelections[i].RoleImage.material = new Material(Shader.Find("UI/Default"));
            } else {
                RoleSelections[i].RoleImage.material = new Material(Shader.Find("UI/Default Grey"));
            }
        }
    }

    private void SetRoleSelection() {
        GameObject[] removedChildren;
        // All cards leave the scroller and are added back in sorted order; removedChildren is not
        // read.
        RoleScrollSnap.RemoveAllChildren(out removedChildren);
        // OrderBy on a bool puts false first, so roles the avatar has come before locked ones; the
        // sort is stable, so each group keeps its inspector order.
        RoleSelections = RoleSelections.OrderBy(r => FindRole(r.roleId) == null).ToArray();
        for (int i = 0; i < RoleSelections.Length; i++) {
            RoleSelections[i].transform.SetAsLastSibling();
            // Every card starts at once (duration 0) at the unselected scale 0.7.
            RoleSelections[i].transform.DOScale(0.7f, 0);
            RoleScrollSnap.AddChild(RoleSelections[i].gameObject);
        }
    }

    public void OnSelectionChange(int index) {
        SetContent(RoleSelections[index]);
        for (int i = 0; i < RoleSelections.Length; i++) {
            // Alpha drops by 0.3 per step from the selection and is clamped at 0. With index 2,
            // card 2 is 1, cards 1 and 3 are 0.7, cards 0 and 4 are 0.4, and a card four steps
            // away is 0.
            var alpha = Mathf.Clamp01(1 - Mathf.Abs(index - i) * 0.3f);
            RoleSelections[i].RoleImage.DOKill();
            RoleSelections[i].RoleImage.DOFade(alpha, 0.2f);
            RoleSelections[i].transform.DOKill();
            RoleSelections[i].transform.DOScale(index == i ? 1 : 0.7f, 0.2f);
        }
    }

    public void OnUseRole() {
        // The id is looked up again, so a role the avatar no longer has is refused here.
        var role = FindRole(CurrentRoleId);
        if (role != null) {
            avatar.ReqUseRole(role);
            Close();
        } else {
            Debug.Log("尚未擁有");
        }
    }

    private Role FindRole(byte id) {
        // Owned and free roles are merged without the duplicates RoleComparer finds, then searched
        // by resource id; gives null when nothing matches.
        var all = avatar.Roles.Union(avatar.FreeRoles, new RoleComparer()).ToList();
        return all.Find(role => role.resource.id == id);
    }
}
