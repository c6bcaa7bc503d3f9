/*
 * Runs a timing puzzle on the puzzle camera in two phases. First the player drags up to three
 * balls onto white target cells of a 6×6 grid. Then the player stops a sweep row by row. Init
 * builds the grid (36 ball sprites plus 30 horizontal and 30 vertical link sprites, all hidden),
 * marks the targets still missing, fades everything in and after 2 s either starts the sweep or
 * enables dragging. Update drives both phases: while dragging it raycasts for the target
 * colliders, and once all three are placed StartGame hands over to StartMove and DoMove, which
 * step every 0.15 s. A click on the all-blue step advances through CheckBien; a click on any other
 * step wipes progress through RestartGame, and ExitPuzzle tears everything down once.
 */
using System;
using System.Collections.Generic;
using BrireTec.Math;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;

public class PuzzleStopAtTime : PuzzleBase
{
	/// <summary>
	/// Init appends the 36 ball objects here, indexed row*6 + column; cells renamed ball1..ball3
	/// are the drag targets.
	/// </summary>
	[SerializeField]
	private List<GameObject> bolas = new List<GameObject>();

	private bool started;

	private int[] bolasStatus;

	/// <summary>
	/// 30 horizontal links, 5 per row; index row*5 + j joins balls j and j+1 of that row.
	/// </summary>
	private List<GameObject> palitosH = new List<GameObject>();

	/// <summary>
	/// 30 vertical links, 6 per gap; index (row-1)*6 + k joins ball k of row-1 with ball k of row.
	/// </summary>
	private List<GameObject> palitosV = new List<GameObject>();

	private GameObject flashpuerta;

	/// <summary>
	/// One flag per target; the sweep starts only when all three are true.
	/// </summary>
	private bool colocado1;

	private bool colocado2;

	private bool colocado3;

	private Sprite sprBolaAzul;

	private Sprite sprBolaBlanca;

	private Sprite sprBolaGris;

	private Sprite sprLineaNegra;

	private Sprite sprLineaAzul;

	private GameObject fondoCuadricula;

	private float _initTime;

	/// <summary>
	/// Spacing between neighbouring cells; links sit half of it off the ball centres, e.g. 1.325 -
	/// 0.265 = 1.06.
	/// </summary>
	private const float PALO_WIDTH = 0.53f;

	private const float PALO_HALF_WIDTH = 0.265f;

	/// <summary>
	/// Time gathered toward the next sweep step.
	/// </summary>
	private float _timerNextMove;

	/// <summary>
	/// Row being swept, 0 to 5.
	/// </summary>
	private int currentLinea;

	/// <summary>
	/// Sweep position: 6 right after StartMove, then 5..0 marks the gray ball and -1 the all-blue
	/// step.
	/// </summary>
	private int moveIndex;

	/// <summary>
	/// Gates both stepping and click checks in Update; false during the restart pause.
	/// </summary>
	private bool enableMovelines;

	private bool disableUpdate;

	/// <summary>
	/// Makes ExitPuzzle run once even if the back key and a solve both reach it.
	/// </summary>
	private bool exiting;

	private List<GameObject> _currentLineList = new List<GameObject>();

	private List<GameObject> _currentPalosH = new List<GameObject>();

	private List<GameObject> _currentPalosV = new List<GameObject>();

