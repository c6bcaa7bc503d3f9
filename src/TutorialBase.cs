/*
 * Shows animated tutorial hints in a single Image. ShowTuto picks a sprite set by tutorial id,
 * places the image at y 250 and fades it in while sliding it to y -50. The tutorial counts as
 * active only after that slide finishes. While active, Update advances the frame every 0.5
 * seconds, looping. It hides the hint after 4 seconds, except for the move forward/back tutorial,
 * which stays until hidden explicitly. If a hint is already active, ShowTuto hides it first and
 * shows the new one in the hide's completion callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialBase : MonoBehaviour {

    public static TutorialBase instance;

    /// <summary>
    /// Tutorial ids passed to ShowTuto and returned by CurrentTutorial; 0 means no tutorial.
    /// </summary>
    public static int TUTO_AVANZAR_RETROCEDER = 1;
    public static int TUTO_SALTO = 2;
    public static int TUTO_LADOS = 3;
    public static int TUTO_GIRO = 4;
    public static int TUTO_RATON = 5;
    public static int TUTO_NINGUNO = 0;

    public Sprite[] tuto1;
    public Sprite[] tuto2;
    public Sprite[] tuto3;
    public Sprite[] tuto4;

    public Image imgTuto;

    private Sprite[] _currentSprites;
    private int _currentIndex;
    
    /// <summary>
    /// False during the slide-in and slide-out, so CurrentTutorial reports TUTO_NINGUNO and Update
    /// neither animates nor times out in those phases.
    /// </summary>
    private bool _activo;
    /// <summary>
    /// _cnt times frame changes and resets every 0.5 seconds; _tot times the whole display for the
    /// 4-second timeout.
    /// </summary>
    private float _cnt;
    private float _tot;

    private int _currentTuto;
      
    public int CurrentTutorial
    {
        get {
            if (!_activo)
            {
                return TUTO_NINGUNO;
            }
            return _currentTuto;
        }
    }

    private void Start()
    {
        instance = this;

        Vector2 localPosition = imgTuto.GetComponent<RectTransform>().anchoredPosition;
        localPosition.y = 250f;
        imgTuto.GetComponent<RectTransform>().anchoredPosition = localPosition;
        imgTuto.gameObject.SetActive(false);
        imgTuto.GetComponent<CanvasGroup>().alpha = 0f;

    }

    // Update is called once per frame
    void Update () {
        if (_activo)
        {
            _cnt += Time.deltaTime;
            _tot += Time.deltaTime;

            // The timeout is tested before the frame step, so on the frame it fires no sprite
            // change happens. For example, a hint shown for 4 seconds changes frame about 7 times
            // before hiding.
            if (_tot >= 4f && _currentTuto != TUTO_AVANZAR_RETROCEDER)
            {
                HideTuto(null);
            }
            else if (_cnt >= 0.5f)
            {
                _cnt = 0f;
                _currentIndex++;
                // Wraps to the first sprite, e.g. with 3 sprites the index goes 0, 1, 2, 0.
                if (_currentIndex >= _currentSprites.Length)
                {
                    _currentIndex = 0;
                }
                imgTuto.sprite = _currentSprites[_currentIndex];
            }
        }
    }

    public void ShowTuto(int tuto)
    {
        UnityEngine.Events.UnityAction action = () =>
        {
            
            _currentTuto = tuto;
            if (tuto == TUTO_AVANZAR_RETROCEDER)
            {
                _currentSprites = tuto1;
            }
            else if(tuto == TUTO_SALTO)
            {
                _currentSprites = tuto2;
            }
            else if (tuto == TUTO_LADOS || tuto == TUTO_GIRO)
            {
                _currentSprites = tuto3;
            }
            else if (tuto == TUTO_RATON)
            {
                _currentSprites = tuto4;
            }
                       
            Vector2 localPosition = imgTuto.GetComponent<RectTransform>().anchoredPosition;           

            localPosition.y = 250f;
            imgTuto.GetComponent<RectTransform>().anchoredPosition = localPosition;

            imgTuto.GetComponent<CanvasGroup>().alpha = 0f;

            imgTuto.gameObject.SetActive(true);
            _activo = false;
            _cnt = 0f;
            _tot = 0f;
            _currentIndex = 0;
            imgTuto.sprite = _currentSprites[_currentIndex];            
            // Killing the running tweens first stops an earlier fade or slide from fighting the
            // new one; a killed tween's OnComplete does not run, so a pending activation or
            // deactivation is dropped.
            imgTuto.GetComponent<CanvasGroup>().DOKill();
            imgTuto.GetComponent<RectTransform>().DOKill();
            imgTuto.GetComponent<CanvasGroup>().DOFade(1f, 0.4f);
            imgTuto.GetComponent<RectTransform>().DOAnchorPosY(-50f, 0.5f).OnComplete(() =>
            {
                _activo = true;
            });
        };

        // Only a fully shown hint is animated out first. A hint still sliding in is inactive, so
        // the action runs at once and its DOKill calls cancel that slide.
        if (_activo) {
            HideTuto(action);
        }
        else
        {
            action();
        }
       
    }

    /// <summary>
    /// With inmediate the image is reset and deactivated at once. Otherwise it fades over 0.4
    /// seconds and slides back to y 250 over 0.5 seconds. In both cases onComplete runs after the
    /// image is deactivated.
    /// </summary>
    public void HideTuto(UnityEngine.Events.UnityAction onComplete = null, bool inmediate = false)
    {
        _activo = false;
        imgTuto.GetComponent<CanvasGroup>().DOKill();
        imgTuto.GetComponent<RectTransform>().DOKill();
        if (inmediate)
        {
            imgTuto.GetComponent<CanvasGroup>().alpha = 0f;            
            Vector2 localPosition = imgTuto.GetComponent<RectTransform>().anchoredPosition;
            localPosition.y = 250f;
            imgTuto.GetComponent<RectTransform>().anchoredPosition = localPosition;
            imgTuto.gameObject.SetActive(false);
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            imgTuto.GetComponent<CanvasGroup>().DOFade(0f, 0.4f);
            imgTuto.GetComponent<RectTransform>().DOAnchorPosY(250f, 0.5f).OnComplete(() =>
            {
                imgTuto.gameObject.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }       
    }

    /// <summary>
    /// Same end state as an immediate HideTuto, but with no callback.
    /// </summary>
    public void Reset()
    {
        _activo = false;
        imgTuto.GetComponent<CanvasGroup>().DOKill();
        imgTuto.GetComponent<RectTransform>().DOKill();
        imgTuto.GetComponent<CanvasGroup>().alpha = 0f;
        Vector2 localPosition = imgTuto.GetComponent<RectTransform>().anchoredPosition;
        localPosition.y = 250f;
        imgTuto.GetComponent<RectTransform>().anchoredPosition = localPosition;
        imgTuto.gameObject.SetActive(false);
    }

}
