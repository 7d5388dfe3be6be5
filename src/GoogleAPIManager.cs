/*
 * Keeps one persistent manager for Google Play Games sign-in, achievement reporting and OneSignal
 * push setup. Awake settles the single instance, reads a saved auto-login flag from PlayerPrefs
 * and activates the Play Games platform. Authentication then signs in and writes success or
 * failure back into that flag, so the next launch follows it. ProcessDone and AutomaticallyLogin
 * are shared state: ProcessDone is false while a sign-in is pending and true once it ends or when
 * none is expected. The achievement methods map an Achievements value to its ID, do nothing unless
 * the player is authenticated, and treat DenyThyFate and LoyalPlotter as incremental.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GoogleAPIManager : MonoBehaviour
{
    #region Singleton
    private static GoogleAPIManager _instance;
    /// <summary>
    /// Returns the cached instance, else one found in the scene, else a new GameObject with the
    /// component, so callers never get null. Unity runs Awake inside AddComponent before _instance
    /// is assigned, so that Awake finds _instance null and adopts the new object.
    /// </summary>
    public static GoogleAPIManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<GoogleAPIManager>();

            if (_instance == null)
            {
                GameObject go = new GameObject("GoogleAPI Manager");
                _instance = go.AddComponent<GoogleAPIManager>();
            }

            return _instance;
        }
    }
    #endregion

    /// <summary>
    /// False while a sign-in request is outstanding; code waiting on sign-in can poll it.
    /// </summary>
    public bool ProcessDone;
    /// <summary>
    /// Mirrors the AutoLoginStatus preference: true when the saved value is 1.
    /// </summary>
    public bool AutomaticallyLogin;

    private void Awake()
    {
        // A second manager, placed in a scene loaded again, leaves the kept one in charge.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        // Keeps this GameObject alive across scene loads, which is why duplicates are destroyed
        // above.
        DontDestroyOnLoad(this);
        ProcessDone = false;

        // First time signin
        if (!PlayerPrefs.HasKey("AutoLoginStatus")) PlayerPrefs.SetInt("AutoLoginStatus", 1);

        // Get Saved Status
        int state = PlayerPrefs.GetInt("AutoLoginStatus");
        // Normalises the stored value to 0 or 1: a saved 5 is written back as 1 and turns
        // auto-login on, a saved -2 is written back as 0 and turns it off.
        if (state >= 1)
        {
            PlayerPrefs.SetInt("AutoLoginStatus", 1);
            AutomaticallyLogin = true;
        }
        else
        {
            PlayerPrefs.SetInt("AutoLoginStatus", 0);
            AutomaticallyLogin = false;
        }

        // With auto-login expected, ProcessDone stays false until a sign-in callback sets it; with
        // auto-login off nothing is pending, so it starts true.
        ProcessDone = !AutomaticallyLogin;

        // Enable Debug Log
        PlayGamesPlatform.DebugLogEnabled = true;

        // Activate Platform
        PlayGamesPlatform.Activate();

        // Intialise Onesignal
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
            .HandleNotificationOpened(HandleNotificationOpened)
            .EndInit();
        // Notifications that arrive while the app is in focus are still shown as system
        // notifications.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
    }

    /// <summary>
    /// Registered as the notification-opened callback; its body is empty, so opening a notification
    /// triggers nothing here.
    /// </summary>
    private static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
    }

    #region Google Play Services
    // Return true if player log into Google Play
    public bool HaveAuthenticated
    {
        get
        {
            // Queried live from the platform on each read, so it reflects sign-out without any
            // cached state.
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }
    }
    // Receive the Player ID
    public string PlayerID
    {
        get
        {
            if (HaveAuthenticated)
                return PlayGamesPlatform.Instance.GetUserId();
            // Signed-out players get an empty string rather than null, so callers test for empty.
            return string.Empty;
        }
    }
    // Receive the Player Name
    public string PlayerName
    {
        get
        {
            if (HaveAuthenticated)
                return PlayGamesPlatform.Instance.GetUserDisplayName();
            return string.Empty;
        }
    }

    // Called to show Google Play Achievement UI
    public void ShowAchievementUI()
    {
        // Does nothing when not signed in; no sign-in prompt is raised.
        if (HaveAuthenticated)
            Social.ShowAchievementsUI();
    }

    // Called to unlock Achievement
    public void UnlockAchievement(Achievements argAchievement, int argTotalSteps=0)
    {
        // Standard achievements are reported at 100 percent; the two incremental ones instead add
        // argTotalSteps steps, so UnlockAchievement(Achievements.LoyalPlotter, 1) adds one step
        // and the default 0 adds none.
        if (HaveAuthenticated)
        {
            string achievementStr = string.Empty;
            bool incremental = false;
            switch(argAchievement)
            {
                case Achievements.PloyAddict:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_PLOY_ADDICT";
                    break;
                case Achievements.IntermediateFashionista:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_INTERMEDIATE_FASHIONISTA";
                    break;
                case Achievements.DenyThyFate:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_DENY_THY_FATE";
                    incremental = true;
                    break;
                case Achievements.TheGreaterPloy:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_THE_GREATER_PLOY";
                    break;
                case Achievements.TheJourney:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_THE_JOURNEY";
                    break;
                case Achievements.EmperorNewClothes:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_EMPEROR_NEW_CLOTHES";
                    break;
                case Achievements.BehindTheCurtain:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_BEHIND_THE_CURTAIN";
                    break;
                case Achievements.NoviceFashionista:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_NOVICE_FASHIONISTA";
                    break;
                case Achievements.LoyalPlotter:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_LOYAL_PLOTTER";
                    incremental = true;
                    break;
                case Achievements.SkinLootin:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_SKIN_LOOTIN";
                    break;
            }

            // Skips achievements already unlocked, avoiding repeated reports.
            if (!PlayGamesPlatform.Instance.GetAchievement(achievementStr).IsUnlocked)
            {
                if (!incremental)
                {
                    // The success result is ignored; a failed report is not retried here.
                    Social.ReportProgress(achievementStr, 100.0f, (bool success) => {
                    });
                }
                else
                {
                    // The second argument is the number of steps to add, not the target total.
                    PlayGamesPlatform.Instance.IncrementAchievement(achievementStr, argTotalSteps, (bool success) => {

                    });
                }
            }
        }
    }

    /// <summary>
    /// If already signed in, goes straight to DataManager's CheckAchievement; otherwise starts an
    /// asynchronous sign-in and finishes in the callback.
    /// </summary>
    public void Authentication()
    {
        if (!PlayGamesPlatform.Instance.IsAuthenticated())
        {
            ProcessDone = false;
            Social.localUser.Authenticate((bool success) => {

                // Set before branching so both success and failure release anything waiting on
                // ProcessDone.
                ProcessDone = true;

                if (success)
                {
                    // Sign in with Google Play Games successful.
                    Debug.Log("Login Success");
                    // Saving 1 makes the next launch's Awake expect an automatic login.
                    PlayerPrefs.SetInt("AutoLoginStatus", 1);
                    AutomaticallyLogin = true;

                    // Passes the signed-in player's email to OneSignal's hashed-email sync.
                    OneSignal.SyncHashedEmail(PlayGamesPlatform.Instance.GetUserEmail());

                    // Check Achieved Achievements to upload
                    DataManager.Instance.CheckAchievement();
                }
                else
                {
                    // Saving 0 means the next launch starts with AutomaticallyLogin false and
                    // ProcessDone true.
                    PlayerPrefs.SetInt("AutoLoginStatus", 0);
                    AutomaticallyLogin = false;
                    Debug.Log("Login Failed");
                }
            });
        }
        else
        {
            // Check Achieved Achievements to upload
            DataManager.Instance.CheckAchievement();
        }
    }

    /// <summary>
    /// Returns CurrentSteps only for the two incremental achievements; standard ones and signed-out
    /// players give -1, so a caller can use -1 to mean no step count.
    /// </summary>
    public int GetCurrentSteps(Achievements argAchievement)
    {
        if (HaveAuthenticated)
        {
            string achievementStr = string.Empty;
            bool incremental = false;
            switch (argAchievement)
            {
                case Achievements.PloyAddict:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_PLOY_ADDICT";
                    break;
                case Achievements.IntermediateFashionista:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_INTERMEDIATE_FASHIONISTA";
                    break;
                case Achievements.DenyThyFate:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_DENY_THY_FATE";
                    incremental = true;
                    break;
                case Achievements.TheGreaterPloy:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_THE_GREATER_PLOY";
                    break;
                case Achievements.TheJourney:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_THE_JOURNEY";
                    break;
                case Achievements.EmperorNewClothes:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_EMPEROR_NEW_CLOTHES";
                    break;
                case Achievements.BehindTheCurtain:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_BEHIND_THE_CURTAIN";
                    break;
                case Achievements.NoviceFashionista:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_NOVICE_FASHIONISTA";
                    break;
                case Achievements.LoyalPlotter:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_LOYAL_PLOTTER";
                    incremental = true;
                    break;
                case Achievements.SkinLootin:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_SKIN_LOOTIN";
                    break;
            }

            if (incremental)
                return PlayGamesPlatform.Instance.GetAchievement(achievementStr).CurrentSteps;
        }
        // Reached both when signed out and when the achievement is not incremental.
        return -1;
    }

    /// <summary>
    /// Same mapping as GetCurrentSteps but returns TotalSteps; with 3 current steps out of 10
    /// total, a caller can show 30 percent, and -1 again means no step count.
    /// </summary>
    public int GetTotalSteps(Achievements argAchievement)
    {
        if (HaveAuthenticated)
        {
            string achievementStr = string.Empty;
            bool incremental = false;
            switch (argAchievement)
            {
                case Achievements.PloyAddict:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_PLOY_ADDICT";
                    break;
                case Achievements.IntermediateFashionista:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_INTERMEDIATE_FASHIONISTA";
                    break;
                case Achievements.DenyThyFate:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_DENY_THY_FATE";
                    incremental = true;
                    break;
                case Achievements.TheGreaterPloy:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_THE_GREATER_PLOY";
                    break;
                case Achievements.TheJourney:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_THE_JOURNEY";
                    break;
                case Achievements.EmperorNewClothes:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_EMPEROR_NEW_CLOTHES";
                    break;
                case Achievements.BehindTheCurtain:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_BEHIND_THE_CURTAIN";
                    break;
                case Achievements.NoviceFashionista:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_NOVICE_FASHIONISTA";
                    break;
                case Achievements.LoyalPlotter:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_LOYAL_PLOTTER";
                    incremental = true;
                    break;
                case Achievements.SkinLootin:
                    achievementStr = "YOUR_ACHIEVEMENT_ID_SKIN_LOOTIN";
                    break;
            }

            if (incremental)
                return PlayGamesPlatform.Instance.GetAchievement(achievementStr).TotalSteps;
        }
        return -1;
    }
    #endregion

    
}
