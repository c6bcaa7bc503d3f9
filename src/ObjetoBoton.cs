/*
 * Drives one interactive stage element of a given TIPO from a BotonData record. Init must run
 * first: it places, scales, rotates and skins the object and registers its state with
 * Escenario.instance, and every property and Unity callback then reads _data. PulsaBoton and
 * DesPulsaBoton flip the shared pulsado flag, swap sprites and run or undo the record's action
 * list against the scene and its personaja. Each frame, LateUpdate reorders drawing against the
 * character's feet and Update feeds the 3D sound position. OnDestroy releases the pooled
 * AudioSource and any DOTween delays.
 */
using DG.Tweening;
using UnityEngine;
using System;

public class ObjetoBoton : MonoBehaviour
{
    /// <summary>
    /// Assigned in Init; every property, input method and per-frame callback dereferences it.
    /// </summary>
    protected BotonData _data;

    //AO: Ind se va usar para ordenar la renderizacion de las losetas/botons. 1 es el más cercano a cámara, 7 el más alejado
    protected int _ordenParent;
    public int Orden
    {
        get
        {
            return _ordenParent;
        }
    }

    public float Z
    {
        get
        {
            return _data.posZ;
        }
    }

    public float GlobalZ
    {
        get
        {
            // Each step of Orden adds 2 units, so Orden 1 starts at -2.46 and Orden 3 at 1.54; the
            // button's own posZ, centred on 1, is then added after the ranges below reshape it.
            float BASE_Z = (this.Orden - 1) * 2f - 2.46f;

            float inbetween_Z = this.Z - 1;
            // Example: posZ 0.5 gives -0.5, shrunk by 35% to -0.325; posZ 1.5 gives 0.5, shrunk by
            // 10% to 0.45; above 7 the offset grows by 10%, while exactly 0 and values over 0.7 up
            // to 7 pass unchanged.
            if (inbetween_Z < 0)
            {
                inbetween_Z += 0.35f * Mathf.Abs(inbetween_Z);
            }
            else if (inbetween_Z > 0 && inbetween_Z <= 0.7f)
            {
                inbetween_Z -= 0.1f * Mathf.Abs(inbetween_Z);

            }
            else if (inbetween_Z > 7)
            {
                inbetween_Z += 0.1f * Mathf.Abs(inbetween_Z);

            }

            // For Orden 1 and posZ 1.5 this returns -2.46 + 0.45 = -2.01; Update hands it to the
            // 3D sound as depth.
            return BASE_Z + inbetween_Z;
        }
    }

    public bool Pulsado
    {
        get
        {
            return _data.pulsado;
        }
    }

    public BotonData.ROT_POS Rotacion
    {
        get
        {
            // Combines the ancestor FondoEscenario's rotation with the button's base rotation,
            // treating both enum values as degrees; an ancestor FondoEscenario is required.
            BotonData.ROT_POS scenRot = GetComponentInParent<FondoEscenario>().Rotacion;
            float relativeAngle = 360f - (int)scenRot + (int)_data.baseRotationZ;
            // Example: scene 90 with base 0 gives 270; scene 0 with base 90 gives 450, wrapped
            // once to 90.
            if (relativeAngle >= 360f)
            {
                relativeAngle -= 360f;
            }
            return (BotonData.ROT_POS)(int)relativeAngle;
        }
    }

    public BotonData.TIPO Type
    {
        get
        {
            return _data.tipo;
        }
    }

    public BotonData Data
    {
        get
        {
            return _data;
        }
    }

    public bool Inactive
    {
        get
        {
            return _data.inactive;
        }
    }


	#region SOUND

	[HideInInspector]
    public AudioSource audioSource;

    #endregion


    JSONObject _extraData;
    public JSONObject ExtraData {
        get {
            // Parsed from _data.extraData on first access and cached, so the string is read only
            // once per object.
            if(_extraData==null)
                _extraData = new JSONObject(_data.extraData, -2, false, false);
            return _extraData;
        }
    }

