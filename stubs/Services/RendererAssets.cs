// Stand-ins for renderer-side assets (plain, no rendering): ProCamera2D, the Standard Assets Blur image effect and UI Extensions' HorizontalScrollSnap; only the members the game's scripts call.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class CameraTarget
    {
        public Transform TargetTransform;
        public float TargetInfluenceH = 1;
        public float TargetInfluenceV = 1;
        public Vector2 TargetOffset;
    }

    /// <summary>The camera follows the influence-weighted centre of its targets each LateUpdate (no smoothing).</summary>
    public class ProCamera2D : MonoBehaviour
    {
        public static ProCamera2D Instance { get; private set; }

        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        public CameraTarget AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f, float targetInfluenceV = 1f,
                                            float duration = 0f, Vector2 targetOffset = default(Vector2))
        {
            var target = new CameraTarget
            {
                TargetTransform = targetTransform,
                TargetInfluenceH = targetInfluenceH,
                TargetInfluenceV = targetInfluenceV,
                TargetOffset = targetOffset
            };
            CameraTargets.Add(target);
            return target;
        }

        public void RemoveCameraTarget(Transform targetTransform, float duration = 0f)
        {
            CameraTargets.RemoveAll(t => t.TargetTransform == targetTransform);
        }

        void LateUpdate()
        {
            CameraTargets.RemoveAll(t => t.TargetTransform == null);
            float x = 0, y = 0, weightH = 0, weightV = 0;
            foreach (CameraTarget target in CameraTargets)
            {
                Vector3 p = target.TargetTransform.position;
                x += (p.x + target.TargetOffset.x) * target.TargetInfluenceH;
                y += (p.y + target.TargetOffset.y) * target.TargetInfluenceV;
                weightH += target.TargetInfluenceH;
                weightV += target.TargetInfluenceV;
            }
            Vector3 position = transform.position;
            if (weightH > 0)
                position.x = x / weightH;
            if (weightV > 0)
                position.y = y / weightV;
            transform.position = position;
        }
    }

    /// <summary>Zooms by the speed the game reports; the stand-in only keeps it.</summary>
    public class ProCamera2DSpeedBasedZoom : MonoBehaviour
    {
        public float CurrentVelocity;
    }

    /// <summary>Marks an area that pulls the camera; nothing is rendered here.</summary>
    public class ProCamera2DTriggerInfluence : MonoBehaviour
    {
    }
}

namespace UnityStandardAssets.ImageEffects
{
    /// <summary>A camera blur: on while enabled, with its strength in iterations (nothing is drawn).</summary>
    public class Blur : MonoBehaviour
    {
        public int iterations = 3;
        public float blurSpread = 0.6f;
    }
}

namespace UnityEngine.UI.Extensions
{
    /// <summary>A paged carousel: the pages are the children of content (this object when none is set).</summary>
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [System.Serializable]
        public class SelectionChangeEndEvent : UnityEvent<int>
        {
        }

        public Transform content;
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();

        public int CurrentPage { get; private set; }

        Transform Content
        {
            get { return content != null ? content : transform; }
        }

        public void AddChild(GameObject go)
        {
            go.transform.SetParent(Content, false);
        }

        public void RemoveAllChildren(out GameObject[] childrenRemoved)
        {
            Transform parent = Content;
            childrenRemoved = new GameObject[parent.childCount];
            for (int i = childrenRemoved.Length - 1; i >= 0; i--)
            {
                childrenRemoved[i] = parent.GetChild(i).gameObject;
                childrenRemoved[i].transform.SetParent(null, false);
            }
            CurrentPage = 0;
        }

        /// <summary>An index outside the pages is ignored; otherwise the page becomes current and the selection event fires.</summary>
        public void GoToScreen(int screenIndex)
        {
            if (screenIndex < 0 || screenIndex >= Content.childCount)
                return;
            CurrentPage = screenIndex;
            OnSelectionChangeEndEvent.Invoke(screenIndex);
        }
    }
}
