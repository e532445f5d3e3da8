using UnityEngine;
using System.Collections;

public class DownloadController : SceneLoader
{
    public GameObject buttonRestartDownload;
    public GameObject buttonDownload;
    public GameObject progressPanel;
    public GameObject loadingPanel;
    public UISprite progressBar;
    public UILabel progressLabel;
    public UITextMulti topMessage;
    public GameObject messageBox;
    public UILabel message;
    public float progress;

    private string[] files = new string[]{"Resources", "GameScenes", "Levels"};
    private int[] fileSizes = new int[]{102, 4, 104};
    private string[] fileCheckSum = new string[]{"ab5d95fb","6c46e6d6","9f50968d"};

    private int sceneCount = 100; //Use this to fake scene size, this value should be up to date with Level numbers from Designers
    private int eventCount = 12; //Use this to fake event size
    private int max = 203;
    private int retryCount = 1;
    private bool versionUpToDate = false;
    public string downloadingFile = string.Empty;

    private bool errorEncountered = false;
    private bool cacheProblemEncountered = false;

    public enum DisplayStatus
    {
        CheckingContent = 0,    //Don't show any thing
        WaitForDownload,        //Wait for user to tab, show button "Tap to download"       
        Dowloading,             //Show progress bar   
        ErrorEncountered,       //Error message, show button "Tap to retry download"
        DownloadFinished,       //Invisible
        LoadingScene            //Show loading panel
    }

    DisplayStatus currentStatus = DisplayStatus.CheckingContent;


    // Use this for initialization
    void Start()
    {
        fileSizes[2] = sceneCount + eventCount;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        max = 0;
        foreach (var size in fileSizes)
        {
            max += size;
        }

        UpdateUI(DisplayStatus.WaitForDownload);
        topMessage.SetKey("Tap_start_to_continue");
        message.text = Language.Get("Tap_to_retry_download");

        buttonRestartDownload.SetActive(!Constant.releaseMode);

        Debug.Log(string.Format("Processor Count: {0}", SystemInfo.processorCount));
        Debug.Log(string.Format("Display Quality: {0}", QualitySettings.currentLevel));
        Debug.Log(string.Format("Display Fillrate: {0}", SystemInfo.graphicsPixelFillrate));

        Constant.isHighQualityDevice = false;

#if !UNITY_EDITOR
		QualitySettings.currentLevel = QualityLevel.Fast;
#endif
    }

    private void UpdateProgress(float _currentDownloadProgress, float _weight)
    {
        progressBar.fillAmount = Mathf.Clamp((progress + _currentDownloadProgress * _weight) / max, 0.0f, 1.0f);
        progressLabel.text = string.Format(Language.Get("Dowloading_file"), downloadingFile);
    }

    private void OnContinue()
    {
        UpdateUI(DisplayStatus.LoadingScene);
        Invoke("LoadLevelHelper", 1);
    }

    private void LoadLevelHelper()
    {
        LoadLevel("TitleScene");
    }


    private void OnRestartDownload()
    {
        UpdateUI(DisplayStatus.Dowloading);
        Caching.CleanCache();

        progress = 0;
        StartCoroutine(Download());
    }

    private void OnDownload()
    {
        progress = 0;
        UpdateUI(DisplayStatus.CheckingContent);
        StartCoroutine(Download());
    }

    private void IncreaseProgress(float _inc)
    {
        progress += _inc;
        UpdateProgress(0, _inc);
    }

    IEnumerator Download()
    {
        topMessage.SetValue(string.Empty);
        topMessage.SetKey("Content checking");
        errorEncountered = false;

        for (int i = 0; i < files.Length; i++)
        {
            if (errorEncountered == false)
            {
                uint crc = Constant.checkDownloadCRC ? uint.Parse(fileCheckSum[i], System.Globalization.NumberStyles.HexNumber) : 0;
                yield return StartCoroutine(DownloadResource(files[i], fileSizes[i], crc));
            }
        }

        if (errorEncountered == true)
        {
            UpdateUI(DisplayStatus.ErrorEncountered);
        }
        else
        {
            UpdateUI(DisplayStatus.LoadingScene);
            LoadLevelHelper();
        }
    }

    IEnumerator DownloadResource(string _resource, float _inc, uint _crc)
    {
        Debug.Log(_resource);
        int retry = retryCount;
        downloadingFile = _resource;
        string key = _resource + "_" + Constant.version;
        if (!AssetBundleTracker.Instance.IsLoaded(_resource))
        {
            errorEncountered = false;
            while (!Caching.ready)
            {
                yield return null;
            }

            while (retry > 0)
            {
                WWW bundle = WWW.LoadFromCacheOrDownload(path + _resource + ".unity3d", Constant.version, _crc);
                while (!bundle.isDone && bundle.error == null)
                {
                    if (currentStatus != DisplayStatus.Dowloading)
                    {
                        if (bundle.progress != 0.0f && bundle.progress != 1.0f)
                        {
                            UpdateUI(DisplayStatus.Dowloading);
                            topMessage.SetKey(string.Empty);
                            topMessage.SetValue(string.Empty);
                        }
                    }

                    yield return new WaitForFixedUpdate();
                    UpdateProgress(bundle.progress, _inc);
                }

                if (bundle.error != null)
                {
                    Debug.Log("Download error: " + bundle.error);
                    topMessage.SetValue(bundle.error);
                    bundle.Dispose();
                    retry--;
                    errorEncountered = true;
                }
                else
                {
                    AssetBundle resource = bundle.assetBundle;
                    AssetBundleTracker.Instance.Loaded(_resource, resource);
                    bundle.Dispose();
                    IncreaseProgress(_inc);

                    retry = 0;
                    errorEncountered = false;
                    PlayerPrefs.SetInt(key, 1);
                }
            }
        }
        else
        {
            errorEncountered = false;
            IncreaseProgress(_inc);
        }
    }

    void UpdateUI(DisplayStatus _status)
    {
        currentStatus = _status;
        switch (currentStatus)
        {
            case DisplayStatus.CheckingContent:
                buttonDownload.SetActive(false);
                progressPanel.SetActive(false);
                messageBox.SetActive(false);
                buttonRestartDownload.SetActive(!Constant.releaseMode);
                loadingPanel.SetActive(false);
                break;

            case DisplayStatus.WaitForDownload:
                buttonDownload.SetActive(true);
                progressPanel.SetActive(false);
                messageBox.SetActive(false);
                buttonRestartDownload.SetActive(!Constant.releaseMode);
                loadingPanel.SetActive(false);
                break;

            case DisplayStatus.Dowloading:
                buttonDownload.SetActive(false);
                progressPanel.SetActive(true);
                messageBox.SetActive(false);
                buttonRestartDownload.SetActive(false);
                loadingPanel.SetActive(false);

                break;

            case DisplayStatus.ErrorEncountered:
                buttonDownload.SetActive(false);
                progressPanel.SetActive(false);
                messageBox.SetActive(true);
                buttonRestartDownload.SetActive(!Constant.releaseMode);
                loadingPanel.SetActive(false);

                break;

            case DisplayStatus.DownloadFinished:
                buttonDownload.SetActive(false);
                progressPanel.SetActive(false);
                messageBox.SetActive(false);
                buttonRestartDownload.SetActive(!Constant.releaseMode);
                loadingPanel.SetActive(false);

                break;

            case DisplayStatus.LoadingScene:
                buttonDownload.SetActive(false);
                progressPanel.SetActive(false);
                messageBox.SetActive(false);
                buttonRestartDownload.SetActive(false);
                loadingPanel.SetActive(true);

                break;
        }
    }
}
