/*
 * Shows the image linked to the panel's hotel data, with a button that opens the hall panel and a
 * close button that clears the link. Init must run first: it finds the buttons and image,
 * subscribes to them and to the panel's change event, and starts the image in its faded empty
 * state. When the panel reports a change and type is Path, the image is loaded from the stored
 * path and made fully opaque only if that file exists on disk. Clearing sends an empty path to the
 * panel and fades the image.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 酒店信息
/// </summary>
public class UIHotelConnect : MonoBehaviour
{
    public ConnectHotlePanle connectHotle;
    private Button hotelBut;    //链接按钮
    private Image showImage;    //显示图片
    private Button closeBut;   //删除方法
    private ConnectHotlePanle.Type type;
    private bool isListen = true;  //设置是否监听
    #region 初始化
    public void Init()
    {
        isListen = false;
        Transform tran = transform.Find("Button");
        hotelBut = tran.GetComponent<Button>();

        tran = transform.Find("Button/Image");
        showImage = tran.GetComponent<Image>();
        hotelBut.onClick.RemoveListener(OnHotelClick);
        hotelBut.onClick.AddListener(OnHotelClick);
        connectHotle.onChangeTranform.AddListener(OnHotelChangeEvent);

        tran = transform.Find("CloseBut");
        closeBut = tran.GetComponent<Button>();
        closeBut.onClick.RemoveListener(OnClearImage);
        closeBut.onClick.AddListener(OnClearImage);

        SetShowImageColorState(true);
        isListen = true;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 设置颜色状态
    /// </summary>
    /// <param name="isNullImage"></param>
    public void SetShowImageColorState(bool isNullImage = true)
    {
        if (isNullImage)
        {
            // Only alpha changes: 200/255, about 0.78, marks an empty image while the RGB stays as
            // it was.
            showImage.color = new Color(showImage.color.r, showImage.color.g, showImage.color.b, 200f/255);
        }
        else
        {
            showImage.color = new Color(showImage.color.r, showImage.color.g, showImage.color.b, 1f);
        }
    }

    private void OnDestroy()
    {
        if (hotelBut)
        {
            hotelBut.onClick.RemoveListener(OnHotelClick);
        }
        if (connectHotle)
        {
            connectHotle.onChangeTranform.RemoveListener(OnHotelChangeEvent);
        }
        if(closeBut)
        {
            closeBut.onClick.RemoveListener(OnClearImage);
        }
    }
    #endregion

    /// <summary>
    /// 酒店位置变化事件
    /// </summary>
    private void OnHotelChangeEvent(ConnectHoteData hoteData)
    {
        isListen = false;
        // Null data or any type other than Path leaves the image as it is.
        if (null != hoteData && type == ConnectHotlePanle.Type.Path)
        {
            LoadImage(hoteData.imgePath, showImage);

            //如果文件不存在，显示为透明
            if (!File.Exists(hoteData.imgePath))
            {
                SetShowImageColorState(true);
            }
            else
            {
                SetShowImageColorState(false);
            }
        }
        isListen = true;
    }

    #region 相关函数
    //关联
    public void OnHotelClick()
    {
        if (isListen)
        {
            // isListen blocks this only while Init or a change event is running.
            FindUIObject.showHallManage.ShowHallPanel(true);
        }
    }

    /// <summary>
    /// 加载图片
    /// </summary>
    /// <param name="path"></param>
    /// <param name="image"></param>
    private void LoadImage(string path, Image image)
    {
        // The image request is made even for a missing file; the alpha set below then shows it as
        // empty.
        AsyncImageDownload.Instance.SetAsyncImage(path, image);
        //如果文件不存在，显示为透明
        if (!File.Exists(path))
        {
            SetShowImageColorState(true);
        }
        else
        {
            SetShowImageColorState(false);
        }
    }

    /// <summary>
    /// 清理图片恢复默认
    /// </summary>
    public void OnClearImage()
    {
        // The panel's stored path becomes empty, and the fade is applied here as well.
        connectHotle.AssignTranformValue(ConnectHotlePanle.Type.Path, string.Empty);
        SetShowImageColorState(true);
    }
    #endregion
}
