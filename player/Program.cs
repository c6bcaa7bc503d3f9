// The start program (the host's loop): boots the intro, runs 60 frames a second, turns console keys into Input and
// prints a status line when the game state or the character's background changes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Video;

public static class Program
{
    static readonly Dictionary<KeyCode, (double release, double read)> held = new Dictionary<KeyCode, (double, double)>();
    static string lastStatus;

    public static void Main()
    {
        Application.dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Data");
        Console.WriteLine("Keys: arrows/WASD walk and turn, Space jumps, Escape pauses, Up/Down/Enter in menus, Ctrl+C quits.");
        Scenes.Boot();
        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        while (!EngineLoop.QuitRequested)
        {
            ReadKeys(clock.Elapsed.TotalSeconds);
            EngineLoop.Step();
            PrintStatus();
            frame++;
            double wait = frame / 60.0 - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            else if (wait < -0.25) frame = (long)(clock.Elapsed.TotalSeconds * 60);   // no catching up after a stall
        }
    }

    /// <summary>A key read is held down for a moment: 0.5 s on a new press, to bridge the terminal's repeat delay,
    /// then 0.15 s per repeat (reads under 0.1 s apart), so a held key stays down and a new tap is a new press.</summary>
    static void ReadKeys(double now)
    {
        while (!Console.IsInputRedirected && Console.KeyAvailable)
        {
            KeyCode key = Map(Console.ReadKey(true).Key);
            if (key == KeyCode.None) continue;
            bool repeat = held.TryGetValue(key, out var h) && now - h.read < 0.1;
            if (!repeat) Input.SetKey(key, false);
            held[key] = (now + (repeat ? 0.15 : 0.5), now);
        }
        foreach (KeyCode key in new List<KeyCode>(held.Keys))
        {
            bool down = now < held[key].release;
            Input.SetKey(key, down);
            if (!down) held.Remove(key);
        }
    }

    static KeyCode Map(ConsoleKey key)
    {
        switch (key)
        {
            case ConsoleKey.UpArrow: return KeyCode.UpArrow;
            case ConsoleKey.DownArrow: return KeyCode.DownArrow;
            case ConsoleKey.LeftArrow: return KeyCode.LeftArrow;
            case ConsoleKey.RightArrow: return KeyCode.RightArrow;
            case ConsoleKey.W: return KeyCode.W;
            case ConsoleKey.A: return KeyCode.A;
            case ConsoleKey.S: return KeyCode.S;
            case ConsoleKey.D: return KeyCode.D;
            case ConsoleKey.Spacebar: return KeyCode.Space;
            case ConsoleKey.Escape: return KeyCode.Escape;
            case ConsoleKey.Enter: return KeyCode.Return;
            default: return KeyCode.None;
        }
    }

    static void PrintStatus()
    {
        string status = Status(out string detail);
        if (status == lastStatus) return;
        lastStatus = status;
        Console.WriteLine("[status] " + status + detail);
    }

    /// <summary>The open popup's message, the selected button's panel and its label (on a settings arrow, its whole
    /// row with the arrow in brackets).</summary>
    static string Menu()
    {
        GameObject popup = GameObject.Find("PopUp");
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        string menu = popup != null ? "; popup: " + popup.transform.Find("Message").GetComponent<TMP_Text>().text : "";
        if (selected == null) return menu;
        UIElement panel = selected.GetComponentInParent<UIElement>();
        Transform shown = selected.GetComponent<UIButtonLateral>() != null ? selected.transform.parent : selected.transform;
        string label = "";
        foreach (TMP_Text t in shown.GetComponentsInChildren<TMP_Text>())
            if (t.text != "") label += " " + (shown != selected.transform && t.transform.parent == selected.transform ? "[" + t.text + "]" : t.text);
        return menu + "; " + (panel != null ? panel.name + ", " : "") + "selected:" + (label != "" ? label : " " + selected.name);
    }

    /// <summary>The game state (and the character's background while playing); detail adds the character's z.</summary>
    static string Status(out string detail)
    {
        detail = "";
        MainController main = MainController.instance;
        if (main == null)
        {
            VideoPlayer video = UnityEngine.Object.FindObjectOfType<VideoPlayer>();
            return video != null && video.isPlaying ? "intro: the video plays" : "intro";
        }
        Escenario esc = Escenario.instance;
        if (main.loader.activeSelf || esc == null) return "loading";
        if (main.overlayEnd.activeSelf) return "the end";
        if (main.menuPrincipal.gameObject.activeSelf)
            return main.menuPrincipal.textoAnyKey.activeSelf ? "title menu: press any key" : "title menu: entering the level";
        if (esc.Paused) return "paused: Up/Down choose, Enter presses" + Menu();
        if (esc._currentPuzzle != null) return "puzzle " + esc._currentPuzzle.name + " (Down leaves)";
        int order = Mathf.FloorToInt(esc.personaja.z / 2f) + 1;
        FondoData data = esc.GetEscenarioData(order - 1);
        detail = ", z " + esc.personaja.z.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        return "playing: background " + order + " of " + (esc.MaxLevelIndex + 1) + (data != null ? " (" + data.id + ")" : "");
    }
}
