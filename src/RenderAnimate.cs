/*
 * Controls floor visibility through a timed Fade step. The step becomes a tween that moves the
 * object to where it already is, serving only as a timer. On completion it sets the MeshRenderer's
 * enabled state from the step's paramType, which must be a bool. Other step types add nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using AnimatSpace;
using DG.Tweening;

/// <summary>
/// 地板动画，由于地板是有角度的控制renderer的启用和禁用
/// </summary>
public class RenderAnimate : BaseAnimate
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }


    public override void AddTweener(AnimateClass excuteType, bool isRervese = false)
    {
        if (excuteType.AnimType == AnimatExcuteType.Fade)
        {
            GameObject go = this.gameObject;
            Tweener tweener = transform.DOMove(transform.position, excuteType.Duration).SetEase(excuteType.Ease);
                tweener.onComplete = () =>
                {
                    Hide(go, (bool)excuteType.paramType); 
                };

            m_animatList.Add(excuteType, tweener);
        }
    }

    public void Hide(GameObject go, bool isShow)
    {
        go.GetComponent<MeshRenderer>().enabled = isShow;
    }

}
