// Stand-in for DoozyUI (DoozyUI.UIManager): popups built from a registered prefab; button-click gate.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DoozyUI
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>Gates the clicks the EventSystem makes (Enter, left mouse button) and popup buttons.</summary>
        public static void DisableButtonClicks() { Button.clicksDisabled = true; }

        public static void EnableButtonClicks() { Button.clicksDisabled = false; }

        /// <summary>
        /// Instantiates the prefab registered under _prefabName (Resources.Register) at the root. Prefab layout: a
        /// child "Title" and a child "Message" with a TMP_Text each, and a child "Buttons" whose direct children
        /// carry a Button and a TMP_Text label below it. Button i is renamed _buttonNames[i], labelled
        /// _buttonTexts[i] and, on a click, closes (destroys) the popup and calls _buttonCallback[i]; missing
        /// buttons are cloned from the last one, unused ones deactivated. The first button is selected.
        /// _lifetime above 0 destroys the popup after that many seconds; queue and icon are ignored.
        /// </summary>
        public static void ShowNotification(string _prefabName, float _lifetime, bool _addToNotificationQueue,
            string _title, string _message, Sprite _icon, string[] _buttonNames, string[] _buttonTexts,
            UnityAction[] _buttonCallback = null, UnityAction _hideCallback = null)
        {
            GameObject prefab = Resources.Load<GameObject>(_prefabName);
            if (prefab == null) { Debug.Log("UIManager: no prefab registered as " + _prefabName); return; }
            GameObject popup = Instantiate(prefab);
            popup.name = _prefabName;
            popup.SetActive(true);
            SetText(popup.transform.Find("Title"), _title);
            SetText(popup.transform.Find("Message"), _message);

            Transform row = popup.transform.Find("Buttons");
            List<Button> buttons = new List<Button>();
            if (row != null)
                for (int i = 0; i < row.childCount; i++)
                {
                    Button b = row.GetChild(i).GetComponent<Button>();
                    if (b != null) buttons.Add(b);
                }
            int count = _buttonNames != null ? _buttonNames.Length : 0;
            if (count > 0 && buttons.Count == 0) Debug.Log("UIManager: prefab " + _prefabName + " has no Buttons/<button>");
            while (buttons.Count > 0 && buttons.Count < count)
                buttons.Add(Instantiate(buttons[buttons.Count - 1].gameObject, row).GetComponent<Button>());

            Button first = null;
            for (int i = 0; i < buttons.Count; i++)
            {
                Button b = buttons[i];
                if (i >= count) { b.gameObject.SetActive(false); continue; }
                b.gameObject.name = _buttonNames[i];
                b.gameObject.SetActive(true);
                if (_buttonTexts != null && i < _buttonTexts.Length) SetText(b.transform, _buttonTexts[i]);
                UnityAction callback = _buttonCallback != null && i < _buttonCallback.Length ? _buttonCallback[i] : null;
                b.onClick = new Button.ButtonClickedEvent();
                b.onClick.AddListener(() =>
                {
                    if (Button.clicksDisabled || !popup) return;
                    popup.SetActive(false);
                    Destroy(popup);
                    if (_hideCallback != null) _hideCallback();
                    if (callback != null) callback();
                });
                if (first == null) first = b;
            }

            if (_lifetime > 0f) Destroy(popup, _lifetime);
            if (first != null && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(first.gameObject);
        }

        static void SetText(Transform t, string text)
        {
            TMP_Text label = t != null ? t.GetComponentInChildren<TMP_Text>(true) : null;
            if (label != null) label.text = text;
        }
    }
}
