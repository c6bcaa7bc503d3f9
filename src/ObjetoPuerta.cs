/*
 * Builds and drives a scene door from its PuertaData. Init places either one sprite or two sliding
 * halves, starts the door's 3D sound, adds optional puzzle markers on the halves and loads the
 * stored trigger states. It then either hands the door to a dedicated controller component or
 * settles it with CheckTriggers. After that, TriggerPuerta records each sender's status in
 * _triggers and re-runs CheckTriggers, which calls Abre or Cierra; TurnOnObject and TurnOffObject
 * open or close the door directly by name. Abre and Cierra share _animando and _tweenerPuerta, so
 * a new movement kills the running one.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ObjetoPuerta : MonoBehaviour
{
    /// <summary>
    /// Door definition given to Init; Abre and Cierra read and change its cerrada and
    /// abriertaPrimeraVez fields.
    /// </summary>
    private PuertaData _data;
    /// <summary>
    /// Parent order index; each step moves the door 2 units along the scene's depth in GlobalZ and
    /// in Abre's camera target.
    /// </summary>
    private int _ordenParent;

    /// <summary>
    /// Created only for the LADOS closure; for other closure modes both halves stay null.
    /// </summary>
    private GameObject puertaDer;
    private GameObject puertaIzq;

    /// <summary>
    /// Puzzle markers, created only when the linked puzzle is of TYPE.PUERTA; Cierra shows them and
    /// Abre hides them.
    /// </summary>
    private GameObject puzz1;
    private GameObject puzz2;

    private PuzzleData _puzzleData;

    public AudioSource audioSource;

    public bool EnPuerta = false;

    /// <summary>
    /// Local Y an ARRIBA door rises to when open; Cierra drops it back to -0.2.
    /// </summary>
    private const float Y_MAX_CIERRE_ARRIBA = 5.2f;

    /// <summary>
    /// True while an open or close tween runs; cleared in that tween's OnComplete or when a new
    /// movement kills it.
    /// </summary>
    private bool _animando;

    private Tweener _tweenerPuerta;

    /// <summary>
    /// Maps each sender name to its last reported status; CheckTriggers compares these with the
    /// triggerOn and triggerOff lists.
    /// </summary>
    Dictionary<string, bool> _triggers = new Dictionary<string, bool>();

    public int Orden { get { return _ordenParent; } }

    public bool Cerrada { get { return _data.cerrada; } }

    public float Z { get { return _data.posZ; } }

    /// <summary>
    /// Depth used for the 3D sound, e.g. Orden 3 and Z 0.5 give (2*2)+0.5-1.5 = 3.0.
    /// </summary>
    public float GlobalZ { get { return ((Orden - 1) * 2) + Z - (3.0f / 2f); } }

    public PuertaData Data { get { return _data; } }

    /// <summary>
    /// Must run before the first Update, which reads _data and audioSource.
    /// </summary>
    public void Init(PuertaData data, int orderParent)
    {

        _data = data;
        _ordenParent = orderParent;
        name = _data.name;

        // Takes a 3D source from SoundManager, which OnDestroy returns; the clip plays at start
        // only if the door begins closed.
        audioSource = SoundManager.getAudioSource3D();
        audioSource.clip = SoundManager.SonidosObjetos.getAudioIfExists(_data.audioClipKey);
        audioSource.loop = _data.audioLoop;
        audioSource.name = Data.name;
        if (this.Cerrada && audioSource.clip != null)
        {
            audioSource.Play();
        }

        Vector3 npos = Vector3.zero;
        Vector3 nscal = Vector3.one;

        // Default pose is local (0, -0.2, 1); -0.2 is the same closed Y that Cierra tweens an
        // ARRIBA door back to.
        npos.y = -0.2f;
        npos.z = 1;
        GetComponent<Transform>().localPosition = npos;

        if (_data.cierre == PuertaData.CIERRE.LADOS) nscal.x = nscal.y = nscal.z = 1.1f;
        GetComponent<Transform>().localScale = nscal;

        // Halves sit at X ±2.2 when closed and ±8 when open, the same end points that Cierra and
        // Abre tween to.
        if (_data.cierre == PuertaData.CIERRE.LADOS)
        {
            puertaDer = new GameObject("puerta_der");
            puertaIzq = new GameObject("puerta_izq");

            puertaDer.GetComponent<Transform>().SetParent(this.GetComponent<Transform>());
            puertaIzq.GetComponent<Transform>().SetParent(this.GetComponent<Transform>());

            float ypos = 0.2f;
            if (_data.name == "PUERTA_PUZZLE_PULPO") ypos = 0f;

            if (_data.cerrada)
            {
                puertaDer.GetComponent<Transform>().localPosition = new Vector3(2.2f, ypos, 0);
                puertaIzq.GetComponent<Transform>().localPosition = new Vector3(-2.2f, ypos, 0);
            }
            else
            {
                puertaDer.GetComponent<Transform>().localPosition = new Vector3(8f, ypos, 0);
                puertaIzq.GetComponent<Transform>().localPosition = new Vector3(-8f, ypos, 0);
            }

            puertaDer.GetComponent<Transform>().localScale = Vector3.one;
            puertaIzq.GetComponent<Transform>().localScale = Vector3.one;

            puertaDer.AddComponent<SpriteRenderer>();
            puertaDer.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
            puertaDer.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

            puertaIzq.AddComponent<SpriteRenderer>();
            puertaIzq.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormalDos);
            puertaIzq.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
        }
        else
        {
            // Single-sprite modes (ARRIBA, ESCALA and any others) move, scale or rotate the root
            // object itself.
            gameObject.AddComponent<SpriteRenderer>();
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
            GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

            if (!_data.cerrada)
            {

                // A zero vector means no override, so an override of exactly (0,0,0) cannot be
                // stored.
                if (_data.lposvector != Vector3.zero)
                {
                    GetComponent<Transform>().localPosition = _data.lposvector;
                }
                if (_data.lscalvector != Vector3.zero)
                {
                    GetComponent<Transform>().localScale = _data.lscalvector;
                }

                // An ARRIBA door that starts open is placed at its raised Y at once, with no
                // tween; the Y matches Abre's targets (8.2 for PuertaPulpo).
                if (_data.cierre == PuertaData.CIERRE.ARRIBA)
                {
                    Vector3 pos = GetComponent<Transform>().localPosition;
                    if (_data.name == "PuertaPulpo")
                    {
                        pos.y = 8.2f;
                    }
                    else
                    {
                        pos.y = Y_MAX_CIERRE_ARRIBA;
                    }
                    GetComponent<Transform>().localPosition = pos;
                }
                else if (_data.cierre == PuertaData.CIERRE.ESCALA)
                {
                    // The open ESCALA pose is blown up and hidden; Cierra enables the renderer
                    // again and shrinks it to 1.
                    GetComponent<Transform>().localScale = new Vector3(30, 30, 30);
                    GetComponent<SpriteRenderer>().enabled = false;
                }
            }
            else
            {
                if (_data.lposvector != Vector3.zero)
                {
                    GetComponent<Transform>().localPosition = _data.lposvector;
                }
                if (_data.lscalvector != Vector3.zero)
                {
                    GetComponent<Transform>().localScale = _data.lscalvector;
                }
            }
        }
        // Forces z back to 1 after any lposvector override.
        if (name == "PuertaPulpo")
        {
            Vector3 tpos = GetComponent<Transform>().localPosition;
            tpos.z = 1f;
            GetComponent<Transform>().localPosition = tpos;
        }

        if (_data.puzzleAsociado != string.Empty)
        {
            _puzzleData = Escenario.instance.GetPuzzleData(_data.puzzleAsociado);

            if (_puzzleData.type == PuzzleData.TYPE.PUERTA)
            {
                puzz1 = new GameObject("puzz1");
                puzz2 = new GameObject("puzz2");

                // Markers are parented to the two halves, so a PUERTA-type puzzle needs a LADOS
                // door here.
                puzz1.GetComponent<Transform>().SetParent(puertaDer.GetComponent<Transform>());
                puzz2.GetComponent<Transform>().SetParent(puertaIzq.GetComponent<Transform>());

                puzz1.GetComponent<Transform>().localPosition = new Vector3(0.75f, 0, 0);
                puzz2.GetComponent<Transform>().localPosition = new Vector3(-0.75f, 0, 0);

                puzz1.GetComponent<Transform>().localScale = Vector3.one;
                puzz2.GetComponent<Transform>().localScale = Vector3.one;

                puzz1.AddComponent<SpriteRenderer>();
                // A solved slot shows its On sprite and is hidden if the door is already open; an
                // unsolved slot shows its Off sprite.
                if (!_puzzleData.solved1)
                {
                    puzz1.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _puzzleData.pos1Off);
                }
                else
                {
                    puzz1.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _puzzleData.pos1On);
                    if (!_data.cerrada) puzz1.SetActive(false);
                }
                // Order 1 draws the marker above the half's sprite, whose sortingOrder is left at
                // the default 0.
                puzz1.GetComponent<SpriteRenderer>().sortingOrder = 1;
                puzz1.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

                puzz2.AddComponent<SpriteRenderer>();
                if (!_puzzleData.solved2)
                {
                    puzz2.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _puzzleData.pos2Off);
                }
                else
                {
                    puzz2.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _puzzleData.pos2On);
                    if (!_data.cerrada) puzz2.SetActive(false);
                }
                puzz2.GetComponent<SpriteRenderer>().sortingOrder = 1;
                puzz2.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;
            }
        }

        // Loads stored statuses for each listed trigger; a name with no stored status stays out of
        // _triggers, which CheckTriggers counts as not on.
        for (int i = 0; i < _data.triggerOn.Length; i++)
        {
            if (Escenario.instance.objectsStatus.ContainsKey(_data.triggerOn[i])) AddTrigger(_data.triggerOn[i], Escenario.instance.objectsStatus[_data.triggerOn[i]]);
        }
        for (int i = 0; i < _data.triggerOff.Length; i++)
        {
            if (Escenario.instance.objectsStatus.ContainsKey(_data.triggerOff[i])) AddTrigger(_data.triggerOff[i], Escenario.instance.objectsStatus[_data.triggerOff[i]]);
        }

        // These two doors hand control to their controller components and skip CheckTriggers;
        // every other door is settled with init true, so no door sound and no achievement.
        if (_data.name == "PUERTA_86")
        {
            gameObject.AddComponent<ObjetoControladorTriangulos>().Init(_data);
        }
        else if (_data.name == "PuertaPulpo")
        {
            gameObject.AddComponent<ObjetoControladorPuertaPulpo>().Init(_data);
        }
        else
        {
            CheckTriggers(true);
        }
    }

    /// <summary>
    /// Abre la puerta
    /// </summary>
    /// <param name="init">True - inicialización del escenario</param>
    public void Abre(bool init = false, UnityAction onComplete = null)
    {
        // Reopening an open door is ignored, except during init where the open pose still has to
        // be applied. A caller waiting on the opening goes on at once.
        if (!_data.cerrada && !init)
        {
            if (onComplete != null) onComplete();
            return;
        }

        // Set at once so checks made during the tween already see the door as open; the tween's
        // OnComplete sets it again.
        _data.cerrada = false;

        // A first opening outside a teleport plays a camera sequence, and onComplete waits for it
        // to end.
        if (!_data.abriertaPrimeraVez && !Escenario.instance.Teletransporting)
        {
            // Equals Orden*2 + posZ - 3, half a unit above GlobalZ; e.g. Orden 2 and posZ 1 give
            // 2.
            float targetZ = ((_ordenParent + 1 - 1) * 2) + _data.posZ - 3.0f;
            float currentZ = Escenario.instance.personaja.z;

            // If the door lies more than 3 units ahead of the character, the camera travels to it,
            // holds for 1.5 s and returns before the character shows again.
            if (targetZ - currentZ > 3)
            {
                Escenario.instance.personaja.DisableButtons();
                Escenario.instance.personaja.Quieto(true);
                Escenario.instance.personaja.Hide(delegate {
                    CameraController.instance.zoomEnabled = false;
                    Escenario.instance.GoToZ(targetZ, delegate {
                        DOVirtual.DelayedCall(1.5f, delegate {
                            Escenario.instance.GoToZ(currentZ, delegate {
                                // Back at the character, every light switch with the current
                                // rotation whose bounds overlap the character's feet gets its
                                // dentro flag set.
                                ObjetoBoton[] botonesCercanos = Escenario.instance.GetBotonesCercanos();
                                foreach (ObjetoBoton botonCercano in botonesCercanos)
                                {
                                    if (botonCercano.Rotacion == Escenario.instance.Rotacion)
                                    {
                                        if (botonCercano.GetBounds().Intersects(Escenario.instance.personaja.GetFeetBounds()))
                                        {
                                            if (botonCercano.gameObject.GetComponent<ObjetoInterruptorLuz>())
                                            {
                                                botonCercano.gameObject.GetComponent<ObjetoInterruptorLuz>().dentro = true;
                                            }
                                        }
                                    }
                                }
                                // Input, zoom and onComplete are restored only once the
                                // character's show finishes.
                                Escenario.instance.personaja.Show(delegate {
                                    Escenario.instance.personaja.EnableButtons();
                                    CameraController.instance.zoomEnabled = true;
                                    if (onComplete != null) onComplete();
                                }, 0.5f);
                            });
                        });
                    });
                }, 0.5f);
            }
            else
            {
                // Keeps the ortho size so the zoom can be restored afterwards.
                float orthoSize = CameraController.instance.camara.orthographicSize;
                Escenario.instance.personaja.DisableButtons();
                Escenario.instance.personaja.Quieto(true);
                CameraController.instance.zoomEnabled = false;
                CameraController.instance.camara.DOShakePosition(2f, 0.25f, 10, 90, true).SetEase(Ease.Linear);
                // Zooms in to 2.5 over 1.5 s during a 2 s shake, then zooms back over 2.5 s;
                // buttons come back at the end of the zoom-in unless a puzzle is open.
                CameraController.instance.camara.DOOrthoSize(2.5f, 1.5f).OnComplete(delegate {
                    if (Escenario.instance._currentPuzzle == null)
                    {
                        Escenario.instance.personaja.EnableButtons();
                    }
                    CameraController.instance.camara.DOOrthoSize(orthoSize, 2.5f).OnComplete(() => {
                        CameraController.instance.zoomEnabled = true;
                        if (onComplete != null) onComplete();
                    });
                });
            }
        }
        else if (!_data.abriertaPrimeraVez && Escenario.instance.Teletransporting)
        {
            // A first opening during a teleport only shakes the camera after 0.75 s; input and
            // zoom are left alone.
            CameraController.instance.camara.DOShakePosition(2f, 0.25f, 10, 90, true).SetEase(Ease.Linear).SetDelay(0.75f);
        }
        // Without the first-opening camera sequence there is nothing to wait for.
        if ((_data.abriertaPrimeraVez || Escenario.instance.Teletransporting) && onComplete != null)
        {
            onComplete();
        }

        if (!init)
        {
            // The second argument tells SoundManager whether this is the first opening.
            SoundManager.OnOpenDoor(this, !_data.abriertaPrimeraVez);
        }
        
        if(!_data.abriertaPrimeraVez && !init)
        {
            // Achievements fire only on a first opening that is not part of scene setup.
            if (name == "PUERTA_7") PlatformManager.UnlockAchievement(0);
            else if (name == "Puerta_Ojo") PlatformManager.UnlockAchievement(1);
        }
        
        // Set only after the checks above, so they all see the value from before this opening.
        _data.abriertaPrimeraVez = true;
        
        // Kills any running tween, including a closing one, so the opening starts from the door's
        // current pose.
        if (_animando)
        {
            if (_tweenerPuerta != null)
            {
                _tweenerPuerta.Kill();
                _tweenerPuerta = null;
            }
            _animando = false;
        }

        if (!_animando)
        {
            _animando = true;
            if (_data.cierre == PuertaData.CIERRE.ARRIBA)
            {
                float targetY = Y_MAX_CIERRE_ARRIBA;
                if (_data.name == "PuertaPulpo")
                {
                    targetY = 8.2f;
                }
                // Rises over 1.5 s with an InCubic ease, matching the raised Y that Init uses.
                _tweenerPuerta = transform.DOLocalMoveY(targetY, 1.5f ).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    _data.cerrada = false;
                    _animando = false;
                });
            }
            else if (_data.cierre == PuertaData.CIERRE.ESCALA)
            {
                // Grows to scale 20, then hides the sprite; Update keeps spinning the hidden
                // object.
                _tweenerPuerta = transform.DOScale(20, 1.5f ).SetEase(Ease.InExpo).OnComplete(() =>
                {
                    _data.cerrada = false;
                    _animando = false;
                    GetComponent<SpriteRenderer>().enabled = false;
                });
            }
            else if (_data.cierre == PuertaData.CIERRE.LADOS)
            {
                // Only the right half's tweener is stored; the left half's tweens are killed on
                // its transform.
                puertaIzq.GetComponent<Transform>().DOKill();
                puertaIzq.GetComponent<Transform>().DOLocalMoveX(-8, 1 ).SetEase(Ease.InCubic);
                _tweenerPuerta = puertaDer.GetComponent<Transform>().DOLocalMoveX(8, 1 ).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    _data.cerrada = false;
                    _animando = false;
                });
            }
        }
        else
        {
            _data.cerrada = false;
        }

        // Markers exist only for PUERTA puzzles and are hidden whenever the door opens.
        if (puzz1 != null)
        {
            puzz1.SetActive(false);
        }
        if (puzz2 != null)
        {
            puzz2.SetActive(false);
        }
    }

    public void Cierra(bool init = false)
    {
        // The close sound plays only when an open door closes outside of setup.
        if (!init && !_data.cerrada)
        {
            SoundManager.OnCloseDoor(this);
        }
        if (_animando)
        {
            if (_tweenerPuerta != null)
            {
                _tweenerPuerta.Kill();
                _tweenerPuerta = null;
            }
            _animando = false;
        }

        if (!_animando)
        {
            _animando = true;
            // Marked closed before the tween, so trigger checks during the animation see it as
            // closed.
            _data.cerrada = true;
            if (_data.cierre == PuertaData.CIERRE.ARRIBA)
            {
                // Drops to the default Y of -0.2 over 0.75 s with a bounce ease.
                _tweenerPuerta = transform.DOLocalMoveY(-0.2f, 0.75f ).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    _data.cerrada = true;
                    _animando = false;
                });
            }
            else if (_data.cierre == PuertaData.CIERRE.ESCALA)
            {
                // Re-enabled first because the open ESCALA pose has its renderer hidden.
                GetComponent<SpriteRenderer>().enabled = true;
                _tweenerPuerta = transform.DOScale(1, 0.75f ).SetEase(Ease.OutExpo).OnComplete(() =>
                {
                    _data.cerrada = true;
                    _animando = false;
                });
            }
            else if (_data.cierre == PuertaData.CIERRE.LADOS)
            {
                // Stops the left half's opening tween, which _tweenerPuerta does not hold.
                puertaIzq.GetComponent<Transform>().DOKill();
                puertaIzq.GetComponent<Transform>().DOLocalMoveX(-2.2f, 0.75f ).SetEase(Ease.OutBounce);
                _tweenerPuerta = puertaDer.GetComponent<Transform>().DOLocalMoveX(2.2f, 0.75f ).SetEase(Ease.OutBounce).OnComplete(() =>
                {
                    _data.cerrada = true;
                    _animando = false;
                });
            }
        }

        // Markers show again whenever the door closes.
        if (puzz1 != null)
        {
            puzz1.SetActive(true);
        }
        if (puzz2 != null)
        {
            puzz2.SetActive(true);
        }
    }

    private void Update()
    {
        if (Escenario.instance.Paused) return;

        // ESCALA doors spin 1 degree per frame, so the spin speed depends on the frame rate.
        if (_data.cierre == PuertaData.CIERRE.ESCALA)
        {
            Vector3 newRot = GetComponent<Transform>().localRotation.eulerAngles;
            newRot.z = newRot.z - 1;

            GetComponent<Transform>().localRotation = Quaternion.Euler(newRot);
        }
        // Unity's bool conversion skips a missing or destroyed source.
        if (audioSource)
        {
            SoundManager.Update3DSound(audioSource, _data.posX, GlobalZ);
        }
    }

    private void OnDestroy()
    {
        // Returns the pooled source taken in Init.
        SoundManager.returnAudioSource(audioSource);
        audioSource = null;
    }

    public void TurnOnObject(string objName)
    {
        if (objName == name)
        {
            // Opens only a closed door, since Abre would otherwise ignore it.
            if (_data.cerrada) Abre(false);
        }
    }

    public void TurnOffObject(string objName)
    {
        if (objName == name)
        {
            // Closes even an already closed door, restarting the closing tween from its current
            // pose.
            Cierra();
        }
    }

    /// <summary>
    /// Adds or overwrites the entry, so the latest status from each sender wins.
    /// </summary>
    public void AddTrigger(TriggerPuertaParameters param)
    {
        if (_triggers.ContainsKey(param.sender))
        {
            _triggers[param.sender] = param.status;
        }
        else
        {
            _triggers.Add(param.sender, param.status);
        }
    }

    public void AddTrigger(string sender, bool status)
    {
        if (_triggers.ContainsKey(sender))
        {
            _triggers[sender] = status;
        }
        else
        {
            _triggers.Add(sender, status);
        }
    }

    public void TriggerPuerta(TriggerPuertaParameters param)
    {
        // Doors react only to parameters whose target matches their data name; a door with
        // ObjetoControladorTriangulos lets that component handle the trigger.
        if (param.target == _data.name)
        {
            if (GetComponent<ObjetoControladorTriangulos>() != null)
            {
                GetComponent<ObjetoControladorTriangulos>().TriggerPuerta(param);
            }
            else
            {
                AddTrigger(param);
                CheckTriggers();
            }
        }
    }

    /// <summary>
    /// Opens only when every triggerOn sender has reported true, no triggerOff sender has reported
    /// true and at least one status is recorded. For example, with triggerOn {A,B}, triggerOff {C}
    /// and statuses {A:true, B:true, C:false} the door opens; C:true or a missing B closes it.
    /// </summary>
    private void CheckTriggers(bool init = false)
    {
        // Doors with both lists empty are never moved from here.
        if (_data.triggerOff.Length == 0 && _data.triggerOn.Length == 0) return;

        bool lOk = true;

        for (int i = 0; i < _data.triggerOn.Length; i++)
        {
            if (!_triggers.ContainsKey(_data.triggerOn[i]))
            {
                lOk = false;
            }
            else
            {
                if (!_triggers[_data.triggerOn[i]]) lOk = false;
            }
        }
        for (int i = 0; i < _data.triggerOff.Length; i++)
        {
            if (_triggers.ContainsKey(_data.triggerOff[i]))
            {
                if (_triggers[_data.triggerOff[i]]) lOk = false;
            }
        }
        // With nothing recorded, a door that has only triggerOff entries stays closed.
        if (_triggers.Count == 0) lOk = false;

        if (lOk)
        {
            // Init passes its flag through, so a door settled during setup opens or closes with no
            // sound and no achievement.
            if (_data.cerrada) Abre(init);
        }
        else
        {
            if (!_data.cerrada) Cierra(init);
        }
    }

    public void Puzzle1On(string idPuzz)
    {
        // Only the matching puzzle id changes the sprite; the marker stays visible until the door
        // opens.
        if (puzz1 != null && _puzzleData.id == idPuzz)
        {
            puzz1.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _puzzleData.pos1On);
        }
    }

    public void Puzzle2On(string idPuzz)
    {
        if (puzz2 != null && _puzzleData.id == idPuzz)
        {
            puzz2.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _puzzleData.pos2On);
        }
    }

    public Dictionary<string, bool> GetTriggers()
    {
        // Returns the live dictionary, so changes made by a caller affect later CheckTriggers
        // results.
        return _triggers;
    }
}

/// <summary>
/// Message sent to doors: sender is the trigger's key in _triggers, target is the door name and
/// status is on or off.
/// </summary>
public class TriggerPuertaParameters
{
    public string sender;
    public string target;
    public bool status;
}
