/*
 * Turns the clock pointer once around over the given seconds, then hands the clock back to
 * Effect's pool.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class Effect_Clock : MonoBehaviour
{
    public Transform Pointer;

    public void SetClock(float second)
    {
        // Pooled clocks keep the pointer's last angle, so it is reset first.
        Pointer.localEulerAngles = Vector3.zero;
        Pointer.DOLocalRotate(new Vector3(0, 0, 359), second, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).OnComplete(() =>
        {
            Effect.Instance.Reclaim(gameObject);
        });
    }
}
