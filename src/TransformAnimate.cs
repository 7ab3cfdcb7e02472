/*
 * Turns Move, Rotate and Scale steps into DOTween tweens on this transform and records them in
 * m_animatList, keyed by the step. Move targets a world position, Rotate targets local Euler
 * angles and Scale targets the local scale. Each takes a Vector3 from paramType or endParam, and
 * the cast fails for any other value.
 */
using AnimatSpace;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Transform动画
/// </summary>
public class TransformAnimate : BaseAnimate
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    //每个子物体上可能添加多种组合动画机制

    public override void AddTweener(AnimateClass excuteType, bool isRervese = false)
    {      
        switch(excuteType.AnimType)
        {
            case AnimatExcuteType.Move:
                // A step already recorded is ignored, so adding the same AnimateClass twice keeps
                // the first tween; other step types add nothing.
                if (!m_animatList.ContainsKey(excuteType))
                {
                    // isRervese picks endParam, otherwise the step's paramType is the target.
                    Vector3 param = isRervese ? (Vector3)excuteType.endParam : (Vector3)excuteType.paramType;
                    m_animatList.Add(excuteType, transform.DOMove(param, excuteType.Duration).SetEase(excuteType.Ease));
                }
                break;
            case AnimatExcuteType.Rotate:
                if (!m_animatList.ContainsKey(excuteType))
                {
                    Vector3 param = isRervese ? (Vector3)excuteType.endParam : (Vector3)excuteType.paramType;
                    m_animatList.Add(excuteType, transform.DOLocalRotate(param, excuteType.Duration).SetEase(excuteType.Ease));
                }
                break;
            case AnimatExcuteType.Scale:
                if (!m_animatList.ContainsKey(excuteType))
                {
                    Vector3 param = isRervese ? (Vector3)excuteType.endParam : (Vector3)excuteType.paramType;
                    m_animatList.Add(excuteType, transform.DOScale(param, excuteType.Duration).SetEase(excuteType.Ease));
                }
                break;
        }
    }
}
