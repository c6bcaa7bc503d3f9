/*
 * Serializable map from string keys to audio clips, with a lookup that returns null when a key is
 * absent.
 */
using BrireTec.Audio;
using System;
using UnityEngine;
using BrireTec.Serialization;

[Serializable]
public class DiccionarioSonidosObjetos : SerializableDictionaryBase<string, AudioClip>
{

	public AudioClip getAudioIfExists(string key)
	{
		AudioClip audio = null;
		if (TryGetValue(key, out audio))
		{
			return audio;
		}

		return null;
	}

}
