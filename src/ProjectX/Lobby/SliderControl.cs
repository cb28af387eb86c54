/*
 * Turns a horizontal scrollbar into a paged swiper for the lobby pages, with one highlighted
 * button per page. The scrollbar range from 0 to 1 is split evenly, so page i sits at i divided by
 * the page count minus one. Drags move the value directly. On drag end, a fast swipe steps one
 * page and a slow drag snaps to the nearest page. Both go through ChangePage, which tweens the
 * scrollbar, animates the buttons and tells each page whether it is entering or leaving.
 * ScrollControl forwards horizontal drags here from vertical scroll areas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ProjectX.Lobby
{
    public class SliderControl : MonoBehaviour
        , IDragHandler
        , IBeginDragHandler
        , IEndDragHandler
    {
        public Scrollbar scrollbar;

        /// <summary>
        /// 底下按鈕框的Transform
        /// </summary>
        public RectTransform[] BtnTransform;

        /// <summary>
        /// 目標頁面組，包括了所有的物件
        /// </summary>
        public LobbyPage[] Pages;
        /// <summary>
        /// Starts at index 1; nothing here moves the scrollbar or buttons there until ChangePage
        /// runs.
        /// </summary>
        private int CurrentPage = 1;

        private int MaxPage { get { return Pages.Length; } }
        /// <summary>
        /// For example, 3 pages give an offset of 0.5, so the pages sit at 0, 0.5 and 1; at least
        /// two pages are needed.
        /// </summary>
        private float PageOffset { get { return 1.0f / (MaxPage - 1); } }
        /// <summary>
        /// For example, with 3 pages a value of 0.7 gives 0.7 / 0.5 = 1.4, which rounds to page 1.
        /// </summary>
        private int DynamicCurrentPage { get { return Mathf.RoundToInt(scrollbar.value / PageOffset); } }   //以Scrollbar的值為主，那個值最接近就當作頁面

        #region Change Page method
        public void ChangePage(int pageIndex)
        {
            // The sound plays only on a real page change, but tweens are always reset so a partial
            // drag snaps back.
            // Out-of-range indices from swipes past the ends clamp to the first or last page.
            pageIndex = Mathf.Clamp(pageIndex, 0, MaxPage - 1);
            if (CurrentPage != pageIndex)
            {
                CurrentPage = pageIndex;
                GetComponent<AudioSource>().Play();
            }

            KillAllTween();

            // Buttons and pages share indices, so button i highlights page i.
            for (int i = 0; i < BtnTransform.Length; i++)
            {
                BtnTransform[i].DOScale(CurrentPage == i ? 1.4f : 1f, 0.3f);
                BtnTransform[i].DOLocalMoveY(CurrentPage == i ? 10f : 3.7f, 0.3f);
            }
            // Tweens from the current value to the page's position over 0.5 seconds; when the
            // tween begins, OnStart tells the target page it is entering and every other page it
            // is leaving.
            this.tween = DOTween.To(x => scrollbar.value = x, scrollbar.value, CurrentPage * PageOffset, 0.5f)
                                .SetEase(Ease.OutExpo)
                                .OnStart(() =>
                                {
                                    for (int i = 0; i < Pages.Length; i++)
                                    {
                                        if (CurrentPage == i)
                                            Pages[i].OnPageIn();
                                        else
                                            Pages[i].OnPageLeave();
                                    }
                                });
        }

        void KillAllTween()
        {
            // Stopping the page tween and the button tweens lets a new drag or page change take
            // over without old tweens still writing the same values.
            this.tween.Kill();

            for (int i = 0; i < BtnTransform.Length; i++)
            {
                BtnTransform[i].DOKill();
            }
        }
        #endregion

        #region Drag Callback event

        public void OnDrag(PointerEventData eventData)
        {
            // Ignores movement until the pointer is 30 pixels from the press point; after that,
            // dragging a full screen width moves one page offset, and the subtraction makes a
            // leftward drag head to the next page.
            if (Vector3.Distance(eventData.pressPosition, eventData.position) > 30.0f)
                scrollbar.value -= eventData.delta.x / Screen.width * PageOffset;
        }

        private float pressTime;
        private Tween tween;
        #endregion

        #region Unity IEventSystemHandler method


        /// <summary>
        /// 若開始拖拉的方向為水平，就認定使用這個控制項來執行拖拉的效果
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            // Neighbouring pages are activated so they show during the drag; EnablePages clamps
            // the range, e.g. from page 0 it enables pages 0 and 1.
            this.EnablePages(CurrentPage - 1, CurrentPage + 1);
            this.KillAllTween();
            pressTime = Time.time;
        }

        /// <summary>
        ///判斷拖拉的速度來是期動頁面
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (Vector3.Distance(eventData.pressPosition, eventData.position) > 30.0f)
            {
                // A swipe is a last-frame movement over 5 pixels or a drag shorter than 0.3
                // seconds; e.g. a rightward swipe has a positive delta, gives move 1 and goes to
                // the previous page.
                bool isSwipe = (Mathf.Abs(eventData.delta.x) > 5f || Time.time - pressTime < 0.3f);
                if (isSwipe)
                {
                    int move = eventData.delta.x > 0 ? 1 : -1;
                    this.ChangePage(CurrentPage - move);
                }
                else
                    this.ChangePage(DynamicCurrentPage);
            }
        }
        #endregion

        #region Dinamic Disable/Enable Pages method
        void DisablePages()
        {
            for (int i = 0; i < MaxPage; i++)
            {
                if (i != CurrentPage && i != 1)
                    Pages[i].gameObject.SetActive(false);
            }
        }

        void EnablePages(int from, int to)
        {
            // Orders and clamps the bounds, so either argument order and out-of-range pages both
            // work.
            int start = Mathf.Clamp(from < to ? from : to, 0, MaxPage - 1);
            int finish = Mathf.Clamp(from < to ? to : from, 0, MaxPage - 1);

            for (int i = start; i <= finish; i++)
                Pages[i].gameObject.SetActive(true);
        }
        #endregion

    }
}
