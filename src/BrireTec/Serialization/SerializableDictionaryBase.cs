using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrireTec.Serialization
{
    /// <summary>
    /// A Dictionary that JsonUtility (and the Inspector) can save: the entries are copied into
    /// two parallel lists before serialization and rebuilt from them after deserialization.
    /// </summary>
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TKey> keys = new List<TKey>();
        [SerializeField]
        private List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        /// <summary>
        /// Pairs keys and values by position. A null key or a key without a value is skipped, and
        /// a repeated key keeps its last value.
        /// </summary>
        public void OnAfterDeserialize()
        {
            Clear();
            if (keys == null || values == null)
            {
                return;
            }
            for (int i = 0; i < keys.Count && i < values.Count; i++)
            {
                if (keys[i] != null)
                {
                    this[keys[i]] = values[i];
                }
            }
        }
    }
}
