/*
 * Runs a puzzle where the player first drops held balls onto three marked slots on a sphere, then
 * spins the sphere by dragging until every ball on it reports itself placed. Init restores which
 * slots are filled from _data.ballsPositioned, spawns the sphere and a flash effect under the
 * puzzle camera, and disables the gravity scripts and zones. An opening camera tween then either
 * starts play or enables dragging. Update handles the back key, hands rotation to UpdateRotateBall
 * once started, and raycasts for drops on empty slots. StartGame switches to the spinning phase,
 * and ExitPuzzle, guarded by exiting, logs analytics and tears everything down through tween
 * callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Analytics;



/*
    *
     * ------------
     * 
     * Necesita 3 bolitas en una esfera en movimiento
     * 
     * 
    **/

public class PuzzleRotateBall : PuzzleBase
{
    /// <summary>
    /// Torque multiplier applied to each frame's pointer movement in UpdateRotateBall.
    /// </summary>
    private const float SPEED = 50f;
    /// <summary>
    /// Set once all three slots are filled and StartGame has run; it gates rotation and the win
    /// check in Update, and ExitPuzzle clears it.
    /// </summary>
    bool started = false;

    int[] bolasStatus;
    GameObject flashpuerta;

    /// <summary>
    /// colocado1, colocado2 and colocado3 track the slots bolica_6, bolica_7 and bolica_4
    /// respectively.
    /// </summary>
    bool colocado1 = false;
    bool colocado2 = false;
    bool colocado3 = false;

    /// <summary>
    /// Real-time start in seconds, unaffected by Time.timeScale, used by ExitPuzzle to report
    /// minutes spent.
    /// </summary>
    private float _initTime;

    GameObject bola;

    bool disableUpdate = false;

    /// <summary>
    /// Pointer position from the previous frame of a drag; the per-frame difference drives the
    /// torque.
    /// </summary>
    Vector2 _inputPointerLastPosition = Vector2.zero;
    bool _moving = false;

    /// <summary>
    /// Re-entry guard for ExitPuzzle, since both the back key and a win call it and the teardown
    /// tweens must be scheduled once.
    /// </summary>
    bool exiting = false;

    public override void Init(PuzzleData data)
    {
        base.Init(data);

        Debug.LogWarning("INIT PUZZLE ROTATE BALL");

        exiting = false;

        _initTime = Time.realtimeSinceStartup;

        // palos y bolas
        if (_data.ballsPositioned == 0)
        {
            // Saved balls fill from colocado3 backwards: one marks only colocado3, two mark
            // colocado2 and colocado3, and any count of three or more marks all three.
            colocado1 = false;
            colocado2 = false;
            colocado3 = false;
        }
        else if (_data.ballsPositioned == 1)
        {
            colocado1 = false;
            colocado2 = false;
            colocado3 = true;
        }
        else if (_data.ballsPositioned == 2)
        {
            colocado1 = false;
            colocado2 = true;
            colocado3 = true;
        }
        else if (_data.ballsPositioned >= 3)
        {
            colocado1 = true;
            colocado2 = true;
            colocado3 = true;
        }


        SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Entrar);
        flashpuerta = GameObject.Instantiate(CameraPuzzle.instance.prefabFlashPuerta, CameraPuzzle.instance.transform);
        flashpuerta.layer = LayerMask.NameToLayer("PUZZLES");
        flashpuerta.GetComponent<Animator>().Play("flashpuertaanim");

        Vector3 pos = flashpuerta.transform.localPosition;
        pos.x = 0f;
        pos.y = -0.06f;
        pos.z = 2.08f;
        flashpuerta.transform.localPosition = pos;

        Vector3 scale = flashpuerta.transform.localScale;
        scale.x = 0.25f;
        scale.y = 0.25f;
        scale.z = 0.25f;
        flashpuerta.transform.localScale = scale;

