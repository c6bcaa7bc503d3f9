/*
 * Runs a two-stage rotation puzzle: the player drops balls on two marked spheres, then drags to
 * turn a loaded model until it comes within 5 degrees of each of two target orientations. Init
 * loads the model for _data.id, sorts the children of "grupo" into palos and bolas, and restores
 * filled slots from _data.ballsPositioned. Its far-clip tween then enables drag and, if both slots
 * are filled, starts play. Update turns pointer input into eased rotation, calls CheckRotation,
 * and raycasts for drops. CheckRotation records each stage in _data and calls ExitPuzzle(true)
 * once both are set, which runs once, logs analytics and tears down via tween callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Analytics;

public class PuzzleRotation : PuzzleBase
{
    bool started = false;

    /// <summary>
    /// Filled in Init from child names in child order; bolas[0] and bolas[1] are the slot balls, so
    /// the model needs at least two spheres.
    /// </summary>
    public List<GameObject> palos = new List<GameObject>();
    public List<GameObject> bolas = new List<GameObject>();
    public List<GameObject> bolasMal = new List<GameObject>();

    /// <summary>
    /// Each frame, pointer axes scaled by speed accumulate into xDeg and yDeg, which form the
    /// target Euler rotation; lerpSpeed sets how fast the model eases toward it.
    /// </summary>
    int speed = 12;
    float lerpSpeed = 5f;
    float xDeg = 200f;
    float yDeg = 215f;

    GameObject puzzOg;
    GameObject flashpuerta;

    public bool colocado1 = false;
    public bool colocado2 = false;

    private float _initTime;

    /// <summary>
    /// Nullable so the easing step in Update is skipped until the first drag sets a target.
    /// </summary>
    Quaternion? fromRotation;
    Quaternion? toRotation;

    bool exiting = false;

    public override void Init(PuzzleData data)
    {
        base.Init(data);

        exiting = false;
        SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Entrar);

        _initTime = Time.realtimeSinceStartup;

        // The prefab path ends with _data.id, so each puzzle id loads its own model.
        puzzOg = GameObject.Instantiate(Resources.Load<GameObject>("Puzzles/Rotation/" + _data.id), CameraPuzzle.instance.transform);
        flashpuerta = GameObject.Instantiate(CameraPuzzle.instance.prefabFlashPuerta, CameraPuzzle.instance.transform);

        Vector3 pos = flashpuerta.transform.localPosition;
        pos.x = 0f;
        pos.y = 0f;
        pos.z = 10f;
        flashpuerta.transform.localPosition = pos;

        Vector3 scale = flashpuerta.transform.localScale;
        scale.x = 0.65f;
        scale.y = 0.65f;
        scale.z = 0.65f;
        flashpuerta.transform.localScale = scale;


        // 4. palos y bolas
        Transform grupos = puzzOg.transform.Find("grupo");
        // Children whose names contain Cylinder become palos, those containing Sphere become
        // bolas, and any other child is ignored.
        for (int i = 0; i < grupos.childCount; i++)
        {
            if (grupos.GetChild(i).name.Contains("Cylinder"))
            {
                palos.Add(grupos.GetChild(i).gameObject);
            }
            else if (grupos.GetChild(i).name.Contains("Sphere"))
            {
                bolas.Add(grupos.GetChild(i).gameObject);
            }
        }

        foreach (GameObject go in palos)
        {
            go.GetComponent<Renderer>().material = CameraPuzzle.instance.materialPaloMal;
        }

        for (int i = 0; i < bolas.Count; i++)
        {
            bolas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
        }

        // esferitas
        if (_data.ballsPositioned == 0)
        {
            // Saved balls fill colocado1 first: one marks colocado1, and any count of two or more
            // marks both.
            colocado1 = false;
            colocado2 = false;
        }
        else if (_data.ballsPositioned == 1)
        {
            colocado1 = true;
            colocado2 = false;
        }
        else if (_data.ballsPositioned >= 2)
        {
            colocado1 = true;
            colocado2 = true;
        }

        if (!colocado1)
        {
            // Empty slots get the bad material plus an endless 0.7 s yoyo toward grey; Update
            // kills that tween before repainting.
            bolas[0].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
            bolas[0].GetComponent<Renderer>().material.DOColor(Color.grey, .7f).SetLoops(-1, LoopType.Yoyo);
        }

        if (!colocado2)
        {
            bolas[1].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
            bolas[1].GetComponent<Renderer>().material.DOColor(Color.grey, .7f).SetLoops(-1, LoopType.Yoyo);
        }


        // ZONA GRAVEDAD
        if(_data.ballsPositioned != _data.requiredBalls && MainController.instance.userGameData.balls < _data.requiredBalls)
        {
            // Played when the puzzle is not full and the player holds fewer balls than
            // requiredBalls.
            SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_NECESITAS_BOLAS);
        }
        else
        {
            SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_MOVER_BOLAS);
        }

        

        // Initial camera state
        CameraPuzzle.instance.EnableCamera();

        // The far clip opens from 1 to 50 over 1 s after a 1 s delay. Only then are the tutorial,
        // play start and drag enabled, with drag enabled whether or not slots are filled.
        CameraPuzzle.instance.camara.farClipPlane = 1f;
        CameraPuzzle.instance.camara.DOFarClipPlane(50f, 1f).SetDelay(1f).SetEase(Ease.InSine).OnComplete(()=> 
        {
            if(_data.ballsPositioned == _data.requiredBalls || MainController.instance.userGameData.balls >= 1)
            {
                TutorialBase.instance.ShowTuto(TutorialBase.TUTO_RATON);
            }
            

            if (colocado1 && colocado2)
            {
                started = true;
            }
            

            MainController.instance.interfaceJuego.EnableDrag();

            MainController.instance.EnableCursor();
        });
    }



    /// <summary>
    /// Runs every frame unless paused. The back key exits unsolved, a started puzzle rotates and
    /// checks orientation, and while a slot is empty a drag raycasts for drops.
    /// </summary>
    public void Update()
    {
        if (Escenario.instance.Paused) return;

        if (GameInputManager.GetKeyBack())
        {
            ExitPuzzle();
            return;
        }

        if (started)
        {
            if (GameInputManager.GetPointerButton())
            {
                // An X axis value of 0.5 lowers xDeg by 6 degrees.
                xDeg -= GameInputManager.GetPointerAxisX() * speed;
                yDeg += GameInputManager.GetPointerAxisY() * speed;
                fromRotation = puzzOg.transform.rotation;
                toRotation = Quaternion.Euler(yDeg, xDeg, 0);
                // While held, the model moves Time.deltaTime × 10 of the way to the target each
                // frame, about 0.17 at 60 fps.
                puzzOg.transform.rotation = Quaternion.Lerp(fromRotation.Value, toRotation.Value, Time.deltaTime * lerpSpeed * 2f);
            }
            // After release it keeps easing at a quarter of the held rate toward the last target
            // until the two rotations compare equal.
            if (fromRotation != null && toRotation != null)

                if (toRotation != fromRotation)
                {
                    fromRotation = puzzOg.transform.rotation;
                    puzzOg.transform.rotation = Quaternion.Lerp(fromRotation.Value, toRotation.Value, Time.deltaTime * lerpSpeed / 2f);
                }
            CheckRotation();
        }
        if (!colocado1 || !colocado2)
        {
            if (MainController.instance.interfaceJuego.dragging)
            {
                // RaycastAll reports every collider along 100 units, and each hit is matched by
                // the slot balls' names.
                RaycastHit[] hits = Physics.RaycastAll(CameraPuzzle.instance.camara.ScreenPointToRay(GameInputManager.GetPointerPosition()), 100f);
                foreach (RaycastHit hit in hits)
                {
                    if (hit.collider.name.Equals(bolas[0].name) || hit.collider.name.Equals(bolas[1].name))
                    {
                        // Each slot fills once. It stops the grey pulse, repaints the ball, takes
                        // one held ball, raises the saved count, and notifies the UI and sound.
                        if (hit.collider.name.Equals(bolas[0].name) && !colocado1)
                        {
                            colocado1 = true;
                            MainController.instance.userGameData.balls--;
                            _data.ballsPositioned++;
                            bolas[0].GetComponent<Renderer>().material.DOKill(false);
                            bolas[0].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
                            MainController.instance.interfaceJuego.Colocabola();
                            SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
                        }

                        if (hit.collider.name.Equals(bolas[1].name) && !colocado2)
                        {
                            colocado2 = true;
                            MainController.instance.userGameData.balls--;
                            _data.ballsPositioned++;
                            bolas[1].GetComponent<Renderer>().material.DOKill(false);
                            bolas[1].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
                            MainController.instance.interfaceJuego.Colocabola();
                            SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
                        }

                        // Filling the second slot starts play directly, with no separate start
                        // step.
                        if (colocado1 && colocado2)
                        {
                            started = true;
                        }
                    }
                }
            }
        }
    }


    void ExitPuzzle(bool solved = false)
    {
        if (exiting) return;
        exiting = true;

        // Kills the camera's tweens so Init's OnComplete cannot re-enable play after exiting
        // begins.
        CameraPuzzle.instance.camara.DOKill();
        SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Salir);
        MainController.instance.DisableCursor();

        float totalTime = (Time.realtimeSinceStartup - _initTime) / 60f;
        Analytics.CustomEvent("EXIT_PUZZLE", new Dictionary<string, object>
        {
            {  "Solved" , solved },
            {  "Name" , "Rotation" },
            {  "Time" , totalTime },
        });

        started = false;

        if (!solved)
        {
            // Unsolved: the far clip closes over 0.5 s, then the model and flash are destroyed and
            // the scene exits with true.
            CameraPuzzle.instance.camara.DOFarClipPlane(1f, .5f).SetEase(Ease.InSine).OnComplete(() =>
            {
                Destroy(puzzOg);
                Destroy(flashpuerta);
                CameraPuzzle.instance.DisableCamera();
                Escenario.instance.ExitPuzzle(true);
                MainController.instance.interfaceJuego.HideBolas();
            });
        }
        else
        {
            SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Resuelto);
            SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_OK_0);

            // Solved: the far clip closes over 2.5 s, then _data.puertaAsociada is set 1 s later
            // and flashback 1 plays 2 s after that before the scene exits with false.
            CameraPuzzle.instance.camara.DOFarClipPlane(1f, 2.5f).SetEase(Ease.InSine).OnComplete(() =>
            {
                Destroy(puzzOg);
                Destroy(flashpuerta);
                MainController.instance.interfaceJuego.HideBolas();

                DOVirtual.DelayedCall(1f, () =>
                {
                    Escenario.instance.SetObject(_data.puertaAsociada, true);

                    DOVirtual.DelayedCall(2f, () =>
                    {
                        MainController.instance.interfaceJuego.ShowFlashBack(1, () =>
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
    /// Targets are identity and Euler(180, 180, 0), each matched within 5 degrees of local
    /// rotation. The first time each is reached, its stage flag is saved in _data, the sticks light
    /// and a message is broadcast. Input then pauses for 1 s by clearing started.
    /// </summary>
    void CheckRotation()
    {
        Quaternion q1 = Quaternion.Euler(0, 0, 0);
        Quaternion q2 = Quaternion.Euler(180, 180, 0);
        if (Quaternion.Angle(puzzOg.transform.localRotation, q1) <= 5f && !_data.solved1)
        {
            started = false;
            PonPalosOn();
            _data.solved1 = true;
            Escenario.instance.BroadcastMessage("Puzzle1On", _data.id, SendMessageOptions.DontRequireReceiver);
            SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Movimiento);

            DOVirtual.DelayedCall(1f, () =>
            {
                started = true;
            });
        }
        else if (Quaternion.Angle(puzzOg.transform.localRotation, q2) <= 5f && !_data.solved2)
        {
            started = false;
            PonPalosOn();
            _data.solved2 = true;
            Escenario.instance.BroadcastMessage("Puzzle2On", _data.id, SendMessageOptions.DontRequireReceiver);
            SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Movimiento);

            DOVirtual.DelayedCall(1f, () =>
            {
                started = true;
            });
        }
        else
        {
            // Once both stages are saved, the first checked frame after the pause matches neither
            // branch and exits solved, wherever the model points.
            if (_data.solved1 && _data.solved2)
            {
                _data.solved = true;
                started = false;
                ExitPuzzle(true);
            }
            else
            {
                PonPalosOff();
            }
        }
    }

    /// <summary>
    /// Lights every stick with the good ball material; PonPalosOff restores the bad stick material.
    /// </summary>
    void PonPalosOn()
    {
        foreach (GameObject go in palos)
        {
            go.GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
        }
    }
    void PonPalosOff()
    {
        foreach (GameObject go in palos)
        {
            go.GetComponent<Renderer>().material = CameraPuzzle.instance.materialPaloMal;
        }
    }

    /// <summary>
    /// Destroys whatever spawned objects are still alive and nulls the lists, so later code
    /// touching palos, bolas or bolasMal finds null.
    /// </summary>
    public void OnDestroy()
    {
        CameraPuzzle.instance.Reset();
        if (puzzOg) Destroy(puzzOg);
        if (flashpuerta) Destroy(flashpuerta);

        TutorialBase.instance.HideTuto();

        if (palos != null)
        {
            if (palos.Count > 0)
            {
                foreach (GameObject go in palos)
                {
                    if (go) Destroy(go);
                }
                palos.Clear();
            }
            palos = null;
        }

        if (bolas != null)
        {
            if (bolas.Count > 0)
            {
                foreach (GameObject go in bolas)
                {
                    if (go) Destroy(go);
                }
                bolas.Clear();
            }
            bolas = null;
        }

        if (bolasMal != null)
        {
            if (bolasMal.Count > 0)
            {
                foreach (GameObject go in bolasMal)
                {
                    if (go) Destroy(go);
                }
                bolasMal.Clear();
            }
            bolasMal = null;
        }
    }
}
