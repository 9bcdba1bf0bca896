// Stand-in for DOTween (DG.Tweening): a small tween library written for this project from what the scripts call.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        InBack,
        InOutCubic,
        InOutExpo,
        InOutQuad,
        InOutSine,
        InQuad,
        OutBack,
        OutCubic,
        OutExpo,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Keeps the running tweens and advances them once a frame.
    /// </summary>
    public static class DOTween
    {
        /// <summary>Global speed factor, applied to every tween (scaled and unscaled alike).</summary>
        public static float timeScale = 1f;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly List<Tween> buffer = new List<Tween>();

        public static Sequence Sequence()
        {
            return new DG.Tweening.Sequence();
        }

        /// <summary>The list grows as needed, so the capacity is only a hint.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            tweens.Capacity = Math.Max(tweens.Capacity, tweenersCapacity + sequencesCapacity);
        }

        /// <summary>
        /// Called by the engine once a frame. deltaTime is already scaled by Time.timeScale;
        /// tweens with SetUpdate(true) (and ignoring DelayedCalls) use unscaledDeltaTime instead.
        /// Tweens created during this call start on the next one.
        /// </summary>
        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0)
            {
                return;
            }
            buffer.Clear();
            buffer.AddRange(tweens);
            foreach (Tween tween in buffer)
            {
                if (!tween.active || tween.owner != null)
                {
                    continue;
                }
                float dt = (tween.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * timeScale;
                try
                {
                    tween.Step(dt);
                }
                catch (Exception e)
                {
                    Report(e);
                    tween.Stop();
                }
            }
            buffer.Clear();
            tweens.RemoveAll(t => !t.active || t.owner != null);
        }

        /// <summary>Kills every tween and restores the time scale (for a fresh start, e.g. between tests).</summary>
        internal static void Clear()
        {
            foreach (Tween tween in tweens)
            {
                tween.Stop();
            }
            tweens.Clear();
            timeScale = 1f;
        }

        internal static void Register(Tween tween)
        {
            tweens.Add(tween);
        }

        /// <summary>Jumps a top-level tween to its end (firing what lies on the way) and stops it.</summary>
        internal static void Finish(Tween tween)
        {
            try
            {
                tween.GoTo(tween.position, true);
            }
            catch (Exception e)
            {
                Report(e);
            }
            tween.Stop();
        }

        private static void Report(Exception e)
        {
            UnityEngine.Engine.Report(e);
        }
    }

    /// <summary>
    /// A tween's timeline: delay, then duration repeated loops times (-1 = forever).
    /// position counts from creation (top level) or from the tween's place in its sequence.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal float delay;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool isIndependentUpdate;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;

        internal bool active = true;
        internal Sequence owner;
        internal float position;
        internal bool begun;
        internal bool finished;

        internal Tween()
        {
            DOTween.Register(this);
        }

        internal virtual float Duration => duration;

        /// <summary>Length including the delay; a tween looping forever counts one loop.</summary>
        internal float FullDuration => delay + Duration * (loops > 1 ? loops : 1);

        /// <summary>Runs once, when the delay has passed (shortcuts read their start value here).</summary>
        internal virtual void Begin()
        {
        }

        /// <summary>Shows the tween at local time (0..Duration) of loop loopIndex.</summary>
        internal abstract void Render(float local, int loopIndex);

        internal virtual void Stop()
        {
            active = false;
        }

        /// <summary>Makes a nested tween play again from the beginning (its sequence restarted a loop).</summary>
        internal virtual void Rewind()
        {
            position = 0f;
            finished = false;
        }

        internal void Step(float dt)
        {
            position += dt;
            GoTo(position, false);
            if (finished)
            {
                Stop();
            }
        }

        /// <summary>Moves the tween to pos (or to its end), firing OnStart/OnComplete once when crossed.</summary>
        internal void GoTo(float pos, bool toEnd)
        {
            if (!active)
            {
                return;
            }
            position = pos;
            if (!toEnd && pos < delay)
            {
                return;
            }
            if (!begun)
            {
                begun = true;
                Begin();
                if (!active)
                {
                    return;
                }
                onStart?.Invoke();
                if (!active)
                {
                    return;
                }
            }
            float d = Duration;
            float p = Math.Max(0f, pos - delay);
            int count = loops == 0 ? 1 : loops;
            bool end = toEnd || (count > 0 && p >= d * count);
            int loopIndex = d > 0f ? (int)(p / d) : 0;
            float local;
            if (end)
            {
                if (count > 0)
                {
                    loopIndex = count - 1;
                }
                local = d;
            }
            else
            {
                local = Math.Min(d, p - loopIndex * d);
            }
            Render(local, loopIndex);
            if (!active)
            {
                return;
            }
            if (end && !finished)
            {
                finished = true;
                onComplete?.Invoke();
            }
        }
    }

    /// <summary>
    /// A timeline of nested tweens and callbacks, each placed at a time; the sequence drives them.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            internal float at;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float minLength;
        private float lastAt;
        private int currentLoop;

        internal Sequence()
        {
        }

        internal override float Duration
        {
            get
            {
                float d = minLength;
                foreach (Item item in items)
                {
                    d = Math.Max(d, item.at + (item.tween != null ? item.tween.FullDuration : 0f));
                }
                return d;
            }
        }

        internal void AddTween(float at, Tween tween, bool setsJoinPoint)
        {
            if (setsJoinPoint)
            {
                lastAt = at;
            }
            if (tween == null || !tween.active || tween.owner != null || tween == this)
            {
                return;
            }
            tween.owner = this;
            Add(new Item { at = at, tween = tween });
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            lastAt = at;
            Add(new Item { at = at, callback = callback });
        }

        internal void AddInterval(float interval)
        {
            float d = Duration;
            lastAt = d;
            minLength = d + interval;
        }

        internal float JoinPoint => lastAt;

        // Items stay sorted by time (stable), so crossing several in one frame runs them in order.
        private void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at)
            {
                i--;
            }
            items.Insert(i, item);
        }

        internal override void Render(float local, int loopIndex)
        {
            if (loopIndex != currentLoop)
            {
                // A new loop (Restart): finish what is left of the previous one, then rewind.
                Drive(Duration, true);
                if (!active)
                {
                    return;
                }
                RewindItems();
                currentLoop = loopIndex;
            }
            Drive(local, local >= Duration);
        }

        private void Drive(float t, bool toEnd)
        {
            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (item.at > t)
                {
                    break;
                }
                if (item.tween == null)
                {
                    if (!item.fired)
                    {
                        item.fired = true;
                        item.callback?.Invoke();
                    }
                }
                else if (item.tween.active && !item.tween.finished)
                {
                    item.tween.GoTo(t - item.at, toEnd);
                }
                if (!active)
                {
                    return;
                }
            }
        }

        private void RewindItems()
        {
            currentLoop = 0;
            foreach (Item item in items)
            {
                item.fired = false;
                item.tween?.Rewind();
            }
        }

        internal override void Rewind()
        {
            base.Rewind();
            RewindItems();
        }

        internal override void Stop()
        {
            base.Stop();
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.active)
                {
                    item.tween.Stop();
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    // Manager.cs has `using DG.Tweening.Core;`: the namespace only has to exist.
    internal static class CoreNamespace
    {
    }
}

namespace DG.Tweening.Plugins.Options
{
    // Manager.cs has `using DG.Tweening.Plugins.Options;`: the namespace only has to exist.
    internal static class OptionsNamespace
    {
    }
}
