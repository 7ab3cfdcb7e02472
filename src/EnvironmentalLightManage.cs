/*
 * Builds the scene lighting panel and keeps it in step with WeddingManager. InitColor reads the
 * saved light colors, cookie textures, post-processing state, and timeline and move path choices
 * into the UI controls, then stacks the panels vertically and sizes the scroll content. The
 * dropdown handlers write the user's choices back to WeddingManager. The static setters put a
 * chosen texture on the tagged scene light and show it on the panel. InitColor must run first: it
 * assigns the static UI references and leaves the isListener guard set, and until then the
 * dropdown handlers return early.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using UnityEngine.PostProcessing;

public class EnvironmentalLightManage : MonoBehaviour {
    public UIDirectionColor dayInside;          //白天室内光照
    public UIDirectionColor dayOutside;         //白天户外光照
    public UIDirectionColor nightInside;        //夜晚室内光照
    public UIDirectionColor nightOutside;       //夜晚户外光照

    private GameObject cookieLightObj;
    /// <summary>
    /// Static so the static SetCookieLight can refresh the preview; it is assigned only in
    /// InitColor, so that setter depends on InitColor having run.
    /// </summary>
    private static RawImage showRawImage;
    private static Text cookieName;
    private UIToggle topAnimToggle;

    private Transform colorNode;                //灯光颜色

    private UIToggle darkLightToggle;
    private RectTransform effectRect;
    private RectTransform content;
    private RectTransform postNode;

    /// <summary>
    /// Preview and name for the light tagged cooklightdark, shared with the static
    /// SetLightDarkCookieLight in the same way.
    /// </summary>
    private static RawImage lightDarkImage;
    private static Text lightDarkName;
    private RectTransform lightAngleRect;

    private RectTransform timelineAniRect;          //时间轴控制面板
    private Dropdown timelineDrop;

    private RectTransform movePathRect;             //路径控制
    private Dropdown movePathDrop;
    /// <summary>
    /// Gate for the dropdown handlers. It is cleared while InitColor fills the option lists,
    /// because assigning Dropdown.value raises onValueChanged and would otherwise write the
    /// restored selection straight back to WeddingManager.
    /// </summary>
    private bool isListener = false;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {

	}

    /// <summary>
    /// Detaches the path handler added in InitColor; the check covers a component destroyed before
    /// InitColor ever ran.
    /// </summary>
    private void OnDestroy() {
        if (movePathDrop) {
            movePathDrop.onValueChanged.RemoveListener(OnPathDropEvent);
        }
    }

    /// <summary>
    /// 初始化颜色
    /// </summary>
    public void InitColor() {
        if (WeddingManager.Instance) {
            // The two flags pick day or night, then inside or outside, to match each field, and
            // the same pair is passed on to SetDirectionValue.
            dayInside.SetDirectionValue(WeddingManager.Instance.GetLightColor(true, true), true, true);
            dayOutside.SetDirectionValue(WeddingManager.Instance.GetLightColor(true, false), true, false);
            nightInside.SetDirectionValue(WeddingManager.Instance.GetLightColor(false, true), false, true);
            nightOutside.SetDirectionValue(WeddingManager.Instance.GetLightColor(false, false), false, false);
        }
        // content is the parent's RectTransform; its height is set at the end of this method from
        // the stacked panels.
        content = this.transform.parent.GetComponent<RectTransform>();
        cookieLightObj = this.transform.Find("CookieLightNode").gameObject;
        cookieName = this.transform.Find("CookieLightNode/Cookie/Button/Text").GetComponent<Text>();
        showRawImage = this.transform.Find("CookieLightNode/Cookie/Button/Mask/Image").GetComponent<RawImage>();
        lightDarkImage = this.transform.Find("CookieLightNode/Cookie1/Button/Mask/Image").GetComponent<RawImage>();
        lightDarkName = this.transform.Find("CookieLightNode/Cookie1/Button/Text").GetComponent<Text>();
        topAnimToggle = cookieLightObj.transform.Find("ShowHide").GetComponent<UIToggle>();
        topAnimToggle.InitData();
        topAnimToggle.ShowOpenState();
        colorNode = this.transform.Find("CookieLightNode/ColorNode");
        //设置灯光颜色
        UICookieTextureColor cookieTextureColor = this.transform.Find("CookieLightNode/CookieColor").GetComponent<UICookieTextureColor>();
        if (cookieTextureColor) {
            // The color control starts from the current color of the light tagged cooklightdark;
            // without that object or its Light it keeps its own value.
            GameObject cookieObj = GameObject.FindGameObjectWithTag("cooklightdark");
            if (cookieObj) {
                Light light = cookieObj.GetComponent<Light>();
                if (light != null) {
                    cookieTextureColor.SetColorValue(light.color);
                }
            }
        }
        darkLightToggle = cookieLightObj.transform.Find("DarkShow").GetComponent<UIToggle>();
        darkLightToggle.InitData();
        darkLightToggle.ShowOpenState();
        lightAngleRect = cookieLightObj.transform.Find("Position").GetComponent<RectTransform>();
        // Enumerating a RectTransform visits only its direct children; children without
        // UICookieLDarkRange are skipped.
        foreach (RectTransform rect in lightAngleRect) {
            UICookieLDarkRange cookieRange = rect.GetComponent<UICookieLDarkRange>();
            if (cookieRange) {
                cookieRange.Init();
                cookieRange.ShowAngleData();
            }
        }
        //初始化光照值
        if (WeddingManager.Instance.IsLightOff) {
            PostProcessingBehaviour postBehaviour = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
            if (postBehaviour != null) {
                postBehaviour.enabled = true;
            }
        } else {
            //提升性能
            PostProcessingBehaviour postBehaviour = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
            if (postBehaviour != null) {
                postBehaviour.enabled = false;
            }
        }
        //光效
        effectRect = this.transform.Find("EffectNode").GetComponent<RectTransform>();
        postNode = effectRect.Find("PostNode").GetComponent<RectTransform>();
        // Each direct child of PostNode is initialised by the first matching component it has;
        // UIToggle children of any other toggle type get no initialisation.
        foreach (Transform child in postNode.transform) {
            if (child.GetComponent<UIToggle>()) {
                UIToggle toggle = child.GetComponent<UIToggle>();
                if (toggle.uIToggleType == UIToggle.UIToggleType.CamerHalo || toggle.uIToggleType == UIToggle.UIToggleType.CamerColorGrad) {
                    toggle.InitData();
                    toggle.ShowOpenState();
                }
            } else if (child.GetComponent<UIPostRange>()) {
                UIPostRange postRange = child.GetComponent<UIPostRange>();
                postRange.InitData();
                postRange.ShowPostValue();
            } else if (child.GetComponent<UIPostColor>()) {
                UIPostColor postColor = child.GetComponent<UIPostColor>();
                postColor.InitData();
                postColor.SetColorValue();
            }
        }
        timelineAniRect = this.transform.Find("Timeline").GetComponent<RectTransform>();
        timelineDrop = timelineAniRect.Find("PathNode/Dropdown").GetComponent<Dropdown>();
        // Removing the handler before adding it keeps a repeated InitColor from registering it
        // twice.
        timelineDrop.onValueChanged.RemoveListener(OnTimeLineDropEvent);
        timelineDrop.onValueChanged.AddListener(OnTimeLineDropEvent);
        isListener = false;
        {
            timelineDrop.options.Clear();
            List<string> nameList = WeddingManager.Instance.GetTimelineNameList();
            timelineAniRect.gameObject.SetActive(true);
            int index = 0;
            // Entry 0 is a placeholder for no timeline, so each name sits one slot later. With
            // names [A, B] and current timeline B, index becomes 2; if nothing matches, index
            // stays 0.
            timelineDrop.options.Add(new Dropdown.OptionData("无"));
            if (nameList.Count > 0) {
                string timelineName = WeddingManager.Instance.GetTimelineName();
                for (int i = 0; i < nameList.Count; i++) {
                    timelineDrop.options.Add(new Dropdown.OptionData(nameList[i]));
                    if (string.Equals(nameList[i], timelineName)) {
                        index = i + 1;
                    }
                }
            }
            timelineDrop.value = index;
            timelineDrop.captionText.text = timelineDrop.options[timelineDrop.value].text;
        }
        isListener = true;
        movePathRect = this.transform.Find("MovePath").GetComponent<RectTransform>();
        movePathDrop = movePathRect.Find("PathNode/Dropdown").GetComponent<Dropdown>();
        movePathDrop.onValueChanged.RemoveListener(OnPathDropEvent);
        movePathDrop.onValueChanged.AddListener(OnPathDropEvent);
        isListener = false;
        bool isShow = false;
        {
            movePathDrop.options.Clear();
            List<string> pathNameList = WeddingManager.Instance.GetMovePathNameList();
            movePathRect.gameObject.SetActive(true);
            // The move path panel is kept only when at least one path exists; otherwise isShow
            // marks it to be hidden at layout time. A current name that matches nothing falls back
            // to entry 0 through index -1.
            if (pathNameList.Count > 0) {
                int index = -1;
                string pathName = WeddingManager.Instance.GetMovePathName();
                movePathDrop.options.Add(new Dropdown.OptionData("默认路径"));
                for (int i = 0; i < pathNameList.Count; i++) {
                    movePathDrop.options.Add(new Dropdown.OptionData(pathNameList[i]));
                    if (string.Equals(pathNameList[i], pathName)) {
                        index = i + 1;
                    }
                }
                if (index == -1) {
                    index = 0;
                }
                movePathDrop.value = index;
                movePathDrop.captionText.text = movePathDrop.options[movePathDrop.value].text;
            } else {
                isShow = true;
            }
        }
        isListener = true;
        //初始化
        GameObject cookielightObj = GameObject.FindWithTag("cooklight");
        if (cookielightObj) {
            Light light = cookielightObj.GetComponent<Light>();
            if (light != null) {
                cookieLightObj.SetActive(true);
                showRawImage.texture = light.cookie;
                cookieName.text = light.cookie.name;
                //灯光颜色初始化
                for (int i = 0; i < colorNode.childCount; i++) {
                    // Each UIColorRange child gets the saved cookie light color for its end of the
                    // range, chosen by IsMin.
                    UIColorRange uiColor = colorNode.GetChild(i).GetComponent<UIColorRange>();
                    if (uiColor) {
                        uiColor.SetColorValue(WeddingManager.Instance.GetCookieLightColor(uiColor.IsMin));
                    }
                }
                //灯光
                GameObject cookielightDarkObj = GameObject.FindWithTag("cooklightdark");
                if (cookielightDarkObj) {
                    Light lightDark = cookielightDarkObj.GetComponent<Light>();
                    if (lightDark != null) {
                        lightDarkImage.texture = lightDark.cookie;
                        lightDarkName.text = lightDark.cookie.name;
                    }
                }
            } else {
                cookieLightObj.SetActive(false);
            }
        } else {
            cookieLightObj.SetActive(false);
        }
        //界面移动位置
        float height = 0;
        RectTransform cookieRect = cookieLightObj.transform.GetComponent<RectTransform>();
        if (cookieLightObj.activeSelf) {
            effectRect.anchoredPosition = new Vector2(0, -cookieRect.rect.height + cookieRect.anchoredPosition.y);
        } else {
            effectRect.anchoredPosition = new Vector2(effectRect.anchoredPosition.x, cookieRect.anchoredPosition.y);
        }
        timelineAniRect.anchoredPosition = new Vector2(0, -effectRect.rect.height + effectRect.anchoredPosition.y);
        // Content height is the absolute bottom edge of the last visible panel. For example, a
        // move path panel at -600 with height 100 gives a height of 700.
        if (!isShow) {
            movePathRect.anchoredPosition = new Vector2(0, -timelineAniRect.rect.height + timelineAniRect.anchoredPosition.y);
            height = Mathf.Abs(-movePathRect.rect.height + movePathRect.anchoredPosition.y);
        } else {
            movePathRect.gameObject.SetActive(false);
            height = Mathf.Abs(-timelineAniRect.rect.height + timelineAniRect.anchoredPosition.y);
        }
        content.sizeDelta = new Vector2(0, height);
    }

    /// <summary>
    /// 显示贴图面板
    /// </summary>
    public void OnShowCookiePanle() {
        // Opens the shared cookie picker with the current texture name and CookieTexture;
        // OnShowLDarkCookiePlane passes the other light's name and CookieLDark instead.
        FindUIObject.cookieShowManage.ShowCookiePanle(FindUIObject.cookieShowManage.GetCookieImage(), cookieName.text, TextureType.CookieTexture);
    }
    /// <summary>
    /// 显示灯光衰减贴图面板
    /// </summary>
    public void OnShowLDarkCookiePlane() {
        FindUIObject.cookieShowManage.ShowCookiePanle(FindUIObject.cookieShowManage.GetCookieImage(), lightDarkName.text, TextureType.CookieLDark);
    }
    /// <summary>
    /// 设置灯光贴图
    /// </summary>
    /// <param name="texture">灯光贴图</param>
    public static void SetCookieLight(Texture texture) {
        // Looks the light up by tag on every call; with no such object or Light, neither the scene
        // nor the panel changes.
        GameObject cookielightObj = GameObject.FindWithTag("cooklight");
        if (cookielightObj) {
            Light light = cookielightObj.GetComponent<Light>();
            if (light != null) {
                light.cookie = texture;
                showRawImage.texture = texture;
                cookieName.text = texture.name;
            }
        }
    }
    /// <summary>
    /// 设置灯光衰减贴图
    /// </summary>
    /// <param name="texture">灯光衰减贴图</param>
    public static void SetLightDarkCookieLight(Texture texture) {
        // Works like SetCookieLight, but for the light tagged cooklightdark and its own preview
        // and name.
        GameObject cookielightObj = GameObject.FindWithTag("cooklightdark");
        if (cookielightObj) {
            Light light = cookielightObj.GetComponent<Light>();
            if (light != null) {
                light.cookie = texture;
                lightDarkImage.texture = texture;
                lightDarkName.text = texture.name;
            }
        }
    }

    public void OnPathDropEvent(int value) {
        if (!isListener) {
            return;
        }
        // The list is fetched again, so its order must match the one used to build the options.
        // Option 0 clears the path with an empty string and option k selects name k-1; values
        // outside 0..Count are ignored.
        List<string> pathNameList = WeddingManager.Instance.GetMovePathNameList();
        if (value >= 0 && value < pathNameList.Count + 1) {
            if (value == 0) {
                WeddingManager.Instance.SetMovePathName(string.Empty);
            } else {
                WeddingManager.Instance.SetMovePathName(pathNameList[value - 1]);
            }
        }
    }

    public void OnTimeLineDropEvent(int value) {
        if (!isListener) {
            return;
        }
        // Follows the same mapping as OnPathDropEvent, with option 0 giving an empty timeline
        // name; the extra true is passed through to SetTimelineName.
        List<string> nameList = WeddingManager.Instance.GetTimelineNameList();
        if (value >= 0 && value < nameList.Count + 1) {
            if (value == 0) {
                WeddingManager.Instance.SetTimelineName(string.Empty, true);
            } else {
                WeddingManager.Instance.SetTimelineName(nameList[value - 1], true);
            }
        }
    }
}
