/*
 * Makes a lateral arrow button respond to direction input while it is focused. Selection events
 * from the EventSystem set or clear _selected. While selected, pressing the left or right key that
 * matches side invokes the button's onClick, as a click would.
 */
using BrireTec.Textos;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonLateral : MonoBehaviour, ISelectHandler, IDeselectHandler {

    public enum SIDE
    {
        LEFT,
        RIGHT
    }

    public SIDE side;

    /// <summary>
    /// Tracks EventSystem focus, so only the focused button reacts to direction keys.
    /// </summary>
    private bool _selected;

    // Update is called once per frame
    void Update () {	
        if (_selected)
        {
            if (side == SIDE.RIGHT)
            {
               if (GameInputManager.GetKeyRightDown())
                {
                    GetComponent<Button>().onClick.Invoke();
                }
            }
            else
            {
               if (GameInputManager.GetKeyLeftDown())
                {
                    GetComponent<Button>().onClick.Invoke();
                }
            }
        }
	}

    public void OnSelect(BaseEventData eventData)
    {
        _selected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        _selected = false;
    }
}
