/// <summary>
/// A pole holding a ball. Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class PaloData
{
    public string name;
    public float posZ;
    public float posX;
    public BotonData.ROT_POS rotation = BotonData.ROT_POS.NORMAL;
    public string audioClipKey = "";
    public bool audioLoop = false;
    public bool activo = false;
    public bool recogido = false;
}
