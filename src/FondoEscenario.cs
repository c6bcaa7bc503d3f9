/*
 * Builds and tears down one background layer of a stage. Init takes a FondoData and its stage,
 * then sets the layer's sprite, rotation and depth. It spawns one child GameObject for each entry
 * in the data's arrays, adds the matching component to it, and keeps the children in lists by
 * kind. Reset destroys those children and the components Init added, so the same instance can be
 * initialised again with new data. A clone gets only the data-driven objects and sticks, with no
 * door, limits, triggers, sound zones, rings or loop controller.
 */
using UnityEngine;
using UnityEngine.U2D;
using System.Collections.Generic;

public class FondoEscenario : MonoBehaviour {
	/// <summary>
	/// Owning stage; it must be set through Init before ResetSprite runs, or before any Init with
	/// non-null data, because both ask it for the sprite.
	/// </summary>
	private Escenario _escenario;
	private FondoData _data;
	/// <summary>
	/// One-based position of the layer; generated names subtract one, so Orden 1 yields the name
	/// Escenario_(0).
	/// </summary>
	private int _orden;

	/// <summary>
	/// Holds every object spawned from data.objetos, not only those with ObjetoBoton, so that Reset
	/// can destroy them all.
	/// </summary>
	private List<GameObject> _botones = new List<GameObject>();
	private List<GameObject> _limites = new List<GameObject>();
	private List<GameObject> _palos = new List<GameObject>();
	private List<GameObject> _tripletriggers = new List<GameObject>();
	private List<GameObject> _musicTriggers = new List<GameObject>();
	private List<GameObject> _soundZones = new List<GameObject>();


	/// <summary>
	/// When true, Init skips the door, limits, triggers, sound zones, rings and loop controller.
	/// </summary>
	private bool _isClone;
	public ObjetoPuerta puerta;

    public int Orden {
		get { return _orden; }
	}

	public float Z {
		get { return gameObject.GetComponent<Transform>().localPosition.z; }
		set {
			Vector3 pos = gameObject.GetComponent<Transform>().localPosition;
			pos.z = value;
			gameObject.GetComponent<Transform>().localPosition = pos;
		}
	}

	public FondoData Data {
		get { return _data; }
	}

	public BotonData.ROT_POS Rotacion {
		get {
			float angulo = gameObject.GetComponent<Transform>().localRotation.eulerAngles.z;
			// A zero z component of the quaternion means there is no rotation about Z, so the
			// angle is forced to 0 instead of trusting eulerAngles.
			if (gameObject.GetComponent<Transform>().localRotation.z == 0) {
				angulo = 0;
			}
			// Rounding absorbs float drift, so 89.9997 is read as 90 and still matches IZQUIERDA,
			// and 359.9997 as 0.
			angulo = Mathf.Round(angulo) % 360;

			if (angulo == 0) {
				return BotonData.ROT_POS.NORMAL;
			}
			if (angulo == 90) {
				return BotonData.ROT_POS.IZQUIERDA;
			}
			if (angulo == 270) {
				return BotonData.ROT_POS.DERECHA;
			}
			if (angulo == 180) {
				return BotonData.ROT_POS.BOCABAJO;
			}

			// Any other angle, for example 45, is not one of the four right angles.
			return BotonData.ROT_POS.NINGUNA;
		}
	}

	/// <summary>
	/// Copies the transform's current angle into the data, then snaps the transform to that value's
	/// exact angle. The cast between the two enums goes by integer value, so it relies on both
	/// enums sharing the same values.
	/// </summary>
	public void SaveRotation() {
		_data.rotation = (FondoData.ROT_POS)Rotacion;

		// Any value other than the four listed leaves the angle at 0.
		float angulo = 0;
		if (_data.rotation == FondoData.ROT_POS.NORMAL) {
			angulo = 0;
		} else if (_data.rotation == FondoData.ROT_POS.IZQUIERDA) {
			angulo = 90f;
		} else if (_data.rotation == FondoData.ROT_POS.DERECHA) {
			angulo = 270f;
		} else if (_data.rotation == FondoData.ROT_POS.BOCABAJO) {
			angulo = 180f;
		}
		gameObject.GetComponent<Transform>().localRotation = Quaternion.Euler(0, 0, angulo);
	}

