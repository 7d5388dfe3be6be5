/*
 * Drives the menu scene through host scripts, each test on a fresh Session with its own temporary
 * data folder. That folder may be seeded with a PlayerPrefs.txt, a local player name and a server
 * URL. The tests cover buying modes with stars, paging the stage list, previewing and buying
 * skins, settings kept over a restart, gesture kinds, sign-in achievements, back navigation, the
 * update pop-up and touch effects. Results are read from PlayerPrefs, DataManager, the session
 * log, files in the data folder and named UI objects. Tests that change process-wide state,
 * Resources.Root or a server process, restore it in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Waits for the opening scene, taps and releases to pass it, activates the menu scene, then
    /// waits for it to settle.
    /// </summary>
    private const string _toMenu = "wait 2;touch 100 100;release;call MoveScene.activateScene;wait 3";
    // A tap on the book: StageLevel answers only to a Tap gesture, read when the finger lifts.
    private const string _tapBook = "touch 540 960;release;call MenuManager.StageLevel;wait 2";

    // A new run on a save made of the given PlayerPrefs lines ("key\ti\tvalue"), opened up to the menu.
    private static Session Menu(string argFolder, string argPlayer = null, string argServer = null, params string[] argPrefs)
    {
        Directory.CreateDirectory(argFolder);
        // The prefs file is written only when lines are given, so a call without them starts on an
        // empty save. It must exist before the Session is built, since the run reads the folder
        // from the start.
        if (argPrefs.Length > 0)
        {
            File.WriteAllLines(Path.Combine(argFolder, "PlayerPrefs.txt"), argPrefs);
        }
        Session session = new Session(argFolder);
        // Set after the Session is built, because its constructor clears both, and before the menu
        // script runs, so startup already sees them.
        StandIn.LocalPlayer = argPlayer;
        StandIn.ServerUrl = argServer;
        session.Run(_toMenu);
        // Fails early if the script did not reach the menu, instead of in a later, less clear
        // assert.
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        return session;
    }

    private static string NewFolder()
    {
        // A GUID in "N" form is 32 hex digits with no dashes, so every call names a new folder and
        // no two runs share a save.
        return Path.Combine(Path.GetTempPath(), "menu-test-" + Guid.NewGuid().ToString("N"));
    }

    private static string Text(string argName)
    {
        return Engine.FindObject(argName).GetComponent<TextMeshProUGUI>().text;
    }

    /// <summary>
    /// Looked up on each use, because scene loads replace the MenuManager object.
    /// </summary>
    private static MenuManager Manager => UnityEngine.Object.FindObjectOfType<MenuManager>();

    [Fact]
    public void ModeBookSellsAModeForStarsAndListsItsStages()
    {
        // 130 stars is too few for Pawn's Journey S, so the book tap offers the star pop-up
        // instead of the stages.
        Session session = Menu(NewFolder(), null, null, "Star\ti\t130", "KingsPloySSaveGame\ts\t10");
        session.Run("call MenuManager.Play;wait 2;call MenuManager.PagingBullet PawnsJourneyS;wait 1.5;" + _tapBook);
        Assert.Equal("Not Enough Stars", Text("Pop Up Title"));
        session.Run("call MenuManager.Yes;wait 1");
        // Answering Yes to the shortage pop-up only closes it and spends nothing.
        Assert.Equal(130, PlayerPrefs.GetInt("Star"));

        // a swipe to the right turns back one page, to King's Ploy L (120 stars)
        session.Run("touch 200 960;move 500 960;move 800 960;release;wait 1.5;" + _tapBook + ";call MenuManager.Yes;wait 1.5");
        Assert.Equal(Modes.KingsPloyL, DataManager.Instance.StageData.StageMode);
        // Buying King's Ploy L costs 120 of the 130 stars: 130 - 120 = 10 are left.
        Assert.Equal(10, PlayerPrefs.GetInt("Star"));
        Assert.Equal(3, PlayerPrefs.GetInt("UnlockedMode"));
        Assert.Equal("Kloysamarn", Text("Mode Name"));

        // a swipe past the last mode stays on it
        session.Run("call MenuManager.PagingBullet Ying;wait 1.5;touch 800 960;move 500 960;move 200 960;release;wait 1.5");
        // Paging straight to the last mode, then swiping on past it, leaves the selection
        // unchanged.
        Assert.Equal(Modes.Ying, DataManager.Instance.StageData.StageMode);

        session.Run("call MenuManager.PagingBullet KingsPloyS;wait 1.5;" + _tapBook);
        Assert.Equal("Stage Select Menu", Manager.CurrentMenu);
        // The first three stage buttons of King's Ploy S. Only the third is locked, and only the
        // first shows its star.
        ButtonParameter[] stages = Enumerable.Range(1, 3).Select(i => Engine.FindObject("Stage " + i).GetComponent<ButtonParameter>()).ToArray();
        Assert.Equal(new[] { false, false, true }, stages.Select(b => b.IsLocked));
        Assert.True(stages[0].ImageStar.gameObject.activeSelf);
        Assert.False(stages[1].ImageStar.gameObject.activeSelf);
        // A click on the locked button is reported as not interactable, and the menu and scene
        // stay as they were.
        Assert.Contains("not interactable", session.Run("click Stage 3;wait 2"));
        Assert.Equal("Stage Select Menu", Manager.CurrentMenu);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        session.AssertNoException();
    }

    [Fact]
    public void StageListPagesBySixteen()
    {
        // A copy of the game's data with seventeen stages in King's Ploy S.
        string root = Resources.Root, data = Path.Combine(NewFolder(), "Resources");
        // Every resource file is copied with its relative path kept, so the game's own data is
        // never changed.
        foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(data, Path.GetRelativePath(root, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // Stage a0010 serves as the template for the added stages.
        string first = File.ReadAllText(Path.Combine(data, "StageData/a/a0010.csv"));
        for (int i = 4; i <= 17; i++)
        {
            // For i from 4 to 17, "{0:000}" pads the number, so i = 4 writes a0040.csv with each
            // "a0010" inside replaced by "a0040". This gives the seventeen stages.
            File.WriteAllText(Path.Combine(data, "StageData/a", string.Format("a{0:000}0.csv", i)), first.Replace("a0010", string.Format("a{0:000}0", i)));
        }
        // Resources.Root is process-wide; the finally block puts it back so later tests read the
        // real data even if this one fails.
        Resources.Root = data;
        try
        {
            Session session = Menu(NewFolder());
            session.Run("call MenuManager.Play;wait 2;" + _tapBook);
            // Seventeen stages are more than one page of sixteen, so a second page indicator
            // appears.
            Assert.True(Engine.FindObject("Page 2").activeInHierarchy);
            RectTransform buttons = Engine.FindObject("Stage Buttons").transform as RectTransform;
            // Stage 17 opens page two, so its x offset from Stage 1 is taken as the width of one
            // page.
            float page = (Engine.FindObject("Stage 17").transform as RectTransform).anchoredPosition.x - (Engine.FindObject("Stage 1").transform as RectTransform).anchoredPosition.x;

            // a swipe to the left moves the list one page on
            session.Run("touch 800 960;move 500 960;move 200 960;release;wait 1");
            // One page on, the container has moved left by exactly that width, checked to three
            // decimals.
            Assert.Equal(-page, buttons.anchoredPosition.x, 3);
            session.AssertNoException();
        }
        finally
        {
            Resources.Root = root;
        }
    }

    [Fact]
    public void SkinPreviewWearsAnUnlockedSkinAndSendsALockedOneToTheStore()
    {
        string folder = NewFolder();
        // A player name is given and a starting skin save is seeded, so the skin menu opens on a
        // known unlock state.
        Session session = Menu(folder, "skin-player", null, "UnlockedSkin\ts\t11000000000000000000000000000000");
        session.Run("call MenuManager.Theme Theme_Button;wait 2");
        Assert.Contains("2/32", Text("Progress Description"));

        // the skin already worn: its preview offers no button, and choosing changes nothing
        session.Run("click Skin Default;wait 2");
        // The preview of the skin already worn leaves its button disabled.
        Assert.False(Engine.FindObject("Buy Button").GetComponent<UnityEngine.UI.Button>().interactable);
        session.Run("call MenuManager.Back;wait 2;call MenuManager.chooseSkin Classic;wait 2;call MenuManager.BuyOrChoose;wait 1");
        // Choosing Classic saves it and switches SpriteList to the same object as that skin's
        // SpritesList entry, not a copy.
        Assert.Equal((int)SkinType.Classic, PlayerPrefs.GetInt("CurrentSkin"));
        Assert.Same(DataManager.Instance.SpritesList[(int)SkinType.Classic], DataManager.Instance.SpriteList);
        // The achievement step is written to achievements.txt in this test's own data folder.
        Assert.Contains("EMPEROR_NEW_CLOTHES 0 1", File.ReadAllText(Path.Combine(folder, "achievements.txt")));

        // changeSkin true steps the preview on to the next skin, which is locked, so BuyOrChoose
        // opens the purchase pop-up.
        session.Run("call MenuManager.changeSkin true;wait 2;call MenuManager.BuyOrChoose;wait 1");
        Assert.Equal("Buy Skin", Text("Pop Up Title"));
        // Yes starts the purchase and No leaves it unpaid, so the unlock string must come back
        // unchanged and the log must record the unpaid purchase.
        session.Run("call MenuManager.Yes;wait 1;call MenuManager.No;wait 1");
        Assert.Equal("11000000000000000000000000000000", PlayerPrefs.GetString("UnlockedSkin"));
        Assert.Contains("purchase of skin02 not paid", session.Log.ToString());
        session.AssertNoException();
    }

    [Fact]
    public void APaidSkinUnlocksInItsPreview()
    {
        Session session = Menu(NewFolder());
        session.Run("call MenuManager.Theme Theme_Button;wait 2;call MenuManager.chooseSkin Kloy_Basic;wait 2;call MenuManager.BuyOrChoose;wait 1;call MenuManager.Yes");
        // The store completes the purchase outside the script, and the following wait lets the
        // game handle that callback before the save is checked.
        UnityEngine.Purchasing.StoreStandIn.CompletePurchase("skin02");
        session.Run("wait 2");
        Assert.Equal("10100000000000000000000000000000", PlayerPrefs.GetString("UnlockedSkin"));
        Assert.Equal((int)SkinType.Kloy_Basic, PlayerPrefs.GetInt("CurrentSkin"));
        Assert.Contains("2/32", Text("Progress Description"));
        session.AssertNoException();
    }

    [Fact]
    public void SettingsSwitchSoundLanguageAndThemeAndKeepThemForTheNextStart()
    {
        string folder = NewFolder();
        Session session = Menu(folder);
        SettingButton setting = UnityEngine.Object.FindObjectOfType<SettingButton>();
        // Kept so the panel's place after it closes can be compared with where it started.
        float place = ((RectTransform)setting.transform).anchoredPosition.x;
        session.Run("call MenuManager.Setting;wait 1");
        Assert.True(setting.isOpened);
        // The music and BGM switches are each clicked and their handlers also called; the language
        // and theme switches each get one click.
        session.Run("click Music;call SettingButton.SetMusic;click B GM;call SettingButton.SetBGM;click Language Sprite;click Theme Sprite;wait 1");
        Assert.False(DataManager.Instance.MusicOn);
        Assert.False(DataManager.Instance.BGMOn);
        // Turning the switches off must also set both audio category volumes to 0.
        Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));
        Assert.Equal(0f, AudioController.GetCategoryVolume("BGM"));
        Assert.Equal("การตั้งค่า", Text("Title"));
        Assert.Equal("ภาษา", Text("Language Text"));
        Assert.Equal("ธีม", Text("Theme Text"));
        // One click on the theme switch saves theme 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Theme"));
        session.Run("click Exit;wait 1");
        Assert.False(setting.gameObject.activeSelf);
        Assert.False(setting.isOpened);
        // After Exit, the panel is hidden, marked closed and back at its starting x.
        Assert.Equal(place, ((RectTransform)setting.transform).anchoredPosition.x);
        session.Run("call MenuManager.Setting;wait 1");
        Assert.True(setting.isOpened);
        // Reloading the menu inside the same run must keep the chosen language.
        SceneManager.LoadScene("MainMenu");
        session.Run("wait 2");
        Assert.Equal("เครดิต", Text("Credits Button Text"));

        // A new Session on the same folder stands for the next start of the app, which reads the
        // saved language and sound settings.
        session = Menu(folder);
        Assert.Equal("เครดิต", Text("Credits Button Text"));
        Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));
        // the panel hidden and shown again by the skin menu and back still takes one step a click
        session.Run("call MenuManager.Theme Theme_Button;wait 2;call MenuManager.Back;wait 2;call MenuManager.Setting;wait 1;click Theme Sprite");
        // The second theme click moves the saved theme from 1 to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("Theme"));
        session.AssertNoException();
    }

    [Fact]
    public void AFlickUpIsASwipeAndASlowSideDragStaysASlide()
    {
        Session session = Menu(NewFolder());
        // Two moves of 200 px straight up. A fast vertical movement counts as a swipe, and AxisY
        // is 1 because screen y grows upward.
        session.Run("touch 540 500;move 540 700;move 540 900;release");
        Assert.Equal(Gestures.Swipe, TouchScript.Instance.Gesture);
        Assert.Equal(1f, TouchScript.Instance.AxisY);

        // half a second, 10 px a frame
        session.Run("wait 0.5;touch 100 960;" + string.Join(";", Enumerable.Range(1, 30).Select(i => "move " + (100 + i * 10) + " 960")));
        // Thirty moves of 10 px take the finger from x = 100 to x = 400 across many frames, which
        // stays a slide.
        Assert.Equal(Gestures.Slide, TouchScript.Instance.Gesture);
        session.AssertNoException();
    }

    [Fact]
    public void SignInReportsWhatTheSaveEarns()
    {
        string folder = NewFolder();
        // AutoLoginStatus 0 keeps startup from signing in, so the sign-in call is the first one.
        // The other prefs seed what the save has earned.
        Session session = Menu(folder, "achiever", null, "AutoLoginStatus\ti\t0", "UnlockedMode\ti\t7", "UnlockedSkin\ts\t11111111000000000000000000000000", "DailyCount\ti\t3");
        Assert.False(GoogleAPIManager.Instance.HaveAuthenticated);
        session.Run("call MenuManager.Signin;wait 1;call MenuManager.Achievement");
        Assert.True(GoogleAPIManager.Instance.HaveAuthenticated);
        // the list Achievement shows, after what the save earned was reported
        string log = session.Log.ToString(), list = log.Substring(log.IndexOf("Achievements: "));
        foreach (string earned in new[] { "THE_GREATER_PLOY unlocked", "THE_JOURNEY unlocked", "NOVICE_FASHIONISTA unlocked", "LOYAL_PLOTTER 3 steps" })
        {
            Assert.Contains(earned, list);
        }
        // The whole log is searched, so this achievement must not be reported at any point.
        Assert.DoesNotContain("PLOY_ADDICT", log);
        session.AssertNoException();
    }

    [Fact]
    public void WithoutAPlayerSignInFailsAndAchievementShowsTheError()
    {
        // With no local player set, the sign-in call has no one to sign in.
        Session session = Menu(NewFolder(), null, null, "AutoLoginStatus\ti\t0");
        session.Run("call MenuManager.Signin;wait 1;call MenuManager.Achievement;wait 1");
        Assert.False(GoogleAPIManager.Instance.HaveAuthenticated);
        Assert.Equal("Not Available", Text("Pop Up Title"));
        // The achievement list is never logged, because the error pop-up shows instead.
        Assert.DoesNotContain("Achievements: ", session.Log.ToString());
        // After the error is dismissed, the menu still moves on to mode select.
        session.Run("call MenuManager.Yes;wait 1;call MenuManager.Play;wait 2");
        Assert.Equal("Mode Select Menu", Manager.CurrentMenu);
        session.AssertNoException();
    }

    [Fact]
    public void BackWalksTheHistoryAndExitQuits()
    {
        Session session = Menu(NewFolder());
        // Back on the main menu asks to exit instead of going anywhere.
        session.Run("call MenuManager.Back;wait 1");
        Assert.Equal("Exit", Text("Pop Up Title"));
        session.Run("call MenuManager.No;wait 1;call MenuManager.Credits;wait 1");
        Assert.True(Engine.FindObject("Credits Board").activeInHierarchy);
        session.Run("click Blocker;wait 1");
        // Clicking the blocker removes the credits board, not just hides it, so the lookup finds
        // nothing.
        Assert.Null(Engine.FindObject("Credits Board"));

        session.Run("call MenuManager.Play;wait 2;" + _tapBook);
        Assert.Equal("Stage Select Menu", Manager.CurrentMenu);
        session.Run("call MenuManager.Back;wait 2");
        Assert.Equal("Mode Select Menu", Manager.CurrentMenu);

        // the creator mode needs the web server
        session.Run("click Creator Mode;wait 2;" + _tapBook);
        // Menu was called with no server URL, so the creator mode book gets the no-connection
        // pop-up.
        Assert.Equal("No Connection", Text("Pop Up Title"));
        session.Run("call MenuManager.Yes;wait 1;call MenuManager.Back;wait 2");
        Assert.Equal("Main Menu", Manager.CurrentMenu);
        session.Run("call MenuManager.Back;wait 1;call MenuManager.Yes");
        // Yes on the exit pop-up quits the application.
        Assert.True(Application.IsQuitting);
        session.AssertNoException();
    }

    [Fact]
    public void AnOlderAppThanTheWebsShowsTheUpdatePopUp()
    {
        string folder = NewFolder();
        Directory.CreateDirectory(folder);
        // The server reports version 9.9.9, which the test treats as newer than the app.
        using (Process process = Session.StartServer(Path.Combine(folder, "stages.json"), out int port, "9.9.9"))
        {
            try
            {
                // The URL is set before startup, so the version check runs while the menu opens
                // and the pop-up is already up when Menu returns.
                Session session = Menu(folder, null, "http://127.0.0.1:" + port);
                Assert.Equal("Update Available", Text("Pop Up Title"));
                // Play while the pop-up is open does not leave the main menu; Yes sends the player
                // to the store, which shows up in the log.
                session.Run("call MenuManager.Play;wait 1;call MenuManager.Yes");
                Assert.Equal("Main Menu", Manager.CurrentMenu);
                Assert.Contains("Application.OpenURL market://", session.Log.ToString());
                session.AssertNoException();
            }
            finally
            {
                // Killed in finally so the server process never outlives the test, even when an
                // assert fails; the using block then disposes the handle.
                process.Kill();
            }
        }
    }

    [Fact]
    public void ATouchPutsTheTrailAndAPooledParticleAtItsPoint()
    {
        Session session = Menu(NewFolder());
        TouchBehaviour touch = UnityEngine.Object.FindObjectOfType<TouchBehaviour>();
        session.Run("touch 300 400;release");
        ParticleSystem particle = Engine.FindObject("Particle:VFX_Touch").GetComponent<ParticleSystem>();
        // The particle's world position is projected back to the screen and must land on the touch
        // point to within two decimals.
        Vector3 onScreen = touch.GetComponent<Camera>().WorldToScreenPoint(particle.transform.position);
        Assert.Equal(300f, onScreen.x, 2);
        Assert.Equal(400f, onScreen.y, 2);
        Assert.Equal(touch.TouchTrail.transform.position, particle.transform.position);
        Assert.True(particle.isPlaying);

        session.Run("wait 1.5");
        // After 1.5 s the particle is switched off, not destroyed.
        Assert.False(particle.gameObject.activeInHierarchy);
        session.Run("touch 700 1500;release");
        Assert.True(particle.gameObject.activeInHierarchy);
        Assert.Equal(touch.TouchTrail.transform.position, particle.transform.position);
        // Exactly one particle object exists after two touches, so the second touch reused the
        // first from the pool.
        Assert.Single(Engine.AllObjects, argObject => argObject.name == "Particle:VFX_Touch");
        session.AssertNoException();
    }
}
