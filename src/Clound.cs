/*
 * Makes an object bob up and down without end: Start picks a random offset and sign once, then
 * Drifting tweens local Y toward a random fraction of that offset and back, and each return starts
 * the next cycle.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Clound : MonoBehaviour
{
	public float scope;
    private float defaultPositionY;
	
	// Use this for initialization
	private void Start ()
    {
		scope = UnityEngine.Random.Range(scope / 2, scope);
		if (UnityEngine.Random.Range(0, 2) == 1)
		{
			scope *= -1;
		}
		defaultPositionY = transform.localPosition.y;
        // With the int overload of Random.Range the upper bound is exclusive, so this first delay
        // is always one second.
        Invoke("Drifting", UnityEngine.Random.Range(1, 2));
	}
    private void Drifting()
    {
        transform.DOLocalMoveY(defaultPositionY + scope / UnityEngine.Random.Range(1.2f, 2), 0.6f).OnComplete(() =>
        {
            transform.DOLocalMoveY(defaultPositionY, 0.6f).OnComplete(() =>
            {
                Drifting();
            });
        });
    }
}
