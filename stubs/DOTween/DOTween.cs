// Stand-in for DOTween (DG.Tweening), a working replacement: tweens and sequences run on the stand-in
// engine's frame loop (UnityEngine.Engine.Frame calls DOTween.StandInStep). Eases are played linearly.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // The game's scripts only name this namespace in a using; a namespace without types is not emitted.
    internal class OptionsPlaceholder
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc,
        OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce,
        OutBounce, InOutBounce, Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete;
        internal bool active = true, started, completed;
        internal bool nested;
        internal float position;

        // Length on a parent's timeline: the delay and every loop.
        internal float FullLength
        {
            get { return delay + duration * (loops < 0 ? 1 : loops); }
        }

        internal virtual void Startup()
        {
        }

        // Draws the tween at a time within one loop (0..duration).
        internal abstract void Render(int loop, float time);

        // Moves the tween to a position counted from its creation, delay included.
        internal void Goto(float pos)
        {
            position = pos;
            if (pos < delay || !active)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
            }
            float t = pos - delay;
            float end = loops < 0 ? (duration <= 0 ? 0 : float.PositiveInfinity) : duration * loops;
            bool done = t >= end;
            int loop;
            float local;
            if (done)
            {
                loop = Math.Max(loops, 1) - 1;
                local = duration;
            }
            else
            {
                loop = (int)(t / duration);
                local = t - loop * duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                local = duration - local;
            }
            Render(loop, local);
            if (done && !completed)
            {
                completed = true;
                onComplete?.Invoke();
                if (!nested)
                {
                    Kill();
                }
            }
        }

        // Puts a nested tween back at the start of its parent's new loop.
        internal virtual void Rewind()
        {
            position = 0;
            completed = false;
        }

        internal void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete && !completed && loops >= 0)
            {
                Goto(FullLength);
            }
            active = false;
            DOTween.tweens.Remove(this);
            if (this is Sequence seq)
            {
                foreach (var item in seq.items)
                {
                    item.tween?.Kill();
                }
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetStart(object value);

        internal abstract void MakeFrom();
    }

    internal sealed class Tweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private T start, end;
        private bool startSet;

        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (!startSet)
            {
                start = getter();
                startSet = true;
            }
        }

        internal override void Render(int loop, float time)
        {
            float f = duration > 0 ? time / duration : 1f;
            // Incremental loops go on from where the last loop ended: the line is extended.
            setter(lerp(start, end, loopType == LoopType.Incremental ? loop + f : f));
        }

        internal override void SetStart(object value)
        {
            start = (T)value;
            startSet = true;
        }

        internal override void MakeFrom()
        {
            start = end;
            end = getter();
            startSet = true;
            setter(start);
        }
    }

    public sealed class Sequence : Tween
    {
        internal sealed class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        internal readonly List<Item> items = new List<Item>();
        private float lastInsert;
        private int lastLoop = -1;

        internal void Add(float at, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.nested = true;
                DOTween.tweens.Remove(tween);
                duration = Math.Max(duration, at + tween.FullLength);
                lastInsert = at;
            }
            else
            {
                duration = Math.Max(duration, at);
            }
            // Kept in time order so that a long frame plays the timeline in order.
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at)
            {
                i--;
            }
            items.Insert(i, new Item { at = at, tween = tween, callback = callback });
        }

        internal float LastInsert
        {
            get { return lastInsert; }
        }

        internal void Prepend(float interval)
        {
            foreach (var item in items)
            {
                item.at += interval;
            }
            duration += interval;
        }

        internal override void Rewind()
        {
            base.Rewind();
            lastLoop = -1;
        }

        internal override void Render(int loop, float time)
        {
            if (loop != lastLoop)
            {
                if (lastLoop >= 0)
                {
                    RenderItems(duration);
                }
                if (lastLoop >= 0 || loop > 0)
                {
                    foreach (var item in items)
                    {
                        item.fired = false;
                        item.tween?.Rewind();
                    }
                }
                lastLoop = loop;
            }
            RenderItems(time);
        }

        private void RenderItems(float time)
        {
            foreach (var item in items)
            {
                if (!active)
                {
                    return;
                }
                if (item.tween == null)
                {
                    if (time >= item.at && !item.fired)
                    {
                        item.fired = true;
                        item.callback?.Invoke();
                    }
                }
                else if (time >= item.at || item.tween.position > 0)
                {
                    item.tween.Goto(Math.Max(0, time - item.at));
                }
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            return Add(new Tweener<T>(getter, setter, end, duration, lerp));
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Lerp);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(Lerp(a, b, t)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Lerp);
        }

        // The virtual tween: a float from startValue to endValue handed to the setter.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float value = startValue;
            return Make(() => value, x => setter(value = x), endValue, duration, Lerp);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        // Advances every running tween by dt seconds (the frame's scaled time). Tweens whose target
        // object was destroyed are killed without callbacks.
        internal static void StandInStep(float dt)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (tween.target is UnityEngine.Object o && o == null)
                {
                    tween.Kill();
                    continue;
                }
                try
                {
                    tween.Goto(tween.position + dt);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    tween.Kill();
                }
            }
        }

        internal static void StandInReset()
        {
            foreach (var tween in tweens.ToArray())
            {
                tween.active = false;
            }
            tweens.Clear();
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.active && Equals(tween.target, target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // The ease is only stored and Render never reads it, unlike DOTween, which shapes the
            // tween's progress with it.
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // The target jumps to the given value now and tweens back to where it was.
        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static Tweener ChangeStartValue(this Tweener t, object newStartValue)
        {
            t.SetStart(newStartValue);
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.Add(s.LastInsert, t, null);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.Add(s.duration, null, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.Add(atPosition, null, callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s.Prepend(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && !t.completed;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener On(Tweener t, object target)
        {
            t.target = target;
            return t;
        }

        // A tween of a value added to what the property held when the tween started.
        private static Tweener Offset(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 by, float duration)
        {
            Vector3 basis = default(Vector3);
            return On(DOTween.Make(() =>
            {
                basis = get();
                return new Vector3(0, 0, 0);
            }, v => set(basis + v), by, duration, DOTween.Lerp), target);
        }

        // Punch and shake end where they began; they only last their duration here.
        private static Tweener Hold(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration)
        {
            Vector3 basis = default(Vector3);
            return On(DOTween.Make(() =>
            {
                basis = get();
                return 0f;
            }, f => set(basis), 0f, duration, DOTween.Lerp), target);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return On(DOTween.Make(() => t.position, v => t.position = v, endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return On(DOTween.Make(() => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return On(DOTween.Make(() => t.localPosition, v => t.localPosition = v, endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return On(DOTween.Make(() => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration)
        {
            return On(DOTween.Make(() => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return On(DOTween.Make(() => t.localScale, v => t.localScale = v, endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
        {
            return On(DOTween.Make(() => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
        {
            return On(DOTween.Make(() => t.localScale.y, y => t.localScale = new Vector3(t.localScale.x, y, t.localScale.z), endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                return Offset(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
            }
            // Fast and FastBeyond360 both interpolate the Euler angles straight from start to end
            // here. This is unlike DOTween, whose Fast mode takes the shortest way and never turns
            // past 360 degrees.
            return On(DOTween.Make(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                return Offset(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
            }
            return On(DOTween.Make(() => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, DOTween.Lerp), t);
        }

        /// <summary>
        /// vibrato and elasticity are ignored here, and the punch vector is never applied; DOTween
        /// uses all of them to shape the punch.
        /// </summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Hold(t, () => t.localScale, v => t.localScale = v, duration);
        }

        public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Hold(t, () => t.localEulerAngles, v => t.localEulerAngles = v, duration);
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90)
        {
            return Hold(t, () => t.localScale, v => t.localScale = v, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration)
        {
            return On(DOTween.Make(() => t.sizeDelta, v => t.sizeDelta = v, endValue, duration, DOTween.Lerp), t);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return On(DOTween.Make(() => g.color.a, a => g.color = new Color(g.color.r, g.color.g, g.color.b, a), endValue, duration, DOTween.Lerp), g);
        }

        public static Tweener DOFade(this SpriteRenderer s, float endValue, float duration)
        {
            return On(DOTween.Make(() => s.color.a, a => s.color = new Color(s.color.r, s.color.g, s.color.b, a), endValue, duration, DOTween.Lerp), s);
        }

        public static Tweener DOFade(this CanvasGroup c, float endValue, float duration)
        {
            return On(DOTween.Make(() => c.alpha, a => c.alpha = a, endValue, duration, DOTween.Lerp), c);
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return On(DOTween.Make(() => image.fillAmount, f => image.fillAmount = f, Mathf.Clamp01(endValue), duration, DOTween.Lerp), image);
        }

        // Kills the tweens whose target is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }
    }

    // The editor-made tween component: only its state is kept (nothing is animated here).
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public bool isPlaying = true;
        public string lastRestartedId;

        public void DOPause()
        {
            isPlaying = false;
        }

        // Restarts the animations with this id on the same object.
        public void DORestartById(string id)
        {
            lastRestartedId = id;
            foreach (var animation in GetComponents<DOTweenAnimation>())
            {
                if (animation.id == id)
                {
                    animation.isPlaying = true;
                }
            }
        }
    }
}
