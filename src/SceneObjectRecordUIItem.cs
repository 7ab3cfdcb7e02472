/*
 * Handles one placed scene object: dragging it under the mouse, outlining it when selected, and
 * switching colliders and layers across its ThingObject tree. While objectState is OnMouse, Update
 * moves the object each frame to the mouse, snapping it onto the surface under the cursor, and
 * lands it on mouse release. The outline methods keep a single HighlightableObject on this object
 * and mirror the selection on the linked list entry and its search entry through objectListItem.
 * OpenAllChildCollider and SetAllChildLayout walk the ThingObject tree recursively.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SceneObjectRecordUIItem : MonoBehaviour
{
    /// <summary>
    /// Offset added to the mouse's world position while dragging. It is static, so every instance
    /// shares one value.
    /// </summary>
    private static Vector3 offPos;

    /// <summary>
    /// Static like offPos; only its z is used, as the depth for the mouse-to-world conversion while
    /// dragging.
    /// </summary>
    private static Vector3 screenPos;
    
    public ObjectListItem objectListItem;
    /// <summary>
    /// Starts landed, so the object only follows the mouse once something sets this to OnMouse.
    /// </summary>
    public ObjectState objectState = ObjectState.LandGround;

    /// <summary>
    /// Two ints in declared order. ToString of new POINT(3, 4) gives "[Point X:3, Y:4]".
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString()
        {
            return string.Format("[Point X:{0}, Y:{1}]", X, Y);
        }
    }

    Ray ray;
    RaycastHit rayCastHit;
    private static POINT point;
    private LayerMask layerMask = new LayerMask();

    void Start()
    {
        // Layer 15 (3DAxis): the drop ray ignores the axis handles.
        layerMask.value = 1 << MyGlobal.Layer_3DAxis;
        SetCursorToObjectPos();
    }

    void Update()
    {
        TrackMouseMove();
    }

    private void TrackMouseMove()
    {
        // Runs every frame from Update but does nothing unless the object is being carried.
        if (objectState == ObjectState.OnMouse)
        {
            Vector3 screenMousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z);
            Vector3 worldMouse = Camera.main.ScreenToWorldPoint(screenMousePos);
            
            // The first placement follows the cursor at a fixed depth; the raycast below replaces
            // it whenever the ray hits something.
            worldMouse = worldMouse + offPos;
            transform.position = worldMouse;

            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            
            // The ray reaches 1000 units and skips only the 3DAxis layer, so the object snaps onto
            // any other collider under the cursor.
            if (Physics.Raycast(ray, out rayCastHit, 1000, ~layerMask.value))
            {
                // Lights are lifted 0.5 units above the hit point; other things sit exactly on it.
                if (objectListItem.GetThingObject().IsLight)
                {
                    transform.position = new Vector3(rayCastHit.point.x, rayCastHit.point.y + 0.5f, rayCastHit.point.z);
                }
                else
                {
                    transform.position = rayCastHit.point;
                }
            }

            // The input slider and the axis gizmo follow the object every dragging frame, not just
            // when it lands.
            FindUIObject.bottomPanelInputSlider.ShowUIWithTransform();
            FindUIObject.axisTrans.position = transform.position;
            // Releasing either the left or the right button drops the object.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
            {
                objectState = ObjectState.LandGround;
                SelectThing.pickUPType = PickUPType.NoPickUp;
                // Landing switches the mesh and sphere colliders back on for the whole ThingObject
                // tree.
                OpenAllChildCollider(objectListItem.GetThingObject(), true);
                FindUIObject.axisTrans.position = transform.position;
            }
        }
    }

    public void SetCursorToObjectPos()
    {
    }
    //高亮
    public void ShowOutlineAndUIHeightLight()
    {
        // The list entry, and the search entry when one exists, are highlighted before the 3D
        // outline is rebuilt.
        objectListItem.SetObjectItemHeight();
        if (objectListItem.GetSearchUIItem() != null)
        {
            objectListItem.GetSearchUIItem().SetSearchUIHeightState();
        }

        // GetComponentsInParent includes this object, so the outline is stripped from it and every
        // ancestor. DestroyImmediate removes it at once, so the child check below no longer finds
        // the one just removed.
        HighlightableObject[] hlps = transform.GetComponentsInParent<HighlightableObject>();
        if (hlps.Length > 0)
        {
            for (int i = 0; i < hlps.Length; i++)
            {
                HighlightableObject highlightableObject =  hlps[i].GetComponent<HighlightableObject>() ;
                if (highlightableObject)
                {
                    DestroyImmediate(highlightableObject);
                }
            }
        }
        // If any descendant still has an outline, none is added here; otherwise this object gets
        // one.
        HighlightableObject[] hlp = transform.GetComponentsInChildren<HighlightableObject>();
        if (hlp.Length <= 0)
        {
            HighlightableObject highlightable = transform.GetComponent<HighlightableObject>();
            if (!highlightable)
            {
                highlightable = transform.gameObject.AddComponent<HighlightableObject>();
            }

            // Normal groups are outlined green, everything else blue.
            if (!objectListItem.GetThingObject().IsNormalGroup)
            {
                highlightable.ConstantOnImmediate(Color.blue);
            }
            else
            {
                highlightable.ConstantOnImmediate(Color.green);
            }
        }
        
    }

    /// <summary>
    /// Same outline rebuild as ShowOutlineAndUIHeightLight without touching the list or search
    /// entries.
    /// </summary>
    public void OnlyShowOutLineAndUIHeightLight()
    {
        
        HighlightableObject[] hlps = transform.GetComponentsInParent<HighlightableObject>();
        if (hlps.Length > 0)
        {
            for (int i = 0; i < hlps.Length; i++)
            {
                HighlightableObject highlightableObject = hlps[i].GetComponent<HighlightableObject>();
                if (highlightableObject)
                {
                    DestroyImmediate(highlightableObject);
                }
            }
        }
        HighlightableObject[] hlp = transform.GetComponentsInChildren<HighlightableObject>();
        if (hlp.Length <= 0)
        {
            HighlightableObject highlightable = transform.GetComponent<HighlightableObject>();
            if (!highlightable)
            {
                highlightable = transform.gameObject.AddComponent<HighlightableObject>();
            }

            if (!objectListItem.GetThingObject().IsNormalGroup)
            {
                highlightable.ConstantOnImmediate(Color.blue);
            }
            else
            {
                highlightable.ConstantOnImmediate(Color.green);
            }
        }

    }

    /// <summary>
    /// Restores the list colours and removes the outline from this object only; outlines on
    /// descendants are left in place.
    /// </summary>
    public void HideOutlineAndUIHeightLight()
    {
        objectListItem.RestoreButtonColor();
        if (objectListItem.GetSearchUIItem() != null)
        {
            objectListItem.GetSearchUIItem().RestoreButtonColor();
        }
        HighlightableObject hlp = transform.GetComponent<HighlightableObject>();
        if (hlp)
        {
            DestroyImmediate(hlp);
        }
    }

    /// <summary>
    /// Like HideOutlineAndUIHeightLight, but the entries run HideUIButtonHeightEffect rather than
    /// RestoreButtonColor.
    /// </summary>
    public void ClickUIHideOutlineAndUIHeightLight()
    {
        objectListItem.HideUIButtonHeightEffect();
        if (objectListItem.GetSearchUIItem() != null)
        {
            objectListItem.GetSearchUIItem().HideUIButtonHeightEffect();
        }
        HighlightableObject hlp = transform.GetComponent<HighlightableObject>();
        if (hlp)
        {
            DestroyImmediate(hlp);
        }
    }

    /// <summary>
    /// A null ThingObject or one with a null gameOjbect stops only that branch; its siblings are
    /// still visited.
    /// </summary>
    public void OpenAllChildCollider(ThingObject thingObject, bool isOpen)
    {
        if (thingObject == null || thingObject.gameOjbect == null)
        {
            return;
        }
        if (thingObject.gameOjbect.GetComponent<MeshCollider>())
        {
            thingObject.gameOjbect.GetComponent<MeshCollider>().enabled = isOpen;
        }

        if (thingObject.gameOjbect.GetComponent<SphereCollider>())
        {
            thingObject.gameOjbect.GetComponent<SphereCollider>().enabled = isOpen;
        }

        // Recursion follows ChildThings, so the depth of the call stack matches the depth of the
        // tree.
        for (int i = 0; i < thingObject.ChildThings.Count; i++)
        {
            OpenAllChildCollider(thingObject.ChildThings[i], isOpen);
        }
    }

    /// <summary>
    /// A thing's layer changes only when its object has a MeshCollider or SphereCollider; children
    /// are visited either way.
    /// </summary>
    public void SetAllChildLayout(ThingObject thingObject, int layout)
    {
        if (thingObject == null || thingObject.gameOjbect == null)
        {
            return;
        }
        if (thingObject.gameOjbect.GetComponent<MeshCollider>())
        {
            thingObject.gameObject.layer = layout;
        }

        if (thingObject.gameOjbect.GetComponent<SphereCollider>())
        {
            thingObject.gameObject.layer = layout;
        }

        for (int i = 0; i < thingObject.ChildThings.Count; i++)
        {
            SetAllChildLayout(thingObject.ChildThings[i], layout);
        }
    }
}
