/*
 * Shows a floating action panel beside a selected object, with copy, delete, fit-to-area and
 * clear-texture buttons. ShowPlane places the panel next to a screen point and picks which buttons
 * to show from the shared selection. ScalePointManage.target, the placed-thing selection, is
 * checked first; if it is null, DivideManage.colliderObj, the region-plane selection, is used.
 * ShowPlane then sets the panel width to fit the visible buttons. Each button handler reads the
 * same selection again, passes the action to the UIThingElement, ThingElement or UIPlane found
 * there, and in most cases hides the panel. Awake caches the buttons and layout, so it must run
 * before ShowPlane.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using LitJson;

/// <summary>
/// 组件复制管理面板
/// </summary>
public class ThingEditorPanle : MonoBehaviour {

	private UnityEngine.UI.Button copyBut;					//复制按钮
	private UnityEngine.UI.Button deleteBut;				//删除按钮
    private UnityEngine.UI.Button matchBut;                 //自适应按钮
    private UnityEngine.UI.Button clearBut;                 //清除贴图

    /// <summary>
    /// The panel's own RectTransform. Its width and height decide where the panel is placed, and
    /// ShowPlane rewrites sizeDelta.x.
    /// </summary>
    private RectTransform rect;
	/// <summary>
	/// The object passed to the latest ShowPlane call, readable through GetCurrTrans. Hiding the
	/// panel does not clear it.
	/// </summary>
	private Transform curTrans;
	private HorizontalLayoutGroup horizontalLayout;
  

    void Awake (){
		rect = gameObject.GetComponent<RectTransform> ();
		// The panel needs children named Copy, Delete, Match and Clear. If one is missing, Find
		// returns null and GetComponent throws here.
		copyBut = transform.Find ("Copy").GetComponent<UnityEngine.UI.Button> ();
		deleteBut = transform.Find ("Delete").GetComponent<UnityEngine.UI.Button> ();
        matchBut = transform.Find("Match").GetComponent<UnityEngine.UI.Button>();
        clearBut = transform.Find("Clear").GetComponent<UnityEngine.UI.Button>();

        copyBut.onClick.AddListener(CopyEvent);
        deleteBut.onClick.AddListener(DeleteEvent);
        matchBut.onClick.AddListener(MatchArea);
        clearBut.onClick.AddListener(ClearEvent);
        horizontalLayout = gameObject.GetComponent<HorizontalLayoutGroup> ();
	}

	void Start () {
	
	}

	void Update () {
	
	}

	void OnDestroy(){
        copyBut.onClick.RemoveListener(CopyEvent);
        deleteBut.onClick.RemoveListener(DeleteEvent);
        matchBut.onClick.RemoveListener(MatchArea);

    }

	public Transform GetCurrTrans(){
		return curTrans;
	}


	/// <summary>
	/// pos is tested against Screen.width and 0, so it is taken as screen pixels, the same space
	/// transform.position is set in below.
	/// </summary>
	public void ShowPlane(Vector3 pos,Transform trans,bool isUseSize = true){
		gameObject.SetActive (true);
		Vector3 _tempPos = pos;
		curTrans = trans;

		Vector2 objSize = Vector2.zero;
		if (isUseSize) {
			// Rotating the half size by the target's local rotation turns it toward the screen
			// axes. The result can be negative, hence the Abs below. A 200x100 unrotated target
			// gives (100,50), which becomes (120,70) after the 20 pixel margin; with isUseSize
			// false the result is (20,20).
			objSize = trans.localRotation * trans.GetComponent<RectTransform> ().rect.size * 0.5f;
		}
		objSize = new Vector2 (Mathf.Abs (objSize.x) + 20, Mathf.Abs (objSize.y) + 20);

		// When the panel would pass the right screen edge it goes left of pos, otherwise right. A
		// 300-wide panel at x 1800 on a 1920 screen with objSize.x 120 lands at
		// 1800-(150+120)=1530.
		if (_tempPos.x + rect.rect.width >= Screen.width) {
			// When the panel would pass the bottom edge it goes above pos, otherwise below.
			if (_tempPos.y - rect.rect.height <= 0) {
				transform.position = new Vector3 (_tempPos.x - (rect.rect.width * 0.5f + objSize.x), _tempPos.y + (rect.rect.height * 0.5f + objSize.y), 0);
			} else {//左下角是起点
				transform.position = new Vector3 (_tempPos.x - (rect.rect.width * 0.5f + objSize.x), _tempPos.y - (rect.rect.height * 0.5f + objSize.y), 0);

			}
		} else { //左上角是起点
			if (_tempPos.y - rect.rect.height <= 0) {
				transform.position = new Vector3 (_tempPos.x + (rect.rect.width * 0.5f + objSize.x), _tempPos.y + (rect.rect.height * 0.5f + objSize.y), 0);
			} else {//左下角为起点
				transform.position = new Vector3 (_tempPos.x + (rect.rect.width * 0.5f + objSize.x), _tempPos.y - (rect.rect.height * 0.5f + objSize.y), 0);

			}
		}

        // The panel is reused between selections, so every button is shown again before the
        // selection type hides some.
        copyBut.gameObject.SetActive(true);
        deleteBut.gameObject.SetActive(true);
        matchBut.gameObject.SetActive(true);
        clearBut.gameObject.SetActive(true);

        if (ScalePointManage.target != null) {
            if (ScalePointManage.target.GetComponent<UIThingElement>())
            {
                UIThingElement _uiElement = ScalePointManage.target.GetComponent<UIThingElement>();
                if (_uiElement)
                {
                    // UI things only offer copy and delete.
                    matchBut.gameObject.SetActive(false);
                    clearBut.gameObject.SetActive(false);
                }
            }
            else if (ScalePointManage.target.GetComponent<ThingElement>())
            {
                ThingElement _thingElement = ScalePointManage.target.GetComponent<ThingElement>();
                if (_thingElement)
                {
                    // Fitting to the area is offered only for floor things.
                    if(_thingElement.thingType == ThingElement.ThingType.FloorThing) {
                        matchBut.gameObject.SetActive(true);
                    }
                    else {
                        matchBut.gameObject.SetActive(false);
                    }
                    clearBut.gameObject.SetActive(false);
                }
            }

            // Width is the left and right padding plus the width of each active child. With
            // padding 10+10 and three active 60-wide buttons, the width becomes 200.
            float _viewArea = horizontalLayout.padding.left + horizontalLayout.padding.right;
			for (int i = 0; i < transform.childCount; i++) {
				RectTransform _rect = transform.GetChild (i).GetComponent<RectTransform> ();
				if (_rect.gameObject.activeSelf) {
					_viewArea += _rect.rect.width;
				}
			}
			// Only the width changes; the height is kept.
			rect.sizeDelta = new Vector2 (_viewArea, rect.sizeDelta.y);
		
		}
		else if(DivideManage.colliderObj != null){
            // Region planes cannot be copied or fitted, so only delete and clear stay visible.
            UIPlane _uiPlane = DivideManage.colliderObj.GetComponent<UIPlane>();
            if (_uiPlane)
            {
                copyBut.gameObject.SetActive(false);
                matchBut.gameObject.SetActive(false);
            }

            float _viewArea = horizontalLayout.padding.left + horizontalLayout.padding.right;
            for (int i = 0; i < transform.childCount; i++)
            {
                RectTransform _rect = transform.GetChild(i).GetComponent<RectTransform>();
                if (_rect.gameObject.activeSelf)
                {
                    _viewArea += _rect.rect.width;
                }
            }
            rect.sizeDelta = new Vector2(_viewArea, rect.sizeDelta.y);

        }

	}

    /// <summary>
    /// An object with a UIThingElement is copied as a UI thing even if it also has a ThingElement.
    /// The panel is hidden even when nothing is selected.
    /// </summary>
    public void CopyEvent()
    {
        if (ScalePointManage.target != null)
        {
            if (ScalePointManage.target.GetComponent<UIThingElement>())
            {
               UIThingElement _uiElement = ScalePointManage.target.GetComponent<UIThingElement>();
                if (_uiElement)
                {
                    _uiElement.CopyElement();
                }
            }
            else if (ScalePointManage.target.GetComponent<ThingElement>())
            {
                ThingElement _thingElement = ScalePointManage.target.GetComponent<ThingElement>();
                if (_thingElement)
                {
                    _thingElement.CopyElement();
                }
            }
        }
        HidePanel();
    }

    public void MatchArea()
    {
        if (ScalePointManage.target != null)
        {
            if (ScalePointManage.target.GetComponent<ThingElement>())
            {
                ThingElement _thingElement = ScalePointManage.target.GetComponent<ThingElement>();
                if (_thingElement)
                {
                    // Asks the selected thing to fit itself to its area.
                    _thingElement.AdaptAreaSize();
                }
            }
        }
        HidePanel();
    }

    /// <summary>
    /// With no selection, or when colliderObj has no UIPlane, the panel stays open.
    /// </summary>
    public void DeleteEvent() {
        if (ScalePointManage.target != null)
        {
            if (ScalePointManage.target.GetComponent<UIThingElement>())
            {
                UIThingElement _uiElement = ScalePointManage.target.GetComponent<UIThingElement>();
                if (_uiElement)
                {
                    _uiElement.DestoryThing();
                }
            }
            else if (ScalePointManage.target.GetComponent<ThingElement>())
            {
                ThingElement _thingElement = ScalePointManage.target.GetComponent<ThingElement>();
                if (_thingElement)
                {
                    _thingElement.DeleteObject();
                }
            }
            // Deleting a thing also closes the property panel.
            FindUIObject.propertyManage.Hide();
            HidePanel();
        }
        else if (DivideManage.colliderObj != null) {
            UIPlane _uiPlane = DivideManage.colliderObj.GetComponent<UIPlane>();
            if (_uiPlane) {
                // Deleting a plane removes its region from the layout of the region manager's
                // singleton.
                FenvoVan.CloseRegionManager.Instance.decorateLayout.RemoveRegion(_uiPlane.cregion, true);
                HidePanel();
            }
        }
    }

    /// <summary>
    /// Acts only on region planes. It clears the decoration first, then puts back the region
    /// material's own texture if there is one, refreshes child materials and recomputes the UVs.
    /// </summary>
    public void ClearEvent()
    {
        if (DivideManage.colliderObj != null)
        {
            UIPlane _uiPlane = DivideManage.colliderObj.GetComponent<UIPlane>();
            if (_uiPlane)
            {
                _uiPlane.cregion.ClearDecorate();
                if (_uiPlane.cregion.material.material)
                {
                    _uiPlane.SetPlaneTexture(_uiPlane.cregion.material.material.mainTexture, true);
                }
                if (FindUIObject.modelDataManage != null)
                {
                    FindUIObject.modelDataManage.UpdataChildMaterial();
                }
                _uiPlane.SetUV();
                HidePanel();
            }
        }
    }

    /// <summary>
    /// Deactivates the panel; the selection and curTrans are left as they are.
    /// </summary>
    public void HidePanel(){
		gameObject.SetActive (false);
	}
}