        bola = GameObject.Instantiate(Resources.Load<GameObject>("Puzzles/RotateBall/SpherePuzz"), CameraPuzzle.instance.transform);
        // Euler angles past 360 wrap, so this equals Euler(52, 131, 209).
        bola.transform.localRotation = Quaternion.Euler(412, 131, 569);

        // Counts the slots still empty: with ballsPositioned 1 it ends at 2.
        int bolasPorColocar = 0;
        if (!colocado1)
            bolasPorColocar++;
        if (!colocado2)
            bolasPorColocar++;
        if (!colocado3)
            bolasPorColocar++;

        // Every gravity script starts disabled and unplaced with the good material, then each of
        // the three slot balls still empty is repainted with the bad material so it stands out.
        RecuerdoGravedad[] bolitas = bola.GetComponentsInChildren<RecuerdoGravedad>();
        for (int i = 0; i < bolitas.Length; i++)
        {
            bolitas[i].enabled = false;
            bolitas[i].colocada = false;
            bolitas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;

            if (bolitas[i].name == "bolica_6" && !colocado1)
            {
                bolitas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
            }

            if (bolitas[i].name == "bolica_7" && !colocado2)
            {
                bolitas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
            }

            if (bolitas[i].name == "bolica_4" && !colocado3)
            {
                bolitas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
            }
        }



        // The zones stay disabled until StartGame enables them.
        ZonaGravedadRecuerdo[] zonasgravedad = bola.GetComponentsInChildren<ZonaGravedadRecuerdo>();
        for (int i = 0; i < zonasgravedad.Length; i++)
        {
            zonasgravedad[i].enabled = false;
        }


