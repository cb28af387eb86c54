/*
 * Shows a coin entity on the isometric board. Crown coins get an animator, an off-screen indicator
 * and spinning light effects. When an avatar's collider enters it, the local player or a bot
 * requests to eat it. Active and Inactive add spawn and pickup effects.
 */
using UltimateIsometricToolkit.physics;
using UnityEngine;
using DG.Tweening;

public class CoinUnit : View<KBEngine.Coin>
{
    [SerializeField]
    public AudioClip Clip;

    public override sbyte MoveCost
    {
        get
        {
            // The crown gets the lowest cost so pathing favours it most; plain coins cost -1.
            return (entity.Type == KBEngine.Coin.EType.Crown) ? sbyte.MinValue : (sbyte)-1;
        }
    }
    protected override void Start()
    {
        base.Start();
        // The sprite comes from the entity's resource, which base.Start is expected to have set.
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = resource.Sprite;

        if (entity.Type == KBEngine.Coin.EType.Crown)
        {
            Animator crownAnimator = gameObject.AddComponent<Animator>();
            crownAnimator.runtimeAnimatorController = resource.Anim;

            gameObject.name = "OreUnit";
            gameObject.AddComponent<OffScreenIndicator>();

            var flash = Instantiate(resource.Load<GameObject>("Flash"), transform, false);
            var flash2 = Instantiate(resource.Load<GameObject>("Flash2"), transform, false);
            var light = Instantiate(resource.Load<GameObject>("Light"), transform, false);
            // Loops forever (-1) with incremental linear rotation, so the light spins at a
            // constant rate.
            light.transform.DORotate(Vector3.back, 0.6f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
        }
        // The footprint is smaller than a full cell on x and z.
        iso.Size = new Vector3(0.7f, 1, 0.7f);
    }

    protected override void Active()
    {
        base.Active();
        // Subtracting Vector3.back moves the effects one unit along +z from the coin.
        Effect.Instance.CreateClound(transform.position - Vector3.back);
        Effect.Instance.CreateWhiteStart(transform.position - Vector3.back);
    }

    protected override void Inactive()
    {
        base.Inactive();
        Effect.Instance.CreateAudio(Clip, transform.position);
    }

    private void OnIsoTriggerEnter(IsoCollider isoCollider)
    {
        // Only colliders tagged "GameAvatar" are handled; all other tags are ignored.
        switch (isoCollider.tag)
        {
            case "GameAvatar":
                OnIsoTriggerEnter(isoCollider.GetComponent<GameAvatarUnit>().entity);
                break;
        }
    }

    private void OnIsoTriggerEnter(KBEngine.GameAvatar gameAvatar)
    {
        // Only the local player or a bot sends the request, so other avatars touching the coin
        // send nothing from this client.
        if (gameAvatar.isPlayer() || gameAvatar.isAi)
        {
            gameAvatar.ReqEatCoin(entity);
            Effect.Instance.CreateTriggerEffect(resource, transform.position);
        }
    }

}
