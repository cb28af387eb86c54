/*
 * Turns a tutorial avatar by swipe. Once a drag moves more than 10 pixels from where it began, the
 * screen offset is converted to isometric space and its dominant axis chooses one of four facings,
 * at most once per drag.
 */
using System;
using UnityEngine;
using Assets.UltimateIsometricToolkit.Scripts.Utils;

using UnityEngine.EventSystems;

namespace Tutorial
{
    /// <summary>
    /// 拖动控制角色方向
    /// </summary>
    public class AvatarController :MonoBehaviour, IDragHandler, IBeginDragHandler
    {
        [SerializeField]
        GameAvatar gameAvatar;
        bool isDrag;
        public void OnBeginDrag(PointerEventData eventData)
        {
            isDrag = true;
        }
        public void OnDrag(PointerEventData eventData)
        {
            if (isDrag && Vector2.Distance(eventData.position, eventData.pressPosition) > 10)
            {
                Vector3 offset = (eventData.position - eventData.pressPosition);
                isDrag = false;
                ChangeFront(Isometric.UnityToIsoSpace(offset));
            }
        }


        private void ChangeFront(Vector3 offset)
        {
            byte front;
            if (Math.Abs(offset.x) > Math.Abs(offset.z))
            {
                // Facing codes match View.Forward: 3 is +x, 1 is -x, 0 is +z and 2 is -z.
                front = (byte)(offset.x > 0 ? 3 : 1);
            }
            else
            {
                front = (byte)(offset.z > 0 ? 0 : 2);
            }
            gameAvatar.changeFront(front);
        }
    }
}
