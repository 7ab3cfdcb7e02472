// Stand-in for UnityEngine.EventSystems (event system, pointer data, handlers, ExecuteEvents) of the Unity engine.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() { used = true; }
        public void Reset() { used = false; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public float depth;
        public int index;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        internal Camera camera;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public InputButton button;
        public int clickCount;
        public float clickTime;
        public bool eligibleForClick;
        public bool dragging;
        public GameObject pointerEnter;
        public GameObject rawPointerPress;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;
        public List<GameObject> hovered = new List<GameObject>();
        public GameObject pointerPress;
        public Camera enterEventCamera { get { return pointerCurrentRaycast.camera; } }
        public Camera pressEventCamera { get { return pointerPressRaycast.camera; } }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static PointerEventData P(BaseEventData d) { return d as PointerEventData; }
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(P(d));
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(P(d));
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(P(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(P(d));
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(P(d));
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(P(d));
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(P(d));
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(P(d));
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in go.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                var b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                list.Add((T)(object)c);
            }
            return list;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return Handlers<T>(go).Count > 0;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var list = Handlers<T>(target);
            foreach (var h in list) functor(h, eventData);
            return list.Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        GameObject m_Selected;
        bool m_Selecting;
        readonly PointerEventData[] m_Pointers = new PointerEventData[3];
        readonly GameObject[] m_LastPress = new GameObject[3];
        Vector2 m_LastMouse;

        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = Object.FindObjectOfType<EventSystem>();
                    if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public int pixelDragThreshold = 10;
        public bool alreadySelecting { get { return m_Selecting; } }

        protected override void OnEnable() { if (s_Current == null) s_Current = this; }
        protected override void OnDisable() { if (s_Current == this) s_Current = null; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting || selected == m_Selected) return;
            m_Selecting = true;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
            m_Selected = selected;
            ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GraphicRaycaster.RaycastGraphics(eventData.position, raycastResults);
        }

        void Update()
        {
            if (s_Current != this) return;
            Vector2 pos = Input.mousePosition;
            var hits = new List<RaycastResult>();
            GraphicRaycaster.RaycastGraphics(pos, hits);
            RaycastResult hit = hits.Count > 0 ? hits[0] : default(RaycastResult);
            for (int b = 0; b < 3; b++)
            {
                if (m_Pointers[b] == null) m_Pointers[b] = new PointerEventData(this) { pointerId = -1 - b, button = (PointerEventData.InputButton)b };
                var p = m_Pointers[b];
                p.Reset();
                p.delta = pos - m_LastMouse;
                p.position = pos;
                p.pointerCurrentRaycast = hit;
                if (b == 0) HandleEnterExit(p, hit.gameObject);
                else p.pointerEnter = m_Pointers[0].pointerEnter;
                ProcessButton(p, b, hit);
            }
            m_LastMouse = pos;
        }

        void HandleEnterExit(PointerEventData p, GameObject target)
        {
            if (p.pointerEnter == target) return;
            var oldChain = Chain(p.pointerEnter);
            var newChain = Chain(target);
            foreach (var go in oldChain)
                if (!newChain.Contains(go)) { ExecuteEvents.Execute(go, p, ExecuteEvents.pointerExitHandler); p.hovered.Remove(go); }
            p.pointerEnter = target;
            foreach (var go in newChain)
                if (!oldChain.Contains(go)) { ExecuteEvents.Execute(go, p, ExecuteEvents.pointerEnterHandler); p.hovered.Add(go); }
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        void ProcessButton(PointerEventData p, int b, RaycastResult hit)
        {
            GameObject go = hit.gameObject;
            if (Input.GetMouseButtonDown(b))
            {
                p.eligibleForClick = true;
                p.pressPosition = p.position;
                p.pointerPressRaycast = hit;
                GameObject press = ExecuteEvents.ExecuteHierarchy(go, p, ExecuteEvents.pointerDownHandler);
                if (press == null) press = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                if (b == 0) SetSelectedGameObject(ExecuteEvents.GetEventHandler<ISelectHandler>(go), p);
                float now = Time.time;
                p.clickCount = press != null && press == m_LastPress[b] && now - p.clickTime < 0.3f ? p.clickCount + 1 : 1;
                p.clickTime = now;
                p.pointerPress = press;
                p.rawPointerPress = go;
                p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
                p.dragging = false;
            }
            if (p.pointerDrag != null && Input.GetMouseButton(b))
            {
                if (!p.dragging && (p.position - p.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
                {
                    ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.beginDragHandler);
                    p.dragging = true;
                    p.eligibleForClick = false;
                }
                if (p.dragging && p.delta.sqrMagnitude > 0f) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.dragHandler);
            }
            if (Input.GetMouseButtonUp(b))
            {
                ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
                GameObject click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
                if (p.pointerPress != null && p.pointerPress == click && p.eligibleForClick)
                    ExecuteEvents.Execute(click, p, ExecuteEvents.pointerClickHandler);
                if (p.dragging && p.pointerDrag != null) ExecuteEvents.Execute(p.pointerDrag, p, ExecuteEvents.endDragHandler);
                p.eligibleForClick = false;
                m_LastPress[b] = p.pointerPress;
                p.pointerPress = null;
                p.rawPointerPress = null;
                p.pointerDrag = null;
                p.dragging = false;
            }
        }
    }
}
