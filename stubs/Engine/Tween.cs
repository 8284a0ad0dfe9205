// Stand-in for the tween packages: EaseTools.EaseUI, TransitionalObject and LeanTween (LTDescr, LeanTweenType).
// They change the transforms and alphas over time as the packages do; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace EaseTools
{
    /// <summary>
    /// Moves (anchoredPosition), rotates (z) and scales its transform between its start and final values on real time.
    /// On an inactive object a call sets the end value at once.
    /// </summary>
    public class EaseUI : MonoBehaviour
    {
        public Vector2 StartPosition;
        public Vector2 FinalPosition;
        public float DurationPos = 0.5f;
        public Vector2 StartScale = Vector2.one;
        public Vector2 FinalScale = Vector2.one;
        public float DurationScale = 0.5f;
        public float StartAngle;
        public float FinalAngle;
        public float DurationRot = 0.5f;

        private Coroutine moving;
        private Coroutine scaling;
        private Coroutine rotating;

        public void MoveIn() { moving = Run(moving, DurationPos, StartPosition, FinalPosition, SetPosition); }

        public void MoveOut() { moving = Run(moving, DurationPos, FinalPosition, StartPosition, SetPosition); }

        public void ScaleIn() { scaling = Run(scaling, DurationScale, StartScale, FinalScale, SetScale); }

        public void ScaleOut() { scaling = Run(scaling, DurationScale, FinalScale, StartScale, SetScale); }

        public void RotateIn() { rotating = Run(rotating, DurationRot, new Vector2(StartAngle, 0f), new Vector2(FinalAngle, 0f), SetAngle); }

        public void RotateOut() { rotating = Run(rotating, DurationRot, new Vector2(FinalAngle, 0f), new Vector2(StartAngle, 0f), SetAngle); }

        public bool IsMoving() { return Running(moving) || Running(scaling) || Running(rotating); }

        // Coroutines end by themselves, by StopAllCoroutines or by deactivation; a clone's refer to the original.
        private bool Running(Coroutine c) { return c != null && !c.done && c.owner == this; }

        private Coroutine Run(Coroutine previous, float duration, Vector2 from, Vector2 to, Action<Vector2> apply)
        {
            if (Running(previous))
                StopCoroutine(previous);
            if (!gameObject.activeInHierarchy)
            {
                apply(to);
                return null;
            }
            return StartCoroutine(Animate(duration, from, to, apply));
        }

        private static IEnumerator Animate(float duration, Vector2 from, Vector2 to, Action<Vector2> apply)
        {
            float elapsed = 0f;
            apply(from);
            while (elapsed < duration)
            {
                yield return null;
                elapsed += Time.unscaledDeltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                apply(Vector2.LerpUnclamped(from, to, 1f - (1f - t) * (1f - t)));
            }
            apply(to);
        }

        private void SetPosition(Vector2 p)
        {
            if (transform is RectTransform rect)
                rect.anchoredPosition = p;
            else
                transform.localPosition = new Vector3(p.x, p.y, transform.localPosition.z);
        }

        private void SetScale(Vector2 s) { transform.localScale = new Vector3(s.x, s.y, transform.localScale.z); }

        private void SetAngle(Vector2 a) { transform.localRotation = Quaternion.Euler(0f, 0f, a.x); }
    }
}

/// <summary>
/// TriggerTransition shows the object and fades it in; TriggerFadeOut fades it out and then hides it, on real time.
/// The fade acts on the object's CanvasGroup, else on the alpha of the graphics in it.
/// </summary>
public class TransitionalObject : MonoBehaviour
{
    public float TransitionInTime = 0.3f;
    public float FadeOutTime = 0.3f;

    public void TriggerTransition()
    {
        gameObject.SetActive(true);
        Fade(TransitionInTime, 0f, 1f, false);
    }

    public void TriggerFadeOut() { Fade(FadeOutTime, GetAlpha(), 0f, true); }

    private void Fade(float duration, float from, float target, bool hideAtEnd)
    {
        StopAllCoroutines();
        if (!gameObject.activeInHierarchy)
        {
            SetAlpha(target);
            if (hideAtEnd)
                gameObject.SetActive(false);
            return;
        }
        StartCoroutine(Animate(duration, from, target, hideAtEnd));
    }

    private IEnumerator Animate(float duration, float from, float to, bool hideAtEnd)
    {
        for (float elapsed = 0f; elapsed < duration; elapsed += Time.unscaledDeltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, elapsed / duration));
            yield return null;
        }
        SetAlpha(to);
        if (hideAtEnd)
            gameObject.SetActive(false);
    }

    private float GetAlpha()
    {
        CanvasGroup group = gameObject.GetComponents<CanvasGroup>().FirstOrDefault();
        if (group != null)
            return group.alpha;
        Graphic graphic = GetComponentsInChildren<Graphic>(true).FirstOrDefault();
        return graphic == null ? 1f : graphic.canvasRenderer.GetAlpha();
    }

    private void SetAlpha(float alpha)
    {
        CanvasGroup group = gameObject.GetComponents<CanvasGroup>().FirstOrDefault();
        if (group != null)
        {
            group.alpha = alpha;
            return;
        }
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            graphic.canvasRenderer.SetAlpha(alpha);
    }
}

