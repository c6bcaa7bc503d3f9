/*
 * Places a looping 3D ambient sound in the scene from SoundZoneData. Init takes a pooled source,
 * gives it linear rolloff when a clip exists, and places and scales the object from posZ and posX.
 * Update passes GlobalZ to SoundManager each frame, and OnDestroy resets the source before
 * returning it.
 */
using UnityEngine;

public class ObjetoSoundZone : MonoBehaviour
{
    protected SoundZoneData _data;
    protected int _ordenParent;

    [HideInInspector]
    public AudioSource audioSource;

    public int Orden { get { return _ordenParent; } }

    public float Z { get { return _data.posZ; } }

    public float GlobalZ
    {
        get
        {
            // Each parent order step adds 2; e.g. Orden 2 and Z 0 give initZ -0.46, and the offset
            // -1 becomes -0.65, for a total of -1.11.
            float initZ = ((Orden - 1) * 2) - 2.46f;

            float zElementCustom = (Z - 1);

            // Offsets between 0.7 and 7 are left as they are; the other ranges are nudged up or
            // down by a fraction of their size.
            if (zElementCustom < 0)
                zElementCustom += 0.35f * Mathf.Abs(zElementCustom);
            else if (zElementCustom > 0 && zElementCustom <= (3.5f / 5))
                zElementCustom -= 0.1f * Mathf.Abs(zElementCustom);
            else if (zElementCustom > (3.5f * 2))
                zElementCustom += 0.1f * Mathf.Abs(zElementCustom);


            return initZ + zElementCustom;
        }
    }

    public SoundZoneData Data { get { return _data; } }

    public virtual void Init(SoundZoneData data, int orderParent)
    {
        _data = data;
        _ordenParent = orderParent;
        name = _data.name;

        audioSource = SoundManager.getAudioSource3D();
        audioSource.clip = SoundManager.SonidosObjetos.getAudioIfExists(_data.audioClipKey);
        audioSource.loop = _data.audioLoop;
        audioSource.name = Data.name.ToString();

        if(audioSource.clip != null)
        {
            audioSource.Play();

            // Linear rolloff from 3.7 to 8 units, or to 16 units for one named zone.
            audioSource.minDistance = 3.7f;
            if(_data.name == "caras_23_murmullo")
            {
                audioSource.maxDistance = 16f;
            }
            else
            {
                audioSource.maxDistance = 8f;
            }
            audioSource.rolloffMode = AudioRolloffMode.Linear;
        }

        Vector3 nPosition = new Vector3();

        // posZ 0 gives relacion 1, placing the object at y -10 and |x| 8.3 with scale 1.4; posZ 2
        // gives y -3, |x| 2.6 and scale 0.4.
        float relacion = (2.0f - _data.posZ) / 2f;
        nPosition.y = -(3.0f + (6.0f * relacion) + (relacion * 1.0f));
        nPosition.x = 2.6f + (5.7f * relacion);
        // The sign of posX picks the side, and posX 0 centers the object.
        if (_data.posX < 0) nPosition.x *= -1;
        if (_data.posX == 0) nPosition.x = 0;
        nPosition.z = -1;
        GetComponent<Transform>().localPosition = nPosition;

        Vector3 nscal = Vector3.one;
        nscal.x = nscal.y = nscal.z = 0.4f + (relacion * 1.0f);
        GetComponent<Transform>().localScale = nscal;
    }

    public virtual void Reset()
    {

    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;

        Gizmos.DrawSphere(GetComponent<Transform>().position, 1f);
    }

    private void Update()
    {
        if (Escenario.instance.Paused) return;

        if (audioSource)
        {
            SoundManager.Update3DSound(audioSource, _data.posX, GlobalZ);
        }
    }

    private void OnDestroy()
    {
        if (audioSource != null)
        {
            // Restores the defaults before pooling, so the next user does not inherit this zone's
            // linear 3.7 to 8 range.
            audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            audioSource.minDistance = 5f;
            audioSource.maxDistance = 50f;
            SoundManager.returnAudioSource(audioSource);
            audioSource = null;
        }
    }
}
