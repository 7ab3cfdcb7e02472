/*
 * Shows or hides the children of a hall object when a Fade entry completes, choosing which
 * children by the property component on the object. AddTweener accepts only Fade entries and
 * schedules each as a DOTween move to the object's own position, so the tween changes nothing and
 * only its duration and ease matter; its completion calls Hide with the entry's parameter as a
 * bool.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 大厅物体显隐
/// </summary>
public class FadeHallThingAnimate : AnimatSpace.BaseAnimate
{
	void Start ()
	{
		
	}
	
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
		if (excuteType.AnimType == AnimatSpace.AnimatExcuteType.Fade)
		{
			var cur = gameObject;			
			var temp = transform.DOMove(transform.position, excuteType.Duration).SetEase(excuteType.Ease);
			temp.onComplete = (() =>
			{
                Hide(cur, (bool)excuteType.paramType);
            }
			);
			m_animatList.Add(excuteType, temp);
		}		
	}

	public void Hide(GameObject go, bool isShow)
	{
		// The object itself is never toggled: all children for layout decorations and unmatched
		// objects, only the chosen door for single or dual doors, and for skies only children
		// named with the "(Clone)" suffix Unity gives instantiated copies.
		if (go.GetComponent<LayoutDecProperty>())
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject tem = go.transform.GetChild(i).gameObject;
				tem.SetActive(isShow);
			}
		}
		else if (go.GetComponent<MultiDoorProperty>())
		{
			MultiDoorProperty sky = go.GetComponent<MultiDoorProperty>();
			if (sky.doorType == MultiDoorProperty.DoorType.SingleDoor)
			{
				sky.singleDoor.gameObject.SetActive(isShow);
			}
			else if (sky.doorType == MultiDoorProperty.DoorType.DualDoor)
			{
				sky.twoDoor.gameObject.SetActive(isShow);
            }
			else
			{
				for (int i = 0; i < go.transform.childCount; i++)
				{
					GameObject tem = go.transform.GetChild(i).gameObject;
					tem.SetActive(isShow);
				}
			}
		}
		else if (go.GetComponent<MultiSkyProperty>())
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject tem = go.transform.GetChild(i).gameObject;
				if (tem.name.EndsWith("(Clone)"))
				{
					tem.SetActive(isShow);
				}
			}
		}
		else
		{
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject tem = go.transform.GetChild(i).gameObject;
				tem.SetActive(isShow);
			}
		}
	}
}
