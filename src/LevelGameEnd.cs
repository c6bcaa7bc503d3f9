/*
 * Drives an end-of-game background. Init reads the ending number from the layer's id, and
 * ResetMode then switches the sprite, the buttons and one limit depending on whether recuerdos has
 * reached IntefaceJuego.MAX_RECUERDOS.
 */
using UnityEngine;

public class LevelGameEnd : MonoBehaviour {
    private bool _modeL;
    private int _nEnd = 1;
	private FondoData Data { get { return GetComponent<FondoEscenario>().Data; } }


	void OnDestroy()
	{
	}

	public void Init()
	{
		// For an id of game_end_2_M both replacements leave "2", so _nEnd is 2; any other leftover
		// text makes int.Parse throw.
		string dataId = Data.id;

		dataId = dataId.Replace("game_end_", string.Empty);
		dataId = dataId.Replace("_M", string.Empty);
		_nEnd = int.Parse(dataId);

		if (MainController.instance.userGameData.recuerdos >= IntefaceJuego.MAX_RECUERDOS) {
			_modeL = false;
		} else {
			_modeL = true;
		}

        ResetMode();
    }

    public void ResetMode()
    {
        string rutaSprite = "Escenarios/game_end_" + _nEnd;


        if (MainController.instance.userGameData.recuerdos >= IntefaceJuego.MAX_RECUERDOS) {
            _modeL = false;
            
            rutaSprite += "_M";
			// Passing true also finds inactive buttons, so buttons hidden earlier are shown again.
			foreach (ObjetoBoton boton in GetComponentsInChildren<ObjetoBoton>(true) ) {
				boton.gameObject.SetActive(true);
			}
        } else {
            _modeL = true;

			foreach (ObjetoBoton boton in GetComponentsInChildren<ObjetoBoton>()) {
				boton.gameObject.SetActive(false);
			}
        }

        this.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(rutaSprite);
    
		if(_nEnd == 1 && MainController.instance.userGameData.recuerdos >= IntefaceJuego.MAX_RECUERDOS) {
			ObjetoLimite[] limites = GetComponentsInChildren<ObjetoLimite>();

			foreach (ObjetoLimite limite in limites) {
				// Limits are named Limite_<Orden-1>_<index>, so this is the second limit of the
				// layer at Orden 164.
				if (limite.name == "Limite_163_1") {
					limite.gameObject.SetActive(false);
				}
			}
		}
    }
}
