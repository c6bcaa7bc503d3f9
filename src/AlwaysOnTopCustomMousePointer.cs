using UnityEngine;


public class AlwaysOnTopCustomMousePointer : MonoBehaviour {

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        if (gameObject.activeInHierarchy)
        {
            // Skipped when inactive so a hidden pointer does not follow input.
            GetComponent<RectTransform>().position = GameInputManager.GetPointerPosition();
        }

        // Runs even while inactive in hierarchy checks fail, and re-raises the pointer above
        // siblings added later each frame.
        GetComponent<RectTransform>().SetAsLastSibling();
    }
}
