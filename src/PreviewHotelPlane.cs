/*
 * Shows a preview from a secondary camera, which draws into a RenderTexture displayed on a
 * RawImage. Show attaches that camera to the main camera so it follows the main view and picks the
 * window texture. Hide returns the camera to "Back", restores its background and clears its
 * target. The full-screen button switches between a screen-sized panel with its own texture and
 * the window state. The max button switches between two window sizes, recorded in preSize and
 * prePos for use when full screen ends. CheckPreviewClick, through the static isOperating, reports
 * whether mouse input currently belongs to the preview.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PreviewHotelPlane : MonoBehaviour
{
    /// <summary>
    /// Set when a mouse button goes down inside the panel and cleared by a press outside or by
    /// Show; it keeps its value between presses, so input that began inside keeps counting.
    /// </summary>
    public static bool isOperating = false;
    public bool IsPreviewControll = false;
    private RectTransform rect;
    private Camera m_camera;//预览相机
    private RectTransform backRect;
    private Button fullScreenBut;
    private Text fullLable;
    private Button maxBut;
    private Text maxLable;
    private GameObject scaleButObj;
    private RectTransform rawImageRect;
    private bool isInit = false;
    private bool isFullScreen;
    private RawImage rawImageTexture;
    private RenderTexture winRenderTex;
    private RenderTexture fullRenderTex;
    /// <summary>
    /// Holds the main camera's background color read in Show; Hide writes it onto the preview
    /// camera.
    /// </summary>
    private Color cameraColor = Color.white;
    private Color previewColor = new Color(1, 1, 1, 1);
    private bool isMax;
    private Vector2 preSize = Vector2.zero;
    private Vector2 prePos = Vector2.zero;
    String fullShowLable = "全屏";
    String windowShowLable = "窗口";
    String maxShowLable = "放大";
    String minShowLable = "缩小";
    /// <summary>
    /// Window sizes: the small window is minsize by minsize + ysizeOff (200 by 240 with the
    /// defaults), and the large one is maxSize square (400 by 400).
    /// </summary>
    public float minsize = 200f;
    public float maxSize = 400f;
    public float ysizeOff = 40f;
    private void InitData()
    {
        // Show calls this on every open; the guard stops the button listeners from being added
        // twice.
        if (isInit == true)
        {
            return;
        }
        isInit = true;
        rect = GetComponent<RectTransform>();
        m_camera = transform.Find("Back/Camera").GetComponent<Camera>();
        backRect = transform.Find("Back").GetComponent<RectTransform>();
        fullScreenBut = transform.Find("Back/FullScreen").GetComponent<Button>();
        fullScreenBut.onClick.AddListener(OnFullScreenClick);
        fullLable = fullScreenBut.transform.Find("Text").GetComponent<Text>();
        fullLable.text = fullShowLable;

        maxBut = transform.Find("Back/Max").GetComponent<Button>();
        maxBut.onClick.AddListener(OnMaxClick);
        maxLable = maxBut.transform.Find("Text").GetComponent<Text>();
        maxLable.text = maxShowLable;
        scaleButObj = backRect.transform.Find("Scale").gameObject;

        rawImageRect = transform.Find("Back/RawImage").GetComponent<RectTransform>();
        IsPreviewControll = false;
        // The window starts in the small size, at the position the panel has on first show.
        preSize = new Vector2(minsize, minsize + ysizeOff);
        prePos = rect.anchoredPosition;
        winRenderTex = Resources.Load<RenderTexture>("CodeModel/MaterialTextures/PreviewHotel");
        fullRenderTex = Resources.Load<RenderTexture>("CodeModel/MaterialTextures/PreviewHotel 1");
        rawImageTexture = rawImageRect.GetComponent<RawImage>();
        rawImageTexture.texture = winRenderTex;
        isFullScreen = false;
        isMax = false;
    }
    void Start()
    {

    }
    void Update()
    {

    }
    public bool CheckPreviewClick()
    {
        // Only the frame in which a button goes down changes isOperating; the other frames fall
        // through to the stored value.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition) == true)
            {
                FindUIObject.scalePointManage.SetParentAndHide();
                isOperating = true;
                return true;
            }
            else
            {
                isOperating = false;
            }
        }
        if (isOperating == true)
        {
            return true;
        }
        return false;
    }
    private void OnDestroy()
    {
        isInit = false;
        isFullScreen = false;
        isMax = false;
        fullScreenBut.onClick.RemoveListener(OnFullScreenClick);
        maxBut.onClick.RemoveListener(OnMaxClick);
    }
    public RectTransform GetImageRect()
    {
        return rawImageRect;
    }
    public void Show()
    {
        gameObject.SetActive(true);
        InitData();
        isOperating = false;
        // With zero local position and rotation, the preview camera renders from the same
        // viewpoint as the main camera.
        m_camera.transform.SetParent(Camera.main.transform);
        m_camera.transform.localPosition = Vector3.zero;
        m_camera.transform.localRotation = Quaternion.identity;
        m_camera.transform.localScale = Vector3.one;
        cameraColor = Camera.main.backgroundColor;
        m_camera.backgroundColor = previewColor;
        // Every Show starts on the window texture, whatever state was last used.
        SetRenderTexture(false);
        IsPreviewControll = true;
    }

    private void SetRenderTexture(bool full)
    {
        if (m_camera == null)
        {
            return;
        }
        if (full == true)
        {
            m_camera.targetTexture = fullRenderTex;
            rawImageTexture.texture = fullRenderTex;
        }
        else
        {
            m_camera.targetTexture = winRenderTex;
            rawImageTexture.texture = winRenderTex;
        }
    }
    public void Hide()
    {
        if (m_camera)
        {
            m_camera.transform.SetParent(backRect);
            m_camera.transform.localPosition = Vector3.zero;
            m_camera.transform.localRotation = Quaternion.identity;
            m_camera.transform.localScale = Vector3.one;
            m_camera.backgroundColor = cameraColor;
            m_camera.targetTexture = null;
            gameObject.SetActive(false);
        }
        // Only a shown preview is put back into window state, so the next Show opens with the
        // windowed size, position and texture.
        if (IsPreviewControll == true)
        {
            SetWindowState();
        }
        IsPreviewControll = false;
    }
    public void OnFullScreenClick()
    {
        if (isFullScreen == false)
        {
            maxBut.gameObject.SetActive(false);
            scaleButObj.gameObject.SetActive(false);
            fullLable.text = windowShowLable;
            isFullScreen = true;
            // Fills the screen width and the screen height minus 67 pixels, centered on the
            // anchor.
            rect.sizeDelta = new Vector2(Screen.width, Screen.height - 67);
            rect.anchoredPosition = Vector2.zero;
            SetRenderTexture(true);
        }
        else
        {
            SetWindowState();
        }
    }

    private void SetWindowState()
    {
        maxBut.gameObject.SetActive(true);
        scaleButObj.gameObject.SetActive(true);
        fullLable.text = fullShowLable;
        isFullScreen = false;
        // preSize and prePos come from InitData or the last max toggle, so leaving full screen
        // returns to the last window size and position.
        rect.sizeDelta = new Vector2(preSize.x, preSize.y);
        rect.anchoredPosition = prePos;
        SetRenderTexture(false);
    }

    public void OnMaxClick()
    {
        if (isMax == false)
        {
            isMax = true;
            preSize = new Vector2(maxSize, maxSize);
            // The position is captured at each toggle, so a later return from full screen uses
            // where the panel was at that moment.
            prePos = rect.anchoredPosition;
            maxLable.text = minShowLable;
            rect.sizeDelta = new Vector2(maxSize, maxSize);
        }
        else
        {
            isMax = false;
            preSize = new Vector2(minsize, minsize + ysizeOff);
            prePos = rect.anchoredPosition;
            maxLable.text = maxShowLable;
            rect.sizeDelta = new Vector2(minsize, minsize + ysizeOff);
        }
    }
}
