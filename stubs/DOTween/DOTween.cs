// Stand-in for DOTween (DG.Tweening): the tween manager, driven by a hidden MonoBehaviour each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Every tween here advances by scaled Time.deltaTime, so a timeScale of 0 stops them all.
        /// Real DOTween lets a tween set to independent update keep running on unscaled time.
        /// </summary>
        void Update() => DOTween.Update(Time.deltaTime);
        void OnDestroy() => DOTween.DriverDestroyed(this);
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Make(null, () => getter(), v => setter(v), a => endValue, duration, (a, b, e) => a + (b - a) * e);

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
            Make(null, () => startValue, v => setter(v), a => endValue, duration, (a, b, e) => a + (b - a) * e);

        internal static Tweener Make<T>(UnityEngine.Object target, Func<T> get, Action<T> set, Func<T, T> end, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener { target = target, duration = Math.Max(0f, duration) };
            T a = default, b = default;
            tw.startup = () =>
            {
                a = get();
                b = end(a);
                if (tw.isFrom) { T c = a; a = b; b = c; }
            };
            tw.apply = e => set(lerp(a, b, e));
            Add(tw);
            return tw;
        }

        static void Add(Tween t)
        {
            if (driver == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Detach(Tween t) => tweens.Remove(t);

        internal static void Kill(Tween t)
        {
            t.active = false;
            t.isPlaying = false;
            tweens.Remove(t);
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.parent != null) continue;
                if (t.target is UnityEngine.Object o && o == null) { Kill(t); continue; }
                t.Advance(dt);
            }
        }

        internal static void DriverDestroyed(DOTweenComponent c)
        {
            if (!ReferenceEquals(c, driver)) return;
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
            driver = null;
        }
    }
}
