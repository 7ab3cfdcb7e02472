/*
 * Passes a chosen Transform to each direct child panel, so whichever panel component the child
 * carries can load, show or record data for it.
 */
using UnityEngine;
using DG.Tweening;

public class UIDivideManage : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ShowPanle(Transform trans)
    {
        // Only direct children are visited; panels nested deeper are not reached.
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            // The else-if chain handles one component per child, in this order: a child with both
            // UIAreaColor and UIShowHide only gets SetAreaColorValue.
            if (t.GetComponent<UIAreaColor>())
            {
                UIAreaColor ar = t.GetComponent<UIAreaColor>();
                ar.SetAreaColorValue(trans);
            }
            else if (t.GetComponent<UIMPropertyRange>())
            {
                UIMPropertyRange pr = t.GetComponent<UIMPropertyRange>();
                pr.GetData(trans);
            }
            else if (t.GetComponent<UIMVectorManage>())
            {
                UIMVectorManage vm = t.GetComponent<UIMVectorManage>();
                vm.GetData(trans);
            }
            else if (t.GetComponent<UIShowHide>())
            {
                //激活和隐藏管理
                UIShowHide sh = t.GetComponent<UIShowHide>();
                sh.ShowOpenState(trans);
            }
            else if (t.GetComponent<UIThingRecover>())
            {
                UIThingRecover tr = t.GetComponent<UIThingRecover>();
                // This branch ignores trans and records from FindUIObject.propertyManage instead.
                tr.RecordData(FindUIObject.propertyManage); //记录对象数据
            }
        }
    }
}
