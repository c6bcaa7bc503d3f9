/*
 * Drives the game through its intro, title and pause menus with simulated key presses, checking
 * the intro timing, the settings written on first start, pausing and resuming, new game, exit and
 * the saved board rotation. The helpers read and write the save files in the game's data folder
 * with the same cookie calls and keys the game uses. This lets a test seed a save before
 * Game.StartPlaying(keepSaves: true) and check what the game wrote afterwards. Each test starts
 * its own game and ends by asserting that EngineLoop recorded no exceptions.
 */
using System.Globalization;
using System.IO;
using BrireTec.Cookies;
using BrireTec.Textos;
using BrireTec.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using Xunit;

/// <summary>The intro, the first start, the pause menu, new game and exit.</summary>
public class MenuTests
{
    /// <summary>
    /// Each save file has its own key: the settings and progress files (datau, dataugd) use
    /// UserKey, and the level and puzzle files (dataf, datap) use LevelKey.
    /// </summary>
    const string UserKey = "YOUR_COOKIE_KEY", LevelKey = "<save-data-key>";

    static MainController Main => MainController.instance;
    static Escenario Esc => Escenario.instance;
    static string DataDir => Path.Combine(Game.SavePath, "data");
    /// <summary>
    /// This is the name of the focused UI object, or null when nothing is focused, so menu steps
    /// can be checked against button names such as "Continue".
    /// </summary>
    static string Selected => EventSystem.current.currentSelectedGameObject?.name;
    /// <summary>
    /// GameObject.Find returns only active objects, so this is null once the popup has closed,
    /// which AskThenCancel relies on.
    /// </summary>
    static GameObject Popup => GameObject.Find("PopUp");

    /// <summary>
    /// This needs an open popup: with none, Popup is null and the lookup throws.
    /// </summary>
    static string Message => Popup.transform.Find("Message").GetComponent<TMP_Text>().text;

