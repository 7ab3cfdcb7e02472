/*
 * Reconfigures the CanvasScaler on the same object whenever the screen size changes. Up to 1920 px
 * wide it keeps pixel size constant at scale 1. When wider, it scales to the title bar's screen
 * size and matches by width. Start zeroes the stored size so that the first Update always applies
 * a setting.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 自适应
/// </summary>
public class UIAdapt : MonoBehaviour
{
    private CanvasScaler canvasScaler;
    private int deviceWith = 0;
    private int deviceHeight = 0;
    private UITitleBar uITitleBar;
    private void Awake()
    {
        canvasScaler = transform.GetComponent<CanvasScaler>();
        uITitleBar = transform.GetComponent<UITitleBar>();
    }
    private void Start()
    {
        deviceWith = 0;
        deviceHeight = 0;
    }
    private void Update()
    {
        // Example: a change to 2560x1440 takes the scale-with-screen-size branch, while 1920x1080
        // keeps constant pixel size.
        if (deviceWith != Screen.width || deviceHeight != Screen.height)
        {
            if (Screen.width <= 1920)
            {
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
                canvasScaler.scaleFactor = 1f;
                canvasScaler.referencePixelsPerUnit = 100f;
            }
            else
            {
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                // A value of 0 makes scaling follow width only.
                canvasScaler.matchWidthOrHeight = 0;
                canvasScaler.referencePixelsPerUnit = 100f;
                canvasScaler.referenceResolution = new Vector2(uITitleBar.screenWidth, uITitleBar.screenHeight);
            }
        }
        // The size is recorded every frame, so the settings are reapplied only on the frame after
        // a change.
        deviceWith = Screen.width;
        deviceHeight = Screen.height;
    }
}
