/*
 * Declares the two supported language codes, with es as the default, and serializable dictionaries
 * that map a text key to per-language strings.
 */
using UnityEngine;
using BrireTec.Textos;
using System;
using BrireTec.Singleton;
using BrireTec.Events;
using BrireTec.Serialization;

public class Localization
{
    public enum LANGUAGE { en, es };

    public static LANGUAGE defaultLanguage = LANGUAGE.es;
}

[Serializable]
public class LocalizationsDictionary : SerializableDictionaryBase<string, LanguagesDictionary> { }
[Serializable]
public class LanguagesDictionary : SerializableDictionaryBase<Localization.LANGUAGE, string> { }
