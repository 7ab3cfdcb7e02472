/*
 * Drives one entry in the template-replacement list: it shows a downloadable asset, tracks its
 * download, and applies it to the scene on click. InitData caches the entry's child UI parts and
 * sets the mask for the item's current download state. Update polls ThingDownload each frame while
 * the item is Downloading to move the progress bar and switch to the completed look, and the
 * pointer enter and exit handlers show or hide the mask and the highlight. A left click calls a
 * ThingDownload method; a true result switches to the downloading look, otherwise the asset is
 * applied according to type: Door goes through ReplaceDoor, Pillar edits the panel's PreModeData,
 * and SkyBoard, Floor and Wall edit the selected elements. InitData must run after requestData is
 * assigned and before any pointer event, since every cached UI field stays null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using FenvoVan;
//用来显示素材在模板替换界面上显示条目数据
public class ShowRecplaceItem : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
    /// <summary>
    /// Must be set before InitData, which reads its downstate and name; the click handlers cast it
    /// to RDThingItem, RDMaterialItem or RDTextureItem depending on type and the panel's
    /// LoadDataType.
    /// </summary>
    public RequestDataItem requestData;     //请求下载的数据

    /// <summary>
    /// Cached by InitData and handed out through GetShowImge so callers can set the preview
    /// picture.
    /// </summary>
    private Image sourceImage;       //实际显示的图片
    /// <summary>
    /// Shown on hover and while a download is in progress; hidden on exit and at init.
    /// </summary>
    private GameObject maskObject;      //遮罩对象
    private Text maskText;             //遮罩显示的文本
    /// <summary>
    /// Shown once the asset is present, hidden again while a new download runs.
    /// </summary>
    private GameObject loadSuccessObj;  //加载成功的标记

    private Text ImageName;          //显示名称

    /// <summary>
    /// Visible only between a click that starts a download and the end of that download as seen by
    /// Update.
    /// </summary>
    private Slider progressSlider;      //进度条
    private Image showImage; //底框
    /// <summary>
    /// Colour parts are on a 0 to 1 scale, so 216/255 is about 0.847 for red, green and blue, fully
    /// opaque; set by InitData and OnPointerExit.
    /// </summary>
    public Color normalColor = new Color(216.0f / 255.0f, 216.0f / 255.0f, 216.0f / 255.0f, 255.0f / 255.0f);   //正常颜色
    /// <summary>
    /// Set while the pointer is over the entry; 129/255, 214/255 and 96/255 give about 0.506, 0.839
    /// and 0.376, fully opaque.
    /// </summary>
    public Color heightColor = new Color(129.0f / 255.0f, 214.0f / 255.0f, 96.0f / 255.0f, 255.0f / 255.0f);     //高亮颜色

    /// <summary>
    /// The handlers swap these four texts into maskText, and OnPointerEnter compares maskText with
    /// lodingComplete by value, so the four strings must stay distinct.
    /// </summary>
    private const string clickLoadText = "点击下载";        //未下载时显示文本
    private const string clickUseText = "点击应用";   //已下载时显示文本
    private const string clickLoding = "正在下载中";        //下载中显示文本
    private const string lodingComplete = "下载完成，点击应用"; //下载完成时显示文本

    /// <summary>
    /// Shown in the mask until the asset is present; replaced by clickUseSprite when InitData finds
    /// it downloaded or Update sees the download end.
    /// </summary>
    public Sprite clickLoadSprite;    //点击下载贴图
    public Sprite clickUseSprite;    //点击使用贴图

    /// <summary>
    /// Selects which branch OnPointerClick takes; hidden from the Inspector and Door unless code
    /// sets it otherwise.
    /// </summary>
    [HideInInspector]
    public DivideAreaType type = DivideAreaType.Door;

    /// <summary>
    /// Icon inside the mask, switched between clickLoadSprite and clickUseSprite.
    /// </summary>
    private Image maskShowImage;

    //初始化状态
    public void InitData()
    {
        // Paths are relative to this entry; Transform.Find returns null for a missing child and
        // GetComponent on it would then throw, so the prefab must keep this hierarchy.
        showImage = transform.Find("ShowImage").GetComponent<Image>();
        showImage.color = normalColor;
        sourceImage = transform.Find("ShowImage/SourceItem").GetComponent<Image>();
        maskObject = transform.Find("ShowImage/MaskImage").gameObject;
        maskText = maskObject.transform.Find("text").GetComponent<Text>();
        maskShowImage = maskObject.transform.Find("Image").GetComponent<Image>();
        loadSuccessObj = transform.Find("LoadingBack/LoadSuccess").gameObject;

        ImageName = transform.Find("TextShow/Name").GetComponent<Text>();

        progressSlider = transform.Find("LoadingBack/Slider").GetComponent<Slider>();
        // Everything starts hidden: the progress bar appears only after a click starts a download,
        // and the mask only on hover or while downloading.
        progressSlider.gameObject.SetActive(false);
        loadSuccessObj.SetActive(false);
        maskObject.SetActive(false);
        // Only HasDown gets the apply text, apply sprite, success mark and name; any other state,
        // Downloading included, starts with the download prompt and leaves the name label as the
        // prefab has it.
        if(requestData.downstate == RDThingState.HasDown)
        {
            maskText.text = clickUseText;
            maskShowImage.sprite = clickUseSprite;
            loadSuccessObj.SetActive(true);
            ImageName.text = requestData.name;
        }
        else
        {
            maskText.text = clickLoadText;
            maskShowImage.sprite = clickLoadSprite;
        }
    }

    void Start()
    {

    }

    /// <summary>
    /// Polls only while downstate is Downloading, so idle and finished entries do nothing per
    /// frame.
    /// </summary>
    void Update()
    {
        if (requestData != null && requestData.downstate == RDThingState.Downloading)
        {
            // A true result from UpdateThing is treated as still in progress and its downprogress
            // is fed to the slider; a false result switches to the completed look, which is set
            // again every frame for as long as downstate stays Downloading.
            if (ThingDownload.UpdateThing(requestData))
            {
                progressSlider.value = (requestData.downprogress);
                // The mask is forced on each frame of progress, so it reappears right after
                // OnPointerExit hides it.
                maskObject.SetActive(true);
                maskText.text = clickLoding;
            }
            else
            {
                progressSlider.gameObject.SetActive(false);
                loadSuccessObj.SetActive(true);
                // This completed text is replaced by clickUseText on the next pointer enter.
                maskText.text = lodingComplete;
                maskShowImage.sprite = clickUseSprite;
                ImageName.text = requestData.name;
            }
        }
    }

    /// <summary>
    /// Overwrites the name label; ImageName is cached in InitData, so this must come after it.
    /// </summary>
    public void SetShowInfo(string value)
    {
        ImageName.text = value;
    }

    /// <summary>
    /// Returns null before InitData has run.
    /// </summary>
    public Image GetShowImge()
    {
        return sourceImage;
    }

    //响应右侧图片点击
    public void OnPointerClick(PointerEventData eventData)
    {
        // Only left clicks act; right and middle clicks are ignored.
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // Door entries go through DownloadThing with an RDThingItem; a true result shows the
            // downloading look, which Update then drives, and any other result replaces the
            // selected door.
            if (type == DivideAreaType.Door)
            {
                if (ThingDownload.DownloadThing(requestData as RDThingItem))
                {
                    loadSuccessObj.SetActive(false);
                    maskText.text = clickLoding;
                    progressSlider.gameObject.SetActive(true);
                }
                else
                {
                    ReplaceDoor();
                }
            }
            else if (type == DivideAreaType.Pillar)
            {
                // Pillar entries edit the whole model held as PreModeData by the replace panel,
                // and only in ModeData selection mode; the panel's LoadDataType decides whether
                // requestData is read as a material or a texture item, and the cast type picks the
                // DownloadTexture overload.
                if (FindUIObject.recplaceThingManage.type == RecplaceThingManage.LoadDataType.Material)
                {
                    if (ThingDownload.DownloadTexture(requestData as RDMaterialItem))
                    {
                        loadSuccessObj.SetActive(false);
                        maskText.text = clickLoding;
                        progressSlider.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (SelectModelElement.selectType == SelectType.ModeData)
                        {
                            ModelDataManage md = FindUIObject.recplaceThingManage.PreModeData;
                            if (md)
                            {
                                RDMaterialItem item = requestData as RDMaterialItem;
                                // The material goes on the thing's base decoration material, then
                                // UpdataChildMaterial passes it on to the model's children.
                                md.cRThing.GetDecorate().baseMaterial.SetMaterial(item.id, item.asset_file);
                                md.UpdataChildMaterial();
                            }
                        }
                    }
                }
                else if (FindUIObject.recplaceThingManage.type == RecplaceThingManage.LoadDataType.Texture)
                {
                    if (ThingDownload.DownloadTexture(requestData as RDTextureItem))
                    {
                        loadSuccessObj.SetActive(false);
                        maskText.text = clickLoding;
                        progressSlider.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (SelectModelElement.selectType == SelectType.ModeData)
                        {
                            ModelDataManage md = FindUIObject.recplaceThingManage.PreModeData;
                            if (md)
                            {
                                RDTextureItem item = requestData as RDTextureItem;
                                // Texture items also pass their tiling flag, width and height; the
                                // last argument is null here and in every other SetTexture call in
                                // this class.
                                md.cRThing.GetDecorate().baseMaterial.SetTexture(item.id, item.asset_file, item.is_tiling, item.width, item.height,null);
                                md.UpdataChildMaterial();
                            }
                        }
                    }
                }
            }
            else if (type == DivideAreaType.SkyBoard || type == DivideAreaType.Floor || type == DivideAreaType.Wall)
            {
                // SkyBoard, Floor and Wall entries act on the selected elements rather than a
                // whole model, and only in ModeElement selection mode; a type outside the handled
                // ones does nothing on click.
                if (FindUIObject.recplaceThingManage.type == RecplaceThingManage.LoadDataType.Material)
                {
                    if (ThingDownload.DownloadTexture(requestData as RDMaterialItem))
                    {
                        loadSuccessObj.SetActive(false);
                        maskText.text = clickLoding;
                        progressSlider.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (SelectModelElement.selectType == SelectType.ModeElement)
                        {
                            List<Transform> showElementList = SelectModelElement.GetCurrSelectList();

                            // With several elements selected, each one carrying a ModelElement
                            // gets the asset directly and its parent model refreshes; with exactly
                            // one, SetMaterialTextureOfArea also spreads it to matching elements
                            // in the same region; an empty selection changes nothing.
                            if (showElementList.Count > 1)
                            {
                                for (int i = 0; i < showElementList.Count; i++)
                                {
                                    ModelElement md = showElementList[i].GetComponent<ModelElement>();
                                    if (md)
                                    {
                                        RDMaterialItem item = requestData as RDMaterialItem;
                                        md.decoMaterial.SetMaterial(item.id, item.asset_file);
                                        md.UpdataMaterial();
                                        // The parent refresh runs per element, so a model with
                                        // several selected children is refreshed once for each of
                                        // them.
                                        ModelDataManage ModelData = md.transform.parent.GetComponent<ModelDataManage>();
                                        if (ModelData)
                                        {
                                            ModelData.UpdataChildMaterial();
                                        }
                                    }
                                }
                            }
                            else if (showElementList.Count == 1)
                            {
                                ModelElement md = showElementList[0].GetComponent<ModelElement>();
                                // The single element's parent must carry a ModelDataManage,
                                // because its crRegion is read right away.
                                ModelDataManage ModelData = md.transform.parent.GetComponent<ModelDataManage>();
                                // The final 0 makes SetMaterialTextureOfArea read the item as a
                                // material; the Texture branch below passes 1.
                                SetMaterialTextureOfArea(ModelData.crRegion, md, type, requestData, 0);
                            }
                        }
                    }
                }
                else if (FindUIObject.recplaceThingManage.type == RecplaceThingManage.LoadDataType.Texture)
                {
                    if (ThingDownload.DownloadTexture(requestData as RDTextureItem))
                    {
                        loadSuccessObj.SetActive(false);
                        maskText.text = clickLoding;
                        progressSlider.gameObject.SetActive(true);
                    }
                    else
                    {
                        if (SelectModelElement.selectType == SelectType.ModeElement)
                        {
                            List<Transform> showElementList = SelectModelElement.GetCurrSelectList();

                            if (showElementList.Count > 1)
                            {
                                for (int i = 0; i < showElementList.Count; i++)
                                {
                                    ModelElement md = showElementList[i].GetComponent<ModelElement>();
                                    if (md)
                                    {
                                        RDTextureItem item = requestData as RDTextureItem;
                                        md.decoMaterial.SetTexture(item.id, item.asset_file, item.is_tiling, item.width, item.height,null);
                                        md.UpdataMaterial();
                                        ModelDataManage ModelData = md.transform.parent.GetComponent<ModelDataManage>();
                                        if (ModelData)
                                        {
                                            ModelData.UpdataChildMaterial();
                                        }
                                    }
                                }
                            }
                            else if (showElementList.Count == 1)
                            {
                                ModelElement md = showElementList[0].GetComponent<ModelElement>();
                                ModelDataManage ModelData = md.transform.parent.GetComponent<ModelDataManage>();
                                SetMaterialTextureOfArea(ModelData.crRegion, md, type, requestData, 1);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the item to every element under the root for this area type that belongs to
    /// the given region and whose material IsSame as the clicked element's, then to the clicked element itself.
    /// The clicked element is skipped in the loop and done last, since changing it first would make
    /// it stop matching the others.
    /// </summary>
    private void SetMaterialTextureOfArea(CRRegion region, ModelElement element, DivideAreaType type, RequestDataItem itemData,int mtype)
    {
        // Each of the three area types has its own scene root under Hall3D; for any other type
        // root stays null, the region scan is skipped and only the clicked element changes.
        Transform root = null;
        if (type == DivideAreaType.Wall)
            root = Hall3D.attritueRoot;
        else if (type == DivideAreaType.SkyBoard)
            root = Hall3D.skyFloor3DRoot;
        else if (type == DivideAreaType.Floor)
            root = Hall3D.floor3DRoot;
        if (root != null)
        {
            for (int i = 0; i < root.childCount; i++)
            {
                ModelDataManage modelData = root.GetChild(i).GetComponent<ModelDataManage>();
                // Only models whose crRegion equals the clicked element's region are scanned;
                // children without ModelDataManage are passed over.
                if (modelData && modelData.crRegion == region)
                {
                    for (int k = 0; k < modelData.modelList.Count; k++)
                    {
                        ModelElement md = modelData.modelList[k];
                        CRMaterial mater = md.decoMaterial;
                        // This reference test catches the clicked element's own material object,
                        // and any element sharing that object, and leaves it for the final step.
                        if (mater == element.decoMaterial)
                        {
                            continue;
                        }
                        // Matching is done against the clicked element's still unchanged material:
                        // for example, if three floor pieces in the region match it under IsSame
                        // and a fourth does not, the three take the new item and the fourth keeps
                        // its own.
                        if (mater.IsSame(element.decoMaterial))
                        {
                            // mtype 0 reads the item as a material and 1 as a texture; any other
                            // value changes no element.
                            if (mtype == 0)
                            {
                                RDMaterialItem item = requestData as RDMaterialItem;
                                md.decoMaterial.SetMaterial(item.id, item.asset_file);
                                md.UpdataMaterial();
                                ModelDataManage parentModel = md.transform.parent.GetComponent<ModelDataManage>();
                                if (parentModel)
                                {
                                    parentModel.UpdataChildMaterial();
                                }
                            }
                            else if (mtype == 1)
                            {
                                RDTextureItem item = requestData as RDTextureItem;
                                md.decoMaterial.SetTexture(item.id, item.asset_file, item.is_tiling, item.width, item.height,null);
                                md.UpdataMaterial();
                                ModelDataManage parentModel = md.transform.parent.GetComponent<ModelDataManage>();
                                if (parentModel)
                                {
                                    parentModel.UpdataChildMaterial();
                                }
                            }
                        }
                    }
                }
            }
        }

        // The clicked element is changed only now, after the scan, using the same mtype rule.
        if (mtype == 0)
        {
            RDMaterialItem item = requestData as RDMaterialItem;
            element.decoMaterial.SetMaterial(item.id, item.asset_file);
            element.UpdataMaterial();
            ModelDataManage ModelData = element.transform.parent.GetComponent<ModelDataManage>();
            if (ModelData)
            {
                ModelData.UpdataChildMaterial();
            }
        }
        else if (mtype == 1)
        {
            RDTextureItem item = requestData as RDTextureItem;
            element.decoMaterial.SetTexture(item.id, item.asset_file, item.is_tiling, item.width, item.height,null);
            element.UpdataMaterial();
            ModelDataManage ModelData = element.transform.parent.GetComponent<ModelDataManage>();
            if (ModelData)
            {
                ModelData.UpdataChildMaterial();
            }
        }
    }

    //替换门
    void ReplaceDoor()
    {
        // Runs only with at least one selected object, and the first entry is taken as the door
        // being replaced.
        if (SelectModelElement.GetCurrSelectList().Count > 0)
        {
            Transform doorTs = SelectModelElement.GetCurrSelectList()[0];
            // PreModeData supplies the size, orientation, cRThing, parent, transform and layer for
            // the new door; when it is null the method returns with nothing changed.
            ModelDataManage md = FindUIObject.recplaceThingManage.PreModeData;
            if (md)   //作用是删掉替换门数据和模型
            {
                // When the edited door is also the selected one it is only hidden and
                // unregistered; otherwise the selected object is unregistered and destroyed.
                // The selection is emptied first in both cases; the panel stays open and keeps the
                // edited door for a restore.
                if (md.gameObject == doorTs.gameObject)
                {
                    SelectModelElement.GetCurrSelectList().Clear();
                    md.gameObject.SetActive(false);
                    HotelGeneraterManage.instance.hallModelManage.RemoveItem(md);
                }
                else
                {
                    ModelDataManage oldMdoeData = doorTs.GetComponent<ModelDataManage>();
                    SelectModelElement.GetCurrSelectList().Clear();
                    HotelGeneraterManage.instance.hallModelManage.RemoveItem(oldMdoeData);
                    Object.Destroy(doorTs.gameObject);
                }
            }
            
            if (md == null)
            {
                return;
            }
            // LoadDoor3DThing builds the new door model under the door root from requestData read
            // as an RDThingItem.
            ThingObject doorRoot = Hall3D.door3DRoot.GetComponent<ThingObject>();
            ThingObject thing = FenvoVan.CloseRegionManager.Instance.hallLayout.LoadDoor3DThing(requestData as RDThingItem, doorRoot);
            
            // GetDoorMeshSize measures the new model at identity transform, so ss is the mesh's
            // own extent before any scaling.
            Vector3 ss = GetDoorMeshSize(thing.gameObject);
            float width = md.Length;      //模型宽度
            float height = md.Height;     //模型高度
            Vector3 coTag = new Vector3(Mathf.Sign(md.transform.localScale.x), Mathf.Sign(md.transform.localScale.y), Mathf.Sign(md.transform.localScale.z));
            // The factors fit the new mesh to the old door's Length and Height: a mesh 1.0 wide
            // and 2.0 tall placed where Length is 0.9 and Height is 2.1 gets 0.9 and 1.05; a zero
            // extent keeps factor 1 instead of dividing by zero.
            Vector2 scalV = new Vector2(ss.x > 0 ? width / ss.x : 1, ss.y > 0 ? height / ss.y : 1);                //目标的缩放比例
            ModelDataManage tmd = thing.gameObject.AddComponent<ModelDataManage>();
            tmd.divideType = DivideAreaType.Door;
            // The new door takes the old door's cRThing and points its thing3d at the new model,
            // so the door's data carries over while the 3D model changes.
            tmd.cRThing = md.cRThing;
            tmd.cRThing.thing3d = thing;
            tmd.cRThing.type = md.cRThing.type;
            tmd.orientation = md.orientation;
            // Parent, local rotation and local position are copied so the new door sits where the
            // old one was.
            tmd.transform.SetParent(md.transform.parent);
            tmd.transform.localRotation = md.transform.localRotation;
            tmd.transform.localPosition = md.transform.localPosition;
            // Each axis keeps the sign of the old scale (coTag), so a mirrored door stays
            // mirrored; depth gets only that sign and no fitting.
            tmd.transform.localScale = new Vector3(scalV.x * coTag.x, scalV.y * coTag.y, 1.0f * coTag.z);
            Vector2 leftRotat = Vector2.zero;
            Vector2 rightRotat = Vector2.zero;
            // For a single door, the leaf rotation is read from the old model's children that
            // IsDoorFrame rejects, the last such child winning, and only its y and w quaternion
            // parts are kept.
            if (md.cRThing.type == CRThingType.SingleDoor) //单开门
            {
                for (int i = 0; i < md.transform.childCount; i++)
                {
                    Transform thingItem = md.transform.GetChild(i);
                    if (!HotelGeneraterManage.instance.IsDoorFrame(thingItem.name))
                    {
                        leftRotat.x = thingItem.localRotation.y;
                        leftRotat.y = thingItem.localRotation.w;
                    }
                }
                for (int i = 0; i < tmd.transform.childCount; i++)
                {
                    Transform thingItem = tmd.transform.GetChild(i);
                    if (!HotelGeneraterManage.instance.IsDoorFrame(thingItem.name))
                    {
                        Quaternion rotat = thingItem.localRotation;
                        // Leaves with positive local x get that y and w, the others the mirror
                        // with y negated, so a single-door source copied onto a two-leaf model
                        // turns its two leaves in mirrored directions; x and z stay those of the
                        // new leaf.
                        if (thingItem.localPosition.x > 0)
                        {
                            thingItem.localRotation = new Quaternion(rotat.x, leftRotat.x, rotat.z, leftRotat.y);
                        }
                        else
                        {
                            thingItem.localRotation = new Quaternion(rotat.x, -leftRotat.x, rotat.z, leftRotat.y);
                        }
                        
                    }
                }
                // The new model's child count sets the resulting kind: three children give
                // DoubleDoor, two give SingleDoor, and any other count keeps the copied type; the
                // linked UI element's icon is changed to match.
                if (tmd.transform.childCount == 3)
                {
                    tmd.cRThing.type = CRThingType.DoubleDoor;
                    UIThingElement uithing = tmd.GetUIObj().GetComponent<UIThingElement>();
                    if (uithing)
                    {
                        uithing.elementType = UIThingElement.ElementType.DoubleDoor;
                        uithing.ChangeDoorIcon(uithing.elementType);
                    }
                    
                }
                else if (tmd.transform.childCount == 2)
                {
                    tmd.cRThing.type = CRThingType.SingleDoor;
                    UIThingElement uithing = tmd.GetUIObj().GetComponent<UIThingElement>();
                    if (uithing)
                    {
                        uithing.elementType = UIThingElement.ElementType.SingDoor;
                        uithing.ChangeDoorIcon(uithing.elementType);
                    }
                }
            }
            else if (md.cRThing.type == CRThingType.DoubleDoor) //双开门原来的
            {
                // For a double door each side keeps its own rotation, chosen by the sign of local
                // x, so every new leaf copies the old leaf on the same side.
                for (int i = 0; i < md.transform.childCount; i++)
                {
                    Transform thingItem = md.transform.GetChild(i);
                    if (!HotelGeneraterManage.instance.IsDoorFrame(thingItem.name))
                    {
                        if(thingItem.localPosition.x > 0)
                        {
                            leftRotat.x = thingItem.localRotation.y;
                            leftRotat.y = thingItem.localRotation.w;
                        }
                        else
                        {
                            rightRotat.x = thingItem.localRotation.y;
                            rightRotat.y = thingItem.localRotation.w;
                        }
                    }
                }
                for (int i = 0; i < tmd.transform.childCount; i++)
                {
                    Transform thingItem = tmd.transform.GetChild(i);
                    if (!HotelGeneraterManage.instance.IsDoorFrame(thingItem.name))
                    {
                        Quaternion rotat = thingItem.localRotation;
                        if (thingItem.localPosition.x > 0)
                        {
                            thingItem.localRotation = new Quaternion(rotat.x, leftRotat.x, rotat.z, leftRotat.y);
                        }
                        else
                        {
                            thingItem.localRotation = new Quaternion(rotat.x, rightRotat.x, rotat.z, rightRotat.y);
                        }
                    }
                }
                if (tmd.transform.childCount == 3)
                {
                    tmd.cRThing.type = CRThingType.DoubleDoor;
                    UIThingElement uithing = tmd.GetUIObj().GetComponent<UIThingElement>();
                    if (uithing)
                    {
                        uithing.elementType = UIThingElement.ElementType.DoubleDoor;
                        uithing.ChangeDoorIcon(uithing.elementType);
                    }
                }
                else if (tmd.transform.childCount == 2)
                {
                    tmd.cRThing.type = CRThingType.SingleDoor;
                    UIThingElement uithing = tmd.GetUIObj().GetComponent<UIThingElement>();
                    if (uithing)
                    {
                        uithing.elementType = UIThingElement.ElementType.SingDoor;
                        uithing.ChangeDoorIcon(uithing.elementType);
                    }
                }
            }

            // Last, all children take the old door's layer, the new door becomes the active
            // selection, and it is registered with hallModelManage after the RemoveItem above.
            HotelGeneraterManage.instance.SetAllChildrenLayout(tmd.gameObject.transform, md.gameObject.layer, false);
            SelectModelElement.ActiveSelectObjectState(tmd.transform);
            HotelGeneraterManage.instance.hallModelManage.AddModelItem(tmd);
        }
    }

    /// <summary>
    /// Returns the size of the combined bounds of child renderers whose names contain m_lod and
    /// neither _shadow nor _view; a null object gives zero.
    /// </summary>
    public Vector3 GetDoorMeshSize(GameObject go)
    {
        if (go == null)
        {
            return Vector3.zero;
        }
        Vector3 pos = go.transform.position;
        Quaternion rotation = go.transform.rotation;
        Vector3 scale = go.transform.localScale;

        // The object is moved to the origin with no rotation and unit scale so the world-space
        // renderer bounds show the model's own size.
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        Bounds bottomBoundlBox = new Bounds();
        Renderer[] renderers = go.transform.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            foreach (Renderer render in renderers)
            {
                // Only renderers passing this name filter count, so shadow and view meshes do not
                // widen the measured size.
                if (!render.name.Contains("_shadow") && !render.name.Contains("_view") && render.name.Contains("m_lod"))
                {
                    bottomBoundlBox.Encapsulate(render.bounds);
                }
            }
        }
        // The saved position, rotation and scale are put back before returning, so the caller sees
        // the object unmoved.
        go.transform.position = pos;
        go.transform.rotation = rotation;
        go.transform.localScale = scale;
        return bottomBoundlBox.size;
    }


    //鼠标进入和离开响应
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover always shows the mask and the highlight; a completed note is swapped once for
        // clickUseText, so it is seen only until the first hover.
        maskObject.SetActive(true);
        if(maskText.text == lodingComplete)        //装载完成
        {
            maskText.text = clickUseText;
        }
        showImage.color = heightColor;
    }

    /// <summary>
    /// Leaving hides the mask even during a download; Update shows it again on the next frame while
    /// progress continues.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        maskObject.SetActive(false);
        showImage.color = normalColor;
    }
}
