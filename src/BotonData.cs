/// <summary>
/// One object on a background (button, tile, note, switch, teleport, fragment), as stored in the
/// level file. Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class BotonData
{
    /// <summary>
    /// Rotations in degrees: the code casts angles to this enum and back. NONE is the unrotated
    /// placement (same value as NORMAL); NINGUNA means "not a right angle".
    /// </summary>
    public enum ROT_POS
    {
        NORMAL = 0,
        IZQUIERDA = 90,
        BOCABAJO = 180,
        DERECHA = 270,
        NONE = 0,
        NINGUNA = -1
    }

    public enum TIPO
    {
        BOTON,
        NOTA_MUSICA,
        INTERRUPTOR,
        LOSETA,
        INTERRUPTOR_LUZ,
        ENTRADA_TELETRANSPORTE,
        SALIDA_TELETRANSPORTE,
        FRAGMENTO,
        SIMPLE,
        INSTANT
    }

    public string name;
    public TIPO tipo;
    public float posZ;
    public float posX;
    public bool pulsado = false;
    public bool inactive = false;
    public ROT_POS baseRotationZ = ROT_POS.NORMAL;
    public string extraData = "";
    public string audioClipKey = "";
    public bool audioLoop = false;
    public string spriteNormal = "";
    public string spritePulsado = "";
    public bool sombraAnimada = false;
    public ActionData[] actions = new ActionData[0];
    public float hitOffsetY = 0f;
    public float heightMultiplier = 1f;
    public string groupId = "";
}
