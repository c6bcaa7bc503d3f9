using UnityEngine;

/// <summary>
/// The second camera that shows the puzzles; puzzle objects are parented to its transform.
/// </summary>
public class CameraPuzzle : MonoBehaviour
{
    public static CameraPuzzle instance;

    public Camera camara;

    public Material materialBolaBien;
    public Material materialBolaMal;
    public Material materialPaloMal;
    public Material bolaPuzzle5Bien;

    // Door flash made when a puzzle opens (Animator state "flashpuertaanim").
    public GameObject prefabFlashPuerta;
    public GameObject prefabFlashPuerta2;

    void Awake()
    {
        instance = this;
    }

    public void EnableCamera()
    {
        if (camara != null) camara.enabled = true;
    }

    public void DisableCamera()
    {
        if (camara != null) camara.enabled = false;
    }

    /// <summary>
    /// Destroys what the puzzles left under the camera, stops the camera's tweens and switches it
    /// off; safe to call again after DisableCamera.
    /// </summary>
    public void Reset()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
        if (camara == null) return;
        DG.Tweening.DOTween.Kill(camara);
        camara.enabled = false;
    }
}
