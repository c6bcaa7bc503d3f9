/*
 * Scrolls the localized credits text upward inside a container, either as a looping menu display
 * or as a one-shot end screen that stops and runs a callback. EmpiezaScroll fills the text, sizes
 * the container to the text height, places it below view and arms a delayed start. Update then
 * moves the container each frame while enmarcha is set. AcabaScroll and OnDisable stop the
 * movement and cancel a pending start.
 */
using BrireTec.Textos;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CreditsCont : MonoBehaviour
{

    public ScrollRect scroll;
    public GameObject container;
    public TMPro.TMP_Text textoScroll;


    bool enmarcha;
    bool _isEndScreen;
    UnityEngine.Events.UnityAction _onEndCallback;
    Tween _delayEmpieza;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

        if (enmarcha)
        {

            if (container.GetComponent<RectTransform>().anchoredPosition.y < textoScroll.preferredHeight)
            {
                Vector2 desplMenosPos = container.GetComponent<RectTransform>().anchoredPosition;
                // Speed is 80 units per second regardless of frame rate; at 60 fps that is about
                // 1.33 units per frame.
                desplMenosPos.y += Time.deltaTime * 80;
                container.GetComponent<RectTransform>().anchoredPosition = desplMenosPos;
            }

            if (container.GetComponent<RectTransform>().anchoredPosition.y >= textoScroll.preferredHeight)
            {
                if (_isEndScreen)
                {
                    AcabaScroll();
                    _onEndCallback?.Invoke();
                }
                else
                {
                    // In menu mode the credits loop by jumping back to y = -600, slightly lower
                    // than the -500 start position.
                    container.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -600);
                }
            }
        }
    }

    private void OnDisable()
    {
        enmarcha = false;
        _delayEmpieza?.Kill();
    }

    public void EmpiezaScrollMenu()
    {
        EmpiezaScroll();
    }

    public void EmpiezaScroll(bool isEndScreen = false, UnityAction OnEndCallback = null)
    {
        _isEndScreen = isEndScreen;
        _onEndCallback = OnEndCallback;

        textoScroll.text = Textos.getText("creditos");

        Vector2 actualizacionSize = container.GetComponent<RectTransform>().sizeDelta;
        // The container height matches the text's preferred height, which is also the y threshold
        // Update uses to detect the end.
        actualizacionSize.y = textoScroll.preferredHeight;
        container.GetComponent<RectTransform>().sizeDelta = actualizacionSize;

        if (_isEndScreen)
        {
            container.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1100);
        }
        else
        {
            container.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -500);
        }

        // Scrolling begins a quarter second after setup; disabling or AcabaScroll within that
        // delay cancels it.
        _delayEmpieza = DOVirtual.DelayedCall(.25f, () =>
        {

            enmarcha = true;
        });
    }

    public void AcabaScroll()
    {
        enmarcha = false;
        _delayEmpieza?.Kill();
    }
}
