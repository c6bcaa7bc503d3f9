// The host's part of the Unity scene files: builds the scenes "intro" and "escena" with the objects, components,
// inspector fields, animation clips and button wiring that the scripts look up, and registers the prefabs that the
// scripts load by path. Tests call the same code: Scenes.Boot() (or Register() + SceneManager.LoadScene), then
// EngineLoop.Step() with Input.SetKey.
using System;
using System.Linq;
using System.Reflection;
using BrireTec.Utils;
using DG.Tweening;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    /// <summary>Scale of the scene root: puts the objects of a background at the character's feet (y ≈ -3) and
    /// lateral objects at its side step (x ≈ ±2.5) when the character's z reaches theirs.</summary>
    public const float EscenarioScale = 1f / 12f;

    /// <summary>Registers the scenes and the prefabs loaded by path. Call again after EngineLoop.Clear().</summary>
    public static void Register()
    {
        SceneManager.Register("intro", BuildIntro);
        SceneManager.Register("escena", BuildEscena);

        Prefab("EntradaTeletransporte");
        Prefab("SalidaTeletransporte").AddComponent<Animator>().AddState("BASE_SALIR", 1f);

        // The shipped rotation/unravel puzzles: "grupo" with rods (*Cylinder*) and two balls (*Sphere*), each a Renderer,
        // the balls with colliders for the drop; 10 in front of the puzzle camera, turned to the drag's start (215, 200, 0).
        TextAsset datap = Resources.Load<TextAsset>("Levels/datap");
        if (datap != null)
            foreach (PuzzleData pd in JsonHelper.getJsonArray<PuzzleData>(datap.text))
                if (pd.type == PuzzleData.TYPE.ROTATION || pd.type == PuzzleData.TYPE.UNRAVEL)
                {
                    Transform root = Prefab("Puzzles/Rotation/" + pd.id).transform;
                    root.localPosition = new Vector3(0f, 0f, 10f);
                    root.localRotation = Quaternion.Euler(215f, 200f, 0f);
                    Transform grupo = Go("grupo", root).transform;
                    Go("Cylinder", grupo).AddComponent<Renderer>();
                    for (int i = 1; i <= 2; i++)
                    {
                        GameObject ball = Go("Sphere" + i, grupo);
                        ball.AddComponent<Renderer>();
                        ball.AddComponent<BoxCollider>();
                        ball.transform.localPosition = new Vector3(0f, i == 1 ? 1.5f : -1.5f, 0f);
                    }
                }

        // The ball puzzle: a Rigidbody sphere 10 in front of the puzzle camera, pulling its bodies to its centre, holding
        // the three balls (Rigidbodies with colliders for the drop, one on each axis) and their magnet zones (triggers,
        // each on the far side from its ball).
        GameObject sphere = Prefab("Puzzles/RotateBall/SpherePuzz");
        sphere.transform.localPosition = new Vector3(0f, 0f, 10f);
        sphere.AddComponent<Rigidbody>();
        sphere.AddComponent<Renderer>();
        sphere.AddComponent<PlanetaGravedad>();
        foreach (string n in new[] { "bolica_6", "bolica_7", "bolica_4" })
        {
            GameObject bola = Go(n, sphere.transform);
            bola.transform.localPosition = n == "bolica_6" ? new Vector3(-2.5f, 0f, 0f) : n == "bolica_7" ? new Vector3(0f, -2.5f, 0f) : new Vector3(0f, 0f, -2.5f);
            bola.AddComponent<Renderer>();
            bola.AddComponent<BoxCollider>();
            bola.AddComponent<RecuerdoGravedad>();
            bola.AddComponent<Rigidbody>();
            GameObject zona = Go("zona_" + n, sphere.transform);
            zona.transform.localPosition = -bola.transform.localPosition;
            zona.tag = "MAGNET";
            zona.AddComponent<BoxCollider>().isTrigger = true;
            zona.AddComponent<ZonaGravedadRecuerdo>();
        }

        // DoozyUI popup: Title, Message and a row of Buttons with a label each.
        GameObject popup = Prefab("PopUp", true);
        Text("Title", popup.transform, "");
        Text("Message", popup.transform, "");
        Transform buttons = Ui("Buttons", popup.transform).transform;
        MakeButton("Button", buttons, "", null);
        MakeButton("Button", buttons, "", null);
    }

    /// <summary>Registers everything and loads the intro (at once when called outside a frame).</summary>
    public static void Boot()
    {
        Register();
        SceneManager.LoadScene("intro");
    }

    /// <summary>The intro: the video plays once the loader has faded out, then scene "escena" loads.</summary>
    public static void BuildIntro()
    {
        GameObject loader = Root("Loader", true);
        loader.AddComponent<CanvasGroup>().alpha = 1f;
        GameObject intro = Root("VideoIntro");
        intro.AddComponent<VideoPlayer>().clip = Resources.Load<VideoClip>("intro");
        intro.AddComponent<VideoIntro>().loader = loader;
        ActivateRoots();
    }

    /// <summary>The game scene, wired as the inspector had it. Roots are built inactive and activated at the end, so
    /// Awake sees its fields set.</summary>
    public static void BuildEscena()
    {
        // Cameras
        GameObject camGo = Root("Main Camera");
        camGo.tag = "MainCamera";
        camGo.AddComponent<CameraController>().camara = camGo.AddComponent<Camera>();
        GameObject camPuzzleGo = Root("CameraPuzzle");
        CameraPuzzle camPuzzle = camPuzzleGo.AddComponent<CameraPuzzle>();
        camPuzzle.camara = camPuzzleGo.AddComponent<Camera>();
        camPuzzle.camara.enabled = false;
        camPuzzle.materialBolaBien = Resources.Load<Material>("materialBolaBien");
        camPuzzle.materialBolaMal = Resources.Load<Material>("materialBolaMal");
        camPuzzle.materialPaloMal = Resources.Load<Material>("materialPaloMal");
        camPuzzle.bolaPuzzle5Bien = Resources.Load<Material>("bolaPuzzle5Bien");
        camPuzzle.prefabFlashPuerta = Prefab(null, "FlashPuerta");
        camPuzzle.prefabFlashPuerta.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("flashpuerta");
        camPuzzle.prefabFlashPuerta.AddComponent<Animator>().AddState("flashpuertaanim", 1f);
        camPuzzle.prefabFlashPuerta2 = Prefab(null, "FlashPuerta2");
        camPuzzle.prefabFlashPuerta2.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("flashpuerta2");

        // The character, its shadow and the scene that streams the backgrounds around it.
        GameObject pj = Root("Personaja");
        pj.transform.localPosition = new Vector3(0f, -1.5f, 0.1f);   // z = the depth the hit boxes are pinned to
        pj.transform.localScale = new Vector3(1.25f, 3.15f, 1f);      // feet at y = -3.05
        pj.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("personaja");
        CharacterClips(pj.AddComponent<Animator>());
        Personaja personaja = pj.AddComponent<Personaja>();
        GameObject sombra = Go("Sombra", pj.transform);
        sombra.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("sombra");
        Animator animSombra = sombra.AddComponent<Animator>();
        animSombra.AddState("anim_sombra", 1f, true);
        animSombra.AddState("anim_sombra_final", 2f);
        animSombra.AddState("anim_sombra_final_buen", 2f);
        animSombra.Play("anim_sombra");
        personaja.sombra = sombra;

        GameObject escGo = Root("Escenario");
        escGo.transform.localScale = new Vector3(EscenarioScale, EscenarioScale, EscenarioScale);
        Escenario escenario = escGo.AddComponent<Escenario>();
        escenario.personaja = personaja;
        escenario.prefabAnimPulsarBoton = Prefab(null, "AnimPulsarBoton");
        escenario.prefabAnimPulsarBoton.AddComponent<SpriteRenderer>();
        escenario.prefabAnimPulsarBoton.AddComponent<Animator>().AddState("anim_pulsarBoton", 0.5f);
        escenario.prefabAnimPulsarBoton.AddComponent<BotonAnimController>();
        escenario.prefabBola = Prefab(null, "Bola");
        escenario.prefabBola.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/bola");

        Root("GameInputManager").AddComponent<GameInputManager>();
        GameObject es = Root("EventSystem");
        es.AddComponent<EventSystem>();
        es.AddComponent<EventUtility>();

        // The canvas: MainController holds the UI, so texts named after keys and the subtitles live under it.
        GameObject canvas = Root("Canvas", true);
        MainController main = canvas.AddComponent<MainController>();
        main.empezar_con_menu = true;
        main.prefabSoundManager = SoundManagerPrefab();

        // Title screen: a capture of the game inside the face, "press any key" blinking.
        GameObject menuGo = Ui("MenuPrincipal", canvas.transform);
        MenuPrincipal menu = menuGo.AddComponent<MenuPrincipal>();
        menu.careto = Ui("Careto", menuGo.transform);
        menu.careto.AddComponent<CanvasGroup>();
        menu.animatorOjos = Ui("Ojos", menu.careto.transform).AddComponent<Animator>();
        menu.captura = Ui("Captura", menu.careto.transform).AddComponent<Image>();
        menu.renderTex = new RenderTexture(1920, 1080, 24);
        menu.textoAnyKey = Text("txtPressAnyKey", menuGo.transform, "Press any key").gameObject;
        menu.textoAnyKey.AddComponent<CanvasGroup>();
        DOTweenAnimation blink = menu.textoAnyKey.AddComponent<DOTweenAnimation>();
        blink.animationType = DOTweenAnimation.AnimationType.Fade;
        blink.endValueFloat = 0f;
        blink.duration = 0.8f;
        blink.loops = -1;
        blink.loopType = LoopType.Yoyo;
        main.menuPrincipal = menu;

        // Hints
        GameObject tutoGo = Ui("Tutoriales", canvas.transform);
        TutorialBase tuto = tutoGo.AddComponent<TutorialBase>();
        tuto.tuto1 = Sprites("tuto1");
        tuto.tuto2 = Sprites("tuto2");
        tuto.tuto3 = Sprites("tuto3");
        tuto.tuto4 = Sprites("tuto4");
        tuto.imgTuto = Ui("ImgTuto", tutoGo.transform).AddComponent<Image>();
        tuto.imgTuto.gameObject.AddComponent<CanvasGroup>();

        // In-game HUD: ball and memory slots, flashback images.
        GameObject hudGo = Ui("InterfaceJuego", canvas.transform);
        IntefaceJuego hud = hudGo.AddComponent<IntefaceJuego>();
        hud.tutoriales = tuto;
        hud.interfaceBolas = Ui("Bolas", hudGo.transform);
        hud.interfaceBolasRecuerdos = Ui("BolasRecuerdos", hudGo.transform);
        hud.prefabBolaInterface = HudBall("BolaInterface", "bola");
        hud.prefabBolaRecuerdos = HudBall("BolaRecuerdo", "bolaRecuerdo");
        hud.flashback = Ui("FlashBack", hudGo.transform);
        hud.flimg1 = Picture("flimg1", hud.flashback.transform);
        hud.flimg2 = Picture("flimg2", hud.flashback.transform);
        hud.flimg3 = Picture("flimg3", hud.flashback.transform);
        main.interfaceJuego = hud;
        main.escenario = escenario;

        // Pause menu and its two panels.
        GameObject pauseGo = Ui("MenuIngame", canvas.transform);
        UIElement pause = pauseGo.AddComponent<UIElement>();
        MenuIngame menuIngame = pauseGo.AddComponent<MenuIngame>();
        GameObject settingsGo = Ui("UISettings", canvas.transform);
        UIElement settingsPanel = settingsGo.AddComponent<UIElement>();
        UISettings settings = settingsGo.AddComponent<UISettings>();
        GameObject creditsGo = Ui("Creditos", canvas.transform);
        UIElement creditsPanel = creditsGo.AddComponent<UIElement>();
        CreditsCont credits = Credits(creditsGo);

        MakeButton("Continue", pauseGo.transform, "Continue", menuIngame.OnContinue);
        MakeButton("NewGame", pauseGo.transform, "New game", menuIngame.OnResetPressed);
        Button toSettings = MakeButton("Settings", pauseGo.transform, "Settings", null);
        Button toCredits = MakeButton("Credits", pauseGo.transform, "Credits", null);
        MakeButton("Exit", pauseGo.transform, "Exit", menuIngame.OnExitGame);

        settings.txtLang = Row(settingsGo.transform, "Language", "Language", settings.DecreaseLanguage, settings.IncreaseLanguage);
        settings.txtRes = Row(settingsGo.transform, "Resolution", "Resolution", settings.DecreaseResolution, settings.IncreaseResolution);
        GameObject sliderGo = Ui("Volume", settingsGo.transform);
        settings.sliderVolume = sliderGo.AddComponent<Slider>();
        settings.sliderVolume.onValueChanged.AddListener(v => settings.OnvolumeChanged());
        UISliderCustom sliderCustom = sliderGo.AddComponent<UISliderCustom>();
        Row(settingsGo.transform, "VolumeArrows", "Volume", sliderCustom.Decrease, sliderCustom.Increase);
        Button settingsBack = MakeButton("Back", settingsGo.transform, "Back", null);
        Button creditsBack = MakeButton("Back", creditsGo.transform, "Back", null);

        Swap(toSettings, pause, settingsPanel, () => settingsGo.GetComponentInChildren<Button>().Select());
        Swap(toCredits, pause, creditsPanel, () => { credits.EmpiezaScrollMenu(); creditsBack.Select(); });
        Swap(settingsBack, settingsPanel, pause, toSettings.Select);
        Swap(creditsBack, creditsPanel, pause, toCredits.Select);
        settingsPanel.Hide(true);
        creditsPanel.Hide(true);

        // Loader, ending overlay holding the end text, image and credits (hidden with it), cursor.
        main.loader = Ui("Loader", canvas.transform);
        main.loader.AddComponent<CanvasGroup>();
        main.overlayEnd = Ui("OverlayEnd", canvas.transform);
        main.overlayEnd.AddComponent<CanvasGroup>();
        main.overlayEnd.SetActive(false);
        main.textEnd = Text("TextEnd", main.overlayEnd.transform, "");
        main.textEnd.gameObject.AddComponent<CanvasGroup>();
        main.textEnd.gameObject.SetActive(false);
        main.goImgMnemosyne = Picture("ImgEnd", main.overlayEnd.transform);
        main.goImgMnemosyne.SetActive(false);
        main.goCreditosEnd = Ui("CreditosEnd", main.overlayEnd.transform);
        Credits(main.goCreditosEnd);
        main.goCreditosEnd.SetActive(false);
        GameObject cursor = Ui("Cursor", canvas.transform);
        cursor.AddComponent<Image>();
        cursor.AddComponent<AlwaysOnTopCustomMousePointer>();
        main.cursor = (RectTransform)cursor.transform;

        ActivateRoots();
    }

    // ---- the character's clips ----

    /// <summary>Every Personaja.ANIMACIONES state with a plausible clip length and the events the character waits
    /// for: steps (OnPaso) on the walk/run loops and side steps, OnBeginSalto/OnEndSalto in the jumps, and
    /// OnComplete(state) at the end of jumps, turns, side steps and teleports.</summary>
    static void CharacterClips(Animator a)
    {
        foreach (Personaja.ANIMACIONES s in Enum.GetValues(typeof(Personaja.ANIMACIONES)))
        {
            string n = s.ToString();
            if (n.StartsWith("ANIM_QUIETO")) a.AddState(n, 1f, true);
            else if (n.StartsWith("ANIM_CORRER") || n.StartsWith("ANIM_ANDAR"))
            {
                a.AddState(n, 0.8f, true);
                a.AddEvent(n, 0.2f, "OnPaso");
                a.AddEvent(n, 0.6f, "OnPaso");
            }
            else if (n.StartsWith("ANIM_SALTAR"))
            {
                a.AddState(n, 1f);
                a.AddEvent(n, 0.2f, "OnBeginSalto");
                a.AddEvent(n, 0.85f, "OnEndSalto");
                a.AddEvent(n, 1f, "OnComplete", s);
            }
            else
            {
                float length = n.StartsWith("ANIM_PASITO") ? 0.6f : n.StartsWith("ANIM_PARAR") ? 0.5f : 1f;
                a.AddState(n, length);
                if (n.StartsWith("ANIM_PASITO")) a.AddEvent(n, 0.3f, "OnPaso");
                a.AddEvent(n, length, "OnComplete", s);
            }
        }
        a.Play(Personaja.ANIMACIONES.ANIM_QUIETO_ESPALDAS.ToString());
    }

    // ---- prefabs held by fields ----

    /// <summary>SoundManager with its sources (each holding its clip) on children, blank clips named after the fields,
    /// the mixer, the audio source pool item and the subtitle text.</summary>
    static GameObject SoundManagerPrefab()
    {
        GameObject go = Prefab(null, "SoundManager");
        SoundManager sm = go.AddComponent<SoundManager>();
        sm.masterMixer = new AudioMixer();
        foreach (FieldInfo f in typeof(SoundManager).GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.FieldType == typeof(AudioSource) && f.Name != "prefabAudioSource")
            {
                AudioSource source = Go(f.Name, go.transform).AddComponent<AudioSource>();
                source.clip = Resources.Load<AudioClip>(f.Name);   // the clip each source holds in the inspector
                f.SetValue(sm, source);
            }
            else if (f.FieldType == typeof(AudioClip)) f.SetValue(sm, Resources.Load<AudioClip>(f.Name));
        }
        sm.sonidoFlashBack = new[] { Resources.Load<AudioClip>("sonidoFlashBack") };
        sm.vocesOff = new AudioClip[0];
        sm.prefabAudioSource = Prefab(null, "AudioSource").AddComponent<AudioSource>();
        SetPrivate(sm, "_SonidosObjetos", ObjectSounds());
        SetPrivate(sm, "prefabSubtitle", Prefab(null, "Subtitle", true).AddComponent<TextMeshProUGUI>());
        return go;
    }

    /// <summary>The inspector's table of object sounds: a clip for each note and each audioClipKey of the level.</summary>
    static DiccionarioSonidosObjetos ObjectSounds()
    {
        DiccionarioSonidosObjetos sounds = new DiccionarioSonidosObjetos();
        foreach (string nota in new[] { "do", "re", "mi", "fa", "sol", "la", "si" }) sounds[nota] = Resources.Load<AudioClip>("Sonidos/" + nota);
        foreach (FondoData f in JsonHelper.getJsonArray<FondoData>(Resources.Load<TextAsset>("Levels/dataf").text))
            foreach (string key in Array.ConvertAll(f.objetos, o => o.audioClipKey).Concat(Array.ConvertAll(f.palos, p => p.audioClipKey)).Concat(Array.ConvertAll(f.soundZones, z => z.audioClipKey)))
                if (key != "") sounds[key] = Resources.Load<AudioClip>("Sonidos/" + key);
        return sounds;
    }

    /// <summary>A HUD slot with the ball image child the HUD turns on and off.</summary>
    static GameObject HudBall(string name, string child)
    {
        GameObject go = Prefab(null, name, true);
        ((RectTransform)go.transform).sizeDelta = new Vector2(80f, 80f);
        Picture(child, go.transform);
        return go;
    }

    static CreditsCont Credits(GameObject go)
    {
        CreditsCont credits = go.AddComponent<CreditsCont>();
        credits.container = Ui("Container", go.transform);
        credits.textoScroll = Text("Texto", credits.container.transform, "");
        return credits;
    }

    // ---- UI wiring ----

    /// <summary>A settings row under the one before: its label, left arrow, value text, right arrow; the arrows sit
    /// left and right of the value and click on Left/Right while selected.</summary>
    static TMP_Text Row(Transform parent, string name, string label, UnityAction decrease, UnityAction increase)
    {
        RectTransform row = (RectTransform)Ui(name, parent).transform;
        row.anchoredPosition = new Vector2(0f, -50f * row.GetSiblingIndex());
        Text("txt" + label, row, label);
        Button left = MakeButton("Left", row, "<", decrease);
        left.gameObject.AddComponent<UIButtonLateral>().side = UIButtonLateral.SIDE.LEFT;
        ((RectTransform)left.transform).anchoredPosition = new Vector2(-150f, 0f);
        TMP_Text value = Text("Value", row, "");
        Button right = MakeButton("Right", row, ">", increase);
        right.gameObject.AddComponent<UIButtonLateral>().side = UIButtonLateral.SIDE.RIGHT;
        ((RectTransform)right.transform).anchoredPosition = new Vector2(150f, 0f);
        return value;
    }

    /// <summary>The button hides one panel, shows the other, then selects in it.</summary>
    static void Swap(Button button, UIElement from, UIElement to, UnityAction select)
    {
        button.onClick.AddListener(() => { from.Hide(); to.Show(); select(); });
    }

    /// <summary>A button under the one before it in its panel.</summary>
    static Button MakeButton(string name, Transform parent, string label, UnityAction onClick)
    {
        GameObject go = Ui(name, parent);
        Button b = go.AddComponent<Button>();
        ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 40f);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(0f, -50f * go.transform.GetSiblingIndex());
        Text("txt" + name, go.transform, label);   // the texts key "txt" + name relabels it
        go.AddComponent<Boton>().marca = Ui("MarcaBotones", go.transform);   // hover selects; the selection's marker shows
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static TMP_Text Text(string name, Transform parent, string text)
    {
        TMP_Text t = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static GameObject Picture(string name, Transform parent)
    {
        GameObject go = Ui(name, parent);
        go.AddComponent<Image>();
        go.AddComponent<CanvasGroup>();
        return go;
    }

    static Sprite[] Sprites(string name) =>
        new[] { Resources.Load<Sprite>("Tutorial/" + name + "_1"), Resources.Load<Sprite>("Tutorial/" + name + "_2") };

    // ---- object helpers ----

    static readonly System.Collections.Generic.List<GameObject> pendingRoots = new System.Collections.Generic.List<GameObject>();

    /// <summary>A scene root, built inactive; ActivateRoots wakes the roots in creation order.</summary>
    static GameObject Root(string name, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(false);
        pendingRoots.Add(go);
        return go;
    }

    static void ActivateRoots()
    {
        foreach (GameObject go in pendingRoots.ToArray()) go.SetActive(true);
        pendingRoots.Clear();
    }

    static GameObject Go(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A prefab asset (outside the scene); with a path it is registered for Resources.Load.</summary>
    static GameObject Prefab(string path, bool ui = false) => Prefab(path, path.Substring(path.LastIndexOf('/') + 1), ui);

    static GameObject Prefab(string path, string name, bool ui = false)
    {
        GameObject go = EngineLoop.MarkPrefab(ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name));
        if (path != null) Resources.Register(path, go);
        return go;
    }

    static void SetPrivate(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
