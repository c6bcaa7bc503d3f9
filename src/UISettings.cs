/*
 * Backs the settings panel. When its show animation starts, OnInit builds a filtered resolution
 * list and shows the stored language, resolution and volume. When its hide animation starts, OnEnd
 * saves the user settings. The language and resolution buttons cycle through their lists with
 * wrap-around. Each change is written into MainController's userSettingsData, and resolution
 * changes are applied immediately through Screen.SetResolution. The volume slider is converted to
 * a mixer level in decibels.
 */
using BrireTec.Textos;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UISettings : MonoBehaviour {

    private int currentIndexLangs;
    public TMPro.TMP_Text txtLang;
    private int currentIndexResolutions;
    public TMPro.TMP_Text txtRes;
    public UnityEngine.UI.Slider sliderVolume;

    /// <summary>
    /// Language codes in cycling order; the shown label is each code's localised text from Textos.
    /// </summary>
    string[] langs = new string[]
    {
         "en", "de","es", "it", "fr", "zh", "ja", "ru"
    };

    /// <summary>
    /// Kept parallel to _resolutions, so index i in both lists describes the same mode.
    /// </summary>
    List<string> resolutionsStrings = new List<string>();
    List<Resolution> _resolutions = new List<Resolution>();
 
    
    // Use this for initialization
    void Start ()
    {
        // The lists are rebuilt each time the panel starts showing, and settings are saved each
        // time it starts hiding.
        GetComponent<DoozyUI.UIElement>().OnInAnimationsStart.AddListener(OnInit);
        GetComponent<DoozyUI.UIElement>().OnOutAnimationsStart.AddListener(OnEnd);
    }

    void OnInit()
    {
        _resolutions.Clear();
        // Keeps only modes at least 700 wide and, for adjacent entries with the same size, only
        // the highest refresh rate. For example, [1280x720@60, 1280x720@144, 1920x1080@60] gives
        // [1280x720@144, 1920x1080@60]: 60 is added, then replaced by 144, then 1920x1080 differs
        // and is added.
        Resolution currentReso = Screen.resolutions[0];
        if (currentReso.width >= 700)
        {
            _resolutions.Add(currentReso);
            Debug.Log("F  - " + currentReso);
        }

        if (Screen.resolutions.Length > 1)
        {
            for (int i = 1; i < Screen.resolutions.Length; i++)
            {
                if (Screen.resolutions[i].width == currentReso.width &&
                    Screen.resolutions[i].height == currentReso.height && Screen.resolutions[i].width >= 700)
                {
                    // The lower-rate entry is removed before the faster one is added, so each size
                    // appears once with its best rate.
                    if (currentReso.refreshRate < Screen.resolutions[i].refreshRate)
                    {
                        if (_resolutions.Contains(currentReso))
                        {
                            _resolutions.Remove(currentReso);
                        }
                        currentReso = Screen.resolutions[i];
                        _resolutions.Add(currentReso);
                        Debug.Log("D1  - " + currentReso);
                    }
                    else if (!_resolutions.Contains(currentReso))
                    {
                        _resolutions.Add(currentReso);
                        Debug.Log("D2  - " + currentReso);
                    }
                }
                else
                {
                    currentReso = Screen.resolutions[i];
                    // currentReso advances even when the new mode is too narrow, so later
                    // same-size entries are compared against it.
                    if (currentReso.width >= 700 && !_resolutions.Contains(currentReso))
                    {
                        _resolutions.Add(currentReso);
                        Debug.Log("D3  - " + currentReso);
                    }
                }
            }
        }

        currentIndexLangs = System.Array.IndexOf(langs, MainController.instance.userSettingsData.lang);
        txtLang.text = Textos.getText(langs[currentIndexLangs]);

        resolutionsStrings.Clear();
        _resolutions.ForEach(res =>
        {
            resolutionsStrings.Add(res.width.ToString() + "x" + res.height.ToString());
        });

        Resolution actualReso = new Resolution();
        actualReso.width = MainController.instance.userSettingsData.screenWidth;
        actualReso.height = MainController.instance.userSettingsData.screenHeight;
        actualReso.refreshRate = MainController.instance.userSettingsData.refresh;
        // The match needs width, height and refresh rate all equal; otherwise the index is -1 and
        // the label falls back to the screen's current resolution.
        currentIndexResolutions = _resolutions.IndexOf(actualReso);

        if (currentIndexResolutions >= 0 && currentIndexResolutions < resolutionsStrings.Count)
        {
            txtRes.text = resolutionsStrings[currentIndexResolutions];
        }
        else
        {
            txtRes.text = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString();
        }

        // Stored volume is 0 to 100 and the slider runs 0 to 1, e.g. 75 becomes 0.75.
        sliderVolume.value = MainController.instance.userSettingsData.volume / 100f;
    }


    void OnEnd()
    {
        Debug.Log("OnEndUISettings");
        // Guardamos
        MainController.instance.SaveUserSettingsData();
    }

    public void IncreaseLanguage()
    {
        currentIndexLangs++;

        // Wraps around the 8 codes: after the last ("ru") comes index 0 ("en").
        if (currentIndexLangs > langs.Length - 1)
        {
            currentIndexLangs = 0;
        }

        txtLang.text = Textos.getText(langs[currentIndexLangs]);

        MainController.instance.userSettingsData.lang = langs[currentIndexLangs];

        // The chosen code is stored before UpdateTextos runs, so the refresh can use the new
        // language.
        MainController.instance.UpdateTextos();
    }

    public void DecreaseLanguage()
    {
        currentIndexLangs--;

        if (currentIndexLangs < 0)
        {
            currentIndexLangs = langs.Length - 1;
        }

        txtLang.text = Textos.getText(langs[currentIndexLangs]);

        MainController.instance.userSettingsData.lang = langs[currentIndexLangs];

        MainController.instance.UpdateTextos();
    }

    public void IncreaseResolution()
    {
        Debug.Log("IncreaseResolution");
       
        currentIndexResolutions++;
        // Wraps to the first mode; from a -1 index (no stored match) the first press selects index
        // 0.
        if (currentIndexResolutions >= resolutionsStrings.Count)
        {
            currentIndexResolutions = 0;
        }

        // Applied at once in fullscreen with the mode's refresh rate; the stored values are only
        // persisted when OnEnd saves.
        Screen.SetResolution(_resolutions[currentIndexResolutions].width, _resolutions[currentIndexResolutions].height, true, _resolutions[currentIndexResolutions].refreshRate);

        if (currentIndexResolutions >= 0 && currentIndexResolutions < resolutionsStrings.Count)
        {
            txtRes.text = resolutionsStrings[currentIndexResolutions];
        }
        else
        {
            txtRes.text = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString();
        }

        MainController.instance.userSettingsData.screenWidth = _resolutions[currentIndexResolutions].width;
        MainController.instance.userSettingsData.screenHeight = _resolutions[currentIndexResolutions].height;
        MainController.instance.userSettingsData.refresh = _resolutions[currentIndexResolutions].refreshRate;

    }

    public void DecreaseResolution()
    {
        Debug.Log("DecreaseResolution");

        currentIndexResolutions--;
        // Wraps to the last mode, including when starting from a -1 index.
        if (currentIndexResolutions < 0)
        {
            currentIndexResolutions = resolutionsStrings.Count - 1;
        }

        Screen.SetResolution(_resolutions[currentIndexResolutions].width, _resolutions[currentIndexResolutions].height, true, _resolutions[currentIndexResolutions].refreshRate);

        if (currentIndexResolutions >= 0 && currentIndexResolutions < resolutionsStrings.Count)
        {
            txtRes.text = resolutionsStrings[currentIndexResolutions];
        }
        else
        {
            txtRes.text = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString();
        }


        MainController.instance.userSettingsData.screenWidth = _resolutions[currentIndexResolutions].width;
        MainController.instance.userSettingsData.screenHeight = _resolutions[currentIndexResolutions].height;
        MainController.instance.userSettingsData.refresh = _resolutions[currentIndexResolutions].refreshRate;
    }


    public void OnvolumeChanged()
    {
        // The slider value is floored to a whole percent, e.g. 0.456 becomes 45.
        MainController.instance.userSettingsData.volume = Mathf.FloorToInt(sliderVolume.value * 100f);

        // Below 10 percent the master mixer goes to -80 dB, the mixer's silence floor.
        if (MainController.instance.userSettingsData.volume < 10)
        {
            SoundManager.instance.masterMixer.SetFloat("MasterVolume", -80f);
        }
        else
        {
            float parc = MainController.instance.userSettingsData.volume / 100f;
            // Maps linearly to -40 dB through 0 dB: 50 gives (1 - 0.5) * -40 = -20 dB, 10 gives
            // -36 dB, 100 gives 0 dB.
            float total = (1f - parc) * -40f;
            SoundManager.instance.masterMixer.SetFloat("MasterVolume", total);
        }
    }

}
