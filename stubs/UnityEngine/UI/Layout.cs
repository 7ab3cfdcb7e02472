// Stand-in for UnityEngine.UI layout (LayoutGroup, Horizontal/Vertical/GridLayoutGroup, LayoutRebuilder, CanvasScaler) of the Unity engine.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly HashSet<LayoutGroup> s_Active = new HashSet<LayoutGroup>();

        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    var rt = transform.GetChild(i) as RectTransform;
                    if (rt != null && rt.gameObject.activeInHierarchy) list.Add(rt);
                }
                return list;
            }
        }

        protected override void OnEnable() { s_Active.Add(this); }
        protected override void OnDisable() { s_Active.Remove(this); }

        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected float AlignOnAxis(int axis) { int a = (int)childAlignment; return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f; }

        protected float StartOffset(int axis, float requiredInner)
        {
            Rect r = rectTransform.rect;
            float size = axis == 0 ? r.width : r.height;
            float pad = axis == 0 ? padding.horizontal : padding.vertical;
            return (axis == 0 ? padding.left : padding.top) + (size - pad - requiredInner) * AlignOnAxis(axis);
        }

        protected static float Size(RectTransform rt, int axis) { return axis == 0 ? rt.rect.width : rt.rect.height; }

        protected void SetChildAlongAxis(RectTransform rt, int axis, float pos, float size)
        {
            rt.anchorMin = new Vector2(axis == 0 ? 0f : rt.anchorMin.x, axis == 1 ? 1f : rt.anchorMin.y);
            rt.anchorMax = new Vector2(axis == 0 ? 0f : rt.anchorMax.x, axis == 1 ? 1f : rt.anchorMax.y);
            Vector2 sd = rt.sizeDelta; sd[axis] = size; rt.sizeDelta = sd;
            Vector2 ap = rt.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rt.pivot.x : -pos - size * (1f - rt.pivot.y);
            rt.anchoredPosition = ap;
        }

        internal static void Rebuild(LayoutGroup g)
        {
            if (g == null || !g.IsActive() || g.rectTransform == null) return;
            g.SetLayoutHorizontal();
            g.SetLayoutVertical();
        }

        static int Depth(Transform t) { int d = 0; for (; t != null; t = t.parent) d++; return d; }

        internal static void RebuildAll()
        {
            s_Active.RemoveWhere(g => g == null);
            var list = new List<LayoutGroup>(s_Active);
            list.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            foreach (var g in list) Rebuild(g);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        protected void LayoutAlong(int axis, bool isVertical)
        {
            var children = rectChildren;
            Rect r = rectTransform.rect;
            // Children keep their current size on both axes here, whereas Unity's horizontal and
            // vertical groups size children from their layout elements and the childControl and
            // childForceExpand settings, which this stub lacks.
            if (axis == (isVertical ? 1 : 0))
            {
                float total = 0f;
                foreach (var c in children) total += Size(c, axis);
                total += spacing * Mathf.Max(0, children.Count - 1);
                float pos = StartOffset(axis, total);
                foreach (var c in children)
                {
                    float s = Size(c, axis);
                    SetChildAlongAxis(c, axis, pos, s);
                    pos += s + spacing;
                }
            }
            else
            {
                foreach (var c in children)
                {
                    float s = Size(c, axis);
                    SetChildAlongAxis(c, axis, StartOffset(axis, s), s);
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { LayoutAlong(0, false); }
        public override void SetLayoutVertical() { LayoutAlong(1, false); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void SetLayoutHorizontal() { LayoutAlong(0, true); }
        public override void SetLayoutVertical() { LayoutAlong(1, true); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;

        int Columns(int n)
        {
            if (constraint == Constraint.FixedColumnCount) return Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(n / (float)Mathf.Max(1, constraintCount)));
            float w = rectTransform.rect.width - padding.horizontal + spacing.x + 0.001f;
            return Mathf.Max(1, Mathf.FloorToInt(w / (cellSize.x + spacing.x)));
        }

        void Layout(int axis)
        {
            var children = rectChildren;
            int n = children.Count;
            int cols = Mathf.Min(Columns(n), Mathf.Max(1, n));
            int rows = Mathf.Max(1, Mathf.CeilToInt(n / (float)cols));
            int count = axis == 0 ? cols : rows;
            float required = count * cellSize[axis] + (count - 1) * spacing[axis];
            float start = StartOffset(axis, required);
            // Cells always fill row by row from the upper left, whereas Unity's grid also offers
            // startCorner and startAxis settings, which this stub lacks.
            for (int i = 0; i < n; i++)
            {
                int cell = axis == 0 ? i % cols : i / cols;
                SetChildAlongAxis(children[i], axis, start + cell * (cellSize[axis] + spacing[axis]), cellSize[axis]);
            }
        }

        public override void SetLayoutHorizontal() { Layout(0); }
        public override void SetLayoutVertical() { Layout(1); }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity also has a ConstantPhysicalSize mode, which this enum lacks.
        /// </summary>
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        public ScaleMode uiScaleMode { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
        public float referencePixelsPerUnit { get; set; } = 100f;

        internal float ComputeScale()
        {
            // Width and height are always blended by matchWidthOrHeight, whereas Unity's scaler
            // also has a screenMatchMode with Expand and Shrink options; here the result is only
            // returned, not applied to a canvas.
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize || referenceResolution.x <= 0f || referenceResolution.y <= 0f) return scaleFactor;
            float w = Mathf.Log(Screen.width / referenceResolution.x, 2f);
            float h = Mathf.Log(Screen.height / referenceResolution.y, 2f);
            return Mathf.Pow(2f, Mathf.Lerp(w, h, matchWidthOrHeight));
        }
    }
}
