/*
 * Describes one timed animation step and, when built with a Transform, turns it into a DOTween
 * tween. The constructors only store values. GetTweener reads them to build a tween toward the
 * start or end parameter. StartTime and Callback are left to the caller, which places the tween in
 * a sequence and attaches the callback. Objects from the first constructor hold an external
 * parameter instead of a target, so GetTweener returns null for them.
 */
using DG.Tweening;
using UnityEngine;

namespace AnimatSpace
{
    public class AnimateClass
    {
        /// <summary>
        /// GetTweener switches on this value to choose the kind of tween.
        /// </summary>
        private AnimatExcuteType m_excuteType;
        /// <summary>
        /// Offset in seconds at which the caller inserts the tween into a sequence; GetTweener does
        /// not read it.
        /// </summary>
        private float m_startTime;
        private float m_duratTime;

        /// <summary>
        /// Set only by the first constructor and exposed only through paramType; GetTweener never
        /// reads it.
        /// </summary>
        private object m_paramType;
        private Ease m_ease;
        private TweenCallback m_callback;
        #region tweenr专属属性
        private Transform m_target;
        /// <summary>
        /// Boxed target value for the forward direction: a Vector3 for Move, Rotate and Scale, a
        /// bool for Fade.
        /// </summary>
        private object m_startParam;
        /// <summary>
        /// Boxed target value used when GetTweener is asked for the reverse direction; it takes the
        /// same types as m_startParam.
        /// </summary>
        private object m_endParam;
        #endregion

        #region 构建动画--GameObject专属
        /// <summary>
        /// 常规
        /// </summary>
        /// <param name="type">动画类型</param>
        /// <param name="duratTime">动画持续时间（秒）</param>
        /// <param name="param">外部计算的参数</param>
        /// <param name="startTime">开始播放动画点（秒）</param>
        /// <param name="ease">动画插补模型</param>
        /// <param name="callback">回调</param>
        public AnimateClass(AnimatExcuteType type, float duratTime, object param, float startTime, Ease ease = Ease.InCubic, TweenCallback callback = null)
        {
            m_excuteType = type;
            m_duratTime = duratTime;
            m_startTime = startTime;
            m_paramType = param;
            m_ease = ease;
            m_callback = callback;
        }
        #endregion

        #region 构建动画--transform专属
        /// <summary>
        /// 构建动画(Tweener专用）
        /// </summary>
        /// <param name="tran">目标</param>
        /// <param name="type">动画类型</param>
        /// <param name="duratTime">动画持续时间（秒）</param>
        /// <param name="start">开始参数</param>
        /// <param name="end">结束参数</param>
        /// <param name="startTime">开始播放动画点（秒）</param>
        /// <param name="ease">动画插补模型</param>
        /// <param name="callback">回调</param>
        public AnimateClass(Transform tran, AnimatExcuteType type, float duratTime, object start,object end, float startTime, Ease ease = Ease.InCubic, TweenCallback callback = null)
        {
            m_target = tran;
            m_excuteType = type;
            m_duratTime = duratTime;
            m_startTime = startTime;
            m_startParam = start;
            m_endParam = end;
            m_ease = ease;
            m_callback = callback;
        }
        /// <summary>
        /// 构建动画(Tweener专用）
        /// </summary>
        /// <param name="tran">目标</param>
        /// <param name="type">动画类型</param>
        /// <param name="duratTime">动画持续时间（秒）</param>
        /// <param name="startTime">开始播放动画点（秒）</param>
        /// <param name="ease">动画插补模型</param>
        /// <param name="callback">回调</param>
        public AnimateClass(Transform tran, AnimatExcuteType type, float duratTime, float startTime, Ease ease = Ease.InCubic, TweenCallback callback = null)
        {
            // Start and end params stay unset here, so they must be assigned through startParam
            // and endParam before GetTweener, or the unboxing casts there throw.
            m_target = tran;
            m_excuteType = type;
            m_duratTime = duratTime;
            m_startTime = startTime;
            m_ease = ease;
            m_callback = callback;
        }
        #endregion

        public AnimatExcuteType AnimType
        {
            get { return m_excuteType; }
        }

        public float StartTime
        {
            get { return m_startTime; }
        }

        public float Duration
        {
            get { return m_duratTime; }
        }

        public object paramType
        {
            get { return m_paramType; }
        }

        public Ease Ease
        {
            get { return m_ease; }
        }

        public TweenCallback Callback
        {
            get { return m_callback; }
        }

        #region Tweenr专用变量
        /// <summary>
        /// Tweenr专用
        /// </summary>
        public Transform target
        {
            get { return m_target; }
        }
        /// <summary>
        /// Tweenr专用
        /// </summary>
        public object startParam
        {
            get { return m_startParam; }
            set { m_startParam = value; }
        }
        /// <summary>
        /// Tweenr专用
        /// </summary>
        public object endParam
        {
            get { return m_endParam; }
            set { m_endParam = value; }
        }
        /// <summary>
        /// Builds a new tween on the stored target each call. A forward call tweens to startParam
        /// and a reverse call to endParam. Returns null when there is no target, and also for
        /// Color.
        /// </summary>
        public Tweener GetTweener(bool isRervese)
        {
            Tweener tw = null;
            if (m_target != null)
            {
                switch (m_excuteType)
                {
                    case AnimatExcuteType.Move:
                        // Unboxing must match the stored type exactly: a boxed Vector3 works,
                        // another type throws InvalidCastException, and null throws
                        // NullReferenceException.
                        var tempParam = isRervese ? (Vector3)endParam : (Vector3)startParam;
                        // DOMove animates the world position, while Rotate below uses local Euler
                        // angles and Scale uses the local scale.
                        tw = m_target.DOMove(tempParam, m_duratTime).SetEase(m_ease);
                        break;
                    case AnimatExcuteType.Rotate:
                        tempParam = isRervese ? (Vector3)endParam : (Vector3)startParam;
                        tw = m_target.DOLocalRotate(tempParam, m_duratTime).SetEase(m_ease);
                        break;
                    case AnimatExcuteType.Scale:
                        tempParam = isRervese ? (Vector3)endParam : (Vector3)startParam;
                        tw = m_target.DOScale(tempParam, m_duratTime).SetEase(m_ease);
                        break;
                    case AnimatExcuteType.Color:
                        break;
                    case AnimatExcuteType.Fade:
                        // Fade tweens a throwaway float from 0 to 1 only as a timer of m_duratTime
                        // seconds, and the ease is not applied. The object is switched on or off
                        // only when that timer completes: startParam true with duration 0.5 shows
                        // the object after 0.5 s.
                        var fvalue = 0f;
                        var value = isRervese ? (bool)endParam : (bool)startParam;
                        tw = DOTween.To(x => fvalue = x, 0, 1, m_duratTime).OnComplete(() => m_target.gameObject.SetActive(value));
                        break;
                }
            }
            return tw;
        }
        #endregion
    }
}
