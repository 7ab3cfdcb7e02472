using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UITitleBar : MonoBehaviour {

	public int screenWidth = 1600;
	public int screenHeight = 900;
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
		
	}
	
	private void SetSelfWindow() {
	}

	// Update is called once per frame
	void Update() {
	}

	public void btnMinSize() {
    }
    public void btnMaxSize() {
		isMaxSize = !isMaxSize;
		// Both icons must be assigned, or neither is toggled. maxBox1 is shown while not
		// maximized, and maxBox2 while maximized.
		if(maxBox1 && maxBox2) {
			maxBox1.gameObject.SetActive(!isMaxSize);
			maxBox2.gameObject.SetActive(isMaxSize);
		}
	}
	public void btnClose() {
        // When any close handler is registered, the handlers run instead of quitting, and it is up
        // to them to exit.
        if (!DoCloseEvent()) {	// 没有事件才进行关闭<==
            Application.Quit();
        }
    }

	public delegate void UITitleEventHandler();
	/// <summary>
	/// Static, so it outlives scene objects. Handlers stay registered until removed explicitly.
	/// </summary>
	private static event UITitleEventHandler m_CloseEvent;
	/// <summary>
	/// += does not check for duplicates. A handler registered twice runs twice and needs two
	/// unregister calls.
	/// </summary>
	public static void RegisterCloseEvent(UITitleEventHandler handler, string name) {	// 重复注册关闭窗口事件
		m_CloseEvent += handler;
		HBLog.Debug("[+] UITitle Event: " + name);
	}
	public static void UnregisterCloseEvent(UITitleEventHandler handler, string name) {	// 注销关闭窗口事件
		m_CloseEvent -= handler;
		HBLog.Debug("[-] UITitle Event: " + name);
	}

	private bool DoCloseEvent() {
		if(m_CloseEvent != null) {
			// If one handler throws, the remaining handlers are not called.
			m_CloseEvent();
			return true;
		}
		return false;
	}

	private const int GWL_STYLE = -16; // 获取窗口样式

	private const uint WS_BORDER = 0x00800000; // Has a border  
	private const uint WS_POPUP = 0x80000000;
	private const uint SWP_SHOWWINDOW = 0x0040;  // 显示窗口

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
		// Needs a non-null EventSystem.current. Any hit from any raycaster counts.
		eventDataCurrentPosition.pressPosition = screenPos;
		// 创建一个射线检测结果集  
		List<RaycastResult> results = new List<RaycastResult>();
		// 射线检测，从点击点往UI物体上射击
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		//返回射中的UI个数  
		return results.Count > 0;
	}

	private struct RECT {
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
