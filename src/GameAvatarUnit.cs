/*
 * Shows a game avatar and drives it physically. Start reads role stats, sizes the sprite and
 * collider, styles the nickname and attaches the camera for the local player. Each frame it
 * handles falls, dashes and invisibility fading. FixedUpdate turns facing and speed into rigidbody
 * velocity. LateUpdate animates and uploads position every 0.15 s. Death and revival fire
 * "AvatarIsDie" for AvatarController, and OnGameStart adds bot components to AI avatars or enables
 * the player's controls.
 */
using System;
using UltimateIsometricToolkit.physics;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using DG.Tweening;
using System.Collections.Generic;
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using Com.LuisPedroFonseca.ProCamera2D;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;

[RequireComponent(typeof(IsoRigidbody))]
public class GameAvatarUnit : View<KBEngine.GameAvatar>
{
    [SerializeField]
    Text nickname;

    #region SFX
    [Space(20)]
    [SerializeField]
    AudioClip EatAudio;
    #endregion

    #region Inspector
    [SerializeField]
    IsoRigidbody rigid;
    [SerializeField]
    GameObject[] crown;
    [Space(20)]
    [SerializeField]
    SpriteRenderer Self;
    [SerializeField]
    CanvasGroup canvasGroup;
    [SerializeField]
    ParticleSystem walkParticle, KingParticle;
    [SerializeField]
    Image emoji;
    #endregion

    ProCamera2DSpeedBasedZoom _cameraZoom;
    float time;
    /// <summary>
    /// Seconds between periodic position uploads in UploadHandle.
    /// </summary>
    float uploadTime = 0.15f;
    bool _hasCrown;
    int size;
    float baseSpeed, toughness;
    float targetAlpha = 1f;
    public Dictionary<byte, GameObject> states = new Dictionary<byte, GameObject>();
    
    
    /// <summary>
    /// Acts only when the value changes. A non-player holder gains an OffScreenIndicator on the
    /// animator object, and losing the crown removes any indicator.
    /// </summary>
    public bool HasCrown
    {
        get
        {
            return _hasCrown;
        }
        set
        {
            if (value != _hasCrown)
            {
                _hasCrown = value;
                if (_hasCrown)
                {
                    for (int i = 0; i < crown.Length; i++)
                    {
                        crown[i].SetActive(true);
                    }
                    if (!entity.isPlayer())
                    {
                        animator.gameObject.AddComponent<OffScreenIndicator>();
                    }
                }
                else
                {
                    for (int i = 0; i < crown.Length; i++)
                    {
                        crown[i].SetActive(false);
                    }
                    OffScreenIndicator indicator = animator.GetComponent<OffScreenIndicator>();
                    if (indicator != null)
                    {
                        Destroy(indicator);
                    }
                }
            }
        }
    }

    public bool IsWalking
    {
        get
        {
            // Velocity below 0.1 counts as standing, so tiny physics jitter does not trigger the
            // walk animation.
            return Vector3.Distance(rigid.Velocity, Vector3.zero) > 0.1f && IsMoveable;
        }
    }

    private bool IsMoveable
    {
        get
        {
            return entity.controlState == GameAvatar.ControlState.Walking
                && entity.attrContainer.IsMoveable
                && !entity.attrContainer.IsCasting;
        }
    }

