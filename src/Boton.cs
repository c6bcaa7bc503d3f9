/*
 * A menu button that hides its marker object at start and on both selection and deselection.
 * Hovering the pointer selects the button through the current EventSystem, so the mouse acts like
 * keyboard navigation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class Boton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler {

    public GameObject marca;
    public TMP_Text texto;
   
    // Use this for initialization
    void Start () {
        marca.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnDeselect(BaseEventData eventData)
    {
        marca.SetActive(false);
    }

    public void OnSelect(BaseEventData eventData)
    {
        marca.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        EventSystem.current.SetSelectedGameObject(this.gameObject);


    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