/// <summary>
/// Only part of LeanTween's ease set: the library also has quart, quint, expo, circ, bounce,
/// elastic and punch types, among others, which this stub cannot take.
/// </summary>
public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine, easeInBack, easeOutBack, easeInOutBack
}

/// <summary>One tween: from and to as a Vector4 (a float in x, a Vector3 in xyz, a Color in xyzw).</summary>
public class LTDescr
{
    private static int nextId;

    internal GameObject target;
    internal Func<Vector4> from;
    internal Vector4 start;
    internal Vector4 to;
    internal Action<Vector4> apply;
    private float time;
    private float delay;
    private float passed;
    private bool begun;
    private bool backward;
    private int loops;
    private LeanTweenType ease = LeanTweenType.linear;
    private Action<float> onUpdate;

    internal LTDescr(GameObject target, float time)
    {
        id = ++nextId;
        this.target = target;
        this.time = time;
    }

    public int id { get; private set; }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

    public LTDescr setLoopPingPong() { loops = -1; return this; }

    /// <summary>Back and forth the given number of times, ending where it started.</summary>
    public LTDescr setLoopPingPong(int loops) { this.loops = loops <= 0 ? -1 : loops; return this; }

    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

    /// <summary>Advances by dt; true when the tween has ended (or its object is gone).</summary>
    internal bool Step(float dt)
    {
        if (!ReferenceEquals(target, null) && target == null)
            return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
                return false;
            dt = -delay;
        }
        if (!begun)
        {
            begun = true;
            if (from != null)
                start = from();
        }
        passed += dt;
        float t = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        Vector4 value = Vector4.LerpUnclamped(start, to, Ease(ease, backward ? 1f - t : t));
        apply?.Invoke(value);
        onUpdate?.Invoke(value.x);
        if (t < 1f)
            return false;
        if (loops != 0)
        {
            passed = 0f;
            backward = !backward;
            if (backward || loops < 0 || --loops > 0)
                return false;
        }
        return true;
    }

    private static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - Mathf.Pow(1f - t, 3f);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(2f - 2f * t, 3f) / 2f;
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
            case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * ((back + 1f) * (t - 1f) + back);
            case LeanTweenType.easeInOutBack:
                const float b = back * 1.525f;
                return t < 0.5f
                    ? 2f * t * t * ((b + 1f) * 2f * t - b)
                    : 1f + 2f * (t - 1f) * (t - 1f) * ((b + 1f) * 2f * (t - 1f) + b);
            default: return t;
        }
    }
}

/// <summary>Tweens run on a runner object ("LeanTween", kept across scenes) that advances them each frame by Time.deltaTime.</summary>
public static class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static Runner runner;

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            foreach (LTDescr tween in tweens.ToList())
            {
                bool ended = true;
                try
                {
                    ended = tween.Step(Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (ended)
                    tweens.Remove(tween);
            }
        }
    }

    private static LTDescr Add(GameObject gameObject, float time, Func<Vector4> from, Vector4 start, Vector4 to, Action<Vector4> apply)
    {
        if (runner == null)
        {
            var host = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(host);
            runner = host.AddComponent<Runner>();
        }
        var tween = new LTDescr(gameObject, time) { from = from, start = start, to = to, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, null, new Vector4(from, 0f, 0f, 0f), new Vector4(to, 0f, 0f, 0f), null);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
    {
        return Add(gameObject, time, null, from, to, v => callOnUpdate((Color)v));
    }

    public static LTDescr value(GameObject gameObject, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time)
    {
        return Add(gameObject, time, null, from, to, v => callOnUpdate((Vector3)v));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, () => gameObject.transform.position, Vector4.zero, to, v => gameObject.transform.position = v);
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        return Add(gameObject, time, () => new Vector4(gameObject.transform.position.y, 0f, 0f, 0f), Vector4.zero, new Vector4(to, 0f, 0f, 0f), v =>
        {
            Vector3 p = gameObject.transform.position;
            gameObject.transform.position = new Vector3(p.x, v.x, p.z);
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, time, () => gameObject.transform.localScale, Vector4.zero, to, v => gameObject.transform.localScale = v);
    }

    public static void cancel(GameObject gameObject)
    {
        tweens.RemoveAll(t => t.target == gameObject);
    }
}
