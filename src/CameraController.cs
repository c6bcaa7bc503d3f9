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
    public float zoomSpeed = 2f;

    private float _zoom = 5f;

    public float Zoom
    {
        get { return _zoom; }
        set { _zoom = value; }
    }

    void Awake()
    {
        instance = this;
        if (camara == null) camara = GetComponent<Camera>();
    }

    void Update()
    {
        if (!zoomEnabled || camara == null) return;
        camara.orthographicSize = Mathf.Lerp(camara.orthographicSize, _zoom, Mathf.Clamp01(Time.deltaTime * zoomSpeed));
    }
}
