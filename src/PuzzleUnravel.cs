/*
 * Runs a rotation puzzle on the puzzle camera. Init instantiates the prefab named by the data id,
 * sorts the children of its "grupo" object into palos and bolas, and restores how many of the two
 * balls are already placed. While a ball is missing, Update places it when a drag ray hits its
 * sphere, spending one of the player's balls. Once both are placed, pointer drags rotate the
 * model, and CheckRotation sets solved1 and solved2 at two target orientations. With both set,
 * ExitPuzzle(true) plays the solved exit sequence. OnDestroy tears down the spawned objects and
 * tweens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzleUnravel : PuzzleBase
{
	/// <summary>
	/// Gates rotation input and CheckRotation; it turns true only once both balls are placed, and
	/// it is cleared for one second after each solved orientation.
	/// </summary>
	private bool started = false;

	public List<GameObject> palos = new List<GameObject> ();
	public List<GameObject> bolas = new List<GameObject> ();
	public List<GameObject> bolasMal = new List<GameObject> ();

	private GameObject puzzOg;
	private GameObject flashpuerta;
	public bool colocado1 = false;
	public bool colocado2 = false;

	private int speed = 12;
	private float lerpSpeed = 5;
	/// <summary>
	/// Nullable so the easing step in Update stays off until the first drag sets a target.
	/// </summary>
	Quaternion? fromRotation, toRotation;

	private bool exiting = false;

	/// <summary>
	/// Accumulated yaw (xDeg) and pitch (yDeg) targets; each held frame adds the pointer delta
	/// times speed, so a horizontal delta of 0.5 lowers xDeg by 6 degrees.
	/// </summary>
	private float xDeg = 200.0f;
	private float yDeg = 215.0f;

	public override void Init (PuzzleData data)
	{
		base.Init(data);
		exiting = false;

		//Sonidos
		SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Entrar);

		// The prefab path comes from the puzzle id, and both objects are parented to the puzzle
		// camera so they move with it.
		puzzOg = MonoBehaviour.Instantiate(Resources.Load<GameObject>("Puzzles/Rotation/" + _data.id), CameraPuzzle.instance.GetComponent<Transform> ());
		flashpuerta = MonoBehaviour.Instantiate(CameraPuzzle.instance.prefabFlashPuerta, CameraPuzzle.instance.GetComponent<Transform> ());

		// Children whose names contain "Cylinder" go to palos and those containing "Sphere" go to
		// bolas; later code indexes bolas[0] and bolas[1], so the prefab needs at least two
		// spheres.
		Transform hijos = puzzOg.GetComponent<Transform> ().Find ("grupo");

		for (int i = 0; i < hijos.childCount; i++) {
			if (hijos.GetChild (i).name.Contains ("Cylinder")) {
				palos.Add(hijos.GetChild (i).gameObject);
			} else if (hijos.GetChild (i).name.Contains ("Sphere")) {
				bolas.Add(hijos.GetChild (i).gameObject);
			}
		}

		foreach (var palo in palos)
		{
			palo.GetComponent<Renderer> ().material = CameraPuzzle.instance.materialPaloMal;
		}

		for(int i=0; i<bolas.Count; i++){
			bolas[i].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
		}

		// ballsPositioned restores progress: 0 means neither ball is placed, 1 means only the
		// first, and 2 or more means both.
		if (_data.ballsPositioned == 0)
		{
			colocado1 = false;
			colocado2 = false;
		}
		else if (_data.ballsPositioned == 1)
		{
			colocado1 = true;
			colocado2 = false;
		}
		else if(_data.ballsPositioned >= 2)
		{
			colocado1 = true;
			colocado2 = true;
		}

		// An unplaced ball gets the wrong material and an endless grey yoyo tween, which is killed
		// when the ball is placed.
		if (!colocado1)
		{
			bolas[0].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
			bolas[0].GetComponent<Renderer>().material.DOColor (Color.grey, 0.7f).SetLoops (-1, LoopType.Yoyo);
		}

		if (!colocado2)
		{
			bolas[1].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaMal;
			bolas[1].GetComponent<Renderer>().material.DOColor (Color.grey, 0.7f).SetLoops (-1, LoopType.Yoyo);
		}

		// The tip about needing balls plays only when the puzzle is incomplete and the player
		// holds fewer balls than required; otherwise the tip about moving balls plays.
		if(_data.ballsPositioned != _data.requiredBalls && MainController.instance.userGameData.balls < _data.requiredBalls){
			SoundManager.PlayVoiceOff (VoiceOff.PUZZLE_TIP_NECESITAS_BOLAS);
		}else{
			SoundManager.PlayVoiceOff (VoiceOff.PUZZLE_TIP_MOVER_BOLAS);
		}

		CameraPuzzle.instance.EnableCamera ();
		// The far clip plane starts at 1 so the puzzle is hidden, then tweens to 50 after a
		// one-second delay; drag and cursor are enabled only when this reveal completes.
		CameraPuzzle.instance.camara.farClipPlane = 1;

		CameraPuzzle.instance.camara.DOFarClipPlane (50, 1).SetDelay (1).SetEase (Ease.OutCirc).OnComplete (delegate {

			// The mouse tutorial shows if the puzzle is already complete or the player has at
			// least one ball.
			if(_data.ballsPositioned == _data.requiredBalls || MainController.instance.userGameData.balls >= 1){
				TutorialBase.instance.ShowTuto(TutorialBase.TUTO_RATON);
			}

			if(colocado1 && colocado2){
				started = true;
			}

			MainController.instance.interfaceJuego.EnableDrag();
			MainController.instance.EnableCursor();

		});



	}

	public void Update()
	{

		if (Escenario.instance.Paused) 
			return;

		// The back input exits unsolved, whether or not rotation has started.
		if (GameInputManager.GetKeyBack()) 
		{
			ExitPuzzle ();
			return;
		}

		if (started) 
		{
			if (GameInputManager.GetPointerButton ()) {

				xDeg -=  GameInputManager.GetPointerAxisX () * speed;
				yDeg += GameInputManager.GetPointerAxisY () * speed;
				fromRotation = puzzOg.GetComponent<Transform> ().rotation;
				toRotation = Quaternion.Euler (yDeg, xDeg, 0);
				puzzOg.GetComponent<Transform> ().rotation = Quaternion.Lerp (fromRotation.Value, toRotation.Value, Time.deltaTime * lerpSpeed * 2f);


			}
			// The drag step lerps at twice lerpSpeed, and this step keeps easing at a quarter of
			// that rate, so the model keeps turning toward the target after release until the two
			// rotations match.
			if (fromRotation != null && toRotation != null && toRotation != fromRotation) {
				fromRotation = puzzOg.GetComponent<Transform> ().rotation;
				puzzOg.GetComponent<Transform> ().rotation = Quaternion.Lerp (fromRotation.Value, toRotation.Value, Time.deltaTime * lerpSpeed * 0.5f);
			}
			CheckRotation ();
		}

		if(!colocado1 || !colocado2){
			// While a ball is missing and a drag is active, each collider under the pointer is
			// compared by name with the two spheres; a hit on an unplaced one marks it placed,
			// increments ballsPositioned, spends one player ball and stops its blinking.
			if(MainController.instance.interfaceJuego.dragging){
				RaycastHit[] hits = Physics.RaycastAll(CameraPuzzle.instance.camara.ScreenPointToRay (GameInputManager.GetPointerPosition()) , 100);
				foreach(var hit in hits){
					if(hit.collider.name.Equals(bolas[0].name) || hit.collider.name.Equals(bolas[1].name)){
						if(hit.collider.name.Equals(bolas[0].name) && colocado1 == false){
							colocado1 = true;
							_data.ballsPositioned ++;
							MainController.instance.userGameData.balls--;
							bolas[0].GetComponent<Renderer>().material.DOKill(false);
							bolas[0].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
							MainController.instance.interfaceJuego.Colocabola();
							SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
						}

						if(hit.collider.name.Equals(bolas[1].name) && colocado2 == false)
						{
							colocado2 = true;
							_data.ballsPositioned ++;
							MainController.instance.userGameData.balls--;
							bolas[1].GetComponent<Renderer>().material.DOKill(false);
							bolas[1].GetComponent<Renderer>().material = CameraPuzzle.instance.materialBolaBien;
							MainController.instance.interfaceJuego.Colocabola();
							SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
						}

						// Rotation becomes available in the same frame that the second ball is
						// placed.
						if(colocado1 && colocado2){
							started = true;
						}
					}
				}
			}
		}

	}

	private void ExitPuzzle(bool solved = false){

		// The exiting flag keeps the exit sequence from starting twice.
		if (exiting) 
			return;

		exiting = true;

		// Killing the camera's tweens keeps a running reveal from fighting the closing far-clip
		// tween.
		DOTween.Kill(CameraPuzzle.instance.camara);

		//Sonidos
		SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Salir);

		MainController.instance.DisableCursor();


		started = false;
		// An unsolved exit closes the view in half a second, then destroys the spawned objects and
		// passes true to Escenario.ExitPuzzle.
		if (!solved) {

			CameraPuzzle.instance.camara.DOFarClipPlane (1, 0.5f).SetEase (Ease.OutCirc).OnComplete (delegate {

				Destroy (puzzOg);
				Destroy (flashpuerta);
				CameraPuzzle.instance.DisableCamera ();
				Escenario.instance.ExitPuzzle (true);
				MainController.instance.interfaceJuego.HideBolas ();
			});

		} else {

			//Sonidos
			SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Resuelto);
			SoundManager.PlayVoiceOff (VoiceOff.PUZZLE_OK_0);

			// A solved exit closes over 2.5 seconds. One second later it calls SetObject on
			// _data.puertaAsociada, two seconds after that it shows the flashback, and only when
			// the flashback ends does it leave the puzzle.
			CameraPuzzle.instance.camara.DOFarClipPlane (1, 2.5f).SetEase (Ease.OutCirc).OnComplete (delegate {
			
				Destroy (puzzOg);
				Destroy (flashpuerta);
				MainController.instance.interfaceJuego.HideBolas ();

				DOVirtual.DelayedCall (1, delegate {

					Escenario.instance.SetObject (_data.puertaAsociada, true);

					DOVirtual.DelayedCall (2, delegate {

						MainController.instance.interfaceJuego.ShowFlashBack (1, delegate {

							CameraPuzzle.instance.DisableCamera ();
							Escenario.instance.ExitPuzzle ();
						});
					
					});

				});
			});

		}

	}

	/// <summary>
	/// Compares the local rotation with two targets within 5 degrees: identity for solved1 and
	/// Euler(180,180,0) for solved2. Each first match lights the palos, broadcasts Puzzle1On or
	/// Puzzle2On with the id and pauses input for one second. Once both flags are set, the next
	/// call that matches neither unsolved target marks the puzzle solved and exits. Otherwise the
	/// palos go back to the wrong material.
	/// </summary>
	private void CheckRotation () {

		Quaternion quat1 = Quaternion.Euler (0, 0, 0);
		Quaternion quat2 = Quaternion.Euler (180, 180, 0);

		if (Quaternion.Angle (puzzOg.GetComponent<Transform> ().localRotation, quat1) <= 5 && _data.solved1 == false) {
			started = false;
			PonPalosOn ();
			_data.solved1 = true;

			Escenario.instance.BroadcastMessage ("Puzzle1On", _data.id, SendMessageOptions.DontRequireReceiver);

			SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Movimiento);

			DOVirtual.DelayedCall (1, delegate {
				started = true;
			});
		} else if (Quaternion.Angle (puzzOg.GetComponent<Transform> ().localRotation, quat2) <= 5 && _data.solved2 == false) {
			started = false;
			PonPalosOn ();
			_data.solved2 = true;

			Escenario.instance.BroadcastMessage ("Puzzle2On", _data.id, SendMessageOptions.DontRequireReceiver);

			SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_2_Movimiento);

			DOVirtual.DelayedCall (1, delegate {
				started = true;
			});
		} else if (_data.solved1 == true && _data.solved2 == true) {
			_data.solved = true;
			started = false;
			ExitPuzzle (true);
		} else {
			PonPalosOff ();
		}


	}

	private void PonPalosOn(){

		foreach (var palo in palos)
		{
			// The palos take the correct ball material to show a solved orientation.
			palo.GetComponent<Renderer> ().material = CameraPuzzle.instance.materialBolaBien;
		}
	}

	private void PonPalosOff(){

		foreach (var palo in palos)
		{
			palo.GetComponent<Renderer> ().material = CameraPuzzle.instance.materialPaloMal;
		}
	}

	/// <summary>
	/// Resets the camera and destroys the spawned objects if they still exist, then clears and
	/// nulls the lists.
	/// </summary>
	public void OnDestroy(){
		
		CameraPuzzle.instance.Reset();

		if (puzzOg)
		{
			Destroy (puzzOg);
		}
		
		if (flashpuerta)
		{
			Destroy (flashpuerta);
		}

		TutorialBase.instance.HideTuto (null, true);

		if (palos != null) {
			if (palos.Count > 0) {
				foreach (GameObject go in palos) {
					if (go) {
						Destroy (go);
					}
				}
				palos.Clear ();
			}
			palos = null;
		}

		if (bolas != null) {
			if (bolas.Count > 0) {
				foreach (GameObject go in bolas) {
					if (go) {
						// Kills the endless blink tween on the ball's material before the ball is
						// destroyed.
						go.GetComponent<Renderer>().material.DOKill(false);
						Destroy (go);
					}
				}
				bolas.Clear ();
			}
			bolas = null;
		}

		if (bolasMal != null) {
			if (bolasMal.Count > 0) {
				foreach (GameObject go in bolasMal) {
					if (go) {
						Destroy (go);
					}
				}
				bolasMal.Clear ();
			}
			bolasMal = null;
		}
	}

}
