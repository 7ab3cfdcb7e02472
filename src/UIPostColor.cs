/*
 * Links one colour-grading log wheel value (slope or power) of a post-processing profile to a
 * colour swatch. Slope and Power use the main camera; RenderSlope and RenderPower use
 * RenderImageManage.largeCamera. InitData finds the swatch, the drag area and the matching
 * PostProcessingBehaviour, and SetColorValue loads the swatch from the profile. While isListen is
 * true, Update runs every frame: it copies the swatch colour into the profile whenever the shared
 * colour panel is attached to this swatch or a drag is under way. It also handles right-clicks on
 * the swatch, opening a copy and paste menu that shares the copied colour through FindUIObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using UnityEngine.EventSystems;
using UnityEngine.Events;
public class UIPostColor : MonoBehaviour {
    public enum ColorType
    {
        Slope,
        Power,
        RenderSlope,
        RenderPower,
    }
    public ColorType colorType;
    UIColorComponent iColorComponent;
    private bool isListen;
    DragChangeValue dragChange;
    /// <summary>
    /// Holds the swatch that got the right-button press, so the menu opens only when the release
    /// follows a press on this same swatch.
    /// </summary>
    private UIColorComponent preColorComponent;
    //场景中使用后处理的摄像机
    PostProcessingBehaviour post;
    //物件渲染使用后处理的摄像机
    PostProcessingBehaviour renderPost;
    void Start()
    {

    }

    void Update()
    {
        // isListen gates all per-frame syncing; InitData and SetColorValue set it to false while
        // they load their state.
        if (isListen)
        {
            ChangeColor();
        }
  
    }
    private void ChangeColor()
    {
        if (iColorComponent != null)
        {
            // Applies only while the shared colour panel is editing this swatch, which is checked
            // by comparing transforms.
            if (iColorComponent.dragColorPanel != null && iColorComponent.dragColorPanel.objColor != null && iColorComponent.dragColorPanel.objColor.transform == iColorComponent.transform)
            {
                if(colorType == ColorType.Slope)
                {
                    // The profile is written only when the colour differs, so nothing is
                    // reassigned on frames where it is unchanged. The settings value is copied,
                    // changed and assigned back as a whole; changing the copy alone would not
                    // reach the profile.
                    if (post.profile.colorGrading.settings.colorWheels.log.slope != iColorComponent.GetShowColor())
                    {                
                        var color = post.profile.colorGrading.settings;
                        color.colorWheels.log.slope = iColorComponent.GetShowColor();
                        post.profile.colorGrading.settings = color;             
                    }
                }
                else if(colorType == ColorType.Power)
                {                 
                        if (post.profile.colorGrading.settings.colorWheels.log.power != iColorComponent.GetShowColor())
                        {                       
                            var color = post.profile.colorGrading.settings;
                            color.colorWheels.log.power = iColorComponent.GetShowColor();
                            post.profile.colorGrading.settings = color;                    
                        }
                }
                else if(colorType == ColorType.RenderPower && renderPost != null)
                {
                    if (renderPost.profile.colorGrading.settings.colorWheels.log.power != iColorComponent.GetShowColor())
                    {
                        var color = renderPost.profile.colorGrading.settings;
                        color.colorWheels.log.power = iColorComponent.GetShowColor();
                        renderPost.profile.colorGrading.settings = color;
                    }
                }
                else if (colorType == ColorType.RenderSlope && renderPost != null)
                {
                    if (renderPost.profile.colorGrading.settings.colorWheels.log.slope != iColorComponent.GetShowColor())
                    {
                        var color = renderPost.profile.colorGrading.settings;
                        color.colorWheels.log.slope = iColorComponent.GetShowColor();
                        renderPost.profile.colorGrading.settings = color;
                    }
                }
            }
            // A drag on the drag area applies the swatch colour in the same way, even when the
            // colour panel is attached elsewhere.
            if (dragChange.IsDrag())
            {
                if (colorType == ColorType.Slope)
                {
                    if (post.profile.colorGrading.settings.colorWheels.log.slope != iColorComponent.GetShowColor())
                    {
                        var color = post.profile.colorGrading.settings;
                        color.colorWheels.log.slope = iColorComponent.GetShowColor();
                        post.profile.colorGrading.settings = color;
                    }
                }
                else if (colorType == ColorType.Power)
                {               
                        if (post.profile.colorGrading.settings.colorWheels.log.power != iColorComponent.GetShowColor())
                        {                          
                            var color = post.profile.colorGrading.settings;
                            color.colorWheels.log.power = iColorComponent.GetShowColor();
                            post.profile.colorGrading.settings = color;                          
                        }             
                }
                else if (colorType == ColorType.RenderPower && renderPost != null)
                {
                    if (renderPost.profile.colorGrading.settings.colorWheels.log.power != iColorComponent.GetShowColor())
                    {
                        var color = renderPost.profile.colorGrading.settings;
                        color.colorWheels.log.power = iColorComponent.GetShowColor();
                        renderPost.profile.colorGrading.settings = color;
                    }
                }
                else if (colorType == ColorType.RenderSlope && renderPost != null)
                {
                    if (renderPost.profile.colorGrading.settings.colorWheels.log.slope != iColorComponent.GetShowColor())
                    {
                        var color = renderPost.profile.colorGrading.settings;
                        color.colorWheels.log.slope = iColorComponent.GetShowColor();
                        renderPost.profile.colorGrading.settings = color;
                    }
                }
            }
            // Right-click handling runs in the same per-frame pass, but only while the swatch
            // reference is set.
            OnRightPointerClick();
        }
    }
    public  void InitData()
    {
        isListen = false;
        iColorComponent = transform.Find("ShowColor/Color").GetComponent<UIColorComponent>();
        dragChange = transform.Find("dragIamge").GetComponent<DragChangeValue>();
        // Clearing the press source means a right-button release opens the menu only after a new
        // right press on the swatch.
        preColorComponent = null;
        if (colorType == ColorType.Power || colorType== ColorType.Slope)
        {
            post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
        }

        if( colorType == ColorType.RenderPower || colorType ==ColorType.RenderSlope)
        {
            // Without largeCamera, renderPost keeps whatever it held before.
            if (RenderImageManage.largeCamera)
            {
                renderPost = RenderImageManage.largeCamera.GetComponent<PostProcessingBehaviour>();
            }
           
        }
        isListen = true;
    }
    public void SetColorValue()
    {
        isListen = false;
        // Finds the references again before reading the profile; once the swatch shows the
        // profile's current wheel value, the next Update finds nothing to write.
        InitData();
        if (colorType == ColorType.Slope)
        {
            iColorComponent.SetShowColor(post.profile.colorGrading.settings.colorWheels.log.slope);
        }
        else if(colorType == ColorType.Power)
        {           
              iColorComponent.SetShowColor(post.profile.colorGrading.settings.colorWheels.log.power);     
        }
        else if (colorType == ColorType.RenderPower && renderPost != null)
        {            
            iColorComponent.SetShowColor(renderPost.profile.colorGrading.settings.colorWheels.log.power);         
        }
        else if (colorType == ColorType.RenderSlope && renderPost != null)
        {           
            iColorComponent.SetShowColor(renderPost.profile.colorGrading.settings.colorWheels.log.slope);          
        }      
        isListen = true;
    }
    public void   OnRightPointerClick()
    {
        // A left or right press outside the swatch hides the shared right-click menu, unless the
        // press lands on the menu itself; a right press inside the swatch marks it as the source
        // of the press.
        if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(0))
        {
            RectTransform rectTran = iColorComponent.GetComponent<RectTransform>();
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTran, Input.mousePosition))
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(FindUIObject.mouseRightMenu.GetRectTrans(), Input.mousePosition))
                {
                    FindUIObject.mouseRightMenu.HideMenuPanel();
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(1))
                {
                    preColorComponent = iColorComponent;
                }
            }
        } 
        // The menu opens on right-button release, and only if this swatch took the press.
        if(Input.GetMouseButtonUp(1))
        {
            if (preColorComponent == iColorComponent)
            {
                // InitData also sets the press source back to null, so a later release without a
                // new press does not open the menu again.
                InitData();
                FindUIObject.mouseRightMenu.ShowMenuPanel(new UnityAction(CopyColor), "复制", new UnityAction(PasetColor), "粘贴");
                // Passes the shared copy state to the menu's button setup; CopyColor sets that
                // state to true.
                if (FindUIObject.copyColorState)
                {
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(true);
                }
                else
                {
                    FindUIObject.mouseRightMenu.OpenAndDisableButton(false);
                }
            }
        }
    }
    void CopyColor()
    {
        // Stored in the shared FindUIObject fields, so any UIPostColor can paste it.
        FindUIObject.copyColor = iColorComponent.GetShowColor();
        FindUIObject.copyColorState = true;
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }
    void PasetColor()
    {
        // Paste writes to the profile right away, because Update copies only while the panel is
        // attached or a drag is under way.
        iColorComponent.SetShowColor(FindUIObject.copyColor);
        if (colorType == ColorType.Slope)
        {
            var color = post.profile.colorGrading.settings;
            color.colorWheels.log.slope = iColorComponent.GetShowColor();
            post.profile.colorGrading.settings = color;
        }
        else if (colorType == ColorType.Power)
        {
            var color = post.profile.colorGrading.settings;
            color.colorWheels.log.power = iColorComponent.GetShowColor();
            post.profile.colorGrading.settings = color;
        }
        else if (colorType == ColorType.RenderPower && renderPost != null)
        {
            var color = renderPost.profile.colorGrading.settings;
            color.colorWheels.log.power = iColorComponent.GetShowColor();
            renderPost.profile.colorGrading.settings = color;
        }
        else if (colorType == ColorType.RenderSlope && renderPost != null)
        {
            var color = renderPost.profile.colorGrading.settings;
            color.colorWheels.log.slope = iColorComponent.GetShowColor();
            renderPost.profile.colorGrading.settings = color;
        }
        FindUIObject.mouseRightMenu.HideMenuPanel();
    }
}