        // ZONA GRAVEDAD
        if(_data.ballsPositioned != _data.requiredBalls && MainController.instance.userGameData.balls < _data.requiredBalls)
        {
            // Chosen when the puzzle is not full and the player holds fewer balls than the full
            // requiredBalls. For example, required 3, positioned 1, held 2 gives 2 < 3, so this
            // line plays even though two more balls would fill it.
            SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_NECESITAS_BOLAS);
        }
        else
        {
            SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_MOVER_BOLAS);
        }
        

        // Initial camera state
        CameraPuzzle.instance.EnableCamera();

        // Every sprite under the puzzle camera starts transparent and fades in over 1 s after a 1
        // s delay, matching the far-clip tween below.
        SpriteRenderer[] texturasEntrada = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in texturasEntrada)
        {
            Color c = sprite.color;
            c.a = 0f;
            sprite.color = c;
            sprite.DOFade(1f, 1f).SetDelay(1f);
        }

        // A far clip of 1 hides the scene; it grows to 5 over 2 s, then snaps to 50 when the tween
        // completes.
        CameraPuzzle.instance.camara.farClipPlane = 1f;

        CameraPuzzle.instance.camara.DOFarClipPlane(5f, 2f).SetDelay(1f).SetEase(Ease.OutSine).OnComplete(() =>
        {
            CameraPuzzle.instance.camara.farClipPlane = 50f;

            if (_data.ballsPositioned == _data.requiredBalls || MainController.instance.userGameData.balls >= 1)
            {
                TutorialBase.instance.ShowTuto(TutorialBase.TUTO_RATON);
            }

            // If saved state already filled all slots, play starts at once; otherwise drag is
            // enabled so balls can be dropped.
            if (colocado1 && colocado2 && colocado3)
            {
                started = true;
                StartGame();
            }
            else
            {
                MainController.instance.interfaceJuego.EnableDrag();
            }

            MainController.instance.EnableCursor();
        });
    }

    /// <summary>
    /// Runs every frame unless paused. The back key exits unsolved, a started puzzle rotates and
    /// checks for a win, and while any slot is empty a drag raycasts for drops.
    /// </summary>
    public void Update()
    {
        if (disableUpdate) return;
        if (Escenario.instance.Paused) return;

        if (GameInputManager.GetKeyBack())
        {
            ExitPuzzle();
            return;
        }

        if (started)
        {
            UpdateRotateBall();

            // A win marks the data solved and exits; the return skips the slot code for this
            // frame.
            if (CheckBalls())
            {
                _data.solved = true;
                started = false;
                ExitPuzzle(true);
                return;
            }
        }

        if (!colocado1 || !colocado2 || !colocado3)
        {
            {
                if (MainController.instance.interfaceJuego.dragging)
                {
                    // RaycastAll returns every collider within 100 units along the ray, so a slot
                    // registers even behind other geometry; each hit is matched by name.
                    RaycastHit[] hits = Physics.RaycastAll(CameraPuzzle.instance.camara.ScreenPointToRay(GameInputManager.GetPointerPosition()), 100f);
                    foreach (RaycastHit hit in hits)
                    {
                        Debug.Log("Hit -> " + hit.collider.name);
                        if (hit.collider.name.Equals("bolica_6") || hit.collider.name.Equals("bolica_7") || hit.collider.name.Equals("bolica_4"))
                        {
                            // Each slot fills once. It sets its flag, raises the saved count,
                            // takes one held ball, repaints the ball good, and notifies the UI and
                            // sound.
                            if (hit.collider.name.Equals("bolica_6") && !colocado1)
                            {
                                colocado1 = true;
                                _data.ballsPositioned++;
                                MainController.instance.userGameData.balls--;
                                hit.collider.GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
                                MainController.instance.interfaceJuego.Colocabola();
                                SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
                            }
                            if (hit.collider.name.Equals("bolica_7") && !colocado2)
                            {
                                colocado2 = true;
                                _data.ballsPositioned++;
                                MainController.instance.userGameData.balls--;
                                hit.collider.GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
                                MainController.instance.interfaceJuego.Colocabola();
                                SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
                            }
                            if (hit.collider.name.Equals("bolica_4") && !colocado3)
                            {
                                colocado3 = true;
                                _data.ballsPositioned++;
                                MainController.instance.userGameData.balls--;
                                hit.collider.GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
                                MainController.instance.interfaceJuego.Colocabola();
                                SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
                            }
                            // The !started check keeps StartGame from running again on later hits.
                            if (colocado1 && colocado2 && colocado3 && !started)
                            {
                                StartGame();
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pointer down begins a drag and only records the position that frame, and pointer up ends it.
    /// In between, each frame's movement becomes torque on the sphere's Rigidbody.
    /// </summary>
    void UpdateRotateBall()
    {
        if (GameInputManager.GetPointerDown() && !_moving)
        {
            _moving = true;
            _inputPointerLastPosition = GameInputManager.GetPointerPosition();
            return;
        }

        if (GameInputManager.GetPointerUp() && _moving)
        {
            _moving = false;
            return;
        }

        if (_moving)
        {
            Debug.Log("moving");
            Vector2 inputPointerPosition = GameInputManager.GetPointerPosition();
            Vector2 dif = inputPointerPosition - _inputPointerLastPosition;
            _inputPointerLastPosition = inputPointerPosition;

            // Axes are swapped so a vertical drag turns about x and a horizontal drag about y. A
            // drag of (4, 0) gives (0, -4) × 50 = (0, -200).
            Vector2 direction = Vector2.one;
            direction.x = dif.y;
            direction.y = -dif.x;

            direction *= SPEED;
            bola.GetComponent<Rigidbody>().AddTorque(direction);
        }
    }
    /// <summary>
    /// Resets every ball, slot balls included, to unplaced with the bad material and then enables
    /// the zones. From here on, CheckBalls waits for each RecuerdoGravedad to set colocada again.
    /// </summary>
    void StartGame()
    {

        started = true;

        RecuerdoGravedad[] bolitas = bola.GetComponentsInChildren<RecuerdoGravedad>();
        for (int i = 0; i < bolitas.Length; i++)
        {
            bolitas[i].colocada = false;
            bolitas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
        }

        ZonaGravedadRecuerdo[] zonasgravedad = bola.GetComponentsInChildren<ZonaGravedadRecuerdo>();
        for (int i = 0; i < zonasgravedad.Length; i++)
        {
            zonasgravedad[i].enabled = true;
        }
    }

    /// <summary>
    /// True only when every RecuerdoGravedad under the sphere has colocada set; it stops at the
    /// first unplaced one, and an empty set yields true.
    /// </summary>
    bool CheckBalls()
    {
        bool ok = true;
        RecuerdoGravedad[] bolitas = bola.GetComponentsInChildren<RecuerdoGravedad>();
        for (int i = 0; i < bolitas.Length; i++)
        {
            if (!bolitas[i].colocada)
            {
                ok = false;
                break;
            }
        }
        return ok;
    }

    void ExitPuzzle(bool solved = false)
    {
        if (exiting) return;
        exiting = true;

        // Kills the camera's tweens so Init's opening OnComplete cannot start play or enable drag
        // once exiting has begun.
        CameraPuzzle.instance.camara.DOKill();
        SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Salir);
        MainController.instance.DisableCursor();

        // Minutes, so 90 s reports 1.5.
        float totalTime = (Time.realtimeSinceStartup - _initTime) / 60f;
        Analytics.CustomEvent("EXIT_PUZZLE", new Dictionary<string, object>
        {
            {  "Solved" , solved },
            {  "Name" , "PuzzleRotateBall" },
            {  "Time" , totalTime },
        });

        started = false;

        // Unsolved: sprites fade over 0.5 s, then after the same 0.5 s the flash is destroyed, the
        // camera disabled and the scene told to exit with true.
        if (!solved)
        {
            SpriteRenderer[] texturasEntrada = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in texturasEntrada)
            {
                sprite.DOFade(0f, .5f);
            }

            DOVirtual.DelayedCall(.5f, () =>
            {
                Destroy(flashpuerta);
                CameraPuzzle.instance.DisableCamera();
                Escenario.instance.ExitPuzzle(true);
                MainController.instance.interfaceJuego.HideBolas();
            });
        }
        else
        {
            // Solved: the sphere is repainted and sprites fade over 2.5 s while the far clip
            // closes to 1. After that, the flash is destroyed, _data.puertaAsociada is set 1 s
            // later, and flashback 5 plays 2 s after that before the camera is disabled and the
            // scene exits with false.
            bola.GetComponent<Renderer>().material = CameraPuzzle.instance.bolaPuzzle5Bien;

            SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Resuelto);
            SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_OK_0);

            SpriteRenderer[] texturasEntrada = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in texturasEntrada)
            {
                sprite.DOFade(0f, 2.5f);
            }

            CameraPuzzle.instance.camara.DOFarClipPlane(1f, 2f).SetDelay(1f).SetEase(Ease.OutSine).OnComplete(() =>
            {
                Destroy(flashpuerta);
                MainController.instance.interfaceJuego.HideBolas();

                DOVirtual.DelayedCall(1f, () =>
                {
                    Escenario.instance.SetObject(_data.puertaAsociada, true);

                    DOVirtual.DelayedCall(2f, () =>
                    {
                        MainController.instance.interfaceJuego.ShowFlashBack(5, () =>
                        {
                            CameraPuzzle.instance.DisableCamera();
                            Escenario.instance.ExitPuzzle(false);
                        });
                    });
                });
            });
        }
    }


    /// <summary>
    /// Unity's bool conversion is false for destroyed objects, so only objects still alive after
    /// ExitPuzzle are destroyed here.
    /// </summary>
    public void OnDestroy()
    {
        CameraPuzzle.instance.Reset();

        if (flashpuerta) Destroy(flashpuerta);
        if (bola) Destroy(bola);

        TutorialBase.instance.HideTuto();
    }

}
