/*
 * Shows a small pop-up of action buttons beside a clicked model object. ShowDividePlane picks
 * which of the Divide, Replace and Copy buttons to show from the object's area type and from
 * whether it carries a ModelElement. It then resizes the panel to fit those buttons and places it
 * next to the object's screen point. The button handlers act on the object stored by the last
 * accepted ShowDividePlane call and hide the panel when done; Copy hands the element's material to
 * FindUIObject.copyMaterial.SetMaterial.
 */
using FenvoVan;
using UnityEngine;
using UnityEngine.UI;
public class DivideTipShow : MonoBehaviour
{
    Button divideBut;
    Text divideText;
    RectTransform tiPanelRect;
    RectTransform divideRect;

    Transform modelTrans;
    Button replaceBut;
    RectTransform replaceRect;

    HorizontalLayoutGroup horizontalLayout;
    Button copyMatBut;
    /// <summary>
    /// Gap in screen units between the target point and the panel's nearer edge.
    /// </summary>
    private float spaceDis = 2.0f;
    public Color disableColor = new Color(118f / 255, 118f / 255, 118f / 255);
    public Color activeColor = Color.white;

    /// <summary>
    /// Label prefix; each surface type appends its own word to it.
    /// </summary>
    string showName = "自定义";
    void Awake()
    {
        tiPanelRect = transform.GetComponent<RectTransform>();
        horizontalLayout = tiPanelRect.GetComponent<HorizontalLayoutGroup>();

        // Buttons are looked up by child name and their click handlers are attached here;
        // OnDestroy detaches the same three.
        divideBut = transform.Find("DivideArea").GetComponent<Button>();
        divideText = divideBut.transform.Find("Text").GetComponent<Text>();
        divideBut.onClick.AddListener(OnDivideAreaClick);
        divideRect = divideBut.GetComponent<RectTransform>();

        replaceBut = transform.Find("Replace").GetComponent<Button>();
        replaceBut.onClick.AddListener(OnReplaceEvent);
        replaceRect = replaceBut.GetComponent<RectTransform>();

        copyMatBut = transform.Find("Copy").GetComponent<Button>();
        copyMatBut.onClick.AddListener(OnCopyEvent);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
        divideBut.onClick.RemoveListener(OnDivideAreaClick);
        replaceBut.onClick.RemoveListener(OnReplaceEvent);
        copyMatBut.onClick.RemoveListener(OnCopyEvent);
    }

