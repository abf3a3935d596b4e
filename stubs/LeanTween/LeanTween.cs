// Stand-in for the LeanTween tweening library: delayed calls, value/scale/move/alpha tweens with a few
// eases and ping-pong loops, advanced each frame with Time.deltaTime by an updater object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTweenUpdater updater;
    private static int lastId;

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        return Add(null, delayTime, null).setOnComplete(callback);
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return Add(gameObject, time, () => ratio => callOnUpdate(from + (to - from) * ratio));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Scale(gameObject.transform, to, time);
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return Scale(rectTransform, to, time);
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var transform = gameObject.transform;
        return Add(transform, time, () =>
        {
            var from = transform.localPosition;
            return ratio => transform.localPosition = from + (to - from) * ratio;
        });
    }

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        return Add(canvasGroup, time, () =>
        {
            var from = canvasGroup.alpha;
            return ratio => canvasGroup.alpha = from + (to - from) * ratio;
        });
    }

    public static void cancel(int uniqueId)
    {
        tweens.RemoveAll(tween => tween.uniqueId == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        // Tweens made by alphaCanvas have the CanvasGroup as their target, so this does not cancel
        // them. LeanTween itself ties such tweens to the group's GameObject.
        tweens.RemoveAll(tween => tween.target == gameObject || tween.target == gameObject.transform);
    }

    private static LTDescr Scale(Transform transform, Vector3 to, float time)
    {
        return Add(transform, time, () =>
        {
            var from = transform.localScale;
            return ratio => transform.localScale = from + (to - from) * ratio;
        });
    }

    private static LTDescr Add(UnityEngine.Object target, float time, Func<Action<float>> start)
    {
        if (updater == null)
        {
            tweens.Clear();
            // Unlike LeanTween's own updater object, this one is not marked DontDestroyOnLoad, so
            // loading a scene destroys it. The next Add then clears every tween left over from
            // before.
            var updaterObject = new GameObject("~LeanTween");
            updater = updaterObject.AddComponent<LeanTweenUpdater>();
        }
        var tween = new LTDescr(++lastId, target, time, start);
        tweens.Add(tween);
        return tween;
    }

    internal static void Tick(LeanTweenUpdater caller)
    {
        if (caller != updater)
        {
            return;
        }
        var deltaTime = Time.deltaTime;
        foreach (var tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween))
            {
                continue;
            }
            if (tween.hasTarget && tween.target == null)
            {
                tweens.Remove(tween);
                continue;
            }
            if (tween.Advance(deltaTime))
            {
                tweens.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }
}

internal class LeanTweenUpdater : MonoBehaviour
{
    private void Update()
    {
        LeanTween.Tick(this);
    }
}

public class LTDescr
{
    internal readonly UnityEngine.Object target;
    internal Action onComplete;
    private readonly float time;
    private readonly Func<Action<float>> start;
    private Action<float> apply;
    private Func<float, float> ease = t => t;
    private int pingPongLoops;
    private float passed;

    internal LTDescr(int id, UnityEngine.Object target, float time, Func<Action<float>> start)
    {
        uniqueId = id;
        this.target = target;
        this.time = time;
        this.start = start;
    }

    public int uniqueId { get; }

    // A tween made for an object ends when the object is destroyed.
    internal bool hasTarget => !ReferenceEquals(target, null);

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setEaseInQuad()
    {
        ease = t => t * t;
        return this;
    }

    public LTDescr setEaseOutQuad()
    {
        ease = t => t * (2f - t);
        return this;
    }

    public LTDescr setEaseOutCubic()
    {
        ease = t => 1f - (1f - t) * (1f - t) * (1f - t);
        return this;
    }

    public LTDescr setEaseOutQuart()
    {
        ease = t => 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
        return this;
    }

    public LTDescr setLoopPingPong(int loops)
    {
        pingPongLoops = loops;
        return this;
    }

    // Moves the tween on by deltaTime and returns true once it has run its whole course.
    internal bool Advance(float deltaTime)
    {
        if (apply == null && start != null)
        {
            apply = start();
        }
        passed += deltaTime;
        var total = pingPongLoops > 0 ? time * 2 * pingPongLoops : time;
        var done = passed >= total;
        if (apply != null)
        {
            float ratio;
            if (done)
            {
                ratio = pingPongLoops > 0 ? 0f : 1f;
            }
            else
            {
                var cycles = passed / time;
                var leg = (int)cycles;
                ratio = cycles - leg;
                if (leg % 2 == 1)
                {
                    ratio = 1f - ratio;
                }
            }
            apply(ease(ratio));
        }
        return done;
    }
}
