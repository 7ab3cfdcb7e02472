/*
 * Replaces the OS caption of a Windows Unity window with a custom title bar through User32 calls.
 * Start takes the foreground window handle, sets a popup-with-border style and centers the window
 * at screenWidth × screenHeight. Update then moves the window while the left button stays held
 * after a press in the top titleHeight pixels. The button handlers minimize, toggle maximize
 * (saving and restoring the earlier rectangle and swapping two icons), and close. Close quits only
 * when no handler is registered through RegisterCloseEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Win32;

public class UITitleBar : MonoBehaviour {

	public int screenWidth = 1600;
	public int screenHeight = 900;
	/// <summary>
	/// Height in pixels of the drag strip, measured down from the top of the Unity screen.
	/// </summary>
	public int titleHeight = 32;

	public Transform maxBox1;
	public Transform maxBox2;
	private bool isMaxSize = false;
	private Rect m_RestoreSize;
	private System.IntPtr m_WndHandle;

	private bool m_IsMoving = false;
	public bool IsMoving {
		get {
			return m_IsMoving;
		}
	}
	private Vector2 m_LastMousePos;


	// Use this for initialization
	void Start() {
		SetSelfWindow();
	}
	
	private void SetSelfWindow() {
		// 程序窗口去掉标题栏，以screenWidth x screenHeight居中显示
		m_WndHandle = User32.GetForegroundWindow();
		User32.SetWindowLong(m_WndHandle, GWL_STYLE, WS_POPUP | WS_BORDER);
		User32.ShowWindow(m_WndHandle, SW_SHOWNORMAL);
		// For example, a 1920×1080 display with a 1600×900 window gives x 160 and y 90.
		int x = (Screen.currentResolution.width - screenWidth) / 2;
		int y = (Screen.currentResolution.height - screenHeight) / 2;
		User32.SetWindowPos(m_WndHandle, System.IntPtr.Zero, x, y, screenWidth, screenHeight, SWP_SHOWWINDOW);
	}

	// Update is called once per frame
	void Update() {
		// 在标题栏按下左键开始拖动窗口，最大化时不拖动
		Vector2 mousePos = Input.mousePosition;
		// Unity's mouse y grows upward from the bottom, so for a height of 900 and a titleHeight
		// of 32 the strip is y ≥ 868.
		if(Input.GetMouseButtonDown(0) && !isMaxSize && mousePos.y >= Screen.height - titleHeight) {
			m_IsMoving = true;
			m_LastMousePos = mousePos;
		}
		if(m_IsMoving) {
			// Releasing the button ends the drag before any further move.
			if(!Input.GetMouseButton(0)) {
				m_IsMoving = false;
				return;
			}
			// 窗口移动鼠标偏离按下点的距离，鼠标便回到窗口内的按下点；窗口坐标y向下
			Vector2 delta = mousePos - m_LastMousePos;
			RECT rect = new RECT();
			User32.GetWindowRect(m_WndHandle, ref rect);
			// Window coordinates grow downward, so delta.y is subtracted; the width and height are
			// kept from the current rectangle.
			User32.SetWindowPos(m_WndHandle, System.IntPtr.Zero, rect.left + (int)delta.x, rect.top - (int)delta.y, rect.right - rect.left, rect.bottom - rect.top, SWP_SHOWWINDOW);
		}
	}

	public void btnMinSize() {
		User32.ShowWindow(m_WndHandle, SW_SHOWMINIMIZED);
    }
    public void btnMaxSize() {
		isMaxSize = !isMaxSize;
		if(isMaxSize) {
			// 记下还原时的位置和大小
			RECT rect = new RECT();
			User32.GetWindowRect(m_WndHandle, ref rect);
			// The rectangle must be captured before maximizing, because afterwards GetWindowRect
			// reports the maximized size.
			m_RestoreSize = new Rect(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
			User32.ShowWindow(m_WndHandle, SW_SHOWMAXIMIZED);
		} else {
			User32.ShowWindow(m_WndHandle, SW_RESTORE);
			// After the OS restore, the saved rectangle is applied again explicitly.
			User32.SetWindowPos(m_WndHandle, System.IntPtr.Zero, (int)m_RestoreSize.x, (int)m_RestoreSize.y, (int)m_RestoreSize.width, (int)m_RestoreSize.height, SWP_SHOWWINDOW);
		}
		// maxBox1 shows in the normal state and maxBox2 in the maximized state; Unity's null check
		// skips the swap when either is unassigned.
		if(maxBox1 && maxBox2) {
			maxBox1.gameObject.SetActive(!isMaxSize);
			maxBox2.gameObject.SetActive(isMaxSize);
		}
	}
	public void btnClose() {
        // While any handler is registered, quitting is left to the handlers.
        if (!DoCloseEvent()) {	// 没有事件才进行关闭<==
            Application.Quit();
        }
    }

	public delegate void UITitleEventHandler();
	/// <summary>
	/// Static, so it is shared by every UITitleBar, and handlers stay attached until they are
	/// unregistered.
	/// </summary>
	private static event UITitleEventHandler m_CloseEvent;
	public static void RegisterCloseEvent(UITitleEventHandler handler, string name) {	// 重复注册关闭窗口事件
		// Registering the same handler twice adds it twice, so it then runs twice per close.
		m_CloseEvent += handler;
		HBLog.Debug("[+] UITitle Event: " + name);
	}
	public static void UnregisterCloseEvent(UITitleEventHandler handler, string name) {	// 注销关闭窗口事件
		m_CloseEvent -= handler;
		HBLog.Debug("[-] UITitle Event: " + name);
	}

	private bool DoCloseEvent() {
		if(m_CloseEvent != null) {
			m_CloseEvent();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Standard Win32 values for GetWindowLong/SetWindowLong, the window styles and SetWindowPos.
	/// </summary>
	private const int GWL_STYLE = -16; // 获取窗口样式

	private const uint WS_BORDER = 0x00800000; // Has a border  
	private const uint WS_POPUP = 0x80000000;
	private const uint SWP_SHOWWINDOW = 0x0040;  // 显示窗口

	/// <summary>
	/// Standard ShowWindow command values.
	/// </summary>
	private const int SW_SHOWNORMAL = 1;
	private const int SW_RESTORE = 9;
	private const int SW_SHOWMINIMIZED = 2;
	private const int SW_SHOWMAXIMIZED = 3;

	/// <summary>
	/// 判断屏幕坐标是否在UI物体上
	/// </summary>
	/// <param name="screenPos">eventData.pressPosition或者eventData.position</param>
	/// <returns></returns>
	public static bool IsPointOverGameObject(Vector2 screenPos) {
		//实例化点击事件  "截取点"  
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		// 将点击位置的屏幕坐标赋值给点击事件Tip:eventData.pressPosition或者eventData.position都行  
		eventDataCurrentPosition.position = screenPos;
		// Both positions are set, so raycasters that read either one see the same point. The
		// result is true when any raycaster on EventSystem.current reports a hit there; this needs
		// an EventSystem in the scene.
		eventDataCurrentPosition.pressPosition = screenPos;
		// 创建一个射线检测结果集  
		List<RaycastResult> results = new List<RaycastResult>();
		// 射线检测，从点击点往UI物体上射击
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		//返回射中的UI个数  
		return results.Count > 0;
	}

	/// <summary>
	/// Laid out like the Win32 RECT as four ints and passed by ref to GetWindowRect, so the field
	/// order must stay left, top, right, bottom.
	/// </summary>
	private struct RECT {
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