    /// <summary>
    /// For example, base 3, toughness 1 while holding treasure, bonus 0.5 and slow 0 gives 3 - 1 +
    /// 0.5 = 2.5. The result is always clamped to 0.5 to 6.
    /// </summary>
    public float FinalSpeed
    {
        get
        {
            float speed = baseSpeed;
            if (entity.hasTreasure)
            {
                speed -= toughness;
            }
            speed = speed + entity.attrContainer.BonusSpeed - entity.attrContainer.SlowSpeed;
            speed = Mathf.Clamp(speed, 0.5f, 6);
            return speed;
        }
    }
    public float Visibility
    {
        get
        {
            float alpha = 1;
            if (entity.attrContainer.IsInvisible)
            {
                // While invisible, the local player still sees itself at half alpha; other avatars
                // vanish.
                alpha = entity.isPlayer() ? 0.5f : 0f;
            }
            return alpha;
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // On regaining focus it resyncs server time before reporting focus. Pausing reports loss
        // of focus.
        if (hasFocus)
        {
            entity.ReqServerTime();
            entity.ReqHasFocus(hasFocus);
        }
    }

    private void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            entity.ReqHasFocus(!isPause);
        }
    }

    protected override void Start()
    {
        base.Start();
        // InitAttribute must run before InitSize, which uses the role size it reads.
        InitAttribute();
        InitSize();
        InitNickName();
        InitCamera();
        iso.Position = entity.position;
        animator.runtimeAnimatorController = resource.Anim;
        // Goes through the setter, so a crown already held at spawn is displayed.
        HasCrown = entity.hasTreasure;

        // Avatars spawned after the start event never receive it, so it is run here; registering
        // only now keeps a start event delivered before Start from running it twice.
        KBEngine.Event.registerOut("OnGameStart", this, "OnGameStart");
        if (GameManager.IsGameStart)
            OnGameStart();
    }

    protected override void Active()
    {
        base.Active();
        if (entity.isPlayer())
        {
            KBEngine.Event.fireOut("AvatarIsDie", false);
        }
        Effect.Instance.CreateClound(transform.position);
        rigid.IsKinematic = false;
    }

    protected override void Inactive()
    {
        base.Inactive();
        if (entity.isPlayer())
        {
            KBEngine.Event.fireOut("AvatarIsDie", true);
        }
        if (entity.isAi)
        {
            entity.ReqEmoji(Convert.ToByte(2));
        }
        Effect.Instance.CreateAudio(EatAudio, transform.position);
        rigid.IsKinematic = true;
    }

    /// <summary>
    /// Stops earlier tweens so repeated emojis restart cleanly. Every graphic under the emoji's
    /// parent turns opaque, then fades out over 0.2 s after 1.5 s, while the parent pops from scale
    /// 0 to 1.
    /// </summary>
    public void SetEmoji(byte value)
    {
        try
        {
            Sprite emojiSprite = resource.Load<Sprite>("emoji/" + value);
            emoji.sprite = emojiSprite;

            var father = emoji.transform.parent;
            var child = father.GetComponentsInChildren<Graphic>();
            for (int i = 0; i < child.Length; i++)
            {
                child[i].DOKill();
                child[i].color = Color.white;
                child[i].DOFade(0, 0.2f).SetEase(Ease.OutCubic).SetDelay(1.5f);
            }
            father.DOKill();
            father.localScale = Vector3.zero;
            father.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutElastic);
        }
        catch(NullReferenceException)
        {
            Debug.LogErrorFormat(":( emojiSprite 是Null，檢查是否有GameResource/Emoji/2/{0}的檔案", value);
        }
    }

    void InitAttribute()
    {
        GameDefination.RoleData role = GameDefination.GameData.Role[entity.Tid];
        baseSpeed = role.speed;
        toughness = role.toughness;
        size = role.size;
    }

    void InitSize()
    {
        // Role size grows both linearly: size 3 gives a sprite scale of 1.0 and a collider of 0.8.
        spriteRenderer.GetComponent<Transform>().localScale = Vector3.one * (0.7f + 0.1f * size);
        GetComponentInChildren<IsoBoxCollider>().Size = Vector3.one * (0.5f + 0.1f * size);
    }

    void InitNickName()
    {
        nickname.text = entity.nickname;
        if (entity.isPlayer())
        {
            nickname.color = new Color(238f / 255f, 195f / 255f, 83f / 255f);
            nickname.fontSize = 24;
        }
    }

    void InitCamera()
    {
        _cameraZoom = Camera.main.GetComponent<ProCamera2DSpeedBasedZoom>();
        if (entity.isPlayer())
        {
            entity.ReqHasFocus(true);
            // The camera follows the animator's transform and is snapped onto the avatar at once,
            // keeping its own z.
            Camera.main.GetComponent<ProCamera2D>().AddCameraTarget(animator.transform, 1, 1, 0);
            Camera.main.transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z);
        }
    }

    void Update()
    {
        AvatarHandle();
        AppearHandle();
        entity.EntityUpdate();
    }

    void AnimUpdate()
    {
        // Animation plays at the speed ratio, e.g. 2.5 / 3 gives 0.83, capped at 1.4.
        animator.speed = Mathf.Clamp(FinalSpeed / baseSpeed, 0, 1.4f);

        if (animator.isInitialized)
        {
            animator.SetBool("isWalking", IsWalking);
            animator.SetFloat("rotation", Front);
        }
    }

    void FixedUpdate()
    {
        PositionUpdate();
    }

    void AppearHandle()
    {
        var alpha = Visibility;
        if (targetAlpha != alpha)
        {
            targetAlpha = alpha;
            // Fades out over 0.5 s when becoming invisible, but reappears instantly. Tweens are
            // killed first so a new target replaces an unfinished fade.
            float fadeTime = entity.attrContainer.IsInvisible ? 0.5f : 0f;
            Self.DOKill();
            Self.DOFade(targetAlpha, fadeTime);
            canvasGroup.DOKill();
            canvasGroup.DOFade(targetAlpha, fadeTime);
            var main = walkParticle.main;
            main.startColor = new Color(1, 1, 1, alpha);
        }
    }

    void AvatarHandle()
    {
        if (entity.isPlayer() || entity.isAi)
        {
            // Falling below y = -1 counts as death, but only for the avatars this client controls.
            if (iso.Position.y < -1)
            {
                Inactive();
                entity.ReqDie();
            }
            DashHandle();
        }
    }

    void LateUpdate()
    {
        AnimUpdate();
        UploadHandle();
        if (entity.isPlayer())
        {
            // Feeds the current speed into the camera's speed-based zoom.
            if (_cameraZoom.CurrentVelocity != FinalSpeed)
            {
                _cameraZoom.CurrentVelocity = FinalSpeed;
            }
        }
    }

    /// <summary>
    /// Only the local player handles turns here. When the facing changes, the avatar moves up to
    /// 0.35 units toward NowIsoPosition and uploads at once, so the turn is not delayed until the
    /// next timed upload.
    /// </summary>
    protected override void FrontHandle(byte oldFront)
    {
        if (entity.isPlayer())
        {
            base.FrontHandle(oldFront);

            if (oldFront != Front)
            {
                iso.Position = Vector3.MoveTowards(iso.Position, NowIsoPosition, 0.35f);
                Upload();
            }
        }
    }

    void PositionUpdate()
    {
        Vector3 vec;
        if (IsMoveable)
        {
            vec = Forward * FinalSpeed;
            // Facings 0 and 2 move along z, so the x component is replaced with a pull toward
            // NowIsoPosition. For example, being 0.2 off on x gives 0.6; facings 1 and 3 do the
            // same on z.
            if (Front == 0 || Front == 2)
            {
                vec.x = (NowIsoPosition.x - iso.Position.x) * 3;
            }
            else
            {
                vec.z = (NowIsoPosition.z - iso.Position.z) * 3;
            }
            // Keeps vertical velocity so gravity and falling still act.
            vec.y = rigid.Velocity.y;
            rigid.Velocity = vec;
        }
        else
        {
            // When the avatar can't move, horizontal motion stops at once but falling continues.
            vec = Vector3.Scale(rigid.Velocity, new Vector3(0, 1, 0));
            rigid.Velocity = vec;
        }
    }

    void DashHandle()
    {
        if (entity.attrContainer.IsDash)
        {
            // While dashing, every CrashableTile in the next cell is crashed. A null list means
            // the cell holds no decorations.
            var list = TilesMap.GetDecorationList(NextCoodinate);
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] is CrashableTile)
                    {
                        ((CrashableTile)list[i]).Crash();
                    }
                }
            }
        }
    }

    void UploadHandle()
    {
        time += Time.deltaTime;

        // Uploads about every 0.15 s of frame time, whether or not the avatar moved.
        if (time > uploadTime)
        {
            Upload();
            time = 0;
        }
    }

    public void Upload()
    {
        entity.UpdatePlayer(isActive, iso.Position, Front);
    }

    public void CreateItem(byte index)
    {
        if (entity.attrContainer.IsUseable)
        {
            Effect.Instance.CreateStart(transform.position + new Vector3(0, 0.5f, 0));
            entity.ReqUseCard(index, NowIsoPosition, Front);
            // The slot's cooldown restarts now, so the release after the press cannot send the
            // card again before the server's timestamp arrives.
            entity.OnUpdateCardTimestamp((byte)(index - 1), ServerTime.Tick);
        }
    }

    private void OnIsoTriggerEnter(IsoCollider collider)
    {
        if (collider.CompareTag("GameAvatarTrigger"))
        {
            GameAvatar otherAvatar = collider.GetComponentInParent<GameAvatarUnit>().entity;
            // Only the side holding treasure sends the request, and only against an avatar without
            // treasure.
            if (entity.hasTreasure && !otherAvatar.hasTreasure)
            {
                entity.ReqDeprivation(otherAvatar);
            }
        }
    }

    void OnGameStart()
    {
        if (entity.isAi)
        {
            // Bot strength follows the local player's ELO, so both bot components get the same
            // difficulty.
            ushort eloPoint = (KBEngine.KBEngineApp.app.player() as GameAvatar).elo;
            BotMoveBehavior bot = gameObject.AddComponent<BotMoveBehavior>();
            CardAgent agent = gameObject.AddComponent<CardAgent>();
            bot.SetStrenth(eloPoint);
            agent.SetStrenth(eloPoint);
            gameObject.name = "Bot";
        }
        else
        {
            var control = FindObjectOfType<AvatarController>();
            control.enabled = true;
        }
    }
}
