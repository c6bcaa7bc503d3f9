/*
 * Drives two sliding HUD panels of slots in a Unity scene: a variable row of collectible balls and
 * a fixed row of MAX_RECUERDOS memory fragments. It also runs a timed flashback overlay. Each
 * panel's slot objects are rebuilt by CheckHuecos or CheckHuecosRecuerdos from the counts in
 * MainController.instance.userGameData, so those counts drive what is lit. AddBola and
 * AddBolaRecuerdo raise a count, light one slot, slide the panel up and start a 6 s DOTween
 * delayed call that slides it back down. Update lets the player drag a ball while dragEnabled is
 * set, Colocabola consumes the dragged ball, and the two final animations fly every slot's ball to
 * screen centre through Juggler.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using UnityEngine.UI;
using BrireTec.Tweens;
using System;
using UnityEngine.Analytics;
using Ease = BrireTec.Tweens.Ease;
public class IntefaceJuego : MonoBehaviour
{
    /// <summary>
    /// Cap on memory fragments. AddBolaRecuerdo stops counting at this value, and reaching it
    /// starts the final sequence. CheckHuecosRecuerdos shows the same number of slots.
    /// </summary>
    public const int MAX_RECUERDOS= 7;
    public TutorialBase tutoriales;
    public MenuIngame menuInGame;
    public GameObject interfaceBolas;
    public GameObject interfaceBolasRecuerdos;
    public GameObject prefabBolaInterface;
    public GameObject prefabBolaRecuerdos;

    /// <summary>
    /// Slot instances of prefabBolaInterface under interfaceBolas, each expected to hold a child
    /// named "bola"; CheckHuecos lights them from the last index backwards.
    /// </summary>
    private List<GameObject> bolicas = new List<GameObject>();
    /// <summary>
    /// Slot instances of prefabBolaRecuerdos, each with a child named "bolaRecuerdo"; these are lit
    /// from index 0 upwards, so the two rows fill from opposite ends.
    /// </summary>
    private List<GameObject> bolicasRecuerdos = new List<GameObject>();

    //Drag de las bolitas
    public bool dragEnabled = false;

    public GameObject flashback;
    /// <summary>
    /// Base image of the flashback: gets the numbered sprite and zooms from 1 to 1.5.
    /// </summary>
    public GameObject flimg1;
    /// <summary>
    /// Overlay that fades out at the start and back in before teardown; ShowFlashBack only clears
    /// its sprite, never sets it.
    /// </summary>
    public GameObject flimg2;
    /// <summary>
    /// Gets the "_i" sprite and appears for 0.1 s at two scales and offsets.
    /// </summary>
    public GameObject flimg3;

    // CAN DRAG //
    public bool dragging = false;
    /// <summary>
    /// Offset of the dragged ball inside its slot at pointer-down, restored after the return tween.
    /// </summary>
    Vector2 objInitialAnchoredPosition;
    /// <summary>
    /// The "bola" child being dragged; set to null on release, but Colocabola leaves it set.
    /// </summary>
    RectTransform dragingObj;

    //Tween para esconder bolas
    private Tween _hidedelayCallback = null;
    private Tween _hidedelayCallbackRecuerdos = null;


    void Start()
    {
    }

    /// <summary>
    /// Hides the flashback and parks both panels at y = -180, the position HideBolas also uses; the
    /// memory panel takes the same y but x = 20.
    /// </summary>
    public void Init()
    {
        flashback.SetActive(false);
        Vector2 posFinalBolas = interfaceBolas.GetComponent<RectTransform>().anchoredPosition;
        posFinalBolas.y = -180;
        interfaceBolas.GetComponent<RectTransform>().anchoredPosition = posFinalBolas;

        posFinalBolas.x = 20;
        interfaceBolasRecuerdos.GetComponent<RectTransform>().anchoredPosition = posFinalBolas;
    }

    void Update()
    {
        // Each frame handles one pointer phase in this order: down picks a ball, up releases it,
        // otherwise a held ball follows the pointer.
        if (dragEnabled)
        {
            if (GameInputManager.GetPointerDown())
            {
                if (!dragging)
                {
                    Vector2 pointerPos = GameInputManager.GetPointerPosition();

                    // Picks the first slot in list order whose rectangle contains the pointer,
                    // then drags its "bola" child rather than the slot itself, so the slot stays
                    // in the row.
                    foreach (GameObject bolica in bolicas)
                    {
                        if (bolica != null && RectTransformUtility.RectangleContainsScreenPoint(bolica.GetComponent<RectTransform>(), pointerPos))
                        {
                            dragingObj = bolica.GetComponent<RectTransform>().Find("bola").GetComponent<RectTransform>();
                            objInitialAnchoredPosition = dragingObj.anchoredPosition;

                            dragging = true;
                            break;
                        }
                    }
                }
            }
            else if (GameInputManager.GetPointerUp())
            {
                if (dragging && dragingObj != null)
                {
                    dragging = false;

                    // On release the ball tweens back to the slot centre, and only then is its
                    // starting offset restored. The callback keeps its own ball and offset, so a
                    // new drag started within the 0.5 s is left alone.
                    RectTransform soltado = dragingObj;
                    Vector2 posInicial = objInitialAnchoredPosition;
                    dragingObj = null;
                    soltado.DOAnchorPos(Vector2.zero, 0.5f).OnComplete(() =>
                    {
                        soltado.anchoredPosition = posInicial;
                    });
                }
            }
            else if (dragging && dragingObj != null)
            {
                var localPoint = Vector2.zero;
                // A null camera is what RectTransformUtility takes for a Screen Space Overlay
                // canvas; the point is computed in the slot's space, so assigning it to
                // localPosition keeps the ball under the pointer.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(dragingObj.parent.GetComponent<RectTransform>(), GameInputManager.GetPointerPosition(), null, out localPoint);
                dragingObj.localPosition = localPoint;
            }
        }
    }

    /// <summary>
    /// Consumes the ball being dragged and does nothing when no drag is active. Clearing dragging
    /// here makes the next pointer-up skip Update's release branch, so the ball is not tweened back
    /// while it shrinks over 0.25 s.
    /// </summary>
    public void Colocabola()
    {
        if (dragging && dragingObj != null)
        {
            dragging = false;

            // The slot (the parent of the placed ball) is removed and destroyed only after the
            // shrink finishes. Hiding the panel waits until the last slot is gone.
            RectTransform colocado = dragingObj;
            colocado.DOScale(0, 0.25f).OnComplete(() =>
            {
                bolicas.Remove(colocado.parent.gameObject);
                Destroy(colocado.parent.gameObject);

                if (bolicas.Count <= 0)
                {
                    HideBolas();
                }
            });


        }
    }
    /// <summary>
    /// Kills the pending hide, rebuilds the slots from the current counts, then slides the panel to
    /// y = 0 over 0.5 s. It starts no new hide timer, so the panel stays up until HideBolas runs or
    /// AddBola sets a timer.
    /// </summary>
    public void ShowBolas()
    {

        if (_hidedelayCallback != null)
            _hidedelayCallback.Kill();

        CheckHuecos();
        interfaceBolas.GetComponent<RectTransform>().DOAnchorPosY(0, 0.5f);
    }

    /// <summary>
    /// Memory-panel counterpart of ShowBolas, with the same kill, rebuild and 0.5 s slide to y = 0.
    /// </summary>
    public void ShowBolasRecuerdos()
    {

        if (_hidedelayCallbackRecuerdos != null)
            _hidedelayCallbackRecuerdos.Kill();

        CheckHuecosRecuerdos();

        interfaceBolasRecuerdos.GetComponent<RectTransform>().DOAnchorPosY(0, 0.5f);

    }

    /// <summary>
    /// Slides the panel back to y = -180, the same off-screen position Init uses.
    /// </summary>
    public void HideBolas()
    {
        if (_hidedelayCallback != null)
            _hidedelayCallback.Kill();

        interfaceBolas.GetComponent<RectTransform>().DOAnchorPosY(-180, 0.5f);
    }

    public void HideBolasRecuerdos()
    {
        if (_hidedelayCallbackRecuerdos != null)
            _hidedelayCallbackRecuerdos.Kill();

        interfaceBolasRecuerdos.GetComponent<RectTransform>().DOAnchorPosY(-180, 0.5f);
    }


    /// <summary>
    /// Destroys every slot object and empties both lists. The counts in userGameData are left
    /// untouched, so the next CheckHuecos or CheckHuecosRecuerdos rebuilds and relights the slots
    /// from them.
    /// </summary>
    public void Reset()
    {
        if (_hidedelayCallback != null)
            _hidedelayCallback.Kill();
        if (_hidedelayCallbackRecuerdos != null)
            _hidedelayCallbackRecuerdos.Kill();

        if (bolicas != null && bolicas.Count > 0)
        {
            foreach (GameObject bola in bolicas)
            {
                Destroy(bola);
            }
            bolicas.Clear();
        }

        if (bolicasRecuerdos != null && bolicasRecuerdos.Count > 0)
        {
            foreach (GameObject bola in bolicasRecuerdos)
            {
                Destroy(bola);
            }
            bolicasRecuerdos.Clear();
        }        
    }

    public void AddBola()
    {
        Debug.Log("[InterfaceJuego] AddBola");

        // Rebuilding first lights exactly the balls counted before the increment below, which the
        // search further down relies on.
        CheckHuecos();

		MainController.instance.userGameData.balls ++;

        // Searches downward for the highest-index slot whose ball is unlit, which sits next to the
        // lit block at the end. Example with 3 slots and balls going from 1 to 2: CheckHuecos lit
        // slot 2, the search stops at i = 1 and lights it.
        int i;
        for (i = bolicas.Count - 1; i >= 0; i--)
        {
            if (!bolicas[i].GetComponent<RectTransform>().Find("bola").gameObject.activeInHierarchy)
            {
                break;
            }
        }

        // When every slot is already lit the loop ends at -1, so nothing is shown, although the
        // count above was still incremented.
        if (i >= 0 && i <= bolicas.Count - 1)
        {
            bolicas[i].GetComponent<RectTransform>().Find("bola").gameObject.SetActive(true);
            ShowBolas();

            // Restarts the 6 s auto-hide, so each new ball keeps the panel up for another 6 s.
            if (_hidedelayCallback != null)
                _hidedelayCallback.Kill();

            _hidedelayCallback = DOVirtual.DelayedCall(6, () =>
             {
                 HideBolas();
             });
        }

    }

    /// <summary>
    /// Adds one memory fragment up to MAX_RECUERDOS. A call at the cap returns before the count
    /// changes, but the rebuild and the voice cancel above it still run.
    /// </summary>
    public void AddBolaRecuerdo()
    {
        CheckHuecosRecuerdos();

        SoundManager.CancelVoiceOff26Repeat(true);

        if (MainController.instance.userGameData.recuerdos>= MAX_RECUERDOS)
            return;
        
        MainController.instance.userGameData.recuerdos =  MainController.instance.userGameData.recuerdos + 1;        

        // Milestones fire on the new count: 1 plays voice 27 and unlocks achievement 6, 3 plays
        // voice 30, and MAX_RECUERDOS starts the final sequence.
        if (MainController.instance.userGameData.recuerdos == 1)
        {
            SoundManager.PlayVoiceOff(27);
            PlatformManager.UnlockAchievement(6);
        }
        else if (MainController.instance.userGameData.recuerdos == 3)
        {
            SoundManager.PlayVoiceOff(30);
        }
        else if (MainController.instance.userGameData.recuerdos == MAX_RECUERDOS)
        {
			Analytics.CustomEvent("PATH_TO_MNEMOSYNE", new Dictionary<string, object>
			{ 
				{ "status", "open" }
			});

            // The final sequence freezes the character and disables its buttons, resets the level
            // loop's flash if one exists, waits 2 s and plays AnimaRecuerdosFinal. After the value
            // PlayVoiceOff(34, true) returns plus 5.2 s, it starts the level loop's counter and
            // re-enables the buttons.
            Escenario.instance.personaja.Quieto(true);
            Escenario.instance.personaja.DisableButtons();

            if (Escenario.instance.escenarioLoop != null && Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>() != null)
            {
                Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>().ResetFlash();
            }
            // This runs 2 s later, after the seventh slot has been lit below; AnimaRecuerdosFinal
            // then kills the 6 s hide timer set below, so the panel stays up for the animation.
            DOVirtual.DelayedCall(2.0f, () =>
            {
                AnimaRecuerdosFinal(() =>
                {
                    Juggler.DelayCall(() =>
                    {
                        if (Escenario.instance.escenarioLoop != null && Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>() != null)
                        {
                            Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>().StartParpadeoCounter();
                        }
                        Escenario.instance.personaja.EnableButtons();
                    }
                    , (SoundManager.PlayVoiceOff(34, true) + 5.2f));



                });
            });
        }


        // Searches upward for the first unlit slot, matching CheckHuecosRecuerdos, which lights
        // from index 0. Example: the count goes from 2 to 3, slots 0 and 1 are lit, and the loop
        // stops at i = 2 and lights it.
        int i;
        for (i = 0; i <= bolicasRecuerdos.Count - 1;i++)
        {
            if (!bolicasRecuerdos[i].GetComponent<RectTransform>().Find("bolaRecuerdo").gameObject.activeInHierarchy) break;
        }
        Debug.LogError("Vamos al cont = " + i);


        // If every slot is lit, i ends equal to Count and nothing is shown.
        if (i >= 0 && i <= bolicasRecuerdos.Count - 1)
        {
            bolicasRecuerdos[i].GetComponent<RectTransform>().Find("bolaRecuerdo").gameObject.SetActive(true);
            ShowBolasRecuerdos();

            if (_hidedelayCallbackRecuerdos != null)
                _hidedelayCallbackRecuerdos.Kill();

            _hidedelayCallbackRecuerdos = DOVirtual.DelayedCall(6, () =>
            {
                HideBolasRecuerdos();
            });
        }

    }

    /// <summary>
    /// Sets the flag that gates all of Update's pointer handling.
    /// </summary>
    public void EnableDrag()
    {
        dragEnabled = true;
    }

    public void DisableDrag()
    {
        dragEnabled = false;
    }

    /// <summary>
    /// Sizes the ball panel to the number of balls still usable and lights the last
    /// userGameData.balls slots.
    /// </summary>
    public void CheckHuecos()
    {
        int bolasDisponibles = 2; //Este número cambiará en cada nivel

        // A character z of at least 314.8 fixes three slots. Otherwise the next unsolved puzzle's
        // requiredBalls minus ballsPositioned decides, and with no such puzzle the default of two
        // stays.
        if ( Escenario.instance.personaja.z >= 314.8f ) 
        {
            bolasDisponibles = 3;
        }
        else if (Escenario.instance.GetNextUnsolvedPuzzle() != null)
        {
            bolasDisponibles = Escenario.instance.GetNextUnsolvedPuzzle().requiredBalls - Escenario.instance.GetNextUnsolvedPuzzle().ballsPositioned;
        }

        // Positive means surplus slots and negative means missing ones. Example: 1 slot with
        // requiredBalls 3 and ballsPositioned 1 gives 1 - 2 = -1, so one slot is created; 3 slots
        // with 2 available gives 1, so the last slot is destroyed.
        int bolasASacar = bolicas.Count - bolasDisponibles;

        int bolasActivas = MainController.instance.userGameData.balls;

        if (bolasASacar < 0)
        {
            for (int i = bolasASacar; i < 0; i++)
            {
                GameObject bolica = Instantiate(prefabBolaInterface, interfaceBolas.GetComponent<RectTransform>());
                bolicas.Add(bolica);
            }
        }
        else if (bolasASacar > 0)
        {
            for (int i = 0; i < bolasASacar; i++)
            {
                Destroy(bolicas[bolicas.Count - 1]);
                bolicas.Remove(bolicas[bolicas.Count - 1]);
            }
        }

        // Lights from the last index backwards, and any count above the slot number just lights
        // every slot. Example: 3 slots and balls = 1 lights only slot 2.
        for (int i = bolicas.Count - 1; i >= 0; i--)
        {

            if (bolasActivas > 0)
            {
                bolasActivas--;
                bolicas[i].GetComponent<RectTransform>().Find("bola").gameObject.SetActive(true);
            }
            else
            {                
                bolicas[i].GetComponent<RectTransform>().Find("bola").gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Keeps the memory panel at MAX_RECUERDOS slots and lights the first userGameData.recuerdos of
    /// them; for example, recuerdos = 3 lights slots 0, 1 and 2.
    /// </summary>
    public void CheckHuecosRecuerdos()
    {
        // Always MAX_RECUERDOS slots.
        int bolasDisponibles = MAX_RECUERDOS;
        int bolasASacar = bolicasRecuerdos.Count - bolasDisponibles;

        int bolasActivas = MainController.instance.userGameData.recuerdos;

        if (bolasASacar < 0)
        {
            for (int i = bolasASacar; i < 0; i++)
            {
                GameObject bolica = Instantiate(prefabBolaRecuerdos, interfaceBolasRecuerdos.GetComponent<RectTransform>());
                bolicasRecuerdos.Add(bolica);
            }
        }
        else if (bolasASacar > 0)
        {
            for (int i = 0; i < bolasASacar; i++)
            {
                Destroy(bolicasRecuerdos[bolicasRecuerdos.Count - 1]);
                bolicasRecuerdos.Remove(bolicasRecuerdos[bolicasRecuerdos.Count - 1]);
            }
        }

        for (int i = 0; i <= bolicasRecuerdos.Count - 1;i++)
        {

            if (bolasActivas > 0)
            {
                bolasActivas--;
                bolicasRecuerdos[i].GetComponent<RectTransform>().Find("bolaRecuerdo").gameObject.SetActive(true);
            }
            else
            {
                bolicasRecuerdos[i].GetComponent<RectTransform>().Find("bolaRecuerdo").gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Plays flashback number over 2.3 s with sprites loaded from Resources at
    /// "FlashBacks/&lt;number&gt;" and "FlashBacks/&lt;number&gt;_i". It then tears down, unlocks
    /// that flashback's achievement, plays a voice line for numbers 1 to 3, saves the scenario and
    /// calls onComplete after a delay.
    /// </summary>
    public void ShowFlashBack(int number, UnityEngine.Events.UnityAction onComplete)
    {
        SoundManager.ShowFlashBack(number);
        Analytics.CustomEvent("FLASHBACK", new Dictionary<string, object>
        {
            {"id", number}
        });
        Sprite flashBackSprite = Resources.Load<Sprite>("FlashBacks/" + number.ToString());
        Sprite flashBackSpriteOver = Resources.Load<Sprite>("FlashBacks/" + number.ToString() + "_i");

        flashback.SetActive(true);
        flimg1.SetActive(true);
        flimg2.SetActive(true);
        flimg3.SetActive(true);


        flimg1.GetComponent<Image>().sprite = flashBackSprite;        
        flimg3.GetComponent<Image>().sprite = flashBackSpriteOver;

        // Resets what an earlier flashback left behind: base image visible at scale 1, flash image
        // hidden, and overlay opaque so it can fade out.
        flimg1.GetComponent<CanvasGroup>().alpha = 1f;
        flimg3.GetComponent<CanvasGroup>().alpha = 0f;

        flimg1.GetComponent<RectTransform>().localScale = Vector3.one;
        flimg2.GetComponent<CanvasGroup>().alpha = 1f;

        // At 0 s the overlay fades out over 0.2 s and the base image zooms to 1.5 over 1.5 s. At
        // 0.2 s and 0.9 s the flash image appears for 0.1 s, and at 1.3 s the overlay fades back
        // in before teardown at 2.3 s.
        flimg2.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
        DOVirtual.DelayedCall(1.3f, () =>
        {
            flimg2.GetComponent<CanvasGroup>().DOFade(1.0f, 0.2f);
        });

        flimg1.GetComponent<RectTransform>().DOScale(1.5f, 1.5f).OnComplete(() =>
        {

        });

        DOVirtual.DelayedCall(0.2f, () =>
        {            
            flimg3.GetComponent<RectTransform>().localScale = Vector3.one * 1.2f ;
            flimg3.GetComponent<RectTransform>().anchoredPosition = new Vector2(100, 100);
            flimg3.GetComponent<CanvasGroup>().alpha = 1f;
           
            DOVirtual.DelayedCall(0.1f, () =>
            {
                flimg3.GetComponent<CanvasGroup>().alpha = 0f;
            });
            
        });

        DOVirtual.DelayedCall(0.9f, () =>
        {            
            flimg3.GetComponent<RectTransform>().localScale = Vector3.one * 1.7f ;
            flimg3.GetComponent<RectTransform>().anchoredPosition = new Vector2(-400, 0);
            flimg3.GetComponent<CanvasGroup>().alpha = 1f;
            
            DOVirtual.DelayedCall(0.1f, () =>
            {
                flimg3.GetComponent<CanvasGroup>().alpha = 0f;
            });

        });
        //Destruirla
        DOVirtual.DelayedCall(2.3f, () =>
        {            
            // Clearing the three sprite references first means these images no longer hold the
            // loaded sprites when UnloadUnusedAssets runs.
            flimg1.GetComponent<Image>().sprite = null;            
            flimg2.GetComponent<Image>().sprite = null;            
            flimg3.GetComponent<Image>().sprite = null;            
            Resources.UnloadUnusedAssets();
            flashback.SetActive(false);
            SoundManager.StopFlashBack(number);

            // Flashbacks 1 to 4 unlock achievements 2 to 5, and 5 and 6 unlock 7 and 8; other
            // numbers unlock none.
            if (number == 1)
            {
                PlatformManager.UnlockAchievement(2);
            }
            else if (number == 2)
            {
                PlatformManager.UnlockAchievement(3);
            }
            else if (number == 3)
            {
                PlatformManager.UnlockAchievement(4);
            }
            else if (number == 4)
            {
                PlatformManager.UnlockAchievement(5);
            }
            else if (number == 5)
            {
                PlatformManager.UnlockAchievement(7);
            }
            else if (number == 6)
            {
                PlatformManager.UnlockAchievement(8);
            }

            // Only flashbacks 1 to 3 play a voice line here; onComplete waits for the value
            // PlayVoiceOff returns, or 0.25 s otherwise.
            float delayOnComplete = 0.25f;
            if (number == 1)
            {
                delayOnComplete = SoundManager.PlayVoiceOff(11);
            }
            else if (number == 2)
            {
                delayOnComplete = SoundManager.PlayVoiceOff(12);
            }
            else if (number == 3)
            {
                delayOnComplete = SoundManager.PlayVoiceOff(13);
            }

            if (onComplete != null)
                DOVirtual.DelayedCall(delayOnComplete, () =>
                {
                    onComplete();
                });

            // The save runs at once, before the delayed onComplete.
            Escenario.instance.SaveJSONEscenario();


        });

    }


    /// <summary>
    /// Shows the ball panel, cancels any auto-hide, waits 1 s and flies each slot's ball to 50
    /// above screen centre. Slot indices 0 and 1 then scale to 0.9 and 1 and are hidden. Index 2
    /// grows to 1.2, plays the win sound, shrinks into exact centre and calls PonBlancos; 1 s later
    /// it hides the panel and calls onComplete, so onComplete runs only with at least three slots.
    /// </summary>
    public void AnimabolasFinal(UnityEngine.Events.UnityAction onComplete)
    {
        ShowBolas();

        if (_hidedelayCallback != null)
            _hidedelayCallback.Kill();



        float fx = Screen.width / 2f;
        float fy = (Screen.height / 2f) + 50;

        Juggler.DelayCall(() =>
        {
            int index = 0;

            foreach (GameObject bolica in bolicas)
            {
                // Copying the counter gives each callback its own index; the shared index variable
                // would hold its final value by the time the tweens complete.
                int pos = index;
                GameObject bola = bolica.GetComponent<RectTransform>().Find("bola").gameObject;
                // The fifth argument grows by 0.8 per slot: 0, 0.8 and 1.6 for three slots.
                Juggler.TweenTo(bola, 1, Ease.QuadOut, false, 0.8f * pos, fx: fx, fy: fy, onComplete: () =>
                {
                    if (pos == 0)
                    {
                        SoundManager.PlayEffect(SoundManager.instance.sonidoSecuencia1);
                        Juggler.TweenTo(bola, 1, Ease.QuadOut, false, scaleX: 0.9f, scaleY: 0.9f, onComplete: () =>
                        {
                            bola.SetActive(false);
                        });
                    }
                    else if (pos == 1)
                    {

                        SoundManager.PlayEffect(SoundManager.instance.sonidoSecuencia2);
                        Juggler.TweenTo(bola, 1, Ease.QuadOut, false, scaleX: 1, scaleY: 1, onComplete: () =>
                        {
                            bola.SetActive(false);
                        });
                    }
                    else if (pos == 2)
                    {
                        SoundManager.PlayEffect(SoundManager.instance.sonidoSecuencia3);
                        Juggler.TweenTo(bola, 1, Ease.QuadOut, false, scaleX: 1.2f, scaleY: 1.2f, onComplete: () =>
                        {
                            SoundManager.PlayEffect(SoundManager.instance.sonidoPuzzleWin);
                            Juggler.TweenTo(bola, 0.3f, Ease.QuadOut, false, scaleX: 0, scaleY: 0, fx: Screen.width / 2f, fy: (Screen.height / 2f), onComplete: () =>
                            {
                                Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>().PonBlancos();

                                Juggler.DelayCall(() =>
                                {
                                    HideBolas();
                                    bola.SetActive(false);

                                    if (onComplete != null) onComplete();

                                }, 1.0f);

                            });
                        });

                    }

                });
                index++;
            }
        }, 1);//Esperamos un poco para empezar a lanzar las bolitas
    }

    /// <summary>
    /// Same flight as AnimabolasFinal for the memory slots, with 0.2 per index as the fifth
    /// argument. Sounds mark indices 1, 3 and 6. Only index 6 finishes by calling onComplete, which
    /// relies on slot 6 existing; the rebuild in ShowBolasRecuerdos guarantees that while
    /// MAX_RECUERDOS is 7.
    /// </summary>
    public void AnimaRecuerdosFinal(UnityEngine.Events.UnityAction onComplete)
    {
        ShowBolasRecuerdos();

        if (_hidedelayCallbackRecuerdos != null)
            _hidedelayCallbackRecuerdos.Kill();

        float fx = Screen.width / 2f;
        float fy = (Screen.height / 2f) + 50;

        Juggler.DelayCall(() =>
        {
            int index = 0;

            foreach (GameObject bolica in bolicasRecuerdos)
            {
                int pos = index;
                GameObject bolaRecuerdo = bolica.GetComponent<RectTransform>().Find("bolaRecuerdo").gameObject;

                Juggler.TweenTo(bolaRecuerdo, 1, Ease.QuadOut, false, 0.2f * pos, fx: fx, fy: fy, onComplete: () =>
                {
                    if (pos == 1)
                    {
                        SoundManager.PlayEffect(SoundManager.instance.sonidoSecuencia1);
                    }
                    else if (pos == 3)
                    {

                        SoundManager.PlayEffect(SoundManager.instance.sonidoSecuencia2);

                    }
                    else if (pos == 6)
                    {
                        SoundManager.PlayEffect(SoundManager.instance.sonidoSecuencia3);

                    }

                    // Indices 0 to 2 settle at 0.9 and 3 to 5 at 1 before hiding; 6 takes the
                    // final branch.
                    if (pos <= 2)
                    {
                        Juggler.TweenTo(bolaRecuerdo, 1, Ease.QuadOut, false, scaleX: 0.9f, scaleY: 0.9f, onComplete: () =>
                        {
                            bolaRecuerdo.SetActive(false);
                        });
                    }
                    else if (pos <= 5)
                    {

                        Juggler.TweenTo(bolaRecuerdo, 1, Ease.QuadOut, false, scaleX: 1f, scaleY: 1f, onComplete: () =>
                        {
                            bolaRecuerdo.SetActive(false);
                        });
                    }
                    else if (pos == 6)
                    {
                        Juggler.TweenTo(bolaRecuerdo, 1, Ease.QuadOut, false, scaleX: 1.2f, scaleY: 1.2f, onComplete: () =>
                        {
                            SoundManager.PlayEffect(SoundManager.instance.sonidoPuzzleWin);
                            // After the win sound, the last fragment shrinks to nothing at exact
                            // screen centre over 0.3 s; 1 s later the panel hides and onComplete
                            // runs.
                            Juggler.TweenTo(bolaRecuerdo, 0.3f, Ease.QuadOut, false, scaleX: 0, scaleY: 0, fx: Screen.width / 2f, fy: (Screen.height / 2f), onComplete: () =>
                            {
                                Juggler.DelayCall(() =>
                                {
                                    HideBolasRecuerdos();
                                    bolaRecuerdo.SetActive(false);
                                    if (onComplete != null) onComplete();
                                }, 1.0f);

                            });
                        });

                    }

                });
                index++;
            }
        }, 1);//Esperamos un poco para empezar a lanzar las bolitas
    }

}
