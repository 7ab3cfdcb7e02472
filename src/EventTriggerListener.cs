/*
 * Forwards Unity pointer and deselect events to optional delegates, passing the object plus an int
 * and a string stored on the component. Get reuses the component on an object or adds one, and it
 * overwrites both stored values. So the last Get call decides what every handler receives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 指针事件转发：把点击、按下、抬起、进入、离开、取消选中连同两个参数转给委托
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler, IDeselectHandler
{
    public delegate void VoidDelegate(GameObject go, int param1, string param2);

    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onUp;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onDeselect;

    public int param1;
    public string param2 = "";

    /// <summary>
    /// A second Get on the same object keeps its delegates but replaces param1 and param2 for all
    /// of them.
    /// </summary>
    public static EventTriggerListener Get(GameObject go, int p1 = 0, string p2 = "")
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        listener.param1 = p1;
        listener.param2 = p2;
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Each handler ignores the event data and does nothing when its delegate is null.
        if (onClick != null) onClick(gameObject, param1, param2);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null) onDown(gameObject, param1, param2);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null) onUp(gameObject, param1, param2);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null) onEnter(gameObject, param1, param2);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null) onExit(gameObject, param1, param2);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (onDeselect != null) onDeselect(gameObject, param1, param2);
    }
}
