/*
 * Drives the title screen and its hand-over to gameplay. Init switches off the in-game menu and
 * activates this object. It then restarts the "any key" blink tween if needed and starts a
 * coroutine that renders the camera into a sprite before calling onComplete. StartMenu lets Update
 * accept input. The first key press plays the eye-opening animation and scales the face object up
 * while fading it out. When the fade ends, the menu hides, Escenario is initialised and enabled,
 * and the game music starts. Reset puts every field and visual back to its closed state so the
 * sequence can run again.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuPrincipal : MonoBehaviour {

    public Animator animatorOjos;
    public GameObject careto;
    public Image captura;
    public RenderTexture renderTex;
    public TMP_Text txtDemo;
    public GameObject textoAnyKey;

    private bool buttonsEnabled;
    /// <summary>
    /// Stays true until the first accepted key press, so the intro sequence can start only once per
    /// Reset.
    /// </summary>
    private bool cerrado = true;
    /// <summary>
    /// While true, Update walks the character with its back to the camera for just over one second,
    /// then hands control to the game.
    /// </summary>
    bool andando;
    float timer;

    public void Reset()
    {
        cerrado = true;
        buttonsEnabled = false;
        andando = false;
        timer = 0f;
        animatorOjos.SetBool("ABRIR", false);
        CameraController.instance.camara.orthographicSize = 5f;
        CameraController.instance.zoomEnabled = false;
        careto.GetComponent<Transform>().localScale = Vector3.one;
        careto.GetComponent<CanvasGroup>().alpha = 1f;
        textoAnyKey.SetActive(true);
        captura.gameObject.SetActive(true);
    }

    public void Init(UnityEngine.Events.UnityAction onComplete)
    {
        // The in-game pause menu is disabled while the title screen is up, so escape cannot pause
        // during the intro.
        if (MenuIngame.instance)
        {
            MenuIngame.instance.MenuIngameEnabled = false;
        }
        gameObject.SetActive(true);
        // A tween is created only when the DOTweenAnimation has none yet, so repeated Init calls
        // do not stack blink tweens.
        if (textoAnyKey.GetComponent<DOTweenAnimation>().tween == null)
        {
            textoAnyKey.GetComponent<CanvasGroup>().alpha = 1f;
            textoAnyKey.GetComponent<DOTweenAnimation>().CreateTween();
        }
                
        StartCoroutine(CapturaCo(onComplete));
    }

    IEnumerator CapturaCo(UnityEngine.Events.UnityAction onComplete)
    {
        // Update is suspended during the capture and resumes once the sprite is assigned.
        enabled = false;

        // Three end-of-frame waits let three frames render before the camera image is read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Texture2D textura = RTImage(CameraController.instance.camara);
        captura.sprite = Sprite.Create(textura, new Rect(0, 0, textura.width, textura.height), new Vector2(.5f, .5f));
        enabled = true;

        // The captured image is shown at 0.15 scale, e.g. a 1920x1080 render texture appears about
        // 288x162 in local units.
        captura.GetComponent<RectTransform>().localScale = new Vector3(0.15f, 0.15f, 0.15f);

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void StartMenu()
    {
        buttonsEnabled = true;
    }

    Texture2D RTImage(Camera cam)
    {
        // The active render texture is saved and restored, and targetTexture is cleared
        // afterwards, so the camera goes back to drawing on screen. Each call allocates a new
        // Texture2D the size of renderTex.
        RenderTexture currentActiveRT = RenderTexture.active;
        cam.targetTexture = renderTex;

        RenderTexture.active = cam.targetTexture;
        cam.Render();
        Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
        // ReadPixels copies from RenderTexture.active, which is why renderTex is made active
        // first; Apply uploads the copied pixels so the sprite can show them.
        image.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
        image.Apply();
        RenderTexture.active = currentActiveRT;
        cam.targetTexture = null;

        return image;
    }

    private void Update()
    {
        // Unity's overloaded null test also stops Update when the Image has been destroyed.
        if (!captura) {
            return;
        }

         if (andando)
        {
            timer += Time.deltaTime;
            // The walk runs until the accumulated time passes 1 second, then does the same
            // hand-over as the fade completion below, minus CheckInit and InitGame.
            if (timer > 1f)
            {
                andando = false;
                gameObject.SetActive(false);
                Escenario.instance.EnableGame();
                Escenario.instance.personaja.Quieto(true);
                CameraController.instance.zoomEnabled = true;

               SoundManager.SetMenuMusic(false);
               return;
            }
            else
            {
                Escenario.instance.personaja.Andar(Personaja.POSICION.ESPALDAS);
            }
        }
        
        if (!buttonsEnabled)
        {
            return;
        }

        // Disabling buttonsEnabled and clearing cerrado right away keeps later key presses from
        // restarting the sequence while the tweens run.
        if (GameInputManager.GetAnyKeyDown() && cerrado)
        {
            cerrado = false;
            buttonsEnabled = false;
            animatorOjos.SetBool("ABRIR", true);
            textoAnyKey.SetActive(false);

            CameraController.instance.camara.orthographicSize = 5f;
            CameraController.instance.zoomEnabled = false;

            SoundManager.SetShepard(true);

            // Two stages: the face scales to 50 over 5 seconds with an InQuint ease. When that
            // finishes, the screenshot is hidden and the face scales to 150 while fading out over
            // 2 seconds.
            careto.GetComponent<Transform>().DOScale(50f, 5f).SetEase(Ease.InQuint).SetDelay(0f).OnComplete(() =>
            {              
                      SoundManager.SetShepard(false);
                      captura.gameObject.SetActive(false);          

                      careto.GetComponent<Transform>().DOScale(150f, 2f).SetEase(Ease.Linear).SetDelay(0f);
                      SoundManager.SetEffectsAndVoicesVolume(1f, 2f);

                      careto.GetComponent<CanvasGroup>().DOFade(0f, 2f).OnComplete(() => {
                          andando = false;
                          gameObject.SetActive(false);
                          // CheckInit runs before EnableGame, and the music switches from menu to
                          // game only after the fade has fully finished.
                          Escenario.instance.CheckInit();
                          Escenario.instance.EnableGame();
                          Escenario.instance.personaja.Quieto(true);
                          CameraController.instance.zoomEnabled = true;

                          SoundManager.SetMenuMusic(false);
                          SoundManager.InitGame();
                      });               
                
            });
            
        }     
    }
}
