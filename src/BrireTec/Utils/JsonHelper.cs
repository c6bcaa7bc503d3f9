using System;
using UnityEngine;

namespace BrireTec.Utils
{
    /// <summary>
    /// JsonUtility cannot read or write a bare array, so arrays travel inside a wrapper object:
    /// {"array":[ ... ]}. Both directions use the same wrapper, so what arrayToJson writes
    /// getJsonArray reads back.
    /// </summary>
    public static class JsonHelper
    {
        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }

        /// <summary>
        /// Reads {"array":[ ... ]}, or a bare [ ... ]. Broken text throws, as JsonUtility does.
        /// </summary>
        public static T[] getJsonArray<T>(string json)
        {
            string text = json.Trim();
            if (text.StartsWith("["))
            {
                text = "{\"array\":" + text + "}";
            }
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(text);
            if (wrapper == null || wrapper.array == null)
            {
                return new T[0];
            }
            return wrapper.array;
        }

        public static string arrayToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.array = array;
            return JsonUtility.ToJson(wrapper);
        }
    }
}
