/*
 * Each frame, takes the EventSystem's selected object and, if it has a direct child named
 * MarcaBotones, activates that child when it is not already active in the hierarchy.
 */
using BrireTec;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventUtility : MonoBehaviour
{

    EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        GameObject selected = eventSystem.currentSelectedGameObject;
        if (selected != null && selected.GetComponent<Transform>().Find("MarcaBotones"))
        {
            GameObject marca = selected.GetComponent<Transform>().Find("MarcaBotones").gameObject;
            if (!marca.activeInHierarchy)
                marca.SetActive(true);
        }
    }
}
