// Stand-in for DOTween (DG.Tweening): shortcut, settings and control extension methods.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float e, bool snap)
        {
            Vector3 v = a + (b - a) * e;
            return snap ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.position, v => target.position = v, a => endValue, duration, (a, b, e) => Lerp(a, b, e, snapping));

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, a => endValue, duration, (a, b, e) => Lerp(a, b, e, snapping));

        /// <summary>
        /// The whole local position is written on every update, so y and z stay at their values
        /// from the start of the tween. DOTween's axis-constrained DOLocalMoveX writes only x, so
        /// other changes to y and z survive.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.localPosition, v => target.localPosition = v, a => new Vector3(endValue, a.y, a.z), duration, (a, b, e) => Lerp(a, b, e, snapping));

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(target, () => target.rotation, q => target.rotation = q, a => Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(target, () => target.localRotation, q => target.localRotation = q, a => Quaternion.Euler(endValue), duration, Quaternion.SlerpUnclamped);

        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null) =>
            DOTween.Make(target, () => target.rotation, q => target.rotation = q,
                a => towards == target.position ? a : Quaternion.LookRotation(towards - target.position, up ?? Vector3.up), duration, Quaternion.SlerpUnclamped);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make(target, () => target.localScale, v => target.localScale = v, a => endValue, duration, (a, b, e) => Lerp(a, b, e, false));

        /// <summary>
        /// The whole anchoredPosition is written on every update, so y stays at its start value.
        /// DOTween's axis-constrained DOAnchorPosX writes only x.
        /// </summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, a => new Vector2(endValue, a.y), duration,
                (a, b, e) => { Vector2 v = a + (b - a) * e; return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v; });

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            var p = new TweenPath(path, pathType, resolution);
            Tweener tw = null;
            tw = DOTween.Make(target, () => 0f, t =>
            {
                target.position = p.Evaluate(t);
                if (p.lookAt.HasValue && p.lookAt.Value != target.position)
                    target.rotation = Quaternion.LookRotation(p.lookAt.Value - target.position);
            }, a => 1f, duration, (a, b, e) => a + (b - a) * e);
            var startup = tw.startup;
            tw.startup = () => { p.Build(target.position); startup(); };
            tw.path = p;
            return tw;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Tweener From(this Tweener t)
        {
            if (t == null || t.started) return t;
            t.isFrom = true;
            t.Goto(0f, false);
            t.isComplete = false;
            return t;
        }

        public static Tweener SetOptions(this Tweener t, bool closePath, AxisConstraint lockPosition = AxisConstraint.None, AxisConstraint lockRotation = AxisConstraint.None)
        {
            if (t?.path != null) t.path.closed = closePath;
            return t;
        }

        public static Tweener SetLookAt(this Tweener t, Vector3 lookAtPosition)
        {
            if (t?.path != null) t.path.lookAt = lookAtPosition;
            return t;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t, null);
            return s;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t, null);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.Add(atPosition, null, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete && !t.isComplete) t.Goto(t.duration, true);
            DOTween.Kill(t);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.Rewind();
            t.isPlaying = true;
        }

        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null ? 0f : t.duration;

        public static float Elapsed(this Tween t, bool includeLoops = true) => t == null ? 0f : t.fullPos;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
    }
}
