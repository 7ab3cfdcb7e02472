/*
 * Drives a UI panel that shows and edits a camera's height and pitch. The panel has a vertical
 * slider whose handle sets height in millimetres, a rotatable node whose sector shows the field of
 * view, and two input fields. InitData must run first: it looks up the child objects and wires the
 * slider and input listeners. ShowCameraProperty then loads a camera, and the slider, the fields
 * and dragging write changes back to it. The isListen flag is cleared while the panel is filled
 * from the camera, so those writes don't echo back. Each frame Update raycasts the UI under the
 * mouse to swap highlight sprites, and a drag that starts on the sector or the rotate handle turns
 * mouse Y movement into pitch.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class RenderHeightRotateControll : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private RectTransform lineTopRect;
    private RectTransform lineBottomRect;
    private Text maxText;
    private Text minText;
    private RectTransform playerIcon;       //移动的部分整体
    private RectTransform playerNode;       //旋转子物体
    private RectTransform playerSectorRect;
    private RectTransform playerRotateRect;
    private Slider playerSlider;
    private InputField rotateInputField;
    private InputField heightInputField;
    /// <summary>
    /// Gate checked by every handler that writes to the camera; false while the panel itself is
    /// changing UI values.
    /// </summary>
    private bool isListen;
    private Camera currCamera;
    /// <summary>
    /// Callback run on each drag event with the pointer's screen position; InitData sets it to
    /// SetPosition.
    /// </summary>
    private Action<Vector2> onDrag;     
    /// <summary>
    /// Set in OnBeginDrag when the drag starts over the sector or rotate handle; SetPosition only
    /// acts while it is true.
    /// </summary>
    private bool isRotate;
    private bool isDrag;
    private UISector uISector;
    private RectTransform sectorRect;
    public Sprite normalIconSp;
    public Sprite heightIconSp;
    public Sprite normalRotateSp;
    public Sprite heightRotateSp;
    private Image iconChildImg;
    private Image rotateChildImg;
    /// <summary>
    /// Handle pressed with any mouse button, held until release; while set, hover highlighting is
    /// frozen.
    /// </summary>
    private GameObject selectObj;
    private GameObject hovingObj;
    /// <summary>
    /// Convert between world units and the slider's millimetres, e.g. camera y 1.5 is shown as 1500
    /// and slider 2500 puts the camera at y 2.5.
    /// </summary>
    private float unitEnlarge = 1000;
    private float unitNarrow = 0.001f;

    public void InitData()
    {
        // Kept false until the listeners are in place so setting the slider range below cannot
        // reach the camera.
        isListen = false;
        lineTopRect = transform.Find("Line/top").GetComponent<RectTransform>();
        lineBottomRect = transform.Find("Line/bottom").GetComponent<RectTransform>();
        maxText = transform.Find("Line/MaxText").GetComponent<Text>();
        minText = transform. Find("Line/MinText").GetComponent<Text>();
        playerSlider = transform.Find("Line").GetComponent<Slider>();
        playerIcon = transform.Find("Line/Handle Slide Area/Player").GetComponent<RectTransform>();
        playerNode = transform.Find("Node").GetComponent<RectTransform>();
        playerSectorRect = playerNode.Find("Sector").GetComponent<RectTransform>();
        sectorRect = playerSectorRect.transform.Find("Icon").GetComponent<RectTransform>();
        uISector= sectorRect.GetComponent<UISector>();
        playerRotateRect= playerNode.Find("Rotate").GetComponent<RectTransform>();
        rotateInputField= transform.Find("Rotate").GetComponent<InputField>();
        heightInputField= transform.Find("Height").GetComponent<InputField>();
        rotateChildImg = playerRotateRect.transform.Find("Image").GetComponent<Image>();
        iconChildImg = playerIcon.transform.Find("Image").GetComponent<Image>();
        // Default range 0 to 8000 mm; SetMinMaxHeight can replace it later.
        playerSlider.minValue =0;
        playerSlider.maxValue =8000;
        maxText.text = playerSlider.maxValue.ToString()+"mm";
        minText.text = playerSlider.minValue.ToString() + "mm";
        playerSlider.onValueChanged.AddListener(OnSliderHeight);
        rotateInputField.onEndEdit.AddListener(OnRotateInputField);
        heightInputField.onEndEdit.AddListener(OnHeightInputField);
        OnDrag(positon =>
        {
            SetPosition(positon);
        });
        isRotate = false;
        isListen = true;
    }

    void Start()
    {
 
    }
    void Update()
    {
        OnCheckRayCastObj();
    }
    public void OnDrag(Action<Vector2> callBack)
    {
        onDrag = callBack;
    }

    void OnDestroy()
    {
        playerSlider.onValueChanged.RemoveListener(OnSliderHeight);
        rotateInputField.onEndEdit.RemoveListener(OnRotateInputField);
        heightInputField.onEndEdit.RemoveListener(OnHeightInputField);
    }

    /// <summary>
    /// 检测鼠标下的对象，处理选中与悬停高亮
    /// </summary>
    public void OnCheckRayCastObj()
    {
        // Builds a synthetic pointer event at the mouse so the EventSystem can list every UI
        // element under it; only the topmost result is used below.
        PointerEventData eventData = new PointerEventData(EventSystem.current);     //射线碰撞检测 
        eventData.position = Input.mousePosition;
        eventData.pressPosition = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        if (results.Count > 0)
        {
            if (results[0].gameObject != selectObj)
            {
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
                {
                    // Only the three handles can become the selection; clicks on anything else
                    // leave it unchanged.
                    if(results[0].gameObject == playerIcon.gameObject || results[0].gameObject == playerRotateRect.gameObject || results[0].gameObject == uISector.gameObject)
                    {
                        selectObj = results[0].gameObject;
                    }  
                }
            }

            if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2))
            {
                selectObj = null;
            }

            if (selectObj == null)
            {
                // Sprites are reset and reapplied only when the topmost object changes, not on
                // every frame.
                if (hovingObj != results[0].gameObject || hovingObj == null)
                {
                    RestoreState();
                    if (results[0].gameObject == playerRotateRect.gameObject )
                    {
                        rotateChildImg.sprite = heightRotateSp;
                    }else if(results[0].gameObject == playerIcon.gameObject)
                    {
                        iconChildImg.sprite = heightIconSp;
                    }else if(results[0].gameObject == uISector.gameObject)
                    {
                        rotateChildImg.sprite = heightRotateSp;
                    }
                }
                hovingObj = results[0].gameObject;

            }



        }

    }

    private void RestoreState()
    {
        iconChildImg.sprite = normalIconSp;
        rotateChildImg.sprite = normalRotateSp;
    }
    /// <summary>
    /// 这块在刷新界面会调用  会导致设置最大最小值 但是错误值不能改变
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    public void  SetMinMaxHeight(float min,float max,float value)
    {
        // The new range is applied before the value, so the slider keeps the value inside the new
        // range; these labels are plain numbers without the mm suffix used in InitData.
        playerSlider.minValue = min;
        playerSlider.maxValue = max;
        SetSliderValue(value);
        maxText.text = playerSlider.maxValue.ToString();
        minText.text = playerSlider.minValue.ToString();
    }

    /// <summary>
    /// 设置FOV
    /// </summary>
    /// <param name="value"></param>
    public void SetCameraFOV(float fovValue)
    {
        uISector.FillAngle = fovValue;
        // Turns the sector back by half its fill on z, e.g. a 60 degree FOV gives a z rotation of
        // -30.
        uISector.rectTransform.localEulerAngles = new Vector3(0, 0, -fovValue*0.5f);
    }

    public void SetPosition(Vector2 pos)
    {
        // The pos argument is not used; rotation comes from the vertical mouse axis, scaled by
        // frame time and a factor of 300.
        if (isRotate)
        {
            playerNode.transform.RotateAround(playerNode.transform.position, -playerNode.transform.forward, Input.GetAxis("Mouse Y") * Time.deltaTime * 300);
            // Euler z comes back in 0..360, so values above 180 are mapped to negatives before
            // clamping, e.g. 350 becomes -10 and is then clamped to camerMinAngle..0.
            float currAngle = playerNode.transform.localEulerAngles.z;
            if (currAngle > 180)
            {
                currAngle -= 360;
                currAngle = Mathf.Clamp(currAngle, RenderCamerControll.camerMinAngle, 0);
            }
            else 
                currAngle = Mathf.Clamp(currAngle, 0, RenderCamerControll.camerMaxAngle);
            // Applies the clamped angle back onto the node and the camera, undoing any overshoot
            // from RotateAround.
            ChangeCameraRotate(currAngle);
        }
    }

    #region IDragHandler
	void IDragHandler.OnDrag(PointerEventData eventData)
	{
        // Marks the event as handled so other handlers don't also treat it as a drag.
        eventData.Use();
        if (onDrag != null)
        {
            isDrag = true;
            onDrag(eventData.position);
        }
	}
	#endregion

    #region IBeginDragHandler
    public void OnBeginDrag (PointerEventData eventData)
    {
        isDrag = true;
        // The sector reports its own hit through isRayCast; otherwise the pointer must be inside
        // the rotate handle's rectangle.
        if (uISector.isRayCast || RectTransformUtility.RectangleContainsScreenPoint(playerRotateRect, Input.mousePosition))
        {
            isRotate = true;
        }
        else
        {
            isRotate = false;
        }
    }
    #endregion
    #region IEndDragHandler
    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        isRotate = false;
    }
    #endregion

    #region 显示当前相机的属性
    public void ShowCameraProperty(Camera camera)
    {
        if (camera == null)
        {
            return;
        }
        currCamera = camera;
        // Cleared so that the slider change below fills the fields without writing the same height
        // back to the camera.
        isListen = false;
        SetSliderValue(camera.transform.position.y * unitEnlarge);
        heightInputField.text = playerSlider.value.ToString("f0");
        float pitch = camera.transform.localEulerAngles.x;
        // Euler x comes back in 0..360, so 350 is shown as -10.
        if (pitch > 180)
        {
            pitch -= 360;
        }
        rotateInputField .text= pitch.ToString("f0");
        // The raw 0..360 angle is used here; it gives the same visual rotation as the signed
        // value.
        playerIcon.localEulerAngles = new Vector3(0, 0, camera.transform.localEulerAngles.x);
        playerNode.localEulerAngles = new Vector3(0, 0, camera.transform.localEulerAngles.x);
        SetCameraFOV(camera.fieldOfView);
        isListen = true;
    }
    #endregion

    #region 相机属性改变
    public void ChangeCameraRotate(float angle)
    {
        if (!isListen)
        {
            return;
        }
        // Rounded to whole degrees, so the camera, the node and the text all hold the same value;
        // the text updates even when no camera is loaded.
        angle =Mathf.Round(angle);
        rotateInputField.text =angle.ToString("f0");
        if (currCamera != null)
        {            
            playerIcon.localEulerAngles = new Vector3(0, 0, angle);
            playerNode.localEulerAngles = new Vector3(0, 0, angle);
            // Only pitch changes; the camera's yaw and roll are kept.
            currCamera.transform.localEulerAngles = new Vector3(angle, currCamera.transform.localEulerAngles.y, currCamera.transform.localEulerAngles.z);
        }
    }

    /// <summary>
    /// 滑动滑条修改高度
    /// </summary>
    /// <param name="value"></param>
    public void OnSliderHeight(float value)
    {
        if (!isListen)
        {
            return;
        }

        SetSliderValue(value);
        heightInputField.text =value.ToString("f0");
        if (currCamera != null)
        {
            // Height in millimetres becomes world y through unitNarrow; x and z stay unchanged.
            currCamera.transform.position =new Vector3(currCamera.transform.position.x, value * unitNarrow, currCamera.transform.position.z);
        }

    }

    /// <summary>
    /// 输入框修改摄像机角度
    /// </summary>
    /// <param name="value"></param>
    public void OnRotateInputField(string value)
    {
        if (!isListen)
        {
            return;
        }

        float angle = 0;
        // Reads the field's text rather than the argument; input that isn't a number is ignored
        // and left in the field as typed.
        if (float.TryParse(rotateInputField.text, out angle))
        {
            // Clamped to the camera's allowed pitch range, e.g. with a max of 90 an input of 120
            // becomes 90 before it is applied.
            if (angle <= RenderCamerControll.camerMinAngle)
            {
                angle = RenderCamerControll.camerMinAngle;
            }
            else if (angle >= RenderCamerControll.camerMaxAngle)
            {
                angle = RenderCamerControll.camerMaxAngle;
            }
            rotateInputField.text = angle.ToString("f0");
            ChangeCameraRotate(angle);
        }
    }

    /// <summary>
    /// 输入框修改摄像机高度
    /// </summary>
    /// <param name="value"></param>
    public void OnHeightInputField(string value)
    {
        if (!isListen)
        {
            return;
        }

        float height = 0;
        if (float.TryParse(heightInputField.text, out height))
        {
            // Clamped to the slider's current range, e.g. 9000 becomes 8000 with the default
            // range.
            if (height <= playerSlider.minValue)
            {
                height = playerSlider.minValue;
            }
            else if (height >= playerSlider.maxValue)
            {
                height = playerSlider.maxValue;
            }
            heightInputField.text = height.ToString("f0");
            // The camera is moved through the slider's onValueChanged, which calls OnSliderHeight.
            SetSliderValue(height);
        }

    }

    /// <summary>
    /// 设置滑条值
    /// </summary>
    /// <param name="value"></param>
    public void SetSliderValue(float value)
    {
        playerSlider.value = value;
        // Keeps the rotate node level with the slider handle by copying the handle's world y; z is
        // forced to 0.
        playerNode.position = new Vector3(playerNode.position.x, playerIcon.position.y, 0);
    }
    #endregion
}
