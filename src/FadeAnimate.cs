using UnityEngine;
using DG.Tweening;
/// <summary>
/// 显现动画
/// </summary>
public class FadeAnimate : AnimatSpace.BaseAnimate
{
    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
    /// <summary>
    /// 添加动画
    /// </summary>
    /// <param name="excuteType"></param>
    /// <param name="isRervese"></param>
    public override  void AddTweener(AnimatSpace.AnimateClass excuteType,bool isRervese=false)
    {
        // Only Fade entries are queued here; other types are ignored.
        if (excuteType.AnimType == AnimatSpace.AnimatExcuteType.Fade)
        {
            var cur = gameObject;
            // A move to the current position, used only as a timer; children show or hide at completion.
            var temp = transform.DOMove(transform.position, excuteType.Duration).SetEase(excuteType.Ease);
            temp.onComplete = () => Hide(cur, (bool)excuteType.paramType);
            m_animatList.Add(excuteType, temp);
        }
    }

    public void Hide(GameObject go, bool isShow)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject tem = go.transform.GetChild(i).gameObject;
            // Children whose names end in "_view" are never toggled.
            if (!tem.name.EndsWith("_view"))
            {
                tem.SetActive(isShow);
            }
        }
    }
}
