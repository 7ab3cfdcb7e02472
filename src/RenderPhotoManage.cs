/*
 * Runs a photo panel that lists the rendered pictures stored for the current case, in a thumbnail
 * grid or a large-image view with a scrolling side strip. LoadTexure reads the picture rows from
 * the database, loads each image file and adds two matching PhotoItem objects, one to the
 * thumbnail content and one to the large-view content. Methods match the two strips by sibling
 * index, so a thumbnail and its large copy sit at the same position. renderModel (0 thumbnails, 1
 * large), the selection list removPhotoItems and the static currLargeRawSelect choose what
 * download and delete act on. Downloads copy files to a folder picked through FileControll.
 * Deletes remove database rows, UI items and image files.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// 资源管理
/// </summary>
public class RenderPhotoManage : MonoBehaviour {
    /// <summary>
    /// Static, so it outlives the panel; the download methods set it and OnOpenDownLoadDirectory
    /// opens the folder it names.
    /// </summary>
    private static string savePath = string.Empty;
    /// <summary>
    /// Set in Awake; the picture's cover file name from the database is appended to it to get the
    /// image file path.
    /// </summary>
    private string defaultPath = string.Empty;
    private RectTransform backRect;
    private GameObject titleLable;
    private Button backButton;

    private RectTransform smallViewRect;
    private RectTransform smallContent;

    private RectTransform largeViewRect;
    private RectTransform largeContent;

    /// <summary>
    /// Hidden at Awake, then shown in large mode by ChangeImagePanle or in thumbnail mode through
    /// ShowSmallPhotoBottomBut(true).
    /// </summary>
    private GameObject bottomButObj;
    [HideInInspector]
    public RawImage showPreviewImage = null;
    //渲染图片界面显示模式0：表示缩略图模式！1：表示大图
    private int renderModel = 0;
    /// <summary>
    /// Minimum gap in seconds between accepted ShowPhotoPanle calls, compared against
    /// Time.realtimeSinceStartup; lastClickTime starts at 0, so a call in the first 2 seconds after
    /// startup is also ignored.
    /// </summary>
    private int MIN_CLICK_DELAY_TIME = 2;
    private float lastClickTime;
    // 当前正在操作的对象
    public static PhotoItem currLargeRawSelect;
    /// <summary>
    /// Download and delete in thumbnail mode act on the items in this list; deletions remove their
    /// entries, and Hide clears it.
    /// </summary>
    public List<PhotoItem> removPhotoItems = new List<PhotoItem>();
    private Toggle selectToggle;

    public Text bottomShowLabel;
    //大图模式下移动按钮
    private Button leftBut, rightBut;
    //大图模式下滑动
    private RectTransform ViewRect;
    private Scrollbar largeImageSlider;

    /// <summary>
    /// Every lookup follows a fixed hierarchy path under this object; a missing child makes Find
    /// return null and the following GetComponent throws.
    /// </summary>
    void Awake() {
        backRect = transform.Find("Back").GetComponent<RectTransform>();
        titleLable = backRect.Find("TopNode/Text").gameObject;
        backButton = backRect.Find("TopNode/BackText").GetComponent<Button>();

        smallViewRect = backRect.Find("BottomNode/SmallPreview").GetComponent<RectTransform>();
        smallContent = smallViewRect.transform.Find("Viewport/Content").GetComponent<RectTransform>();

        largeViewRect = backRect.Find("BottomNode/LargePreview").GetComponent<RectTransform>();
        largeContent = largeViewRect.Find("Scroll View/Viewport/Content").GetComponent<RectTransform>();
        bottomButObj = backRect.Find("BottomNode/ButtonNode").gameObject;
        bottomButObj.gameObject.SetActive(false);
        showPreviewImage = largeViewRect.Find("PreviewBack/RawImage").GetComponent<RawImage>();

        selectToggle = transform.Find("Back/TopMenu/AllSelect").GetComponent<Toggle>();
        selectToggle.isOn = false;

        ViewRect = largeViewRect.transform.Find("Scroll View/Viewport").GetComponent<RectTransform>();
        largeImageSlider = largeViewRect.transform.Find("Scroll View/Scrollbar Vertical").GetComponent<Scrollbar>();
        leftBut = largeViewRect.transform.Find("PreviewBack/Left").GetComponent<Button>();
        rightBut = largeViewRect.transform.Find("PreviewBack/Right").GetComponent<Button>();
        bottomShowLabel = bottomButObj.transform.Find("Text").GetComponent<Text>();
        bottomShowLabel.text = string.Empty;

        renderModel = 0;
        defaultPath = Application.persistentDataPath + "/RenderImage/";
        removPhotoItems.Clear();
        currLargeRawSelect = null;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// 删除所有item
    /// </summary>
    /// <param name="gridTrans"></param>
    public void DestroyItem(Transform gridTrans) {
        // The children are copied to a separate list first so the Transform is not enumerated
        // while objects are being destroyed.
        ArrayList tempList = new ArrayList();
        foreach (Transform t in gridTrans) {
            tempList.Add(t.gameObject);
        }
        foreach (GameObject go in tempList) {
            Destroy(go);
        }
    }

    /// <summary>
    /// 显示图片界面
    /// </summary>
    public void ShowPhotoPanle() {
        // Throttles opening: a second call within MIN_CLICK_DELAY_TIME seconds of the last
        // accepted one returns without doing anything.
        float thisClickTime = Time.realtimeSinceStartup;
        if (thisClickTime - lastClickTime < MIN_CLICK_DELAY_TIME) {
            return;
        } else {
            lastClickTime = thisClickTime;
            this.gameObject.SetActive(true);
            DestroyItem(smallContent);
            DestroyItem(largeContent);
            // Applies the current renderModel; after Hide it is 0, so the panel opens in thumbnail
            // mode.
            ChangeImagePanle();
            StartCoroutine(LoadTexure());
        }
    }
    /// <summary>
    /// 载入图片并生成 pagingitem
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadTexure() {
        // Picture rows are read for WeddingManager.Instance.EditCaseId; the database stays open
        // until the loop ends and CloseDB runs.
        DbModelTool dbModel = new DbModelTool();
        dbModel.OpenDB();
        selectToggle.isOn = false;
        List<DbModelTool.PictureModel> itemList = dbModel.GetPictureList(WeddingManager.Instance.EditCaseId, true);
        foreach (DbModelTool.PictureModel picItem in itemList) {
            string filepath = defaultPath + picItem.cover;
            // A row whose image file no longer exists on disk is deleted from the database and
            // skipped, so stale entries clear themselves on the next load.
            if (!System.IO.File.Exists(filepath)) {
                dbModel.DeletePicture(picItem.rowid, true);
                continue;
            }
            // The database width and height only size the texture initially; LoadImage replaces
            // its size and contents with the decoded file.
            Texture2D tex = new Texture2D(picItem.picWidth, picItem.picHeight);
            tex.LoadImage(GetTextureByte(filepath));
            tex.name = picItem.title;
            // small Image
            GameObject rawItemPrefab = Resources.Load<GameObject>("UIPrefabs/PhotoItem");
            GameObject imageGo = Instantiate(rawItemPrefab, smallContent) as GameObject;
            PhotoItem pagingItem = imageGo.GetComponent<PhotoItem>();
            // Both items get the same texture, path, row id and size and are appended in the same
            // order. The same sibling index therefore names the same picture in both strips, which
            // the delete code relies on.
            if (pagingItem) {
                pagingItem.Init();
                pagingItem.SetProperty(tex, filepath, picItem.rowid, picItem.picWidth, picItem.picHeight);
                ChangeContentHeight(smallContent);
            }
            // large image
            GameObject rawItemPrefabOne = Resources.Load<GameObject>("UIPrefabs/PhotoItem");
            GameObject imageGoOne = Instantiate(rawItemPrefabOne, largeContent) as GameObject;
            PhotoItem pagingItemOne = imageGoOne.GetComponent<PhotoItem>();
            if (pagingItemOne) {
                pagingItemOne.Init();
                pagingItemOne.SetProperty(tex, filepath, picItem.rowid, picItem.picWidth, picItem.picHeight);
                ChangeContentHeight(largeContent);
            }
            // Yields one frame per picture so a long list is built over several frames instead of
            // blocking one.
            yield return null;
        }
        dbModel.CloseDB();
        yield return null;
    }

    /// <summary>
    /// Reads the whole file into one array; the length is cast to int, so the file must fit in an
    /// int-sized buffer.
    /// </summary>
    byte[] GetTextureByte(string filepath) {
        System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.Open);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        return bytes;
    }

    /// <summary>
    /// 显示下载或者删除按钮
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowSmallPhotoBottomBut(bool isShow = false) {
        // Raising offsetMin.y to 80 lifts the thumbnail view's bottom edge to leave room for the
        // button bar; false restores it to 0.
        if (isShow) {
            smallViewRect.offsetMin = new Vector2(0, 80);
            bottomButObj.gameObject.SetActive(true);
        } else {
            smallViewRect.offsetMin = new Vector2(0, 0);
            bottomButObj.gameObject.SetActive(false);
        }
    }

    public int GetMode() {
        return renderModel;
    }
    /// <summary>
    /// 下载图片
    /// </summary>
    void OnDownLoadImage() {
        // Nothing selected means no dialog, no progress panel and no folder prompt.
        if (removPhotoItems.Count <= 0) {
            return;
        }
        FindUIObject.LoadingRenderImage.ShowLoadingProgressPanel("下载图片....");
        string path = string.Empty;
        // GetFileDirectory returns true with a folder path when one is chosen; otherwise nothing
        // is copied, but the progress panel is still hidden at the end.
        if (FileControll.GetFileDirectory(out path)) {
            savePath = path.Replace("\\", "/");
            if (!System.IO.Directory.Exists(savePath)) {
                System.IO.Directory.CreateDirectory(savePath);
            }
            for (int i = 0; i < removPhotoItems.Count; i++) {
                string itemPath = removPhotoItems[i].GetTexturePath();
                string itemName = System.IO.Path.GetFileName(itemPath);
                // A file with the same name already in the target folder is left in place, not
                // overwritten.
                string thisSavePath = savePath + "/" + itemName;
                if (!System.IO.File.Exists(thisSavePath)) {
                    System.IO.File.Copy(itemPath, thisSavePath);
                }
                // Progress is i / count before completion, so with 4 items it shows 0, 0.25, 0.5
                // and 0.75; the panel is hidden right after the loop.
                FindUIObject.LoadingRenderImage.SetProgressValue((float)i / (removPhotoItems.Count));
            }
            FindUIObject.messageTipShow.ShowButnAndAddEvent(OnOpenDownLoadDirectory,false, null,460,200);
            FindUIObject.messageTipShow.SetShowLable("下载图片完成", "确定", "取消", "提示");
        }
        FindUIObject.LoadingRenderImage.HideLoadingProgressPanel();
    }

    /// <summary>
    /// Sets every thumbnail's select toggle to the same value; children without a PhotoItem are
    /// skipped.
    /// </summary>
    public void OnAllSmallImage(bool value) {
        foreach (Transform t in smallContent) {
            PhotoItem item = t.GetComponent<PhotoItem>();
            if (item) {
                item.GetSelectToggle().isOn = value;
            }
        }
    }

    void CancleClick() {
        FindUIObject.messageTipShow.HidePanel();
    }
    //删除小图模式下图片
    void deletSmallImage() {
        if (removPhotoItems.Count <= 0) {
            return;
        }
        // The three lists are built from removPhotoItems before anything is destroyed, so paths
        // and sibling indices are read while the items are still intact.
        FindUIObject.LoadingRenderImage.ShowLoadingProgressPanel("删除图片....");
        List<int> siblingIndexList = new List<int>();
        List<GameObject> itemList = new List<GameObject>();
        List<string> pathList = new List<string>();

        for (int i = 0; i < removPhotoItems.Count; i++) {
            int siblingIndex = removPhotoItems[i].transform.GetSiblingIndex();
            siblingIndexList.Add(siblingIndex);
            itemList.Add(removPhotoItems[i].gameObject);
            pathList.Add(removPhotoItems[i].GetTexturePath());
        }
        FindUIObject.LoadingRenderImage.SetProgressValue(0.3f);
        // Adds the large-view objects at the recorded thumbnail indices. For example, thumbnails
        // selected at 1 and 3 also remove large items 1 and 3.
        for (int k = 0; k < largeContent.childCount; k++) {
            if (siblingIndexList.Contains(k)) {
                itemList.Add(largeContent.GetChild(k).gameObject);
            }
        }
        siblingIndexList.Clear();
        DbModelTool dbModel = new DbModelTool();
        dbModel.OpenDB();
        // Every gathered object is destroyed, but a database row is deleted only for an object
        // whose PhotoItem is in removPhotoItems; the large copies share the thumbnails' row ids.
        foreach (GameObject go in itemList) {
            PhotoItem otherItem = go.GetComponent<PhotoItem>();
            if (removPhotoItems.Contains(otherItem)) {
                dbModel.DeletePicture(otherItem.GetRawId(), true);
                removPhotoItems.Remove(otherItem);
            }
            Destroy(go);
        }

        dbModel.CloseDB();
        FindUIObject.LoadingRenderImage.SetProgressValue(0.6f);
        // Image files are deleted only after the database is closed, using the paths recorded
        // before any object was destroyed.
        foreach (string path in pathList) {
            if (System.IO.File.Exists(path)) {
                System.IO.File.Delete(path);
            }
        }
        FindUIObject.LoadingRenderImage.SetProgressValue(1);
        FindUIObject.LoadingRenderImage.HideLoadingProgressPanel();
        ChangeContentHeight(smallContent);
        ChangeContentHeight(largeContent);
        FindUIObject.messageTipShow.HidePanel();
    }

    /// <summary>
    /// In thumbnail mode the whole selection is copied; in large mode only currLargeRawSelect is
    /// copied, and nothing happens if it is null.
    /// </summary>
    public void OnLargeImageDownLoad() {
        if (renderModel == 0) {
            // 缩略图  
            OnDownLoadImage();
        } else {
            // 大图模式
            string path = string.Empty;
            if (currLargeRawSelect != null) {
                string directory = string.Empty;
                if (FileControll.GetFileDirectory(out directory)) {
                    savePath = directory.Replace("\\", "/");
                    path = currLargeRawSelect.GetTexturePath();
                    string itemName = System.IO.Path.GetFileName(path);
                    string thisSavePath = savePath + "/" + itemName;
                    // The target folder is created before the copy so File.Copy has an existing
                    // directory to write into.
                    if (!System.IO.Directory.Exists(savePath)) {
                        System.IO.Directory.CreateDirectory(savePath);
                    }
                    if (!System.IO.File.Exists(thisSavePath)) {
                        System.IO.File.Copy(path, thisSavePath);
                    }
                    FindUIObject.messageTipShow.ShowButnAndAddEvent(OnOpenDownLoadDirectory, false, null,460,200);
                    FindUIObject.messageTipShow.SetShowLable("下载图片完成", "确定", "取消", "提示");
                }
            }
        }
    }

    /// <summary>
    /// Starts a process on the folder path from the last download, then closes the message panel.
    /// </summary>
    void OnOpenDownLoadDirectory() {
        System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(savePath);
        System.Diagnostics.Process.Start(psi);
        FindUIObject.messageTipShow.HidePanel();
    }

    /// <summary>
    /// Only shows a confirmation; deleteLargeImage runs on confirm and CancleClick on cancel.
    /// </summary>
    public void OnLargeImgeDelete() {
        FindUIObject.messageTipShow.ShowButnAndAddEvent(deleteLargeImage,true, CancleClick,460,200);
        FindUIObject.messageTipShow.SetShowLable("删除图片？", "确定", "取消", "提示");
    }

    /// <summary>
    /// Thumbnail mode deletes the whole selection and hides the bottom buttons. Large mode deletes
    /// the current picture, the thumbnail at the same index, its database row and its file.
    /// </summary>
    void deleteLargeImage() {
        if (renderModel == 0) {
            // 缩略图
            deletSmallImage();
            ShowSmallPhotoBottomBut(false);
        } else {
            // 大图模式
            int siblingIndex = -1;
            string path = string.Empty;
            if (currLargeRawSelect != null) {
                // The index is read before Destroy, which takes effect only at the end of the
                // frame. The item is detached first so it no longer counts in childCount or
                // holds its sibling slot.
                siblingIndex = currLargeRawSelect.transform.GetSiblingIndex();
                path = currLargeRawSelect.GetTexturePath();
                currLargeRawSelect.transform.SetParent(null, false);
                Destroy(currLargeRawSelect.gameObject);
                // Moves to the previous picture, clamped to 0. The destroyed object is no longer
                // a child, so the index points at a remaining item.
                int indexTemp = siblingIndex - 1 <= 0 ? 0 : siblingIndex - 1;
                if (largeContent.childCount > 0) {
                    OnToLargeImagePlane(indexTemp);
                } else {
                    OnToSmallImagePlane();
                }
            }
            GameObject obj = null;
            // The matching thumbnail is the one at the same sibling index in the small strip. If
            // nothing was selected, the index stays -1 and no thumbnail is used.
            for (int i = 0; i < smallContent.childCount; i++) {
                if (i == siblingIndex) {
                    obj = smallContent.GetChild(i).gameObject;
                    break;
                }
            }
            // The database row is deleted through the thumbnail's row id, which equals the large
            // item's because both were set from the same picture row.
            if (obj != null) {
                PhotoItem item = obj.GetComponent<PhotoItem>();
                if (removPhotoItems.Contains(item)) {
                    removPhotoItems.Remove(item);
                }
                DbModelTool dbModel = new DbModelTool();
                dbModel.OpenDB();
                dbModel.DeletePicture(item.GetRawId(), true);
                dbModel.CloseDB();

                Destroy(item.gameObject);
            }
            if (System.IO.File.Exists(path)) {
                System.IO.File.Delete(path);
            }
            ChangeContentHeight(largeContent);
            ChangeContentHeight(smallContent);
        }
        FindUIObject.messageTipShow.HidePanel();
    }

    //隐藏
    public void Hide() {
        // Resets to thumbnail mode and clears both selections so the next ShowPhotoPanle starts
        // clean.
        renderModel = 0;
        removPhotoItems.Clear();
        currLargeRawSelect = null;
        this.gameObject.SetActive(false);
    }

    public void OnToSmallImagePlane() {
        renderModel = 0;
        ChangeImagePanle();
    }

    /// <summary>
    /// Switches to large mode and selects the child at index. If no child has that index,
    /// currLargeRawSelect keeps its previous value, because large mode does not clear it.
    /// </summary>
    public void OnToLargeImagePlane(int index) {
        renderModel = 1;
        ChangeImagePanle();
        selectToggle.isOn = false;
        for (int i = 0; i < largeContent.childCount; i++) {
            if (i == index) {
                currLargeRawSelect = largeContent.GetChild(i).GetComponent<PhotoItem>();
                if (currLargeRawSelect) {
                    currLargeRawSelect.UpdateSelectImage();
                }
                break;
            }
        }
    }

    //左右按钮操作
    public void OnLeftMoveClick()
    {
        if (renderModel == 1) {
            if (currLargeRawSelect != null) {
                int currentIndex = currLargeRawSelect.transform.GetSiblingIndex();
                // Clamped at the first item: index 3 goes to 2, and both 1 and 0 go to 0.
                int indexTemp = currentIndex - 1 <= 0 ? 0 : currentIndex - 1;
                currLargeRawSelect.ShowSelectLine(false);
                currLargeRawSelect = largeContent.transform.GetChild(indexTemp).GetComponent<PhotoItem>();
                currLargeRawSelect.UpdateSelectImage();
            } else {
                Debug.Log("OnLeftMoveClick >> currLargeRawSelect = NULL");
            }
        }
    }

    public void OnRightMoveClick()
    {
        if (renderModel == 1) {
            if (currLargeRawSelect != null) {
                int currentIndex = currLargeRawSelect.transform.GetSiblingIndex();
                // Clamped at the last item: with 5 children, index 2 goes to 3, and both 3 and 4
                // go to 4.
                int indexTemp = currentIndex + 1 >= largeContent.transform.childCount - 1 ? largeContent.transform.childCount - 1 : currentIndex + 1;
                currLargeRawSelect.ShowSelectLine(false);
                currLargeRawSelect = largeContent.transform.GetChild(indexTemp).GetComponent<PhotoItem>();
                currLargeRawSelect.UpdateSelectImage();
            } else {
                Debug.Log("OnRightMoveClick >> currLargeRawSelect = NULL");
            }
        }
    }

    public void RefreshItemShowHeight() {
        RectTransform rectTransform = currLargeRawSelect.GetComponent<RectTransform>();
        // Gives the item's centre as a distance from the content's top. For example,
        // anchoredPosition.y -300 and height 200 give 400; in a 1600-high content that is 0.25, so
        // the scrollbar value becomes 0.75.
        float posY = Mathf.Abs(rectTransform.anchoredPosition.y) + rectTransform.rect.height * 0.5f;
        float itemPerY = (posY / largeContent.rect.height);
        float value = Mathf.Clamp01(1.0f - itemPerY);
        int currentSelectIndex = currLargeRawSelect.transform.GetSiblingIndex();
        // The first three items (indices 0 to 2) force the value to 1.0 instead of the computed
        // one.
        if (currentSelectIndex <= 2) {
            value = 1.0f;
        }
        largeImageSlider.value = value;
    }

    IEnumerator DelayWait() {
        // Yielding a non-null value waits one frame, so layout positions are up to date before
        // they are read.
        yield return 1;
        // 判断是否超出上下界线
        RectTransform rect = currLargeRawSelect.GetComponent<RectTransform>();
        // Only a content taller than the viewport is moved; otherwise everything is already
        // visible.
        if (largeContent.rect.height > ViewRect.rect.height) {
            float itemDisTanceY = Mathf.Abs(largeContent.transform.position.y - rect.transform.position.y);
            float maxY = ViewRect.transform.position.y;
            float minY = ViewRect.transform.position.y - ViewRect.rect.height;
            // An item above the viewport's top scrolls the content to its distance minus the item
            // height, floored at 0.
            if (rect.transform.position.y > maxY) {
                float tempValue = itemDisTanceY - rect.rect.height;
                if (tempValue <= 0) {
                    tempValue = 0;
                }
                largeContent.anchoredPosition = new Vector2(0, tempValue);
            } else if (rect.transform.position.y < minY) {
                // An item below the viewport is brought up from the bottom edge. The offset is
                // capped at content height minus viewport height, for example 1600 − 600 = 1000.
                float tempValue = itemDisTanceY - ViewRect.rect.height + rect.rect.height;
                if (tempValue >= largeContent.rect.height - ViewRect.rect.height) {
                    tempValue = largeContent.rect.height - ViewRect.rect.height;
                }
                largeContent.anchoredPosition = new Vector2(0, tempValue);
            }
        }
    }

    /// <summary>
    /// Disables and greys the left button on the first item and the right button on the last; with
    /// a single item both are disabled.
    /// </summary>
    public void SetLeftRightButState() {
        int currentSelectIndex = currLargeRawSelect.transform.GetSiblingIndex();
        if (currentSelectIndex <= 0) {
            leftBut.interactable = false;
            Image leftImg = leftBut.transform.Find("Image").GetComponent<Image>();
            leftImg.color = new Color(80 / 255f, 80 / 255f, 80 / 255f, 1);
        } else {
            leftBut.interactable = true;
            Image leftImg = leftBut.transform.Find("Image").GetComponent<Image>();
            leftImg.color = Color.white;
        }
        if (currentSelectIndex >= largeContent.transform.childCount - 1) {
            rightBut.interactable = false;
            Image rightImg = rightBut.transform.Find("Image").GetComponent<Image>();
            rightImg.color = new Color(80 / 255f, 80 / 255f, 80 / 255f, 1);
        } else {
            rightBut.interactable = true;
            Image rightImg = rightBut.transform.Find("Image").GetComponent<Image>();
            rightImg.color = Color.white;
        }
    }
    // 小图预览跟大图预览的转换
    void ChangeImagePanle() {
        // Thumbnail mode also drops the large-view selection line and clears currLargeRawSelect.
        // Large mode keeps the current selection.
        if (renderModel == 0) {
            smallViewRect.gameObject.SetActive(true);
            largeViewRect.gameObject.SetActive(false);
            titleLable.gameObject.SetActive(true);
            backButton.gameObject.SetActive(false);
            bottomButObj.SetActive(false);
            if (currLargeRawSelect != null) {
                currLargeRawSelect.ShowSelectLine(false);
            }
            currLargeRawSelect = null;
        } else {
            smallViewRect.gameObject.SetActive(false);
            largeViewRect.gameObject.SetActive(true);
            titleLable.gameObject.SetActive(false);
            backButton.gameObject.SetActive(true);
            bottomButObj.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the content height to fit a GridLayoutGroup; the width is kept as it is, and an empty
    /// or null content is left unchanged.
    /// </summary>
    private static void ChangeContentHeight(RectTransform content) {
        if (content != null && content.childCount > 0) {
            GridLayoutGroup grid = content.GetComponent<GridLayoutGroup>();
            float width = grid.cellSize.x;
            float height = grid.cellSize.y;
            float spaceX = grid.spacing.x;
            float spaceY = grid.spacing.y;
            float left = grid.padding.left;
            float right = grid.padding.right;
            float top = grid.padding.top;
            float bottom = grid.padding.bottom;
            // Guards the column division. For example, width 1000, padding 10+10, cell 300 and
            // spacing 20 give (1000 − 20 + 20) / 320 = 3.125, so 3 columns.
            if (width + spaceX > 0) {
                int colCount = (int)((content.rect.width - left - right + spaceX) / (width + spaceX));
                if (colCount <= 0) {
                    colCount = 1;
                }
                // Rounds up the row count: 7 children over 3 columns give 6 / 3 + 1 = 3 rows. With
                // cell height 200, spacing 20 and padding 10+10, the height is 220 × 3 + 20 = 680.
                int rowCount = (content.childCount - 1) / colCount + 1;
                float sizeY = (height + spaceY) * rowCount + (top) + (bottom);
                content.sizeDelta = new Vector2(content.sizeDelta.x, sizeY);
            }
        }
    }
}
