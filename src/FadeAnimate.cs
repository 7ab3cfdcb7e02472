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
            // The recorded Fade parameters are booleans on the CaseAniManageTime path, so unboxing
            // them as Vector3 throws InvalidCastException there.
            Vector3 end = isRervese ? (Vector3)excuteType.endParam : (Vector3)excuteType.startParam;
            var temp = transform.DOMove(end, 0).SetEase(excuteType.Ease);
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
