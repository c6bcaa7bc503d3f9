// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems): selection, keyboard navigation,
// Enter/left-click on buttons and pointer enter/exit. Plain, no rendering or raycasts against graphics.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    /// <summary>
    /// Keeps the selected object. Each frame: Up/Down arrows select the previous/next active, interactable
    /// Selectable under the same root (hierarchy order); Enter clicks the selected Button; when the mouse moves or
    /// the left button goes down, the topmost pointer handler under it gets OnPointerEnter/OnPointerExit and a left
    /// click presses the topmost Button under it. Screen rectangles: RectTransform world position + rect × lossyScale.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get { return selecting; } }

        GameObject selected;
        GameObject hovered;
        Vector3 lastMouse;
        bool selecting;

        void OnEnable() { current = this; }
        void OnDisable() { if (ReferenceEquals(current, this)) current = null; }

        void Start()
        {
            if (firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting) { Debug.Log("EventSystem: SetSelectedGameObject called while already selecting"); return; }
            if (selected == this.selected) return;
            selecting = true;
            try
            {
                Send<IDeselectHandler>(this.selected, h => h.OnDeselect(new BaseEventData(this)));
                this.selected = selected;
                Send<ISelectHandler>(selected, h => h.OnSelect(new BaseEventData(this)));
            }
            finally { selecting = false; }
        }

        void Update()
        {
            if (!ReferenceEquals(current, this)) return;
            if (Input.GetKeyDown(KeyCode.DownArrow)) Navigate(1);
            else if (Input.GetKeyDown(KeyCode.UpArrow)) Navigate(-1);
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                Button button = selected != null ? selected.GetComponent<Button>() : null;
                if (button != null) button.Press();
            }
            ProcessPointer();
        }

        void Navigate(int step)
        {
            Selectable cur = selected != null ? selected.GetComponent<Selectable>() : null;
            if (cur == null || !cur.IsActive() || !cur.IsInteractable()) return;
            Transform root = cur.transform.root;
            List<Selectable> list = new List<Selectable>();
            foreach (Selectable s in FindObjectsOfType<Selectable>())
                if (s != null && s.IsActive() && s.IsInteractable() && s.transform.root == root) list.Add(s);
            list.Sort((a, b) => CompareHierarchy(a.transform, b.transform));
            int next = list.IndexOf(cur) + step;
            if (next >= 0 && next < list.Count) SetSelectedGameObject(list[next].gameObject);
        }

        void ProcessPointer()
        {
            Vector3 mouse = Input.mousePosition;
            bool down = Input.GetMouseButtonDown(0);
            bool lost = hovered != null && !hovered.activeInHierarchy;
            if (mouse == lastMouse && !down && !lost) return;
            lastMouse = mouse;
            Vector2 point = mouse;

            Component over = Topmost(point, c => c is IPointerEnterHandler || c is IPointerExitHandler);
            GameObject now = over != null ? over.gameObject : null;
            if (now != hovered)
            {
                PointerEventData data = new PointerEventData(this);
                if (hovered != null && !lost) Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(data));
                hovered = now;
                Send<IPointerEnterHandler>(now, h => h.OnPointerEnter(data));
            }
            if (down)
            {
                Button button = Topmost(point, c => c is Button b && b.IsInteractable()) as Button;
                if (button != null)
                {
                    SetSelectedGameObject(button.gameObject);
                    button.Press();
                }
            }
        }

        // The live, enabled MonoBehaviour passing the filter whose screen rectangle holds the point and that comes
        // last in hierarchy order (drawn on top).
        static Component Topmost(Vector2 point, Func<Component, bool> filter)
        {
            Component best = null;
            foreach (MonoBehaviour c in FindObjectsOfType<MonoBehaviour>())
            {
                if (c == null || !c.isActiveAndEnabled || !filter(c) || !BlocksRaycasts(c.transform)) continue;
                RectTransform rt = c.GetComponent<RectTransform>();
                if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, point)) continue;
                if (best == null || CompareHierarchy(c.transform, best.transform) >= 0) best = c;
            }
            return best;
        }

        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts) return false;
            }
            return true;
        }

        // Sends to every component of the object implementing T (skipping disabled behaviours), as Unity does.
        static void Send<T>(GameObject target, Action<T> call) where T : class
        {
            if (target == null) return;
            foreach (Component c in target.GetComponents<Component>())
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) call(handler);
        }

        // Hierarchy order: roots by creation (instance id), then sibling indices from the root down.
        static int CompareHierarchy(Transform a, Transform b)
        {
            List<int> pa = Path(a), pb = Path(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
                if (pa[i] != pb[i]) return pa[i].CompareTo(pb[i]);
            return pa.Count.CompareTo(pb.Count);
        }

        static List<int> Path(Transform t)
        {
            List<int> path = new List<int>();
            for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
            path.Insert(0, t.GetInstanceID());
            return path;
        }
    }
}
