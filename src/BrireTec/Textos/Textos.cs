using System.Collections.Generic;
using System.Text.Json;
using TMPro;
using UnityEngine;

namespace BrireTec.Textos
{
    /// <summary>
    /// The texts of the current language. A language file is a TextAsset in Resources holding one
    /// flat JSON object, { "key": "text", ... }.
    /// </summary>
    public static class Textos
    {
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>
        /// Replaces the loaded texts with those of resourcePath, for example "Textos/textos-es".
        /// A missing file leaves no texts, so getText then returns the keys.
        /// </summary>
        public static void init(string lang, string resourcePath)
        {
            TextAsset asset = Resources.Load<TextAsset>(resourcePath);
            if (asset == null)
            {
                Debug.LogWarning("Textos: no texts for language " + lang + " at " + resourcePath);
                _texts = new Dictionary<string, string>();
                return;
            }
            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// The text of key in the current language, or the key itself when it has none.
        /// </summary>
        public static string getText(string key)
        {
            if (key != null && _texts.TryGetValue(key, out string text))
            {
                return text;
            }
            return key;
        }

        /// <summary>
        /// Sets every TMP_Text under root, inactive ones included, whose GameObject is named after
        /// a key. Texts under other names are left alone.
        /// </summary>
        public static void UpdateTextos(GameObject root)
        {
            if (root == null)
            {
                return;
            }
            foreach (TMP_Text label in root.GetComponentsInChildren<TMP_Text>(true))
            {
                if (_texts.TryGetValue(label.gameObject.name, out string text))
                {
                    label.text = text;
                }
            }
        }
    }
}
