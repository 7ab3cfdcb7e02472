/*
 * Collects timed tweens into two DOTween sequences, one for forward play and one for reverse, and
 * drives them. Clear creates both sequences, paused and kept alive after completion, and no other
 * member assigns them, so Clear must run before any other call. AddTweener gets a tween from a
 * BaseAnimate subclass or from AnimateClass.GetTweener, hooks its callback, and inserts it at its
 * StartTime into the sequence chosen by isRervese. OnAniPlay then restarts and plays that
 * sequence.
 */
using AnimatSpace;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ManageAnimate : MonoBehaviour 
{
    private Sequence m_sequence;
    private Sequence m_outSequence;
    /// <summary>
    /// Records what was inserted into each sequence; only Clear and AddTweener change these lists.
    /// </summary>
    protected List<AnimateClass> m_inAniList = new List<AnimateClass>();
    protected List<AnimateClass> m_outAniList = new List<AnimateClass>();

    #region corre
    public void Clear()
    {
        m_inAniList.Clear();
        // Replaces the old sequence, so callbacks added through OnComplate are dropped. The new
        // sequence is kept after completion so it can be restarted, and stays paused until
        // OnAniPlay.
        m_sequence.Kill();
        m_sequence = DOTween.Sequence();
        m_sequence.SetAutoKill(false);
        m_sequence.Pause();
        m_outAniList.Clear();
        m_outSequence.Kill();
        m_outSequence = DOTween.Sequence();
        m_outSequence.SetAutoKill(false);
        m_outSequence.Pause();
    }
    #endregion

    #region virtual 播放动画
    //播放动画
    public virtual void OnAniPlay(bool isRervse = false)
    {
        if (isRervse)
        {
            // Restart(true) rewinds including any delay, so each play starts from the beginning.
            m_outSequence.Restart(true);
            m_outSequence.Play();
        }
        else
        {
            m_sequence.Restart(true);
            m_sequence.Play();
        }
    }
    #endregion

    #region Duration 动画时间长度
    public float Duration(bool isRervse = false)
    {
        if (isRervse)
        {
            // Duration(true) includes loops.
            return m_outSequence.Duration(true);
        }
        return m_sequence.Duration(true);
    }
    #endregion

    #region Elapsed 动画当前进度时间
    public float Elapsed(bool isRervse = false)
    {
        if (isRervse)
        {
            return m_outSequence.Elapsed(true);
        }
        return m_sequence.Elapsed(true);
    }
    #endregion

    #region OnComplate 动画完成回调
    public void OnComplate(System.Action action, bool isRervse, bool isRemove = false)
    {
        // Creating a delegate from action.Invoke throws at once when action is null.
        TweenCallback calb = action.Invoke;
        // With isRemove, every existing onComplete delegate of the chosen sequence is removed
        // first, so calb becomes the only one.
        if (isRemove)
        {
            var seq = isRervse ? m_outSequence : m_sequence;
            if (seq.onComplete != null)
            {
                foreach (System.Delegate d in seq.onComplete.GetInvocationList())
                {
                    seq.onComplete -= d as TweenCallback;
                }
            }
        }
        if (isRervse)
        {
            if (m_outSequence != null)
            {
                m_outSequence.onComplete += calb;
            }
        }
        else {
            if (m_sequence != null)
            {
                m_sequence.onComplete += calb;
            }
        }
    }
    #endregion

    #region IsPlaying
    public bool IsPlaying()
    {
        // True only when both sequences exist and at least one of them is playing.
        if (m_sequence != null&& m_outSequence != null)
        {
            if (m_sequence.IsPlaying()|| m_outSequence.IsPlaying())
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region AddTweener 增加动画 (用于替代原有动画）
    public void AddTweener(BaseAnimate baseAnimat, AnimateClass excuteType, bool isRervese = false)
    {
        baseAnimat.AddTweener(excuteType, isRervese);
        // The indexer throws KeyNotFoundException unless the subclass override stored a tween
        // under this exact AnimateClass; the base AddTweener stores nothing.
        var dec = baseAnimat.m_animatList[excuteType];
        if (excuteType.Callback != null)
        {
            // Removing before adding keeps the callback from being registered twice when the same
            // tween is inserted again.
            dec.onComplete -= excuteType.Callback;
            dec.onComplete += excuteType.Callback;
        }
        var startTim = excuteType.StartTime;
        if (isRervese)
        {
            // Insert places the tween at an absolute time, so tweens overlap rather than chain:
            // two 1 s tweens at 0 and 0.5 give a 1.5 s sequence.
            m_outSequence.Insert(startTim, dec);
            m_outAniList.Add(excuteType);
        }
        else
        {
            m_inAniList.Add(excuteType);
            m_sequence.Insert(startTim, dec);
        }
    }
    public void AddTweener(AnimateClass excuteType, bool isRervese = false)
    {
        // Builds a fresh tween each call; it is null for an object without a target and for Color.
        var dec = excuteType.GetTweener(isRervese);
        if (excuteType.Callback != null)
        {
            dec.onComplete -= excuteType.Callback;
            dec.onComplete += excuteType.Callback;
        }
        var startTim = excuteType.StartTime;
        if (isRervese)
        {
            m_outSequence.Insert(startTim, dec);
            m_outAniList.Add(excuteType);
        }
        else
        {
            m_inAniList.Add(excuteType);
            m_sequence.Insert(startTim, dec);
        }
    }
    #endregion
}
