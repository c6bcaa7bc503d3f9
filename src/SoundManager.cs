/*
 * Drives all of the game's audio from one persistent singleton: music and ambience loops,
 * footsteps and object effects, breathing and Shepard layers, heartbeat sequences, and narrated
 * voice lines with subtitles. Most methods are static and reach the scene through the static
 * instance, so Awake must have run before they are called. Gameplay code reports events such as
 * steps, jumps, buttons, doors, puzzles and position changes, and each method maps the event code
 * to a clip and a source. Short sounds borrow AudioSources from a pool that getAudioSource fills
 * and returnAudioSource refills. Long fades and delayed chains are DOTween tweens kept in static
 * fields, so ResetAll can kill them before it stops the sources and empties the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrireTec.Events;
using BrireTec.Textos;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Most static methods dereference it, so calling them before any
    /// SoundManager has woken throws a NullReferenceException.
    /// </summary>
    public static SoundManager instance;

    [Header("Diccionario Sonidos Objetos")] [SerializeField] private DiccionarioSonidosObjetos _SonidosObjetos;

    /// <summary>
    /// Returns null instead of throwing when no manager exists yet, so callers can test the result
    /// before using the dictionary.
    /// </summary>
    public static DiccionarioSonidosObjetos SonidosObjetos
    {
        get
        {
            if (!instance)
            {
                return null;
            }

            return instance._SonidosObjetos;
        }
    }

    [Header("Master mixer")] public AudioMixer masterMixer;

    [Header("MusicaMenu")] public AudioClip musicaMenu;
    public AudioClip loop1;
    public AudioClip loop1b;
    public AudioClip puzzle1;
    public AudioClip acLoopCaras;
    public AudioClip acLoopNotasMusicales;
    public AudioClip acLoopTeletransporte;
    public AudioClip acLoopFinal;
    /// <summary>
    /// Loops 2, 3, 4 and 10 stop this source and return it to the pool before taking a new one, so
    /// at most one of them plays through this field at a time. Loop 1 also puts its main track
    /// here.
    /// </summary>
    static AudioSource audioSourceLoop1;
    /// <summary>
    /// Second layer of loop 1. It starts silent and is faded in by the first LUCES group trigger.
    /// </summary>
    static AudioSource audioSourceLoop1b;


    [Header("Subtitulos")] [SerializeField]
    private TMP_Text prefabSubtitle;

    [SerializeField] public AudioClip[] vocesOff;
    /// <summary>
    /// Subtitle object now on screen, or null. PlayVoiceOff, CancelCurrentVoiceOff and ResetAll
    /// destroy it before replacing or clearing it.
    /// </summary>
    [HideInInspector] public TMP_Text text;

    [Header("FlashBack")] [SerializeField] public AudioClip[] sonidoFlashBack;
    /// <summary>
    /// Pooled source borrowed by ShowFlashBack and handed back to the pool when StopFlashBack's
    /// fade ends.
    /// </summary>
    static AudioSource asFlashBack = null;

    [Header("FX")] public AudioClip sonidoPasosEscenarioAbierto;
    public AudioClip sonidoPasosEscenarioCerrado;
    public AudioClip sonidoCogerItem;
    public AudioClip sonidoLoopBolaAzul;
    public AudioClip sonidoColocarBolaAzulPuzzle;
    public AudioClip sonidoPuzzleAciertaPosicion;
    public AudioClip sonidoPuzzleWin;
    public AudioClip sonidoBotonInterruptorOn;
    public AudioClip sonidoBotonInterruptorOff;
    public AudioClip sonidoBotonInterruptorOff2;
    public AudioClip sonidoBotonLuzOn;
    public AudioClip sonidoBotonLuzOff;
    public AudioClip sonidoSecuencia1;
    public AudioClip sonidoSecuencia2;
    public AudioClip sonidoSecuencia3;
    public AudioClip sonidoSecuenciaFallo;
    public AudioClip sonidoPuertaMaderaOpen;
    public AudioClip sonidoPuertaMaderaClose;
    public AudioClip sonidoPuertaGiroOpen;
    public AudioClip sonidoPuertaGiroClose;
    public AudioClip sonidoIniciaSalto1;
    public AudioClip sonidoGiroEscenario;
    public AudioClip sonidoGiroAro;
    public AudioClip sonidoGroupTrigger1;
    public AudioClip sonidoLatido160;
    public AudioClip sonidoLatido120;
    public AudioClip sonidoLatido90;
    public AudioClip sonidoLatido60;
    public AudioClip sonidoMurmullos;
    public AudioClip sonidoPulsarTiles;
    public AudioClip sonidoWire;
    public AudioClip sonidoTeleEntrar;
    public AudioClip sonidoTeleSalir;
    public AudioClip sonidoAparecerEscenarios;
    public AudioClip sonidoNeon1;
    public AudioClip sonidoNeon2;


    [Header("SourceMusica")] public AudioSource sourceMusica;
    [Header("SourceMusicaInGame")] public AudioSource sourceMusicaInGame;
    [Header("SourceEfectos")] public AudioSource sourceEfectos;
    public AudioSource sourceLatidos;
    public AudioSource sourceRespirar;
    public AudioSource sourceVocesOff;

    [Header("SourceShepard")] public AudioSource sourceShepardStatic;
    public AudioSource sourceShepardLoop;

    /// <summary>
    /// Template cloned whenever the free list is empty. Clones are parented under poolParent.
    /// </summary>
    [Header("Pool")] [SerializeField] public AudioSource prefabAudioSource;
    /// <summary>
    /// Created in Awake as a child of this object. ResetAll destroys every child to empty the pool.
    /// </summary>
    static GameObject poolParent;
    /// <summary>
    /// Returned, deactivated sources ready for reuse. getAudioSource only instantiates a new one
    /// when this list is empty.
    /// </summary>
    static List<AudioSource> poolAvailableAudioSources;

    /// <summary>
    /// Set by InitGame and cleared by ResetAll. Update returns at once while it is false.
    /// </summary>
    private static bool isGameStarted = false;
    /// <summary>
    /// Last status passed to OnWalk, with 0 for stopped and 1 for walking. The breathing cycle
    /// reads it to decide whether to start another round.
    /// </summary>
    private static int walkStatus = 0;
    /// <summary>
    /// Lets the scene 12 trigger in UpdatePersonEscenayPos fire only once between resets.
    /// </summary>
    private static bool needPlayVoice6 = true;

    /// <summary>
    /// Records which LUCES group has fired while loop 1 is in state 1. Once both flags are set,
    /// loop 1 fades out.
    /// </summary>
    private static bool GroupTriggerLuces1 = false;
    private static bool GroupTriggerLuces2 = false;

    /// <summary>
    /// Keeps OnWalk from restarting or fading the Shepard loop again when it receives the same
    /// status twice in a row.
    /// </summary>
    private static bool shepardLoopPlaying = false;

    /// <summary>
    /// Returns the manager to its first state. Tweens are killed before the sources are stopped, so
    /// fade callbacks that call Stop or returnAudioSource cannot fire later on a reset or reused
    /// source. It needs instance and poolParent to exist, which is why Awake builds the pool before
    /// calling it.
    /// </summary>
    public static void ResetAll()
    {
        Debug.LogWarning("SoundManager - ResetAll");

        if (initTween != null)
        {
            initTween.Kill();
            initTween = null;
        }
        CancelVoiceOff26Repeat(false);
        CancelVoiceOff40Repeat(false);

        currentFondoData = null;
        idEscenario = -1;
        idFondo = "-1";
        personajeZ = 0;
        personajeDireccion = Personaja.POSICION.FRENTE;

        isGameStarted = false;
        walkStatus = 0;
        needPlayVoice6 = true;
        GroupTriggerLuces1 = false;
        GroupTriggerLuces2 = false;
        shepardLoopPlaying = false;

        loop1State = 0;
        loopCaras = false;
        loopNotasMusicales = false;
        loopTeletransporte = false;

        // Ends both heartbeat coroutines, which would otherwise keep playing through
        // sourceLatidos.
        instance.StopAllCoroutines();


        if (audioSourceLoop1)
        {
            audioSourceLoop1.DOKill();
        }

        if (audioSourceLoop1b)
        {
            audioSourceLoop1b.DOKill();
        }

        if (asFlashBack)
        {
            asFlashBack.DOKill();
        }

        if (instance.sourceShepardStatic)
        {
            instance.sourceShepardStatic.DOKill();
        }

        if (instance.sourceMusica)
        {
            instance.sourceMusica.DOKill();
        }

        if (instance.sourceRespirar)
        {
            instance.sourceRespirar.DOKill();
        }

        if (instance.sourceShepardLoop)
        {
            instance.sourceShepardLoop.DOKill();
        }

        if (audioSourceLoop1)
        {
            audioSourceLoop1.Stop();
        }

        if (audioSourceLoop1b)
        {
            audioSourceLoop1b.Stop();
        }

        if (instance.sourceEfectos)
        {
            instance.sourceEfectos.Stop();
        }

        if (instance.sourceLatidos)
        {
            instance.sourceLatidos.Stop();
        }

        if (instance.sourceMusica)
        {
            instance.sourceMusica.Stop();
        }

        if (instance.sourceRespirar)
        {
            instance.sourceRespirar.Stop();
        }

        if (instance.sourceShepardStatic)
        {
            instance.sourceShepardStatic.Stop();
        }

        if (instance.sourceVocesOff)
        {
            instance.sourceVocesOff.Stop();
        }

        if (instance.sourceShepardLoop)
        {
            instance.sourceShepardLoop.Stop();
        }

        // DestroyImmediate removes the subtitle within this call, so no fade or callback on it
        // outlives the reset.
        if (instance.text != null)
        {
            instance.text.DOKill();
            DestroyImmediate(instance.text.gameObject);
        }

        // Drops the pending subtitle fade-out, whose callback would otherwise touch the destroyed
        // text.
        if (instance.delayCallPlayVoiceOff != null)
        {
            instance.delayCallPlayVoiceOff.Kill();
            instance.delayCallPlayVoiceOff = null;
        }

        instance._keepLatidos = false;

        // Every pooled child is deactivated and destroyed, whether it is in use or free. Destroy
        // takes effect at the end of the frame. The free list is then cleared so it never hands
        // out a destroyed source, and later requests instantiate fresh ones.
        foreach (Transform t in poolParent.transform)
        {
            t.gameObject.SetActive(false);
            Destroy(t.gameObject);
        }

        poolAvailableAudioSources.Clear();
    }

    /// <summary>
    /// Keeps one manager across scene loads. A later copy destroys its own GameObject at once and
    /// returns before it can touch the static state.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }

        // The pool must exist before ResetAll runs, because ResetAll walks poolParent's children
        // and clears the free list.
        poolAvailableAudioSources = new List<AudioSource>();
        poolParent = new GameObject("Pool");
        poolParent.transform.SetParent(transform, false);

        DontDestroyOnLoad(gameObject);
        ResetAll();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isGameStarted) return;
    }

    public static void PlayEffect(AudioClip clip)
    {
        // Plays on the shared effects source at full source volume. One-shots started here can
        // overlap each other.
        instance.sourceEfectos.volume = 1;
        instance.sourceEfectos.PlayOneShot(clip);
    }

    /// <summary>
    /// Turning the music on restarts the menu clip from the start at 0.7 volume, looping. Turning
    /// it off fades over 10 s and then stops, so the music keeps fading during that time.
    /// </summary>
    public static void SetMenuMusic(bool state)
    {
        if (state)
        {
            // A fade-out still running from turning it off would stop the music again.
            DOTween.Kill(instance.sourceMusica);
            instance.sourceMusica.clip = instance.musicaMenu;
            instance.sourceMusica.volume = 0.7f;
            instance.sourceMusica.Play();
            instance.sourceMusica.loop = true;
        }
        else
        {
            instance.sourceMusica.DOFade(0, 10f).OnComplete(() => { instance.sourceMusica.Stop(); });
        }
    }

    /// <summary>
    /// Turning it on starts silent and fades to full over 5 s. Turning it off fades over 3 s and
    /// then stops the source.
    /// </summary>
    public static void SetShepard(bool state)
    {
        if (state)
        {
            instance.sourceShepardStatic.volume = 0;
            instance.sourceShepardStatic.Play();
            instance.sourceShepardStatic.loop = true;
            instance.sourceShepardStatic.DOFade(1, 5f);
        }
        else
        {
            instance.sourceShepardStatic.DOFade(0, 3f).OnComplete(() => { instance.sourceShepardStatic.Stop(); });
        }
    }

    /// <summary>
    /// Picks the step clip from the background's resonance: open, or closed for any other value. It
    /// plays the clip on a borrowed 2D source at a random volume of 0.8–1 and a random pitch of
    /// 1–1.3, so repeated steps differ. The source goes back to the pool clip.length seconds later.
    /// </summary>
    public static void OnPaso(int idEscenario, FondoData data, Personaja.STEP_TYPE step)
    {
        AudioClip clip = null;

        if (data.resonance == FondoData.HALL_RESONANCE.open)
        {
            clip = instance.sonidoPasosEscenarioAbierto;
        }
        else
        {
            clip = instance.sonidoPasosEscenarioCerrado;
        }

        if (clip != null)
        {
            AudioSource asPaso = getAudioSource2D();
            asPaso.PlayOneShot(clip, Random.Range(0.8f, 1f));
            asPaso.pitch = Random.Range(1f, 1.3f);
            DOVirtual.DelayedCall(clip.length, () => { returnAudioSource(asPaso); });
        }
    }

    /// <summary>
    /// Any turn cancels breathing. A whole-scene turn also reports the walk as stopped, which fades
    /// out the Shepard loop, before it plays the turn effect.
    /// </summary>
    public static void OnGiro(int sentido, bool isEscenario = false)
    {
        StopRespirar();

        if (isEscenario)
        {
            OnWalk(0);

            instance.sourceEfectos.PlayOneShot(instance.sonidoGiroEscenario);
        }
    }

    /// <summary>
    /// Always plays the ring-turn effect on the shared effects source, whatever the arguments are.
    /// </summary>
    public static void OnGiroAro(int sentido, bool isEscenario = false)
    {
        instance.sourceEfectos.PlayOneShot(instance.sonidoGiroAro);
    }

    public static void StartGame()
    {
    }

    /// <summary>
    /// Maps status codes to clips: 0 sonidoBotonLuzOff, 1 sonidoBotonLuzOn, 2
    /// sonidoPuzzleAciertaPosicion, 3 sonidoPuzzleWin. Status 4 picks by extra: 0
    /// sonidoSecuenciaFallo, 1 to 3 sonidoSecuencia1 to 3. Any other status or extra plays nothing.
    /// </summary>
    public static void OnSecuencia(int status, int extra = 0)
    {
        if (status == 0)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoBotonLuzOff);
        }
        else if (status == 1)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoBotonLuzOn, 1f);
        }
        else if (status == 2)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoPuzzleAciertaPosicion, 1f);
        }
        else if (status == 3)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoPuzzleWin, 1f);
        }
        else if (status == 4)
        {
            if (extra == 0)
            {
                instance.sourceEfectos.PlayOneShot(instance.sonidoSecuenciaFallo, 1f);
            }
            else if (extra == 1)
            {
                instance.sourceEfectos.PlayOneShot(instance.sonidoSecuencia1, 1f);
            }
            else if (extra == 2)
            {
                instance.sourceEfectos.PlayOneShot(instance.sonidoSecuencia2, 1f);
            }
            else if (extra == 3)
            {
                instance.sourceEfectos.PlayOneShot(instance.sonidoSecuencia3, 1f);
            }
        }
    }

    /// <summary>
    /// Marks the game as started and starts the heartbeat when the character's scene is 6 or lower.
    /// In scenes 2 or lower, while userGameData.tutoAndar is false, it plays voice 1, waits its
    /// length plus 0.5 s, plays voice 2, waits that length too, and then asks the character to
    /// check the move tutorial. initTween always holds whichever step is still pending, so ResetAll
    /// can stop the chain at any stage.
    /// </summary>
    public static void InitGame()
    {
        isGameStarted = true;
        if (Escenario.instance.GetIdEscenarioPersonaja() <= 6)
        {
            instance.PlayHeartBeat();
        }

        if (Escenario.instance.GetIdEscenarioPersonaja() <= 2 &&
            !MainController.instance.userGameData.tutoAndar)
        {
            float delayVoiceOff = PlayVoiceOff(1);
            initTween = DOVirtual.DelayedCall(delayVoiceOff, () =>
            {
                initTween = DOVirtual.DelayedCall(0.5f, () =>
                {
                    float delayVoiceOff2 = PlayVoiceOff(2);
                    initTween = DOVirtual.DelayedCall(delayVoiceOff2, () =>
                    {
                        Escenario.instance.personaja.CheckTuto(TutorialBase.TUTO_AVANZAR_RETROCEDER);
                        initTween = null;
                    });
                });
            });
        }
    }

    /// <summary>
    /// A 2D source has spatialBlend 0 and ignores position. A 3D source has spatialBlend 1 and is
    /// placed with Update3DSound.
    /// </summary>
    public static AudioSource getAudioSource2D()
    {
        return getAudioSource(0);
    }

    public static AudioSource getAudioSource3D()
    {
        return getAudioSource(1.0f);
    }

    /// <summary>
    /// Reuses a free source if one exists, or else clones the prefab under poolParent. Either way
    /// the source is activated and reset, so callers get one with no clip, loop on, and pitch and
    /// volume at 1. The source stays out of the free list until returnAudioSource is called, or
    /// until ResetAll destroys the pool.
    /// </summary>
    protected static AudioSource getAudioSource(float spatial_blend)
    {
        AudioSource poolItem = null;
        if (poolAvailableAudioSources.Count == 0)
        {
            poolItem = Instantiate(instance.prefabAudioSource);
            poolItem.transform.SetParent(poolParent.transform, false);
            poolItem.gameObject.SetActive(true);
        }
        else
        {
            poolItem = poolAvailableAudioSources.RemoveAndGet(0);
            poolItem.gameObject.SetActive(true);
        }
        
        resetAudioSource(poolItem);
        poolItem.spatialBlend = spatial_blend;
        poolItem.volume = 1;

        if (!poolItem.gameObject.activeInHierarchy)
        {
            poolItem.gameObject.SetActive(true);
        }

        if (!poolItem.enabled)
        {
            poolItem.enabled = true;
        }

        return poolItem;
    }

    /// <summary>
    /// Ignores null. Deactivation marks a source as pooled, and OnButtonPressed relies on that to
    /// detect a source it no longer owns. Returning the same source twice adds it to the free list
    /// twice.
    /// </summary>
    public static void returnAudioSource(AudioSource poolItem)
    {
        if (poolItem == null) return;

        poolItem.gameObject.SetActive(false);
        poolAvailableAudioSources.Add(poolItem);
    }

    /// <summary>
    /// Sets loop to true. PlayOneShot ignores loop, but a source given a clip and started with
    /// Play() loops unless the caller changes it.
    /// </summary>
    protected static void resetAudioSource(AudioSource audioSource)
    {
        audioSource.pitch = 1;
        audioSource.volume = 1;
        audioSource.clip = null;
        audioSource.loop = true;
        audioSource.panStereo = 0;
        audioSource.spatialBlend = 0;
        audioSource.reverbZoneMix = 0;
        audioSource.dopplerLevel = 0;
        audioSource.spread = 0;
    }

    /// <summary>
    /// Places a 3D source relative to the character. Only the sign of x matters, and offsetX shifts
    /// the sound by 0, 2.5 or 5 units depending on which side of centre the character stands.
    /// Example: with the character at x &lt; 0 and the object at x &gt; 0, offsetX is 5; with the
    /// character at x &gt; 0 it is 0. Depth is (z - GlobalZ) * 5 + 5, so z = 1.2 with GlobalZ = 1
    /// gives 6, and the height is always -2.5.
    /// </summary>
    public static void Update3DSound(AudioSource audioSource, float x, float z)
    {
        if (audioSource == null) return;
        float offsetX = 0;

        if (Escenario.instance.personaja.transform.position.x < 0)
        {
            if (x < 0) offsetX = 0;
            else if (x == 0) offsetX = 2.5f;
            else if (x >= 0) offsetX = 5f;
        }
        else
        {
            if (Escenario.instance.personaja.transform.position.x > 0)
            {
                if (x < 0) offsetX = -5f;
                else if (x == 0) offsetX = -2.5f;
                else if (x >= 0) offsetX = 0;
            }
            else
            {
                if (Escenario.instance.personaja.transform.position.x == 0)
                {
                    if (x < 0) offsetX = -2.5f;
                    else if (x == 0) offsetX = 0f;
                    else if (x > 0) offsetX = 2.5f;
                }
            }
        }

        audioSource.transform.position = new Vector3(offsetX, -2.5f, (z - Escenario.instance.personaja.GlobalZ) * 5 + 5);
    }

    /// <summary>
    /// Last background, scene id, depth and facing stored by UpdatePersonEscenayPos. OnSalto and
    /// the heartbeat coroutine read these values.
    /// </summary>
    static FondoData currentFondoData;
    static int idEscenario;
    static string idFondo;
    static float personajeZ;
    static Personaja.POSICION personajeDireccion;
    /// <summary>
    /// 0 before loop 1 starts, 1 while it plays, and 2 once both LUCES groups have fired and it
    /// fades out. Only ResetAll sets it back to 0.
    /// </summary>
    static int loop1State;

    /// <summary>
    /// Stores the latest position and starts or stops background loops by scene range. Each loop
    /// starts inside one range and stops only outside a range that is one scene wider on each side.
    /// For caras, the loop starts in 28–34 and stops at 35 or above or below 27, so stepping back
    /// to 27 keeps it playing and 26 stops it. Notas uses 38–72 and stops at 73 or above or below
    /// 37. Teletransporte uses 82–125 and stops at 126 or above or below 81.
    /// </summary>
    public static void UpdatePersonEscenayPos(int idEscenario, FondoData data)
    {
        SoundManager.idEscenario = idEscenario;
        idFondo = data.id;
        personajeZ = Escenario.instance.personaja.ZenEscenario;
        personajeDireccion = Escenario.instance.personaja.Posicion;

        currentFondoData = data;

        // Reaching scene 12 past half depth schedules loop 1 for 0.5 s later. The delayed check of
        // loop1State avoids starting it twice if scene 13 started it in the meantime.
        if (idEscenario == 12 && personajeZ >= 0.5f && needPlayVoice6)
        {
            needPlayVoice6 = false;

            DOVirtual.DelayedCall(0.5f, () =>
            {
                if (loop1State == 0)
                {
                    loop1State = 1;
                    PlayLoop(1);
                }
            });
        }


        // Scene 13 past half depth starts loop 1 at once if it is still off.
        if (loop1State == 0 && idEscenario == 13 && personajeZ >= 0.5f)
        {
            loop1State = 1;
            PlayLoop(1);
        }

        if (!loopCaras && idEscenario >= 28 && idEscenario <= 34)
        {
            loopCaras = true;
            PlayLoop(2);
        }

        if (loopCaras)
        {
            if (idEscenario >= 35 || idEscenario < 27)
            {
                StopLoop(2);
            }
        }


        if (!loopNotasMusicales && idEscenario >= 38 && idEscenario <= 72)
        {
            loopNotasMusicales = true;
            PlayLoop(3);
        }

        if (loopNotasMusicales)
        {
            if (idEscenario >= 73 || idEscenario < 37)
            {
                StopLoop(3);
            }
        }

        if (!loopTeletransporte && idEscenario >= 82 && idEscenario <= 125)
        {
            loopTeletransporte = true;
            PlayLoop(4);
        }

        if (loopTeletransporte)
        {
            if (idEscenario >= 126 || idEscenario < 81)
            {
                StopLoop(4);
            }
        }

        // The final loop starts from scene 161 once depth reaches 0.3 and stops when the character
        // goes back below 161. loopFinal itself is set inside PlayLoop(10).
        if (!loopFinal)
        {
            if (idEscenario >= 161 && personajeZ >= 0.3f)
            {
                PlayLoop(10);
            }
        }

        if (loopFinal)
        {
            if (idEscenario < 161)
            {
                StopLoop(10);
            }
        }
    }

    public static void OnZoom(int idEscenario)
    {
    }

    /// <summary>
    /// Status 1 plays the jump start. Status 2 reuses the footstep with the stored background for
    /// each landing, so UpdatePersonEscenayPos must have run first. Statuses 0 and 3 play nothing.
    /// </summary>
    public static void OnSalto(int status)
    {
        if (status == 0)
        {
        }
        else if (status == 1) //inicio salto, 
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoIniciaSalto1);
        }
        else if (status == 2) //en movimiento, cada vez que toca el suelo 
        {
            OnPaso(idEscenario, currentFondoData, Personaja.STEP_TYPE.FORWARD);
        }
        else if (status == 3)
        {
        }
    }

    /// <summary>
    /// Keeps using the button's own 3D source while it is active. An inactive source has gone back
    /// to the pool, so a fresh one is borrowed and stored on the button. The borrowed source is not
    /// returned here. INTERRUPTOR and INTERRUPTOR_LUZ use their own on and off clips. BOTON plays
    /// sonidoBotonInterruptorOff2 when switching on and sonidoBotonInterruptorOff when switching
    /// off.
    /// </summary>
    public static void OnButtonPressed(ObjetoBoton boton, bool seEnciende)
    {
        if (boton.audioSource == null || !boton.audioSource.gameObject.activeInHierarchy)
        {
            boton.audioSource = getAudioSource3D();
        }

        boton.audioSource.volume = 1;

        if (boton.Data.tipo == BotonData.TIPO.INTERRUPTOR)
        {
            if (seEnciende)
            {
                boton.audioSource.PlayOneShot(instance.sonidoBotonInterruptorOn);
            }
            else
            {
                boton.audioSource.PlayOneShot(instance.sonidoBotonInterruptorOff);
            }
        }
        else if (boton.Data.tipo == BotonData.TIPO.INTERRUPTOR_LUZ)
        {
            if (seEnciende)
            {
                boton.audioSource.PlayOneShot(instance.sonidoBotonLuzOn);
            }
            else
            {
                boton.audioSource.PlayOneShot(instance.sonidoBotonLuzOff);
            }
        }
        else if (boton.Data.tipo == BotonData.TIPO.BOTON)
        {
            if (seEnciende)
            {
                boton.audioSource.PlayOneShot(instance.sonidoBotonInterruptorOff2);
            }
            else
            {
                boton.audioSource.PlayOneShot(instance.sonidoBotonInterruptorOff);
            }
        }
    }

    /// <summary>
    /// Expects the door to own an audioSource already. ROTACION and LADOS share the same opening
    /// clip. ESCALA calls Stop on the source before it plays sonidoPuertaGiroOpen.
    /// </summary>
    public static void OnOpenDoor(ObjetoPuerta puerta, bool firstTime)
    {
        puerta.audioSource.volume = 1;

        if (puerta.Data.cierre == PuertaData.CIERRE.ROTACION)
        {
            puerta.audioSource.PlayOneShot(instance.sonidoPuertaMaderaOpen);
        }
        else if (puerta.Data.cierre == PuertaData.CIERRE.LADOS)
        {
            puerta.audioSource.PlayOneShot(instance.sonidoPuertaMaderaOpen);
        }
        else if (puerta.Data.cierre == PuertaData.CIERRE.ESCALA)
        {
            puerta.audioSource.Stop();
            puerta.audioSource.PlayOneShot(instance.sonidoPuertaGiroOpen);
        }
    }

    /// <summary>
    /// Only ROTACION and ESCALA have a closing sound. LADOS and any other type stay silent.
    /// </summary>
    public static void OnCloseDoor(ObjetoPuerta puerta)
    {
        puerta.audioSource.volume = 1;

        if (puerta.Data.cierre == PuertaData.CIERRE.ROTACION)
        {
            puerta.audioSource.PlayOneShot(instance.sonidoPuertaMaderaClose);
        }
        else if (puerta.Data.cierre == PuertaData.CIERRE.ESCALA)
        {
            puerta.audioSource.Stop();
            puerta.audioSource.PlayOneShot(instance.sonidoPuertaGiroClose);
        }
    }

    public static void OnWalk(int status)
    {
        walkStatus = status;

        // The pitch is positive when facing ESPALDAS and negative otherwise. Unity plays a clip
        // backwards at negative pitch, so the Shepard loop runs in the opposite direction.
        if (Escenario.instance.personaja.Posicion == Personaja.POSICION.ESPALDAS)
        {
            instance.sourceShepardLoop.pitch = 0.35f;
        }
        else
        {
            instance.sourceShepardLoop.pitch = -0.35f;
        }

        if (status == 0)
        {
            StopRespirar();

            // The pending fade-in is killed first, so it cannot raise the volume again during the
            // 1 s fade-out.
            if (shepardLoopPlaying)
            {
                shepardLoopPlaying = false;
                instance.sourceShepardLoop.DOKill();
                instance.sourceShepardLoop.DOFade(0, 1f).OnComplete(() => { instance.sourceShepardLoop.Stop(); });
            }
        }
        else if (status == 1)
        {
            StartRespirar();

            if (!shepardLoopPlaying)
            {
                instance.sourceShepardLoop.DOKill();

                shepardLoopPlaying = true;
                instance.sourceShepardLoop.volume = 0;
                instance.sourceShepardLoop.Play();
                // The fade-in waits 1.5 s and then lasts 3 s. A stop during the wait kills it
                // before the volume ever rises.
                instance.sourceShepardLoop.DOFade(1, 3f).SetDelay(1.5f);
            }
        }
    }

    /// <summary>
    /// A group only counts while loop1State is 1, and only once. The first group to fire fades the
    /// loop1b layer in over 2 s. The second sets state 2 and fades both layers out over 2 s, then
    /// returns them to the pool. The trigger effect plays on every call, whatever the state.
    /// </summary>
    public static void OnGroupTriggered(string groupId)
    {
        if (groupId == "LUCES_1")
        {
            if (loop1State == 1 && !GroupTriggerLuces1)
            {
                GroupTriggerLuces1 = true;
                if (!GroupTriggerLuces2)
                {
                    audioSourceLoop1b.DOFade(1, 2);
                }
                else if (GroupTriggerLuces1 && GroupTriggerLuces2)
                {
                    loop1State = 2;
                    audioSourceLoop1.DOFade(0, 2).OnComplete(() =>
                    {
                        audioSourceLoop1.Stop();
                        returnAudioSource(audioSourceLoop1);
                        audioSourceLoop1 = null;
                    });
                    audioSourceLoop1b.DOFade(0, 2).OnComplete(() =>
                    {
                        audioSourceLoop1b.Stop();
                        returnAudioSource(audioSourceLoop1b);
                    });
                }
            }

            instance.sourceEfectos.PlayOneShot(instance.sonidoGroupTrigger1);
        }
        else if (groupId == "LUCES_2")
        {
            if (loop1State == 1 && !GroupTriggerLuces2)
            {
                GroupTriggerLuces2 = true;
                if (!GroupTriggerLuces1)
                {
                    audioSourceLoop1b.DOFade(1, 2);
                }
                else if (GroupTriggerLuces1 && GroupTriggerLuces2)
                {
                    loop1State = 2;
                    audioSourceLoop1.DOFade(0, 2).OnComplete(() =>
                    {
                        audioSourceLoop1.Stop();
                        returnAudioSource(audioSourceLoop1);
                        audioSourceLoop1 = null;
                    });
                    audioSourceLoop1b.DOFade(0, 2).OnComplete(() =>
                    {
                        audioSourceLoop1b.Stop();
                        returnAudioSource(audioSourceLoop1b);
                    });
                }
            }

            instance.sourceEfectos.PlayOneShot(instance.sonidoGroupTrigger1);
        }
    }

    /// <summary>
    /// One breathing cycle: wait 5–10 s, start playing and fade in over 1 s, hold for 2–4 s, then
    /// fade out through StopRespirar. Its callback starts another cycle only if walkStatus is still
    /// 1. The DOKill at the start makes a new call replace any fade already running on the source.
    /// </summary>
    static void StartRespirar()
    {
        instance.sourceRespirar.DOKill();

        instance.sourceRespirar.DOFade(1, 1f).SetDelay(Random.Range(5f, 10)).OnStart(() => { instance.sourceRespirar.Play(); }).OnComplete(() =>
        {
            float idle = Random.Range(2f, 4);
            DOVirtual.DelayedCall(idle, () =>
            {
                StopRespirar(() =>
                {
                    if (walkStatus == 1) StartRespirar();
                });
            });
        });
    }

    /// <summary>
    /// Kills running fades, fades to 0 over 2 s, then stops the source and calls onComplete.
    /// Because the kill does not complete the old tween, the callback passed to an earlier
    /// StopRespirar never runs.
    /// </summary>
    static void StopRespirar(UnityEngine.Events.UnityAction onComplete = null)
    {
        instance.sourceRespirar.DOKill();
        instance.sourceRespirar.DOFade(0, 2f).OnComplete(() =>
        {
            instance.sourceRespirar.volume = 0;
            instance.sourceRespirar.Stop();
            onComplete?.Invoke();
        });
    }

    /// <summary>
    /// Status codes understood by OnPuzzle. OnPuzzle also accepts 5, which has no constant here.
    /// </summary>
    public static class TipoEventosPuzzle
    {
        public const int Puzzle_2_Entrar = 0;
        public const int Puzzle_Salir = 1;
        public const int Puzzle_Resuelto = 2;
        public const int Puzzle_2_Movimiento = 3;
        public const int Bola_Colocada = 4;
    }

    /// <summary>
    /// Entering puzzle 2 kills any music fade, switches sourceMusica to puzzle1 and fades it in
    /// over 2 s. Leaving fades out over 2 s. Solving plays the win effect and fades out over 1 s.
    /// Both fade-outs leave the source playing at volume 0.
    /// </summary>
    public static void OnPuzzle(int status)
    {
        if (status == TipoEventosPuzzle.Puzzle_2_Entrar)
        {
            if (DG.Tweening.DOTween.IsTweening(instance.sourceMusica))
            {
                DG.Tweening.DOTween.Kill(instance.sourceMusica);
            }

            instance.sourceMusica.clip = instance.puzzle1;
            instance.sourceMusica.volume = 0;
            instance.sourceMusica.loop = true;
            instance.sourceMusica.Play();
            instance.sourceMusica.DOFade(1, 2f);
        }
        else if (status == TipoEventosPuzzle.Puzzle_Salir)
        {
            instance.sourceMusica.DOFade(0, 2f);
        }
        else if (status == TipoEventosPuzzle.Puzzle_Resuelto)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoPuzzleWin);
            instance.sourceMusica.DOFade(0, 1);
        }
        else if (status == TipoEventosPuzzle.Puzzle_2_Movimiento)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoPuzzleAciertaPosicion);
        }
        else if (status == TipoEventosPuzzle.Bola_Colocada)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoColocarBolaAzulPuzzle);
        }
        else if (status == 5)
        {
            instance.sourceEfectos.PlayOneShot(instance.sonidoWire);
        }
    }

    /// <summary>
    /// Status 0 loops sonidoLoopBolaAzul on the ball's existing source and needs that source to be
    /// set already. Statuses 1 and 2 stop the source, return it to the pool and clear the
    /// reference. Status 2 also plays the pick-up effect.
    /// </summary>
    public static void OnBola(int status, ObjetoPaloBola bola)
    {
        if (status == 0)
        {
            if (bola != null)
            {
                if (bola.audioSource != null)
                {
                    bola.audioSource.clip = instance.sonidoLoopBolaAzul;
                    bola.audioSource.volume = 1;
                    bola.audioSource.loop = true;
                    bola.audioSource.Play();
                }
            }
        }
        else if (status == 1)
        {
            if (bola != null)
            {
                if (bola.audioSource != null)
                {
                    bola.audioSource.Stop();
                    returnAudioSource(bola.audioSource);
                    bola.audioSource = null;
                }
            }
        }
        else if (status == 2)
        {
            if (bola != null)
            {
                if (bola.audioSource != null)
                {
                    bola.audioSource.Stop();
                    returnAudioSource(bola.audioSource);
                    bola.audioSource = null;
                }
            }

            instance.sourceEfectos.PlayOneShot(instance.sonidoCogerItem);
        }
    }

    #region VocesOff

    /// <summary>
    /// Pending timer that fades out the current subtitle after its voice ends. It is killed when
    /// another voice starts or the current one is cancelled.
    /// </summary>
    protected Tween delayCallPlayVoiceOff;

    /// <summary>
    /// Number of recorded variants for each voice, indexed by voice - 1. A voice outside 1–40 makes
    /// PlayVoiceOff throw IndexOutOfRangeException.
    /// </summary>
    public static int[] nVoices = new int[40]
    {
        1, //1
        1, //2
        1, //3
        1, //4
        2, //5
        2, //6
        2, //7
        2, //8
        2, //9
        1, //10
        1, //11
        1, //12
        1, //13
        1, //14
        1, //15
        1, //16
        1, //17
        1, //18
        1, //19
        1, //20
        1, //21
        1, //22
        1, //23
        1, //24
        1, //25
        2, //26
        1, //27
        1, //28
        1, //29
        1, //30
        1, //31
        1, //32
        1, //33
        1, //34
        1, //35
        1, //36
        1, //37
        1, //38
        1, //39
        1, //40
    };

    /// <summary>
    /// Loads the voice clip from Resources and its subtitle from the key "subtitle_" plus the voice
    /// number. The subtitle fades in over 0.2 s before the voice plays. After the clip's length the
    /// subtitle fades out and is destroyed, and the clip is unloaded. The return value is the clip
    /// length, which callers use as a wait, so the 0.2 s fade-in is not included. Starting a voice
    /// destroys the previous subtitle and its pending fade-out, but does not stop voice audio that
    /// is already playing.
    /// </summary>
    public static float PlayVoiceOff(int voice, bool force = false)
    {
        instance.sourceVocesOff.volume = 1;

        // These voices freeze the character and disable its buttons. Each chain they start below
        // ends with Escenario.instance.EnableGame().
        if (voice == 14 ||
            voice == 18 ||
            voice == 23 ||
            voice == 29 ||
            voice == 34)
        {
            Escenario.instance.personaja.Quieto(true);
            Escenario.instance.personaja.DisableButtons();
        }

        // The listed voices set both SFX1 and LOWPASS to 1, and every other voice sets both to
        // -80, so each voice overrides whatever the previous one left.
        if (voice == 14 ||
            voice == 15 ||
            voice == 16 ||
            voice == 18 ||
            voice == 19 ||
            voice == 20 ||
            voice == 21 ||
            voice == 27 ||
            voice == 28 ||
            voice == 30 ||
            voice == 31 ||
            voice == 34 ||
            voice == 35 ||
            voice == 36
        )
        {
            instance.masterMixer.SetFloat("SFX1", 1f);
            instance.masterMixer.SetFloat("LOWPASS", 1f);
        }
        else
        {
            instance.masterMixer.SetFloat("SFX1", -80f);
            instance.masterMixer.SetFloat("LOWPASS", -80f);
        }

        int audio_id = 1;

        // When a voice has more than one variant, one is drawn at random. Example: voice 5 reads
        // index 4, which holds 2, so its path is "Voces/5_" followed by the drawn number.
        if (nVoices[voice - 1] > 1)
        {
            audio_id = BrireTec.Math.Random.randRange(1, nVoices[voice - 1]);
        }

        Debug.Log($"[VoiceOff] => {voice},{audio_id}");
        AudioClip audio = Resources.Load<AudioClip>("Voces/" + voice + "_" + audio_id);

        if (audio == null)
        {
            Debug.LogError("No hemos encontrado la voz, algo pasa ");
        }

        string subtitle = Textos.getText("subtitle_" + voice);

        if (instance.text != null)
        {
            instance.text.DOKill();
            Destroy(instance.text.gameObject);
        }

        if (instance.delayCallPlayVoiceOff != null)
        {
            instance.delayCallPlayVoiceOff.Kill();
            instance.delayCallPlayVoiceOff = null;
        }

        // A new subtitle is instantiated for every voice and parented under MainController without
        // keeping its world position.
        instance.text = Instantiate(instance.prefabSubtitle);
        instance.text.transform.SetParent(MainController.instance.transform, false);
        instance.text.text = subtitle;
        instance.text.alpha = 0f;
        instance.text.DOFade(1f, .2f).OnComplete(() =>
        {
            instance.sourceVocesOff.PlayOneShot(audio, 1);

            // The fade-out timer starts when playback starts, so the subtitle stays up for the
            // clip's length.
            instance.delayCallPlayVoiceOff = DOVirtual.DelayedCall(audio.length, () =>
            {
                if (instance.text)
                {
                    instance.text.DOFade(0f, .2f).OnComplete(() =>
                    {
                        DestroyImmediate(instance.text.gameObject);
                        instance.text = null;
                        instance.delayCallPlayVoiceOff = null;
                        Resources.UnloadAsset(audio);
                        audio = null;
                    });
                }
            });
        });

        // Each follow-up voice is called clip length + 0.25 s after this call. Playback here
        // starts 0.2 s after the call and the next voice adds its own 0.2 s fade-in, leaving about
        // 0.25 s of silence between them. The chains are 14–16, 18–21, 23–26, 27–28, 30–32 and
        // 34–36, and the step to 32 waits 5 s longer.
        if (voice == 14)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(15, true); });
        }
        else if (voice == 15)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(16, true); });
        }
        else if (voice == 16)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { Escenario.instance.EnableGame(); });
        }
        else if (voice == 17)
        {
            // Voice 17 lets the repeating post-flash-back heartbeat move on once the clip's length
            // has passed.
            DOVirtual.DelayedCall(audio.length, instance.DisableKeep);
        }
        else if (voice == 18)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(19, true); });
        }
        else if (voice == 19)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(20, true); });
        }
        else if (voice == 20)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(21, true); });
        }
        else if (voice == 21)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { Escenario.instance.EnableGame(); });
        }
        else if (voice == 23)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(24, true); });
        }
        else if (voice == 24)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(25, true); });
        }
        else if (voice == 25)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () =>
            {
                // After voice 26 starts, EnableGame is scheduled for that clip's length later,
                // independently of voice 26's repeat timer.
                float delayVoiceOff = PlayVoiceOff(26, true);
                DOVirtual.DelayedCall(delayVoiceOff, () => { Escenario.instance.EnableGame(); });
            });
        }
        else if (voice == 26)
        {
            // Voice 26 repeats itself every 15 s after it ends until CancelVoiceOff26Repeat is
            // called, which also cancels this wait while the voice plays. Any earlier pending
            // repeat is cleared first so only one timer exists.
            _delayedCallVoice26 = DOVirtual.DelayedCall(audio.length + 0.25f, () =>
            {
                CancelVoiceOff26Repeat(false);
                _delayedCallVoice26 = DOVirtual.DelayedCall(15f, () => { PlayVoiceOff(26, true); });
            });
        }
        else if (voice == 27)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(28, true); });
        }
        else if (voice == 30)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(31, true); });
        }
        else if (voice == 31)
        {
            DOVirtual.DelayedCall(audio.length + 5f + 0.25f, () => { PlayVoiceOff(32, true); });
        }
        else if (voice == 29)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { Escenario.instance.EnableGame(); });
        }
        else if (voice == 34)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(35, true); });
        }
        else if (voice == 35)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { PlayVoiceOff(36, true); });
        }
        else if (voice == 36)
        {
            DOVirtual.DelayedCall(audio.length + 0.25f, () => { Escenario.instance.EnableGame(); });
        }
        else if (voice == 33)
        {
            // Voices 33 and 40 schedule voice 40 for 30 s after the call, and each 40 schedules
            // the next. Voice 40 therefore repeats every 30 s, counted from the previous call,
            // until CancelVoiceOff40Repeat runs.
            CancelVoiceOff40Repeat(false);
            _delayedCallVoice40 = DOVirtual.DelayedCall(30f, () => { PlayVoiceOff(40, true); });
        }
        else if (voice == 40)
        {
            CancelVoiceOff40Repeat(false);
            _delayedCallVoice40 = DOVirtual.DelayedCall(30f, () => { PlayVoiceOff(40, true); });
        }

        return audio.length;
    }

    /// <summary>
    /// Does nothing when no repeat is pending. With stopcurrent it also cuts off the voice and
    /// subtitle now playing, whichever voice they belong to.
    /// </summary>
    public static void CancelVoiceOff26Repeat(bool stopcurrent)
    {
        if (_delayedCallVoice26 != null)
        {
            if (stopcurrent)
            {
                CancelCurrentVoiceOff();
            }

            _delayedCallVoice26.Kill();
            _delayedCallVoice26 = null;
        }
    }

    public static void CancelVoiceOff40Repeat(bool stopcurrent)
    {
        if (_delayedCallVoice40 != null)
        {
            if (stopcurrent)
            {
                CancelCurrentVoiceOff();
            }

            _delayedCallVoice40.Kill();
            _delayedCallVoice40 = null;
        }
    }

    /// <summary>
    /// Stops at once: the subtitle is destroyed, the voice source is stopped and the pending
    /// fade-out is dropped.
    /// </summary>
    public static void CancelCurrentVoiceOff()
    {
        if (instance.text != null && instance.text.gameObject != null)
        {
            instance.text.DOKill();
            DestroyImmediate(instance.text.gameObject);
            instance.text = null;
        }

        instance.sourceVocesOff.Stop();

        if (instance.delayCallPlayVoiceOff != null)
        {
            instance.delayCallPlayVoiceOff.Kill();
            instance.delayCallPlayVoiceOff = null;
        }
    }

    #endregion

    public static void ShowFlashBack(int number)
    {
        // Borrows a 2D source and loops sonidoFlashBack[0] on it until StopFlashBack fades it out.
        asFlashBack = getAudioSource2D();
        asFlashBack.clip = instance.sonidoFlashBack[0];
        asFlashBack.volume = 1;
        asFlashBack.loop = true;
        asFlashBack.Play();
    }

    /// <summary>
    /// Status 0 plays the entering clip and status 1 the leaving clip. Other values are silent.
    /// </summary>
    public static void OnTeletransporte(int status)
    {
        if (status == 0)
        {
            PlayEffect(instance.sonidoTeleEntrar);
        }
        else if (status == 1)
        {
            PlayEffect(instance.sonidoTeleSalir);
        }
    }

    /// <summary>
    /// Flash-back 3 restarts the post-flash-back heartbeat in keep mode, and any other number runs
    /// it through once. The flash-back source fades over 1 s and returns to the pool. If none is
    /// active, only the heartbeat changes.
    /// </summary>
    public static void StopFlashBack(int number)
    {
        if (number == 3)
        {
            instance.PlayHeartBeatPostFlashBack(true);
        }
        else
        {
            instance.PlayHeartBeatPostFlashBack(false);
        }

        if(asFlashBack)
        {
            asFlashBack.DOFade(0, 1).OnComplete(() =>
            {
                returnAudioSource(asFlashBack);
                asFlashBack = null;
            });
        }
    }

    /// <summary>
    /// While true, the post-flash-back heartbeat repeats its current stage. DisableKeep, which runs
    /// after voice 17, lets it advance.
    /// </summary>
    private bool _keepLatidos = false;

    public void DisableKeep()
    {
        _keepLatidos = false;
    }

    private void PlayHeartBeatPostFlashBack(bool keep = false)
    {
        //El keep sirve para ir repitiendo el latido


        Debug.Log("PlayHeartBeatPostFlashBack");
        // The flag is set before the coroutine restarts, so the first pass already reads the new
        // mode.
        _keepLatidos = keep;

        // Stops the previous post-flash-back coroutine, so two sequences never play over
        // sourceLatidos together.
        if (coroutineLatidos != null)
        {
            instance.StopCoroutine(coroutineLatidos);
            coroutineLatidos = null;
        }

        coroutineLatidos = instance.StartCoroutine(crPlayHeartBeatPostFlashBack());
    }

    /// <summary>
    /// Handle of the post-flash-back coroutine only. crPlayHeartBeat is not tracked here.
    /// </summary>
    Coroutine coroutineLatidos;

    /// <summary>
    /// times picks the stage: 0 and 1 play the 160 clip, 2 the 120 clip, 3 the 90 clip, and 4 loops
    /// the 60 clip while fading it out over 2 s before ending. With keep on, times stays where it
    /// is, so the 160 clip repeats. Once DisableKeep runs, the sequence is the current beat, one
    /// more 160, then 120, 90 and the fade.
    /// </summary>
    private IEnumerator crPlayHeartBeatPostFlashBack()
    {
        bool exit = false;
        int times = 0;

        sourceLatidos.volume = 1;
        do
        {
            if (times < 2)
            {
                Debug.Log("sourceLatidos.PlayOneShot(sonidoLatido160, volume); " + times);
                sourceLatidos.volume = 1;
                sourceLatidos.PlayOneShot(sonidoLatido160);
                yield return new WaitForSeconds(sonidoLatido160.length);
            }
            else if (times < 3)
            {
                Debug.Log("sourceLatidos.PlayOneShot(sonidoLatido120, volume); " + times);
                sourceLatidos.volume = 1;
                sourceLatidos.PlayOneShot(sonidoLatido120);
                yield return new WaitForSeconds(sonidoLatido120.length);
            }
            else if (times < 4)
            {
                Debug.Log("sourceLatidos.PlayOneShot(sonidoLatido90, volume); " + times);
                sourceLatidos.volume = 1;
                sourceLatidos.PlayOneShot(sonidoLatido90);
                yield return new WaitForSeconds(sonidoLatido90.length);
            }
            else if (times == 4)
            {
                Debug.Log("FadeOut Latidos.... " + times);

                sourceLatidos.clip = sonidoLatido60;
                sourceLatidos.ignoreListenerVolume = true;
                sourceLatidos.volume = 1;
                sourceLatidos.Play();
                yield return sourceLatidos.DOFade(0, 2f).WaitForCompletion();

                sourceLatidos.volume = 1;
                sourceLatidos.clip = null;
                sourceLatidos.Stop();

                exit = true;
            }

            // The counter advances only after a stage has finished, so turning keep off takes
            // effect at the next beat.
            if (!_keepLatidos)
            {
                times += 1;
            }
        } while (!exit);
    }

    /// <summary>
    /// Started by name. Only a name-based StopCoroutine or StopAllCoroutines, as in ResetAll, can
    /// stop it.
    /// </summary>
    private void PlayHeartBeat()
    {
        StartCoroutine("crPlayHeartBeat");
    }

    /// <summary>
    /// Beat speed follows the furthest scene reached, not the current one, so walking back never
    /// speeds it up. Up to scene 2 it plays the 160 clip, at 3 the 120 clip, and at 4 the 90 clip.
    /// At scene 5 it plays the 60 clip while depth is under 0.5. Beyond that it loops the 60 clip,
    /// fades it out over 2 s and ends. Example: reaching 4 and returning to 2 keeps the 90 clip.
    /// The value -1 after a reset falls into the first branch.
    /// </summary>
    private IEnumerator crPlayHeartBeat()
    {
        bool exit = false;
        int maxIdEscenario = 0;
        do
        {
            maxIdEscenario = Math.Max(idEscenario, maxIdEscenario);
            if (maxIdEscenario <= 2)
            {
                sourceLatidos.PlayOneShot(sonidoLatido160);
                yield return new WaitForSeconds(sonidoLatido160.length);
            }
            else if (maxIdEscenario <= 3)
            {
                sourceLatidos.PlayOneShot(sonidoLatido120);
                yield return new WaitForSeconds(sonidoLatido120.length);
            }
            else if (maxIdEscenario <= 4)
            {
                sourceLatidos.PlayOneShot(sonidoLatido90);
                yield return new WaitForSeconds(sonidoLatido90.length);
            }
            else if (maxIdEscenario >= 5)
            {
                if (maxIdEscenario == 5 && personajeZ < 0.5f)
                {
                    sourceLatidos.PlayOneShot(sonidoLatido60);
                    yield return new WaitForSeconds(sonidoLatido60.length);
                }
                else
                {
                    sourceLatidos.clip = sonidoLatido60;
                    sourceLatidos.ignoreListenerVolume = true;
                    sourceLatidos.volume = 1;
                    sourceLatidos.Play();
                    yield return sourceLatidos.DOFade(0, 2f).WaitForCompletion();

                    sourceLatidos.clip = null;
                    sourceLatidos.Stop();

                    exit = true;
                }
            }
        } while (!exit);
    }

    /// <summary>
    /// Starts the final loop unless audioSourceLoop1 already holds that clip, so repeated calls do
    /// not restart the track.
    /// </summary>
    public static void PlayLoopFinal()
    {
        if (audioSourceLoop1 == null || audioSourceLoop1.clip != instance.acLoopFinal)
        {
            PlayLoop(10);
        }
    }

    /// <summary>
    /// Loop 1 borrows two sources: the main track at full volume and the 1b layer at 0. Loops 2, 3,
    /// 4 and 10 first release the current audioSourceLoop1, then start their own clip from the
    /// beginning and fade it in over 2 s. Loop 10 also sets loopFinal. Any other number plays
    /// nothing.
    /// </summary>
    static void PlayLoop(int loop)
    {
        Debug.LogWarning("PlayLoop->[" + loop + "]");
        if (loop == 1)
        {
            audioSourceLoop1 = getAudioSource2D();
            audioSourceLoop1.time = 0;
            audioSourceLoop1.clip = instance.loop1;
            audioSourceLoop1.volume = 1;
            audioSourceLoop1.Play();
            audioSourceLoop1.loop = true;


            audioSourceLoop1b = getAudioSource2D();
            audioSourceLoop1b.time = 0;
            audioSourceLoop1b.clip = instance.loop1b;
            audioSourceLoop1b.volume = 0;
            audioSourceLoop1b.Play();
            audioSourceLoop1b.loop = true;
        }
        else if (loop == 2)
        {
            if (audioSourceLoop1 != null)
            {
                // Killing the tweens first stops a pending StopLoop fade from stopping and
                // returning this source after it has been handed back here.
                DOTween.Kill(audioSourceLoop1);
                if (audioSourceLoop1.isPlaying)
                {
                    audioSourceLoop1.Stop();
                }

                returnAudioSource(audioSourceLoop1);
            }

            audioSourceLoop1 = getAudioSource2D();
            audioSourceLoop1.name = "loopCaras";
            audioSourceLoop1.time = 0;
            audioSourceLoop1.clip = instance.acLoopCaras;
            audioSourceLoop1.volume = 0;
            audioSourceLoop1.loop = true;
            audioSourceLoop1.Play();
            audioSourceLoop1.DOFade(1, 2);
        }
        else if (loop == 3)
        {
            if (audioSourceLoop1 != null)
            {
                DOTween.Kill(audioSourceLoop1);
                if (audioSourceLoop1.isPlaying)
                {
                    audioSourceLoop1.Stop();
                }

                returnAudioSource(audioSourceLoop1);
            }

            audioSourceLoop1 = getAudioSource2D();
            audioSourceLoop1.name = "loopNotas";
            audioSourceLoop1.time = 0;
            audioSourceLoop1.clip = instance.acLoopNotasMusicales;
            audioSourceLoop1.volume = 0;
            audioSourceLoop1.loop = true;
            audioSourceLoop1.Play();
            audioSourceLoop1.DOFade(1, 2);
        }
        else if (loop == 4)
        {
            if (audioSourceLoop1 != null)
            {
                DOTween.Kill(audioSourceLoop1);
                if (audioSourceLoop1.isPlaying)
                {
                    audioSourceLoop1.Stop();
                }

                returnAudioSource(audioSourceLoop1);
            }

            audioSourceLoop1 = getAudioSource2D();
            audioSourceLoop1.name = "loopTeletransporte";
            audioSourceLoop1.time = 0;
            audioSourceLoop1.clip = instance.acLoopTeletransporte;
            audioSourceLoop1.volume = 0;
            audioSourceLoop1.loop = true;
            audioSourceLoop1.Play();
            audioSourceLoop1.DOFade(1, 2);
        }
        else if (loop == 10)
        {
            if (audioSourceLoop1 != null)
            {
                DOTween.Kill(audioSourceLoop1);
                if (audioSourceLoop1.isPlaying)
                {
                    audioSourceLoop1.Stop();
                }

                returnAudioSource(audioSourceLoop1);
            }

            loopFinal = true;
            audioSourceLoop1 = getAudioSource2D();
            audioSourceLoop1.name = "acLoopFinal";
            audioSourceLoop1.time = 0;
            audioSourceLoop1.clip = instance.acLoopFinal;
            audioSourceLoop1.volume = 0;
            audioSourceLoop1.loop = true;
            audioSourceLoop1.Play();
            audioSourceLoop1.DOFade(1, 2);
        }
    }

    /// <summary>
    /// Clears the flag of the given loop, then fades whatever audioSourceLoop1 holds over 2 s,
    /// whichever loop that is, and returns it to the pool.
    /// </summary>
    static void StopLoop(int loop)
    {
        Debug.LogWarning("StopLoop->[" + loop + "]");

        if (loop == 2)
        {
            loopCaras = false;
        }
        else if (loop == 3)
        {
            loopNotasMusicales = false;
        }
        else if (loop == 4)
        {
            loopTeletransporte = false;
        }
        else if (loop == 10)
        {
            loopFinal = false;
        }

        if (audioSourceLoop1 != null)
        {
            audioSourceLoop1.DOKill();
            audioSourceLoop1.DOFade(0, 2).OnComplete(() =>
            {
                audioSourceLoop1.Stop();
                returnAudioSource(audioSourceLoop1);
                // Forgotten once back in the pool, so the next loop does not return it again.
                audioSourceLoop1 = null;
            });
        }
    }

    /// <summary>
    /// Instance entry point for stopping the final loop.
    /// </summary>
    public void StopLoopFinal()
    {
        StopLoop(10);
    }

    //persiana volume de 0 a 1
    public static void SetEffectsAndVoicesVolume(float volume, float time = 0f)
    {
        // Maps a 0–1 value linearly to decibels: -80 at 0 and 0 at 1, so 0.5 gives -40. Voices get
        // 3 dB more, which puts them at +3 dB at full volume. A time of 0 sets both mixer
        // parameters at once. Any other time tweens them over that many seconds.
        float vol = volume * 80 - 80;

        if (time == 0)
        {
            instance.masterMixer.SetFloat("effectsVolume", vol);
            instance.masterMixer.SetFloat("vocesVolume", vol + 3f);
        }
        else
        {
            instance.masterMixer.DOSetFloat("effectsVolume", vol, time);
            instance.masterMixer.DOSetFloat("vocesVolume", vol + 3f, time);
        }
    }

    /// <summary>
    /// Whether each scene-range loop is on. UpdatePersonEscenayPos and PlayLoop set them, and
    /// StopLoop and ResetAll clear them.
    /// </summary>
    static bool loopCaras = false;
    static bool loopNotasMusicales = false;
    static bool loopTeletransporte = false;
    static bool loopFinal = false;

    /// <summary>
    /// Pending repeat timers for voices 26 and 40. They are kept so the cancel methods and ResetAll
    /// can kill them.
    /// </summary>
    static Tween _delayedCallVoice26 = null;
    static Tween _delayedCallVoice40 = null;
    /// <summary>
    /// Current pending step of InitGame's tutorial voice chain, or null once it has finished.
    /// </summary>
    static Tween initTween = null;
}