    /// <summary>
    /// Stores the record and parent order, then builds what the other members rely on: the audio
    /// source, transform, collider, renderer, sprite and the starting pressed or inactive look.
    /// </summary>
    public virtual void Init(BotonData data, int orderParent) {
		_data = data;
		_ordenParent = orderParent;
		this.name = _data.name;

		// LOSETA buttons get no audio source; for other types a null clip keeps the source but
		// skips playback.
		if(this.Type != BotonData.TIPO.LOSETA) {
			//creo el sonido 
			audioSource = SoundManager.getAudioSource3D();
			audioSource.clip = SoundManager.SonidosObjetos.getAudioIfExists(_data.audioClipKey);
			audioSource.loop = _data.audioLoop;
			audioSource.name = Data.name.ToString();
			if (audioSource.clip != null)
				audioSource.Play();
		}
		

		transform.GetComponent<Transform>().localRotation = Quaternion.Euler(0, 0, (int)_data.baseRotationZ);

		Vector3 pos;
		pos = new Vector3();
		Vector3 scale = Vector3.one;
		// factor maps posZ 0..2 onto 1..0: posZ 0 gives position (±8.3, -10) and scale 1.4, posZ 1
		// gives (±5.45, -6.5) and scale 0.9, posZ 2 gives (±2.6, -3) and scale 0.4.
		float factor = (2f - _data.posZ) /2f;
        
        pos.y = -(3f + 6f * factor + factor * 1);
        pos.x = 2.6f + 5.7f * factor;

		// Only the sign of posX matters: negative mirrors to the left, zero centres, positive
		// stays right.
		if (_data.posX < 0)
			pos.x = pos.x * -1;
		else if (_data.posX == 0)
			pos.x = 0;

		pos.z = -1f;
		// The layout is computed for the top edge and turned for the other edges by swapping and
		// negating x and y; a rotation matching none of these cases leaves the position untouched.
		if ((int)_data.baseRotationZ == 0)
			transform.GetComponent<Transform>().localPosition = pos; //loseta arriba
		else if (_data.baseRotationZ == BotonData.ROT_POS.DERECHA)  //loseta derecha
			transform.GetComponent<Transform>().localPosition = new Vector3(-pos.y, pos.x, pos.z);
		else if (_data.baseRotationZ == BotonData.ROT_POS.IZQUIERDA)  //loseta izquierda
			transform.GetComponent<Transform>().localPosition = new Vector3(pos.y, pos.x, pos.z);
		else if (_data.baseRotationZ == BotonData.ROT_POS.BOCABAJO)  //loseta abajo
			transform.GetComponent<Transform>().localPosition = new Vector3(pos.x, - pos.y, pos.z);


		scale.x = scale.y = scale.z = 0.4f + factor * 1;
		transform.GetComponent<Transform>().localScale = scale;

		//Si el sprite normal no contiene "cambiar" en el nombre, va a llevar el collider2D.
		if (!_data.spriteNormal.Contains("cambiar"))
		{
			// Trigger colliders report overlaps without physically blocking anything.
			this.gameObject.AddComponent<BoxCollider2D>();
			gameObject.GetComponent<BoxCollider2D>().isTrigger = true;
		}
		
		//Si el objeto no tiene un SpriteRenderer inicial, se añade.
		if (this.gameObject.GetComponent<SpriteRenderer>() == null)
		{
			this.gameObject.AddComponent<SpriteRenderer>();
		}


        if (Type == BotonData.TIPO.NOTA_MUSICA)
        {
            //desenfocada
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/"+ GetNota()+"_off");
        }
        else
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
        // posZ 0 gives order 0 and posZ 2 gives 10, but LateUpdate overwrites this with 0 or 110
        // every frame.
        GetComponent<SpriteRenderer>().sortingOrder = (int)((1f - factor)*10f);


        // The spawned child carries the BotonAnimController that PulsaBoton later finds with
        // GetComponentInChildren.
        if (_data.sombraAnimada)
            Instantiate(Escenario.instance.prefabAnimPulsarBoton, transform);

		// A stored pressed state only restores the sprite and does not run actions; Escenario is
		// told the state in both branches so its record matches the data.
		if(_data.pulsado) {
            if (Type == BotonData.TIPO.NOTA_MUSICA)
            {
                //enfocada
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_on");
            }
            else
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);
            Escenario.instance.SetObjectState(this.name, true);
		}
		else {
			Escenario.instance.SetObjectState(this.name, false);
		}

