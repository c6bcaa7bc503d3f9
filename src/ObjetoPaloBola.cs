/*
 * Represents a pole that can hold a ball. Init positions and scales it by depth, adds a trigger
 * collider and a sprite, spawns the ball as a child, and sets the ball's visibility and the sprite
 * from the scenario's objectsStatus and the data's activo and recogido flags. TurnOnObject,
 * TurnOffObject and PickBall change those flags when given this object's name; PickBall also
 * credits the game interface and forwards the pick to a loop controller's clones. LateUpdate sorts
 * pole and ball in front of or behind the character each frame, and non-clones keep a pooled 3D
 * audio source updated and return it on destroy.
 */
using DG.Tweening;
using UnityEngine;

public class ObjetoPaloBola : MonoBehaviour
{
    protected PaloData _data;
    protected int _ordenParent;
    [HideInInspector]
    public AudioSource audioSource;
    private GameObject bola;
    private bool _isClone;

    public int Orden { get { return _ordenParent; } }
    public float Z { get { return _data.posZ; } }
    public float GlobalZ { get { return ((Orden - 1) * 2) + Z - 3.55f; } }

    public PaloData Data { get { return _data; } }

    public void OnDestroy()
    {
        if (audioSource != null)
        {
            // Puts back the rolloff and distances that Init may have changed before the source
            // returns to the pool.
            audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            audioSource.minDistance = 5;
            audioSource.maxDistance = 50;
            SoundManager.returnAudioSource(audioSource);
            audioSource = null;
        }
    }

    public virtual void Init(PaloData data, int orderParent, bool isClone = false)
    {
        _data = data;
        _isClone = isClone;
        _ordenParent = orderParent;

        name = _data.name;
        // Clones take no audio source, and a source that is already present is kept rather than
        // replaced.
        if (audioSource == null && !_isClone)
        {
            audioSource = SoundManager.getAudioSource3D();
            audioSource.clip = SoundManager.SonidosObjetos.getAudioIfExists(_data.audioClipKey);
            audioSource.loop = _data.audioLoop;
            // Playback and the linear 10 to 25 rolloff are applied only when the key yields a
            // clip; otherwise the source stays silent with its pooled settings.
            if (audioSource.clip != null)
            {
                audioSource.Play();
                audioSource.minDistance = 10;
                audioSource.maxDistance = 25;
                audioSource.rolloffMode = AudioRolloffMode.Linear;
            }
        }

        // The rotation enum value is used directly as the z angle in degrees.
        transform.localRotation = Quaternion.Euler(0, 0, (int)_data.rotation);

        Vector3 pos = new Vector3();
        Vector3 scale = Vector3.one;

        // E.g. posZ 1 gives depthFactor 0.5, so y = -6.5, x = ±5.45 and scale 0.9.
        float depthFactor = (2F - _data.posZ) / 2f;

        pos.y = -(3 + (6 * depthFactor) + depthFactor*1);

        pos.x = 2.6f + (5.7f * depthFactor);

        if (_data.posX < 0) pos.x = pos.x * -1;
        if (_data.posX == 0) pos.x = 0;

        pos.z = -2;


        // Swaps or negates the x and y offset to match the rotation; a value outside these four
        // leaves localPosition unset.
        if (_data.rotation == BotonData.ROT_POS.NONE)
            transform.localPosition = pos;
        else if (_data.rotation == BotonData.ROT_POS.DERECHA)
            transform.localPosition = new Vector3(-pos.y, pos.x, pos.z);
        else if (_data.rotation == BotonData.ROT_POS.IZQUIERDA)
            transform.localPosition = new Vector3(pos.y, pos.x, pos.z);
        else if (_data.rotation == BotonData.ROT_POS.BOCABAJO)
            transform.localPosition = new Vector3(pos.x, -pos.y, pos.z);

        gameObject.AddComponent<BoxCollider2D>();
        gameObject.GetComponent<BoxCollider2D>().isTrigger = true;

        scale.x = scale.y = scale.z = 0.4f + (depthFactor * 1f);
        transform.localScale = scale;

        gameObject.AddComponent<SpriteRenderer>();

        // palo_bola2 is set only as the starting sprite here and in Reset; every later state
        // change switches to palo_bola.
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola2");
        // Poles farther back (higher posZ, lower depthFactor) get a higher base sorting order;
        // LateUpdate overwrites this value every frame.
        GetComponent<SpriteRenderer>().sortingOrder = (int)((1f - depthFactor) * 10f);

        // The ball is a child placed 4.7 local units up, so it follows the pole's rotation and
        // scale.
        bola = GameObject.Instantiate(Escenario.instance.prefabBola, transform);
        bola.transform.localPosition = new Vector3(0, 4.7f, 0);
        // A saved status overrides the data's activo flag; an active ball that has not been picked
        // gets the sound event and the palo_bola sprite.
        if (Escenario.instance.objectsStatus.ContainsKey(name))
        {
            _data.activo = Escenario.instance.objectsStatus[name];
            if (_data.activo && !_data.recogido)
            {
                SoundManager.OnBola(0, this);
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");
            }
        }
        // Picked and inactive balls are hidden; an active, unpicked ball keeps the active state
        // the prefab gave it.
        if (_data.recogido)
        {
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");
            bola.SetActive(false);
        }
        else if (!_data.activo)
        {
            bola.SetActive(false);
        }
    }

