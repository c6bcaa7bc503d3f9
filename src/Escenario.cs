/*
 * Drives a corridor-like world in which the player character's depth value z decides which of the
 * level's backgrounds are on screen. Each background spans 2 units of z, and a window of eight
 * recycled background objects is kept ordered and scaled around z; the nearest ones are queried
 * for buttons, limits and doors. Level layout comes from bundled JSON merged with saved progress,
 * and object, trigger and door state lives in a name-to-bool dictionary held by the user data.
 * FixedUpdate runs the player-driven checks and walking, and Update advances scripted teleport
 * moves and the loop section; both do nothing while paused. The remaining methods start puzzles,
 * rotate backgrounds and rings, send the camera to distant objects and back, enter and leave the
 * loop section, and play the two end sequences that finish in a soft reset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.Events;
using BrireTec.Tweens;
using BrireTec.Utils;
using InteractiveMusic;
using BrireTec.Textos;
using System.IO;
using BrireTec.Cookies;
using UnityEngine.Analytics;
using System.Collections;
using BrireTec;

public class Escenario : MonoBehaviour
{
    public static Escenario instance;

    // LoopScenario
    private List<GameObject> _fondos;

    /// <summary>
    /// Gate for UpdateAndaLoop: z only advances while this is true. Pause clears it; UnPause,
    /// EnableGame and the end-walk coroutine set it.
    /// </summary>
    private bool adelante;

    /// <summary>
    /// Level backgrounds in order. A background's 1-based order n is stored at index n - 1.
    /// LoadJSONEscenario rebuilds this array from the bundled layout with saved state copied in,
    /// and Reset nulls it.
    /// </summary>
    private FondoData[] _fondosBase;
    /// <summary>
    /// Puzzle definitions with saved solved flags and positions merged in. START_PUZZLE limit
    /// actions look entries up here by id.
    /// </summary>
    private PuzzleData[] _puzzlesData;

    /// <summary>
    /// Change in z applied per movement step. FixedUpdate sets it from the player's speed,
    /// UpdateTeletransporte from the teleport easing, and the end walk sets it to a fixed step.
    /// </summary>
    private float _speedScale = 0;
    /// <summary>
    /// z reduced modulo 2, so it always lies in [0, 2) and measures how far the player has gone
    /// through the current front background.
    /// </summary>
    private float z_primer_plano = 0;
    /// <summary>
    /// Base scale from GetScalaPrimerPlano. SetScales gives _fondos[1] this scale, _fondos[0] four
    /// times it, and each later background a quarter of the one before.
    /// </summary>
    private float _scalaPrimerPlano = 1;

    /// <summary>
    /// The dictionary belongs to MainController's user game data rather than to this object, so
    /// clearing it in Reset empties that data's dictionary too. Keys are object names, or a trigger
    /// name plus "_" plus a sender name when set through SetTrigger.
    /// </summary>
    public Dictionary<string, bool> objectsStatus
    {
        get
        {
            return MainController.instance.userGameData.objectsStatus;
        }
    }

    /// <summary>
    /// Cleared when RotateFondoEscenario finds no loaded background with the requested id.
    /// </summary>
    public string turn_target = string.Empty;
    public string turn_aro = string.Empty;

    public Personaja personaja;

    /// <summary>
    /// CheckCanMove sets this back to true on every check. After that, the far z bound, an ESPALDAS
    /// limit or a closed door can clear it.
    /// </summary>
    private bool _canMoveForward = true;
    public bool CanMoveForward
    {
        get
        {
            return _canMoveForward;
        }
    }

    /// <summary>
    /// CheckCanMove sets this back to true on every check. It is then cleared at z ≤ 0.1 or by a
    /// FRENTE limit under the player's feet.
    /// </summary>
    private bool _canMoveBackwards = true;
    public bool CanMoveBackwards
    {
        get
        {
            return _canMoveBackwards;
        }
    }

    /// <summary>
    /// Zero-based index of the last background: with 165 backgrounds it is 164.
    /// </summary>
    public int MaxLevelIndex
    {
        get
        {
            return _fondosBase.Length - 1;
        }
    }

    // Prefabs
    public GameObject prefabAnimPulsarBoton;
    public GameObject prefabBola;

    // Puzzles
    public GameObject _currentPuzzle;

    /// <summary>
    /// Angle of this object around z, rounded to a multiple of 90 by GetRotation.
    /// </summary>
    private float _rotation = 0;
    /// <summary>
    /// Time gathered by CheckRotationCalculo since Rotacion last recomputed. Once it reaches 0.2 s,
    /// the next read recomputes.
    /// </summary>
    private float _timerRotationCalc = 0;
    /// <summary>
    /// When true, the next read of Rotacion calls GetRotation; the read sets it back to false.
    /// </summary>
    private bool _calculateRotationNow = true;

    /// <summary>
    /// Last angle written to the log, so the warning only appears when the rounded angle changes.
    /// </summary>
    float _lastAng;
    /// <summary>
    /// Cached rotation that Rotacion returns between refreshes.
    /// </summary>
    private BotonData.ROT_POS _rotationPos = BotonData.ROT_POS.NORMAL;
    /// <summary>
    /// Rotation the world blends toward during the running teleport. NINGUNA leaves the rotation
    /// alone for the whole move.
    /// </summary>
    private BotonData.ROT_POS _rot_dest = BotonData.ROT_POS.NINGUNA;

    /// <summary>
    /// Rounds the z Euler angle of this object to the nearest multiple of 90 and maps it to a
    /// position: 84 becomes 90 and gives IZQUIERDA, 200 becomes 180 and gives BOCABAJO, 265 becomes
    /// 270 and gives DERECHA. A value matching none of the four cases gives NINGUNA. Buttons and
    /// limits compare their own rotation with this result to decide whether they count.
    /// </summary>
    public BotonData.ROT_POS GetRotation()
    {
        BotonData.ROT_POS resultado = BotonData.ROT_POS.NORMAL;
        float rot_z = transform.localRotation.eulerAngles.z;
        if (rot_z < 0)
        {
            rot_z = 0;
        }

        rot_z = Mathf.Round(rot_z / 90f) * 90;

        _rotation = Mathf.Round(rot_z / 90f) * 90;
        if(_rotation != _lastAng)
        {
            UnityEngine.Debug.LogWarning("[ANGULO]["+_rotation+"]");
            _lastAng = _rotation;
        }
        if (_rotation == 0)
        {
            resultado = BotonData.ROT_POS.NORMAL;
        }
        else if (_rotation == 90)
        {
            resultado = BotonData.ROT_POS.IZQUIERDA;
        }
        else if (_rotation == 270)
        {
            resultado = BotonData.ROT_POS.DERECHA;
        }
        else if (_rotation == 180)
        {
            resultado = BotonData.ROT_POS.BOCABAJO;
        }
        else
        {
            resultado = BotonData.ROT_POS.NINGUNA;
        }

        return resultado;
    }

    /// <summary>
    /// Returns the cached rotation and only calls GetRotation when the refresh flag is set. A read
    /// clears the flag and restarts the timer, so while reads continue, the angle is recomputed at
    /// most once per 0.2 s of time counted by CheckRotationCalculo.
    /// </summary>
    public BotonData.ROT_POS Rotacion
    {
        get
        {
            if (_calculateRotationNow)
            {
                _calculateRotationNow = false;
                _timerRotationCalc = 0;
                _rotationPos = GetRotation();
            }

            return _rotationPos;
        }
    }

    /// <summary>
    /// TO_RIGHT turns by -90 degrees and TO_LEFT by +90 in both RotateFondoEscenario and RotateAro.
    /// </summary>
    public enum SENTIDO_GIRO
    {
        TO_LEFT,
        TO_RIGHT
    }

    /// <summary>
    /// Units of z per second for teleport moves while more than 1 unit from the target.
    /// GotoObjetoSalidaTeletransporte may lower it, and the end of every teleport sets it back to
    /// the normal speed.
    /// </summary>
    private float _speedTeletransporte = SPEED_TELETRANSPORTE_NORMAL;

    /// <summary>
    /// Tears the scene down for a later Init: the current puzzle is destroyed, tweens on this
    /// transform are killed before the rotation is forced to 0 so that a running rotation tween
    /// cannot overwrite it, and the player, tutorial, state dictionary, level data and every
    /// background object are reset. It needs _fondos, which only Init creates.
    /// </summary>
    public void Reset()
    {
        if (_currentPuzzle)
        {
            Destroy(_currentPuzzle);
        }

        CameraPuzzle.instance.Reset();

        transform.DOKill();
        transform.localRotation = Quaternion.Euler(0, 0, 0);
        personaja.Reset();
        TutorialBase.instance.Reset();

        // Wipes every object, trigger and door-condition state held in the user data's dictionary.
        objectsStatus.Clear();

        _fondosBase = null;
        _puzzlesData = null;

        foreach (GameObject go in _fondos)
        {
            Destroy(go);
        }
        _fondos.Clear();
    }

    /// <summary>
    /// Prepares the scene from saved data: it loads level data, builds the eight-background window
    /// around the saved z, restores the world rotation, orders and scales the window, and then
    /// calls onComplete synchronously.
    /// </summary>
    public void Init(UnityAction onComplete)
    {
        // A failed load deletes the unreadable save file, so the second call finds no file, writes
        // a fresh one from the bundled data and loads that.
        if (!LoadJSONEscenario())
        {
            LoadJSONEscenario();
        }

        personaja.z = MainController.instance.userGameData.lastZ;
        _endingLethe = false;

        gameObject.SetActive(true);
        personaja.gameObject.SetActive(true);

        // Update and FixedUpdate read Escenario.instance.Paused, so they depend on this
        // assignment.
        instance = this;
        _fondos = new List<GameObject>();

        // The window starts one order behind the player. With z = 9, index0 = 4 and backgrounds 4
        // to 11 are built, and CheckFondosOrder then advances the window to order floor(9 / 2) + 1
        // = 5. Below z = 2, index0 is raised to 1.
        int index0 = Mathf.FloorToInt(personaja.z / 2);

        if (index0 < 1)
        {
            index0 = 1;
        }

        int j = 0;
        // Builds eight backgrounds with Z values 0, 10, …, 70. Order i reads _fondosBase[i - 1],
        // so index0 + 7 must not exceed the number of backgrounds.
        for (int i = index0; i < (index0 + 8); i++)
        {
            GameObject fondo = new GameObject();
            fondo.name = "fondo";
            fondo.AddComponent<SpriteRenderer>();
            fondo.AddComponent<FondoEscenario>();
            fondo.GetComponent<FondoEscenario>().Init(this, i, j * 10, _fondosBase[i - 1]);
            _fondos.Add(fondo);

            j++;
        }

        // Restores the saved world rotation, which GetRotation reads back for button and limit
        // matching.
        transform.localRotation = Quaternion.Euler(0, 0, MainController.instance.userGameData.rotation);

        z_primer_plano = personaja.z - (Mathf.Floor(personaja.z / 2) * 2);
        // GetScalaPrimerPlano turns that fraction into the foreground scale, so it must be refreshed after every
        // change to z before SetScales runs.
        _scalaPrimerPlano = GetScalaPrimerPlano();

        // Order comes before scale because SetScales works on list positions and expects
        // _fondos[0] to be the front background.
        CheckFondosOrder();
        SetScales();

        personaja.Quieto(false);

        CameraController.instance.zoomEnabled = true;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Set by Pause and cleared by UnPause. Update and FixedUpdate do nothing while it is true.
    /// </summary>
    private bool _paused = false;
    public bool Paused
    {
        get
        {
            return _paused;
        }
    }

    /// <summary>
    /// Freezes play: player input and animation stop, walking stops through adelante,
    /// DOTween.PauseAll pauses every running tween in the game and not only this object's, and the
    /// cursor is shown. A second call while paused does nothing.
    /// </summary>
    public void Pause()
    {
        if (!Paused)
        {
            _paused = true;
            personaja.DisableButtons();
            personaja.GetComponent<Animator>().speed = 0;

            adelante = false;


            DOTween.PauseAll();
            MainController.instance.EnableCursor();
        }
    }

    /// <summary>
    /// Reverses Pause. Passing enablePer = false resumes tweens and animation but leaves the
    /// player's buttons disabled for the caller to enable later. It does nothing when not paused.
    /// </summary>
    public void UnPause(bool enablePer = true)
    {
        if (Paused)
        {
            DOTween.PlayAll();
            _paused = false;
            personaja.GetComponent<Animator>().speed = 1;
            if (enablePer)
            {
                personaja.EnableButtons();
            }
            adelante = true;

            MainController.instance.DisableCursor();
        }
    }

    /// <summary>
    /// Hands control to the player: it cancels any teleport flag, starts the in-game interface,
    /// turns walking, buttons and camera zoom back on, starts game sound and allows the in-game
    /// menu.
    /// </summary>
    public void EnableGame()
    {
        _teletransporting = false;
        MainController.instance.StartInterfaceJuego();
        adelante = true;
        personaja.EnableButtons();
        CameraController.instance.zoomEnabled = true;
        SoundManager.StartGame();

        MenuIngame.instance.MenuIngameEnabled = true;
    }

    /// <summary>
    /// Run once after loading to bring state in line with the saved z before the first input.
    /// </summary>
    public void CheckInit()
    {
        Debug.LogWarning("CheckInit!!");

        // A saved z between 316.76 and 318.74 lies inside the loop section, so the loop is entered
        // again with isFirst false, which skips the flash animation.
        if(personaja.z >= 316.76f && personaja.z <= 318.74f)
        {
            if(GetComponentInChildren<LevelLoopController>() != null)
            {
                EnterLoop(GetComponentInChildren<LevelLoopController>().GetComponent<FondoEscenario>().Data, false);
            }            
        }
        // Starts voice 40 with the flag true; it is the same voice that EndGame later cancels
        // through CancelVoiceOff40Repeat.
        if (MainController.instance.userGameData.allBalls)
        {
            SoundManager.PlayVoiceOff(40, true);
        }
                
        // Same checks, in the same order, as FixedUpdate, so the movement flags, doors and buttons
        // are right before the player moves.
        CheckRotationCalculo();
        CheckCanMove();
        CheckLimites();
        CheckPuerta();
        CheckBotonesCercanos();
    }

    /// <summary>
    /// Example with _scalaPrimerPlano = 2: _fondos[0] gets 8, _fondos[1] gets 2, _fondos[2] gets
    /// 0.5 and _fondos[3] gets 0.125. Z values are reset to 0, 10, 20 and so on. As z goes from 0
    /// toward 2 the front scale rises from 4 toward 16. When z crosses 2 the window shifts and the
    /// old second background, now first, drops back to 4, so sizes stay continuous across the
    /// change.
    /// </summary>
    private void SetScales()
    {
        float esc = _scalaPrimerPlano;

        _fondos[0].transform.localScale = new Vector3(esc * 4, esc * 4, 1);
        _fondos[0].GetComponent<FondoEscenario>().Z = 0;
        for (int i = 1; i < _fondos.Count; i++)
        {
            GameObject fondo = _fondos[i];
            Vector3 vEsc = new Vector3(esc, esc, 1);
            fondo.transform.localScale = vEsc;
            _fondos[i].GetComponent<FondoEscenario>().Z = i * 10;
            esc = esc / 4;
        }
    }

    /// <summary>
    /// Shifts the window until _fondos[0] reports that it matches the player's order floor(z / 2) +
    /// 1, for example order 3 at z = 5.3. If the second background matches, the first object is
    /// moved to the back. Otherwise the last object is moved to the front. Each moved object is
    /// reset and set up again with its new order and Z, so GameObjects are reused and never created
    /// here.
    /// </summary>
    private void CheckFondosOrder()
    {
        int currOrder = (int)Mathf.Floor(personaja.z / 2) + 1;

        while (!_fondos[0].GetComponent<FondoEscenario>().CheckOrder(currOrder))
        {
            // Going forward: the front object is recycled to the back of the window.
            if (_fondos[1].GetComponent<FondoEscenario>().CheckOrder(currOrder)) //avanza
            {
                GameObject primero = _fondos[0];
                primero.GetComponent<FondoEscenario>().Reset();
                _fondos.Remove(primero);
                // The new back order follows the current last one and wraps from past the last
                // background to 1.
                int nextOrder = _fondos[_fondos.Count - 1].GetComponent<FondoEscenario>().Orden + 1;
                if(nextOrder > _fondosBase.Length)
                {
                    nextOrder = 1;
                }

                // Inside the loop section every recycled background becomes another copy of the
                // loop background, so walking forward never leaves it.
                if (enLoop)
                {
                    nextOrder = escenarioLoop.Orden;
                }                

                if (primero != null)
                {
                    // Keeps the Z spacing of 10 after the current last background.
                    float newZ = _fondos[_fondos.Count - 1].GetComponent<FondoEscenario>().Z + 10;
                    if (enLoop) {                                                
                        primero.GetComponent<FondoEscenario>().Init(this, nextOrder, newZ, escenarioLoop.Data, true);
                    } else {
                        primero.GetComponent<FondoEscenario>().Init(this, nextOrder, newZ, _fondosBase[nextOrder - 1]);
                    }                    
                    // Keeps the transform sibling order the same as the list order.
                    primero.GetComponent<Transform>().SetAsLastSibling();
                    _fondos.Add(primero);
                }
            }
            else //retrocede
            {
                // Going back: the back object is recycled to the front. This branch always uses
                // base level data, even inside the loop.
                GameObject ultimo = _fondos[_fondos.Count - 1];
                ultimo.GetComponent<FondoEscenario>().Reset();
                _fondos.Remove(ultimo);
                // The order before the current first one wraps from below 1 to the last
                // background.
                int nextOrder = _fondos[0].GetComponent<FondoEscenario>().Orden - 1;
                if (nextOrder < 1)
                {
                    nextOrder = _fondosBase.Length;
                }

                if (ultimo != null)
                {
                    float newZ = _fondos[0].GetComponent<FondoEscenario>().Z - 10;
                    ultimo.GetComponent<FondoEscenario>().Init(this, nextOrder, newZ, _fondosBase[nextOrder - 1]);
                    ultimo.GetComponent<Transform>().SetAsFirstSibling();
                    _fondos.Insert(0, ultimo);
                }
            }
        }
    }

    /// <summary>
    /// Looks a background up by 1-based order and returns null outside 1 to the number of
    /// backgrounds.
    /// </summary>
    private FondoData GetDataAtOrder(int order)
    {
        if (order - 1 < 0 || order - 1 >= _fondosBase.Length)
        {
            return null;
        }

        return _fondosBase[order - 1];
    }

    /// <summary>
    /// Loads a background sprite by 1-based order from Resources/Escenarios, named after the
    /// background id. Ids containing "game_end_" get "_M" appended once the user has at least 7
    /// recuerdos. Resources.Load returns null when no sprite has that name.
    /// </summary>
    public Sprite GetSpriteAtOrder(int order)
    {
        Sprite sprite = null;
        string id = "" + _fondosBase[order - 1].id;

        if(id.Contains("game_end_") && MainController.instance.userGameData.recuerdos >= 7)
        {
            id += "_M";
        }
        
        sprite = Resources.Load<Sprite>("Escenarios/" + id);

        return sprite;
    }

    /// <summary>
    /// True while a GoToZ move is in progress. FixedUpdate skips player input and checks while it
    /// is set.
    /// </summary>
    public bool Teletransporting
    {
        get
        {
            return _teletransporting;
        }
        set
        {
            _teletransporting = value;
        }
    }

    /// <summary>
    /// Runs the loop controller's per-frame logic while the loop section is active, and then
    /// advances any teleport in progress. Nothing runs while paused.
    /// </summary>
    void Update()
    {
        if (Escenario.instance.Paused)
        {
            return;
        }

        // Loop Scenario
        if(enLoop && escenarioLoop != null && escenarioLoop.GetComponent<LevelLoopController>() != null)
        {
            escenarioLoop.GetComponent<LevelLoopController>().UpdateLoop();
        }

        UpdateTeletransporte();
    }

    // Teletransporte 

    private float _z_dest;
    /// <summary>
    /// Player z when the current teleport started. Together with _z_dest it gives the total
    /// distance used to blend the rotation.
    /// </summary>
    private float _z_prior;
    /// <summary>
    /// True while UpdateTeletransporte is moving the player. GoToZ ignores new requests while it is
    /// set.
    /// </summary>
    private bool _teletransporting = false;

    /// <summary>
    /// Teleport speed in z units per second for normal exits.
    /// </summary>
    private const float SPEED_TELETRANSPORTE_NORMAL = 12f;
    /// <summary>
    /// Slower teleport speed used when GotoObjetoSalidaTeletransporte is asked for a slow exit.
    /// </summary>
    private const float SPEED_TELETRANSPORTE_LENTO = 4f;

    /// <summary>
    /// Moves z toward _z_dest each frame. Beyond 1 unit the step is constant: at speed 12 and 0.02
    /// s frames it is 0.24. Within 1 unit the step is eight times the remaining distance per
    /// second, so the player eases in. The move ends when a step would be under 0.001. The window
    /// is reordered and rescaled after every step, and on arrival the speed returns to normal and
    /// the completion callback runs.
    /// </summary>
    private void UpdateTeletransporte()
    {
        if (_teletransporting)
        {
            float dist = _z_dest - personaja.z;
            float sentido = 1;
            if (dist < 0)
            {
                sentido = -1;
            }

            // For example, 5 units away at 0.02 s frames the step is 0.24; 0.5 units away it is
            // 0.5 × 0.02 × 8 = 0.08.
            if (Mathf.Abs(dist) > 1)
            {
                _speedScale = sentido * Time.deltaTime * _speedTeletransporte;
            }
            else
            {
                _speedScale = dist * Time.deltaTime * 8f;
            }

            // The stop test runs before the rotation blend and the z step, so the arrival frame
            // snaps rotation and still applies the last tiny step of 0.
            if (Mathf.Abs(_speedScale) < 0.001f)
            {
                _teletransporting = false;
                _speedScale = 0;
            }

            // The rotation target is turned into degrees: BOCABAJO 180, DERECHA 270, IZQUIERDA 90,
            // NORMAL 0.
            if (_rot_dest != BotonData.ROT_POS.NINGUNA)
            {
                float allDist = Mathf.Abs(_z_dest - _z_prior);
                float currDist = Mathf.Abs(personaja.z - _z_prior);

                float siguiente = 0;
                if (_rot_dest == BotonData.ROT_POS.BOCABAJO)
                {
                    siguiente = 180;
                }
                else if (_rot_dest == BotonData.ROT_POS.DERECHA)
                {
                    siguiente = 270;
                }
                else if (_rot_dest == BotonData.ROT_POS.IZQUIERDA)
                {
                    siguiente = 90;
                }
                else if (_rot_dest == BotonData.ROT_POS.NORMAL)
                {
                    siguiente = 0;
                }

                if (_teletransporting)
                {
                    // Lerps from the current rotation toward the target by the fraction of
                    // distance already covered. The fraction grows from 0 to 1, so rotation and
                    // travel finish together.
                    transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0, 0, siguiente), currDist / allDist);
                }
                else
                {
                    // On the final frame the rotation snaps exactly to the target angle.
                    transform.localRotation = Quaternion.Euler(0, 0, siguiente);
                }
            }

            personaja.z += _speedScale;

            z_primer_plano = personaja.z - (Mathf.Floor(personaja.z / 2) * 2);
            _scalaPrimerPlano = GetScalaPrimerPlano();

            CheckFondosOrder();
            SetScales();

            // After the move ends, the speed is restored before the callback runs, so a callback
            // that starts a new teleport can choose its own speed.
            if (!_teletransporting)
            {
                _speedTeletransporte = SPEED_TELETRANSPORTE_NORMAL;

                if (_onTeletransportationCompleted != null)
                {
                    _onTeletransportationCompleted();
                }
            }
        }
    }

    /// <summary>
    /// Gathers time only while the cached rotation is fresh, and re-arms a recompute after 0.2 s.
    /// Under FixedUpdate, Time.deltaTime is the fixed step.
    /// </summary>
    private void CheckRotationCalculo()
    {
        if (!_calculateRotationNow)
        {
            _timerRotationCalc += Time.deltaTime;
            if (_timerRotationCalc >= 0.2f)
            {
                _calculateRotationNow = true;
                _timerRotationCalc = 0;
            }
        }
    }

    /// <summary>
    /// Player-driven update, skipped while paused, while the player's buttons are disabled
    /// (puzzles, cutscenes, rotations) or during a teleport.
    /// </summary>
    private void FixedUpdate()
    {
        if (Escenario.instance.Paused)
        {
            return;
        }

        if (!personaja.ButtonsEnabled)
        {
            return;
        }

        if (Teletransporting)
        {
            return;
        }

        // CheckCanMove must run first: it sets both movement flags back to true, and the later
        // checks can only clear them.
        CheckRotationCalculo();
        CheckCanMove();
        CheckLimites();
        CheckPuerta();
        CheckBotonesCercanos();

        // Speed is scaled by 0.02 per fixed step, so a player speed of 1 moves z by 0.02 each
        // step.
        _speedScale = personaja.Speed * 0.02f;
        // Full speed or facing FRENTE gives the wider zoom of 7; other speeds give 5. Camera trips
        // turn zoomEnabled off so that this does not fight their own camera moves.
        if (CameraController.instance.zoomEnabled)
        {
            if (Mathf.Abs(personaja.Speed) == 1)
            {
                CameraController.instance.Zoom = 7f;
            }
            else
            {
                CameraController.instance.Zoom = 5f;
            }

            if(personaja.Posicion == Personaja.POSICION.FRENTE)
            {
                CameraController.instance.Zoom = 7f;
            }
        }

        UpdateAndaLoop();
    }

    /// <summary>
    /// Applies _speedScale to z and refreshes the front-background fraction, scale, window order
    /// and sizes. Does nothing while adelante is false.
    /// </summary>
    public void UpdateAndaLoop()
    {
        if (adelante)
        {
            personaja.z += _speedScale;

            z_primer_plano = personaja.z - (Mathf.Floor(personaja.z / 2) * 2);
            _scalaPrimerPlano = GetScalaPrimerPlano();

            CheckFondosOrder();
            SetScales();
        }
    }

    /// <summary>
    /// Clamps z to the playable range and sets the movement flags. z is held at a minimum of 0.1
    /// and a maximum of (backgrounds - 5) × 2; with 165 backgrounds that is 320. The last
    /// backgrounds stay behind the limit to fill the eight-background window.
    /// </summary>
    private void CheckCanMove()
    {
        _canMoveBackwards = true;
        _canMoveForward = true;

        if (personaja.z <= 0.1f)
        {
            _canMoveBackwards = false;
            personaja.z = 0.1f;
        }
        else
        {
            _canMoveBackwards = true;
        }

        if (personaja.z >= (_fondosBase.Length - 5) * 2)
        {
            personaja.z = (_fondosBase.Length - 5) * 2;
            _canMoveForward = false;
        }
        else
        {
            _canMoveForward = true;
        }
    }

    /// <summary>
    /// Presses and releases buttons from the three front backgrounds. A button counts only if it is
    /// active and its rotation matches the world's. Touching the player's feet while not jumping
    /// presses it: light switches and teleport entrances receive PulsaBoton on every check, other
    /// types only when not yet pressed. Outside that contact, SIMPLE, light switch, LOSETA, musical
    /// note and teleport entrance buttons are released, and any other type stays pressed. A button
    /// whose rotation does not match is released if it is a light switch or a pressed SIMPLE or
    /// musical note button.
    /// </summary>
    public void CheckBotonesCercanos()
    {
        ObjetoBoton[] botones = GetBotonesCercanos();

        if (botones.Length > 0)
        {
            for (int i = 0; i < botones.Length; i++)
            {
                if (!botones[i].Inactive)
                {
                    if (botones[i].Rotacion == Rotacion)
                    {
                        if (!personaja.Saltando && botones[i].GetBounds().Intersects(personaja.GetFeetBounds()))
                        {
                            if (botones[i].Type == BotonData.TIPO.INTERRUPTOR_LUZ || botones[i].Type == BotonData.TIPO.ENTRADA_TELETRANSPORTE)
                            {
                                botones[i].PulsaBoton();
                            }
                            else if(!botones[i].Pulsado)
                            {
                                botones[i].PulsaBoton();
                            }
                        }
                        else if (botones[i].Type == BotonData.TIPO.SIMPLE ||
                            botones[i].Type == BotonData.TIPO.INTERRUPTOR_LUZ ||
                            botones[i].Type == BotonData.TIPO.LOSETA ||
                            botones[i].Type == BotonData.TIPO.NOTA_MUSICA ||
                            botones[i].Type == BotonData.TIPO.ENTRADA_TELETRANSPORTE)
                        {
                            if (botones[i].Type == BotonData.TIPO.INTERRUPTOR_LUZ || botones[i].Type == BotonData.TIPO.ENTRADA_TELETRANSPORTE)
                            {
                                botones[i].DesPulsaBoton();
                            }
                            else if (botones[i].Pulsado)
                            {
                                botones[i].DesPulsaBoton();
                            }
                        }
                    }
                    else if (((botones[i].Type == BotonData.TIPO.SIMPLE || botones[i].Type == BotonData.TIPO.NOTA_MUSICA) && botones[i].Pulsado) || botones[i].Type == BotonData.TIPO.INTERRUPTOR_LUZ)
                    {
                        // A rotation mismatch means the world turned away from the button, so
                        // momentary types are let go.
                        botones[i].DesPulsaBoton();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies every ObjetoLimite under this object whose direction is the player's facing or NONE,
    /// whose rotation matches and which touches the player's feet. An ESPALDAS limit blocks forward
    /// movement and a FRENTE limit blocks backward movement. Each matching limit's actions also run
    /// on every fixed step while the contact lasts, so one-shot behaviour depends on the triggered
    /// flags and on the guards inside EnterLoop, EndLoop and EndGame.
    /// </summary>
    public void CheckLimites()
    {
        ObjetoLimite[] limites = GetLimitesCercanos();
        bool stop = false;

        if (limites != null && limites.Length > 0)
        {
            for (int i = 0; i < limites.Length; i++)
            {
                if ((limites[i].Sentido == personaja.Posicion || limites[i].Sentido == Personaja.POSICION.NONE) && 
                    limites[i].Rotacion == Rotacion && 
                    limites[i].GetBounds().Intersects(personaja.GetFeetBounds()))
                {
                    if (limites[i].Sentido == Personaja.POSICION.ESPALDAS)
                    {
                        _canMoveForward = false;
                        stop = true;
                    }
                    else if (limites[i].Sentido == Personaja.POSICION.FRENTE)
                    {
                        _canMoveBackwards = false;
                        stop = true;
                    }

                    if ((limites[i].Sentido == personaja.Posicion || limites[i].Sentido == Personaja.POSICION.NONE) && limites[i].Actions.Length > 0)
                    {
                        for (int a = 0; a < limites[i].Actions.Length; a++)
                        {
                            if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.PICK_BALL)
                            {
                                // BroadcastMessage reaches this object and all its children.
                                // DontRequireReceiver means no error is raised when none of them
                                // handles PickBall.
                                BroadcastMessage("PickBall", limites[i].Actions[a].target, SendMessageOptions.DontRequireReceiver);
                            }
                            else if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.START_PUZZLE && limites[i].gameObject.activeInHierarchy)
                            {
                                // Linear search of puzzle definitions by id; pd stays null when
                                // the target matches none.
                                PuzzleData pd = null;
                                for(int j = 0; j < _puzzlesData.Length; j++)
                                {
                                    if(_puzzlesData[j].id == limites[i].Actions[a].target)
                                    {
                                        pd = _puzzlesData[j];
                                        break;
                                    }
                                }

                                // Only one puzzle at a time: a puzzle already open blocks new
                                // ones, and a solved puzzle is never reopened.
                                if (pd != null && !pd.solved && _currentPuzzle == null)
                                {
                                    CameraController.instance.Zoom = 5f;
                                    MainController.instance.interfaceJuego.ShowBolas();
                                    personaja.DisableButtons();                                
                                    personaja.Quieto(true);
                                    personaja.Hide(null, 0.5f);

                                    // The puzzle object is named after the puzzle id, and its
                                    // component is chosen by type. The component must derive from
                                    // PuzzleBase for the Init call below.
                                    _currentPuzzle = new GameObject(pd.id);
                                    switch (pd.type)
                                    {
                                        case PuzzleData.TYPE.ROTATION:
                                            _currentPuzzle.AddComponent<PuzzleRotation>();
                                            break;
                                        case PuzzleData.TYPE.UNRAVEL:
                                            _currentPuzzle.AddComponent<PuzzleUnravel>();
                                            break;
                                        case PuzzleData.TYPE.CONNECT_LINES:
                                            _currentPuzzle.AddComponent<PuzzleConnectLines>();
                                            break;
                                        case PuzzleData.TYPE.LIGHTS_OUT:
                                            _currentPuzzle.AddComponent<PuzzleLightsOut>();
                                            break;
                                        case PuzzleData.TYPE.STOP_AT_TIME:
                                            _currentPuzzle.AddComponent<PuzzleStopAtTime>();
                                            break;
                                        case PuzzleData.TYPE.ROTATE_BALL:
                                            _currentPuzzle.AddComponent<PuzzleRotateBall>();
                                            break;
                                    }

                                    _currentPuzzle.GetComponent<PuzzleBase>().Init(pd);
                                    // Returning skips the remaining limits and the speed reset
                                    // below, since the player is hidden and frozen while the
                                    // puzzle is shown.
                                    return;
                                }
                                else if (pd != null && pd.solved)
                                {
                                    // A solved puzzle's limit no longer stops the player. This
                                    // also overrides blocks set by limits handled earlier in the
                                    // same pass.
                                    _canMoveForward = true;
                                    _canMoveBackwards = true;

                                    stop = false;
                                }
                            }
                            else if(limites[i].Actions[a].type == ActionData.ACTION_TYPE.CHECK_TUTORIAL)
                            {
                                // ONCE actions fire the first time only and then keep their
                                // triggered flag, which is saved with the level data. ALWAYS
                                // actions fire on every contact.
                                if((limites[i].Actions[a].repeat == ActionData.REPEAT_TYPE.ONCE && !limites[i].Actions[a].triggered) || limites[i].Actions[a].repeat == ActionData.REPEAT_TYPE.ALWAYS)
                                {
                                    int index = 0;
                                    // The tutorial index comes from the target text; text that
                                    // does not parse leaves index at 0.
                                    int.TryParse(limites[i].Actions[a].target, out index);
                                    limites[i].Actions[a].triggered = true;
                                    Escenario.instance.personaja.CheckTuto(index);
                                }
                            }
                            else if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.PLAY_OFF_VOICE)
                            {
                                if ((limites[i].Actions[a].repeat == ActionData.REPEAT_TYPE.ONCE && !limites[i].Actions[a].triggered) || limites[i].Actions[a].repeat == ActionData.REPEAT_TYPE.ALWAYS)
                                {
                                    limites[i].Actions[a].triggered = true;
                                    instance.PlayVoiceOff(limites[i].Actions[a].target, limites[i].name);
                                }
                            }
                            else if(limites[i].Actions[a].type == ActionData.ACTION_TYPE.ENTER_LOOP)
                            {
                                // Data "0" enters the loop when walking in facing ESPALDAS, with
                                // the flash effect. Data "1" enters it facing FRENTE, without the
                                // flash. The limit's own background order picks the loop
                                // background.
                                if (limites[i].Actions[a].data == "0" && personaja.Posicion == Personaja.POSICION.ESPALDAS)
                                {
                                    EnterLoop(_fondosBase[limites[i].Orden - 1], true);
                                }
                                if (limites[i].Actions[a].data == "1" && personaja.Posicion == Personaja.POSICION.FRENTE)
                                {
                                    EnterLoop(_fondosBase[limites[i].Orden - 1], false);
                                }
                            }
                            else if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.EXIT_LOOP)
                            {
                                ExitLoop();
                            }
                            else if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.END_LOOP)
                            {                                
                                EndLoop();
                            }
                            else if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.END_LETHE)
                            {
                                // END_LETHE and END_MNEMOSYNE both start the ending; only the
                                // latter passes true to choose the second ending.
                                EndGame();
                            }
                            else if (limites[i].Actions[a].type == ActionData.ACTION_TYPE.END_MNEMOSYNE)
                            {
                                EndGame(true);
                            }
                        }
                    }

                    // A blocking limit halts the player at once rather than only forbidding the
                    // next move.
                    if (stop)
                    {
                        personaja.SetSpeed(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles the door of the second background in the window. Once z reaches the door's GlobalZ
    /// and the door is closed, forward movement is blocked and a player facing ESPALDAS is stopped.
    /// EnPuerta records that the player is at the door, and it is cleared when the door is open or
    /// z is back before it.
    /// </summary>
    private void CheckPuerta()
    {
        if (_fondos[1].GetComponent<FondoEscenario>().puerta != null)
        {
            ObjetoPuerta puerta = _fondos[1].GetComponent<FondoEscenario>().puerta;

            if (personaja.z >= puerta.GlobalZ)
            {
                if (puerta.Cerrada)
                {
                    // Voice 6 plays on the first frame the player walks into the door named
                    // "Puerta_Ojo" while facing ESPALDAS and still allowed forward; EnPuerta keeps
                    // it from repeating while the player stays there.
                    if(!puerta.EnPuerta && _canMoveForward && personaja.Speed > 0 && personaja.Posicion == Personaja.POSICION.ESPALDAS && puerta.name == "Puerta_Ojo")
                    {
                        SoundManager.PlayVoiceOff(6, false);
                    }
                    puerta.EnPuerta = true;

                    _canMoveForward = false;
                    if (personaja.Posicion == Personaja.POSICION.ESPALDAS)
                    {
                        personaja.SetSpeed(0);
                    }
                }
                else
                {
                    puerta.EnPuerta = false;
                }
            }
            else if (personaja.z < puerta.GlobalZ)
            {
                puerta.EnPuerta = false;
            }
        }
    }

    /// <summary>
    /// Closes the open puzzle and shows the player again. With back true the player also walks
    /// FRENTE, away from the limit that started the puzzle, so contact ends before buttons are
    /// enabled again. Does nothing when no puzzle is open.
    /// </summary>
    public void ExitPuzzle(bool back = true)
    {
        if (_currentPuzzle != null)
        {
            Destroy(_currentPuzzle);
            _currentPuzzle = null;
            personaja.Show(null, 0.5f);
            if (back)
            {
                personaja.Andar(Personaja.POSICION.FRENTE);
            }
            personaja.EnableButtons();
        }
    }

    /// <summary>
    /// Writes the merged level and puzzle arrays under DATA_PATH/data through DGCookie, with the
    /// same arguments LoadJSONEscenario reads with, and then saves the user game data.
    /// </summary>
    public void SaveJSONEscenario()
    {
        string path = MainController.DATA_PATH + "/data/";
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        string jsonFondo = JsonHelper.arrayToJson<FondoData>(_fondosBase);
        DGCookie.SaveCookieToFile(path + "dataf.json", jsonFondo, true, true, "<save-data-key>");

        string jsonPuzzle = JsonHelper.arrayToJson<PuzzleData>(_puzzlesData);
        DGCookie.SaveCookieToFile(path + "datap.json", jsonPuzzle, true, true, "<save-data-key>");

        MainController.instance.SaveUserGameData();
    }

    /// <summary>
    /// Loads the user data, then rebuilds the level and puzzle arrays. It returns false after
    /// deleting a save file that threw or read as null, so the caller can retry from a fresh copy.
    /// On success it also sets the player's z to the saved lastZ.
    /// </summary>
    public bool LoadJSONEscenario()
    {
        MainController.instance.LoadUserGameData();

        string path = MainController.DATA_PATH + "/data/";
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }

        // The bundled JSON is always the source of layout; save files only supply progress state.
        string baseFile = Resources.Load<TextAsset>("Levels/dataf").text;
        string basePuzzle = Resources.Load<TextAsset>("Levels/datap").text;

        // A one-shot request to discard saved progress: both save files are deleted and the flag
        // is cleared, so the next steps recreate them from the bundled data.
        if (MainController.instance.forceClean)
        {
            if (File.Exists(path + "dataf.json")) { 
                File.Delete(path + "dataf.json");
            }
            if (File.Exists(path + "datap.json"))
            {
                File.Delete(path + "datap.json");
            }
            MainController.instance.forceClean = false;
        }
        // A missing save file is seeded with the bundled content, so a first run loads the base
        // layout as its saved state.
        if (!File.Exists(path + "dataf.json"))
        {
            DGCookie.SaveCookieToFile(path + "dataf.json", baseFile, true, true, "<save-data-key>");
        }
        if (!File.Exists(path + "datap.json"))
        {
            DGCookie.SaveCookieToFile(path + "datap.json", basePuzzle, true, true, "<save-data-key>");
        }                

        string savedData = string.Empty;

        // An exception while reading leaves a corrupt file. Deleting it lets the retry in Init
        // start from a fresh copy.
        try
        {
            savedData = DGCookie.LoadCookieFromFile(path + "dataf.json", true, true, "<save-data-key>");
        }
        catch (Exception e)
        {
            Debug.Log("Exception : " + e);
            File.Delete(path + "dataf.json");
            return false;
        }        

        if (savedData == null)
        {
            File.Delete(path + "dataf.json");
            return false;
        }                

        // Both the saved and the bundled arrays are parsed. The saved one only provides field
        // values for the merge below.
        FondoData[] saved = JsonHelper.getJsonArray<FondoData>(savedData);
        _fondosBase = JsonHelper.getJsonArray<FondoData>(baseFile);

        // Copies runtime state only, matched by array position and only where the saved array is
        // long enough. Entries beyond the end of a saved array keep their bundled defaults, and a
        // changed position in the bundled data would pick up another entry's saved state.
        for(int i = 0; i < _fondosBase.Length; i++)
        {
            if(saved.Length > i)
            {
                _fondosBase[i].rotation = saved[i].rotation;

                if(_fondosBase[i].objetos != null && saved[i].objetos != null)
                {
                    for(int j = 0; j < _fondosBase[i].objetos.Length; j++)
                    {
                        if(saved[i].objetos.Length > j)
                        {
                            _fondosBase[i].objetos[j].pulsado = saved[i].objetos[j].pulsado;
							_fondosBase[i].objetos[j].inactive = saved[i].objetos[j].inactive;
						}
					}
                }

                if(_fondosBase[i].puerta != null && saved[i].puerta != null)
                {
                    for (int j = 0; j < _fondosBase[i].puerta.Length; j++)
                    {
                        if (saved[i].puerta.Length > j)
                        {
                            _fondosBase[i].puerta[j].cerrada = saved[i].puerta[j].cerrada;
                            _fondosBase[i].puerta[j].abriertaPrimeraVez = saved[i].puerta[j].abriertaPrimeraVez;
                        }
                    }
                }

                if(_fondosBase[i].palos != null && saved[i].palos != null)
                {
                    for(int j = 0; j < _fondosBase[i].palos.Length; j++)
                    {
                        if(saved[i].palos.Length > j)
                        {
                            _fondosBase[i].palos[j].activo = saved[i].palos[j].activo;
                            _fondosBase[i].palos[j].recogido = saved[i].palos[j].recogido;
						}
					}
                }

                if(_fondosBase[i].tripleTrigger != null && saved[i].tripleTrigger != null)
                {
                    for (int j = 0; j < _fondosBase[i].tripleTrigger.Length; j++)
                    {
                        if (saved[i].tripleTrigger.Length > j)
                        {
                            _fondosBase[i].tripleTrigger[j].triggered1 = saved[i].tripleTrigger[j].triggered1;
                            _fondosBase[i].tripleTrigger[j].triggered2 = saved[i].tripleTrigger[j].triggered2;
                            _fondosBase[i].tripleTrigger[j].triggered3 = saved[i].tripleTrigger[j].triggered3;
                        }
                    }
                }

                if (_fondosBase[i].musicTrigger != null && saved[i].musicTrigger != null)
                {
                    for (int j = 0; j < _fondosBase[i].musicTrigger.Length; j++)
                    {
                        if (saved[i].musicTrigger.Length > j)
                        {
                            _fondosBase[i].musicTrigger[j].triggered = saved[i].musicTrigger[j].triggered;
                        }
                    }
                }

                if(_fondosBase[i].triggers != null && saved[i].triggers != null)
                {
                    for (int j = 0; j < _fondosBase[i].triggers.Length; j++)
                    {
                        if (saved[i].triggers.Length > j)
                        {
                            _fondosBase[i].triggers[j].triggered = saved[i].triggers[j].triggered;
                            _fondosBase[i].triggers[j].active = saved[i].triggers[j].active;
                        }
                    }
                }

                if(_fondosBase[i].limites != null && saved[i].limites != null)
                {
                    for(int j = 0; j < _fondosBase[i].limites.Length; j++)
                    {
                        if(saved[i].limites.Length > j)
                        {
                            for(int k = 0; k < _fondosBase[i].limites[j].actions.Length; k++)
                            {
                                if(saved[i].limites[j].actions.Length > k)
                                {
                                    _fondosBase[i].limites[j].actions[k].triggered = saved[i].limites[j].actions[k].triggered;
                                }
                            }
                        }
                    }
                }

                if (_fondosBase[i].aroDatas != null && saved[i].aroDatas != null)
                {
                    for(int j = 0; j < _fondosBase[i].aroDatas.Length; j++)
                    {
                        if(saved[i].aroDatas.Length > j)
                        {
                            _fondosBase[i].aroDatas[j].rot = saved[i].aroDatas[j].rot;
                            _fondosBase[i].aroDatas[j].inactive = saved[i].aroDatas[j].inactive;
                        }
                    }
                }

                // Loop Scenario
                if (_fondosBase[i].loopData != null && saved[i].loopData != null)
                {
                    for(int j = 0; j < _fondosBase[i].loopData.Length; j++)
                    {
                        if(saved[i].loopData.Length > j)
                        {
                            _fondosBase[i].loopData[j].inactive = saved[i].loopData[j].inactive;
                            _fondosBase[i].loopData[j].ballsPicked = saved[i].loopData[j].ballsPicked;
                            _fondosBase[i].loopData[j].fragmentsPicked = saved[i].loopData[j].fragmentsPicked;                            
                        }
                    }
                }
            }
        }

        // The saved copy is no longer needed once its state has been merged.
        saved = null;

        try
        {
            savedData = DGCookie.LoadCookieFromFile(path + "datap.json", true, true, "<save-data-key>");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            File.Delete(path + "datap.json");
            return false;
        }

        if (savedData == null)
        {
            File.Delete(path + "datap.json");
            return false;
        }

        // Puzzle progress is merged the same way: by index, copying solved flags, piece positions
        // and placed balls only.
        PuzzleData[] savedPuzzle = JsonHelper.getJsonArray<PuzzleData>(savedData);
        _puzzlesData = JsonHelper.getJsonArray<PuzzleData>(basePuzzle);

        for (int i = 0; i < _puzzlesData.Length; i++)
        {
            if (savedPuzzle.Length > i)
            {
                _puzzlesData[i].solved = savedPuzzle[i].solved;
                _puzzlesData[i].solved1 = savedPuzzle[i].solved1;
                _puzzlesData[i].solved2 = savedPuzzle[i].solved2;
                _puzzlesData[i].pos1Off = savedPuzzle[i].pos1Off;
                _puzzlesData[i].pos1On = savedPuzzle[i].pos1On;
                _puzzlesData[i].pos2Off = savedPuzzle[i].pos2Off;
                _puzzlesData[i].pos2On = savedPuzzle[i].pos2On;
                _puzzlesData[i].ballsPositioned = savedPuzzle[i].ballsPositioned;
            }
        }

        savedPuzzle = null;

        // Repeats the z restore so callers other than Init also get the saved position.
        personaja.z = MainController.instance.userGameData.lastZ;

        return true;
    }

    /// <summary>
    /// z_primer_plano is in [0, 2), so the modulo 4 does not change it and the result lies in [1,
    /// 4). For example, z = 5.5 gives a fraction of 1.5 and a scale of 2^1.5 ≈ 2.83.
    /// </summary>
    public float GetScalaPrimerPlano()
    {
        return Mathf.Pow(2, z_primer_plano % 4);
    }

    /// <summary>
    /// Buttons of the three front backgrounds only; buttons further back are never pressed by
    /// walking.
    /// </summary>
    public ObjetoBoton[] GetBotonesCercanos()
    {
        List<ObjetoBoton> resultado = new List<ObjetoBoton>();
        resultado.AddRange(_fondos[0].GetComponent<FondoEscenario>().GetBotones());
        resultado.AddRange(_fondos[1].GetComponent<FondoEscenario>().GetBotones());
        resultado.AddRange(_fondos[2].GetComponent<FondoEscenario>().GetBotones());
        return resultado.ToArray();
    }

    /// <summary>
    /// Unlike buttons, every limit under this object is returned; CheckLimites then filters them by
    /// contact with the feet.
    /// </summary>
    public ObjetoLimite[] GetLimitesCercanos()
    {
        return GetComponentsInChildren<ObjetoLimite>();
    }

    /// <summary>
    /// Broadcast to this object and its children; each receiver of SetObjectInactiveZ decides
    /// whether the name is its own.
    /// </summary>
    public void SetObjectInactive(string name)
    {
        BroadcastMessage("SetObjectInactiveZ", name, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Adds the key or overwrites its value, so setting the same name twice keeps the last value.
    /// </summary>
    public void SetObjectState(string name, bool value)
    {
        if (objectsStatus.ContainsKey(name))
        {
            objectsStatus[name] = value;
        }
        else
        {
            objectsStatus.Add(name, value);
        }
    }

    /// <summary>
    /// A name that was never set reads as false.
    /// </summary>
    public bool GetObjectState(string name)
    {
        return objectsStatus.ContainsKey(name) && objectsStatus[name];
    }

    /// <summary>
    /// Records the state first, then tells the loaded objects. Objects not loaded at that moment
    /// can still read the stored state later.
    /// </summary>
    public void SetObject(string name, bool status = true)
    {
        SetObjectState(name, status);

        if (status)
        {
            BroadcastMessage("TurnOnObject", name, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            BroadcastMessage("TurnOffObject", name, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Broadcast to this object and its children with the target name; receivers that lack
    /// ChangeButtonState are skipped without error.
    /// </summary>
    public void ChangeState(string target)
    {
        BroadcastMessage("ChangeButtonState", target, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Passes the sender to the first loaded ObjetoTripleTrigger with the target name. Nothing
    /// happens when none is loaded.
    /// </summary>
    public void SetTriggerTriple(string target, string sender)
    {
        ObjetoTripleTrigger[] triples = GetComponentsInChildren<ObjetoTripleTrigger>();
        for (int i = 0; i < triples.Length; i++)
        {
            if (triples[i].name == target)
            {
                triples[i].SetTrigger(sender);
                return;
            }
        }
    }

    /// <summary>
    /// Passes sender and data to the first loaded music trigger with the target name.
    /// </summary>
    public void SetTriggerMusic(string target, string sender, string data)
    {
        ObjetoMusicTrigger[] musicTriggers = GetComponentsInChildren<ObjetoMusicTrigger>();
        for (int i = 0; i < musicTriggers.Length; i++)
        {
            if (musicTriggers[i].name == target)
            {
                musicTriggers[i].SetTrigger(sender, data);
                return;
            }
        }
    }    
    /// <summary>
    /// Plays every loaded musical-note button with the target name, not just the first, optionally
    /// with its light.
    /// </summary>
    public void PlayButtonNote(string target, bool withLight)
    {
        ObjetoBoton[] botones = GetComponentsInChildren<ObjetoBoton>();
        for (int i = 0; i < botones.Length; i++)
        {
            if (botones[i].Type == BotonData.TIPO.NOTA_MUSICA && botones[i].name == target)
            {
                botones[i].PlayNote(withLight);
            }
        }
    }
    /// <summary>
    /// Starts the music of the first loaded music trigger with the target name.
    /// </summary>
    public void PlayTriggerMusic(string target, string sender)
    {
        ObjetoMusicTrigger[] musicTriggers = GetComponentsInChildren<ObjetoMusicTrigger>();
        for (int i = 0; i < musicTriggers.Length; i++)
        {
            if (musicTriggers[i].name == target)
            {
                musicTriggers[i].PlayTriggerMusic(sender);
                return;
            }
        }
    }

    /// <summary>
    /// The voice id is parsed from the target text. Zero, negative or unparsable text plays
    /// nothing.
    /// </summary>
    public void PlayVoiceOff(string target, string sender)
    {
        int voiceId = 0;
        int.TryParse(target, out voiceId);

        if (voiceId > 0)
        {
            SoundManager.PlayVoiceOff(voiceId, false);
        }
    }

    /// <summary>
    /// TRIGGER PUERTA ANIMATION
    /// </summary>
    public void SetTriggerPuerta(string target, bool status, string sender)
    {
        // The parameters are built once and handed to the first loaded door with the target name.
        TriggerPuertaParameters parameters = new TriggerPuertaParameters();
        parameters.target = target;
        parameters.sender = sender;
        parameters.status = status;

        ObjetoPuerta[] puertas = GetComponentsInChildren<ObjetoPuerta>();
        bool encontrada = false;
        for (int i = 0; i < puertas.Length; i++)
        {
            if (puertas[i].name == target)
            {
                puertas[i].TriggerPuerta(parameters);
                encontrada = true;
                break;
            }
        }

        // Caso portal
        if (!encontrada)
        {
            // Door not loaded: the level data is searched for the first background whose first
            // door has this name and has not yet opened for the first time. The camera then
            // travels there to show it.
            for (int i = 0; i < _fondosBase.Length; i++)
            {
                if (_fondosBase[i].puerta.Length > 0 && _fondosBase[i].puerta[0].name == target && !_fondosBase[i].puerta[0].abriertaPrimeraVez)
                {
                    // The trip happens only when every triggerOn name is set true and no
                    // triggerOff name is true; a name that was never set counts as off.
                    bool must = true;
                    for (int u = 0; u < _fondosBase[i].puerta[0].triggerOn.Length; u++)
                    {
                        if (!objectsStatus.ContainsKey(_fondosBase[i].puerta[0].triggerOn[u]))
                        {
                            must = false;
                        }
                        else if (!objectsStatus[_fondosBase[i].puerta[0].triggerOn[u]])
                        {
                            must = false;
                        }
                    }
                    for (int u = 0; u < _fondosBase[i].puerta[0].triggerOff.Length; u++)
                    {
                        if (objectsStatus.ContainsKey(_fondosBase[i].puerta[0].triggerOff[u]) && objectsStatus[_fondosBase[i].puerta[0].triggerOff[u]])
                        {
                            must = false;
                        }
                    }

                    if (must)
                    {
                        // World z of the door: 2 units per background plus its local posZ, 2.5 in
                        // front. Background index 10 with posZ 1.2 gives 20 + 1.2 - 2.5 = 18.7.
                        float puertaZ = (i * 2) + _fondosBase[i].puerta[0].posZ - 2.5f;
                        float currZ = personaja.z;
                        personaja.DisableButtons();
                        personaja.Quieto(true);
                        // Sequence: hide the player, teleport to the door, wait 1.5 s, teleport
                        // back to the starting z, set dentro on light switches whose data name
                        // matches the sender, then show the player and restore control and zoom.
                        personaja.Hide(() => {
                            CameraController.instance.zoomEnabled = false;
                            GoToZ(puertaZ, () => {
                                DOVirtual.DelayedCall(1.5f, () => {
                                    GoToZ(currZ, () => {
                                        ObjetoBoton[] botones = GetBotonesCercanos();
                                        foreach (ObjetoBoton boton in botones)
                                        {
                                            if (boton.Data.name == sender)
                                            {
                                                if (boton.gameObject.GetComponent<ObjetoInterruptorLuz>())
                                                {
                                                    boton.gameObject.GetComponent<ObjetoInterruptorLuz>().dentro = true;
                                                }
                                            }
                                        }

                                        personaja.Show(() => {
                                            personaja.EnableButtons();
                                            CameraController.instance.zoomEnabled = true;
                                        }, 0.5f);
                                    }, false, BotonData.ROT_POS.NINGUNA);
                                });
                            }, false, BotonData.ROT_POS.NINGUNA);
                        }, 0.5f);
                    }

                    // Stops at the first matching unopened door even when its conditions fail.
                    return;
                }
            }
        }
    }
    /// <summary>
    /// TRIGGER ARO ANIMATION
    /// </summary>
    public void SetTrigger(string trigger, string sender, bool on = true)
    {
        // Records this sender's vote as trigger_sender, the key format that the condition checks
        // below look up.
        SetObjectState(trigger + "_" + sender, on);

        // Trigger data is searched across all backgrounds, so triggers work even when their
        // background is not loaded.
        TriggerData td = GetTriggerData(trigger);

        if (td != null && td.active)
        {
            // Fires only when every condition key trigger_condition is true, for example "T1_A"
            // and "T1_B" for conditions A and B, and no conditionsOff key is true.
            bool allDone = true;
            for (int i = 0; i < td.conditions.Length; i++)
            {
                string check = td.name + "_" + td.conditions[i];
                if (!objectsStatus.ContainsKey(check) || !objectsStatus[check])
                {
                    allDone = false;
                    break;
                }
            }

            // A conditionsOff sender that is currently on blocks the trigger.
            for (int i = 0; i < td.conditionsOff.Length; i++)
            {
                string check = td.name + "_" + td.conditionsOff[i];
                if (objectsStatus.ContainsKey(check) && objectsStatus[check])
                {
                    allDone = false;
                    break;
                }
            }

            // Nothing here stops a trigger that was already triggered from firing again when
            // another vote arrives.
            if (allDone)
            {
                td.triggered = true;

                // The sound is delayed 0.5 s to follow the action that completed the trigger.
                DOVirtual.DelayedCall(0.5f, () => {
                    SoundManager.OnSecuencia(3, 0);
                });

                if (td.actions.Length > 0)
                {
                    for (int i = 0; i < td.actions.Length; i++)
                    {
                        if (td.actions[i].type == ActionData.ACTION_TYPE.TURN_ON)
                        {
                            Escenario.instance.SetObject(td.actions[i].target, true);
                        }
                        else if (td.actions[i].type == ActionData.ACTION_TYPE.TURN_OFF)
                        {
                            Escenario.instance.SetObject(td.actions[i].target, false);
                        }
                        else if (td.actions[i].type == ActionData.ACTION_TYPE.SET_INACTIVE)
                        {
                            Escenario.instance.SetObjectInactive(td.actions[i].target);
                        }
                        else if (td.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_GOTO_PALO)
                        {
                            // Camera trip to a stick: its background index × 2 plus posZ, 3 in
                            // front. Index 12 with posZ 1.5 gives 24 + 1.5 - 3 = 22.5.
                            var dataPalo = GetPaloData(td.actions[i].target);
                            if (dataPalo != null)
                            {
                                float paloZ = (dataPalo.Value.Key * 2) + dataPalo.Value.Value.posZ - 3f;

                                float dist = Mathf.Abs(paloZ - personaja.z);

                                // A stick within 2 units is already on screen, so no trip is made.
                                if (dist > 2)
                                {
                                    personaja.DisableButtons();
                                    Escenario.instance.GotoZAndBack(paloZ, () => {
                                        Escenario.instance.personaja.EnableButtons();
                                    }, false);
                                }
                            }
                        }
                        else if (td.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_PUERTA_CARA)
                        {
                            // Broadcast with the trigger's own name, so receivers can tell which
                            // trigger fired.
                            BroadcastMessage("TriggerPuertaCara", td.name, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no background has a trigger with this name. The break only leaves the
    /// inner loop, so when several backgrounds share the name, the last one wins.
    /// </summary>
    public TriggerData GetTriggerData(string name)
    {
        TriggerData td = null;
        for (int i = 0; i < _fondosBase.Length; i++)
        {
            if (_fondosBase[i].triggers != null && _fondosBase[i].triggers.Length > 0)
            {
                for (int j = 0; j < _fondosBase[i].triggers.Length; j++)
                {
                    if (_fondosBase[i].triggers[j].name == name)
                    {
                        td = _fondosBase[i].triggers[j];
                        break;
                    }
                }
            }
        }

        return td;
    }

    /// <summary>
    /// Only loaded light switches are checked. If every one in the group is pressed, all of them
    /// are set inactive and the group sound plays. With no loaded switch in the group, the check
    /// passes and only the sound plays.
    /// </summary>
    public void SetTriggerGroup(string groupId, bool status, string sender)
    {
        ObjetoInterruptorLuz[] interruptores = GetComponentsInChildren<ObjetoInterruptorLuz>();
        bool canTriggerGroup = true;
        for (int i = 0; i < interruptores.Length; i++)
        {
            if (interruptores[i].Data.groupId == groupId && !interruptores[i].Data.pulsado)
            {
                canTriggerGroup = false;
            }
        }

        if (canTriggerGroup)
        {
            for (int i = 0; i < interruptores.Length; i++)
            {
                if (interruptores[i].Data.groupId == groupId)
                {
                    SetObjectInactive(interruptores[i].Data.name);
                }
            }

            SoundManager.OnGroupTriggered(groupId);
        }
    }

    /// <summary>
    /// Starts a teleport to nextZ, or with force true sets z at once and runs onComplete
    /// synchronously. A request during a running teleport is dropped, and its callback is never
    /// called.
    /// </summary>
    public void GoToZ(float nextZ, UnityAction onComplete = null, bool force = false, BotonData.ROT_POS rotDest = BotonData.ROT_POS.NINGUNA)
    {
        if (_teletransporting)
        {
            return;
        }

        if (rotDest == BotonData.ROT_POS.NINGUNA)
        {
            _rot_dest = rotDest;
        }
        else
        {
            _rot_dest = rotDest;
        }

        // Non-forced moves keep the callback until UpdateTeletransporte reports arrival.
        if(!force)
        {
            _onTeletransportationCompleted = onComplete;
            _teletransporting = true;
            _z_dest = nextZ;
            _z_prior = personaja.z;
        }
        else
        {
            personaja.z = nextZ;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// Callback run by UpdateTeletransporte when a non-forced GoToZ arrives.
    /// </summary>
    private UnityAction _onTeletransportationCompleted;

    /// <summary>
    /// Background order the player stands in, shifted 1.4 units ahead of the window's order. z =
    /// 0.7 gives floor(1.05) + 1 = 2, while CheckFondosOrder still treats the front as order 1.
    /// </summary>
    public int GetIdEscenarioPersonaja()
    {
        return (int)Mathf.Floor((personaja.z + 1.4f) / 2f) + 1;
    }

    /// <summary>
    /// Id of the background from GetIdEscenarioPersonaja, read from level data through the same
    /// 1-based order.
    /// </summary>
    public string GetIdFondoPersonaja()
    {
        return _fondosBase[GetIdEscenarioPersonaja() - 1].id;
    }

    /// <summary>
    /// Zero-based lookup; returns null when no data is loaded or the index is out of range.
    /// </summary>
    public FondoData GetEscenarioData(int index)
    {
        if (_fondosBase == null)
        {
            return null;
        }

        if (index < 0 || index >= _fondosBase.Length)
        {
            return null;
        }

        return _fondosBase[index];
    }

    /// <summary>
    /// Uses LINQ First, so an id that is not found throws InvalidOperationException instead of
    /// returning null.
    /// </summary>
    public PuzzleData GetPuzzleData(string namePuzzle)
    {
        return _puzzlesData.First(s => s.id == namePuzzle);
    }

    /// <summary>
    /// Returns the stick with its background index, searching backgrounds in order, or null when no
    /// stick has that name.
    /// </summary>
    public KeyValuePair<int, PaloData>? GetPaloData(string paloName)
    {
        for (int i = 0; i < _fondosBase.Length; i++)
        {
            foreach (PaloData palo in _fondosBase[i].palos)
            {
                if (palo.name == paloName)
                {
                    return new KeyValuePair<int, PaloData>(i, palo);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// First unsolved puzzle in data order. Throws InvalidOperationException once all are solved.
    /// </summary>
    public PuzzleData GetNextUnsolvedPuzzle()
    {
        return _puzzlesData.First(p => !p.solved);
    }

    /// <summary>
    /// Turns one loaded background by 90 degrees over 1.9 s and saves its rotation when done. The
    /// player is frozen with buttons off until the tween completes. When no loaded background has
    /// the id, only turn_target is cleared and control returns.
    /// </summary>
    public void RotateFondoEscenario(SENTIDO_GIRO sentido, string escenarioId)
    {
        personaja.DisableButtons();
        personaja.Quieto(true);

        FondoEscenario esc = null;
        foreach (GameObject go in _fondos)
        {
            if (go.GetComponent<FondoEscenario>() && go.GetComponent<FondoEscenario>().Id == escenarioId)
            {
                esc = go.GetComponent<FondoEscenario>();
                break;
            }
        }

        if (esc != null)
        {
            float giro = 0;
            if (sentido == SENTIDO_GIRO.TO_RIGHT)
            {
                giro = -90;
                SoundManager.OnGiro(0, true);
            }
            else if (sentido == SENTIDO_GIRO.TO_LEFT)
            {
                giro = 90;
                SoundManager.OnGiro(1, true);
            }

            // The destination is relative to the current angle, so repeated turns accumulate: 270
            // turned left becomes 360.
            float destino = esc.transform.localRotation.eulerAngles.z + giro;

            // Backgrounds whose id contains "rued" turn without the camera shake.
            if (!escenarioId.Contains("rued"))
            {
                CameraController.instance.camara.DOShakeRotation(1.5f, 0.4f, 6, 90f, true);
                CameraController.instance.camara.DOShakePosition(1.5f, 0.4f, 6, 90f, true);
            }

            esc.transform.DOLocalRotate(new Vector3(0, 0, destino), 1.9f, RotateMode.Fast).SetEase(DG.Tweening.Ease.InOutSine).OnComplete(() => {
                esc.SaveRotation();
                personaja.EnableButtons();
            });
        }
        else
        {
            Debug.Log("No se ha encontrado el escenario para rotar!!! (" + escenarioId + ")");
            instance.turn_target = string.Empty;
            personaja.EnableButtons();
        }
    }

    /// <summary>
    /// Turns a ring. A loaded ring is animated and snapped to a multiple of 90. A ring outside the
    /// window is turned in data only. Inactive rings, unknown ids and an empty id leave the ring as
    /// it is.
    /// </summary>
    public void RotateAro(SENTIDO_GIRO sentido, string aro_id)
    {
        if (aro_id == string.Empty)
        {
            return;
        }

        personaja.DisableButtons();
        personaja.Quieto(true);

        // Searches loaded rings by id_name; the data fallback below matches by name instead.
        ObjetoAro[] aros = GetComponentsInChildren<ObjetoAro>();
        ObjetoAro aro = null;
        for (int i = 0; i < aros.Length; i++)
        {
            if (aros[i].id_name == aro_id)
            {
                aro = aros[i];
                break;
            }
        }

        if (aro != null)
        {
            if (!aro.Inactive)
            {
                // Runs before the angle changes, so the ring can settle triggers for its current
                // position.
                aro.CheckTriggersBeforeRotation();

                float giro = 0;
                if (sentido == SENTIDO_GIRO.TO_RIGHT)
                {
                    giro = -90;
                    SoundManager.OnGiroAro(0, false);
                }
                else if (sentido == SENTIDO_GIRO.TO_LEFT)
                {
                    giro = 90;
                    SoundManager.OnGiroAro(1, false);
                }

                float destino = aro.transform.localRotation.eulerAngles.z + giro;
                // Snapping the destination absorbs drift from earlier tweens: 268 + 90 = 358
                // becomes 360.
                destino = Mathf.RoundToInt(destino / 90f) * 90f;

                aro.transform.DOLocalRotate(new Vector3(0, 0, destino), 1.9f, RotateMode.Fast).SetEase(DG.Tweening.Ease.InOutSine).OnComplete(() => {
                    // The final angle is snapped again after the tween before SaveRotation stores
                    // it.
                    float rot = aro.transform.localRotation.eulerAngles.z;
                    rot = Mathf.RoundToInt(rot / 90f) * 90f;
                    aro.transform.localRotation = Quaternion.Euler(0, 0, rot);
                    aro.SaveRotation();
                    personaja.EnableButtons();
                });
            }
            else
            {
                personaja.EnableButtons();
            }
        }
        else
        {
            // Ring not in the loaded window: its data is changed directly, so later loads show the
            // new angle.
            AroData aroData = null;
            foreach (FondoData fondo in _fondosBase)
            {
                if (fondo.aroDatas != null && fondo.aroDatas.Length > 0)
                {
                    for (int j = 0; j < fondo.aroDatas.Length; j++)
                    {
                        if (fondo.aroDatas[j].name == aro_id)
                        {
                            aroData = fondo.aroDatas[j];
                            break;
                        }
                    }
                }

                if (aroData != null)
                {
                    break;
                }
            }

            if (aroData != null && !aroData.inactive)
            {
                float giro = 0;
                if (sentido == SENTIDO_GIRO.TO_RIGHT)
                {
                    giro = -90;
                    SoundManager.OnGiro(0, true);
                }
                else if (sentido == SENTIDO_GIRO.TO_LEFT)
                {
                    giro = 90;
                    SoundManager.OnGiro(1, true);
                }

                // Keeps rot in 0 to 270: 270 + 90 = 360 becomes 0, and 0 - 90 = -90 becomes 270.
                aroData.rot += giro;
                if (aroData.rot == 360)
                {
                    aroData.rot = 0;
                }
                else if (aroData.rot == -90)
                {
                    aroData.rot = 270;
                }

                // Reaching 0 counts as the solved angle, so each TRIGGER action votes through
                // SetTrigger with the ring's name as sender.
                if (aroData.rot == 0 && aroData.actions != null && aroData.actions.Length > 0)
                {
                    for (int a = 0; a < aroData.actions.Length; a++)
                    {
                        if (aroData.actions[a].type == ActionData.ACTION_TYPE.TRIGGER)
                        {
                            instance.SetTrigger(aroData.actions[a].target, aroData.name, true);
                        }
                    }
                }

                // With no animation to wait for, control returns after a fixed 0.5 s.
                DOVirtual.DelayedCall(0.5f, () => {
                    personaja.EnableButtons();
                });
            }
            else
            {
                Debug.Log("No hemos encontrado el aro que hay que girar [" + aro_id + "]");
                personaja.EnableButtons();
            }
        }
    }

    /// <summary>
    /// Shows the player something at zz and returns control. Targets more than 3 units away use a
    /// hidden teleport there and back with a 1.5 s stay. Near targets instead zoom the camera in to
    /// size 2.5 over 1.5 s, optionally shake it, and zoom back over 2.5 s. onComplete runs at the
    /// end in both cases.
    /// </summary>
    public void GotoZAndBack(float zz, UnityAction onComplete, bool withShake = true)
    {
        float currZ = instance.personaja.z;

        // Example: from z = 20 a target at 24 is 4 away, so the teleport path is used; a target at
        // 22 uses the camera zoom.
        if (Mathf.Abs(zz - currZ) > 3)
        {
            instance.personaja.DisableButtons();
            instance.personaja.Quieto(true);
            instance.personaja.Hide(() => {
                CameraController.instance.zoomEnabled = false;
                // Buttons are disabled again on arrival, in case something enabled them during the
                // hide.
                instance.GoToZ(zz, () => {
                    personaja.DisableButtons();
                    Debug.Log("EnMedio");
                    DOVirtual.DelayedCall(1.5f, () => {
                        instance.GoToZ(currZ, () => {
                            // After the return trip, light switches under the feet get dentro set,
                            // since the player arrives already standing on them.
                            ObjetoBoton[] botones = instance.GetBotonesCercanos();
                            foreach (ObjetoBoton boton in botones)
                            {
                                if (boton.Rotacion == instance.Rotacion)
                                {
                                    if (boton.GetBounds().Intersects(instance.personaja.GetFeetBounds()) && boton.gameObject.GetComponent<ObjetoInterruptorLuz>())
                                    {
                                        boton.gameObject.GetComponent<ObjetoInterruptorLuz>().dentro = true;
                                    }
                                }
                            }

                            instance.personaja.Show(() => {
                                instance.personaja.EnableButtons();
                                CameraController.instance.zoomEnabled = true;
                                if (onComplete != null)
                                {
                                    onComplete();
                                }
                            }, 0.5f);
                        }, false, BotonData.ROT_POS.NINGUNA);
                    });
                }, false, BotonData.ROT_POS.NINGUNA);
            }, 0.5f);
        }
        else
        {
            // Remembers the camera size so the zoom-out returns exactly to it.
            float sizeCamara = CameraController.instance.camara.orthographicSize;
            instance.personaja.DisableButtons();
            instance.personaja.Quieto(true);
            CameraController.instance.zoomEnabled = false;

            if (withShake)
            {
                CameraController.instance.camara.DOShakePosition(2f, 0.25f, 10, 90f, true).SetEase(DG.Tweening.Ease.Linear);
            }

            // Buttons come back after the zoom-in, while the zoom-out is still running;
            // zoomEnabled stays off until that finishes.
            CameraController.instance.camara.DOOrthoSize(2.5f, 1.5f).OnComplete(() => {
                instance.personaja.EnableButtons();
                CameraController.instance.camara.DOOrthoSize(sizeCamara, 2.5f).OnComplete(() => {
                    CameraController.instance.zoomEnabled = true;
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            });
        }
    }

    /// <summary>
    /// Sends the player to the teleport exit whose extraData equals numSalida, computing the exit's
    /// z and the world rotation on arrival. lento picks the slower teleport speed. An exit number
    /// of 0 or an unknown number only logs.
    /// </summary>
    public void GotoObjetoSalidaTeletransporte(int numSalida, bool lento = false)
    {
        BotonData objetoSalida = null;
        FondoData containerFondoData = null;
        int containerIndex = -1;

        if (lento)
        {
            _speedTeletransporte = SPEED_TELETRANSPORTE_LENTO;
        }else
        {
            _speedTeletransporte = SPEED_TELETRANSPORTE_NORMAL;
        }

        if (numSalida != 0)
        {
            // Takes the first exit found in background order; the break only leaves the inner
            // loop, so containerIndex is checked to stop the outer one.
            for (int i = 0; i < _fondosBase.Length; i++)
            {
                for (int j = 0; j < _fondosBase[i].objetos.Length; j++)
                {
                    if (_fondosBase[i].objetos[j].tipo == BotonData.TIPO.SALIDA_TELETRANSPORTE && _fondosBase[i].objetos[j].extraData == numSalida.ToString())
                    {
                        containerFondoData = _fondosBase[i];
                        containerIndex = i;
                        objetoSalida = _fondosBase[i].objetos[j];
                        break;
                    }
                }
                if (containerIndex != -1)
                {
                    break;
                }
            }

            if (containerIndex != -1)
            {
                personaja.DisableButtons();
                float containerSizeZ = 2;
                float containerCenter = 0.46f;

                // Start of the exit's background in the same z units as the player, shifted back
                // by 2.46. Index 20 gives 40 - 2.46 = 37.54.
                float containerZ = containerIndex * containerSizeZ - (containerSizeZ + containerCenter);
                float objectZ = objetoSalida.posZ - 1;

                // posZ - 1 is adjusted by range: negatives are pulled 15% toward 0, values in (0,
                // 0.7] shrink by 30%, values above 7 shrink by 10%, and others stay. posZ 3 gives
                // 2 and a target of 39.54; posZ 0.5 gives -0.5 + 0.075 = -0.425.
                if (objectZ < 0)
                {
                    objectZ = objectZ + (0.15f * Mathf.Abs(objectZ));
                }
                else if (objectZ > 0 && objectZ <= 0.7f)
                {
                    objectZ = objectZ - (0.3f * Mathf.Abs(objectZ));
                }

                else if (objectZ > 7)
                {
                    objectZ = objectZ - (0.1f * Mathf.Abs(objectZ));
                }

                float nextZ = containerZ + objectZ;

                ObjetoBoton btCercano = personaja.GetBotonCercano(false);
                btCercano = null;

                personaja.sombra.SetActive(false);

                // The rotation target is computed inside the entry animation's callback, so it
                // uses the background's rotation at that moment.
                personaja.EntraTeletrasporte(() => {
                    BotonData.ROT_POS rotDest = BotonData.ROT_POS.NORMAL;

                    // Relative angle = 360 - background rotation + exit rotation, wrapped once.
                    // Background 90 with exit 0 gives 270; background 0 with exit 90 gives 450,
                    // then 90.
                    float rotFondo = (int)containerFondoData.rotation;
                    float rotSalida = (int)objetoSalida.baseRotationZ;
                    float rotRelativa = 360 - rotFondo + rotSalida;
                    if (rotRelativa >= 360)
                    {
                        rotRelativa -= 360;
                    }

                    // The integer angle is cast directly to ROT_POS.
                    rotDest = (BotonData.ROT_POS)((int)rotRelativa);

                    personaja.Hide(() =>
                    {
                        // Arrival: the nearest exit plays its drop effect, then the player
                        // reappears and steps out, with shadow and buttons restored last.
                        GoToZ(nextZ, () => {
                            btCercano = personaja.GetBotonCercano(true);
                            if (btCercano != null && btCercano.GetComponent<ObjetoSalidaTeletransporte>() != null)
                            {
                                btCercano.GetComponent<ObjetoSalidaTeletransporte>().PlayGotita();
                            }
                            personaja.Show(() => {
                                personaja.SalTeletrasporte(() => {
                                    personaja.sombra.SetActive(true);
                                    personaja.EnableButtons();
                                });
                            }, 0.15f);
                        }, false, rotDest);
                    }, 0.01f);
                });
            }
            else
            {
                Debug.Log("Parece que no hemos encontrado ningun destino posible, buscabamos la salida nº" + numSalida);
            }
        }
        else
        {
            Debug.Log("no hemos podido extraer el numero de salida que quieres");
        }
    }

    //LoopScenario
    public bool enLoop = false;    
    /// <summary>
    /// Loaded background the loop section repeats. Non-null while the loop is active, and cleared
    /// once the exit rebuild completes.
    /// </summary>
    public FondoEscenario escenarioLoop = null;
    /// <summary>
    /// Data of the background after the loop one, captured on entry and used to fill the slot just
    /// behind each rebuilt background.
    /// </summary>
    FondoData escenarioLoopNextData;

    /// <summary>
    /// Turns every background after the loop background into a copy of it, so walking forward stays
    /// inside the loop. With the flash, each replacement is delayed a further 0.25 s with an appear
    /// sound. Does nothing while already in the loop.
    /// </summary>
    private void EnterLoop(FondoData fondoDataParent, bool isFirst)
    {
        if (enLoop)
        {
            return;
        }

        Debug.Log("EnterLoop");

        if (!enLoop)
        {
            // The flash is skipped when the balls are already collected or when the loop is
            // re-entered from the other side.
            bool flash = true;
            if (GetComponentInChildren<LevelLoopController>() && GetComponentInChildren<LevelLoopController>().BolasRecogidas)
            {
                flash = false;
            }            
            if (!isFirst)
            {
                flash = false;
            }

            enLoop = true;
            // The loop background must be in the loaded window; otherwise the flag is set but
            // nothing is rebuilt.
            foreach (GameObject go in _fondos)
            {
                if (go.GetComponent<FondoEscenario>().Id == fondoDataParent.id)
                {
                    escenarioLoop = go.GetComponent<FondoEscenario>();
                    break;
                }
            }

            if (escenarioLoop != null)
            {
                int escenarioLoopIndex = _fondos.IndexOf(escenarioLoop.gameObject);
                // Needs at least one background after the loop background in the window.
                escenarioLoopNextData = _fondos[escenarioLoopIndex + 1].GetComponent<FondoEscenario>().Data;

                int i = escenarioLoopIndex;
                int contadorFlash = 1;
                // Each step overwrites one slot and fills the next one with the following scene,
                // so during the flash a new copy appears with the real continuation just behind
                // it.
                while ((i = i + 1) < _fondos.Count)
                {
                    // Each closure needs its own copy of the index; closures that captured i would
                    // all see its final value.
                    int i_cp = i;

                    // The last step reorders the window and starts the loop controller; every
                    // earlier step prepares the next slot.
                    UnityAction continuar = () => {
                        _fondos[i_cp].GetComponent<FondoEscenario>().Reset();
                        _fondos[i_cp].GetComponent<FondoEscenario>().Init(this, escenarioLoop.Orden, i_cp * 10, escenarioLoop.Data, true);
                        if (i_cp + 1 == _fondos.Count)
                        {
                            CheckFondosOrder();
                            escenarioLoop.GetComponent<LevelLoopController>().Init();
                        }
                        else
                        {
                            _fondos[i_cp + 1].GetComponent<FondoEscenario>().Reset();
                            _fondos[i_cp + 1].GetComponent<FondoEscenario>().Init(this, escenarioLoop.Orden + 1, (i_cp + 1) * 10, escenarioLoopNextData, true);
                        }
                    };

                    if (flash) {
                        Juggler.DelayCall(() => {
                            continuar();
                            SoundManager.PlayEffect(SoundManager.instance.sonidoAparecerEscenarios);
                        }, 0.25f * contadorFlash, true);
                    }else {
                        continuar();
                    }                                     

                    contadorFlash++;
                }
            }
        }
    }

    /// <summary>
    /// Leaves the loop only when the loop controller reports IsBlancoPropio, rebuilding the
    /// backgrounds after it from base data from the back forward, with the flash unless the balls
    /// are collected. Otherwise the player is pushed forward by one background and the loop's
    /// colour state is reset.
    /// </summary>
    private void ExitLoop()
    {
        if (enLoop)
        {
            Debug.Log("ExitLoop");

            if (escenarioLoop.GetComponent<LevelLoopController>().IsBlancoPropio)
            {
                Debug.Log("ExitLoop IsPropioBlanco");
                enLoop = false;

                if (escenarioLoop != null)
                {
                    bool flash = true;
                    if (GetComponentInChildren<LevelLoopController>() && GetComponentInChildren<LevelLoopController>().BolasRecogidas)
                    {
                        flash = false;
                    }

                    // During the flash the player is held until the last rebuild step enables
                    // buttons again.
                    if (flash)
                    {
                        personaja.Quieto(true);
                        personaja.DisableButtons();
                    }

                    int fondoIndex = _fondos.IndexOf(escenarioLoop.gameObject);
                    // Walks from the last slot down to the one just after the loop background.
                    int i = _fondos.Count;
                    int contadorFlash = 1;

                    // The background before the loop gets its normal sprite back.
                    _fondos[fondoIndex - 1].GetComponent<FondoEscenario>().ResetSprite();

                    escenarioLoop.GetComponent<LevelLoopController>().Exit();

                    while ((i = i - 1) > fondoIndex)
                    {
                        int i_cp = i;

                        UnityAction continuar = () => {
                            _fondos[i_cp].GetComponent<FondoEscenario>().Reset();
                            // Slot k places after the loop gets order Orden + k from base data;
                            // loop order 159 gives 160, 161 and so on.
                            int newOrden = escenarioLoop.Orden + (i_cp - fondoIndex);
                            float newPos = i_cp * 10;

                            _fondos[i_cp].GetComponent<FondoEscenario>().Init(this, newOrden, newPos, _fondosBase[newOrden - 1]);

                            // The final step, the slot right after the loop, reorders the window,
                            // clears the loop references and gives control back.
                            if (i_cp - 1 == fondoIndex)
                            {
                                CheckFondosOrder();
                                escenarioLoop = null;
                                escenarioLoopNextData = null;

                                personaja.EnableButtons();
                            }
                            else
                            {
                                // Meanwhile the slot in front shows the loop's follow-up scene
                                // until its own step replaces it.
                                _fondos[i_cp - 1].GetComponent<FondoEscenario>().Reset();
                                int newOrden2 = escenarioLoop.Orden + 1;
                                float newPos2 = (i_cp - 1) * 10;
                                _fondos[i_cp - 1].GetComponent<FondoEscenario>().Init(this, newOrden2, newPos2, escenarioLoopNextData);
                            }
                        };

                        if (flash)
                        {
                            Juggler.DelayCall(() => {
                                continuar();
                                SoundManager.PlayEffect(SoundManager.instance.sonidoAparecerEscenarios);
                            }, 0.25f * contadorFlash, true);
                        }
                        else
                        {
                            continuar();
                        }

                        contadorFlash++;
                    }
                }
            }
            else
            {
                Debug.Log("ExitLoop IsPropioBlanco false");
                escenarioLoop.GetComponent<LevelLoopController>().ResetFlash();
                if (personaja.Posicion == Personaja.POSICION.ESPALDAS)
                {
                    Debug.Log("ExitLoop IsPropioBlanco false FRENTE");
                    if (escenarioLoop.GetComponent<LevelLoopController>().IsBlanco)
                    {
                        Debug.Log("ExitLoop IsPropioBlanco false FRENTE isBlanco");
                        escenarioLoop.GetComponent<LevelLoopController>().PonPropioBlanco();
                    }
                    else
                    {
                        Debug.Log("ExitLoop IsPropioBlanco false FRENTE isNegro");
                        escenarioLoop.GetComponent<LevelLoopController>().PonPropioNegro();
                    }
                }                

                // Moves z forward by 2, exactly one background, and refreshes the window, so the
                // player stays in the repeating section instead of crossing out.
                personaja.z = personaja.z + 2;

                z_primer_plano = personaja.z - (Mathf.Floor(personaja.z / 2) * 2);
                _scalaPrimerPlano = GetScalaPrimerPlano();

                CheckFondosOrder();
                SetScales();

                escenarioLoop.GetComponent<LevelLoopController>().StartParpadeoCounter();
            }
            
        }
    }

    /// <summary>
    /// Blocks re-entry while EndLoop is running, since END_LOOP limits fire on every fixed step of
    /// contact.
    /// </summary>
    bool _endingLoop = false;
    /// <summary>
    /// Ends the loop at once, without flash, when the loop controller is white, its own white, and
    /// at least 3 recuerdos are collected. Otherwise it resets the loop's colour and moves the
    /// player back by one background.
    /// </summary>
    private void EndLoop()
    {
        if (escenarioLoop == null)
        {
            return;
        }

        if (_endingLoop)
        {
            return;
        }

        if (enLoop)
        {
            Debug.Log("EndLoop");
            _endingLoop = true;

            if (escenarioLoop.GetComponent<LevelLoopController>().IsBlanco && escenarioLoop.GetComponent<LevelLoopController>().IsBlancoPropio && escenarioLoop.GetComponent<LevelLoopController>().RecuerdosRecogidos >= 3)
            {
                Debug.Log("EndLoop   para fuera");
                enLoop = false;

                int fondoIndex = _fondos.IndexOf(escenarioLoop.gameObject);                

                escenarioLoop.GetComponent<LevelLoopController>().Exit();

                // Each slot after the loop background gets order Orden + distance from base data,
                // immediately and without delay.
                for (int igo = fondoIndex + 1; igo < _fondos.Count; igo++)
                {
                    _fondos[igo].GetComponent<FondoEscenario>().Reset();
                    int newOrden = escenarioLoop.Orden + (igo - fondoIndex);
                    float newPos = igo * 10;


                    _fondos[igo].GetComponent<FondoEscenario>().Init(this, newOrden, newPos, _fondosBase[newOrden - 1]);
                }

                CheckFondosOrder();

                escenarioLoop = null;
                escenarioLoopNextData = null;

                _endingLoop = false;
            }
            else
            {
                Debug.Log("EndLoop   no puede salir");
                escenarioLoop.GetComponent<LevelLoopController>().ResetFlash();
                if (escenarioLoop.GetComponent<LevelLoopController>().IsBlanco)
                {
                    escenarioLoop.GetComponent<LevelLoopController>().PonPropioBlanco();
                }
                else
                {
                    escenarioLoop.GetComponent<LevelLoopController>().PonPropioNegro();
                }

                // Moving z back by exactly 2 returns the player one background toward the loop
                // start.
                personaja.z = personaja.z - 2;

                z_primer_plano = personaja.z - (Mathf.Floor(personaja.z / 2) * 2);
                _scalaPrimerPlano = GetScalaPrimerPlano();

                CheckFondosOrder();
                SetScales();

                escenarioLoop.GetComponent<LevelLoopController>().StartParpadeoCounter();

                _endingLoop = false;
            }
        }
    }

    /// <summary>
    /// Backgrounds after the loop background in window order; empty when no loop is active.
    /// </summary>
    public FondoEscenario[] GetNextEscenariosLoop()
    {
        List<FondoEscenario> next = new List<FondoEscenario>();
        if(escenarioLoop != null)
        {
            int fondoIndex = _fondos.IndexOf(escenarioLoop.gameObject);
            int i = fondoIndex;
            while((i = i + 1) < _fondos.Count)
            {
                next.Add(_fondos[i].GetComponent<FondoEscenario>());
            }
        }

        return next.ToArray();
    }

    /// <summary>
    /// Background object just before the loop one, or null outside the loop. Expects the loop
    /// background not to be first in the window.
    /// </summary>
    public GameObject GetPreviousEscenarioLoop()
    {
        if (escenarioLoop != null)
        {
            return _fondos[_fondos.IndexOf(escenarioLoop.gameObject) - 1];
        }

        return null;
    }

    /// <summary>
    /// Gives a background the sprite of the order it would have outside the loop: loop order 159 at
    /// window index 1 and fe at index 3 gives order 161. Requires an active loop.
    /// </summary>
    public void SetSpriteLoopRelative(FondoEscenario fe)
    {
        int fondoIndex = _fondos.IndexOf(escenarioLoop.gameObject);
        int feIndex = _fondos.IndexOf(fe.gameObject);
        int nuevoOrden = escenarioLoop.Orden + (feIndex - fondoIndex);
        fe.GetComponent<SpriteRenderer>().sprite = GetSpriteAtOrder(nuevoOrden);
    }

    /// <summary>
    /// Guards EndGame so the ending starts once; Init clears it.
    /// </summary>
    bool _endingLethe = false;
    /// <summary>
    /// Chooses between the two endings in the callbacks that run later.
    /// </summary>
    bool _isMnemosyne = false;
    /// <summary>
    /// Stops the end-walk coroutine once the closing tween finishes.
    /// </summary>
    bool _stopAndaLethe = false;
    /// <summary>
    /// Starts one of the two endings: repeated voices are cancelled, the final loop music starts,
    /// input is disabled so FixedUpdate stops driving movement, and the shadow plays its ending
    /// animation drawn above everything. The character then walks on at half animation speed
    /// through the coroutine.
    /// </summary>
    private void EndGame(bool isMnemosyne = false)
    {
        if (_endingLethe)
        {
            return;
        }

        _endingLethe = true;
        
        // Voices 26 and 40 are cancelled so that they do not play over the ending.
        SoundManager.CancelVoiceOff26Repeat(true);
        SoundManager.CancelVoiceOff40Repeat(true);
        SoundManager.PlayLoopFinal();

        _isMnemosyne = isMnemosyne;
        personaja.DisableButtons();

        if (_isMnemosyne)
        {
            personaja.sombra.GetComponent<Animator>().Play("anim_sombra_final_buen");
        }
        else
        {
            personaja.sombra.GetComponent<Animator>().Play("anim_sombra_final");
        }
        // A sorting order of 1000 draws the shadow above the other sprites; AcabaYReinicia puts it
        // back to 99.
        personaja.sombra.GetComponent<SpriteRenderer>().sortingOrder = 1000;

        _stopAndaLethe = false;
        personaja.GetComponent<Animator>().speed = 0.5f;
        StartCoroutine(AndaEndLethe(OnCompleteAndarLethe));        
    }

    /// <summary>
    /// Walks the player forward by a fixed 0.0055 z per frame until stopped, calling
    /// onCompleteAndarLethe once when z first reaches 322. From z = 318 that takes about 4 / 0.0055
    /// ≈ 727 frames.
    /// </summary>
    private IEnumerator AndaEndLethe(UnityAction onCompleteAndarLethe)
    {
        Debug.LogError("Vamos alla");
        bool hallegado = false;
        while (!_stopAndaLethe)
        {
            if (personaja.z >= 322f && !hallegado)
            {
                hallegado = true;
                if(onCompleteAndarLethe != null)
                {
                    onCompleteAndarLethe();
                }
            }

            // adelante is forced on every frame, so UpdateAndaLoop keeps moving even if something
            // else cleared it.
            adelante = true;
            _speedScale = 0.11f / 20;

            UpdateAndaLoop();

            // One step per rendered frame, so the walk speed depends on frame rate.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Sets up the closing screens at z 322. Loader and end overlay start invisible, and either the
    /// Lethe text with achievement 10 or the Mnemosyne image at 1.3 scale with achievement 11 is
    /// shown. Then it runs the chain: loader tween, overlay tween, a 7 s hold, text or image tween,
    /// credits, and restart.
    /// </summary>
    public void OnCompleteAndarLethe()
    {
        MainController.instance.loader.GetComponent<CanvasGroup>().alpha = 0;
        MainController.instance.loader.SetActive(true);
        MainController.instance.overlayEnd.SetActive(true);
        MainController.instance.overlayEnd.GetComponent<CanvasGroup>().alpha = 0;
        if (!_isMnemosyne)
        {
            MainController.instance.textEnd.GetComponent<CanvasGroup>().alpha = 1;
            MainController.instance.textEnd.text = Textos.getText("txtEndLethe");
            MainController.instance.textEnd.gameObject.SetActive(true);
            PlatformManager.UnlockAchievement(10);
        }
        else
        {
            MainController.instance.goImgMnemosyne.GetComponent<RectTransform>().localScale = Vector3.one * 1.3f;
            MainController.instance.goImgMnemosyne.SetActive(true);
            MainController.instance.goImgMnemosyne.GetComponent<CanvasGroup>().alpha = 1;
            PlatformManager.UnlockAchievement(11);
        }
        // When the 2.5 s loader tween ends, the walk stops and the character stands at normal
        // animation speed. The Mnemosyne ending also plays voice 38 and a 14 s tween on its image.
        Juggler.TweenTo(MainController.instance.loader, 2.5f, null, false, null, null, null, null, 1, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, () => {
            _stopAndaLethe = true;
            personaja.Quieto(true);
            personaja.GetComponent<Animator>().speed = 1;
            adelante = false;
            if (_isMnemosyne)
            {
                SoundManager.PlayVoiceOff(38, false);
                Juggler.TweenTo(MainController.instance.goImgMnemosyne, 14, null, false, null, null, null, null, null, null, null, null, null, 1, 1, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
            }
            // After the 6 s overlay tween, the Lethe text or the Mnemosyne image gets a 1 s tween
            // with 0 where the earlier ones used 1, and then the credits roll.
            Juggler.TweenTo(MainController.instance.overlayEnd, 6, null, false, null, null, null, null, 1, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, () => {
                float extraTime = 7;
                if (_isMnemosyne)
                {
                    extraTime = 7;
                }
                // Both endings wait the same 7 s before the text or image tween.
                Juggler.DelayCall(() => {
                    if (_isMnemosyne)
                    {
                        Juggler.TweenTo(MainController.instance.goImgMnemosyne.gameObject, 1, null, false, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, () => {
                            PonCreditosFinales(() =>
                            {
                                AcabaYReinicia();
                            });
                        });
                    }
                    else
                    {
                        Juggler.TweenTo(MainController.instance.textEnd.gameObject, 1, null, false, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, () => {
                            PonCreditosFinales(() =>
                            {
                                AcabaYReinicia();
                            });
                        });
                    }
                }, extraTime, true);
            });
        });
    }

    /// <summary>
    /// Shows the end credits and calls onComplete when their scroll reports completion.
    /// </summary>
    private void PonCreditosFinales(UnityAction onComplete)
    {
        MainController.instance.goCreditosEnd.SetActive(true);
        MainController.instance.goCreditosEnd.GetComponent<CreditsCont>().EmpiezaScroll(true, () =>
        {
            onComplete();
        });
    }

    /// <summary>
    /// Closes the ending: the final music stops, the overlay is tweened over 2 s and hidden, the
    /// shadow's normal animation and sorting order come back, all sound is reset, and the game
    /// soft-resets. After reload, the loader is tweened over 1 s and hidden.
    /// </summary>
    private void AcabaYReinicia()
    {
        SoundManager.instance.StopLoopFinal();
        Juggler.TweenTo(MainController.instance.overlayEnd, 2, null, false, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, () =>
        {
            MainController.instance.overlayEnd.SetActive(false);
            // Undoes the shadow changes made in EndGame before the reload reuses the same
            // character.
            personaja.sombra.GetComponent<Animator>().Play("anim_sombra");
            personaja.sombra.GetComponent<SpriteRenderer>().sortingOrder = 99;
            SoundManager.ResetAll();
            MainController.instance.SoftResetAndReload(() => {
                Juggler.TweenTo(MainController.instance.loader, 1, null, false, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, () =>
                {
                    MainController.instance.loader.SetActive(false);
                });
            });
        });
    }
}
