/*
 * Edits one post-processing value through a slider and a decimal input field. type picks both the
 * camera and the setting. Main-camera types cover bloom intensity, saturation, contrast and post
 * exposure, and render types use RenderImageManage.largeCamera for bloom intensity, exposure,
 * contrast, saturation and depth-of-field focus distance. InitData finds the camera behaviour and
 * the controls, and must run before ShowPostValue, which loads the current setting into the slider
 * while isListen is false. Edits go from the input field into the slider, and only the slider
 * handler writes into the profile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
public class UIPostRange : MonoBehaviour {

    /// <summary>
    /// The values split into main-camera types and Render types, and InitData and both switches
    /// must agree on which camera each one uses.
    /// </summary>
    public enum PostType
    {
        BloomInstensity,
        Staturation,
        Contrast,
        RenderCameraHalo,
        RenderColorGradExposure,
        RenderColorGradContrast,
        RenderColorGradSaturation,
        RenderDepthField,
        Exposture

    }
    /// <summary>
    /// Slider limits set in the inspector and applied in InitData; both typed and dragged values
    /// end up within them through the slider.
    /// </summary>
    public float minValue;
    public float maxValue;
    InputField inputField;
    Slider slider;
    public PostType type;
    private bool isListen;
    //场景中使用后处理的摄像机
    PostProcessingBehaviour post;
    //物件渲染使用后处理的摄像机
    PostProcessingBehaviour renderPost;
    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// isListen is false while the controls are reset, so the slider reset to 0 does not reach the
    /// profile. Without RenderImageManage.largeCamera, render types leave renderPost unset.
    /// </summary>
    public void InitData()
    {
        isListen = false;
        // Main-camera types read the PostProcessingBehaviour from Camera.main.
        if(type == PostType.BloomInstensity || type == PostType.Contrast || type == PostType.Staturation || type== PostType.Exposture)
        {
            post = Camera.main.transform.GetComponent<PostProcessingBehaviour>();
        }      
       // For render types a missing largeCamera leaves renderPost unset, as in UIPostColor.
       if( type ==PostType.RenderCameraHalo ||type==PostType.RenderColorGradExposure || type == PostType.RenderColorGradContrast || type == PostType.RenderColorGradSaturation || type == PostType.RenderDepthField)
        {         
            if (RenderImageManage.largeCamera)
            {
                renderPost  = RenderImageManage.largeCamera.GetComponent<PostProcessingBehaviour>();
            }
        }
        inputField = transform.Find("ShowText/InputField").GetComponent<InputField>();
        slider = transform.Find("ShowText/Slider").GetComponent<Slider>();
        slider.value = 0;
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        inputField.text = "0";
        inputField.contentType = InputField.ContentType.DecimalNumber;
        // Removing all listeners first keeps a repeated InitData call from adding the handlers
        // twice.
        inputField.onEndEdit.RemoveAllListeners();
        inputField.onEndEdit.AddListener(OnInputFieldChange);
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(OnSliderChange);
        isListen = true;
    }
    private void OnDestroy()
    {
        // The null checks cover an object destroyed before InitData ever ran.
        if (inputField != null)
        {
            inputField.onEndEdit.RemoveListener(OnInputFieldChange);
        }
        if (slider != null)
        {
            slider.onValueChanged.RemoveListener(OnSliderChange);
        }
    }
    public void ShowPostValue()
    {
        isListen = false;
        // The check passes if either behaviour exists; each case then reads from the camera its
        // type uses.
        if (post != null || renderPost!=null)
        {
            switch (type)
            {
                case PostType.BloomInstensity:
                   
                        slider.value = post.profile.bloom.settings.bloom.intensity;
                  
                    break;
                case PostType.Staturation:
                 
                        slider.value = post.profile.colorGrading.settings.basic.saturation;
                    
                    break;
                case PostType.Contrast:                 
                        slider.value = post.profile.colorGrading.settings.basic.contrast;           
                    break;
                case PostType.Exposture:
                   
                        slider.value = post.profile.colorGrading.settings.basic.postExposure;                    
                    break;              
                case PostType.RenderCameraHalo:             
                        slider.value = renderPost.profile.bloom.settings.bloom.intensity;                 
                    break;
                case PostType.RenderColorGradContrast:              
                        slider.value = renderPost.profile.colorGrading.settings.basic.contrast;                 
                    break;
                case PostType.RenderColorGradExposure:
                  
                        slider.value = renderPost.profile.colorGrading.settings.basic.postExposure;                  
                    break;
                case PostType.RenderColorGradSaturation:
                 
                        slider.value = renderPost.profile.colorGrading.settings.basic.saturation;                  
                    break;
                case PostType.RenderDepthField:
                    slider.value = renderPost.profile.depthOfField.settings.focusDistance;
                    break;
            }
        }
        // With no behaviour the slider keeps its previous value; the text shows two decimals, so a
        // focus distance of 10 appears as "10.00".
        inputField.text = slider.value.ToString("f2");
        isListen = true;
    }
    void OnInputFieldChange(string value)
    {
        if (isListen)
        {
            float number = 0;
            // Parses the field's current text; the DecimalNumber content type set in InitData
            // limits what can be typed.
            if (float.TryParse(inputField.text, out number))
            {
                if (number <= slider.minValue)
                {
                    inputField.text = slider.minValue.ToString("f2");
                }
                else if (number >= slider.maxValue)
                {
                    inputField.text = slider.maxValue.ToString("f2");
                }
            }
            else
            {

                inputField.text = "0";
            }
            inputField.text = number.ToString("f2");
            // The slider keeps the value within its limits, so with minValue 0 and maxValue 2,
            // typing 3 leaves the slider at 2. If the value changes, OnSliderChange runs and
            // writes the profile.
            slider.value = number;
        }
    }
    void OnSliderChange(float value)
    {
        if (isListen)
        {
            // Uses the slider's own value as the one written to the profile.
            value = slider.value;
            inputField.text = value.ToString("f2");
            if (post != null || renderPost!=null)
            {
                switch (type)
                {
                    case PostType.BloomInstensity:
                       
                        // Each case copies the settings value, changes one field and assigns it
                        // back, because changing the copy alone does not reach the profile.
                        var bloom = post.profile.bloom.settings;
                        bloom.bloom.intensity = value;
                        post.profile.bloom.settings = bloom;                      
                       break;
                    case PostType.Staturation:
                       
                            var color = post.profile.colorGrading.settings;
                            color.basic.saturation = value;
                            post.profile.colorGrading.settings = color;                   
                        break;
                    case PostType.Contrast:
                       
                        var color1 = post.profile.colorGrading.settings;
                        color1.basic.contrast = value;
                        post.profile.colorGrading.settings = color1;                      
                        break;
                    case PostType.Exposture:
                       
                            var color2 = post.profile.colorGrading.settings;
                            color2.basic.postExposure = value;
                            post.profile.colorGrading.settings = color2;                   
                        break;                  
                    case PostType.RenderCameraHalo:
                      
                            var bloom2 = renderPost.profile.bloom.settings;
                            bloom2.bloom.intensity= value;
                            renderPost.profile.bloom.settings = bloom2;                  
                        break;
                    case PostType.RenderColorGradContrast:
                        
                        var color2222 = renderPost.profile.colorGrading.settings;
                        color2222.basic.contrast = value;
                        renderPost.profile.colorGrading.settings = color2222;                  
                        break;
                    case PostType.RenderColorGradExposure:
                   
                            var color111 = renderPost.profile.colorGrading.settings;
                            color111.basic.postExposure = value;
                            renderPost.profile.colorGrading.settings = color111;                  
                        break;
                    case PostType.RenderColorGradSaturation:
                      
                            var color222 = renderPost.profile.colorGrading.settings;
                            color222.basic.saturation = value;
                            renderPost.profile.colorGrading.settings = color222;                   
                        break;
                    case PostType.RenderDepthField:
                        // Only the focus distance of the depth-of-field settings is changed here.
                        var depthFieldSettings = renderPost.profile.depthOfField.settings;
                        depthFieldSettings.focusDistance = value;
                        renderPost.profile.depthOfField.settings = depthFieldSettings;
                        break;
                }
            }
        }
    }
}
