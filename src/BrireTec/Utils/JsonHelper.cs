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
        /// Reads {"array":[ ... ]}. Broken text throws, as JsonUtility does.
        /// </summary>
        public static T[] getJsonArray<T>(string json)
        {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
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
