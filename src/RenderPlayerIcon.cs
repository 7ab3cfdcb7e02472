/*
 * Drives a minimap marker: dragging its body calls RenderImageManage.SetCameraPosition, dragging
 * its rotate handle calls SetCameraAngle, and an attached UISector draws the field of view. Init
 * must run before the first Update or event, since it resolves the child rects, the Angle card
 * beside the marker and the parent map area that every later method uses. OnPointerDown picks move
 * or rotate mode, OnDrag passes pointer positions to SetPosition, and OnPointerUp ends the mode.
 * Each frame a UI raycast highlights the hovered part unless a part is held by a press.
 * SetPlayerPositionAngle works the other way, placing the marker from a 3D pose.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RenderPlayerIcon : MonoBehaviour, IDragHandler, IPointerDownHandler,IPointerUpHandler
{
   
    private RectTransform rect;
    private RectTransform sectorRect;
    private RectTransform iconRect;
    private RectTransform rotateRect;

    System.Action<Vector2> onDrag;

    //是否鼠标按下移动
    private bool isMove = false;

    //得到dragUI 鼠标的距离
    private Vector2 uiPlayerStartPos = Vector3.zero;
    private Vector2 mouseStartPos = Vector3.zero;

    //鼠标按下触发
    private bool isRotate = false;

    //显示角度card
    private RectTransform showBackRect;
    private Text showText;

    private RectTransform playerParent;


    private UISector uISector;
    private Color normalColor;
    /// <summary>
    /// When applied to the sector, the alpha is replaced by the sector's original alpha.
    /// </summary>
    private Color heightColor = new Color(252f / 255f, 62f / 255f, 98f / 255f, 1);
    public Sprite normalIconSp;
    public Sprite heightIconSp;
    public Sprite normalRotateSp;
    public Sprite heightRotateSp;
    private Image iconChildImg;
    private Image rotateChildImg;

    /// <summary>
    /// The part held by the current press; while it is set, hover highlighting is frozen.
    /// </summary>
    private GameObject selectObj;
    /// <summary>
    /// The object under the pointer on the last frame with no held part, used to redo the highlight
    /// only when the hover target changes.
    /// </summary>
    private GameObject hovingObj;

    public void Init()
    {
        rect = gameObject.GetComponent<RectTransform>();
        sectorRect = transform.Find("sector/Icon").GetComponent<RectTransform>();
        uISector = sectorRect.GetComponent<UISector>();
        iconRect = transform.Find("icon").GetComponent<RectTransform>();
        rotateRect = transform.Find("rotate").GetComponent<RectTransform>();
        playerParent = rect.parent.GetComponent<RectTransform>();

        showBackRect = playerParent.transform.Find("Angle").GetComponent<RectTransform>();
        showText = showBackRect.transform.Find("Text").GetComponent<Text>();

        iconChildImg = iconRect.transform.Find("Image").GetComponent<Image>();
        rotateChildImg = rotateRect.transform.Find("Image").GetComponent<Image>();

        showBackRect.gameObject.SetActive(false);
        normalColor = uISector.color;
        isMove = false;
        isRotate = false;
        selectObj = null;

    }

    // Use this for initialization
    void Start()
    {

    }

    private void Update()
    {
        OnCheckRayCastObj();
    }

    public void SetPosition(Vector2 pos)
    {

        if (isMove)
        {
            // Example: a press at (300,200) with the marker at (290,210), followed by a pointer
            // move to (350,260), puts the marker at (340,270).
            rect.transform.position = pos- mouseStartPos + uiPlayerStartPos;

            Vector2 disPos;
            // Passing null as the camera matches a Screen Space - Overlay canvas; the local point
            // is measured from the parent's pivot.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(playerParent, rect.transform.position, null, out disPos);
            // Dividing by the parent size turns the local point into a size-relative position, the
            // form REPosition2dTo3d takes.
            disPos.x = disPos.x / playerParent.rect.width;
            disPos.y = disPos.y / playerParent.rect.height;
            Vector3 cameraPos= WeddingManager.Instance.REPosition2dTo3d(disPos);
            // Only x and z come from the map; the camera keeps the current height of largeCamera.
            RenderImageManage.SetCameraPosition(new Vector3(cameraPos.x, RenderImageManage.largeCamera.transform.position.y, cameraPos.z));
        }
        else if(isRotate)
        {
            // In rotate mode uiPlayerStartPos is the marker's position at press time, so this is
            // the direction from the marker to the pointer.
            Vector2 tempDir = (pos - uiPlayerStartPos).normalized;
            Vector3 finalAngle = rect.transform.localEulerAngles;
            // Vector2.Angle is unsigned (0 to 180), and the cross product's z sign picks the side.
            // Example: pointer straight right gives (1,0), an angle of 90 and a cross z of +1, so
            // z becomes -90.
            finalAngle.z = Mathf.RoundToInt(Vector2.Angle(tempDir, Vector2.up));
            if (Vector3.Cross(tempDir, Vector2.up).z > 0)
            {
                finalAngle.z = -finalAngle.z;
            }

            rect.transform.localEulerAngles = finalAngle;
            RenderImageManage.SetCameraAngle(rect.transform.localEulerAngles.z);
            // The card is offset up and right from the pointer by half its own size.
            showBackRect.position = Input.mousePosition + new Vector3(showBackRect.rect.width * 0.5f, showBackRect.rect.height * 0.5f);
            // localEulerAngles.z reads back in 0-360, so the shown value spans 90-450 before
            // wrapping. Pointer up shows 90, left shows 180, and right (stored -90, read 270)
            // shows 360.
            float angle = 90 + rect.transform.localEulerAngles.z;
            if (angle > 360)
            {
                angle -= 360;
            }
            else if (angle < -360)
            {
                angle += 360;
            }
            showText.text = angle.ToString("f0");
        }
    }
    /// <summary>
    /// 设置小地图角度和位置
    /// </summary>
    public void SetPlayerPositionAngle(float angle, Vector3 pos,float fovValue)
    {
        float rotateValue = WeddingManager.Instance.RERotate2dTo3d(angle);
        // The map angle is converted from the 3D angle by WeddingManager.
        rect.transform.localEulerAngles = new Vector3(0, 0, rotateValue);

        Vector2 dir = WeddingManager.Instance.REPosition3dTo2d(pos);
        // This is the inverse of the scaling in SetPosition: a size-relative position times the
        // parent size gives the local position.
        float posx = dir.x * playerParent.rect.width;
        float posy = dir.y * playerParent.rect.height;
        rect.transform.localPosition = new Vector3(posx, posy);
        SetCameraFOV(fovValue);
    }
    public void SetCameraFOV(float fovValue)
    {
        // Setting FillAngle makes the sector rebuild its mesh.
        uISector.FillAngle = fovValue;
        // Example: a FOV of 60 gives a rotation of -120; with the sector's centred pivot, this
        // places the 60-degree wedge 30 degrees either side of the marker's up direction.
        uISector.rectTransform.localEulerAngles = new Vector3(0, 0, -(fovValue * 0.5f+90));
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (isRotate)
        {
            // The angle card appears on the first drag in rotate mode, not on press, so a click
            // without a drag never shows it.
            if(showBackRect.gameObject.activeSelf==false)
            {
                showBackRect.gameObject.SetActive(true);
            }
        }

        SetPosition(eventData.position);

    }


    public void OnPointerDown(PointerEventData eventData)
    {
        //鼠标进入旋转工具
        if (RectTransformUtility.RectangleContainsScreenPoint(rotateRect, eventData.position, eventData.pressEventCamera))
        {
            isMove = false;
            isRotate = true;
            selectObj = rotateRect.gameObject;
        }
        else
        {
            isMove = true;
            isRotate = false;
            showBackRect.gameObject.SetActive(false);
        }

        // Recorded in both modes: move mode uses both values as the grab offset, and rotate mode
        // uses the marker position as the pivot.
        uiPlayerStartPos = rect.transform.position;
        mouseStartPos = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isMove = false;
        isRotate = false;

        // Ending either mode hides the card, which also covers a drag that ended outside the
        // marker.
        showBackRect.gameObject.SetActive(false);
    }
    /// <summary>
    /// 检测目前选中的UI  鼠标按下UI并拖动鼠标不能改变当前选中UI
    /// </summary>
    public void OnCheckRayCastObj()
    {
        //刷新目前选中的ui工具 
        PointerEventData uiRaycastResut = new PointerEventData(EventSystem.current);
        uiRaycastResut.position = Input.mousePosition;
        uiRaycastResut.pressPosition = Input.mousePosition;
        List<RaycastResult> uiRaycastList = new List<RaycastResult>();
        // EventSystem.RaycastAll sorts its hits, so index 0 below is the topmost UI object under
        // the mouse.
        EventSystem.current.RaycastAll(uiRaycastResut, uiRaycastList);
        //如果检测到了UI
        if (uiRaycastList.Count > 0)
        {
            //当目前对应选中的对象 不是新检测到的对象按下了点击 才能操作
            if (uiRaycastList[0].gameObject != selectObj)
            {

                //在UI选中的是旋转手柄 箭头 和颜色块 才作为选中的物体
              
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
                {
                    // The selection changes only on the frame a mouse button goes down, and only
                    // to the rotate handle, the icon or the sector; a press on any other UI leaves
                    // it unchanged.
                    if (uiRaycastList[0].gameObject == rotateRect.gameObject ||uiRaycastList[0].gameObject==iconRect.gameObject|| uiRaycastList[0].gameObject == uISector.gameObject)
                    {
                        selectObj = uiRaycastList[0].gameObject;
                    }
                    
                }
            }
            // A release of any of the three buttons clears the held part, but only on a frame when
            // the ray hits some UI.
            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                    selectObj = null;
            }

            if (selectObj == null)
            {
               
                // RestoreState resets all three parts first, so at most one is highlighted;
                // hovering any other UI leaves all three in their normal state.
                if (hovingObj != uiRaycastList[0].gameObject|| hovingObj==null)
                {
                    RestoreState();
                    
                    if (uiRaycastList[0].gameObject == rotateRect.gameObject)
                    {
                        rotateChildImg.sprite = heightRotateSp;
                    }
                    else if (uiRaycastList[0].gameObject == iconRect.gameObject)
                    {
                        iconChildImg.sprite= heightIconSp;
                    }
                    else if(uiRaycastList[0].gameObject == uISector.gameObject)
                    {
                        // Only the hue changes; the sector's original alpha is kept.
                        uISector.color = new Color(heightColor.r, heightColor.g, heightColor.b, normalColor.a);
                    }


                }
                hovingObj = uiRaycastList[0].gameObject;
            }
        }
    }

    /// <summary>
    /// 恢复默认ICon状态
    /// </summary>
    private void RestoreState()
    {
        // These are the inspector's normal sprites and the color captured in Init.
        uISector.color = normalColor;
        iconChildImg.sprite = normalIconSp;
        rotateChildImg.sprite = normalRotateSp;
    }


}
