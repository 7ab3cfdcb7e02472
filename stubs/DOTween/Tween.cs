// Stand-in for DOTween (DG.Tweening): tweens, sequences and their enums.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Fast is defined here, while DOTween also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }
    /// <summary>
    /// Only None is defined here, so no axis lock can be asked for, while DOTween also defines X,
    /// Y, Z and W.
    /// </summary>
    public enum AxisConstraint { None = 0 }
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// Only Full3D is kept, with the same value 1, while DOTween also has Ignore, TopDown2D and
    /// Sidescroller2D.
    /// </summary>
    public enum PathMode { Full3D = 1 }

    /// <summary>
    /// Tweens here have no loops, delay or time scale, which DOTween tweens support, so
    /// includeLoops and includeDelay have nothing to act on.
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float duration, fullPos;
        internal Ease ease;
        internal bool autoKill = true, isPlaying = true, active = true, isComplete, started;
        internal Sequence parent;
        internal UnityEngine.Object target;

        internal float EasedRatio(float local) => duration > 0f ? EaseCurve.Evaluate(ease, local / duration) : 1f;

        internal void Goto(float to, bool callbacks)
        {
            float total = duration;
            to = Mathf.Clamp(to, 0f, total);
            fullPos = to;
            Render(to, callbacks);
            if (to >= total)
            {
                if (!isComplete)
                {
                    isComplete = true;
                    if (callbacks) onComplete?.Invoke();
                }
            }
            else isComplete = false;
        }

        internal void Advance(float dt)
        {
            Goto(fullPos + dt, true);
            if (isComplete)
            {
                isPlaying = false;
                if (autoKill) DOTween.Kill(this);
            }
        }

        internal abstract void Render(float full, bool callbacks);
        internal abstract void Rewind();
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        internal bool isFrom;
        internal TweenPath path;

        internal Tweener() { ease = Ease.OutQuad; }

        internal override void Render(float full, bool callbacks)
        {
            if (target is UnityEngine.Object o && o == null) return;
            if (!started) { started = true; startup(); }
            apply(EasedRatio(duration > 0f ? full : 0f));
        }

        internal override void Rewind()
        {
            if (started) Goto(0f, false);
            fullPos = 0f; isComplete = false;
        }
    }

    public sealed class Sequence : Tween
    {
        struct Item { public float time; public Tween tween; public TweenCallback callback; }

        readonly List<Item> items = new List<Item>();
        float last = -1f;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float time, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                DOTween.Detach(t);
                t.parent = this;
                t.isPlaying = false;
            }
            items.Add(new Item { time = time, tween = t, callback = cb });
            duration = Math.Max(duration, time + (t != null ? t.duration : 0f));
        }

        float Eased(float local) => duration > 0f ? EaseCurve.Evaluate(ease, local / duration) * duration : local;

        internal override void Render(float full, bool callbacks)
        {
            started = true;
            RenderItems(Eased(duration > 0f ? full : 0f), callbacks);
        }

        void RenderItems(float to, bool callbacks)
        {
            float from = last;
            if (to >= from)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var it = items[i];
                    if (it.tween == null)
                    {
                        if (callbacks && it.time > from && it.time <= to) it.callback?.Invoke();
                        continue;
                    }
                    if (it.time <= to && it.time + it.tween.duration > from && it.tween.active)
                        it.tween.Goto(to - it.time, callbacks);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var it = items[i];
                    if (it.tween != null && it.tween.started && it.tween.active && it.time < from && it.time + it.tween.duration >= to)
                        it.tween.Goto(to - it.time, false);
                }
            }
            last = to;
        }

        internal override void Rewind()
        {
            if (last > 0f) RenderItems(0f, false);
            last = -1f; fullPos = 0f; isComplete = false;
        }
    }

    // Transform path for DOPath: waypoints sampled into a polyline walked at constant speed.
    internal sealed class TweenPath
    {
        readonly Vector3[] waypoints;
        readonly PathType type;
        readonly int resolution;
        internal bool closed;
        internal Vector3? lookAt;
        List<Vector3> samples;
        float[] lengths;

        internal TweenPath(Vector3[] waypoints, PathType type, int resolution)
        {
            this.waypoints = waypoints; this.type = type; this.resolution = Math.Max(1, resolution);
        }

        internal void Build(Vector3 start)
        {
            var pts = new List<Vector3> { start };
            pts.AddRange(waypoints);
            if (closed) pts.Add(start);
            samples = new List<Vector3> { pts[0] };
            for (int i = 0; i < pts.Count - 1; i++)
            {
                if (type == PathType.Linear) { samples.Add(pts[i + 1]); continue; }
                Vector3 p0 = i > 0 ? pts[i - 1] : (closed ? pts[pts.Count - 2] : pts[i]);
                Vector3 p3 = i + 2 < pts.Count ? pts[i + 2] : (closed ? pts[1] : pts[i + 1]);
                for (int s = 1; s <= resolution; s++)
                    samples.Add(CatmullRom(p0, pts[i], pts[i + 1], p3, (float)s / resolution));
            }
            lengths = new float[samples.Count];
            for (int i = 1; i < samples.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(samples[i - 1], samples[i]);
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        internal Vector3 Evaluate(float t)
        {
            float total = lengths[lengths.Length - 1];
            if (samples.Count == 1 || total <= 0f) return samples[samples.Count - 1];
            float d = Mathf.Clamp01(t) * total;
            int i = Array.BinarySearch(lengths, d);
            if (i >= 0) return samples[i];
            i = ~i;
            float seg = lengths[i] - lengths[i - 1];
            return Vector3.Lerp(samples[i - 1], samples[i], seg > 0f ? (d - lengths[i - 1]) / seg : 1f);
        }
    }
}
