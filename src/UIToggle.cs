/*
 * A configurable toggle that reads and writes one on/off setting chosen by uIToggleType: a light
 * flag on a selected ThingObject, a post-processing effect on the main camera or on
 * RenderImageManage.largeCamera, the light on the "cooklightdark" object, or a scene switch on
 * WeddingManager. InitData must run first to cache the target for the type and hook the toggle.
 * ShowOpenState then copies the current state into the toggle, and OnToggleChange writes user
 * changes back. isListen is false while code sets isOn, so syncing the display never writes the
 * setting back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

public class UIToggle : MonoBehaviour
{
    private ThingObject currThingObj;
    Toggle toggle;
    bool isListen;
    private PostProcessingBehaviour post;
    private Light darkLight;
    private PostProcessingBehaviour renderPost;
    public UIToggleType uIToggleType;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData()
    {
        isListen = false;
        toggle = transform.Find("ShowText/Toggle").GetComponent<Toggle>();

        // Only the types listed here get a cached target; the others read their state from the
        // ThingObject or WeddingManager when they are used.
        if (uIToggleType == UIToggleType.CamerColorGrad || uIToggleType == UIToggleType.CamerHalo)
        {
            post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
        }
        else if (uIToggleType == UIToggleType.DarkShow)
        {
            var obj = GameObject.FindGameObjectWithTag("cooklightdark");
            if (obj)
            {
                darkLight = obj.GetComponent<Light>();
            }
        }
        else if (uIToggleType == UIToggleType.RenderCameraHalo ||uIToggleType == UIToggleType.RenderColorGrad|| uIToggleType == UIToggleType.RenderDepthField)
        {
            renderPost = RenderImageManage.largeCamera.GetComponent<PostProcessingBehaviour>();    
        }

        // This reset happens while isListen is false, so it does not write to the target.
        toggle.isOn = false;
        // Clearing all listeners first keeps repeated InitData calls from stacking handlers.
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener(OnToggleChange);

        isListen = true;
    }

    /// <summary>
    /// Guarded because toggle is assigned only in InitData, which may never have run.
    /// </summary>
    private void OnDestroy()
    {
        if (toggle != null)
        {
            toggle.onValueChanged.RemoveListener(OnToggleChange);
        }
    }

    /// <summary>
    /// thingObject is kept for OnToggleChange, where passing null selects the branch for global
    /// settings.
    /// </summary>
    public void ShowOpenState(ThingObject thingObject = null)
    {
        isListen = false;
        currThingObj = thingObject;
        if (uIToggleType == UIToggleType.Emiss)
        {
            // Emiss and ShowHide show the inverse of the stored flag, so DisableEmissLightOn being
            // true displays the toggle as off.
            toggle.isOn = !currThingObj.DisableEmissLightOn;
        }
        else if (uIToggleType == UIToggleType.ShowHide)
        {
            toggle.isOn = !currThingObj.HideLightOn;
        }
        else if (uIToggleType == UIToggleType.TopAnimLight)
        {
            // TopAnimLight and RenderLightDark mirror WeddingManager state and need no cached
            // target.
            toggle.isOn = WeddingManager.Instance.IsLightAnim;
        }
        else if (uIToggleType == UIToggleType.CamerHalo)
        {
            // When no post-processing behaviour was found, the toggle keeps its previous state.
            if (post)
            {
                toggle.isOn = post.profile.bloom.enabled;
            }
        }
        else if (uIToggleType == UIToggleType.CamerColorGrad)
        {
            if (post)
            {
                toggle.isOn = post.profile.colorGrading.enabled;
            }
        }
        else if (uIToggleType == UIToggleType.AnimateGroup)
        {
            // AnimateGroup is not inverted, unlike Emiss and ShowHide.
            toggle.isOn = currThingObj.GTIsGroup;
        }
        else if (uIToggleType == UIToggleType.DarkShow)
        {
            if (darkLight)
            {
                toggle.isOn = darkLight.enabled;
            }
        }
        else if (uIToggleType == UIToggleType.RenderCameraHalo)
        {
            if (renderPost)
            {
                toggle.isOn = renderPost.profile.bloom.enabled;
            }
        }
        else if (uIToggleType == UIToggleType.RenderColorGrad)
        {
            if (renderPost)
            {
                toggle.isOn = renderPost.profile.colorGrading.enabled;
            }
        }
        else if (uIToggleType == UIToggleType.RenderDepthField)
        {
            if (renderPost)
            {
                toggle.isOn = renderPost.profile.depthOfField.enabled;
            }
        }
        else if (uIToggleType == UIToggleType.RenderTrussHide)
        {
            // Both hide switches always display as off; their current state is not read back.
            toggle.isOn = false;
        }
        else if (uIToggleType == UIToggleType.RenderHallHide)
        {
            toggle.isOn = false;
        }
        else if (uIToggleType == UIToggleType.RenderLightDark)
        {
            toggle.isOn = WeddingManager.Instance.IsLightOff;
        }
        isListen = true;
    }

    public void OnToggleChange(bool value)
    {
        if (isListen)
        {
            // With a ThingObject set, only Emiss, ShowHide and AnimateGroup act; the other types
            // do nothing until ShowOpenState is called with null.
            if (currThingObj != null)
            {
                if (uIToggleType == UIToggleType.Emiss)
                {
                    // Inverted to match ShowOpenState, so turning the toggle on stores false.
                    currThingObj.DisableEmissLightOn = !value;
                }
                else if (uIToggleType == UIToggleType.ShowHide)
                {
                    currThingObj.HideLightOn = !value;
                }
                else if (uIToggleType == UIToggleType.AnimateGroup)
                {
                    currThingObj.GTIsGroup = value;
                }
            }
            else
            {
                if (uIToggleType == UIToggleType.TopAnimLight)
                {
                    // value is passed straight through with no inversion.
                    WeddingManager.Instance.SwitchLightAnim(value);
                }
                else if (uIToggleType == UIToggleType.CamerHalo)
                {
                    if (post)
                    {
                        // These branches read toggle.isOn, which equals value when the event comes
                        // from the toggle itself.
                        post.profile.bloom.enabled = toggle.isOn;
                    }
                }
                else if (uIToggleType == UIToggleType.CamerColorGrad)
                {
                    post.profile.colorGrading.enabled = toggle.isOn;
                }
                else if (uIToggleType == UIToggleType.DarkShow)
                {
                    darkLight.enabled = toggle.isOn;
                }
                else if (uIToggleType == UIToggleType.RenderCameraHalo)
                {
                    if (renderPost)
                    {
                        renderPost.profile.bloom.enabled = toggle.isOn;
                    }
                }
                else if (uIToggleType == UIToggleType.RenderColorGrad)
                {
                    if (renderPost)
                    {
                        renderPost.profile.colorGrading.enabled = toggle.isOn;
                    }
                }
                else if (uIToggleType == UIToggleType.RenderDepthField)
                {
                    if (renderPost)
                    {
                        renderPost.profile.depthOfField.enabled = toggle.isOn;
                    }
                }
                else if (uIToggleType == UIToggleType.RenderTrussHide) {
                    WeddingManager.Instance.HideTrussLightGroup(toggle.isOn);
                }
                else if (uIToggleType == UIToggleType.RenderHallHide) {
                    WeddingManager.Instance.HideHallObject(toggle.isOn);
                }
                else if (uIToggleType == UIToggleType.RenderLightDark) {
                    WeddingManager.Instance.SwitchLightOff(toggle.isOn, false);
                }
            }

        }
    }

    /// <summary>
    /// Chosen per instance in the Inspector; Unity stores enum fields by their numeric value, so
    /// inserting or reordering members changes what existing scenes select.
    /// </summary>
    public enum UIToggleType
    {
        Emiss,  //追光灯发光
        ShowHide,
        TopAnimLight,   //顶部灯光动画
        CamerHalo,       //场景光晕
        AnimateGroup, // 动作组
        CamerColorGrad,
        DarkShow, //高级暗场显示隐藏
        RenderHallHide,
        RenderTrussHide,
        RenderCameraHalo,
        RenderColorGrad,
        RenderDepthField,
        RenderLightDark,
    }
}