	public float GlobalZ {
		// Gives each order a 2-unit depth band shifted by -0.5; for Orden 3 and Z 0.2 this is 2*2
		// + 0.2 - 0.5 = 3.7.
		get { return ((Orden - 1) * 2f) + Z - 0.5f; }
	}

	public bool CheckOrder(int ord) {
		if (Orden != ord) return false;

		return true;
	}

	public string Id {
		get { return _data.id; }
	}

	/// <summary>
	/// With null data only the fields are stored and nothing is built; otherwise escenario must be
	/// non-null. Call Reset before calling Init again, or the lists keep the old children alongside
	/// the new ones.
	/// </summary>
	public void Init(Escenario escenario, int orden, float z, FondoData data, bool isClone = false) {
		_escenario = escenario;
		_orden = orden;
		_data = data;
		_isClone = isClone;

		if (_data == null)
			return;

		name = "Escenario_(" + (orden - 1) + ")_Fondo_(" + _data.id + ")";
	
		// Parenting first makes the position and rotation set below local to the stage.
		gameObject.GetComponent<Transform>().SetParent(_escenario.GetComponent<Transform>());

		gameObject.GetComponent<SpriteRenderer>().sprite = _escenario.GetSpriteAtOrder(_orden);
		gameObject.GetComponent<SpriteRenderer>().sortingOrder = 0;


		gameObject.GetComponent<Transform>().localRotation = Quaternion.Euler(0, 0, (int)_data.rotation);
		Vector3 pos = gameObject.GetComponent<Transform>().localPosition;
		pos.z = z;
		gameObject.GetComponent<Transform>().localPosition = pos;

		// Posicionar segun la rotacion del fondo
		float angulo = 0;
		if (_data.rotation == FondoData.ROT_POS.NORMAL) {
			angulo = 0;
		} else if (_data.rotation == FondoData.ROT_POS.IZQUIERDA) {
			angulo = 90f;
		} else if (_data.rotation == FondoData.ROT_POS.DERECHA) {
			angulo = 270f;
		} else if (_data.rotation == FondoData.ROT_POS.BOCABAJO) {
			angulo = 180f;
		}
		// IZQUIERDA maps to 90 degrees and DERECHA to 270, the same mapping Rotacion decodes, so a
		// saved rotation reads back as the same value.
		gameObject.GetComponent<Transform>().localRotation = Quaternion.Euler(0, 0, angulo);

		// Colocar los botones
		if (_data.objetos.Length > 0) {
			for (int i = 0; i < _data.objetos.Length; i++) {
				// These four types share the ObjetoBoton component; every kind handled in this
				// loop is added to _botones.
				if (_data.objetos[i].tipo == BotonData.TIPO.BOTON ||
					_data.objetos[i].tipo == BotonData.TIPO.NOTA_MUSICA ||
					_data.objetos[i].tipo == BotonData.TIPO.INTERRUPTOR ||
					_data.objetos[i].tipo == BotonData.TIPO.LOSETA) {

					GameObject go = new GameObject("boton_" + i);
					go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
					go.AddComponent<ObjetoBoton>();
					go.GetComponent<ObjetoBoton>().Init(_data.objetos[i], Orden);
					_botones.Add(go);
				} else if (_data.objetos[i].tipo == BotonData.TIPO.INTERRUPTOR_LUZ) {
					GameObject go = new GameObject("Interrruptor_luz_" + i);
					go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
					go.AddComponent<ObjetoInterruptorLuz>();
					go.GetComponent<ObjetoInterruptorLuz>().Init(_data.objetos[i], Orden);
					_botones.Add(go);
				} else if (_data.objetos[i].tipo == BotonData.TIPO.ENTRADA_TELETRANSPORTE) {
					// Teleport entries start from a prefab loaded from Resources by name and
					// parented at creation; the component is then added on top of it.
					GameObject go = Instantiate(Resources.Load<GameObject>("EntradaTeletransporte"), gameObject.GetComponent<Transform>());
					go.name = "EntradaTeletransporte_" + i;
					go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
					go.AddComponent<ObjetoEntradaTeletransporte>();
					go.GetComponent<ObjetoEntradaTeletransporte>().Init(_data.objetos[i], Orden);
					_botones.Add(go);
				} else if (_data.objetos[i].tipo == BotonData.TIPO.SALIDA_TELETRANSPORTE) {
					GameObject go = Instantiate(Resources.Load<GameObject>("SalidaTeletransporte"), gameObject.GetComponent<Transform>());
					go.name = "SalidaTeletransporte_" + i;
					go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
					go.AddComponent<ObjetoSalidaTeletransporte>();
					go.GetComponent<ObjetoSalidaTeletransporte>().Init(_data.objetos[i], Orden);
					_botones.Add(go);
				} else if (_data.objetos[i].tipo == BotonData.TIPO.FRAGMENTO) {
					GameObject go = new GameObject("Fragmento: " + i);
					go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
					go.AddComponent<ObjetoFragmento>();
					go.GetComponent<ObjetoFragmento>().Init(_data.objetos[i], Orden);
					_botones.Add(go);

				}
			}
		}

		// Colocar puerta
		if (!_isClone && _data.puerta.Length > 0) {
			// Only the first door entry is used, whatever the array length. The door keeps zero
			// local rotation, and the public puerta field lets Reset destroy it.
			GameObject go = new GameObject("puerta_" + Orden);
			go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
			go.AddComponent<ObjetoPuerta>();
			go.GetComponent<ObjetoPuerta>().Init(_data.puerta[0], Orden);
			go.GetComponent<Transform>().localRotation = Quaternion.Euler(0, 0, 0);
            puerta = go.GetComponent<ObjetoPuerta>();

			// The mask takes the background sprite's shape; an alphaCutoff of 0 counts every pixel
			// with any opacity as inside.
			if (gameObject.GetComponent<SpriteMask>() == null) {
                gameObject.AddComponent<SpriteMask>();
			}
			gameObject.GetComponent<SpriteMask>().alphaCutoff = 0;
			gameObject.GetComponent<SpriteMask>().sprite = gameObject.GetComponent<SpriteRenderer>().sprite;
		}

		// Colocar limites
		if (!_isClone && _data.limites.Length > 0) {
			for (int i = 0; i < _data.limites.Length; i++) {
				// Names follow Limite_<Orden-1>_<index>; LevelGameEnd finds one limit by this
				// name, so changing the pattern affects it.
				GameObject go = new GameObject("Limite_" + (Orden - 1) + "_" + i);
				go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
				go.AddComponent<ObjetoLimite>();
				go.GetComponent<ObjetoLimite>().Init(_data.limites[i], Orden);
				_limites.Add(go);
			}
		}

		// Colocar palos
		if (_data.palos.Length > 0) {
			for (int i = 0; i < _data.palos.Length; i++) {
				GameObject go = new GameObject("Palo" + Orden + "_" + i);
				go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
				go.AddComponent<ObjetoPaloBola>();
				// Sticks are built for clones as well, and the clone flag is passed on to each
				// stick.
				go.GetComponent<ObjetoPaloBola>().Init(_data.palos[i], Orden, _isClone);
				_palos.Add(go);
			}
		}

		if (!_isClone && _data.tripleTrigger.Length > 0) {
			for (int i = 0; i < _data.tripleTrigger.Length; i++) {
				GameObject go = new GameObject("tripletrigger");
				go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
				go.AddComponent<ObjetoTripleTrigger>();
				go.GetComponent<ObjetoTripleTrigger>().Init(_data.tripleTrigger[i], Orden);
				_tripletriggers.Add(go);
			}
		}

		if (!_isClone && _data.musicTrigger.Length > 0) {
			for (int i = 0; i < _data.musicTrigger.Length; i++) {
				GameObject go = new GameObject("musictrigger");
				go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
				go.AddComponent<ObjetoMusicTrigger>();
				go.GetComponent<ObjetoMusicTrigger>().Init(_data.musicTrigger[i], Orden);
				_musicTriggers.Add(go);
			}
		}

		if (!_isClone && _data.soundZones.Length > 0) {
			for (int i = 0; i < _data.soundZones.Length; i++) {
				GameObject go = new GameObject("soundZones");
				go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
				go.AddComponent<ObjetoSoundZone>();
				go.GetComponent<ObjetoSoundZone>().Init(_data.soundZones[i], Orden);
				_soundZones.Add(go);

			}
		}

		if (!_isClone && _data.aroDatas.Length > 0) {
			for (int i = 0; i < _data.aroDatas.Length; i++) {


				GameObject go = new GameObject("Aro_" + _data.aroDatas[i].name);
				go.GetComponent<Transform>().SetParent(gameObject.GetComponent<Transform>());
				go.AddComponent<ObjetoAro>();
				go.GetComponent<ObjetoAro>().Init(_data.aroDatas[i], Orden);
				// Rings go into the sound zone list, so Reset destroys them together with the
				// sound zones.
				_soundZones.Add(go);

			}
		}


		// The loop controller is added only when there is exactly one loop entry; zero or several
		// add none.
		if (_data.loopData.Length == 1 && !_isClone) {
            gameObject.AddComponent<LevelLoopController>().InitResources(_data.loopData[0]);
		}

		// This runs after all children exist, because LevelGameEnd looks up the child buttons and
		// limits and reads Data from this component.
		if (_data.id.Contains("game_end_")) {
            gameObject.AddComponent<LevelGameEnd>().Init();
		}

		// Asks Unity to release loaded assets that nothing references any more.
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Restores this order's stage sprite, for example after Reset cleared it or LevelGameEnd
	/// replaced it.
	/// </summary>
	public void ResetSprite() {
		gameObject.GetComponent<SpriteRenderer>().sprite = _escenario.GetSpriteAtOrder(_orden);
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, but the lists are cleared at once, so a
	/// following Init starts with empty lists. _data, _orden and _isClone keep their values.
	/// </summary>
	public void Reset() {
		foreach (GameObject go in _botones) {
			Destroy(go);
		}
		_botones.Clear();

		foreach(GameObject go in _palos) {
			Destroy(go);
		}
		_palos.Clear();

		foreach (GameObject go in _tripletriggers) {
			Destroy(go);
		}
		_tripletriggers.Clear();

		foreach (GameObject go in _musicTriggers) {
			Destroy(go);
		}
		_musicTriggers.Clear();

		foreach (GameObject go in _soundZones) {
			Destroy(go);
		}
		_soundZones.Clear();


		foreach (GameObject go in _limites) {
			Destroy(go);
		}
		_limites.Clear();


		if (puerta != null) {
			Destroy(puerta.gameObject);
			puerta = null;
		}

		// The mask goes at once, so an Init in the same frame adds and sets up a new one.
		if(gameObject.GetComponent<SpriteMask>()) {
            DestroyImmediate(gameObject.GetComponent<SpriteMask>());
		}

		gameObject.GetComponent<SpriteRenderer>().sprite = null;

		// Removes the components Init adds only in some cases, so a new Init with other data does
		// not keep a loop controller or end behaviour.
		if(gameObject.GetComponent<LevelLoopController>()) {
            Destroy(gameObject.GetComponent<LevelLoopController>());
		}

		if(gameObject.GetComponent<LevelGameEnd>()) {
             Destroy(gameObject.GetComponent<LevelGameEnd>());
		}


    }

	/// <summary>
	/// Returns one slot per object in _botones, in creation order; a slot is null when that object
	/// has no ObjetoBoton component.
	/// </summary>
	public ObjetoBoton[] GetBotones() {
		ObjetoBoton[] botones = new ObjetoBoton[_botones.Count];
		for(int i = 0; i < _botones.Count; i++) {
			botones[i] = _botones[i].GetComponent<ObjetoBoton>();
		}

		return botones;
	}
}
