/*
 * Abstract component for subclasses that build tweens. An override of AddTweener must store its
 * tween in m_animatList under the given AnimateClass, because ManageAnimate reads it back by that
 * key.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace AnimatSpace
{
    public abstract class BaseAnimate : MonoBehaviour
    {
        public Dictionary<AnimateClass, Tweener> m_animatList = new Dictionary<AnimateClass, Tweener>();
        /// <summary>
        /// 创建动画
        /// </summary>
        /// <param name="excuteType">动画基类</param>
        /// <param name="isRervese">是否倒带播放</param>
        public virtual void AddTweener(AnimateClass excuteType, bool isRervese = false)
        {
        }

        public Dictionary<AnimateClass, Tweener> GetTweener()
        {
            return m_animatList;
        }

        /// <summary>
        /// Empties the map without killing the stored tweens.
        /// </summary>
        public void Clear()
        {
            m_animatList.Clear();
        }
    }
}
