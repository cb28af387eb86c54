/*
 * Decides at the start of each drag whether the gesture belongs to this vertical ScrollRect or to
 * the page slider. The first drag delta picks the route for the whole gesture, and later drag and
 * end calls follow the stored routeThis flag. The ScrollRect is switched back on at every drag
 * end.
 */
using ProjectX.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollControl : MonoBehaviour
    , IBeginDragHandler
    , IDragHandler
    , IEndDragHandler
{
    public SliderControl sliderControl;
    private bool routeThis = true;
    private ScrollRect scrollRect;

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        // 如果水平位移大于垂直位移，認定為Slider的控制
        // 因為是判斷開始拖拉的方向，所以在開始拖拉之後，此控制項會自動Disable來改變拖拉的控制項
        // 一旦啟用了Slider的控制之後，就會一直執行Slider的操作至拖拉結束
        Vector2 delta = eventData.delta;
        
        if (System.Math.Abs(delta.x) > System.Math.Abs(delta.y))
        {
            routeThis = false;
            // Disabling the ScrollRect keeps it from scrolling along with the slider for the rest
            // of the drag.
            scrollRect.enabled = false;
            sliderControl.OnBeginDrag(eventData);
        }
        else
            routeThis = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!routeThis)
            sliderControl.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!routeThis)
            sliderControl.OnEndDrag(eventData);
       
        scrollRect.enabled = true;
    }

}
