using System;
using System.Globalization;
using System.IO;
using BrireTec.Cookies;
using BrireTec.Textos;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The settings panel, the saves and the focus helpers (the achievements are
/// checked with the flashbacks in PlayObjectsTests).</summary>
public class SettingsSavesTests
{
    const string UserKey = "YOUR_COOKIE_KEY", LevelKey = "<save-data-key>";

    static MainController Main => MainController.instance;
    static Escenario Esc => Escenario.instance;
    static string DataDir => Path.Combine(Game.SavePath, "data");
    static string Selected => EventSystem.current.currentSelectedGameObject.transform.parent.name + "/" + EventSystem.current.currentSelectedGameObject.name;

    static void WriteSettings(UserData u) =>
        DGCookie.SaveCookieToFile(Path.Combine(DataDir, "datau.json"), JsonUtility.ToJson(u), true, true, UserKey);

    static UserData ReadSettings() =>
        JsonUtility.FromJson<UserData>(DGCookie.LoadCookieFromFile(Path.Combine(DataDir, "datau.json"), true, true, UserKey));

    // ---- the settings panel ----

    [Fact]
    public void SettingsPanelCyclesLanguagesAndResolutionsSetsTheMixerAndSavesOnClose()
    {
        Game.StartPlaying();
        Game.PauseMenu(2);
        Assert.Equal("Language/Left", Selected);
        UISettings settings = UnityEngine.Object.FindObjectOfType<UISettings>();
        Assert.Equal("en", Main.userSettingsData.lang);
        Assert.Equal("2560x1440", settings.txtRes.text);
        Assert.Equal(1f, settings.sliderVolume.value);

        // Left on the left arrow: back to the last language, whose texts load at once.
        Game.Press(KeyCode.LeftArrow);
        Assert.Equal("ru", Main.userSettingsData.lang);
        Assert.Equal("Отмена", Textos.getText("Cancel"));
        Assert.Equal("Русский", settings.txtLang.text);
        Assert.Equal("Назад", settings.transform.Find("Back/txtBack").GetComponent<TMP_Text>().text);
        Game.Press(KeyCode.DownArrow);
        Assert.Equal("Language/Right", Selected);
        string seen = "";
        for (int i = 0; i < 8; i++) { Game.Press(KeyCode.D); seen += Main.userSettingsData.lang + " "; }
        Assert.Equal("en de es it fr zh ja ru ", seen);
        Game.Press(KeyCode.D);
        Game.Press(KeyCode.D);
        Assert.Equal("Abbrechen", Textos.getText("Cancel"));

        Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.A);
        Assert.Equal("1920x1080", settings.txtRes.text);
        Assert.Equal(1920, Screen.currentResolution.width);

        // Down past the slider to the volume arrows; nine steps down reach 9: muted.
        for (int i = 0; i < 3; i++) Game.Press(KeyCode.DownArrow);
        Assert.Equal("VolumeArrows/Left", Selected);
        for (int i = 0; i < 8; i++) Game.Press(KeyCode.A);
        Assert.Equal(19, Main.userSettingsData.volume);
        Assert.Equal(-32.4f, Game.MasterDb(), 3);
        Game.Press(KeyCode.A);
        Assert.Equal(9, Main.userSettingsData.volume);
        Assert.Equal(-80f, Game.MasterDb());
        Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.D);
        Assert.Equal(19, Main.userSettingsData.volume);

        // Nothing is saved until Back closes the panel.
        Assert.Equal("en", ReadSettings().lang);
        Game.Press(KeyCode.DownArrow);
        Game.Press(KeyCode.Return);
        Assert.Equal("MenuIngame/Settings", Selected);
        Assert.Equal("de", ReadSettings().lang);
        Assert.Empty(EngineLoop.Exceptions);

        Game.StartPlaying(keepSaves: true);
        Assert.Equal("de", Main.userSettingsData.lang);
        Assert.Equal("Abbrechen", Textos.getText("Cancel"));
        Assert.Equal(19, Main.userSettingsData.volume);
        Assert.Equal(-32.4f, Game.MasterDb(), 3);
        Assert.Equal(1920, Screen.currentResolution.width);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void StartAppliesTheSavedSettingsOrFallsBack()
    {
        Game.Start();
        Game.Until(() => Main != null, 5f);
        Assert.Equal("en", ReadSettings().lang);   // first run: the system's language (the tests run in English)

        // A saved mode the display doesn't offer is replaced by the tallest one and saved; below 10 mutes;
        // "none" takes the system's language.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        WriteSettings(new UserData { version = MainController.VERSION, lang = "none", volume = 5, screenWidth = 1920, screenHeight = 1080, refresh = 144 });
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ja-JP");
            Game.Start(keepSaves: true);
            Game.Frames(2);
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        Assert.Equal(-80f, Game.MasterDb());
        Assert.Equal(2560, Screen.currentResolution.width);
        UserData saved = ReadSettings();
        Assert.Equal("ja", saved.lang);
        Assert.Equal(2560, saved.screenWidth);
        Assert.Equal(60, saved.refresh);
        Assert.Equal("キャンセル", Textos.getText("Cancel"));

        // An offered mode is kept; 50 gives -20 dB.
        WriteSettings(new UserData { version = MainController.VERSION, lang = "fr", volume = 50, screenWidth = 1280, screenHeight = 720, refresh = 60 });
        Game.Start(keepSaves: true);
        Game.Frames(2);
        Assert.Equal(-20f, Game.MasterDb());
        Assert.Equal(1280, Screen.currentResolution.width);
        Assert.Equal("Annuler", Textos.getText("Cancel"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the saves ----

    /// <summary>Walks over the first buttons (background 6–7) and saves as leaving the game does.</summary>
    static void WalkAndSave()
    {
        Game.HoldUntil(KeyCode.W, () => Esc.personaja.z > 18f, 30f);
        Game.Seconds(0.5f);
        Assert.True(Game.Pressed(6, "boton_1"));
        Esc.SaveJSONEscenario();
    }

    [Fact]
    public void ASaveFromAnotherVersionIsDiscardedOnce()
    {
        Game.StartPlaying();
        WalkAndSave();
        UserData u = ReadSettings();
        u.version = "0.1";
        u.lang = "it";
        WriteSettings(u);

        Game.StartPlaying(keepSaves: true);
        Assert.Equal(UserGameData.START_Z, Esc.personaja.z, 1);
        Assert.False(Game.Pressed(6, "boton_1"));
        Assert.False(Esc.GetObjectState("boton_1"));
        Assert.False(Main.forceClean);
        Assert.Equal(MainController.VERSION, ReadSettings().version);
        Assert.Equal("it", Main.userSettingsData.lang);   // the settings themselves are kept

        WalkAndSave();
        Game.StartPlaying(keepSaves: true);
        Assert.True(Esc.personaja.z > 18f);
        Assert.True(Game.Pressed(6, "boton_1"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ASaveThatCannotBeReadIsRebuilt()
    {
        Game.StartPlaying();
        Esc.GetPuzzleData("puzzle_1").solved = true;
        WalkAndSave();
        float z = Esc.personaja.z;
        string dataf = Path.Combine(DataDir, "dataf.json"), datap = Path.Combine(DataDir, "datap.json");

        // Level save not Base64 → rebuilt from the shipped level; settings garbage → defaults, the system's language
        // (one the game lacks gives English); the rest kept.
        File.WriteAllText(dataf, "not a save");
        File.WriteAllText(Path.Combine(DataDir, "datau.json"), "garbage");
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("pt-BR");
            Game.StartPlaying(keepSaves: true);
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        Assert.False(Game.Pressed(6, "boton_1"));
        Assert.NotNull(DGCookie.LoadCookieFromFile(dataf, true, true, LevelKey));
        Assert.Equal("en", ReadSettings().lang);
        Assert.True(Esc.GetPuzzleData("puzzle_1").solved);
        Assert.Equal(z, Esc.personaja.z, 3);

        // Puzzle save with a changed byte (fails the tag check) → rebuilt; empty progress file → a new game.
        byte[] bytes = Convert.FromBase64String(File.ReadAllText(datap));
        bytes[bytes.Length - 1] ^= 1;
        File.WriteAllText(datap, Convert.ToBase64String(bytes));
        File.WriteAllText(Path.Combine(DataDir, "dataugd.json"), "");
        Game.StartPlaying(keepSaves: true);
        Assert.False(Esc.GetPuzzleData("puzzle_1").solved);
        Assert.NotNull(DGCookie.LoadCookieFromFile(datap, true, true, LevelKey));
        Assert.Equal(UserGameData.START_Z, Esc.personaja.z, 1);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- focus helpers ----

    static string Marked()
    {
        string r = "";
        foreach (Boton b in UnityEngine.Object.FindObjectsOfType<Boton>())
            if (b.marca.activeInHierarchy) r += b.transform.parent.name + "/" + b.name + " ";
        return r;
    }

    [Fact]
    public void HoverSelectsTheMarkerFollowsTheSelectionAndTheCursorThePointer()
    {
        Game.StartPlaying();
        Assert.False(Main.cursor.gameObject.activeSelf);
        Game.Press(KeyCode.Escape);
        Game.Seconds(1f);
        Assert.Equal("MenuIngame/Continue", Selected);
        Assert.Equal("MenuIngame/Continue ", Marked());

        // The pause buttons stand one under another from the canvas centre: the pointer selects the one it hovers.
        Game.Press(KeyCode.DownArrow);
        Input.SetMousePosition(new Vector3(30f, 10f, 0f));
        Game.Frames(2);
        Assert.Equal("MenuIngame/Continue", Selected);
        Input.SetMousePosition(new Vector3(30f, -190f, 0f));
        Game.Frames(2);
        Assert.Equal("MenuIngame/Exit", Selected);
        Assert.Equal("MenuIngame/Exit ", Marked());
        Assert.True(Main.cursor.gameObject.activeSelf);
        Assert.Equal(new Vector3(30f, -190f, 0f), Main.cursor.position);
        Assert.Equal(Main.cursor.parent.childCount - 1, Main.cursor.GetSiblingIndex());

        // Keys move the selection and the marker with it; the pointer off every button leaves it.
        Game.Press(KeyCode.UpArrow);
        Input.SetMousePosition(new Vector3(500f, 300f, 0f));
        Game.Frames(2);
        Assert.Equal("MenuIngame/Credits", Selected);
        Assert.Equal("MenuIngame/Credits ", Marked());
        Assert.Equal(new Vector3(500f, 300f, 0f), Main.cursor.position);

        Game.Press(KeyCode.UpArrow);
        Game.Press(KeyCode.UpArrow);
        Game.Press(KeyCode.UpArrow);
        Game.Press(KeyCode.Return);        // Continue: the game resumes, the cursor hides
        Assert.False(Main.cursor.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
