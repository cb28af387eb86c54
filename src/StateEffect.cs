/*
 * Animates three sprites orbiting the parent in isometric space, one full turn every 2.2 seconds.
 * Each sprite's image is picked from its angle, and its colour is copied from the parent.
 */
using Assets.UltimateIsometricToolkit.Scripts.Utils;
using DG.Tweening;
using System;
using UnityEngine;

public class StateEffect : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares the same orbit offset.
    /// </summary>
    static Vector3 defaultPosition;
    private SpriteRenderer[] childs;
    private float[] angle;

    [SerializeField]
    public Sprite[] sprites;

    private SpriteRenderer parentRenderer;

    private Quaternion quaternion;

    void Awake()
    {
        defaultPosition = Isometric.IsoToUnitySpace(new Vector3(0.3f, 0, 0.3f));
        parentRenderer = this.GetComponentInParent<SpriteRenderer>();
        childs = new SpriteRenderer[3];
        for (int i = 0; i < childs.Length; i++)
        {
            childs[i] = new GameObject("state", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            childs[i].transform.parent = this.transform;
        }
    }

    void OnEnable()
    {
        // Angles restart 120 degrees apart each time the object is enabled.
        angle = new float[] { 0, -120, -240 };
        for (int j =0;j<childs.Length;j++)
        {
            quaternion = Quaternion.AngleAxis(angle[j], Isometric.IsoToUnitySpace(Vector3.up));
            childs[j].transform.localPosition = quaternion * defaultPosition;
        }
    }
    void Update()
    {
        for (int i = 0; i < childs.Length; i++)
        {
            // About 163.6 degrees per second; the wrap keeps angles between -360 and 0.
            angle[i] = angle[i] - (360/ 2.2f) * Time.deltaTime;
            if (angle[i] < -360)
                angle[i] = angle[i] + 360;
            quaternion = Quaternion.AngleAxis(angle[i], Isometric.IsoToUnitySpace(Vector3.up));
            childs[i].transform.localPosition = quaternion * defaultPosition;
            // The fraction of the turn picks the sprite: with 4 sprites, an angle of -100 gives
            // 0.28 * 4 = 1.11, so index 1. The clamp keeps -360 from indexing past the end.
            int spriteIndex = Mathf.Clamp(Mathf.RoundToInt((angle[i] / -360) * sprites.Length), 0, sprites.Length - 1);
            if (childs[i].sprite != sprites[spriteIndex])
            {
                childs[i].sprite = sprites[spriteIndex];
            }
            if(!childs[i].color.Equals(parentRenderer.color))
            {
                childs[i].color = parentRenderer.color;
            }
        }
    }
}