		// si el objeto esta marcado como "inactivo" lo ponemos en posición completamente pulsada.
		if(this.Inactive) {
            if (Type == BotonData.TIPO.NOTA_MUSICA)
            {
                //enfocada
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_on");
            }
            else
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);
        }
	}


    /// <summary>
    /// force bypasses the inactive, already-pressed and hidden checks, yet INTERRUPTOR and INSTANT
    /// types still return when already pressed even if forced.
    /// </summary>
    public virtual void PulsaBoton(bool force = false)
    {
		if(!force) { //AO : forzarla para pulsar el boton luego de crearse. para que aplique acciones de pulsado.
			if(this.Inactive)
				return;
			if(_data.pulsado)
				return;
			if(!gameObject.activeInHierarchy) //AO: ignorar los que estan desactivados. Supongo que cuando se activen volveran a ejecutar su HandlePressing.
				return;
		}
		if(Type == BotonData.TIPO.INTERRUPTOR || Type == BotonData.TIPO.INSTANT) { //AO:: Para que no se llame la acción si ya esta accionado y no se retardé.
			if(_data.pulsado) {
				return;
			}
		}
        // Setting the flag before the actions run makes a nested PulsaBoton or TurnOnObject call
        // on this same object return early.
        _data.pulsado = true;


        Escenario.instance.SetObjectState(this.name, true);

        // Cancels a release still pending from DesPulsaBoton so its delayed sprite reset cannot
        // overwrite the pressed sprite.
        CancelInvoke("DesPulsaInvoke");
        //SON
        if (_data.tipo != BotonData.TIPO.LOSETA && _data.tipo != BotonData.TIPO.NOTA_MUSICA)
        {
            // NOTA_MUSICA buttons sound through PlayNote instead, and LOSETA makes no press sound.
            SoundManager.OnButtonPressed(this, true);
        }

        if (Type == BotonData.TIPO.NOTA_MUSICA)
        {
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_on");
        }
        else
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);

        if (_data.sombraAnimada)
            GetComponentInChildren<BotonAnimController>().Pulsar();
        
        // Actions run in array order; each type selects one Escenario call or personaja flag,
        // using target as the argument, and unlisted types are ignored.
        if(_data.actions.Length > 0) {
            for(int i = 0; i < _data.actions.Length; i++) {
                if(_data.actions[i].type == ActionData.ACTION_TYPE.TURN_ON) {
                    Escenario.instance.SetObject(_data.actions[i].target, true);
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.TURN_OFF) {
                    Escenario.instance.SetObject(_data.actions[i].target, false);
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_MOVE_SIDES) {
                    Escenario.instance.personaja.can_move_right = true;
                    Escenario.instance.personaja.can_move_left = true;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_MOVE_RIGHT) {
                    Escenario.instance.personaja.can_move_right = true;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_MOVE_LEFT) {
                    Escenario.instance.personaja.can_move_left = true;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_PUERTA) {
                    Escenario.instance.SetTriggerPuerta(_data.actions[i].target, true, _data.name);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.CAN_ROTATE_BOTH) {
                    Escenario.instance.personaja.can_rotate_left = true;
                    Escenario.instance.personaja.can_rotate_right = true;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_ROTATE_LEFT) {
                    Escenario.instance.personaja.can_rotate_left = true;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_ROTATE_RIGHT) {
                    Escenario.instance.personaja.can_rotate_right = true;
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.CHANGE_STATE) {
                    // cambiar estado del escenario a siguiente al objetivo actual
                    Escenario.instance.ChangeState(_data.actions[i].target);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.CHECK_TUTORIAL) {
                    // Comprobar tutorial backwards
                    int tuto = 0;
                    // A non-numeric target leaves tuto at 0, so CheckTuto receives 0.
                    int.TryParse(_data.actions[i].target, out tuto);
                    Escenario.instance.personaja.CheckTuto(tuto);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TURN_SCENERY) {
                    Escenario.instance.turn_target = _data.actions[i].target;
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_TRIPLE) {
                    Escenario.instance.SetTriggerTriple(_data.actions[i].target, _data.name);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_MUSIC) {
                    Escenario.instance.SetTriggerMusic(_data.actions[i].target, _data.name, _data.actions[i].data);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.PLAY_TRIGGER_MUSIC) {
                    Escenario.instance.PlayTriggerMusic(_data.actions[i].target, _data.name);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.PLAY_OFF_VOICE) {
                    Escenario.instance.PlayVoiceOff(_data.actions[i].target, _data.name);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER) {
                    Escenario.instance.SetTrigger(_data.actions[i].target, _data.name, true);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TURN_ARO) {
                    Escenario.instance.turn_aro = _data.actions[i].target;
                }//NG_18
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.PICK_FRAGMENTO_CLONES) {
                // Loop-level actions do nothing unless the scene has an escenarioLoop object.
                if (Escenario.instance.escenarioLoop != null)
                        (Escenario.instance.escenarioLoop).GetComponent<LevelLoopController>().PickFragmentoClones( _data.name);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.PALOBOLA_ENABLED_CLONES) {
                    if (Escenario.instance.escenarioLoop != null)
                            (Escenario.instance.escenarioLoop).GetComponent<LevelLoopController>().PaloBolaEnabledClones( _data.actions[i].target);
                }
            }
        }		
    }

    //NG_18
    public string GetNota()
    {
        // Only logs; the method still reads the field and returns whatever it finds.
        if(Type != BotonData.TIPO.NOTA_MUSICA)
            Debug.LogError("Llamando a GetNota en un boton que no es de tipo NOTA_MUSICA!");
        string nota = string.Empty;
        // nota starts empty and is passed as the fallback value, so a missing field or absent
        // extra data yields an empty string and sprite paths like "_on" with no note prefix.
        if(ExtraData)
            ExtraData.GetField(out nota, "nota", nota);

        return nota;
    }
    public void PlayNote(bool withLight)
    {
        // LOSETA buttons have no source from Init, and a pooled source may have been deactivated,
        // so a fresh 3D source is fetched in either case.
        if(audioSource == null || !audioSource.gameObject.activeInHierarchy) {
            audioSource = SoundManager.getAudioSource3D();
        }
        AudioClip noteAudio = SoundManager.SonidosObjetos.getAudioIfExists(GetNota());
        audioSource.volume = 1;
        if (noteAudio != null)
            audioSource.PlayOneShot(noteAudio, audioSource.volume);

        // The light sequence turns on after 0.1 s and off 0.4 s later; it toggles pulsado
        // directly, without notifying Escenario or running actions.
        if (withLight)
        {
            // Killing the pending delay makes rapid repeated notes restart the sequence instead of
            // stacking flashes.
            if (_delayCall != null) { _delayCall.Kill(); _delayCall = null; }
            _delayCall = DOVirtual.DelayedCall(.1f, () =>
            {
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_on");
                _data.pulsado = true;

                _delayCall = DOVirtual.DelayedCall(.4f, () =>
                {
                    _data.pulsado = false;
                    GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_off");
                });
            });
        }
    }
    /// <summary>
    /// Holds whichever stage of the light sequence is pending, since the inner delay replaces the
    /// outer one.
    /// </summary>
    private Tween _delayCall;
    

    /// <summary>
    /// Reverses a press; inactive or already released buttons are ignored.
    /// </summary>
    public virtual void DesPulsaBoton() {
		if(this.Inactive)
			return;

		if(!_data.pulsado)
			return;
        
		//sonido de despulsar
		_data.pulsado = false;


     	//SON
        if (_data.tipo != BotonData.TIPO.LOSETA && _data.tipo != BotonData.TIPO.NOTA_MUSICA)
        {
            SoundManager.OnButtonPressed(this, false);
        }

       

		Escenario.instance.SetObjectState(this.name, false);

		// Only some actions are undone: movement and rotation permissions and door triggers are
		// cleared, turn targets are emptied and CHANGE_STATE is called again, while TURN_ON,
		// TURN_OFF, TRIGGER and the music and loop actions have no release effect.
		if(_data.actions.Length > 0) {
            for(int i = 0; i < _data.actions.Length; i++) {
				if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_MOVE_SIDES) {
                    Escenario.instance.personaja.can_move_left = false;
                    Escenario.instance.personaja.can_move_right = false;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_MOVE_RIGHT) {
                    Escenario.instance.personaja.can_move_right = false;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_MOVE_LEFT) {
                    Escenario.instance.personaja.can_move_left = false;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_PUERTA) {
                    Escenario.instance.SetTriggerPuerta(_data.actions[i].target, false, _data.name);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.CAN_ROTATE_BOTH)
                {
                    Escenario.instance.personaja.can_rotate_left = false;
                    Escenario.instance.personaja.can_rotate_right = false;
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.CAN_ROTATE_LEFT) {
                    Escenario.instance.personaja.can_rotate_left = false;
                }
                else if(_data.actions[i].type == ActionData.ACTION_TYPE.CAN_ROTATE_RIGHT) {
                    Escenario.instance.personaja.can_rotate_right = false;
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.CHANGE_STATE) {
                    // cambiar estado del escenario a siguiente al objetivo actual
                    Escenario.instance.ChangeState(_data.actions[i].target);
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TURN_SCENERY) {
                    Escenario.instance.turn_target = string.Empty;
                }
                else if (_data.actions[i].type == ActionData.ACTION_TYPE.TURN_ARO) {
                    Escenario.instance.turn_aro = string.Empty;
                }
            }
		}

        // Other types keep the pressed sprite for 0.24 s before DesPulsaInvoke restores it; a new
        // press in that window cancels the restore.
        if(_data.tipo == BotonData.TIPO.INTERRUPTOR_LUZ) {
            DesPulsaInvoke(); // para los checkeos, truño pero asi se simplican tanto que no tengo ni que tocar  nada
        }
        else
            Invoke("DesPulsaInvoke", 0.24f);
	}

	/// <summary>
	/// The sprite is restored only if the button is still released and not inactive when the delay
	/// ends.
	/// </summary>
	public virtual void DesPulsaInvoke() {
		if(this.Inactive)
			return;
		if(!_data.pulsado) {
            if (Type == BotonData.TIPO.NOTA_MUSICA)
            {
                //desenfocada
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_off");
            }
            else
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
        }
	}

	/// <summary>
	/// Rebuilds the sprite from data, with the pressed sprite winning when pulsado or Inactive; it
	/// uses the spriteNormal and spritePulsado paths for every type, NOTA_MUSICA included.
	/// </summary>
	public virtual void Reset() {
		GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
		if(_data.pulsado) {
			GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);
		}
		if(this.Inactive) {
			GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);
		}
	}

	void OnDrawGizmos() {
		if(this.Inactive) // editar l'objecte sense que salti l'editor
			return;

		Gizmos.color = Color.red;
		// Shows the hit bounds used by LateUpdate: a red sphere at their centre and, when a
		// Renderer exists, a wire box.
		Bounds b = this.GetBounds();
		Gizmos.DrawSphere(b.center, 0.1f);

		if(GetComponent<Renderer>()!=null)
			Gizmos.DrawWireCube(b.center, b.size);
	}

	/// <summary>
	/// Example: renderer bounds centred at y 2 with height 4, hitOffsetY 0.5 and heightMultiplier
	/// 0.5 give centre y 2.5 and height 2, with z forced to 0.1 and width unchanged.
	/// </summary>
	public virtual Bounds GetBounds() {
			Bounds b = GetComponent<Renderer>().bounds;
			
			Vector3 c = b.center;
			c.z = 0.1f;
			c.y += _data.hitOffsetY;
			b.center = c;

			Vector3 size = b.size;
			size.y = size.y * _data.heightMultiplier;
			b.size = size;
			return b;
	}

	public virtual void TurnOnObject(string objName) {
		// Every button receives the call and acts only on its own name; an already pressed button
		// is left alone.
		if(objName == this.name) {
			if(!_data.pulsado)
				this.PulsaBoton();
		}
	}

	public virtual void TurnOffObject(string objName) {
		if(this.Inactive)
			return;
		if(objName == this.name)
		{
			if(_data.pulsado)
				this.DesPulsaBoton();
			// TRIGGER actions are released on a name match even when the button was not pressed.
			if (_data.actions.Length > 0) {
				for (int i = 0; i < _data.actions.Length; i++) {
					if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER) {
						Escenario.instance.SetTrigger(_data.actions[i].target, _data.name, false);
					}
				}
			}
		}
			
	}

	/// <summary>
	/// Marks the record inactive and shows the pressed sprite; from then on Inactive blocks
	/// pressing, releasing, TurnOffObject and the per-frame sound update.
	/// </summary>
	public virtual void SetObjectInactiveZ(string objName) {
		if(this.Inactive)
			return;
		if(objName == this.name) {
			_data.inactive = true;
            if (Type == BotonData.TIPO.NOTA_MUSICA)
            {
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/btnotas/" + GetNota() + "_on");
            }
            else
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);

        }
	}

	/// <summary>
	/// Compares screen heights: when the button's hit centre sits below the character's feet centre
	/// on screen, it is drawn in front with order 110, but pressed, LOSETA and NOTA_MUSICA buttons
	/// always drop to 0.
	/// </summary>
	void LateUpdate() {
		Bounds feetBounds = Escenario.instance.personaja.GetFeetBounds();
		Bounds b = GetBounds();
		Vector3 posPj = Camera.main.WorldToScreenPoint(feetBounds.center);
		Vector3 posThis = Camera.main.WorldToScreenPoint(b.center);
		if((posThis.y < posPj.y) && !_data.pulsado && _data.tipo != BotonData.TIPO.LOSETA && _data.tipo !=BotonData.TIPO.NOTA_MUSICA)
			GetComponent<SpriteRenderer>().sortingOrder = 110; // por delante del pj
		else
			GetComponent<SpriteRenderer>().sortingOrder = 0;

	}


	void Update() {
		if(this.Inactive) // editar l'objecte sense que salti l'editor
			return;

		if(Escenario.instance.Paused)
			return;



		// Only types other than LOSETA get a source in Init, so LOSETA skips this unless PlayNote
		// has assigned one.
		if(audioSource) {
			// Passes posX and GlobalZ each frame so the sound follows the button's side and depth.
			SoundManager.Update3DSound(audioSource, _data.posX, this.GlobalZ);
		}
	}

	void OnDestroy() {
        // Stops the note-light delay and any tweens on this object so their callbacks cannot touch
        // a destroyed renderer, then returns the audio source to SoundManager.
        if (_delayCall != null) { _delayCall.Kill(); _delayCall = null; }
        DOTween.Kill(gameObject);
        SoundManager.returnAudioSource(audioSource);
        audioSource = null;
    }


}
