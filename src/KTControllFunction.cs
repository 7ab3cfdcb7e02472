/*
 * Runs the editor's top-level actions. It finds the 2D editing node and the model node once,
 * switches which of them is visible, and passes save, undo, redo, delete and clear requests to the
 * FindUIObject panels and to the static KTOperationManage and KLinePlaneManage helpers. An image
 * import starts in OnImportTextureClick, which asks for confirmation when a plane already exists.
 * OnImportClick then picks the file, and the LoadImage coroutine rebuilds the canvas from the
 * image and starts model creation. The static textruePath keeps the last imported image so that
 * ExportMode can pair it with the exported OBJ.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorbeLix;
using System.IO;
using UnityEngine.UI;
using System;
using LitJson;

public class KTControllFunction : MonoBehaviour
{
    /// <summary>
    /// 二维编辑器
    /// </summary>
    GameObject kt2DNode;
    /// <summary>
    /// 模型编辑器
    /// </summary>
    GameObject modelNode;
   
    /// <summary>
    /// Guards InitData so that the child lookups run only once. Show calls InitData, but
    /// SetShowModel does not, and kt2DNode and modelNode stay null until InitData has run.
    /// </summary>
    bool isInit = false;
    public enum ShowState
    {
        Editor2D,
        GenerateModel,
    }
    ShowState showState;
    //最终模型的存储路径
    private string savePath { get { return Application.persistentDataPath + "/KTTextureSave/tempKT.png"; } }
    /// <summary>
    /// Static, so it is shared across instances. OnImportClick empties it before each pick and sets
    /// it only after a non-model file is chosen, and ExportMode falls back to the export path when
    /// it is empty.
    /// </summary>
    public static string textruePath = string.Empty;

    /// <summary>
    /// 初始化数据
    /// </summary>
    void InitData()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        // Transform.Find with a plain name searches only direct children, so KTNode and ModelNode
        // must be named children of this object, or the gameObject access throws.
        kt2DNode = transform.Find("KTNode").gameObject;
        modelNode = transform.Find("ModelNode").gameObject;
        showState = ShowState.Editor2D;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Show()
    {
        InitData();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows exactly one of the two nodes. Editor2D also hides the attribute panel, and
    /// GenerateModel shows it.
    /// </summary>
    public void SetShowModel(ShowState state)
    {
        showState = state;
        if (showState == ShowState.Editor2D)
        {
            kt2DNode.gameObject.SetActive(true);
            modelNode.gameObject.SetActive(false);
            FindUIObject.kTAttributeManage.Hide();
        }
        else if (showState == ShowState.GenerateModel)
        {
            modelNode.gameObject.SetActive(true);
            kt2DNode.gameObject.SetActive(false);
            FindUIObject.kTAttributeManage.ShowPlane();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Both save buttons open the same panel and differ only in the KTSaveType they pass.
    /// </summary>
    public void OnSaveClick()
    {
        FindUIObject.kTSavePlane.ShowSaveCombinePanel(KTSaveType.Save);
    }
    
    public void OnSaveAsClick()
    {
        FindUIObject.kTSavePlane.ShowSaveCombinePanel(KTSaveType.SaveAs);
    }

    //撤销
    public void OnRevokeClick()
    {
        KTOperationManage.Undo();
    }

    //恢复
    public void OnRecoveryClick()
    {
        KTOperationManage.Redo();
    }

    public void OnClearClick()
    {
        // Opens a confirmation box in which ClearCanvas runs on confirm and ClearCancleClick runs
        // on cancel.
        FindUIObject.messageTipShow.ShowButnAndAddEvent(ClearCanvas, true, ClearCancleClick , 460, 200);
        FindUIObject.messageTipShow.SetShowLable("是否要清理画布", "是", "否", "提示");
    }

    public void OnDeleteClick()
    {
        KLinePlaneManage.DeletePLP();
    }

    /// <summary>
    /// Confirm handler: empties every region, resets the line canvas, then closes the box.
    /// </summary>
    void ClearCanvas()
    {
        RegionManage.Instance.ClearAll();
        KLinePlaneManage.InitCanvas();
        FindUIObject.messageTipShow.HidePanel();
    }

    /// <summary>
    /// Confirm handler on the import path: it clears the regions and closes the box before opening
    /// the picker, and the canvas itself is reset later in LoadImage.
    /// </summary>
    void ClearCanvasImport()
    {
        RegionManage.Instance.ClearAll();
        FindUIObject.messageTipShow.HidePanel();
        OnImportClick();
    }

    void ClearCancleClick()
    {
        FindUIObject.messageTipShow.HidePanel();
    }

    //从本地读取图片
    public void OnImportTextureClick()
    {

        // Asks only when a plane exists, so an empty canvas goes straight to the file picker.
        if (KTOperationManage.IsExistPlane())
        {
            FindUIObject.messageTipShow.ShowButnAndAddEvent(ClearCanvasImport, true, ClearCancleClick, 460, 200);
            FindUIObject.messageTipShow.SetShowLable("是否要清理画布", "是", "否", "提示");
        }
        else
        {
            OnImportClick();
        }
    }

    /// <summary>
    /// 打开png的图片
    /// </summary>
    public void OnImportClick()
    {
        string path = string.Empty;
        // Cleared up front so that a cancelled or failed pick leaves no stale image path for
        // ExportMode.
        textruePath = string.Empty;
        if (FileControll.OpenFile(out path))
        {
            // OBJ and FBX picks are ignored without a message, and textruePath stays empty.
            if (Path.GetExtension(path).ToLower() == ".obj" || Path.GetExtension(path).ToLower() == ".fbx")
            {
                return;
            }
            // When KUIType.CheckStringChineseReg accepts the path, the file is copied, overwriting
            // any earlier copy, into TempTexture as tempFile plus the source extension. For
            // example, a .png source becomes .../TempTexture/tempFile.png, so every such import
            // reuses that one name.
            if (KUIType.CheckStringChineseReg(path))
            {
                string savePath = Application.persistentDataPath + "/TempTexture/";
                if (!Directory.Exists(savePath))
                {
                    Directory.CreateDirectory(savePath);
                }
                string newPath = string.Empty;
                string fileName = Path.GetFileName(path);
                string extensionName = Path.GetExtension(path);
                if (KUIType.CheckStringChineseReg(path))
                {
                    //文件名中带中文的文件
                    newPath = savePath + "tempFile" + extensionName;
                }
                else
                {
                    newPath = savePath + fileName;
                }
                File.Copy(path, newPath, true);
                path = newPath;
            }
            // The image loads later in the coroutine, but textruePath is set right away to the
            // path that is actually loaded, which is the copy when one was made.
            StartCoroutine(LoadImage(path, savePath));
            textruePath = path;
        }
        else
        {
            // A false return can be a plain cancel, so the bubble shows FileControll.errorTip only
            // when isFileError is set.
            if (FileControll.isFileError)
            {
                FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(FileControll.errorTip);
            }
        }


    }

    /// <summary>
    /// On success this shows the loading panel, clears loaded objects, resets the canvas, waits for
    /// CreatePNGPLR to build the plane from the image, centres the 2D view, hides the panel and
    /// starts model creation. On failure it only logs a warning, and textruePath keeps the failed
    /// path.
    /// </summary>
    IEnumerator LoadImage(string path ,string savePath)
    {
        WWW www = new WWW(path);

        yield return www;
       

        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            FindUIObject.loadingWait.ShowLoadingPanel(true);
            FindUIObject.ClearLoadObj();
            KLinePlaneManage.InitCanvas();
            
            // Yielding the call makes this coroutine wait for the plane to finish building before
            // it focuses the view.
            yield return KTOperationManage.CreatePNGPLR(path);
          
            KTOperationManage.Focus2DDrawCenter();
            FindUIObject.loadingWait.HideLoadingPanel();
            OnCreateModelClick();
        }
        else
        {
            HBLog.Warning("load image failed: " + www.error, null);
        }
    }

    public void OnCreateModelClick()
    {
        // ClearCase(false) is a coroutine owned by the top panel, so it is started here and runs
        // on this component.
        StartCoroutine( FindUIObject.topPanelManage.ClearCase(false));
    }

    public void OnBack2DEditor()
    {
        // Clears the loaded objects before the 2D editor is reopened.
        FindUIObject.ClearLoadObj();
        FindUIObject.KTEditorOpenClose(true);
    }

    /// <summary>
    /// Exports only when a model exists. The texture path is the last imported image, or the chosen
    /// OBJ path itself when no image was imported, and after saving a process is started on the
    /// output folder.
    /// </summary>
    public void ExportMode()
    {
        if(FindUIObject.kTModelManage.GetModel() == null)
        {
            return;
        }
        else       
        {
            string savePath = string.Empty;
            if (FileControll.SaveFile(out savePath))
            {
                string texturePath = string.Empty;
                if (!string.IsNullOrEmpty(textruePath))
                {
                    texturePath = textruePath;
                }
                else
                {
                    texturePath = savePath;
                }

                ModeExportOBJ.SaveModeToOBJ(FindUIObject.kTModelManage.GetModel(), texturePath,savePath);
                System.Diagnostics.Process.Start(Path.GetDirectoryName(savePath));
            }
            else
            {
                if (FileControll.isFileError)
                {
                    FindUIObject.topPanelManage.bubbleTipShow.SetLableAndState(FileControll.errorTip);
                }
            }

        }
    }

}
