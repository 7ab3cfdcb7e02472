/*
 * Shows one saved camera view as a clickable thumbnail. Awake finds the child widgets by path,
 * hides the border and delete button, and wires both buttons. SetData must run before either
 * click, because both handlers read the stored picture record. Pointer hover shows the border and
 * the delete button. Restoring copies the record's field of view, local position and local Euler
 * angles onto RenderImageManage.largeCamera. Deleting removes the database row and the cover file
 * under persistentDataPath/CameraData, asks the manager to relayout, then destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
///  相机视角位置的缩略图信息
/// </summary>
public class CameraTransItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

    private RawImage showRaw;
    private Button deleteBut;//删除按钮
    private Button restoreBut;//还原按钮
    private GameObject lineObj;//边框

    private DbModelTool.PictureModel m_pictureModel;//数据库对象信息

    // Use this for initialization
    void Awake()
    {
        showRaw = transform.Find("Mask/RawImage").GetComponent<RawImage>();
        deleteBut = transform.Find("Button").GetComponent<Button>();
        // The restore button is the Button on this object itself, so a click anywhere on the
        // thumbnail outside the delete button restores the view.
        restoreBut = this.GetComponent<Button>();
        lineObj = transform.Find("line").gameObject;
        lineObj.SetActive(false);
        deleteBut.gameObject.SetActive(false);
        deleteBut.onClick.AddListener(OnDeleteClick);
        restoreBut.onClick.AddListener(OnRestoreClick);
    }
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
        deleteBut.onClick.RemoveListener(OnDeleteClick);
        restoreBut.onClick.RemoveListener(OnRestoreClick);
    }
    public void SetData(DbModelTool.PictureModel pictureModel,Texture2D texture)//设置对象数据
    {
        m_pictureModel = pictureModel;
        showRaw.texture = texture;
    }
    public void OnDeleteClick()//删除按钮事件
    {
        DbModelTool dbModelTool = new DbModelTool();
        dbModelTool.OpenDB();
        // The database is opened and closed around this single delete. m_pictureModel must already
        // be set, because reading rowid from a null record throws here; OnRestoreClick checks for
        // null first.
        dbModelTool.DeletePicture(m_pictureModel.rowid, false);
        dbModelTool.CloseDB();
        string path = Application.persistentDataPath + "/CameraData/";
        string texturePath = path + m_pictureModel.cover;
        if (System.IO.File.Exists(texturePath))
        {
            System.IO.File.Delete(texturePath);
        }
        // Destroy takes effect at the end of the frame, so this item is still in the hierarchy
        // while the manager recalculates heights.
        FindUIObject.renderImageManage.RemoveItemChangeHeight();
        GameObject.Destroy(this.gameObject);
    }
    public void OnRestoreClick()//还原按钮事件
    {
        if (RenderImageManage.largeCamera != null && m_pictureModel!=null)
        {
            RenderImageManage.largeCamera.fieldOfView = m_pictureModel.camFov;
            RenderImageManage.largeCamera.transform.localPosition = m_pictureModel.camPos;
            RenderImageManage.largeCamera.transform.localEulerAngles = m_pictureModel.camRot;
            FindUIObject.renderImageManage.GetPositionAndAngle();
        }
    }
    #region  事件监听
    public void OnPointerEnter(PointerEventData eventData)
    {
        lineObj.SetActive(true);
        deleteBut.gameObject.SetActive(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        lineObj.SetActive(false);
        deleteBut.gameObject.SetActive(false);
    }
    #endregion
}
