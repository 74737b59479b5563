// Stand-in for the LeanTween tween library (not the library itself): tweens run from the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeInCubic, easeOutCubic, easeInOutCubic, easeInBack }

public partial class LTDescr
{
    internal enum Kind { LeanTween, CrossFade, DOTween }

    internal Kind kind;
    internal UnityEngine.Object target;   // dropped once this is destroyed; null for a delayed call
    internal GameObject gameObject;
    internal Action<float> apply;         // takes the eased progress 0..1 of one leg
    internal float time, passed;
    internal int loops;                    // 0 once, -1 forever, else legs (ping-pong: there-and-back trips)
    internal bool pingPong, backwards, done;
    internal int legsDone;
    internal LeanTweenType ease;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

    public LTDescr setLoopPingPong() { pingPong = true; if (loops == 0) loops = -1; return this; }

    public LTDescr setLoopPingPong(int loops) { pingPong = true; this.loops = loops; return this; }

    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    internal static float Ease(LeanTweenType e, float t)
    {
        switch (e)
        {
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
            case LeanTweenType.easeInBack: return 2.70158f * t * t * t - 1.70158f * t * t;
            default: return t;
        }
    }

    // One frame; true when the tween has ended.
    internal bool Step(float dt)
    {
        passed += dt;
        float r = time <= 0f ? 1f : Math.Min(passed / time, 1f);
        apply?.Invoke(Ease(ease, backwards ? 1f - r : r));
        if (r < 1f)
            return false;
        legsDone++;
        int legs = loops == 0 ? 1 : pingPong ? loops * 2 : loops;
        if (loops >= 0 && legsDone >= legs)
            return true;
        passed = time > 0f ? passed - time : 0f;
        if (pingPong)
            backwards = !backwards;
        return false;
    }
}

public partial class LeanTween
{
    public static int EVENTS_MAX = 10;
    private static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        EngineLoop.OnFrame += Frame;
        EngineLoop.OnReset += () => { foreach (LTDescr t in tweens) t.done = true; tweens.Clear(); };
    }

    /// <summary>
    /// Empty here, because this stub's tween list grows as needed and starts through the static
    /// constructor, unlike LeanTween, whose init sizes its pool of tweens.
    /// </summary>
    public static void init() { }

    private static void Frame()
    {
        foreach (LTDescr t in tweens.ToArray())
        {
            if (t.done)
                continue;
            if (!ReferenceEquals(t.target, null) && t.target == null)
            {
                Drop(t);
                continue;
            }
            bool ended;
            try { ended = t.Step(Time.deltaTime); }
            catch (Exception e) { EngineLoop.Report(e); ended = true; }
            if (!ended)
                continue;
            Drop(t);
            if (t.onComplete != null)
            {
                try { t.onComplete(); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }
    }

    private static void Drop(LTDescr t)
    {
        t.done = true;
        tweens.Remove(t);
    }

    internal static LTDescr Add(LTDescr.Kind kind, UnityEngine.Object target, GameObject go, float time, Action<float> apply)
    {
        if (kind == LTDescr.Kind.CrossFade)
            foreach (LTDescr old in tweens.Where(t => t.kind == kind && ReferenceEquals(t.target, target)).ToArray())
                Drop(old);
        LTDescr d = new LTDescr { kind = kind, target = target, gameObject = go, time = time, apply = apply };
        tweens.Add(d);
        return d;
    }

    private static LTDescr Add(Component c, float time, Action<float> apply)
    {
        return Add(LTDescr.Kind.LeanTween, c.gameObject, c.gameObject, time, apply);
    }

    private static LTDescr Vector(Transform tr, Vector3 from, Vector3 to, float time, Action<Vector3> set)
    {
        return Add(tr, time, e => set(from + (to - from) * e));
    }

    private static float Lerp(float from, float to, float e) { return from + (to - from) * e; }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(LTDescr.Kind.LeanTween, null, null, delayTime, null).setOnComplete(callback);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(tr, tr.position, to, time, v => tr.position = v);
    }

    // A RectTransform moves by its anchored position.
    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector3 from = rectTrans.anchoredPosition;
        return Vector(rectTrans, from, to, time, v => rectTrans.anchoredPosition = v);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(tr, tr.localPosition, to, time, v => tr.localPosition = v);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        float from = tr.localPosition.x;
        return Add(tr, time, e => { Vector3 p = tr.localPosition; p.x = Lerp(from, to, e); tr.localPosition = p; });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        float from = tr.localPosition.y;
        return Add(tr, time, e => { Vector3 p = tr.localPosition; p.y = Lerp(from, to, e); tr.localPosition = p; });
    }

    // Turns the world Euler angles to the given ones.
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(tr, tr.eulerAngles, to, time, v => tr.eulerAngles = v);
    }

    // Turns by add degrees about the local axis.
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = tr.localEulerAngles;
        return Vector(tr, from, from + axis * add, time, v => tr.localEulerAngles = v);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return Vector(tr, tr.localScale, to, time, v => tr.localScale = v);
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        return scale(rectTrans.gameObject, to, time);
    }

    // The alpha of every graphic on the object and below it.
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        return Alpha(rectTrans, rectTrans.GetComponentsInChildren<Graphic>(true), to, time);
    }

    public static LTDescr textAlpha(RectTransform rectTrans, float to, float time)
    {
        return Alpha(rectTrans, rectTrans.GetComponentsInChildren<Text>(true), to, time);
    }

    private static LTDescr Alpha(RectTransform rectTrans, IEnumerable<Graphic> graphics, float to, float time)
    {
        var from = graphics.Select(g => new KeyValuePair<Graphic, float>(g, g.color.a)).ToArray();
        return Add(rectTrans, time, e =>
        {
            foreach (var g in from)
            {
                if (g.Key == null)
                    continue;
                Color c = g.Key.color;
                c.a = Lerp(g.Value, to, e);
                g.Key.color = c;
            }
        });
    }

    /// <summary>
    /// A null object gives false here, unlike LeanTween, which answers whether any tween at all is
    /// running.
    /// </summary>
    public static bool isTweening(GameObject gameObject)
    {
        return tweens.Any(t => t.kind == LTDescr.Kind.LeanTween && !t.done && t.gameObject == gameObject && !ReferenceEquals(gameObject, null));
    }

    public static void cancelAll() { cancelAll(false); }

    public static void cancelAll(bool callComplete)
    {
        foreach (LTDescr t in tweens.Where(t => t.kind == LTDescr.Kind.LeanTween).ToArray())
        {
            Drop(t);
            if (callComplete && t.onComplete != null)
                t.onComplete();
        }
    }
}

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo }

    public partial class Tween
    {
        internal LTDescr descr;
    }

    public partial class Tweener : Tween { }

    public static partial class TweenSettingsExtensions
    {
        // DOTween counts each leg as a loop.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.descr.pingPong = loopType == LoopType.Yoyo;
            t.descr.loops = loops < 0 ? -1 : t.descr.pingPong ? (loops + 1) / 2 : loops;
            return t;
        }

        // Only endless loops are started here, so killing on completion never comes up.
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { return t; }
    }

    public static partial class ShortcutExtensions
    {
        public static Tweener DOFade(this Outline target, float endValue, float duration)
        {
            float from = target.effectColor.a;
            return new Tweener { descr = LeanTween.Add(LTDescr.Kind.DOTween, target, target.gameObject, duration, e =>
            {
                Color c = target.effectColor;
                c.a = from + (endValue - from) * e;
                target.effectColor = c;
            }) };
        }
    }
}