	public override void Init(PuzzleData data)
	{
		base.Init(data);
		exiting = false;
		_initTime = Time.realtimeSinceStartup;
		// Placed balls fill the flags from colocado3 downward, e.g. 2 placed leaves only colocado1
		// false.
		if (_data.ballsPositioned == 0)
		{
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
		sprBolaAzul = Resources.Load<Sprite>("Puzzles/Stop/bola_azul_puzzle4");
		sprBolaBlanca = Resources.Load<Sprite>("Puzzles/Stop/bola_blanca_puzzle4");
		sprBolaGris = Resources.Load<Sprite>("Puzzles/Stop/bola_gris_puzzle4");
		sprLineaNegra = Resources.Load<Sprite>("Puzzles/Stop/linea_puzzle4");
		sprLineaAzul = Resources.Load<Sprite>("Puzzles/Stop/linea_azul_puzzle4");
		// Parented to the puzzle camera so it moves and fades with the other puzzle sprites.
		flashpuerta = UnityEngine.Object.Instantiate(CameraPuzzle.instance.prefabFlashPuerta2, CameraPuzzle.instance.GetComponent<Transform>());
		flashpuerta.layer = LayerMask.NameToLayer("PUZZLES");
		Vector3 localPosition = flashpuerta.GetComponent<Transform>().localPosition;
		localPosition.x = 0f;
		localPosition.y = -0.28f;
		localPosition.z = 5.41f;
		flashpuerta.GetComponent<Transform>().localPosition = localPosition;
		Vector3 localScale = flashpuerta.GetComponent<Transform>().localScale;
		localScale.x = 0.65f;
		localScale.y = 0.65f;
		localScale.z = 0.65f;
		flashpuerta.GetComponent<Transform>().localScale = localScale;
		fondoCuadricula = new GameObject("FondoCuadricula");
		fondoCuadricula.layer = LayerMask.NameToLayer("PUZZLES");
		fondoCuadricula.GetComponent<Transform>().parent = CameraPuzzle.instance.GetComponent<Transform>();
		localPosition = fondoCuadricula.GetComponent<Transform>().localPosition;
		localPosition.x = 0f;
		localPosition.y = -0.45f;
		localPosition.z = 1f;
		fondoCuadricula.GetComponent<Transform>().localPosition = localPosition;
		localScale = fondoCuadricula.GetComponent<Transform>().localScale;
		localScale.x = 1.5f;
		localScale.y = 1.5f;
		localScale.z = 1f;
		fondoCuadricula.GetComponent<Transform>().localScale = localScale;
		bolasStatus = new int[36];
		int i;
		for (i = 0; i < 36; i++)
		{
			bolasStatus[i] = 0;
		}
		// Row starts at -1 and rises each time the column wraps to 0, giving 6 rows of 5; link
		// (0,0) lands at (1.06, 1.325), between balls 0 and 1.
		int row = -1;
		for (i = 0; i < 30; i++)
		{
			int column = i % 5;
			if (column == 0)
			{
				row++;
			}
			GameObject link = new GameObject("linea_" + column + "_" + row);
			link.layer = LayerMask.NameToLayer("PUZZLES");
			link.GetComponent<Transform>().parent = fondoCuadricula.GetComponent<Transform>();
			link.AddComponent<SpriteRenderer>().sprite = sprBolaGris;
			link.GetComponent<SpriteRenderer>().sortingOrder = 99;
			Vector3 position = link.GetComponent<Transform>().localPosition;
			position.x = 1.06f - column * PALO_WIDTH;
			position.y = 1.32499993f - row * PALO_WIDTH;
			position.z = 10f;
			link.GetComponent<Transform>().localPosition = position;
			Vector3 scale = link.GetComponent<Transform>().localScale;
			scale.x = 1f;
			scale.y = 1f;
			scale.z = 1f;
			link.GetComponent<Transform>().localScale = scale;
			palitosH.Add(link);
		}
		row = -1;
		// 5 rows of 6 vertical links rotated 90 degrees; row r lies between ball rows r and r+1,
		// e.g. y 1.06 between 1.325 and 0.795.
		for (i = 0; i < 30; i++)
		{
			int column = i % 6;
			if (column == 0)
			{
				row++;
			}
			GameObject link = new GameObject("linea_" + column + "_" + row);
			link.layer = LayerMask.NameToLayer("PUZZLES");
			link.GetComponent<Transform>().parent = fondoCuadricula.GetComponent<Transform>();
			link.AddComponent<SpriteRenderer>().sprite = sprBolaGris;
			link.GetComponent<SpriteRenderer>().sortingOrder = 99;
			Vector3 position = link.GetComponent<Transform>().localPosition;
			position.x = 1.32499993f - column * PALO_WIDTH;
			position.y = 1.06f - row * PALO_WIDTH;
			position.z = 10f;
			link.GetComponent<Transform>().localPosition = position;
			Vector3 scale = link.GetComponent<Transform>().localScale;
			scale.x = 1f;
			scale.y = 1f;
			scale.z = 1f;
			link.GetComponent<Transform>().localScale = scale;
			link.GetComponent<Transform>().localRotation = Quaternion.Euler(0f, 0f, 90f);
			palitosV.Add(link);
		}
		// All links start hidden; only DoMove and PonLineas show them.
		foreach (GameObject link in palitosH)
		{
			link.SetActive(false);
		}
		foreach (GameObject link in palitosV)
		{
			link.SetActive(false);
		}
		row = -1;
		// x and y fall as column and row rise, so cell (0,0) sits at (1.325, 1.325) and cell (5,5)
		// at (-1.325, -1.325).
		for (i = 0; i < 36; i++)
		{
			int column = i % 6;
			if (column == 0)
			{
				row++;
			}
			GameObject bola = new GameObject("bola(" + column + "," + row + ")");
			bola.layer = LayerMask.NameToLayer("PUZZLES");
			bola.GetComponent<Transform>().parent = fondoCuadricula.GetComponent<Transform>();
			bola.AddComponent<SpriteRenderer>().sprite = sprBolaGris;
			bola.GetComponent<SpriteRenderer>().sortingOrder = 100;
			Vector3 position = bola.GetComponent<Transform>().localPosition;
			position.x = 1.32499993f - column * PALO_WIDTH;
			position.y = 1.32499993f - row * PALO_WIDTH;
			position.z = 10f;
			bola.GetComponent<Transform>().localPosition = position;
			Vector3 scale = bola.GetComponent<Transform>().localScale;
			scale.x = 1f;
			scale.y = 1f;
			scale.z = 1f;
			bola.GetComponent<Transform>().localScale = scale;
			bolas.Add(bola);
		}
		// One white target per ball that is not yet placed. missing counts down, so the names run
		// from ballN down to ball1, matching the colocado flags that are still false.
		int missing = 0;
		if (!colocado1)
		{
			missing++;
		}
		if (!colocado2)
		{
			missing++;
		}
		if (!colocado3)
		{
			missing++;
		}
		List<int> takenCells = new List<int>();
		while (missing > 0)
		{
			int cell;
			do
			{
				// Draws again until the cell is unused, so no two targets share a cell.
				cell = BrireTec.Math.Random.randRange(0, bolas.Count - 1);
			}
			while (takenCells.Contains(cell));
			takenCells.Add(cell);
			bolas[cell].name = "ball" + missing;
			bolas[cell].GetComponentInChildren<SpriteRenderer>().sprite = sprBolaBlanca;
			// Update's raycast finds targets through this collider; untouched cells have none.
			bolas[cell].AddComponent<BoxCollider>();
			missing--;
		}
		// The tip about needing balls plays only when some are unplaced and the player holds fewer
		// than required.
		if (_data.ballsPositioned != _data.requiredBalls && MainController.instance.userGameData.balls < _data.requiredBalls)
		{
			SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_NECESITAS_BOLAS);
		}
		else
		{
			SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_TIP_MOVER_BOLAS);
		}
		CameraPuzzle.instance.EnableCamera();
		CameraPuzzle.instance.camara.farClipPlane = 50f;
		SpriteRenderer[] renderers = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
		// Every sprite under the camera starts transparent and fades in over 1 s after a 1 s
		// delay.
		foreach (SpriteRenderer spriteRenderer in renderers)
		{
			Color color = spriteRenderer.color;
			color.a = 0f;
			spriteRenderer.color = color;
			spriteRenderer.DOFade(1f, 1f).SetDelay(1f);
		}
		// Runs after the 1 s delay plus the 1 s fade-in. The sweep or dragging is only enabled
		// once the sprites are visible. It targets the puzzle camera, so leaving before then
		// kills it with the camera's tweens.
		DOVirtual.DelayedCall(2f, delegate
		{
			// The tutorial shows when nothing is left to place or the player holds at least one
			// ball.
			if (_data.ballsPositioned == _data.requiredBalls || MainController.instance.userGameData.balls >= 1)
			{
				TutorialBase.instance.ShowTuto(TutorialBase.TUTO_RATON);
			}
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
		}).SetTarget(CameraPuzzle.instance.camara);
	}

	public void Update()
	{
		bool pointerDown;
		// The pointer state is read before the pause check and used only in the sweep block below.
		pointerDown = GameInputManager.GetPointerDown();
		if (disableUpdate || Escenario.instance.Paused)
		{
			return;
		}
		if (GameInputManager.GetKeyBack())
		{
			ExitPuzzle();
			return;
		}
		if (started && enableMovelines)
		{
			// Subtracting 0.15 instead of resetting keeps the remainder, so the pace does not
			// drift with frame time; at most one step runs per frame.
			_timerNextMove += Time.deltaTime;
			if (_timerNextMove >= 0.15f)
			{
				_timerNextMove -= 0.15f;
				DoMove();
			}
			if (pointerDown)
			{
				// -1 holds only for one 0.15 s step per cycle, so the click must land inside that
				// window.
				if (moveIndex == -1)
				{
					CheckBien();
				}
				else
				{
					// Turning stepping off freezes the sweep until RestartGame's delayed StartMove
					// turns it back on.
					enableMovelines = false;
					RestartGame();
				}
			}
		}
		// Once all targets are placed, dragging is ignored.
		if (colocado1 && colocado2 && colocado3)
		{
			return;
		}
		if (MainController.instance.interfaceJuego.dragging)
		{
			// Every collider along the pointer ray within 100 units is checked, not just the
			// nearest.
			RaycastHit[] hits = Physics.RaycastAll(CameraPuzzle.instance.camara.ScreenPointToRay(GameInputManager.GetPointerPosition()), 100f);
			foreach (RaycastHit raycastHit in hits)
			{
				Debug.Log("Hit -> " + raycastHit.collider.name);
				if (!raycastHit.collider.name.Equals("ball1") && !raycastHit.collider.name.Equals("ball2") && !raycastHit.collider.name.Equals("ball3"))
				{
					continue;
				}
				if (raycastHit.collider.name.Equals("ball1") && !colocado1)
				{
					colocado1 = true;
					_data.ballsPositioned++;
					MainController.instance.userGameData.balls--;
					raycastHit.collider.GetComponent<SpriteRenderer>().sprite = sprBolaGris;
					// Removing the collider stops later hits on this cell; Unity destroys it at
					// frame end, so the name checks below still read it in this pass.
					UnityEngine.Object.Destroy(raycastHit.collider);
					MainController.instance.interfaceJuego.Colocabola();
					SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
				}
				if (raycastHit.collider.name.Equals("ball2") && !colocado2)
				{
					colocado2 = true;
					_data.ballsPositioned++;
					MainController.instance.userGameData.balls--;
					raycastHit.collider.GetComponent<SpriteRenderer>().sprite = sprBolaGris;
					UnityEngine.Object.Destroy(raycastHit.collider);
					MainController.instance.interfaceJuego.Colocabola();
					SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
				}
				if (raycastHit.collider.name.Equals("ball3") && !colocado3)
				{
					colocado3 = true;
					_data.ballsPositioned++;
					MainController.instance.userGameData.balls--;
					raycastHit.collider.GetComponent<SpriteRenderer>().sprite = sprBolaGris;
					UnityEngine.Object.Destroy(raycastHit.collider);
					MainController.instance.interfaceJuego.Colocabola();
					SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
				}
				// started keeps this from running again on later hits in the same drag.
				if (colocado1 && colocado2 && colocado3 && !started)
				{
					StartGame();
				}
			}
		}
	}

	private void StartGame()
	{
		// Sweep begins on the top row.
		started = true;
		StartMove(0);
	}

	private void RestartGame()
	{
		// Clears all progress: every ball gray and every link black and hidden, including rows
		// already stopped.
		foreach (GameObject bola in bolas)
		{
			bola.GetComponent<SpriteRenderer>().sprite = sprBolaGris;
		}
		foreach (GameObject link in palitosH)
		{
			link.GetComponent<SpriteRenderer>().sprite = sprLineaNegra;
			link.SetActive(false);
		}
		foreach (GameObject link in palitosV)
		{
			link.GetComponent<SpriteRenderer>().sprite = sprLineaNegra;
			link.SetActive(false);
		}
		// Half a second passes before the sweep restarts from row 0.
		DOVirtual.DelayedCall(0.5f, delegate
		{
			StartMove(0);
		});
	}

	private void StartMove(int linea)
	{
		enableMovelines = true;
		currentLinea = linea;
		_currentLineList.Clear();
		// Set to 6 so the first DoMove step lands on 5, the last ball.
		moveIndex = 6;
		for (int i = 0; i < 6; i++)
		{
			_currentLineList.Add(bolas[currentLinea * 6 + i]);
		}
		_currentPalosH.Clear();
		for (int j = 0; j < 5; j++)
		{
			_currentPalosH.Add(palitosH[currentLinea * 5 + j]);
		}
		_currentPalosV.Clear();
		// Row 0 has no row above, so it gets no vertical links.
		if (currentLinea <= 0)
		{
			return;
		}
		for (int k = 0; k < 6; k++)
		{
			_currentPalosV.Add(palitosV[(currentLinea - 1) * 6 + k]);
		}
	}

	private void DoMove()
	{
		// After -1 the cycle wraps: 5, 4, 3, 2, 1, 0, -1, so seven steps or 1.05 s per cycle.
		if (moveIndex < 0)
		{
			moveIndex = 6;
		}
		moveIndex--;
		for (int i = 0; i < 6; i++)
		{
			// At -1 the whole row turns blue; otherwise the ball at moveIndex turns gray and the
			// rest white.
			if (moveIndex == -1)
			{
				_currentLineList[i].GetComponent<SpriteRenderer>().sprite = sprBolaAzul;
			}
			else if (moveIndex == i)
			{
				_currentLineList[i].GetComponent<SpriteRenderer>().sprite = sprBolaGris;
			}
			else
			{
				_currentLineList[i].GetComponent<SpriteRenderer>().sprite = sprBolaBlanca;
			}
		}
		for (int j = 0; j < 5; j++)
		{
			if (moveIndex == -1)
			{
				_currentPalosH[j].GetComponent<SpriteRenderer>().sprite = sprLineaAzul;
			}
			else
			{
				_currentPalosH[j].GetComponent<SpriteRenderer>().sprite = sprLineaNegra;
			}
			_currentPalosH[j].SetActive(true);
		}
		// Hides the links on both sides of the gray ball, e.g. moveIndex 2 hides links 1 and 2;
		// the end balls have only one link.
		if (moveIndex >= 0)
		{
			if (moveIndex <= 4)
			{
				_currentPalosH[moveIndex].SetActive(false);
			}
			if (moveIndex >= 1)
			{
				_currentPalosH[moveIndex - 1].SetActive(false);
			}
		}
		if (_currentPalosV.Count <= 0)
		{
			return;
		}
		for (int k = 0; k < 6; k++)
		{
			if (moveIndex == -1)
			{
				_currentPalosV[k].GetComponent<SpriteRenderer>().sprite = sprLineaAzul;
			}
			else
			{
				_currentPalosV[k].GetComponent<SpriteRenderer>().sprite = sprLineaNegra;
			}
			_currentPalosV[k].SetActive(true);
		}
		// The vertical link above the gray ball is hidden too; at -1 all stay shown in blue.
		if (moveIndex >= 0)
		{
			_currentPalosV[moveIndex].SetActive(false);
		}
	}

	private void CheckBien()
	{
		SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Bola_Colocada);
		// Rows already stopped keep the blue sprites from their last -1 step, since DoMove only
		// touches the current row.
		PonLineas(currentLinea);
		// Six successful stops, rows 0 through 5, solve the puzzle.
		if (currentLinea < 5)
		{
			StartMove(currentLinea + 1);
			return;
		}
		_data.solved = true;
		started = false;
		ExitPuzzle(solved: true);
	}

	private void PonLineas(int lin)
	{
		// Reads the currentLinea field rather than its parameter and shows that row's links plus
		// those joining it to the row above.
		for (int i = 0; i < 5; i++)
		{
			palitosH[currentLinea * 5 + i].SetActive(true);
		}
		if (currentLinea <= 0)
		{
			return;
		}
		for (int j = 0; j < 6; j++)
		{
			palitosV[(currentLinea - 1) * 6 + j].SetActive(true);
		}
	}

	private void ExitPuzzle(bool solved = false)
	{
		if (exiting)
		{
			return;
		}
		exiting = true;
		// Kills tweens targeted at the camera, such as the delayed start call in Init if the
		// player leaves before it fires.
		DOTween.Kill(CameraPuzzle.instance.camara);
		SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Salir);
		MainController.instance.DisableCursor();
		// Time in the puzzle in minutes, e.g. 90 s gives 1.5.
		float minutes = (Time.realtimeSinceStartup - _initTime) / 60f;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("Solved", solved);
		dictionary.Add("Name", "PuzzleStopAtTime");
		dictionary.Add("Time", minutes);
		Analytics.CustomEvent("EXIT_PUZZLE", dictionary);
		started = false;
		// Leaving unsolved fades out in 0.5 s and returns to the scene at once.
		if (!solved)
		{
			SpriteRenderer[] componentsInChildren = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer spriteRenderer in componentsInChildren)
			{
				spriteRenderer.DOFade(0f, 0.5f);
			}
			DOVirtual.DelayedCall(0.5f, delegate
			{
				UnityEngine.Object.Destroy(flashpuerta);
				CameraPuzzle.instance.DisableCamera();
				Escenario.instance.ExitPuzzle(true);
				MainController.instance.interfaceJuego.HideBolas();
			});
			return;
		}
		// The solved path chains delays: 2.5 s fade, 1 s, then 2 s before the flashback. The
		// camera is turned off only in the flashback's callback.
		SoundManager.OnPuzzle(SoundManager.TipoEventosPuzzle.Puzzle_Resuelto);
		SoundManager.PlayVoiceOff(VoiceOff.PUZZLE_OK_0);
		SpriteRenderer[] renderers = CameraPuzzle.instance.GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer spriteRenderer in renderers)
		{
			spriteRenderer.DOFade(0f, 2.5f);
		}
		DOVirtual.DelayedCall(2.5f, delegate
		{
			UnityEngine.Object.Destroy(flashpuerta);
			MainController.instance.interfaceJuego.HideBolas();
			DOVirtual.DelayedCall(1f, delegate
			{
				Escenario.instance.SetObject(_data.puertaAsociada);
				DOVirtual.DelayedCall(2f, delegate
				{
					MainController.instance.interfaceJuego.ShowFlashBack(4, delegate
					{
						CameraPuzzle.instance.DisableCamera();
						Escenario.instance.ExitPuzzle();
					});
				});
			});
		});
	}

	public void OnDestroy()
	{
		// Only the balls, the flash object and three of the five loaded sprites are released here.
		CameraPuzzle.instance.Reset();
		if (bolas != null)
		{
			if (bolas.Count > 0)
			{
				foreach (GameObject bola in bolas)
				{
					UnityEngine.Object.Destroy(bola);
				}
			}
			bolas.Clear();
			bolas = null;
		}
		Resources.UnloadAsset(sprBolaAzul);
		sprBolaAzul = null;
		Resources.UnloadAsset(sprBolaBlanca);
		sprBolaBlanca = null;
		Resources.UnloadAsset(sprBolaGris);
		sprBolaGris = null;
		if (flashpuerta)
		{
			UnityEngine.Object.Destroy(flashpuerta);
		}
		TutorialBase.instance.HideTuto();
	}
}