    /// <summary>
    /// 显示划分区域信息面板
    /// </summary>
    /// <param name="pos">显示位置</param>
    /// <param name="trans">需划分区域对象</param>
    public void ShowDividePlane(Vector3 pos, Transform trans)
    {
        // The area type comes from the object's own ModelDataManage or, failing that, from its
        // parent's.
        ModelDataManage mMange = trans.GetComponent<ModelDataManage>();
        if (mMange == null)
        {
            mMange = trans.transform.parent.GetComponent<ModelDataManage>();
        }
        //限制选择的对象
        if (SelectModelElement.selectType == SelectType.ModeElement)
        {
            // In element-select mode, doors and pillars get no pop-up; the current panel and the
            // object its buttons act on are left unchanged.
            if (mMange.divideType == DivideAreaType.Door || mMange.divideType == DivideAreaType.Pillar)
            {
                return;
            }
        }
        modelTrans = trans;
        //初始设置信息
        HideAllChild();
        // For Wall, SkyBoard and Floor, an object with a ModelElement gets Replace and Copy, and
        // one without gets only Divide. Door gets Replace, and Pillar gets Replace and Copy; these
        // two cases are reached only outside element-select mode. Any other type hides the panel
        // and returns before it is sized or moved.
        switch (mMange.divideType)
        {
            case DivideAreaType.Wall:
                divideText.text = showName + "墙面";
                if (modelTrans.GetComponent<ModelElement>())
                {
                    divideRect.gameObject.SetActive(false);
                    replaceRect.gameObject.SetActive(true);
                    copyMatBut.gameObject.SetActive(true);
                }
                else
                {
                    divideRect.gameObject.SetActive(true);
                }
                break;
            case DivideAreaType.SkyBoard:
                divideText.text = showName + "顶面";
                if (modelTrans.GetComponent<ModelElement>())
                {
                    divideRect.gameObject.SetActive(false);
                    replaceRect.gameObject.SetActive(true);
                    copyMatBut.gameObject.SetActive(true);
                }
                else
                {
                    divideRect.gameObject.SetActive(true);
                }
                break;
            case DivideAreaType.Floor:
                divideText.text = showName + "地面";
                if (modelTrans.GetComponent<ModelElement>())
                {
                    divideRect.gameObject.SetActive(false);
                    replaceRect.gameObject.SetActive(true);
                    copyMatBut.gameObject.SetActive(true);
                }
                else
                {
                    divideRect.gameObject.SetActive(true);
                }
                break;
            case DivideAreaType.Door:
                replaceRect.gameObject.SetActive(true);
                break;
            case DivideAreaType.Pillar:
                replaceRect.gameObject.SetActive(true);
                copyMatBut.gameObject.SetActive(true);
                break;
            default:
                HidePanel();
                return;
        }
        // Sized after the buttons are chosen, since only active children count toward the width.
        UpdataFrameLength();
        this.gameObject.SetActive(true);
        Vector3 dragPos = pos;
        dragPos = Camera.main.WorldToScreenPoint(pos);
        // In preview mode the point is mapped into the preview image: its offset from screen
        // centre, as a fraction of screen size, is scaled by the image size and added to the image
        // position. Example: on a 1920-wide screen x=1440 gives 0.25; with an 800-wide image at
        // x=1000 the panel x becomes 1200.
        if (FindUIObject.previewHotelPlane.IsPreviewControll)
        {
            Vector3 normalPos = new Vector3((dragPos.x - Screen.width * 0.5f) / Screen.width, (dragPos.y - Screen.height * 0.5f) / Screen.height);
            RectTransform tempImageRect = FindUIObject.previewHotelPlane.GetImageRect();
            dragPos = new Vector3(normalPos.x * tempImageRect.rect.width + tempImageRect.position.x, normalPos.y * tempImageRect.rect.height + tempImageRect.position.y);
        }
        // The panel's centre is put half its size plus spaceDis away from the point. It goes to
        // the left if its right edge would reach the screen width, else to the right, and above if
        // it would reach the bottom, else below. Example: a 200 by 40 panel at point (1800, 20) on
        // a 1920-wide screen goes left and above, centred at (1698, 42).
        if (dragPos.x + tiPanelRect.rect.width >= Screen.width)
        {
            if (dragPos.y - tiPanelRect.rect.height <= 0)
            {
                transform.position = new Vector3(dragPos.x - (tiPanelRect.rect.width * 0.5f + spaceDis), dragPos.y + (tiPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
            else
            {
                transform.position = new Vector3(dragPos.x - (tiPanelRect.rect.width * 0.5f + spaceDis), dragPos.y - (tiPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
        }
        else
        {
            if (dragPos.y - tiPanelRect.rect.height <= 0)
            {
                transform.position = new Vector3(dragPos.x + (tiPanelRect.rect.width * 0.5f + spaceDis), dragPos.y + (tiPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
            else
            {
                transform.position = new Vector3(dragPos.x + (tiPanelRect.rect.width * 0.5f + spaceDis), dragPos.y - (tiPanelRect.rect.height * 0.5f + spaceDis), 0);
            }
        }
    }

    /// <summary>
    /// 将panel按钮全部隐藏
    /// </summary>
    void HideAllChild()
    {
        for (int i = 0; i < tiPanelRect.childCount; i++)
        {
            GameObject go = tiPanelRect.GetChild(i).gameObject;
            go.SetActive(false);
        }
    }

    /// <summary>
    /// 重置panel长度
    /// </summary>
    void UpdataFrameLength()
    {
        // The width is the layout's left and right padding plus the widths of the active children,
        // with a minimum of 50. Example: padding 5 and 5 with two 60-wide buttons gives 130.
        float totalLength = horizontalLayout.padding.left + horizontalLayout.padding.right;
        for (int i = 0; i < tiPanelRect.childCount; i++)
        {
            RectTransform rTransform = tiPanelRect.GetChild(i).GetComponent<RectTransform>();
            if (rTransform.gameObject.activeSelf)
            {
                totalLength += rTransform.rect.width;
            }
        }
        if (totalLength < 50)
        {
            totalLength = 50;
        }
        tiPanelRect.sizeDelta = new Vector2(totalLength, tiPanelRect.sizeDelta.y);
    }

    /// <summary>
    /// 点击加载划分区域
    /// </summary>
    public void OnDivideAreaClick()
    {
        // Uses only the object's own ModelDataManage, not a parent's. For a Wall the start call
        // gets cRLine, p1 and Height times 1000; for SkyBoard and Floor it gets the region, Height
        // and a flag that is true only for SkyBoard.
        ModelDataManage mDatamange = modelTrans.GetComponent<ModelDataManage>();
        if (mDatamange != null)
        {
            FindUIObject.modelDataManage = mDatamange;
            switch (mDatamange.divideType)
            {
                case DivideAreaType.Wall:
                    FindUIObject.topPanelManage.controllFuction.OnAreaDivideClick();
                    CloseRegionManager.Instance.StartDecorateLayout(mDatamange.cRLine, mDatamange.p1, mDatamange.Height * 1000);
                    break;
                case DivideAreaType.SkyBoard:
                    FindUIObject.topPanelManage.controllFuction.OnAreaDivideClick();
                    CloseRegionManager.Instance.StartDecorateLayout(mDatamange.crRegion, mDatamange.Height, true);
                    break;
                case DivideAreaType.Floor:
                    FindUIObject.topPanelManage.controllFuction.OnAreaDivideClick();
                    CloseRegionManager.Instance.StartDecorateLayout(mDatamange.crRegion, mDatamange.Height, false);
                    break;
                default:
                    break;
            }
            // Runs for any type once a ModelDataManage is found, including types that start no
            // layout.
            DivideControll.Focus2DDrawCenter();
        }
        HidePanel();
    }
    /// <summary>
    /// 点击替换按钮
    /// </summary>
    public void OnReplaceEvent()
    {
        // Same own-then-parent lookup as ShowDividePlane; the property panel is hidden before the
        // replace list for the area type is shown.
        ModelDataManage mDatamange = modelTrans.GetComponent<ModelDataManage>();
        if (mDatamange == null)
        {
            mDatamange = modelTrans.transform.parent.GetComponent<ModelDataManage>();
        }
        if (mDatamange != null)
        {
            FindUIObject.propertyManage.Hide();
            FindUIObject.recplaceThingManage.ShowReplaceData(mDatamange.divideType);
        }
        HidePanel();
    }
    /// <summary>
    /// 复制材质
    /// </summary>
    public void OnCopyEvent()
    {
        // Only an object with a ModelElement has a material to copy; the panel hides either way.
        ModelElement mElement = modelTrans.GetComponent<ModelElement>();
        if (mElement != null)
        {
            FindUIObject.copyMaterial.SetMaterial(mElement.decoMaterial);
        }
        HidePanel();
    }
    /// <summary>
    /// 隐藏弹出框
    /// </summary>
    public void HidePanel()
    {
        this.gameObject.SetActive(false);
    }
}
