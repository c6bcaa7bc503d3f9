// Stand-in for DoozyUI (DoozyUI.UIElement): Show/Hide at once, no animation; raises the in/out animation events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
    /// <summary>
    /// Hiding deactivates the element's direct children (the element's own object stays active, so its scripts keep
    /// running, as a hidden DoozyUI element does) and Show reactivates those same children. Build the element
    /// visible and hide it with Hide(true) at the start. Show also re-enables button clicks.
    /// </summary>
    public class UIElement : MonoBehaviour
    {
        public UnityEvent OnInAnimationsStart = new UnityEvent();
        public UnityEvent OnOutAnimationsStart = new UnityEvent();

        public bool isVisible { get; private set; } = true;

        List<GameObject> hiddenChildren;

        public void Show()
        {
            UIManager.EnableButtonClicks();
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            if (!isVisible)
            {
                isVisible = true;
                foreach (GameObject child in hiddenChildren)
                    if (child != null) child.SetActive(true);
                hiddenChildren = null;
            }
            OnInAnimationsStart.Invoke();
        }

        public void Hide() { Hide(false); }

        public void Hide(bool instantAction)
        {
            OnOutAnimationsStart.Invoke();
            if (isVisible)
            {
                isVisible = false;
                hiddenChildren = new List<GameObject>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    GameObject child = transform.GetChild(i).gameObject;
                    if (child.activeSelf) hiddenChildren.Add(child);
                }
                foreach (GameObject child in hiddenChildren) child.SetActive(false);
            }
        }
    }
}
