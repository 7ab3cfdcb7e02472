/*
 * Downloads scenes from asset bundles and loads them additively into the running scene, while a
 * loader screen shows weighted progress. Start reads the scene name, download root and optional
 * hotel name from PlayerPrefs. It then runs a fixed chain of steps (manifest, settings text asset,
 * level) through the AssetBundleManager, calling SetLoadingState before each step. Update turns
 * the current step's download fraction into an overall percentage. A download error moves the
 * state to Error, which skips every later step, shows the alert, and after two seconds sends
 * "back" to the SDK.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.VR;
using DG.Tweening;
using UnityStandardAssets.Characters.FirstPerson;
using AssetBundles;

public class LoadScenes : MonoBehaviour
{ 
    /// <summary>
    /// Once curLoadingState becomes Error, SetLoadingState never changes it again, so Error is
    /// final for the lifetime of this component.
    /// </summary>
    public enum LoadingState
    {
		Init = 0,
		Loading,
		Done,
		Error
    }

    public static int SelectVR = 0;

	public string sceneName;
    public string hotelName;
    public GameObject loader;
    public GameObject gameplay;

    public Transform playerController;

    public Text loadingText;
    public Text errorText;
    public Slider loadingProgress;

    public GameObject alertDialog;

    /// <summary>
    /// Replaced in Start by the "docpath" preference when one is stored; Initialize builds every
    /// bundle download URL from it.
    /// </summary>
    private string downloadingRoot = "http://cdn.example/test10";
    /// <summary>
    /// Holds the scene being loaded at the moment, so that delayToBack clears the bundles of that
    /// scene.
    /// </summary>
    private string curSceneName = string.Empty;

    private LoadingState curLoadingState = LoadingState.Init;
    /// <summary>
    /// Progress weights on a 0–100 scale. totalLoadingValue is the sum of all step weights up to
    /// and including the current step, and curLoadingValue is the weight of the current step.
    /// </summary>
    private float totalLoadingValue = 0, curLoadingValue = 0, curLoadingPercent = 0;
    private System.DateTime lastSendLoadingTime;

    bool isHotelMode = false;

    void Awake()
    {
        SetLoadingState (LoadingState.Init, 0);

        loader.SetActive(true);
    }

	/// <summary>
	/// PlayerPrefs values shorter than two characters are ignored, which keeps the inspector
	/// values. Either branch of the loading chain adds step weights to exactly 100 (5+5+90, or
	/// 5+45+5+5+40).
	/// </summary>
	IEnumerator Start () {

        string sname = PlayerPrefs.GetString("scenename", string.Empty);
        if (sname.Length > 1)
        {
            sceneName = sname;
            autoscene.SceneName = sceneName;
        }

        string docPath = PlayerPrefs.GetString("docpath", string.Empty);
        if (docPath.Length > 1)
        {
            downloadingRoot = docPath;
            autoscene.DocumentDir = docPath;
        }

        string hname = PlayerPrefs.GetString("hotelname", string.Empty);
        if(hname.Length>1)
        {
            hotelName = hname;
            isHotelMode = true;
        }

        // Bundles are fetched from the server each time rather than from the local cache.
        AssetBundleManager.LoadFromCache = false;

        if (!isHotelMode)
        {
            curSceneName = sceneName;

            SetLoadingState(LoadingState.Loading, 5);
            if (curLoadingState == LoadingState.Loading)
            {
                yield return StartCoroutine(Initialize(curSceneName));
            }

            SetLoadingState(LoadingState.Loading, 5);
            if (curLoadingState == LoadingState.Loading)
            {
                // The settings bundle uses the lowercased name but the level bundle keeps the
                // case, e.g. "Lobby" gives "resources/variants/lobby" and "scenes/Lobby.bytes".
                string settingsAssetBundle = "resources/variants/" + curSceneName.ToLower();
                yield return StartCoroutine(InstantiateSettingsAsync(settingsAssetBundle, "settings"));
                AssetBundleManager.UnloadAssetBundle(settingsAssetBundle);
            }

            SetLoadingState(LoadingState.Loading, 90);
            if (curLoadingState == LoadingState.Loading)
            {
                string levelAssetBundle = "scenes/" + curSceneName + ".bytes";
                yield return StartCoroutine(InitializeLevelAsync(levelAssetBundle, curSceneName, true));
                AssetBundleManager.UnloadAssetBundle(levelAssetBundle);
            }

            // Runs even after an error, because the earlier steps were only skipped.
            AssetBundleManager.ClearAll(curSceneName);
        }
        else
        {
            // Hotel mode first loads the hotel level, which has no settings step, and clears its
            // bundles before it loads the main scene on top.
            curSceneName = hotelName;

            SetLoadingState(LoadingState.Loading, 5);
            if (curLoadingState == LoadingState.Loading)
            {
                yield return StartCoroutine(Initialize(curSceneName));
            }

            SetLoadingState(LoadingState.Loading, 45);
            if (curLoadingState == LoadingState.Loading)
            {
                string levelAssetBundle = "scenes/" + curSceneName + ".bytes";
                yield return StartCoroutine(InitializeLevelAsync(levelAssetBundle, curSceneName, true));
                AssetBundleManager.UnloadAssetBundle(levelAssetBundle);
            }

            AssetBundleManager.ClearAll(curSceneName);

            curSceneName = sceneName;

            SetLoadingState(LoadingState.Loading, 5);
            if (curLoadingState == LoadingState.Loading)
            {
                yield return StartCoroutine(Initialize(curSceneName));
            }

            SetLoadingState(LoadingState.Loading, 5);
            if (curLoadingState == LoadingState.Loading)
            {
                string settingsAssetBundle = "resources/variants/" + curSceneName.ToLower();
                yield return StartCoroutine(InstantiateSettingsAsync(settingsAssetBundle, "settings"));
                AssetBundleManager.UnloadAssetBundle(settingsAssetBundle);
            }

            SetLoadingState(LoadingState.Loading, 40);
            if (curLoadingState == LoadingState.Loading)
            {
                string levelAssetBundle = "scenes/" + curSceneName + ".bytes";
                yield return StartCoroutine(InitializeLevelAsync(levelAssetBundle, curSceneName, true));
                AssetBundleManager.UnloadAssetBundle(levelAssetBundle);
            }

            AssetBundleManager.ClearAll(curSceneName);
        }

        // If an error happened, this call does not change the state, so the loader stays up and
        // the player stays disabled.
        SetLoadingState(LoadingState.Done);
    }

    /// <summary>
    /// Points the manager at root/platform/bundleName/ before it fetches that bundle's manifest. A
    /// null request means there is nothing to wait for.
    /// </summary>
    protected IEnumerator Initialize(string bundleName)
    {
        AssetBundleManager.BaseDownloadingURL = downloadingRoot + "/" + Utility.GetPlatformName() + "/" + bundleName + "/";
        var request = AssetBundleManager.Initialize(bundleName);
        if (request != null)
            yield return StartCoroutine(request);
    }

    /// <summary>
    /// A null operation ends the coroutine without logging, and Start continues with the next step.
    /// </summary>
    protected IEnumerator InitializeLevelAsync(string assetBundleName, string levelName, bool isAdditive)
    {
        float startTime = Time.realtimeSinceStartup;

        AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(assetBundleName, levelName, isAdditive);
        if (request == null)
            yield break;
        yield return StartCoroutine(request);

        // Calculate and display the elapsed time.
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
    }

    /// <summary>
    /// Must finish before the level step and before Done enables autoscene, which reads
    /// SceneSettingsAsset.
    /// </summary>
    protected IEnumerator InstantiateSettingsAsync(string assetBundleName, string assetName)
    {
        float startTime = Time.realtimeSinceStartup;

        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(TextAsset));
        if (request == null)
            yield break;
        yield return StartCoroutine(request);

        TextAsset textAsset = request.GetAsset<TextAsset>();

        autoscene.SceneSettingsAsset = textAsset;

        // Calculate and display the elapsed time.
        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(assetBundleName + " loaded successfully in " + elapsedTime + " seconds");
    }

    void Update()
    {
        if (curLoadingState == LoadingState.Loading)
        {
            curLoadingPercent = AssetBundleManager.GetDownloadingProgress();

            // Completed weight plus the current step scaled by its fraction. Example: during the
            // 90-weight level step total is 100; at 0.5 this gives 100 - 90 + 45 = 55%.
            float curTotalValue = totalLoadingValue - curLoadingValue + curLoadingValue * curLoadingPercent;
            int curIntPercent = (int)curTotalValue;

            if (loadingText)
            {
                loadingText.text = "loading... " + curIntPercent + "%";
            }

            if (loadingProgress)
            {
                loadingProgress.value = curIntPercent / 100f;
            }

            // Throttles SDK progress messages to about one per second. lastSendLoadingTime starts
            // at DateTime.MinValue, so the first Loading frame sends at once.
            if ((System.DateTime.Now - lastSendLoadingTime).TotalMilliseconds > 1000)
            {
                lastSendLoadingTime = System.DateTime.Now;
                SDK.ActivateButton0("loading:" + curIntPercent + "%");
            }
        }
    }

    /// <summary>
    /// The error check runs before the new state is applied and only while Loading. The first
    /// Loading call, made from Init, therefore never detects errors.
    /// </summary>
    void SetLoadingState(LoadingState state, float value = 0)
    {
        if(curLoadingState == LoadingState.Loading && AssetBundleManager.GetDownloadingErrorNum() > 0)
        {
            curLoadingState = LoadingState.Error;

            if(alertDialog)
                alertDialog.gameObject.SetActive(true);

            if(errorText)
                errorText.text = "Error Asset: " + AssetBundleManager.GetDownloadingErrorInfo();

            Debug.Log("Error: loading asset failed! - " + AssetBundleManager.GetDownloadingErrorInfo());

            SDK.ActivateButton0("loaderror");

            StartCoroutine(delayToBack(2));
        }

        if(curLoadingState != LoadingState.Error)
        {
            curLoadingState = state;
            if (curLoadingState == LoadingState.Init)
            {
                totalLoadingValue = 0;
                curLoadingValue = 0;
                curLoadingPercent = 0;

                if(alertDialog)
                    alertDialog.gameObject.SetActive(false);

				// gameplay must be assigned here because Awake reaches this line before any null
				// check. The player controls stay disabled until Done so that the player cannot
				// move during loading.
				Transform ch = gameplay.transform.Find ("Player");
				if (ch != null) {
					playerController = ch.Find ("FPSController");
				}

				if (playerController) {
					playerController.GetComponent<FirstPersonController> ().enabled = false;

					camerarotate _cr = playerController.GetComponent<camerarotate>();
					if (_cr) {
						_cr.enabled = false;
					}
				}

            }
            else if (curLoadingState == LoadingState.Loading)
            {
                // Each Loading call starts a new step with a fresh 0% fraction and adds its weight
                // to the running total.
                curLoadingValue = value;
                curLoadingPercent = 0;

                totalLoadingValue += curLoadingValue;
            }
            else if (curLoadingState == LoadingState.Done)
            {
                curLoadingValue = 0;
                // Forces the displayed total to 100 whatever weights were added, although Update
                // stops refreshing once the state leaves Loading.
                totalLoadingValue = 100;

                if(loader)
                    loader.gameObject.SetActive(false);
                if(gameplay)
                    gameplay.GetComponent<autoscene>().enabled = true;

				if (playerController) {
					playerController.GetComponent<FirstPersonController> ().enabled = true;

					camerarotate _cr = playerController.GetComponent<camerarotate>();
					if (_cr) {
						_cr.enabled = true;
					}
				}
            }
        }
        Debug.Log("---- loading state: " + curLoadingState + " " + value);
    }

    /// <summary>
    /// Leaves at once with no delay and does not stop the Start coroutine.
    /// </summary>
    public void CancelLoader()
    {
        StartCoroutine(delayToBack(0));
    }

    /// <summary>
    /// Delays of 0.01 seconds or less skip the wait. After clearing the bundles it yields one frame
    /// before it sends "back".
    /// </summary>
    IEnumerator delayToBack(float delayTime = 2f)
    {
        if (delayTime > 0.01f)
        {
            yield return new WaitForSeconds(delayTime);
        }

        AssetBundleManager.ClearAll(curSceneName);

        yield return null;

        SDK.ActivateButton0("back");
    }
}
