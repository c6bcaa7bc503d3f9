/*
 * Runs a looping stage that switches between a white and a dark look. It swaps sprites on this
 * object, the previous stage and the upcoming clone backgrounds, and uses SetSubScreen to show or
 * hide named child objects. A per-frame timer in UpdateLoop fires PonFlash at fixed offsets; each
 * flash briefly flips the clones to the other look and then schedules a revert. Two looping music
 * clips play together, and only their volumes decide which one is heard. InitResources must run
 * before Init, and the owner must call UpdateLoop every frame. Pick callbacks update the shared
 * LoopData counters, and the third ball starts a scripted sequence.
 */
using BrireTec.Tweens;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class LevelLoopController : MonoBehaviour
{
	/// <summary>
	/// Shared progress counters. This stays null until InitResources runs. BolasRecogidas and
	/// FragmentosRecogidos check for null, but the other members that read it do not.
	/// </summary>
	private LoopData _data;
	/// <summary>
	/// Filled by StartParpadeoCounter. PonBlancos skips its clone loop when this is null, but
	/// PonNegros and ResetSubScreenClones iterate it directly, so the counter must have started
	/// first.
	/// </summary>
	private FondoEscenario[] _nextFondos;
	/// <summary>
	/// Accumulates Time.deltaTime, so it holds seconds. It is compared against the PARPADEO_* and
	/// RESET constants and wrapped back to zero at the end of each cycle.
	/// </summary>
	public float timeMiliSec;
	private bool _timerEnabled;
	
	private Sprite _sprBlanco;
	private Sprite _sprNegro;
	/// <summary>
	/// _isBlanco tracks which sprite the clones currently show. _isPropioBlanco tracks the mode of
	/// this object, which selects both the flash schedule and which music loop is audible.
	/// </summary>
	private bool _isBlanco = true;
	private bool _isPropioBlanco = true;
	
	/// <summary>
	/// Offsets in seconds. The white cycle flashes at 0, 0.6, 1.2 and 2.4 and restarts at 4.8; the
	/// dark cycle flashes only at 0 and restarts every 1.2. PonFlash tests its argument with ==, so
	/// callers must pass these exact constants.
	/// </summary>
	private const float PARPADEO_1 = 0.0f;
	private const float PARPADEO_2 = 0.6f;
	private const float PARPADEO_3 = 1.2f;
	private const float PARPADEO_4 = 2.4f;
	private const float RESET = 4.8f;
	private const float RESET_NEGRO = 1.2f;

	
	/// <summary>
	/// Layout index applied by SetSubScreen: 0 is the base layout, 1 to 3 show one button each, 4
	/// shows the fragments and 10 hides everything.
	/// </summary>
	private int subScreen = 0;
	/// <summary>
	/// The pending revert scheduled by PonFlash. Only one is kept at a time.
	/// </summary>
	private Tween _delayCallFlash;
	private AudioSource _audioSourceBlanco;
	private AudioSource _audioSourceNegro;
    /// <summary>
    /// Each flag makes its flash fire once per cycle. They are cleared whenever the cycle wraps or
    /// restarts.
    /// </summary>
    bool flash1Done = false;
    bool flash2Done = false;
    bool flash3Done = false;
    bool flash4Done = false;

    public bool BolasRecogidas
	{
		get
		{
			if (_data != null && _data.ballsPicked >= 3)
			{
				return true;
			}
			return false;
		} 
	}

	public bool FragmentosRecogidos
	{
		get
		{
			if (_data != null && _data.fragmentsPicked >= 3)
			{
				return true;
			}
			return false;
		} 
	}

	public bool IsBlanco
	{
		get { return _isBlanco; }
	}
	
	public bool IsBlancoPropio
	{
		get { return _isPropioBlanco; }
	}

	/// <summary>
	/// Unlike BolasRecogidas, this reads _data without a null check, so it needs InitResources
	/// first.
	/// </summary>
	public int RecuerdosRecogidos
	{
		get { return _data.ballsPicked; }
	}
	
	/// <summary>
	/// Loads both sprites and clips and takes two 2D sources from SoundManager, left stopped at
	/// volume zero. It resets this object to layout 0 and leaves the timer off, so nothing flashes
	/// until StartParpadeoCounter.
	/// </summary>
	public void InitResources(LoopData data)
	{
		_data = data;
		_sprBlanco = Resources.Load<Sprite>("Escenarios/escenario_final");
		_sprNegro = Resources.Load<Sprite>("Escenarios/escenario_final_oscuro");
        _audioSourceBlanco = SoundManager.getAudioSource2D();
        _audioSourceNegro = SoundManager.getAudioSource2D();
        _audioSourceBlanco.name = "_audioSourceBlanco";
        _audioSourceNegro.name = "_audioSourceNegro";
        
        _audioSourceBlanco.clip = Resources.Load<AudioClip>("loopBlanca");
        _audioSourceBlanco.volume = 0;
        _audioSourceBlanco.loop = true;
        _audioSourceBlanco.Stop();
        
		_audioSourceNegro.clip = Resources.Load<AudioClip>("loopNegra");
		_audioSourceNegro.volume = 0.0f;
		_audioSourceNegro.loop = true;
		_audioSourceNegro.Stop();
		
		subScreen = 0;
		SetSubScreen(gameObject, subScreen);
		_isPropioBlanco = true;

        _timerEnabled = false;
    }

    /// <summary>
    /// Starts both loops silently, then sets the white mode. StartParpadeoCounter then restarts the
    /// loops and picks which one is audible.
    /// </summary>
    public void Init()
	{
		_audioSourceBlanco.volume = 0.0f;
		_audioSourceBlanco.Play();
		
		_audioSourceNegro.volume = 0.0f;
		_audioSourceNegro.Play();
		PonPropioBlanco();
		StartParpadeoCounter();
	}

	/// <summary>
	/// Stops the timer and drops any pending revert, then fades both loops to zero over one second.
	/// The sources are faded, not stopped.
	/// </summary>
	public void Exit()
	{
		ResetFlash();
		_audioSourceBlanco.DOFade(0, 1.0f);
		_audioSourceNegro.DOFade(0, 1.0f);
	}
	
	/// <summary>
	/// Begins a fresh flash cycle: clears the flags and the time, refreshes the clone list, and
	/// gives full volume to the loop that matches _isPropioBlanco while muting the other.
	/// </summary>
	public void StartParpadeoCounter()
	{
        flash1Done = false;
        flash2Done = false;
        flash3Done = false;
        flash4Done = false;
        timeMiliSec = 0.0f;
		_nextFondos = Escenario.instance.GetNextEscenariosLoop();
		float volBlanca = 0;
		float volNegra = 0;
		if (_isPropioBlanco)
		{
			volBlanca = 1;
			volNegra= 0;
		}
		else
		{
			volNegra = 1;
			volBlanca = 0;
		}

		// Stopping and replaying both clips restarts them from the beginning together, so
		// switching volume later keeps them aligned.
		_audioSourceBlanco.Stop();
		_audioSourceNegro.Stop();
		_audioSourceBlanco.Play();
		_audioSourceBlanco.volume = volBlanca;
		
		_audioSourceNegro.Play();
		_timerEnabled = true;
        _audioSourceNegro.volume = volNegra;
        
    }
	
	/// <summary>
	/// Nothing in this class calls this method, so the owner must call it each frame. It does
	/// nothing while the timer is disabled.
	/// </summary>
	public void UpdateLoop()
	{
		if (!_timerEnabled)
		{
			return;
		}

		timeMiliSec += Time.deltaTime;
		// The else-if chain fires at most one flash per call, so a frame that jumps past two
		// offsets fires the second one on the next frame. On the first call, for example, time is
		// about 0.016, which is at least 0, so flash 1 fires at once.
		if (_isPropioBlanco)
		{
			if (!flash1Done && timeMiliSec >= PARPADEO_1)
			{
				PonFlash(PARPADEO_1);
				flash1Done = true;
			}
			else if (!flash2Done && timeMiliSec >= PARPADEO_2)
			{
				PonFlash(PARPADEO_2);
				flash2Done = true;
			}
			else if (!flash3Done && timeMiliSec >= PARPADEO_3)
			{
				PonFlash(PARPADEO_3);
				flash3Done = true;
			}
			else if (!flash4Done && timeMiliSec >= PARPADEO_4)
			{
				PonFlash(PARPADEO_4);
				flash4Done = true;
			}

			// When time reaches 4.8, for example 4.79 + 0.02 = 4.81, it wraps to zero and the
			// flags clear, so flash 1 fires again on the next call.
			if (timeMiliSec >= RESET)
			{
				timeMiliSec = 0;
				flash1Done = flash2Done = flash3Done = flash4Done = false;
			}
			
		}
		else
		{
			// Dark mode has a single flash per 1.2-second cycle.
			if (timeMiliSec >= PARPADEO_1  && !flash1Done)
			{
				PonFlash(PARPADEO_1);
				flash1Done = true;
			}

			if (timeMiliSec >= RESET_NEGRO)
			{
				timeMiliSec = 0;
				flash1Done = flash2Done = flash3Done = flash4Done = false;
			}
		}
	}

	/// <summary>
	/// When three balls are picked and this object is white, each clone gets its sprite from
	/// Escenario and layout 10, which hides every child. Otherwise each clone gets the white sprite
	/// and the current layout. _isBlanco becomes true even when there are no clones.
	/// </summary>
	public void PonBlancos()
	{
		if (_nextFondos != null)
		{
			bool allBallsPicked = false;
			if (_data.ballsPicked >= 3)
			{
				allBallsPicked = true;
			}
			foreach (var fondo in _nextFondos)
			{
				if (allBallsPicked && IsBlancoPropio)
				{
					Escenario.instance.SetSpriteLoopRelative(fondo);
					SetSubScreen(fondo.gameObject, 10);
				}
				else
				{
					fondo.gameObject.GetComponent<SpriteRenderer>().sprite = _sprBlanco;
					SetSubScreen(fondo.gameObject, subScreen); 
				}
			}
			Escenario.instance.personaja.QuitaTrans();
		}
		
		_isBlanco = true;
	}

	/// <summary>
	/// Gives every clone the dark sprite and the current layout, then marks the clones as dark.
	/// </summary>
	public void PonNegros()
	{
		foreach (var fondo in _nextFondos)
		{
			fondo.gameObject.GetComponent<SpriteRenderer>().sprite = _sprNegro;
			SetSubScreen(fondo.gameObject, subScreen); 
		}
		Escenario.instance.personaja.QuitaTrans();

		_isBlanco = false;
	}

	/// <summary>
	/// Reapplies the current layout to the clones. Re-enabling objects also calls their Reset,
	/// which puts those objects back in their starting state.
	/// </summary>
	public void ResetSubScreenClones()
	{
		foreach (var fondo in _nextFondos)
		{
			SetSubScreen(fondo.gameObject, subScreen);
		}
		Escenario.instance.personaja.QuitaTrans();
	}

	/// <summary>
	/// Restores the previous stage's sprite and gives this object the white sprite. PonBlancos runs
	/// before subScreen is set to 0, so the clones get the layout that was current at call time;
	/// this object gets layout 0.
	/// </summary>
	public void PonPropioBlanco()
	{
		Escenario.instance.GetPreviousEscenarioLoop().GetComponent<FondoEscenario>().ResetSprite();
		gameObject.GetComponent<SpriteRenderer>().sprite = _sprBlanco;
		PonBlancos();
		subScreen = 0;
		SetSubScreen(gameObject, subScreen); 
		_isPropioBlanco = true;
		Escenario.instance.personaja.QuitaTrans();
	}
	
	/// <summary>
	/// Darkens the previous stage, this object and all clones. This object keeps the current layout
	/// instead of being reset to 0.
	/// </summary>
	public void PonPropioNegro()
	{
		Escenario.instance.GetPreviousEscenarioLoop().gameObject.GetComponent<SpriteRenderer>().sprite = _sprNegro;
		gameObject.GetComponent<SpriteRenderer>().sprite = _sprNegro;
		SetSubScreen(gameObject, subScreen); 
		PonNegros();
		_isPropioBlanco = false;
		Escenario.instance.personaja.QuitaTrans();
	}
	
	/// <summary>
	/// Plays a neon effect (sonidoNeon2 for the fourth offset, sonidoNeon1 otherwise) and flips the
	/// clones to the opposite look. It then schedules a revert after 0.1 seconds. For example, when
	/// white at offset 0.6, the clones go dark with layout 2 (button 2 shown); 0.1 s later the
	/// revert sets subScreen to 0 and calls PonBlancos.
	/// </summary>
	public void PonFlash(float time)
	{
		// Captures the state before the flip. The revert closure uses these values to restore it.
		int lastSub = subScreen;
		bool wasBlanco = _isBlanco;
		if (time == PARPADEO_4)
		{
			SoundManager.PlayEffect(SoundManager.instance.sonidoNeon2);
		}
		else
		{
			SoundManager.PlayEffect(SoundManager.instance.sonidoNeon1);
		}

		// Dark clones flash to white with layout 0. Their revert then goes back to dark with the
		// captured layout.
		if (_isBlanco)
		{
			if (time == PARPADEO_1)
			{
				subScreen = 1;
			}
			else if (time == PARPADEO_2)
			{
				subScreen = 2;
			}
			else if (time == PARPADEO_3)
			{
				subScreen = 3;
			}
			else if (time == PARPADEO_4)
			{
				subScreen = 4;
			}
			PonNegros();
		}
		else
		{
			subScreen = 0;
			PonBlancos();
		}

		// Cancels an earlier revert so only the latest one runs. The cancelled restore is simply
		// dropped.
		if (_delayCallFlash != null)
		{
			Juggler.CancelTween(_delayCallFlash);
			_delayCallFlash = null;
		}

		// Both branches give 0.1 s, so every offset uses the same delay.
		float delayTime = 0.1f;
		if (time == PARPADEO_1)
		{
			delayTime = 0.1f;
		}
		_delayCallFlash = Juggler.DelayCall(delegate
		{
			if (wasBlanco)
			{
				subScreen = 0;
				PonBlancos();
			}
			else
			{
				subScreen = lastSub;
				PonNegros();
			}
		}, delayTime);
	}

	/// <summary>
	/// Stops the timer and clears the cycle. Cancelling the revert leaves the clones in whatever
	/// state the last flash set.
	/// </summary>
	public void ResetFlash()
	{
		_timerEnabled = false;
		flash1Done = flash2Done = flash3Done = flash4Done = false;
		timeMiliSec = 0.0f;
		
		if (_delayCallFlash != null)
		{
			Juggler.CancelTween(_delayCallFlash);
			_delayCallFlash = null;
		}
	}

	/// <summary>
	/// Stops both sources, clears their clips and hands them back to SoundManager. The Unity bool
	/// check skips sources that were never created or are already destroyed.
	/// </summary>
	void OnDestroy()
	{
		if (_audioSourceBlanco)
		{
			_audioSourceBlanco.Stop();
			_audioSourceBlanco.clip = null;
			SoundManager.returnAudioSource(_audioSourceBlanco);
		}

		if (_audioSourceNegro)
		{
			_audioSourceNegro.Stop();
			_audioSourceNegro.clip = null;
			SoundManager.returnAudioSource(_audioSourceNegro);
		}
		ResetFlash();
	}

	/// <summary>
	/// Looks up named direct children of the given object and toggles them for the requested
	/// layout. Children that do not exist are skipped. An index other than 0 to 4 or 10 changes
	/// nothing. The parameter hides the field of the same name.
	/// </summary>
	private void SetSubScreen(GameObject goLevelLoop, int subScreen)
	{
		GameObject goBlanco01 = null;
		GameObject goBlanco02 = null;
		GameObject goBlanco03 = null;
		GameObject goNegro01 = null;
		GameObject goNegro02 = null;
		GameObject goNegro03 = null;
		GameObject goLimite01 = null;
		GameObject goLimite02 = null;
		GameObject goLimite03 = null;
		GameObject goFragment01 = null;
		GameObject goFragment02 = null;
		GameObject goFragment03 = null;
		GameObject goGirar01 = null;
		GameObject goGirar02 = null;
		GameObject goGirar03 = null;
		GameObject goGirar04 = null;
		
		// Each Find runs twice, once to test and once to take the object. Names must match the
		// child names exactly.
		if (goLevelLoop.transform.Find("PulsadorLoopBola1"))
		{
			goBlanco01 = goLevelLoop.transform.Find("PulsadorLoopBola1").gameObject;
		}
		if (goLevelLoop.transform.Find("PulsadorLoopBola2"))
		{
			goBlanco02 = goLevelLoop.transform.Find("PulsadorLoopBola2").gameObject;
		}
		if (goLevelLoop.transform.Find("PulsadorLoopBola3"))
		{
			goBlanco03 = goLevelLoop.transform.Find("PulsadorLoopBola3").gameObject;
		}
		if (goLevelLoop.transform.Find("PALO_LOOP_1"))
		{
			goNegro01 = goLevelLoop.transform.Find("PALO_LOOP_1").gameObject;
		}
		if (goLevelLoop.transform.Find("PALO_LOOP_2"))
		{
			goNegro02 = goLevelLoop.transform.Find("PALO_LOOP_2").gameObject;
		}
		if (goLevelLoop.transform.Find("PALO_LOOP_3"))
		{
			goNegro03 = goLevelLoop.transform.Find("PALO_LOOP_3").gameObject;
		}
		if (goLevelLoop.transform.Find("Limite_160_9"))
		{
			goLimite01 = goLevelLoop.transform.Find("Limite_160_9").gameObject;
		}
		if (goLevelLoop.transform.Find("Limite_160_10"))
		{
			goLimite02 = goLevelLoop.transform.Find("Limite_160_10").gameObject;
		}
		if (goLevelLoop.transform.Find("Limite_160_11"))
		{
			goLimite03 = goLevelLoop.transform.Find("Limite_160_11").gameObject;
		}
		if (goLevelLoop.transform.Find("FragmentoLoop1"))
		{
			goFragment01 = goLevelLoop.transform.Find("FragmentoLoop1").gameObject;
		}
		if (goLevelLoop.transform.Find("FragmentoLoop2"))
		{
			goFragment02 = goLevelLoop.transform.Find("FragmentoLoop2").gameObject;
		}
		if (goLevelLoop.transform.Find("FragmentoLoop3"))
		{
			goFragment03 = goLevelLoop.transform.Find("FragmentoLoop3").gameObject;
		}
		if (goLevelLoop.transform.Find("Girar_lados_1"))
		{
			goGirar01 = goLevelLoop.transform.Find("Girar_lados_1").gameObject;

		}
		if (goLevelLoop.transform.Find("Girar_lados_2"))
		{
			goGirar02 = goLevelLoop.transform.Find("Girar_lados_2").gameObject;
		}
		if (goLevelLoop.transform.Find("Girar_lados_3"))
		{
			goGirar03 = goLevelLoop.transform.Find("Girar_lados_3").gameObject;
		}
		if (goLevelLoop.transform.Find("Girar_lados_4"))
		{
			goGirar04 = goLevelLoop.transform.Find("Girar_lados_4").gameObject;
		}

		if (subScreen == 0)
		{
			// interruptores apagados, lienzo de esta etapa activado
			if (goBlanco01)
			{
				goBlanco01.SetActive(false);
			}

			if (goBlanco02)
			{
				goBlanco02.SetActive(false);
			}

			if (goBlanco03)
			{
				goBlanco03.SetActive(false);
			}

			if (goNegro01)
			{
				goNegro01.SetActive(true);
				goNegro01.GetComponent<ObjetoPaloBola>().Reset();
			}

			if (goNegro02)
			{
				goNegro02.SetActive(true);
				goNegro02.GetComponent<ObjetoPaloBola>().Reset();
			}

			if (goNegro03)
			{
				goNegro03.SetActive(true);
				goNegro03.GetComponent<ObjetoPaloBola>().Reset();
			}


			if (goLimite01)
			{
				goLimite01.SetActive(true);
			}
			
			if (goLimite02)
			{
				goLimite02.SetActive(true);
			}
			
			if (goLimite03)
			{
				goLimite03.SetActive(true);
			}

			if (goFragment01)
			{
				goFragment01.SetActive(false);
			}

			if (goFragment02)
			{
				goFragment02.SetActive(false);
			}

			if (goFragment03)
			{
				goFragment03.SetActive(false);
			}
			
			if (goGirar01)
			{
				goGirar01.SetActive(true);
			}
			if (goGirar02)
			{
				goGirar02.SetActive(true);
			}
			if (goGirar03)
			{
				goGirar03.SetActive(true);
			}
			if (goGirar04)
			{
				goGirar04.SetActive(true);
			}
		}
		else if (subScreen == 1)
		{
			// Un interruptor activado y lienzo propio
			if (goBlanco01)
			{
				goBlanco01.SetActive(true);
				goBlanco01.GetComponent<ObjetoBoton>().Reset();
			}

			if (goBlanco02)
			{
				goBlanco02.SetActive(false);
			}

			if (goBlanco03)
			{
				goBlanco03.SetActive(false);
			}

			if (goNegro01)
			{
				goNegro01.SetActive(false);
			}

			if (goNegro02)
			{
				goNegro02.SetActive(false);
			}

			if (goNegro03)
			{
				goNegro03.SetActive(false);
			}

			if (goFragment01)
			{
				goFragment01.SetActive(false);
			}

			if (goFragment02)
			{
				goFragment02.SetActive(false);
			}

			if (goFragment03)
			{
				goFragment03.SetActive(false);
			}

			if (goLimite01)
			{
				goLimite01.SetActive(false);
			}

			if (goLimite02)
			{
				goLimite02.SetActive(false);
			}

			if (goLimite03)
			{
				goLimite03.SetActive(false);
			}
			
			
			if (goGirar01)
			{
				goGirar01.SetActive(true);
			}
			if (goGirar02)
			{
				goGirar02.SetActive(true);
			}
			if (goGirar03)
			{
				goGirar03.SetActive(true);
			}
			if (goGirar04)
			{
				goGirar04.SetActive(true);
			}
		}
		else if (subScreen == 2)
		{
			// Un interruptor activado y lienzo propio
			if (goBlanco01)
			{
				goBlanco01.SetActive(false);
			}

			if (goBlanco02)
			{
				goBlanco02.SetActive(true);
				goBlanco02.GetComponent<ObjetoBoton>().Reset();
			}

			if (goBlanco03)
			{
				goBlanco03.SetActive(false);
			}

			if (goNegro01)
			{
				goNegro01.SetActive(false);
			}

			if (goNegro02)
			{
				goNegro02.SetActive(false);
			}

			if (goNegro03)
			{
				goNegro03.SetActive(false);
			}

			if (goFragment01)
			{
				goFragment01.SetActive(false);
			}

			if (goFragment02)
			{
				goFragment02.SetActive(false);
			}

			if (goFragment03)
			{
				goFragment03.SetActive(false);
			}
			
			
			if (goLimite01)
			{
				goLimite01.SetActive(false);
			}

			if (goLimite02)
			{
				goLimite02.SetActive(false);
			}

			if (goLimite03)
			{
				goLimite03.SetActive(false);
			}
			
			if (goGirar01)
			{
				goGirar01.SetActive(true);
			}
			if (goGirar02)
			{
				goGirar02.SetActive(true);
			}
			if (goGirar03)
			{
				goGirar03.SetActive(true);
			}
			if (goGirar04)
			{
				goGirar04.SetActive(true);
			}
		}
		else if (subScreen == 3)
		{
			// Un interruptor activado y lienzo propio
			if (goBlanco01)
			{
				goBlanco01.SetActive(false);
			}

			if (goBlanco02)
			{
				goBlanco02.SetActive(false);
			}

			if (goBlanco03)
			{
				goBlanco03.SetActive(true);
				goBlanco03.GetComponent<ObjetoBoton>().Reset();
			}

			if (goNegro01)
			{
				goNegro01.SetActive(false);
			}

			if (goNegro02)
			{
				goNegro02.SetActive(false);
			}

			if (goNegro03)
			{
				goNegro03.SetActive(false);
			}

			if (goFragment01)
			{
				goFragment01.SetActive(false);
			}

			if (goFragment02)
			{
				goFragment02.SetActive(false);
			}

			if (goFragment03)
			{
				goFragment03.SetActive(false);
			}
			
			
			if (goLimite01)
			{
				goLimite01.SetActive(false);
			}

			if (goLimite02)
			{
				goLimite02.SetActive(false);
			}

			if (goLimite03)
			{
				goLimite03.SetActive(false);
			}
			
			if (goGirar01)
			{
				goGirar01.SetActive(true);
			}
			if (goGirar02)
			{
				goGirar02.SetActive(true);
			}
			if (goGirar03)
			{
				goGirar03.SetActive(true);
			}
			if (goGirar04)
			{
				goGirar04.SetActive(true);
			}
		}
		else if (subScreen == 4)
		{
			// Prende los fragmentos
			if (goBlanco01)
			{
				goBlanco01.SetActive(false);
			}

			if (goBlanco02)
			{
				goBlanco02.SetActive(false);
			}

			if (goBlanco03)
			{
				goBlanco03.SetActive(false);
			}

			if (goNegro01)
			{
				goNegro01.SetActive(false);
			}

			if (goNegro02)
			{
				goNegro02.SetActive(false);
			}

			if (goNegro03)
			{
				goNegro03.SetActive(false);
			}

			if (goFragment01)
			{
				goFragment01.SetActive(true);
				goFragment01.GetComponent<ObjetoFragmento>().Reset();
			}

			if (goFragment02)
			{
				goFragment02.SetActive(true);
				goFragment02.GetComponent<ObjetoFragmento>().Reset();
			}

			if (goFragment03)
			{
				goFragment03.SetActive(true);
				goFragment03.GetComponent<ObjetoFragmento>().Reset();
			}


			if (goLimite01)
			{
				goLimite01.SetActive(false);
			}

			if (goLimite02)
			{
				goLimite02.SetActive(false);
			}

			if (goLimite03)
			{
				goLimite03.SetActive(false);
			}
			
			if (goGirar01)
			{
				goGirar01.SetActive(true);
			}
			if (goGirar02)
			{
				goGirar02.SetActive(true);
			}
			if (goGirar03)
			{
				goGirar03.SetActive(true);
			}
			if (goGirar04)
			{
				goGirar04.SetActive(true);
			}
		}
		else if (subScreen == 10)
		{
			// Used by PonBlancos once all balls are picked. This is the only layout that also
			// hides the Girar objects.
			if (goBlanco01)
			{
				goBlanco01.SetActive(false);
			}

			if (goBlanco02)
			{
				goBlanco02.SetActive(false);
			}

			if (goBlanco03)
			{
				goBlanco03.SetActive(false);
			}

			if (goNegro01)
			{
				goNegro01.SetActive(false);
			}

			if (goNegro02)
			{
				goNegro02.SetActive(false);
			}

			if (goNegro03)
			{
				goNegro03.SetActive(false);
			}

			if (goFragment01)
			{
				goFragment01.SetActive(false);
			}

			if (goFragment02)
			{
				goFragment02.SetActive(false);
			}

			if (goFragment03)
			{
				goFragment03.SetActive(false);
			}


			if (goLimite01)
			{
				goLimite01.SetActive(false);
			}

			if (goLimite02)
			{
				goLimite02.SetActive(false);
			}

			if (goLimite03)
			{
				goLimite03.SetActive(false);
			}
			
			if (goGirar01)
			{
				goGirar01.SetActive(false);
			}
			if (goGirar02)
			{
				goGirar02.SetActive(false);
			}
			if (goGirar03)
			{
				goGirar03.SetActive(false);
			}
			if (goGirar04)
			{
				goGirar04.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The argument is not used. The count stops at three, and the clone layouts are reapplied
	/// before incrementing.
	/// </summary>
	public void PickFragmentoClones(string sender)
	{
		if (_data.fragmentsPicked >= 3)
		{
			return;
		}
		ResetSubScreenClones();
		_data.fragmentsPicked++;
	}
	
	/// <summary>
	/// Each PALO name counts once through its bola flag. Any other name, or a repeat, returns after
	/// the layouts are reapplied, without changing the count.
	/// </summary>
	public void PickBallClones(string ball)
	{
		Debug.LogWarning("Racogiendo bola de palo " + ball);
		ResetSubScreenClones();
		if (ball == "PALO_LOOP_1" && !_data.bola1)
		{
			_data.bola1 = true;
			_data.ballsPicked += 1;
		}
		else if (ball == "PALO_LOOP_2" && !_data.bola2)
		{
			_data.bola2 = true;
			_data.ballsPicked += 1;
		}
		else if (ball == "PALO_LOOP_3" && !_data.bola3)
		{
			_data.bola3 = true;
			_data.ballsPicked += 1;
		}
		else
		{
			// Nothing new was picked, so the three-ball sequence does not start again.
			return;
		}

		// On the third distinct ball this marks allBalls, freezes the character and stops
		// flashing. The chain is: AnimabolasFinal, then one second, then ShowFlashBack(6), which
		// restarts the flash cycle. After the length returned by PlayVoiceOff(33), it re-enables
		// the buttons and unlocks achievement 9.
		if (_data.ballsPicked >= 3)
		{
			MainController.instance.userGameData.allBalls = true;
			Debug.LogWarning("Ya tenemos las 3, vams a ver que hacemos con ellas");
			Escenario.instance.personaja.Quieto(true);
			Escenario.instance.personaja.DisableButtons();
			ResetFlash();
			MainController.instance.interfaceJuego.AnimabolasFinal(delegate
			{
				Juggler.DelayCall(delegate
				{
					MainController.instance.interfaceJuego.ShowFlashBack(6, delegate
					{
						StartParpadeoCounter();
						Juggler.DelayCall(delegate
						{
							Escenario.instance.personaja.EnableButtons();
							PlatformManager.UnlockAchievement(9);
						}, SoundManager.PlayVoiceOff(33));
					});
				}, 1.0f);
			});
		}
	}

	/// <summary>
	/// The argument is not used. It only reapplies the clone layouts and plays the placement sound.
	/// </summary>
	public void PaloBolaEnabledClones(string paloBola)
	{
		ResetSubScreenClones();
		SoundManager.PlayEffect(SoundManager.instance.sonidoPuzzleAciertaPosicion);
	}
}
