/*
 * Resizes a target panel when this handle is dragged. OnBeginDrag and OnEndDrag only record the
 * offset between the handle's position and the pointer. OnDrag sets changeRect's sizeDelta from
 * the distance between changeRect's position and the pointer-derived corner, then clamps it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragWindowSize : MonoBehaviour,IDragHandler, IBeginDragHandler, IEndDragHandler
{
    #region static Functions
    /// <summary>
    /// Static, so every instance shares it. It is true from the first OnDrag until OnEndDrag and
    /// decides whether SetDragPosition resizes or only records the offset.
    /// </summary>
    public static bool isClick = false;
    #endregion
    private Vector3 moveOff;
    public RectTransform limitRect;
    public RectTransform changeRect;
    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void OnDrag(PointerEventData eventData)
    {
        isClick = true;
        SetDragPosition(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isClick = false;
        SetDragPosition(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isClick = false;
        SetDragPosition(eventData);
    }

    void SetDragPosition(PointerEventData eventData)
    {
        RectTransform rect = GetComponent<RectTransform>();
        Vector3 pos;
        // If the pointer can't be projected onto the handle's plane, nothing changes.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, eventData.position, eventData.pressEventCamera, out pos))
        {
            if (isClick)
            {
                if (limitRect == null || changeRect == null)
                {
                    return;
                }
                float limitW = limitRect.rect.width;
                float limitH = limitRect.rect.height;
                // Example: changeRect at (1000, 800) and upPos at (600, 500) give a sizeDelta of
                // (400, 300).
                Vector3 upPos = moveOff+pos - new Vector3(rect.rect.width * 0.5f, rect.rect.height * 0.5f);
                changeRect.sizeDelta = changeRect.position - upPos;
                // The upper limits are applied first and the 200 minimums last, so a minimum wins
                // when both apply.
                if (changeRect.rect.width > Screen.width-limitW)
                {
                    changeRect.sizeDelta = new Vector2(Screen.width - limitW, changeRect.sizeDelta.y);
                }
                if (changeRect.rect.height > Screen.height+ changeRect.anchoredPosition.y)
                {
                    changeRect.sizeDelta = new Vector2(changeRect.sizeDelta.x, Screen.height + changeRect.anchoredPosition.y);
                }
                if (changeRect.rect.width < 200)
                {
                    changeRect.sizeDelta = new Vector2(200, changeRect.sizeDelta.y);
                }
                if (changeRect.rect.height < 200)
                {
                    changeRect.sizeDelta = new Vector2(changeRect.sizeDelta.x, 200);
                }
            }
            else
            {
                moveOff = rect.position-pos;
            }
        }
    }
}