    /// <summary>The n-th pause button asks with its message; Cancel closes the popup and gives the focus back.</summary>
    static void AskThenCancel(int button, string message)
    {
        Game.PauseMenu(button);
        Assert.Equal(Textos.getText(message), Message);
        // The popup opens with Ok focused, so one step down reaches Cancel; the Ok paths in the
        // tests below press Return without this step.
        Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return);                              // Cancel
        Assert.Null(Popup);
        // The focus goes back to Continue, not to the button that opened the popup, so callers
        // count their arrow presses from Continue.
        Assert.Equal("Continue", Selected);
    }

    /// <summary>
    /// The two flags and the key match the game's own calls, so the test reads exactly what the
    /// game wrote.
    /// </summary>
    static string Read(string file, string key) => DGCookie.LoadCookieFromFile(Path.Combine(DataDir, file), true, true, key);

    static void Write(string file, string key, string data) => DGCookie.SaveCookieToFile(Path.Combine(DataDir, file), data, true, true, key);

    static T ReadJson<T>(string file, string key) => JsonUtility.FromJson<T>(Read(file, key));

    /// <summary>
    /// This swaps the UI culture only while the action runs and restores it in finally, even when
    /// the action throws, so later tests keep their own language.
    /// </summary>
    static void WithCulture(string name, System.Action action)
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try { CultureInfo.CurrentUICulture = new CultureInfo(name); action(); }
        finally { CultureInfo.CurrentUICulture = culture; }
    }

    // ---- the intro ----

    [Fact]
    public void IntroFadesTheLoaderPlaysTheVideoThenLoadsTheLevelBehindTheOpaqueLoader()
    {
        Game.Start(intro: true);
        VideoPlayer video = Object.FindObjectOfType<VideoPlayer>();
        CanvasGroup loader = Object.FindObjectOfType<VideoIntro>().loader.GetComponent<CanvasGroup>();
        // A single frame is enough for the display mode to be set; the video has not started yet.
        Game.Frames(1);
        Assert.Equal(1440, Screen.currentResolution.height);    // the tallest mode, full screen
        Assert.False(video.isPlaying);

        Game.Until(() => video.isPlaying, 2f);                  // after the loader's 1 s fade
        Assert.Equal(0f, loader.alpha);
        // The window allows for the frame step around the end of the loader's fade.
        Assert.InRange(Time.time, 0.95f, 1.1f);

        Game.Until(() => !video.isPlaying, 4f);                 // the 3 s clip ends
        float end = Time.time;
        Assert.True(Main == null);
        Game.Until(() => Main != null, 2f);                      // the scene loads once the loader is opaque again
        // The level loads about a second after the clip ends, not when it ends.
        Assert.InRange(Time.time - end, 0.95f, 1.15f);
        Assert.Null(Object.FindObjectOfType<VideoIntro>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the first start ----

    [Fact]
    public void FirstStartWritesSettingsInTheSystemLanguageAndTheLargestMode()
    {
        // The first start needs two frames to write datau.json before it is read back.
        WithCulture("de-DE", () => { Game.Start(); Game.Frames(2); });
        UserData saved = ReadJson<UserData>("datau.json", UserKey);
        Assert.Equal(MainController.VERSION, saved.version);
        // The saved language is the two-letter part of "de-DE", and the texts switch to it, as the
        // German Cancel shows.
        Assert.Equal("de", saved.lang);
        Assert.Equal(100, saved.volume);
        Assert.Equal((2560, 1440, 60), (saved.screenWidth, saved.screenHeight, saved.refresh));
        Assert.Equal((2560, 1440), (Screen.currentResolution.width, Screen.currentResolution.height));
        Assert.Equal("Abbrechen", Textos.getText("Cancel"));
        // Volume 100 leaves the master level at 0 dB, with no attenuation.
        Assert.Equal(0f, Game.MasterDb());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the pause menu ----

    [Fact]
    public void EscapePausesWithTheCursorShownAndContinueResumes()
    {
        Game.Start();
        // The test waits for the loader to hide so that the next Escape reaches the title screen.
        Game.Until(() => Main != null && !Main.loader.activeSelf, 20f);
        Game.Press(KeyCode.Escape);                              // on the title screen Escape is any key: no pause
        Assert.False(Esc.Paused);
        Game.Until(() => Esc.personaja.ButtonsEnabled, 20f);

        Game.Press(KeyCode.Escape);
        Assert.True(Esc.Paused);
        Assert.True(Main.cursor.gameObject.activeSelf);
        // Focus is checked a second after pausing, not on the frame that Escape opens the menu.
        Game.Seconds(1f);
        Assert.Equal("Continue", Selected);
        float z = Esc.personaja.z;
        Game.Hold(KeyCode.W, 1f);                                // the character stands still
        Game.Press(KeyCode.Escape);                              // a second Escape changes nothing
        Assert.Equal(z, Esc.personaja.z);
        Assert.True(Esc.Paused);

        Game.Press(KeyCode.Return);                              // Continue
        Assert.False(Esc.Paused);
        Assert.False(Main.cursor.gameObject.activeSelf);
        // Continue hides the menu's buttons; it does more than move the focus.
        Assert.False(Main.GetComponentInChildren<MenuIngame>().transform.Find("Continue").gameObject.activeSelf);
        Game.Hold(KeyCode.W, 2f);
        Assert.True(Esc.personaja.z > z + 0.5f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- new game ----

    [Fact]
    public void NewGameAsksThenCancelReturnsAndOkDeletesTheProgressAndStartsOverAtTheTitle()
    {
        Game.Start();
        Game.Frames(2);
        // The seeded save (z 12, two balls, empty level and puzzle arrays) differs from a fresh
        // game, so a reset can be recognised.
        Write("dataugd.json", UserKey, JsonUtility.ToJson(new UserGameData { lastZ = 12f, balls = 2 }));
        Write("dataf.json", LevelKey, JsonHelper.arrayToJson(new FondoData[0]));
        Write("datap.json", LevelKey, JsonHelper.arrayToJson(new PuzzleData[0]));
        // keepSaves makes the game load the seeded files instead of replacing them.
        Game.StartPlaying(keepSaves: true);
        Assert.Equal(12f, Esc.personaja.z, 1);

        AskThenCancel(1, "txtNewGameMessage");
        Assert.True(Esc.Paused);

        // One step down from Continue reaches New game, the pause button at index 1.
        Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return);
        Game.Press(KeyCode.Return);                              // Ok
        Game.Until(() => Main.menuPrincipal.gameObject.activeSelf && !Main.loader.activeSelf, 10f);
        Assert.False(Esc.Paused);
        Assert.Equal(UserGameData.START_Z, Esc.personaja.z);
        UserGameData saved = ReadJson<UserGameData>("dataugd.json", UserKey);
        Assert.Equal((UserGameData.START_Z, 0), (saved.lastZ, saved.balls));
        // Ok rewrites the level and puzzle files with the shipped resources' text, so the seeded
        // empty arrays are gone.
        Assert.Equal(Resources.Load<TextAsset>("Levels/dataf").text, Read("dataf.json", LevelKey));
        Assert.Equal(Resources.Load<TextAsset>("Levels/datap").text, Read("datap.json", LevelKey));

        Game.Press(KeyCode.Space);                               // the title takes a key again, and the new run's
        Game.Until(() => Esc.personaja.ButtonsEnabled, 20f);     // pause menu takes clicks again
        // Index 0 is Continue, so the new run unpausing proves that the menu takes clicks again.
        Game.PauseMenu(0);
        Assert.False(Esc.Paused);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- exit ----

    [Fact]
    public void ExitAsksThenOkSavesTheLevelAndQuitsAndTheNextStartResumesThere()
    {
        Game.StartPlaying();
        Game.HoldUntil(KeyCode.W, () => Esc.personaja.z > 18f, 30f);
        // Half a second passes after W is released before z is taken, so the exit saves this
        // value.
        Game.Seconds(0.5f);
        float z = Esc.personaja.z;
        Assert.True(Game.Pressed(6, "boton_1") && Game.Pressed(7, "interruptor_1"));
        Assert.True(Esc.GetObjectState("boton_1"));
        // What the puzzles, the balls and the fragments leave behind.
        Esc.GetPuzzleData("puzzle_1").solved = true;
        Esc.GetPuzzleData("puzzle_2").ballsPositioned = 1;
        Main.userGameData.balls = 2;
        Main.userGameData.recuerdos = 1;

        AskThenCancel(4, "txtExitGameMessage");
        Assert.False(EngineLoop.QuitRequested);

        // Four steps down from Continue reach the exit button, index 4, as in AskThenCancel above.
        for (int i = 0; i < 4; i++) Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return);
        Game.Press(KeyCode.Return);                              // Ok
        Assert.True(EngineLoop.QuitRequested);
        // The progress file already holds this z when the quit is requested.
        Assert.Equal(z, ReadJson<UserGameData>("dataugd.json", UserKey).lastZ);
        Assert.Empty(EngineLoop.Exceptions);

        // A restart from the files alone must bring everything back, with z compared to three
        // decimals.
        Game.StartPlaying(keepSaves: true);
        Assert.Equal(z, Esc.personaja.z, 3);
        Assert.True(Game.Pressed(6, "boton_1") && Game.Pressed(7, "interruptor_1"));
        Assert.True(Esc.GetObjectState("boton_1"));
        Assert.True(Esc.GetPuzzleData("puzzle_1").solved);
        Assert.Equal(1, Esc.GetPuzzleData("puzzle_2").ballsPositioned);
        Assert.Equal(2, Main.userGameData.balls);
        Assert.Equal(1, Main.userGameData.recuerdos);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheSaveSnapsTheBoardRotationToAQuarterTurn()
    {
        Game.Start();
        Game.Frames(2);
        // The save rounds the board's z turn to the nearest quarter turn, with 360 wrapping to 0:
        // 30 → 0, 320 → 0, 200 → 180, 300 → 270, and the halfway 135 is saved as 90.
        foreach ((float turn, float saved) in new[] { (0f, 0f), (30f, 0f), (320f, 0f), (135f, 90f), (200f, 180f), (300f, 270f), (100f, 90f) })
        {
            Esc.transform.localRotation = Quaternion.Euler(0f, 0f, turn);
            Main.SaveUserGameData();
            Assert.Equal(saved, ReadJson<UserGameData>("dataugd.json", UserKey).rotation);
        }
        // The last pair saved 90 (from 100), which is what the board shows after the restart.
        Game.Start(keepSaves: true);                             // the next start turns the board as saved
        Game.Frames(2);
        Assert.Equal(90f, Esc.transform.localRotation.eulerAngles.z, 2);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
