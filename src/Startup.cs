/*
 * Runs the launch sequence before the main scene. Start quits at once when MySettings.token is
 * empty; otherwise it clears stored user prefs, unpacks any pending launcher zip, rewrites
 * version.ini and starts CheckUpdate. That coroutine runs the category check, the common data
 * download and the house material download in order, and the isFailed flag shared by all three
 * stops the later steps once one fails. Success loads mainSceneName; failure leaves the error text
 * up for two seconds and quits. The slider is either set at once or animated toward a target by
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using LitJson;

public class Startup : MonoBehaviour {

    public Text updateText;
    public Slider updateProgress;
    public string mainSceneName = "Management";

    bool isFailed = false;
    /// <summary>
    /// When set, Update moves the slider toward progressTargetValue at progressStepSpeed units per
    /// second.
    /// </summary>
    bool isProgressStep = false;
    float progressStepSpeed = 1.0f;
    float progressTargetValue = 0;
    private string appRoot = string.Empty;
    public string AppRoot
    {
        get { return appRoot; }
    }
    
    void Start()
    {
        if (string.IsNullOrEmpty(MySettings.token))
        {
            Application.Quit();
            return;
        }
        else
        {
            PlayerPrefs.SetString("usernick", string.Empty);
            PlayerPrefs.SetInt("userpublic", 0);
            PlayerPrefs.SetString("token", string.Empty);
            PlayerPrefs.SetString("uptoken", string.Empty);
        }

        // appRoot has to be set before UpdateLauncherApp, which builds every path from it.
        appRoot = Utility.GetAppRoot() + "/";

        UpdateLauncherApp();
        StartCoroutine(CheckUpdate());
    }

    void Update()
    {
        if (isProgressStep)
        {
            updateProgress.value += Time.deltaTime * progressStepSpeed;
            // The slider only moves upward, so a target below the current value is reached on the
            // first frame by this snap.
            if (updateProgress.value >= progressTargetValue)
            {
                updateProgress.value = progressTargetValue;
                isProgressStep = false;
            }            
        }
    }

    private void SetUpdateProgress(float value, float stepSpeed = 0)
    {
        // Speeds of 0.1 or less, including the default 0, set the value at once.
        if (stepSpeed > 0.1f)
        {
            isProgressStep = true;
            progressStepSpeed = stepSpeed;
        }
        else
        {
            isProgressStep = false;
        }

        progressTargetValue = value;
        if (!isProgressStep)
        {
            updateProgress.value = progressTargetValue;   
        }
    }

 

    IEnumerator CheckUpdate()
    {
        isFailed = false;
        updateText.text = "正在检测更新...";
        yield return new WaitForSeconds(0.2f);

        if (!isFailed)
        {
            yield return UpdateCategory();
        }
        
        if (!isFailed)
        {
            yield return UpdateCommon();
        }

        if (!isFailed)
        {
            updateText.text = "正在启动...";
            SetUpdateProgress(0.0f);

            yield return null;
            // From 0 at speed 2 the bar fills in about 0.5 s, so the 0.6 s wait lets it reach 1
            // before the scene loads.
            SetUpdateProgress(1.0f, 2.0f);
            yield return new WaitForSeconds(0.6f);
            SceneManager.LoadScene(mainSceneName);
        }
        else
        {
            yield return new WaitForSeconds(2.0f);
            Application.Quit();
        }
    }

    IEnumerator UpdateCategory()
    {
        updateText.text = "正在更新素材分类表...";
        yield return new WaitForSeconds(0.2f);

        yield return ThingCategoryManager.RequestAllCategory(false);
        // All three category lists must be non-empty; the first empty one sets the error text and
        // the rest are not checked.
        if (ThingCategoryManager.GetCategoryList(ThingCategoryType.Thing).Count < 1)
        {
            isFailed = true;
            updateText.text = "错误：更新素材分类表失败";
        }
        else if (ThingCategoryManager.GetCategoryList(ThingCategoryType.ThingRaw).Count < 1)
        {
            isFailed = true;
            updateText.text = "错误：更新原始素材分类表失败";
        }
        else if (ThingCategoryManager.GetCategoryList(ThingCategoryType.Case).Count < 1)
        {
            isFailed = true;
            updateText.text = "错误：更新方案分类表失败";
        }
    }

    IEnumerator UpdateCommon()
    {
        updateText.text = "正在更新公共数据...";
        yield return new WaitForSeconds(0.2f);
        yield return RequestData.RequestCommon(false);

        // No common data counts as failure and ends the coroutine before house materials are
        // requested.
        if (RequestData.GetCommonList().Count < 1)
        {
            isFailed = true;
            updateText.text = "错误：更新公共数据失败";
            yield break;
        }
        else
        {
            DownloadFileQueue queue = ThingDownload.DownloadCommon(RequestData.GetCommonList(), null, true);
            // The queue is driven by hand: Update is called once per frame and its progress copied
            // into the slider until IsDone.
            while (!queue.IsDone)
            {
                queue.Update();
                SetUpdateProgress(queue.downloadProgresss);
                yield return null;
            }
        }

        updateText.text = "正在更新户型素材...";
        yield return new WaitForSeconds(0.2f);
        yield return RequestData.RequestHouseThing(false);
        // An empty house material list is not a failure; the download is just skipped.
        if (RequestData.GetHouseThingList().Count > 0)
        {
            DownloadFileQueue houseThingQueue = ThingDownload.DownloadHouseThing(RequestData.GetHouseThingList(), true, null, true);
            while (!houseThingQueue.IsDone)
            {
                houseThingQueue.Update();
                SetUpdateProgress(houseThingQueue.downloadProgresss);
                yield return null;
            }
        }
    }

    private void UpdateLauncherApp()
    {
        string tempDir = appRoot + "tmp/update/";
        VersionWriteToJson(MyGlobal.APP_Version);
        string appPath = PlayerPrefs.GetString("launcherfile");
        if (appPath.Length > 0)
        {
            string sourcePath = tempDir + appPath;
            // Only a stored name containing ".zip" after its first character, whose file exists in
            // tmp/update, is unpacked over appRoot.
            if (sourcePath.IndexOf(".zip") > 0 && File.Exists(sourcePath))
            {
                HBLog.Info("update launcher: " + appPath);
                ZipUtil.Unzip(sourcePath, appRoot);
            }            
        }

        // The whole update folder is removed on each start, whether or not anything was unpacked.
        if (Directory.Exists(tempDir))
        {
            Directory.Delete(tempDir, true);
        }
    }
    
    /// <summary>
    /// 根据Json文件获取程序当前版本号
    /// </summary>
    private string VersionReadFromJson()
    {
        string SoftVersion = string.Empty;
        string jsonPath = appRoot + "version.ini";

        // Returns an empty string when version.ini is missing or lacks soft.mainversion; parse
        // errors are only logged.
        if (File.Exists(jsonPath) == true)
        {
            StreamReader sr = File.OpenText(jsonPath);
            string json = sr.ReadToEnd();
            sr.Close();
            sr.Dispose();
            try
            {
                JsonData jsondata = JsonMapper.ToObject(json);
                JsonData tempData = jsondata["soft"];
                SoftVersion = (string)tempData["mainversion"];
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
        return SoftVersion;
    }
    /// <summary>
    /// 将程序当前版本号写入Json文件
    /// </summary>
    private void VersionWriteToJson(string main_version)
    {
        // Builds {"soft":{"mainversion":...}}, the shape VersionReadFromJson reads back.
        StringBuilder json = new StringBuilder();
        JsonWriter writer = new JsonWriter(json);
 
        writer.WriteObjectStart();

		writer.WritePropertyName("soft");
		writer.WriteObjectStart();
		writer.WritePropertyName("mainversion");
		writer.Write(main_version);
		writer.WriteObjectEnd();

        writer.WriteObjectEnd();

        //写入更新文件  
		string jsonPath = appRoot + "version.ini";
		// StreamWriter replaces any existing version.ini.
		StreamWriter sw = new StreamWriter(jsonPath);
		sw.WriteLine(json.ToString());
		sw.Close();
		sw.Dispose();
    }

}
