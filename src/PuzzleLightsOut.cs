/*
 * Sets up and runs a 5x5 toggle puzzle on the puzzle camera, where tiles hold 1 or 0 and the
 * puzzle is solved when every tile is 0. Init builds 25 tiles with colliders over a background
 * grid, sets every tile to 1 except the centre, and shows one tile in grey for each ball not yet
 * placed. Update first lets the player drag balls onto those grey tiles; each placement sets a
 * colocado flag, takes one ball from the user and raises ballsPositioned. Once all three flags are
 * set, started lets a pointer release flip a tile through FlipItem and FlipInArray, which redraw
 * the board and call ExitPuzzle when no tile is 1. ExitPuzzle sends an analytics event, fades the
 * scene out and returns control to Escenario, and OnDestroy releases the tiles, sprites and flash
 * object.
 */
using System;
using System.Collections.Generic;
using BrireTec.Math;
using DG.Tweening;
using UnityEngine;

public class PuzzleLightsOut : PuzzleBase
{
	public PuzzleLightsOut()
	{
	}

	/// <summary>
	/// base.Init must run first, because the branches below read _data. exiting is cleared so that
	/// ExitPuzzle can run again for this instance.
	/// </summary>
	public override void Init(PuzzleData data)
	{
		base.Init(data);
		this.exiting = false;
		// ExitPuzzle reads this start time to report how many minutes the puzzle was open.
		this._initTime = Time.realtimeSinceStartup;
		// Placed balls fill the flags from colocado3 downward. For example, a count of 2 sets
		// colocado2 and colocado3 and leaves colocado1 false. A negative count matches no branch,
		// so the flags keep their current values.
		if (this._data.ballsPositioned == 0)
		{
			this.colocado1 = false;
			this.colocado2 = false;
			this.colocado3 = false;
		}
		else if (this._data.ballsPositioned == 1)
		{
			this.colocado1 = false;
			this.colocado2 = false;
			this.colocado3 = true;
		}
		else if (this._data.ballsPositioned == 2)
		{
			this.colocado1 = false;
			this.colocado2 = true;
			this.colocado3 = true;
		}
		else if (this._data.ballsPositioned >= 3)
		{
			this.colocado1 = true;
			this.colocado2 = true;
			this.colocado3 = true;
		}
		SoundManager.OnPuzzle(Cases.COMENZAR_PUZZLE);
		this.sprBolaAzul = Resources.Load<Sprite>("Puzzles/LightsOut/bola_azul_puzzle3");
		this.sprBolaBlanca = Resources.Load<Sprite>("Puzzles/LightsOut/bola_blanca_puzzle3");
		this.sprBolaGris = Resources.Load<Sprite>("Puzzles/LightsOut/bola_gris_puzzle3");
		this.sprCuadriculaAzul = Resources.Load<Sprite>("Puzzles/LightsOut/cuadricula_azul_puzzle3");
		this.sprCuadriculaBlanca = Resources.Load<Sprite>("Puzzles/LightsOut/cuadricula_puzzle3");
		// The flash object is parented to the puzzle camera at local z 10 with scale 0.65. Either
		// branch of ExitPuzzle destroys it, and so does OnDestroy.
		this.flashpuerta = UnityEngine.Object.Instantiate<GameObject>(CameraPuzzle.instance.prefabFlashPuerta2, CameraPuzzle.instance.GetComponent<Transform>());
		this.flashpuerta.layer = LayerMask.NameToLayer("PUZZLES");
		Vector3 localPosition = this.flashpuerta.GetComponent<Transform>().localPosition;
		localPosition.x = 0f;
		localPosition.y = 0f;
		localPosition.z = 10f;
		this.flashpuerta.GetComponent<Transform>().localPosition = localPosition;
		Vector3 localScale = this.flashpuerta.GetComponent<Transform>().localScale;
		localScale.x = 0.65f;
		localScale.y = 0.65f;
		localScale.z = 0.65f;
		this.flashpuerta.GetComponent<Transform>().localScale = localScale;
		// The background sits at the same depth as the tiles. Its sortingOrder of 1 is below the
		// tiles' 100, so the tiles are drawn on top of it.
		this.fondoCuadricula = new GameObject("FondoCuadricula");
		this.fondoCuadricula.layer = LayerMask.NameToLayer("PUZZLES");
		this.fondoCuadricula.GetComponent<Transform>().parent = CameraPuzzle.instance.GetComponent<Transform>();
		localPosition = this.fondoCuadricula.GetComponent<Transform>().localPosition;
		localPosition.x = 0f;
		localPosition.y = 0f;
		localPosition.z = 10f;
		this.fondoCuadricula.GetComponent<Transform>().localPosition = localPosition;
		localScale = this.fondoCuadricula.GetComponent<Transform>().localScale;
		localScale.x = 1.5f;
		localScale.y = 1.5f;
		localScale.z = 1.5f;
		this.fondoCuadricula.GetComponent<Transform>().localScale = localScale;
		this.fondoCuadricula.AddComponent<SpriteRenderer>().sprite = this.sprCuadriculaBlanca;
		this.fondoCuadricula.GetComponent<SpriteRenderer>().sortingOrder = 1;
		// Index i is row*5+column, and bolas uses the same index. Index 12 is row 2, column 2, the
		// centre, so the board starts with 24 tiles at 1.
		this.bolasStatus = new int[25];
		for (int i = 0; i < 25; i++)
		{
			this.bolasStatus[i] = 1;
			if (i == 12)
			{
				this.bolasStatus[i] = 0;
			}
		}
		BrireTec.Math.Random.resetSeed();
		// row starts at -1 so that i = 0, which has column 0, raises it to 0 before the first tile
		// is placed.
		int row = -1;
		for (int i = 0; i < 25; i++)
		{
			int column = i % 5;
			if (column == 0)
			{
				row++;
			}
			// Tiles that are chosen for missing balls are renamed "ball"+n further down. Update
			// finds them by that name, so the naming scheme matters.
			GameObject tile = new GameObject(string.Concat(new object[]
			{
				"bola(",
				column,
				",",
				row,
				")"
			}));
			tile.layer = LayerMask.NameToLayer("PUZZLES");
			tile.GetComponent<Transform>().parent = CameraPuzzle.instance.GetComponent<Transform>();
			if (this.bolasStatus[i] == 0)
			{
				tile.AddComponent<SpriteRenderer>().sprite = this.sprBolaBlanca;
			}
			else
			{
				tile.AddComponent<SpriteRenderer>().sprite = this.sprBolaAzul;
			}
			tile.GetComponent<SpriteRenderer>().sortingOrder = 100;
			localPosition = tile.GetComponent<Transform>().localPosition;
			// Spacing is 0.825 in x and 0.75 in y. Column 0 lands at x -1.65 and column 4 at
			// -1.65+3.3 = 1.65; row 0 lands at y 1.5 and row 4 at -1.5, which centres the grid on
			// the camera.
			localPosition.x = -1.65f + column * 0.825f;
			localPosition.y = 1.5f - row * 0.75f;
			localPosition.z = 10f;
			tile.GetComponent<Transform>().localPosition = localPosition;
			localScale = tile.GetComponent<Transform>().localScale;
			localScale.x = 1.5f;
			localScale.y = 1.5f;
			localScale.z = 1.5f;
			tile.GetComponent<Transform>().localScale = localScale;
			// The collider is what lets Physics.RaycastAll in Update hit the tile, both for
			// flipping and for dropping balls.
			tile.AddComponent<BoxCollider>();
			this.bolas.Add(tile);
		}
		List<int> litTiles = new List<int>();
		for (int i = 0; i < this.bolasStatus.Length; i++)
		{
			if (this.bolasStatus[i] == 1)
			{
				litTiles.Add(i);
			}
		}
		// Counts the balls still missing, from 0 to 3. The loop below names the slots "ball"+missing
		// counting down. With one ball already placed (colocado3 true), only "ball2" and "ball1"
		// exist, which matches the flags Update checks.
		int missing = 0;
		if (!this.colocado1)
		{
			missing++;
		}
		if (!this.colocado2)
		{
			missing++;
		}
		if (!this.colocado3)
		{
			missing++;
		}
		while (missing > 0)
		{
			// Each pick is removed from litTiles, so two missing balls never share a tile. Only lit
			// tiles (status 1) are candidates. With the centre off, there are 24 of them.
			int pick = BrireTec.Math.Random.randRange(0, litTiles.Count - 1);
			int tileIndex = litTiles[pick];
			litTiles.Remove(tileIndex);
			this.bolas[tileIndex].name = "ball" + missing;
			// GetComponentInChildren also checks the tile itself, so this replaces the tile's own
			// sprite. The grey sprite stays until a ball is placed there.
			this.bolas[tileIndex].GetComponentInChildren<SpriteRenderer>().sprite = this.sprBolaGris;
			missing--;
		}
		// For example, with requiredBalls 3, ballsPositioned 1 and 2 balls held by the user, the
		// first test is true and 2 < 3, so the needs-balls tip plays. Otherwise the move-balls tip
		// plays.
		if (this._data.ballsPositioned != this._data.requiredBalls && MainController.instance.userGameData.balls < this._data.requiredBalls)
		{
			SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_NECESITAS_BOLAS, false);
		}
		else
		{
			SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_MOVER_BOLAS, false);
		}
		CameraPuzzle.instance.EnableCamera();
		CameraPuzzle.instance.camara.farClipPlane = 50f;
		// Every SpriteRenderer under the camera, including the tiles, the grid and the flash,
		// starts transparent and fades in over 1 s after a 1 s delay. The call below at 2 s
		// therefore fires just as the fade ends.
		SpriteRenderer[] renderers = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in renderers)
		{
			Color color = spriteRenderer.color;
			color.a = 0f;
			spriteRenderer.color = color;
			spriteRenderer.DOFade(1f, 1f).SetDelay(1f);
		}
		// The true argument makes the delay ignore timeScale. The camera is set as target so that
		// ExitPuzzle's DOKill on the camera cancels this call if the player leaves before it
		// fires.
		DOVirtual.DelayedCall(2f, delegate()
		{
			if (this._data.ballsPositioned == this._data.requiredBalls || MainController.instance.userGameData.balls >= 1)
			{
				TutorialBase.instance.ShowTuto(TutorialBase.TUTO_RATON);
			}
			// started is set here only when all balls were already placed. Otherwise Update sets
			// it after the last placement.
			if (this.colocado1 && this.colocado2 && this.colocado3)
			{
				this.started = true;
			}
			MainController.instance.interfaceJuego.EnableDrag();
			MainController.instance.EnableCursor();
		}, true).SetTarget(CameraPuzzle.instance.camara);
	}

	/// <summary>
	/// Checks run in order: disableUpdate, pause, the back key, tile flipping, then ball dropping.
	/// The back key leaves the puzzle as unsolved.
	/// </summary>
	public void Update()
	{
		if (this.disableUpdate)
		{
			return;
		}
		if (Escenario.instance.Paused)
		{
			return;
		}
		if (GameInputManager.GetKeyBack())
		{
			this.ExitPuzzle(false);
			return;
		}
		// Only the first hit that is one of the tiles is flipped. disableUpdate blocks input while
		// FlipItem runs, and FlipItem clears it again before it returns.
		if (this.started && GameInputManager.GetPointerUp())
		{
			RaycastHit[] hits = Physics.RaycastAll(CameraPuzzle.instance.camara.ScreenPointToRay(GameInputManager.GetPointerPosition()), 100f);
			for (int i = 0; i < hits.Length; i++)
			{
				if (this.bolas.IndexOf(hits[i].collider.gameObject) > -1)
				{
					this.disableUpdate = true;
					SoundManager.PlayEffect(SoundManager.instance.sonidoPulsarTiles);
					this.FlipItem(hits[i].collider.gameObject);
					break;
				}
			}
		}
		// Ball dropping runs only while a ball slot is still open and the interface reports a
		// drag. A hit counts only if its name matches a slot whose flag is still false.
		if (!this.colocado1 || !this.colocado2 || !this.colocado3)
		{
			if (MainController.instance.interfaceJuego.dragging)
			{
				RaycastHit[] hits = Physics.RaycastAll(CameraPuzzle.instance.camara.ScreenPointToRay(GameInputManager.GetPointerPosition()), 100f);
				for (int i = 0; i < hits.Length; i++)
				{
					Debug.Log("Hit -> " + hits[i].collider.name);
					if (hits[i].collider.name.Equals("ball1") || hits[i].collider.name.Equals("ball2") || hits[i].collider.name.Equals("ball3"))
					{
						if (hits[i].collider.name.Equals("ball1") && !this.colocado1)
						{
							this.colocado1 = true;
							this._data.ballsPositioned++;
							MainController.instance.userGameData.balls--;
							// The grey sprite is swapped for the tile's current state sprite,
							// looked up through the shared index of bolas and bolasStatus.
							if (this.bolasStatus[this.bolas.IndexOf(hits[i].collider.gameObject)] == 0)
							{
								hits[i].collider.GetComponent<SpriteRenderer>().sprite = this.sprBolaBlanca;
							}
							else
							{
								hits[i].collider.GetComponent<SpriteRenderer>().sprite = this.sprBolaAzul;
							}
							MainController.instance.interfaceJuego.Colocabola();
							SoundManager.OnPuzzle(Cases.PONER_BOLA);
						}
						if (hits[i].collider.name.Equals("ball2") && !this.colocado2)
						{
							this.colocado2 = true;
							this._data.ballsPositioned++;
							MainController.instance.userGameData.balls--;
							if (this.bolasStatus[this.bolas.IndexOf(hits[i].collider.gameObject)] == 0)
							{
								hits[i].collider.GetComponent<SpriteRenderer>().sprite = this.sprBolaBlanca;
							}
							else
							{
								hits[i].collider.GetComponent<SpriteRenderer>().sprite = this.sprBolaAzul;
							}
							MainController.instance.interfaceJuego.Colocabola();
							SoundManager.OnPuzzle(Cases.PONER_BOLA);
						}
						if (hits[i].collider.name.Equals("ball3") && !this.colocado3)
						{
							this.colocado3 = true;
							this._data.ballsPositioned++;
							MainController.instance.userGameData.balls--;
							if (this.bolasStatus[this.bolas.IndexOf(hits[i].collider.gameObject)] == 0)
							{
								hits[i].collider.GetComponent<SpriteRenderer>().sprite = this.sprBolaBlanca;
							}
							else
							{
								hits[i].collider.GetComponent<SpriteRenderer>().sprite = this.sprBolaAzul;
							}
							MainController.instance.interfaceJuego.Colocabola();
							SoundManager.OnPuzzle(Cases.PONER_BOLA);
						}
						// Flipping becomes available from the next frame, because the pointer-up
						// check runs earlier in Update.
						if (this.colocado1 && this.colocado2 && this.colocado3)
						{
							this.started = true;
						}
					}
				}
			}
		}
	}

	private bool EsResoluble(int[] array)
	{
		return false;
	}

	/// <summary>
	/// Returns true when the values add up to 0, which for values of 0 and 1 means every tile is 0.
	/// An empty array also gives true.
	/// </summary>
	private bool EstaResuelto(int[] array)
	{
		int sum = 0;
		for (int i = 0; i < array.Length; i++)
		{
			sum += array[i];
		}
		if (sum == 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Toggles the tile and its up, down, left and right neighbours that exist on the 5x5 board.
	/// For example, position 12 toggles 12, 11, 13, 7 and 17, and position 4 toggles 4, 3 and 9.
	/// </summary>
	private void FlipInArray(int position, ref int[] array)
	{
		int column = position % 5;
		if (array[position] == 0)
		{
			array[position] = 1;
		}
		else
		{
			array[position] = 0;
		}
		// The column > 0 check keeps position 0 from toggling index -1. It also keeps column 0 from
		// toggling the previous row's last tile.
		int neighbour = position - 1;
		if (column > 0 && neighbour >= 0 && neighbour < array.Length)
		{
			if (array[neighbour] == 0)
			{
				array[neighbour] = 1;
			}
			else
			{
				array[neighbour] = 0;
			}
		}
		// Without the column < 4 check, a tile in column 4 would toggle the first tile of the next
		// row; for example, 9 would toggle 10.
		if (column < 4)
		{
			neighbour = position + 1;
			if (neighbour >= 0 && neighbour < array.Length)
			{
				if (array[neighbour] == 0)
				{
					array[neighbour] = 1;
				}
				else
				{
					array[neighbour] = 0;
				}
			}
		}
		// For the vertical neighbours, the bounds check alone is enough. Rows 0 and 4 produce
		// indexes below 0 or above 24, which are skipped.
		neighbour = position - 5;
		if (neighbour >= 0 && neighbour < array.Length)
		{
			if (array[neighbour] == 0)
			{
				array[neighbour] = 1;
			}
			else
			{
				array[neighbour] = 0;
			}
		}
		neighbour = position + 5;
		if (neighbour >= 0 && neighbour < array.Length)
		{
			if (array[neighbour] == 0)
			{
				array[neighbour] = 1;
			}
			else
			{
				array[neighbour] = 0;
			}
		}
	}

	/// <summary>
	/// go must be in bolas, which Update checks before calling. Every tile is redrawn from
	/// bolasStatus, and anyLit records whether any tile is still 1.
	/// </summary>
	private void FlipItem(GameObject go)
	{
		this.FlipInArray(this.bolas.IndexOf(go), ref this.bolasStatus);
		bool anyLit = false;
		for (int i = 0; i < this.bolasStatus.Length; i++)
		{
			if (this.bolasStatus[i] == 0)
			{
				this.bolas[i].GetComponent<SpriteRenderer>().sprite = this.sprBolaBlanca;
			}
			else
			{
				this.bolas[i].GetComponent<SpriteRenderer>().sprite = this.sprBolaAzul;
				anyLit = true;
			}
		}
		// Input is turned back on before a possible exit. The solve branch then clears started, so
		// no further flips are accepted.
		this.disableUpdate = false;
		if (!anyLit)
		{
			this._data.solved = true;
			this.fondoCuadricula.GetComponent<SpriteRenderer>().sprite = this.sprCuadriculaAzul;
			this.started = false;
			this.ExitPuzzle(true);
		}
	}

	/// <summary>
	/// The exiting guard stops a second call, for example a back-key press during the long solved
	/// sequence, from starting another fade-out. Init clears it.
	/// </summary>
	private void ExitPuzzle(bool solved = false)
	{
		if (this.exiting)
		{
			return;
		}
		this.exiting = true;
		// This cancels tweens whose target is the camera, including Init's delayed start if it has
		// not fired yet.
		CameraPuzzle.instance.camara.DOKill(false);
		SoundManager.OnPuzzle(Cases.SALIR_PUZZLE);
		MainController.instance.DisableCursor();
		// For example, 90 s of real time is reported as 1.5 minutes.
		float minutes = Time.realtimeSinceStartup - this._initTime;
		minutes /= 60f;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Solved", solved);
		dictionary.Add("Name", "LightsOut");
		dictionary.Add("Time", minutes);
		UnityEngine.Analytics.Analytics.CustomEvent("EXIT_PUZZLE", dictionary);
		this.started = false;
		// An unsolved exit fades out for 0.5 s and then calls Escenario.ExitPuzzle(true). A solved
		// exit fades for 2.5 s, waits 1 s, enables puertaAsociada, waits 2 s more, and after
		// flashback 3 calls ExitPuzzle(false).
		if (!solved)
		{
			SpriteRenderer[] renderers = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in renderers)
			{
				spriteRenderer.DOFade(0f, 0.5f);
			}
			DOVirtual.DelayedCall(0.5f, delegate()
			{
				UnityEngine.Object.Destroy(this.flashpuerta);
				CameraPuzzle.instance.DisableCamera();
				Escenario.instance.ExitPuzzle(true);
				MainController.instance.interfaceJuego.HideBolas();
			}, true);
		}
		else
		{
			SoundManager.OnPuzzle(Cases.PUZZLE_RESUELTO);
			SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_OK_0, false);
			SpriteRenderer[] renderers = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in renderers)
			{
				spriteRenderer.DOFade(0f, 2.5f);
			}
			DOVirtual.DelayedCall(2.5f, delegate()
			{
				UnityEngine.Object.Destroy(this.flashpuerta);
				MainController.instance.interfaceJuego.HideBolas();
				DOVirtual.DelayedCall(1f, delegate()
				{
					Escenario.instance.SetObject(this._data.puertaAsociada, true);
					DOVirtual.DelayedCall(2f, delegate()
					{
						MainController.instance.interfaceJuego.ShowFlashBack(3, delegate()
						{
							CameraPuzzle.instance.DisableCamera();
							Escenario.instance.ExitPuzzle(false);
						});
					}, true);
				}, true);
			}, true);
		}
	}

	/// <summary>
	/// The tiles and the five sprites loaded in Init are released here. The Unity bool check on
	/// flashpuerta skips Destroy when ExitPuzzle has already destroyed the flash object.
	/// </summary>
	public void OnDestroy()
	{
		CameraPuzzle.instance.Reset();
		if (this.bolas != null)
		{
			if (this.bolas.Count > 0)
			{
				foreach (GameObject obj in this.bolas)
				{
					UnityEngine.Object.Destroy(obj);
				}
			}
			this.bolas.Clear();
			this.bolas = null;
		}
		Resources.UnloadAsset(this.sprBolaAzul);
		this.sprBolaAzul = null;
		Resources.UnloadAsset(this.sprBolaBlanca);
		this.sprBolaBlanca = null;
		Resources.UnloadAsset(this.sprBolaGris);
		this.sprBolaGris = null;
		Resources.UnloadAsset(this.sprCuadriculaAzul);
		this.sprCuadriculaAzul = null;
		Resources.UnloadAsset(this.sprCuadriculaBlanca);
		this.sprCuadriculaBlanca = null;
		if (this.flashpuerta)
		{
			UnityEngine.Object.Destroy(this.flashpuerta);
		}
		TutorialBase.instance.HideTuto(null, true);
	}

	/// <summary>
	/// Gates tile flipping in Update. It is set once all colocado flags are true, and cleared on
	/// solve and on exit.
	/// </summary>
	private bool started;

	/// <summary>
	/// Holds the 25 tiles in the same order as bolasStatus. OnDestroy sets it to null.
	/// </summary>
	private List<GameObject> bolas = new List<GameObject>();

	private int[] bolasStatus;

	private GameObject flashpuerta;

	/// <summary>
	/// True once the slot named "ball1" has a ball. colocado2 and colocado3 work the same way for
	/// "ball2" and "ball3".
	/// </summary>
	private bool colocado1;

	private bool colocado2;

	private bool colocado3;

	private Sprite sprBolaAzul;

	private Sprite sprBolaBlanca;

	private Sprite sprBolaGris;

	private Sprite sprCuadriculaAzul;

	private Sprite sprCuadriculaBlanca;

	private GameObject fondoCuadricula;

	private float _initTime;

	/// <summary>
	/// Set while a flip is being processed, so that Update ignores input until FlipItem finishes.
	/// </summary>
	private bool disableUpdate;

	private bool exiting;
}
