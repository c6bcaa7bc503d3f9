/*
 * Runs the in-game pause menu. Start registers the shared instance and hides the menu. Update
 * opens the menu on escape, but only once MenuIngameEnabled is set and the character's buttons are
 * enabled. Opening pauses Escenario, shows the UIElement and, if the EventSystem has no
 * first-selected object, selects a child button. OnContinue closes the menu and unpauses. Reset
 * and exit each ask for confirmation in a popup before acting.
 */
using UnityEngine;
using DoozyUI;
using BrireTec.Textos;
using DG.Tweening;
using UnityEngine.EventSystems;

public class MenuIngame : MonoBehaviour {

    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run; callers such as
    /// MenuPrincipal.Init test it before use.
    /// </summary>
    public static MenuIngame instance;

    public GameObject prefabNotification;

    /// <summary>
    /// Defaults to false, so escape is ignored until another script sets MenuIngameEnabled to true.
    /// </summary>
    private bool _enabled;

    public bool MenuIngameEnabled
    {
        get { return _enabled;  }
        set { _enabled = value; }
    }

	// Use this for initialization
	void Start () {
        instance = this;
        // Hidden at startup so the pause menu stays invisible until escape opens it.
        GetComponent<UIElement>().Hide(true);
	}
	
	// Update is called once per frame
	void Update () {
        // Both guards must pass before escape is read, so escape does nothing while the menu is
        // switched off or character input is disabled.
        if (!_enabled)
        {
            return;
        }

        if (!Escenario.instance.personaja.ButtonsEnabled)
        {
            return;
        }

        if (GameInputManager.GetEscape())
        {
            // Escape only opens the menu; pressing it again while already paused does nothing
            // here, and closing goes through OnContinue.
            if (!Escenario.instance.Paused)
            {
                Escenario.instance.Pause();
                // Abrimos el HUD PRINCIPAL
                GetComponent<UIElement>().Show();
                if (EventSystem.current.firstSelectedGameObject == null)
                {
                    // The button selection waits 0.6 seconds after Show; GetComponentInChildren
                    // picks the first Button found under this object.
                    DOVirtual.DelayedCall(0.6f, () =>
                    {
                        GetComponentInChildren<UnityEngine.UI.Button>().Select();
                    });

                }
            }
        }
    }

    public void OnContinue()
    {
        // Without this check a second Continue press while not paused would hide the menu again
        // and unpause a game that was never paused.
        if (Escenario.instance.Paused)
        {
            GetComponent<UIElement>().Hide();
            Escenario.instance.UnPause();
        }
    }

    public void OnResetPressed()
    {
        // The name, label and action arrays line up by position: the first button ("Ok") runs the
        // reset action and the second runs the cancel action.
        UIManager.ShowNotification("PopUp", -1, false, string.Empty, Textos.getText("txtNewGameMessage"), null, new[] { "Ok", "Continue" }, new[] { Textos.getText("Ok"), Textos.getText("Cancel") },
                                                                    new UnityEngine.Events.UnityAction[] {
                                                                    () =>
                                                                    {
                                                                        Debug.Log("OK");
                                                                        // Button clicks are disabled and sounds reset before
                                                                        // the menu hides and MainController.Reset runs.
                                                                        UIManager.DisableButtonClicks();
                                                                        SoundManager.ResetAll();
                                                                        GetComponent<UIElement>().Hide();
                                                                        MainController.instance.Reset();
                                                                    },
                                                                    () =>
                                                                    {
                                                                        Debug.Log("CANCEL");
                                                                        // On cancel, focus returns to the first child button
                                                                        // so keyboard or gamepad navigation keeps working.
                                                                        GetComponentInChildren<UnityEngine.UI.Button>().Select();
                                                                    } }, null);
    }

    public void OnExitGame()
    {
        UIManager.ShowNotification("PopUp", -1, false, string.Empty, Textos.getText("txtExitGameMessage"), null, new[] { "BotonOk", "BotonCancel" }, new[] { Textos.getText("Ok"), Textos.getText("Cancel") },
                                                                    new UnityEngine.Events.UnityAction[] {
                                                                    () =>
                                                                    {
                                                                        // The scene is saved as JSON before quitting;
                                                                        // Application.Quit is ignored when running in the
                                                                        // Unity editor.
                                                                        Escenario.instance.SaveJSONEscenario();
                                                                        Application.Quit();
                   },
                                                                    () =>
                                                                    {
                                                                        GetComponentInChildren<UnityEngine.UI.Button>().Select();
                                                                    } }, null);
    }
}