    /// <summary>
    /// Repeats Init's status logic from the starting sprite. Unlike Init, it then forces the ball
    /// visible when it is active and unpicked, so a ball hidden earlier reappears.
    /// </summary>
    public virtual void Reset()
    {
        GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola2");

        if (Escenario.instance.objectsStatus.ContainsKey(name))
        {
            _data.activo = Escenario.instance.objectsStatus[name];
            if (_data.activo && !_data.recogido)
            {
                SoundManager.OnBola(0, this);
                GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");
            }
        }
        if (_data.recogido)
        {
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");
            bola.SetActive(false);
        }
        else if (!_data.activo)
        {
            bola.SetActive(false);
        }

        if (!_data.recogido && _data.activo)
        {
            bola.SetActive(true);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Bounds renderedBound = GetBounds();
        Vector3 footPos = renderedBound.center;
        // The foot point sits 0.2 units above the bottom of the bounds; LateUpdate uses the same
        // point for sorting.
        footPos.y -= (renderedBound.extents.y - 0.2f);
        Gizmos.DrawSphere(footPos, 0.1f);

        if (GetComponent<Renderer>() != null)
        {
            Gizmos.DrawWireCube(renderedBound.center, renderedBound.size);
        }
    }

    public virtual Bounds GetBounds()
    {
        // Needs the SpriteRenderer that Init adds; the center's z is then fixed at 0.1.
        Bounds boundsTemp = GetComponent<Renderer>().bounds;
        Vector3 centerCopy = boundsTemp.center;
        centerCopy.z = 0.1f;

        boundsTemp.center = centerCopy;

        return boundsTemp;
    }

    public void TurnOnObject(string targetName)
    {
        // These three methods act only when targetName equals this object's name and the flags
        // allow the change, so repeated or mismatched calls do nothing.
        if (targetName == name && !_data.activo && !_data.recogido)
        {
            if (bola != null) bola.SetActive(true);
            _data.activo = true;
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");
            SoundManager.OnBola(0, this);
        }
    }

    public void TurnOffObject(string targetName)
    {
        if (targetName == name && _data.activo && !_data.recogido)
        {
            if (bola != null) bola.SetActive(false);
            _data.activo = false;
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");
            SoundManager.OnBola(1, this);
        }
    }

    public void PickBall(string targetName)
    {
        if (targetName == name && _data.activo && !_data.recogido)
        {
            // Clearing activo while setting recogido makes later TurnOnObject, TurnOffObject and
            // PickBall calls do nothing, since all three require recogido to be false.
            _data.recogido = true;
            _data.activo = false;
            bola.SetActive(false);
            SoundManager.OnBola(2, this);
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/palo_bola");

            MainController.instance.interfaceJuego.AddBola();

            // The matching clones are told to pick their ball only when the scenario has a loop
            // object that carries a LevelLoopController.
            if (Escenario.instance.escenarioLoop != null && Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>())
            {
                Escenario.instance.escenarioLoop.GetComponent<LevelLoopController>().PickBallClones(targetName);
            }
        }
    }

    void LateUpdate()
    {
        if (Escenario.instance.Paused) return;

        Bounds personajeBounds = Escenario.instance.personaja.GetFeetBounds();

        Bounds renderedBoundBall = GetBounds();

        Vector3 boundsPersonajeScreen = Camera.main.WorldToScreenPoint(personajeBounds.center);


        Vector3 footPos = renderedBoundBall.center;
        footPos.y -= (renderedBoundBall.extents.y - 0.2f);

        Vector3 boundBallFootScreen = Camera.main.WorldToScreenPoint(footPos);

        // Screen y grows upward, so a foot point lower on screen than the character's feet puts
        // the pole in front, with order 110 for both sprites.
        if (boundBallFootScreen.y < boundsPersonajeScreen.y)
        {
            GetComponent<SpriteRenderer>().sortingOrder = 110;
            bola.GetComponent<SpriteRenderer>().sortingOrder = 110;
        }
        else
        {
            // modulo is the depth distance between the character and this pole; only PALO_39 uses
            // it, dropping from order 1 to 0 when the distance exceeds 3.
            float modulo = Mathf.Abs(Escenario.instance.personaja.z - GlobalZ);
            // These named poles stay at order 1 behind the character, where the others use 0.
            if (name == "PALO_39" || name == "PALO_r119" || name == "PALO_r106" || name == "PALO_r110" || name == "PALO_PUZZLE_TELE")
            {
                GetComponent<SpriteRenderer>().sortingOrder = 1;
                bola.GetComponent<SpriteRenderer>().sortingOrder = 1;
                if (name == "PALO_39" && modulo > 3)
                {
                    GetComponent<SpriteRenderer>().sortingOrder = 0;
                    bola.GetComponent<SpriteRenderer>().sortingOrder = 0;
                }
            }
            else
            {
                GetComponent<SpriteRenderer>().sortingOrder = 0;
                bola.GetComponent<SpriteRenderer>().sortingOrder = 0;
            }

        }
    }

    void Update()
    {
        if (Escenario.instance.Paused) return;

        // Clones hold no source and skip the update; the implicit bool check on audioSource also
        // skips a destroyed source.
        if (audioSource && !_isClone)
        {
            SoundManager.Update3DSound(audioSource, _data.posX, GlobalZ);
        }
    }
}
