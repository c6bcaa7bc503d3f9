// Test harness: starts the game through the player's own scenes (Scenes.Register + SceneManager) in a fresh temporary
// data folder and steps the engine stand-in's frames with scripted keys.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public static string DataPath { get; private set; }
    public static string SavePath => Path.Combine(DataPath, "..", "Saved");

    /// <summary>A new game: engine cleared, an empty data folder, the player's scenes, from the intro or straight
    /// into scene "escena" (keepSaves reuses the last data folder, as a restart of the program would).</summary>
    public static void Start(bool intro = false, bool keepSaves = false)
    {
        EngineLoop.Clear();
        if (!keepSaves || DataPath == null)
        {
            if (DataPath != null) Directory.Delete(Path.GetDirectoryName(DataPath), true);   // the last test's saves
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "Data");
        }
        Directory.CreateDirectory(DataPath);
        Application.dataPath = DataPath;
        Scenes.Register();
        SceneManager.LoadScene(intro ? "intro" : "escena");
    }

    /// <summary>Starts the level scene and plays past the title menu until the character can walk.</summary>
    public static void StartPlaying(bool keepSaves = false)
    {
        Start(keepSaves: keepSaves);
        // The title menu takes keys once the loader is gone.
        Until(() => MainController.instance != null && !MainController.instance.loader.activeSelf
            && MainController.instance.menuPrincipal.textoAnyKey.activeSelf, 20f);
        Press(KeyCode.Space);
        Until(() => !MainController.instance.menuPrincipal.gameObject.activeSelf && Escenario.instance.personaja.ButtonsEnabled, 20f);
    }

    /// <summary>A player's own save: the level loaded, <paramref name="before"/> sets what else the save holds, the
    /// character stands at z and the game's save code writes it; then the game started again from it.</summary>
    public static void PlayFrom(float z, Action before = null)
    {
        Start();
        Until(() => MainController.instance != null && !MainController.instance.loader.activeSelf, 20f);
        before?.Invoke();
        Escenario.instance.personaja.z = z;
        Escenario.instance.SaveJSONEscenario();
        StartPlaying(keepSaves: true);
    }

    /// <summary>Escape, wait for the focus, Down to the n-th pause button, Enter.</summary>
    public static void PauseMenu(int button)
    {
        Press(KeyCode.Escape);
        Seconds(1f);
        for (int i = 0; i < button; i++) Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
    }

    /// <summary>Whether the level data holds the button <paramref name="name"/> of background fondo as pressed.</summary>
    public static bool Pressed(int fondo, string name) =>
        Array.Find(Escenario.instance.GetEscenarioData(fondo).objetos, o => o.name == name).pulsado;

    /// <summary>The master volume the mixer holds, in dB.</summary>
    public static float MasterDb()
    {
        SoundManager.instance.masterMixer.GetFloat("MasterVolume", out float db);
        return db;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineLoop.Step();
    }

    public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 60f));

    /// <summary>Steps frames until the condition holds; fails the test after maxSeconds of game time.</summary>
    public static void Until(Func<bool> condition, float maxSeconds)
    {
        for (int i = 0; i < maxSeconds * 60f; i++)
        {
            if (condition()) return;
            EngineLoop.Step();
        }
        if (!condition()) throw new TimeoutException("condition not reached in " + maxSeconds + " s");
    }

    /// <summary>A tap: the key goes down for one frame, then up.</summary>
    public static void Press(KeyCode key) => Hold(key, 1f / 60f);

    public static void Hold(KeyCode key, float seconds)
    {
        Input.SetKey(key, true);
        Seconds(seconds);
        Input.SetKey(key, false);
        EngineLoop.Step();
    }

    /// <summary>Holds a key until the condition holds (fails after maxSeconds), then lets go.</summary>
    public static void HoldUntil(KeyCode key, Func<bool> condition, float maxSeconds)
    {
        Input.SetKey(key, true);
        try { Until(condition, maxSeconds); }
        finally { Input.SetKey(key, false); EngineLoop.Step(); }
    }
}
