/*
 * Switches a Blur image effect on or off and sets or tweens its iteration count, which is always
 * kept within 0 to 10.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

public class BlurCamera : MonoBehaviour {

    public Blur blur;
	
    public void SetBlur(bool value)
    {
        blur.enabled = value;
    }

    public void SetInteration(int value)
    {
        value = Mathf.Clamp(value, 0, 10);
        blur.iterations = value;
    }

    public Tweener DOInteration(int value, float duration)
    {
        // The tween starts from the live iteration count. Each step goes through SetInteration, so
        // values outside 0–10 are clamped. SetTarget(this) lets a DOKill on this component stop
        // it.
        return DOTween.To(() => blur.iterations, x => SetInteration(x), value, duration).SetTarget(this);
    }
}
