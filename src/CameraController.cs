using UnityEngine;

/// <summary>
/// The main orthographic camera. While zoomEnabled, the camera's size eases toward the Zoom
/// target every frame; while disabled, others drive orthographicSize directly.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    public Camera camara;
    public bool zoomEnabled = false;
    // How fast the size closes on the target (fraction of the gap per second).
    private const float ZOOM_SPEED = 2f;

    public float Zoom { get; set; } = 5f;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (!zoomEnabled) return;
        camara.orthographicSize = Mathf.Lerp(camara.orthographicSize, Zoom, Mathf.Clamp01(Time.deltaTime * ZOOM_SPEED));
    }
}
