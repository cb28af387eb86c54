/*
 * Base view decoration that ties a game entity to its on-screen object. Assigning the entity picks
 * a GameResource from the entity's class name and Tid, then copies its position and facing. The
 * Front setter lets subclasses react to turns through FrontHandle. Forward, NextIsoPosition and
 * NextCoodinate derive the cell ahead from that facing.
 */
using System;
using UnityEngine;
using Assets.UltimateIsometricToolkit.Scripts;
using Assets.UltimateIsometricToolkit.Scripts.Core;
using Assets.UltimateIsometricToolkit.Scripts.Core.Sorting;
using KBEngine;
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using DG.Tweening;

/// <summary>
/// 视图装饰器
/// </summary>
public abstract class View : Decoration
{
    public GameResource resource;
    protected KBEngine.GameEntity _entity;
    public byte _front = 0;
    public Animator animator;
    public SpriteRenderer spriteRenderer;
    public bool isActive = true;


    public byte Front
    {
        get { return _front; }
        set
        {
            byte oldFront = _front;
            _front = value;

            // Called after the new value is stored, so overrides read the new facing from Front
            // and get the previous one as the argument.
            FrontHandle(oldFront);
        }
    }

    protected virtual void FrontHandle(byte oldFront) { }

    public Vector3 Forward
    {
        get
        {
            switch (Front)
            {
                case 0:
                    return Vector3.forward;
                case 1:
                    return Vector3.left;
                case 2:
                    return Vector3.back;
                case 3:
                    return Vector3.right;
                default:
                    // An unknown facing yields zero, which makes NextIsoPosition the current
                    // position.
                    return Vector3.zero;
            }
        }
    }

    public Vector3 NextIsoPosition
    {
        get { return NowIsoPosition + Forward; }
    }

    public Vector2 NextCoodinate
    {
        get { return TilesMap.PositionToCoodinate(NextIsoPosition); }
    }

    public KBEngine.GameEntity entity
    {
        get
        {
            return _entity;
        }
        set
        {
            _entity = value;
            switch (value.className)
            {
                case "Item":
                    resource = new GameResource(GameResource.Type.Item, value.Tid);
                    break;
                case "GameAvatar":
                    resource = new GameResource(GameResource.Type.Role, value.Tid);
                    break;
                case "Coin":
                    resource = new GameResource(GameResource.Type.Coin, value.Tid);
                    break;
                // Other class names keep whatever resource was set before.
                default:
                    break;
            }
            iso.Position = entity.position;
            // Assigned through the property, so FrontHandle also runs for the initial facing.
            Front = entity.Front;
        }

    }

    public void SetActive(float second)
    {
        if (second <= 0) Active();
        else
        {
            Inactive();
            // Invoke finds Active by name after the given seconds; zero or a negative value shows
            // the view at once.
            Invoke("Active", second);
        }
    }

    protected virtual void Active()
    {
        isActive = true;
        gameObject.SetActive(true);
    }

    protected virtual void Inactive()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        KBEngine.Event.deregisterOut(this);
    }
}
/// <summary>
/// 实体ID对应对象
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class View<T> : View where T : KBEngine.GameEntity
{
    /// <summary>
    /// Hides the base property with a read-only typed version. The cast throws if the stored entity
    /// is not a T, and assignment still goes through the base View type.
    /// </summary>
    public T entity
    {
        get
        {
            return (T)_entity;
        }
    }
}
