// Stand-in for DOTween (DG.Tweening): a small tween library written for this project from what the scripts call.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Chained settings, sequence building, and Kill/Complete (extension methods, so calling them on a
    /// null tween field does nothing).
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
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

        /// <summary>Adds t after everything already in the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(s.Duration, t, true);
            return s;
        }

        /// <summary>Adds t at the start time of the item appended or inserted last.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.AddTween(s.JoinPoint, t, false);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.AddTween(atPosition, t, true);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(s.Duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.AddCallback(atPosition, callback);
            return s;
        }

        /// <summary>
        /// Stops the tween; with complete it first jumps to the end and fires OnComplete. A tween nested
        /// in a sequence is only stopped (its sequence skips it).
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete && t.owner == null)
            {
                DOTween.Finish(t);
            }
            else
            {
                t.Stop();
            }
        }

        /// <summary>Jumps to the end (a sequence runs its remaining callbacks), fires OnComplete, stops.</summary>
        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.owner != null)
            {
                return;
            }
            DOTween.Finish(t);
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds; by default real time (ignores Time.timeScale).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return new CallTween(delay, callback) { isIndependentUpdate = ignoreTimeScale };
        }

        /// <summary>Passes the eased value from..to to onVirtualUpdate each update.</summary>
        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, false, duration, null, k => onVirtualUpdate?.Invoke(from + (to - from) * k));
        }
    }

    /// <summary>A tween with no value: runs its callback when its time is up.</summary>
    internal sealed class CallTween : Tween
    {
        private readonly TweenCallback callback;
        private bool called;

        internal CallTween(float delay, TweenCallback callback)
        {
            duration = Math.Max(0f, delay);
            this.callback = callback;
        }

        internal override void Render(float local, int loopIndex)
        {
            if (local >= duration && !called)
            {
                called = true;
                callback?.Invoke();
            }
        }
    }

    /// <summary>
    /// A value tween: capture reads the start value when the tween begins, apply writes the value for
    /// progress k (0 = start, 1 = end; eased, so it may overshoot). Kills itself silently once its
    /// Unity target is destroyed.
    /// </summary>
    internal sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object target;
        private readonly bool hasTarget;
        private readonly Action capture;
        private readonly Action<float> apply;

        /// <summary>Shakes and punches follow their own curve over plain time; the ease is not used.</summary>
        internal bool plainTime;

        internal Tweener(UnityEngine.Object target, bool hasTarget, float duration, Action capture, Action<float> apply)
        {
            this.target = target;
            this.hasTarget = hasTarget;
            this.duration = Math.Max(0f, duration);
            this.capture = capture;
            this.apply = apply;
        }

        private bool TargetGone()
        {
            if (hasTarget && target == null)
            {
                Stop();
                return true;
            }
            return false;
        }

        internal override void Begin()
        {
            if (!TargetGone())
            {
                capture?.Invoke();
            }
        }

        internal override void Render(float local, int loopIndex)
        {
            if (TargetGone())
            {
                return;
            }
            float k = duration > 0f ? local / duration : 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
            {
                k = 1f - k;
            }
            apply(plainTime ? k : TweenMath.Evaluate(ease, k));
        }
    }

    /// <summary>Ease formulas and interpolation helpers.</summary>
    internal static class TweenMath
    {
        private const float BackC1 = 1.70158f;
        private const float BackC3 = BackC1 + 1f;

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
                case Ease.OutCubic:
                    return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2f : (2f - (float)Math.Pow(2, -20 * t + 10)) / 2f;
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InBack:
                    return BackC3 * t * t * t - BackC1 * t * t;
                case Ease.OutBack:
                    return 1f + BackC3 * Pow(t - 1f, 3) + BackC1 * Pow(t - 1f, 2);
                default:
                    // OutQuad, the default ease.
                    return 1f - (1f - t) * (1f - t);
            }
        }

        private static float Pow(float x, int n)
        {
            float r = 1f;
            for (int i = 0; i < n; i++)
            {
                r *= x;
            }
            return r;
        }

        internal static float Lerp(float a, float b, float k)
        {
            return a + (b - a) * k;
        }

        /// <summary>Component-wise lerp along the shorter arc, normalised.</summary>
        internal static Quaternion Lerp(Quaternion a, Quaternion b, float k)
        {
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            float x = Lerp(a.x, sign * b.x, k);
            float y = Lerp(a.y, sign * b.y, k);
            float z = Lerp(a.z, sign * b.z, k);
            float w = Lerp(a.w, sign * b.w, k);
            float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            if (length < 1e-6f)
            {
                return b;
            }
            return new Quaternion(x / length, y / length, z / length, w / length);
        }
    }
}
