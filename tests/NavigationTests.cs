/*
 * Covers lobby navigation. SliderControl pages across LobbyPages through ChangePage and the drag
 * handlers, and ScrollControl hands horizontal drags to it. The TelescopicBrake header follows a
 * scroll value, TipUI cycles its tips, and ShopPage pops its products in. PutSlider builds three
 * pages with the scrollbar at 0.5, so scrollbar values 0, 0.5 and 1 stand for pages 0, 1 and 2.
 * After each move, Engine.Run(0.6f) lets the page animation settle before the scrollbar and page
 * hooks are checked.
 */
using System.Collections.Generic;
using System.Linq;
using ProjectX.Lobby;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class NavigationTests : GameTest
{
    /// <summary>A lobby page as the scene holds one; it notes what the slider raised on it.</summary>
    class NotedPage : LobbyPage
    {
        public readonly List<string> Noted = new List<string>();

        /// <summary>
        /// Each hook appends its own word, so a page's list records the order of hooks the slider
        /// raised on it.
        /// </summary>
        protected override void PageAwake() { Noted.Add("awake"); }
        protected override void PageIn() { Noted.Add("in"); }
        protected override void PageLeave() { Noted.Add("leave"); }
    }

    static PointerEventData Pointer(float pressX, float x, float deltaX, float deltaY = 0)
    {
        // Puts the press at (pressX, 0) and the current position at (x, deltaY), so the delta's
        // vertical part also appears as the position's y.
        return new PointerEventData(null) { pressPosition = new Vector2(pressX, 0), position = new Vector2(x, deltaY), delta = new Vector2(deltaX, deltaY) };
    }

    /// <summary>The lobby's slider over three pages (the scene starts on page 1) with a button frame for each.</summary>
    static SliderControl PutSlider(params LobbyPage[] pages)
    {
        var slider = Put<SliderControl>();
        // Gives the slider an AudioSource with the page-flip clip, so a page change can be heard
        // through isPlaying.
        slider.gameObject.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/PageFlip");
        slider.Pages = pages.Length > 0 ? pages : new LobbyPage[] { Put<NotedPage>(), Put<NotedPage>(), Put<NotedPage>() };
        // Makes one button frame per page, because the slider scales the frame of the current
        // page.
        slider.BtnTransform = slider.Pages.Select((p, i) => (RectTransform)new GameObject("Btn" + i).transform).ToArray();
        slider.scrollbar.value = 0.5f;
        return slider;
    }

    static List<string> Noted(SliderControl slider, int page)
    {
        return ((NotedPage)slider.Pages[page]).Noted;
    }

    [Fact]
    public void ChangePageClampsRaisesPageEventsAndMovesTheScrollbar()
    {
        var slider = PutSlider();
        var audio = slider.GetComponent<AudioSource>();

        // Moving from page 1 to page 2 plays the flip sound, sets the bar to 1 and scales button 2
        // to 1.4 while button 1 returns to 1. Page 2 gets PageAwake on its first showing, and page
        // 0 gets PageLeave even though it was not the current page.
        slider.ChangePage(2);
        Engine.Run(0.6f);
        Assert.True(audio.isPlaying);
        Assert.Equal(1f, slider.scrollbar.value, 3);
        Assert.Equal(new[] { "awake" }, Noted(slider, 2));
        Assert.Equal(new[] { "leave" }, Noted(slider, 0));
        Assert.Equal(1.4f, slider.BtnTransform[2].localScale.x, 3);
        Assert.Equal(1f, slider.BtnTransform[1].localScale.x, 3);

        // -3 is clamped to page 0.
        slider.ChangePage(-3);
        Engine.Run(0.6f);
        Assert.Equal(0f, slider.scrollbar.value, 3);
        Assert.Equal(new[] { "leave", "awake" }, Noted(slider, 0));

        slider.ChangePage(1);
        Engine.Run(0.6f);
        slider.ChangePage(0);
        Engine.Run(0.6f);
        // Page 0's second arrival raises PageIn, not PageAwake, so awake comes only on a first
        // showing. Every move raises leave on each page not arrived at, which is why page 2
        // collects three leaves.
        Assert.Equal(new[] { "leave", "awake", "leave", "in" }, Noted(slider, 0));
        Assert.Equal(new[] { "awake", "leave", "leave", "leave" }, Noted(slider, 2));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AQuickSwipeFlipsOnePageAndASlowDragSnapsToTheNearest()
    {
        var slider = PutSlider();

        // Quick swipe to the right: the previous page.
        slider.OnBeginDrag(Pointer(100, 100, 0));
        // The press and release happen with no time between them, so a 60 px move right counts as
        // a swipe and flips exactly one page back.
        slider.OnDrag(Pointer(100, 160, 60));
        slider.OnEndDrag(Pointer(100, 160, 2));
        Engine.Run(0.6f);
        Assert.Equal(0f, slider.scrollbar.value, 3);
        Assert.Equal(new[] { "awake" }, Noted(slider, 0));

        // Slow drag left across 0.9 of the screen: page 2 is nearest (the bar reaches 0.45).
        slider.OnBeginDrag(Pointer(700, 700, 0));
        // Half a second passes before the moves, which makes this a slow drag rather than a swipe.
        Engine.Run(0.5f);
        // Nine steps of -72 px total -648 px, which is 0.9 of the screen. One screen is half the
        // bar over three pages, so the bar goes from 0 to 0.45.
        for (int i = 1; i <= 9; i++)
        {
            slider.OnDrag(Pointer(700, 700 - i * 72, -72));
        }
        Assert.Equal(0.45f, slider.scrollbar.value, 3);
        slider.OnEndDrag(Pointer(700, 52, -1));
        Engine.Run(0.6f);
        // On release the bar snaps to the nearest page, 0.5, and page 1 gets PageAwake after the
        // leave from the first swipe.
        Assert.Equal(0.5f, slider.scrollbar.value, 3);
        Assert.Equal(new[] { "leave", "awake" }, Noted(slider, 1));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ScrollControlHandsAHorizontalDragToTheSlider()
    {
        var slider = PutSlider();
        var scroll = Put<ScrollControl>();
        scroll.sliderControl = slider;
        var scrollRect = scroll.GetComponent<ScrollRect>();

        // The starting delta (1, 8) is mostly vertical, so the ScrollRect keeps the drag and the
        // slider stays put even after a 100 px move in x.
        scroll.OnBeginDrag(Pointer(300, 300, 1, 8));
        scroll.OnDrag(Pointer(300, 200, -100, 8));
        Assert.True(scrollRect.enabled);
        Assert.Equal(0.5f, slider.scrollbar.value, 3);
        scroll.OnEndDrag(Pointer(300, 200, -100, 8));

        // A starting delta of (-10, 2) is mostly horizontal, so the ScrollRect is disabled at once
        // and the drag goes to the slider. Ending the drag re-enables it, and the slider then
        // flips to page 2.
        scroll.OnBeginDrag(Pointer(300, 300, -10, 2));
        Assert.False(scrollRect.enabled);
        scroll.OnDrag(Pointer(300, 200, -100));
        scroll.OnEndDrag(Pointer(300, 200, -10));
        Assert.True(scrollRect.enabled);
        Engine.Run(0.6f);
        Assert.Equal(1f, slider.scrollbar.value, 3);
        Assert.Equal(new[] { "awake" }, Noted(slider, 2));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TelescopicBrakeShiftsItsPanelsByTheScroll()
    {
        var go = new GameObject("Header");
        // The header starts inactive, so its fields are set before its Awake and OnEnable run.
        go.SetActive(false);
        var brake = go.AddComponent<TelescopicBrake>();
        var left = new GameObject("Left").AddComponent<Image>();
        var right = new GameObject("Right").AddComponent<Image>();
        left.rectTransform.anchoredPosition = new Vector2(-50, 0);
        right.rectTransform.anchoredPosition = new Vector2(50, 0);
        Engine.SetField(brake, "height", 200f);
        Engine.SetField(brake, "LeftAttributes", new[] { left.rectTransform });
        Engine.SetField(brake, "RightAttributes", new[] { right.rectTransform });
        var upper = Field<RectTransform>(brake, "UpperPanel");
        var bottom = Field<RectTransform>(brake, "BottomPanel");
        var scrollRect = Field<ScrollRect>(brake, "scrollRect");
        scrollRect.onValueChanged.AddListener(brake.ValueChangeHandle);
        go.SetActive(true);
        float upperBase = upper.offsetMin.y, bottomBase = bottom.offsetMax.y;

        // At 0.25 both panels move 150 from their base and the side attributes spread to -200 and
        // 200. The left image's alpha follows the position at 0.25, and SmallImage's alpha takes
        // the rest, 0.75.
        scrollRect.verticalNormalizedPosition = 0.25f;
        Frames();
        Assert.Equal(upperBase + 150, upper.offsetMin.y, 3);
        Assert.Equal(bottomBase + 150, bottom.offsetMax.y, 3);
        Assert.Equal(-200f, left.rectTransform.anchoredPosition.x, 3);
        Assert.Equal(200f, right.rectTransform.anchoredPosition.x, 3);
        Assert.Equal(0.25f, left.color.a, 3);
        Assert.Equal(0.75f, Field<Image>(brake, "SmallImage").color.a, 3);

        // Reset animates back, so after 0.6 s the panel and attributes are at their starting
        // values.
        brake.Reset();
        Engine.Run(0.6f);
        Assert.Equal(upperBase, upper.offsetMin.y, 3);
        Assert.Equal(-50f, left.rectTransform.anchoredPosition.x, 3);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TipUIStepsThroughItsTips()
    {
        var tip = Put<TipUI>();
        Frames();
        var text = Field<Text>(tip, "tipText");
        var seen = new List<string> { text.text };
        for (int i = 0; i < 7; i++)
        {
            tip.OnPointerClick(null);
            seen.Add(text.text);
        }
        // The first seven tips are all different and the eighth repeats the first, so the tips
        // cycle with a length of seven.
        Assert.Equal(7, seen.Take(7).Distinct().Count());
        Assert.Equal(seen[0], seen[7]);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShopProductsPopInOnTheFirstPageIn()
    {
        LobbyPlayer();
        var shop = Put<ShopPage>();
        var products = Enumerable.Range(0, 3).Select(i =>
        {
            var p = new GameObject("Product" + i).AddComponent<ProductUI>();
            p.transform.SetParent(shop.transform, false);
            return p;
        }).ToList();
        var slider = PutSlider(Put<NotedPage>(), Put<NotedPage>(), shop);
        Frames();
        // Products stay at scale 0 while the shop, page 2, has not been shown.
        Assert.All(products, p => Assert.Equal(0f, p.transform.localScale.x, 3));

        // The first arrival on the shop page pops every product up to full scale within 0.8 s.
        slider.ChangePage(2);
        Engine.Run(0.8f);
        Assert.All(products, p => Assert.Equal(1f, p.transform.localScale.x, 3));
        Assert.Empty(Engine.Errors);
    }
}
