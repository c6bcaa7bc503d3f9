/*
 * Drives a player sprite on a stage held by the Escenario singleton. Each frame, Update reads
 * GameInputManager keys and either runs, turns, jumps, sidesteps or rotates the stage, with
 * priority in that order. Animator states are played by enum name through PlayAnimation, which
 * raises waitingAnimEnd. The public hooks OnBeginSalto, OnEndSalto, OnPaso and OnComplete later
 * change the signed speed and clear waitingAnimEnd, _saltando and girando, which gate input
 * through CanMove. Sidesteps and stage rotations are DOTween chains that keep _auto set until they
 * finish, then press any button under the feet. Tutorial prompts go through TutorialBase and are
 * stored in MainController user data, and trigger overlaps fade the sprite partly transparent.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

[RequireComponent (typeof(SpriteRenderer))]
[RequireComponent (typeof(Animator))]
public class Personaja : MonoBehaviour {
	/// <summary>
	/// Each member's name is passed as a string to Animator.Play and IsName on layer 0, so renaming
	/// a member breaks playback unless the Animator state is renamed to match.
	/// </summary>
	public enum ANIMACIONES {
		ANIM_QUIETO_ESPALDAS,
		ANIM_SALTAR_ESPALDAS,
		ANIM_CORRER_ESPALDAS,
		ANIM_PARAR_ESPALDAS_GIRAR_A_FRENTE,
		ANIM_ANDAR_DERECHA_ESPALDAS,
		ANIM_ANDAR_IZQUIERDA_ESPALDAS,
		ANIM_PASITO_DERECHA_ESPALDAS,
		ANIM_PASITO_IZQUIERDA_ESPALDAS,
		ANIM_PASITO_DERECHA_FRENTE,
		ANIM_PASITO_IZQUIERDA_FRENTE,
		ANIM_QUIETO_FRENTE,
		ANIM_SALTAR_FRENTE,
		ANIM_CORRER_FRENTE,
		ANIM_PARAR_FRENTE_GIRAR_A_ESPALDAS,
		ANIM_ANDAR_IZQUIERDA_FRENTE,
		ANIM_ANDAR_DERECHA_FRENTE,
		ANIM_TELETRANSPORTE_ENTRAR_ESPALDAS,
		ANIM_TELETRANSPORTE_SALIR_ESPALDAS,
		ANIM_TELETRANSPORTE_ENTRAR_FRENTE,
		ANIM_TELETRANSPORTE_SALIR_FRENTE,
	}

	/// <summary>
	/// Facing decides the sign of speed: Andar gives +1.1 for ESPALDAS and -1.1 for FRENTE, and
	/// jumps use the same signs.
	/// </summary>
	public enum POSICION {
		FRENTE,
		ESPALDAS,
		NONE
	}

	/// <summary>
	/// Computed by OnPaso from the current animation and facing, then passed to
	/// SoundManager.OnPaso.
	/// </summary>
	public enum STEP_TYPE {
		LATERAL_RIGHT,
		LATERAL_LEFT,
		FORWARD,
		BACKWARD
	}


	/// <summary>
	/// Last state started by PlayAnimation; OnPaso reads it to tell sidesteps from forward or
	/// backward steps.
	/// </summary>
	public ANIMACIONES currentAnimation;


	/// <summary>
	/// Starts as ESPALDAS; Gira flips it the moment the turn animation starts, and Reset puts it
	/// back.
	/// </summary>
	private POSICION _posicion = POSICION.ESPALDAS;
	public GameObject sombra;
	public bool move_enabled = true;
	/// <summary>
	/// Set by PlayAnimation for every non-idle state, and it blocks later non-forced PlayAnimation
	/// calls. It is cleared by OnComplete, OnPaso, a forced call, Quieto(true) or EnableButtons.
	/// </summary>
	public bool waitingAnimEnd;
	private bool _saltando;
	private bool girando;

	/// <summary>
	/// Each access calls GetComponent again; RequireComponent keeps both components present.
	/// </summary>
	private SpriteRenderer _spriteRenderer => GetComponent<SpriteRenderer>();
	private Animator _animator => GetComponent<Animator>();

	/// <summary>
	/// True while a sidestep or stage rotation tween chain runs, and Update ignores all keys
	/// meanwhile.
	/// </summary>
	private bool _auto;
	public float GlobalZ => z;
	/// <summary>
	/// Wraps z+1.4 into [0,2) with a floored modulo. For z=2, 3.4-floor(1.7)*2 = 1.4; for z=-2,
	/// -0.6-floor(-0.3)*2 = 1.4.
	/// </summary>
	public float ZenEscenario => z+1.4f-Mathf.Floor((z+1.4f)/2f)*2f;
	/// <summary>
	/// The getter has a side effect: it overwrites move_enabled on every read, so an outside write
	/// to move_enabled lasts only until the next read.
	/// </summary>
	public bool CanMove {
		get {
			if (_saltando) {
				move_enabled = false;
			}
			else if (waitingAnimEnd) {
				move_enabled = false;
			}
			else if (girando) {
				move_enabled = false;
			}
			else {
				move_enabled = true;
			}
			return move_enabled;
		}
	}
	/// <summary>
	/// Returned by GlobalZ and compared with button GlobalZ in GetBotonCercano; this class never
	/// writes it.
	/// </summary>
	public float z = 2f;
	public POSICION Posicion {
		get {
			return _posicion;
		}
		set {
			_posicion = value;
		}
	}
	public bool Saltando => _saltando;
	/// <summary>
	/// Signed speed read from outside through Speed. LateUpdate pushes the sound position while it
	/// is nonzero.
	/// </summary>
	private float _speed;
	public float Speed => _speed;
	/// <summary>
	/// Read in Update to choose a sidestep or a rotation for left and right keys; this class only
	/// ever clears them.
	/// </summary>
	public bool can_move_left, can_move_right, can_rotate_left, can_rotate_right;
	private const float MAX_SPEED_ANDANDO = 1f;
	private const float MAX_SPEED_GIRANDO = 0.25f;
	private bool _buttonsEnabled;

	public bool ButtonsEnabled => _buttonsEnabled;

	// Use this for initialization
	void Start () {
		// Input stays off from the start until something calls EnableButtons.
		DisableButtons();
	}

	/// <summary>
	/// Makes sure the walk tutorial's delayed hide is scheduled only once; Reset clears it.
	/// </summary>
	bool _tutoDes;
	// Update is called once per frame
	void Update () {
		// Jump wins over forward, forward over back, back over left, left over right. Having none
		// of them pressed leads to idle.
		if (_buttonsEnabled && !Escenario.instance.Paused) {
			if (!_saltando && !girando && !_auto) {
				if (GameInputManager.GetKeyJump()) {
					Salta();
				}
				else if (GameInputManager.GetKeyForward() && Escenario.instance.CanMoveForward){
					CheckTutoAndar(false);
					Andar(POSICION.ESPALDAS);
				}
				else if (GameInputManager.GetKeyBack() && Escenario.instance.CanMoveBackwards) {
					CheckTutoAndar(false);
					Andar(POSICION.FRENTE);
				}
				else if (GameInputManager.GetKeyLeft()) {
					if (can_move_left) {
						MueveIzquierdaYVuelve();
                    }
                    else if (can_rotate_left)
                    {
                        RotateToIzquierda();
                    }
                    else if (Escenario.instance.turn_target != string.Empty)
                    {
                        Escenario.instance.RotateFondoEscenario(Escenario.SENTIDO_GIRO.TO_LEFT, Escenario.instance.turn_target);
                    }
                    else if (Escenario.instance.turn_aro != string.Empty)
                    {
                        Escenario.instance.RotateAro(Escenario.SENTIDO_GIRO.TO_LEFT, Escenario.instance.turn_aro);
                    } 
                } else if (GameInputManager.GetKeyRight()) {
					if(can_move_right) {
						MueveDerechaYVuelve();
					}else if (can_rotate_right)
                    {
                        RotateToDerecha();
                    }
                    else if (Escenario.instance.turn_target != string.Empty)
                    {
                        Escenario.instance.RotateFondoEscenario(Escenario.SENTIDO_GIRO.TO_RIGHT, Escenario.instance.turn_target);
                    }
                    else if (Escenario.instance.turn_aro != string.Empty)
                    {
                        Escenario.instance.RotateAro(Escenario.SENTIDO_GIRO.TO_RIGHT, Escenario.instance.turn_aro);
                    } 
				} else {
					// Quieto zeroes speed only when it actually starts the idle state. Otherwise
					// speed decays each frame, for example 1.1 → 0.66 → 0.396.
					if (CanMove) {
						Quieto();
					}
					if (_speed != 0f) {
						_speed *= 0.6f;
					}
				}

			}
		}
	}

    /// <summary>
    /// With on=true it shows the walk tutorial if no tutorial is showing and it was never
    /// completed. With on=false it marks it completed and hides it 1.5 s later, but only when that
    /// tutorial is the current one.
    /// </summary>
    private void CheckTutoAndar(bool on)
    {
        if (on)
        {
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_NINGUNO)
            {
                if (!MainController.instance.userGameData.tutoAndar)
                {
                    TutorialBase.instance.ShowTuto(TutorialBase.TUTO_AVANZAR_RETROCEDER);
                }
            }
        }
        else
        {
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_AVANZAR_RETROCEDER)
            {
                if (!_tutoDes)
                {
                    MainController.instance.userGameData.tutoAndar = true;
                    _tutoDes = true;
                    // _tutoDes stops repeated forward or back presses from queuing more hides
                    // during the 1.5 s wait.
                    DOVirtual.DelayedCall(1.5f, () =>
                    {
                        TutorialBase.instance.HideTuto(null, false);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Marks the jump tutorial completed only when it is the one on screen, unlike the side and
    /// turn variants.
    /// </summary>
    private void CheckTutoSalto(bool on)
    {
        if (on)
        {
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_NINGUNO)
            {
                if (!MainController.instance.userGameData.tutoSalto)
                {
                    TutorialBase.instance.ShowTuto(TutorialBase.TUTO_SALTO);
                }
            }
        }
        else
        {
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_SALTO)
            {
                MainController.instance.userGameData.tutoSalto = true;
                TutorialBase.instance.HideTuto(null, false);
            }
        }
    }

    private void CheckTutoLados(bool on)
    {
        if (on)
        {
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_NINGUNO)
            {
                if (!MainController.instance.userGameData.tutoLados)
                {
                    TutorialBase.instance.ShowTuto(TutorialBase.TUTO_LADOS);
                }
            }
        }
        else
        {
            // Marks the side tutorial completed on any sidestep, even when it was never shown.
            MainController.instance.userGameData.tutoLados = true;
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_LADOS)
            {
                TutorialBase.instance.HideTuto(null, false);
            }
        }
    }


    private void CheckTutoGiros(bool on)
    {
        if (on)
        {
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_NINGUNO)
            {
                if (!MainController.instance.userGameData.tutoGiro)
                {
                    TutorialBase.instance.ShowTuto(TutorialBase.TUTO_GIRO);
                }
            }
        }
        else
        {
            // Like the side variant, it records completion on any rotation, whether or not the
            // prompt is visible.
            MainController.instance.userGameData.tutoGiro = true;
            if (TutorialBase.instance.CurrentTutorial == TutorialBase.TUTO_GIRO)
            {
                TutorialBase.instance.HideTuto(null, false);
            }
        }
    }

    /// <summary>
    /// Maps a tutorial id to its show routine; TUTO_NINGUNO and unknown ids do nothing.
    /// </summary>
    public void CheckTuto(int tuto)
    {
        if(tuto == TutorialBase.TUTO_NINGUNO)
        {
            return;
        }
        if (tuto == TutorialBase.TUTO_SALTO)
        {
            CheckTutoSalto(true);
        }
        else if (tuto == TutorialBase.TUTO_AVANZAR_RETROCEDER)
        {
            CheckTutoAndar(true);
        }
        else if (tuto == TutorialBase.TUTO_LADOS)
        {
            CheckTutoLados(true);
        }
        else if (tuto == TutorialBase.TUTO_GIRO)
        {
            CheckTutoGiros(true); 
        }

    }

    /// <summary>
    /// Clears the animation lock and reopens input. It refreshes nearby buttons and limits through
    /// Escenario, presses any button under the feet, and updates the sound position for the current
    /// stage.
    /// </summary>
    public void EnableButtons() {
		_buttonsEnabled = true;
        waitingAnimEnd = false;
        move_enabled = true;
        Escenario.instance.CheckBotonesCercanos();
        Escenario.instance.CheckLimites();

        CheckTriggersButtonsInPlace();

        int escenaEscPersonaje = Escenario.instance.GetIdEscenarioPersonaja();
        SoundManager.UpdatePersonEscenayPos(escenaEscPersonaje, Escenario.instance.GetEscenarioData(escenaEscPersonaje));

    }

	public void DisableButtons() {
		_buttonsEnabled = false;
        
    }
	
	/// <summary>
	/// Returns the ObjetoBoton under Escenario closest in z, but only within 2 units, else null.
	/// Ties keep the earlier child; for z=2 and buttons at 3.5 then 2.8, distances are 1.5 then
	/// 0.8, so the second wins. With sameRotation, only buttons whose Rotacion equals
	/// Escenario.GetRotation() count.
	/// </summary>
	public ObjetoBoton GetBotonCercano(bool sameRotation=false) {
		var botones = Escenario.instance.GetComponentsInChildren<ObjetoBoton>();
		ObjetoBoton target = null;
        BotonData.ROT_POS referenceRotation = Escenario.instance.Rotacion;
        if (sameRotation)
        {
            referenceRotation = Escenario.instance.GetRotation();
        }

		if (botones.Length>0) {

			float min_len_z = 2f;
			for (int i=0; i<botones.Length; ++i) {
                if (!sameRotation || botones[i].Rotacion == referenceRotation)
                {
                    float len_z = Mathf.Abs(botones[i].GlobalZ - GlobalZ);
                    if (len_z < min_len_z)
                    {
                        min_len_z = len_z;
                        target = botones[i];
                    }
                }
			}
		}

		return target;
	}

	/// <summary>
	/// Sidestep out and back: 0.65 s to x=-2.5, idle, a 0.1 s delay, 0.65 s back to x=0, idle, then
	/// after 0.1 s more it presses buttons under the feet and releases _auto. That is about 1.5 s
	/// in all.
	/// </summary>
	public void MueveIzquierdaYVuelve() {

        Debug.Log("MueveIzquierdaYVuelve");
        CheckTutoLados(false);
        _auto = true;
		if (_speed!=0) {
			SoundManager.OnWalk(0);
		}
		_speed = 0f;
        // Clearing all four side flags means the next left or right press needs them set again
        // from outside.
        can_rotate_left = false;
        can_rotate_right = false;
        can_move_left = false;
        can_move_right = false;

        var target = GetBotonCercano(true);
		if (target != null) {
            
            // Moves the stage to 0.05 below the nearest same-rotation button's z; skipped when
            // none is within 2 units.
            Escenario.instance.GoToZ(target.GlobalZ-0.05f,null,false,BotonData.ROT_POS.NINGUNA);
        }

		if (Posicion==POSICION.FRENTE) {
			PlayAnimation(ANIMACIONES.ANIM_PASITO_IZQUIERDA_FRENTE,true);
		} else if (Posicion==POSICION.ESPALDAS) {
			PlayAnimation(ANIMACIONES.ANIM_PASITO_IZQUIERDA_ESPALDAS,true);
		}

		// The forced step animation already set waitingAnimEnd, which blocks the non-forced Quieto
		// unless OnPaso has cleared it by then.
		transform.DOLocalMoveX(-2.5f,0.65f).SetEase(Ease.Linear).OnComplete(()=>{
            Quieto();
			// The return leg plays the opposite-direction step so the sprite faces its motion.
			transform.DOLocalMoveX(0f,0.65f).SetDelay(0.1f).SetEase(Ease.Linear).OnStart(()=>{
				if (Posicion==POSICION.FRENTE) {
					PlayAnimation(ANIMACIONES.ANIM_PASITO_DERECHA_FRENTE);
				} else if (Posicion==POSICION.ESPALDAS) {
					PlayAnimation(ANIMACIONES.ANIM_PASITO_DERECHA_ESPALDAS);
				}
			}).OnComplete(()=>{
                Quieto();
                DOVirtual.DelayedCall(0.1f, ()=> {
                    CheckTriggersButtonsInPlace();
                    _auto = false;
                });
            });
		});
	}

	/// <summary>
	/// Mirror of MueveIzquierdaYVuelve toward x=+2.5; here _auto is released before the button
	/// check instead of after.
	/// </summary>
	public void MueveDerechaYVuelve() {
        Debug.Log("MueveDerechaYVuelve");
        CheckTutoLados(false);
        _auto = true;
		if (_speed!=0) {
			SoundManager.OnWalk(0);
		}
		_speed = 0f;
        can_rotate_left = false;
        can_rotate_right = false;
        can_move_left = false;
        can_move_right = false;
        var target = GetBotonCercano(true);
		if (target != null) {
            Escenario.instance.GoToZ(target.GlobalZ - 0.05f, null, false, BotonData.ROT_POS.NINGUNA);
        }

		if (Posicion==POSICION.FRENTE) {
			PlayAnimation(ANIMACIONES.ANIM_PASITO_DERECHA_FRENTE,true);
		} else if (Posicion==POSICION.ESPALDAS) {
			PlayAnimation(ANIMACIONES.ANIM_PASITO_DERECHA_ESPALDAS,true);
		}

		transform.DOLocalMoveX(2.5f,0.65f).SetEase(Ease.Linear).OnComplete(()=>{
            Quieto();
			transform.DOLocalMoveX(0f,0.65f).SetDelay(0.1f).SetEase(Ease.Linear).OnStart(()=>{
				if (Posicion==POSICION.FRENTE) {
					PlayAnimation(ANIMACIONES.ANIM_PASITO_IZQUIERDA_FRENTE);
				} else if (Posicion==POSICION.ESPALDAS) {
					PlayAnimation(ANIMACIONES.ANIM_PASITO_IZQUIERDA_ESPALDAS);
				}
			}).OnComplete(()=>{
                Quieto();
                DOVirtual.DelayedCall(0.1f, () => {
                    _auto = false;
                    CheckTriggersButtonsInPlace();
                });
			});
		});
	}

	/// <summary>
	/// Rotates the whole Escenario transform by -90° about z over 1.3 s while playing a right step.
	/// Input is disabled until, 0.1 s after the tween, EnableButtons reopens it.
	/// </summary>
	public void RotateToDerecha()
	{
        Debug.Log("RotateToDerecha");
        DisableButtons();
        CheckTutoGiros(false);
        _auto = true;
		if (_speed!=0) {
			SoundManager.OnWalk(0);
		}
		_speed = 0f;
        can_rotate_left = false;
        can_rotate_right = false;
        can_move_left = false;
        can_move_right = false;
        SoundManager.OnGiro(0);
        var target = GetBotonCercano(true);
        if (target != null)
        {
            // Uses a 0.1 offset below the button's z, where sidesteps use 0.05.
            Escenario.instance.GoToZ(target.GlobalZ - 0.1f, null, false, BotonData.ROT_POS.NINGUNA);
        }

        if (Posicion == POSICION.FRENTE)
        {
            PlayAnimation(ANIMACIONES.ANIM_PASITO_DERECHA_FRENTE, true);
        } else if (Posicion == POSICION.ESPALDAS)
        {
            PlayAnimation(ANIMACIONES.ANIM_PASITO_DERECHA_ESPALDAS, true);
        }
            // The target comes from the current euler z, which Unity reports in [0,360): from 270
            // the target is 180. RotateMode.Fast takes the shortest path.
            Escenario.instance.transform.DOLocalRotate(new Vector3(0, 0, Escenario.instance.transform.localRotation.eulerAngles.z - 90f), 1.3f, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() =>
        {
            Quieto();
            DOVirtual.DelayedCall(0.1f, () => {
                _auto = false;
                EnableButtons();
                CheckTriggersButtonsInPlace();
            });
           
        });
	}

    /// <summary>
    /// Presses every nearby button that is active, matches Escenario.Rotacion and whose bounds
    /// overlap the feet strip, but none while jumping. Several overlapping buttons are all pressed.
    /// </summary>
    public void CheckTriggersButtonsInPlace()
    {
        var botones = Escenario.instance.GetBotonesCercanos();
        if(botones.Length>0)
        {
        for (int i = 0; i < botones.Length; ++i)
        {
                if (botones[i].Inactive==false && botones[i].Rotacion == Escenario.instance.Rotacion && Saltando==false)
                {
                    if (botones[i].GetBounds().Intersects(GetFeetBounds()))
                    {
                        botones[i].PulsaBoton(true);
                        
                    }
                }
            }
        }
    }
    
	
	/// <summary>
	/// Mirror of RotateToDerecha, turning +90° and playing OnGiro(1).
	/// </summary>
	public void RotateToIzquierda()
	{
        Debug.Log("RotateToIzquierda");
        DisableButtons();
        _auto = true;
		if (_speed!=0) {
			SoundManager.OnWalk(0);
		}
		_speed = 0f;
        CheckTutoGiros(false);
        can_rotate_left = false;
        can_rotate_right = false;
        can_move_left = false;
        can_move_right = false;
        SoundManager.OnGiro(1);
        var target = GetBotonCercano(true);
        if (target != null)
        {
            Escenario.instance.GoToZ(target.GlobalZ - 0.1f, null, false, BotonData.ROT_POS.NINGUNA);
        }

        if (Posicion == POSICION.FRENTE)
        {
            PlayAnimation(ANIMACIONES.ANIM_PASITO_IZQUIERDA_FRENTE, true);
        } else if (Posicion == POSICION.ESPALDAS)
        {
            PlayAnimation(ANIMACIONES.ANIM_PASITO_IZQUIERDA_ESPALDAS, true);
        }
            // For example, from euler z 0 the target is 90, reached linearly in 1.3 s.
            Escenario.instance.transform.DOLocalRotate(new Vector3(0, 0, Escenario.instance.transform.localRotation.eulerAngles.z + 90f), 1.3f, RotateMode.Fast).SetEase(Ease.Linear).OnComplete(() =>
        {
            Quieto();
            DOVirtual.DelayedCall(0.1f, () => {
                _auto = false;
                EnableButtons();
                CheckTriggersButtonsInPlace();
            }); 
           
        });
	}

	/// <summary>
	/// Runs at ±1.1 when already facing pos, else turns. Speed is set even when PlayAnimation
	/// refuses a restart, so holding the key keeps speed at 1.1. The walk sound starts only if the
	/// run state really started from a standstill.
	/// </summary>
	public void Andar(POSICION pos) {

		if (pos==_posicion) {
			float previousSpeed = _speed;
			if (Posicion==POSICION.FRENTE) {
				_speed = -1.1f;
                if (PlayAnimation(ANIMACIONES.ANIM_CORRER_FRENTE)&&previousSpeed==0)
                {
                    SoundManager.OnWalk(1);
                }
			} else if (_posicion==POSICION.ESPALDAS) {
				_speed = 1.1f;
                if (PlayAnimation(ANIMACIONES.ANIM_CORRER_ESPALDAS)&&previousSpeed==0)
                {
                    SoundManager.OnWalk(1);
                }
			}
        }
        else
        {
            Gira();
        }

		
	}

	/// <summary>
	/// force clears the jump, turn and wait flags and replays idle from frame 0. Without force,
	/// speed is zeroed only when the idle state actually starts.
	/// </summary>
	public void Quieto(bool force = false) {
        float previousSpeed = _speed;
        if (force) {
			_saltando = false;
			waitingAnimEnd = false;
			girando = false;
		}

		if (Posicion==POSICION.FRENTE) {
			if (PlayAnimation(ANIMACIONES.ANIM_QUIETO_FRENTE,force)) {
				_speed = 0f;
                if (previousSpeed != 0)
                {
                    SoundManager.OnWalk(0);
                }

            }
		} else if (_posicion==POSICION.ESPALDAS) {
			if (PlayAnimation(ANIMACIONES.ANIM_QUIETO_ESPALDAS,force)) {
				_speed = 0f;
                if (previousSpeed != 0)
                {
                    SoundManager.OnWalk(0);
                }

            }
		}
	}

	/// <summary>
	/// Stops the walk sound only on a change from moving to zero; it never starts it.
	/// </summary>
	public void SetSpeed(float speed) {
        
        if (speed == 0 && _speed!=0)
        {
            SoundManager.OnWalk(0);
        }
		_speed = speed;
	}

	/// <summary>
	/// Plays the forced turn, zeroes speed and flips _posicion at once. girando then blocks
	/// movement until OnComplete sees the turn animation end.
	/// </summary>
	public void Gira() {
		if (Posicion==POSICION.FRENTE) {
			if (PlayAnimation(ANIMACIONES.ANIM_PARAR_FRENTE_GIRAR_A_ESPALDAS,true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
				girando = true;
				_posicion = POSICION.ESPALDAS;
			}
		} else if (_posicion==POSICION.ESPALDAS) {
			if (PlayAnimation(ANIMACIONES.ANIM_PARAR_ESPALDAS_GIRAR_A_FRENTE,true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
				girando = true;
				_posicion = POSICION.FRENTE;
			}
		}			
	}

	/// <summary>
	/// Jumps only when not already jumping and Escenario allows motion in the facing direction.
	/// Speed starts at 0 here and is then set by OnBeginSalto (±1.65), OnEndSalto (±0.15) and
	/// OnComplete (0).
	/// </summary>
	public void Salta() {
		if (_saltando)
			return;
        
        if (Posicion == POSICION.FRENTE && Escenario.instance.CanMoveBackwards)
        {
            if (PlayAnimation(ANIMACIONES.ANIM_SALTAR_FRENTE, true))
            {
                if (_speed != 0)
                {
                    SoundManager.OnWalk(0);
                }
                _speed = 0f;
                _saltando = true;
                SoundManager.OnSalto(0);
                CheckTutoSalto(false);
            }
        }
        else if (_posicion == POSICION.ESPALDAS&& Escenario.instance.CanMoveForward)
        {
			if (PlayAnimation(ANIMACIONES.ANIM_SALTAR_ESPALDAS,true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
				_saltando = true; SoundManager.OnSalto(0);
                CheckTutoSalto(false);
			}
		}
	}

	/// <summary>
	/// Returns true only when a state was started. Non-idle states raise waitingAnimEnd even when
	/// the call then returns false because that state is already playing, for example a second
	/// Andar while running.
	/// </summary>
	bool PlayAnimation (ANIMACIONES anim, bool force=false) {
		if (force) {
			waitingAnimEnd = false;
		}
		if (waitingAnimEnd) {
			return false;
		}

		switch (anim) {
			case (ANIMACIONES.ANIM_QUIETO_ESPALDAS):
				break;

			case (ANIMACIONES.ANIM_QUIETO_FRENTE):
				break;

			default:
				waitingAnimEnd = true;
				break;

		}

		// A non-forced call never restarts the state already current on layer 0; a forced call
		// always restarts it from time 0.
		if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(anim.ToString()) || force) {
            _animator.Play(anim.ToString(), 0, 0f);
            currentAnimation = anim;
        }else {
            
            return false;
        }
		return true;
	}

    float _jumpTime;
	/// <summary>
	/// Gives the jump its forward push, with the sign taken from facing.
	/// </summary>
	public void OnBeginSalto() {
        _jumpTime = Time.realtimeSinceStartup;
        SoundManager.OnSalto(1);
        if (Posicion == POSICION.FRENTE) {
			_speed = -1.65f;
		} else if (Posicion == POSICION.ESPALDAS) {
			_speed =  1.65f;
		}
	}

	public void OnEndSalto() {
        // Turns the stored start time into the elapsed jump time in real seconds.
        _jumpTime = Time.realtimeSinceStartup - _jumpTime;
        SoundManager.OnSalto(2);
        if (Posicion == POSICION.FRENTE) {
			_speed =  -0.15f;
		} else if (Posicion == POSICION.ESPALDAS) {
			_speed =  0.15f;
		}
	}

	/// <summary>
	/// Turn and jump ends clear their flags, zero speed and release the lock. Teleport ends only
	/// run the stored callback and leave waitingAnimEnd set. Any other state just releases the
	/// lock.
	/// </summary>
	public void OnComplete (ANIMACIONES anim) {
		switch (anim) {
			case (ANIMACIONES.ANIM_PARAR_ESPALDAS_GIRAR_A_FRENTE):
				girando = false;
				_speed = 0f;
				waitingAnimEnd = false;
                break;

			case (ANIMACIONES.ANIM_PARAR_FRENTE_GIRAR_A_ESPALDAS):
				girando = false;
				_speed = 0f;
				waitingAnimEnd = false;
                break;

			case (ANIMACIONES.ANIM_SALTAR_FRENTE):
                SoundManager.OnSalto(3);
                _speed = 0f;
				_saltando = false;
				waitingAnimEnd = false;
                break;

			case (ANIMACIONES.ANIM_SALTAR_ESPALDAS):
                SoundManager.OnSalto(3);
                _speed = 0f;
				_saltando = false;
				waitingAnimEnd = false;
                break;


			case (ANIMACIONES.ANIM_TELETRANSPORTE_ENTRAR_FRENTE):
				if (_onCompleteEntrarTeletransporte!=null) {
					_onCompleteEntrarTeletransporte();
				}
				break;

			case (ANIMACIONES.ANIM_TELETRANSPORTE_ENTRAR_ESPALDAS):
				if (_onCompleteEntrarTeletransporte!=null) {
					_onCompleteEntrarTeletransporte();
				}
				break;

			case (ANIMACIONES.ANIM_TELETRANSPORTE_SALIR_FRENTE):
				if (_onCompleteSalirTeletransporte!=null) {
					_onCompleteSalirTeletransporte();
				}
				break;

			case (ANIMACIONES.ANIM_TELETRANSPORTE_SALIR_ESPALDAS):
				if (_onCompleteSalirTeletransporte!=null) {
					_onCompleteSalirTeletransporte();
				}
				break;

			default:
				waitingAnimEnd = false;
				break;
		}
    }
	/// <summary>
	/// Each is replaced by the next teleport call and kept afterward, so a repeated completion of
	/// the same state invokes it again.
	/// </summary>
	private UnityAction _onCompleteEntrarTeletransporte;
	private UnityAction _onCompleteSalirTeletransporte;
	/// <summary>
	/// Stores onComplete for OnComplete to call when the enter state ends. If facing is NONE, no
	/// state plays and the callback never runs.
	/// </summary>
	public void EntraTeletrasporte(UnityAction onComplete) {
		_onCompleteEntrarTeletransporte = onComplete;
		SoundManager.OnTeletransporte(0);
        if (Posicion == POSICION.FRENTE) {
			if (PlayAnimation(ANIMACIONES.ANIM_TELETRANSPORTE_ENTRAR_FRENTE, true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
			}
		} else if (_posicion == POSICION.ESPALDAS) {
			if (PlayAnimation(ANIMACIONES.ANIM_TELETRANSPORTE_ENTRAR_ESPALDAS, true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
			}
		}	

	}

	/// <summary>
	/// Same as the enter path but without a sound; OnComplete calls the stored callback when the
	/// exit state ends.
	/// </summary>
	public void SalTeletrasporte (UnityAction onComplete) {
		_onCompleteSalirTeletransporte = onComplete;
		if (Posicion == POSICION.FRENTE) {
			if (PlayAnimation(ANIMACIONES.ANIM_TELETRANSPORTE_SALIR_FRENTE, true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
			}
		} else if (_posicion == POSICION.ESPALDAS) {
			if (PlayAnimation(ANIMACIONES.ANIM_TELETRANSPORTE_SALIR_ESPALDAS, true)) {
				if (_speed!=0) {
					SoundManager.OnWalk(0);
				}
				_speed = 0f;
			}
		}	

	}



    
    /// <summary>
    /// Editor-only drawing: a sphere at the feet centre, the renderer's box, and the feet strip.
    /// </summary>
    void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;

        Gizmos.DrawSphere(GetFeetBounds().center, 0.1f);
        if (GetComponent<Renderer>() != null)
        {
            Gizmos.DrawWireCube(transform.position, GetComponent<Renderer>().bounds.size);
        }
        var feet = GetFeetBounds();
		Gizmos.DrawWireCube(feet.center, GetFeetBounds().size);
		Gizmos.color = Color.black;
	}

    /// <summary>
    /// Box 1.25 wide and 2 tall at the local x and z, with y = 2 - sprite height; a sprite 3 tall
    /// gives centre y -1.
    /// </summary>
    public Bounds GetBoundsAlphaTest() {
        Vector3 size = GetComponent<Renderer>().bounds.size;


        Vector3 center = GetComponent<Transform>().localPosition;
        center.y = (-size.y+1f+1f);
        size.y = 2f;
        size.x = 1.25f;
        return new Bounds(center,size);
    }
    /// <summary>
    /// Thin strip 0.02 tall and 1.25 wide at y = 0.1 - sprite height; a sprite 2.5 tall puts it at
    /// y -2.4. Size comes from world renderer bounds, position from local position.
    /// </summary>
    public Bounds GetFeetBounds() {
        Vector3 size = GetComponent<Renderer>().bounds.size;


        Vector3 center = GetComponent<Transform>().localPosition;
        center.y = (-size.y + 0.1f);
        size.y = 0.02f;
        size.x = 1.25f;
        return new Bounds(center, size);
    }
    /// <summary>
    /// Number of trigger colliders now overlapping. Enter adds one and exit removes one, never
    /// going below 0; the sprite fades while it is above 0.
    /// </summary>
    public int _cols;
    bool _trans;
    public void OnTriggerEnter2D(Collider2D collision)
    {
        // While hidden, enters and exits are not counted; Show resets the count through
        // QuitaTrans.
        if (_hidden)
        {
            return;
        }
        _cols++;
        if (_cols>0) {
			if (!_trans) {
				PonTrans();
			}
		}
    }
    public void OnTriggerStay2D(Collider2D collision)
    {
        if (_hidden)
        {
            return;
        }
        // Reapplies the fade if something cleared it while an overlap is still present.
        if (!_trans) {
			PonTrans();
		}
    }


    public void OnTriggerExit2D(Collider2D collision)
    {
        if (_hidden)
        {
            return;
        }
        _cols--;
        if (_cols<0) {
			_cols = 0;
		}
        if(_cols==0)
        {
            if (_trans)
            {
                QuitaTrans();
            }
        }
    }

    Tweener _tweenerFade;
    /// <summary>
    /// Kills any running fade first so two fades never drive alpha at once, then fades to 0.8 alpha
    /// over 0.5 s.
    /// </summary>
    private void PonTrans() {
		if (_tweenerFade!=null) {
			_tweenerFade.Kill();
			_tweenerFade = null;
		}
		_trans = true;
		_tweenerFade = GetComponent<SpriteRenderer>().DOFade(0.8f, 0.5f);
	}

	/// <summary>
	/// Also zeroes the overlap count, so later exits cannot drive it negative and re-trigger a
	/// restore.
	/// </summary>
	public void QuitaTrans() {
		if (_tweenerFade!=null) {
			_tweenerFade.Kill();
			_tweenerFade = null;
		}
		_cols = 0;
		_trans = false;
		_tweenerFade = GetComponent<SpriteRenderer>().DOFade(1f, 0.5f);
	}

    /// <summary>
    /// Runs after Update, so the pushed position reflects this frame's speed.
    /// </summary>
    private void LateUpdate()
    {
        if (Speed != 0f)
        {
            int escenaEscPersonaje = Escenario.instance.GetIdEscenarioPersonaja();
            SoundManager.UpdatePersonEscenayPos(escenaEscPersonaje, Escenario.instance.GetEscenarioData(escenaEscPersonaje));
        }
    }

    /// <summary>
    /// Sidestep states map to LATERAL_RIGHT or LATERAL_LEFT; other states map by facing to FORWARD
    /// or BACKWARD. Clearing waitingAnimEnd here unlocks input at each step of a run or sidestep.
    /// </summary>
    public void OnPaso()
    {
        int escenaEscPersonaje = Escenario.instance.GetIdEscenarioPersonaja();
        STEP_TYPE type = STEP_TYPE.FORWARD;
        if (currentAnimation == ANIMACIONES.ANIM_PASITO_DERECHA_ESPALDAS) {
            type = STEP_TYPE.LATERAL_RIGHT;
        } else if (currentAnimation == ANIMACIONES.ANIM_PASITO_DERECHA_FRENTE) {
            type = STEP_TYPE.LATERAL_RIGHT;
        } else if (currentAnimation == ANIMACIONES.ANIM_PASITO_IZQUIERDA_ESPALDAS) {
            type = STEP_TYPE.LATERAL_LEFT;
        } else if (currentAnimation == ANIMACIONES.ANIM_PASITO_IZQUIERDA_FRENTE) {
            type = STEP_TYPE.LATERAL_LEFT;
        } else {
            if (Posicion == POSICION.ESPALDAS) {
                type = STEP_TYPE.FORWARD;
            } else if (Posicion == POSICION.FRENTE) {
                type = STEP_TYPE.BACKWARD;
            }
        }
        if (waitingAnimEnd) {
            waitingAnimEnd = false;
        }
		SoundManager.OnPaso(escenaEscPersonaje, Escenario.instance.GetEscenarioData(escenaEscPersonaje),type);
    }

	bool _hidden;
	/// <summary>
	/// Setting _hidden stops trigger counting. Sprite and shadow fade to 0 together, and onComplete
	/// fires when the shadow fade ends.
	/// </summary>
	public void Hide(UnityAction onComplete=null, float time = 0.5f) {
		_hidden = true;
		GetComponent<SpriteRenderer>().DOFade(0f,time);
		sombra.GetComponent<SpriteRenderer>().DOFade(0f, time).OnComplete(()=>{
			if (onComplete!=null) {
				onComplete();
			}
		});
	}

	/// <summary>
	/// Clears the transparency state first. time 0 sets both colors to opaque white at once, which
	/// also removes any tint, and calls onComplete right away.
	/// </summary>
	public void Show(UnityAction onComplete=null, float time = 0.5f) {
		QuitaTrans();
		_hidden = false;
		if (time==0f) {
			GetComponent<SpriteRenderer>().color = Color.white;
			sombra.GetComponent<SpriteRenderer>().color = Color.white;
			if (onComplete!=null) {
				onComplete();
			}
		} else {
			GetComponent<SpriteRenderer>().DOFade(1f,time);
			sombra.GetComponent<SpriteRenderer>().DOFade(1f, time).OnComplete(()=>{
				if (onComplete!=null) {
					onComplete();
				}
			});
		}
	}

    /// <summary>
    /// DOTween.KillAll stops every tween in the game, including pending stage rotations and delayed
    /// calls. State is then forced back to backward-facing idle, with a killed sidestep's offset
    /// and input lock undone.
    /// </summary>
    public void Reset()
    {
        DisableButtons();
        DOTween.KillAll();
        _auto = false;
        // Only x is zeroed; y and z keep their current values.
        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
        GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        sombra.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
        can_move_left = false;
        can_move_right = false;
        can_rotate_left = false;
        can_rotate_right = false;
        // Lets the walk tutorial's delayed hide be scheduled again after a restart.
        _tutoDes = false;
        _posicion = POSICION.ESPALDAS;
        // The forced idle replays even if already current, zeroes speed and stops the walk sound
        // if it was moving.
        Quieto(true);
    }


}
