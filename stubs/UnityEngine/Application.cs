// Stand-in for the Unity engine (UnityEngine): Application, Screen (a fixed list of display modes), Resolution, Cursor, QualitySettings, SystemLanguage. Plain, no window.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        /// <summary>
        /// Only these values exist in this stub, so every culture not matched below reads as
        /// Unknown; Unity's SystemLanguage lists many more languages.
        /// </summary>
        English, French, German, Italian, Japanese, Russian, Spanish, ChineseSimplified, ChineseTraditional, Unknown
    }

    public class Application
    {
        /// <summary>Settable by the host (the player uses ./Data, tests a temporary folder).</summary>
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This only sets the flag for the host to read, and nothing shuts down; Unity's player
        /// quits.
        /// </summary>
        public static void Quit() { EngineLoop.QuitRequested = true; }

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                switch (c.TwoLetterISOLanguageName)
                {
                    case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    case "en": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "fr": return SystemLanguage.French;
                    case "ja": return SystemLanguage.Japanese;
                    case "ru": return SystemLanguage.Russian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public sealed class Screen
    {
        /// <summary>
        /// This is a fixed list in the stub, whereas Unity reports the modes the display supports.
        /// </summary>
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
        };
        static Resolution current = modes[1];

        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        public static Resolution currentResolution => current;
        public static int width => current.width;
        public static int height => current.height;
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The fullscreen argument is ignored here, whereas Unity applies it to the window.
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
        }
        internal static void Reset() { current = modes[1]; }
    }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
