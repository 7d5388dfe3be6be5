/*
 * A persistent singleton that talks to the version and stage servers through coroutines.
 * ConnectToServer makes every request with a timeout and returns either the response text or "2",
 * which the other coroutines treat as no connection. The version check sets HaveCheckedWebVersion,
 * and getStageData replaces the stage list only while that flag is true. Submitting and rating
 * first wait for Google authentication. Every public call reports progress by calling
 * argIsDone(false) at the start and argIsDone(true) at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetManager : MonoBehaviour
{
    private static NetManager _instance;
    private const string _versionURL = "https://script.google.com/macros/s/YOUR_SCRIPT_ID/exec";

    private const string _getStageURL = "http://welroza.example/ixnera31353/getStage.php";

    private const string _addStageURL = "http://welroza.example/ixnera31353/addStage.php";

    private const string _rateStageURL = "http://welroza.example/ixnera31353/addRating.php";

    private const string _addStageKey = "YOUR_ADD_STAGE_KEY";

    private const string _addLikeKey = "YOUR_ADD_LIKE_KEY";

    /// <summary>
    /// Seconds of unscaled time that ConnectToServer waits before treating a request as failed.
    /// </summary>
    public float timeout = 10.0f;

    public static NetManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = FindObjectOfType<NetManager>();
            }

            if(_instance == null)
            {
                GameObject go = new GameObject("Net Manager");
                _instance = go.AddComponent<NetManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// True when the web version is not newer than Application.version. It is also true after a
    /// failed check, because the local version is then compared with itself.
    /// </summary>
    public bool CheckVersionDone
    {
        get;
        private set;
    }

    /// <summary>
    /// True only when the last check got a parseable version. getStageData ignores server data
    /// while this is false.
    /// </summary>
    public bool HaveCheckedWebVersion
    {
        get;
        private set;
    }

    // set by the caller of GetWebVersion once the check has ended
    public bool GetWebVersionDone
    {
        get;
        set;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Calls argContent exactly once, with either the Unicode-normalized response text or "2" on
    /// error or timeout. A server answer of exactly "2" cannot be told apart from a failure.
    /// </summary>
    IEnumerator ConnectToServer(string argURL, Action<string> argContent,WWWForm argForm = null)
    {
        bool NoInternet = false;
        float timeSinceStart = 0f;
        WWW link;
        if (argForm != null)
        {
            link = new WWW(argURL, argForm);
        }
        else {
            link = new WWW(argURL);
        }
        yield return null;
        while (link.error == null)
        {
            timeSinceStart += Time.unscaledDeltaTime;
            if (timeSinceStart >= timeout)
                break;

            if (link.isDone)
                break;
            yield return null;
        }
        yield return null;
        // Reaching this point without isDone means the loop exited through the timeout.
        if (!link.isDone || link.error != null)
        {
            link.Dispose();
            NoInternet = true;
        }
        yield return null;
        if (!NoInternet)
        {
            argContent(link.text.Normalize());
            link.Dispose();

        }
        else {
            argContent("2");
        }
        yield return null;


    }

    IEnumerator getVersion(Action<bool> argIsDone)
    {
        argIsDone(false);
        string currentWebVersion = string.Empty;
        string currentLocalVersion = Application.version;

        CheckVersionDone = false;
        // Set before the request and cleared below on failure, so it is false after any failed
        // check.
        HaveCheckedWebVersion = true;

        yield return StartCoroutine(ConnectToServer(_versionURL,(content)=> {
            currentWebVersion = content;
        }));

        // An answer that is not a version (an error page) counts as no connection.
        if (currentWebVersion == "2" || !Version.TryParse(currentWebVersion, out _))
        {
            // With the local version substituted, for example "1.2" against "1.2", the comparison
            // below is equal and CheckVersionDone becomes true.
            currentWebVersion = Application.version;
            HaveCheckedWebVersion = false;
        }
        else {
            DataManager.Instance.LoadCreatorStageData();
        }

        Version webVersion = new Version(currentWebVersion);
        Version localVersion = new Version(currentLocalVersion);
        if (webVersion <= localVersion)
        {
            CheckVersionDone = true;
        }
        argIsDone(true);
    }

    IEnumerator getStageData(Action<bool> argIsDone)
    {
        argIsDone(false);
        string stagesData = string.Empty;
        // The tick count makes each URL different, so a cached response is not reused.
        yield return StartCoroutine(ConnectToServer(_getStageURL + "?r=" + DateTimeOffset.Now.Ticks, (content) =>
        {
          stagesData = content;
        }));

        // On a failed fetch or an unchecked version, the existing CreatorStagesData list is left
        // untouched. Otherwise it is cleared and rebuilt.
        if (stagesData != "2" && HaveCheckedWebVersion)
        {
            // Entries are separated by "##". "a##b##" yields two entries because the trailing
            // empty piece is dropped.
            string[] stageEntries = stagesData.Split(new string[] { "##" }, StringSplitOptions.RemoveEmptyEntries);
            DataManager.Instance.CreatorStagesData.Clear();
            for (int i=0;i< stageEntries.Length;i++)
            {
                CreatorStageData newStageData = new CreatorStageData();
                newStageData.SerializeStageData(stageEntries[i]);
                DataManager.Instance.CreatorStagesData.Add(newStageData);
            }
        }
        argIsDone(true);
        yield return null;
    }

    IEnumerator saveStageData(string argID,string argStageData,Modes argModes ,Action<bool> argIsDone, Action<SubmitStatus> argSubmitStatus)
    {
        SubmitStatus result = SubmitStatus.None;
        argIsDone(false);
        yield return StartCoroutine(login());

        bool canSubmit = GoogleAPIManager.Instance.HaveAuthenticated;

        if (canSubmit)
        {
            string submitStatus = string.Empty;
            WWWForm submitForm = new WWWForm();
            submitForm.AddField("ID", argID);
            submitForm.AddField("StageData", argStageData + _addStageKey);
            submitForm.AddField("Mode", (int)argModes);
            submitForm.AddField("Author", GoogleAPIManager.Instance.PlayerID);
            yield return StartCoroutine(ConnectToServer(_addStageURL + "?r=" + DateTimeOffset.Now.Ticks, (content) =>
            {
                submitStatus = content;
            }, submitForm));
            // The reply is cast directly to SubmitStatus. A connection failure returns "2", which
            // parses to (SubmitStatus)2; only non-numeric text maps to Failed.
            result = int.TryParse(submitStatus, out int status) ? (SubmitStatus)status : SubmitStatus.Failed;
        }
        else {
            result = SubmitStatus.Failed;
        }
        argSubmitStatus(result);

        argIsDone(true);
    }

    /// <summary>
    /// Method for rate the stage, have "like" and "dislike" button
    /// </summary>
    IEnumerator rateStage(bool argLike,Action<bool> argIsDone, Action<SubmitStatus> argSubmitStatus)
    {
        SubmitStatus result = SubmitStatus.None;
        argIsDone(false);

        yield return StartCoroutine(login());

        bool canSubmit = GoogleAPIManager.Instance.HaveAuthenticated;

        if (canSubmit)
        {
            CreatorStageData choosenStage = DataManager.Instance.ChoosenStageData;
            // With no chosen stage, nothing is sent and the reported status stays None.
            if (choosenStage != null)
            {
                int value = 0;
                string submitStatus = string.Empty;
                if (argLike)
                {
                    value = 1;
                }
                // Cleared before sending, so the chosen stage is gone afterwards whatever the
                // server answers.
                DataManager.Instance.ChoosenStageData = null;
                WWWForm submitForm = new WWWForm();
                submitForm.AddField("ID", choosenStage.ID + _addLikeKey);
                submitForm.AddField("Author", GoogleAPIManager.Instance.PlayerID + _addLikeKey);
                // Every field carries the key as a suffix, including this value of 1 for like or 0
                // for dislike, so a like is sent as "1" plus the key.
                submitForm.AddField("Value", value + _addLikeKey);
                yield return StartCoroutine(ConnectToServer(_rateStageURL + "?r=" + DateTimeOffset.Now.Ticks, (content) =>
                {
                    submitStatus = content;
                }, submitForm));
                result = int.TryParse(submitStatus, out int status) ? (SubmitStatus)status : SubmitStatus.Failed;
            }
        }
        else {
            result = SubmitStatus.Failed;
        }

        argSubmitStatus(result);

        argIsDone(true);
        yield return null;

    }

    IEnumerator login()
    {
        // Waits until authentication succeeds or GoogleAPIManager reports its process done. There
        // is no timeout of its own here.
        if (!GoogleAPIManager.Instance.HaveAuthenticated)
        {
            GoogleAPIManager.Instance.Authentication();
        }
        while (!GoogleAPIManager.Instance.HaveAuthenticated && !GoogleAPIManager.Instance.ProcessDone)
        {
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Used for other scene, from version checking
    /// </summary>
    public void GetWebVersion(Action<bool> argIsDone)
    {
        // The coroutine runs on this persistent object, so it keeps running across scene loads.
        StartCoroutine(getVersion(argIsDone));
    }

    /// <summary>
    /// Upload stages for public
    /// </summary>
    public void SubmitStage(string argID,string argStageData,Modes argModes, Action<bool> argIsDone, Action<SubmitStatus> argSubmitStatus)
    {
        StartCoroutine(saveStageData(argID, argStageData, argModes,argIsDone, argSubmitStatus));
    }

    /// <summary>
    /// Get stage uploaded by the user
    /// </summary>
    public void RetrieveStageData(Action<bool> argIsDone)
    {
        StartCoroutine(getStageData(argIsDone));
    }

    /// <summary>
    /// Rate the stage with "Like" and "Dislike"
    /// </summary>
    public void RateStage(bool argLike ,Action<bool> argIsDone, Action<SubmitStatus> argSubmitStatus)
    {
        StartCoroutine(rateStage(argLike, argIsDone, argSubmitStatus));
    }
}
