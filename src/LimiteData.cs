/// <summary>
/// An invisible boundary marker. Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class LimiteData
{
    /// <summary>
    /// DELANTE keeps the value of Personaja.POSICION.ESPALDAS (1): the code compares them through
    /// a cast. NINGUNO (any other value) means the marker stops no direction.
    /// </summary>
    public enum SENTIDO
    {
        NINGUNO = 0,
        DELANTE = 1,
        DETRAS = 2
    }

    public float posZ;
    public BotonData.ROT_POS rotacion = BotonData.ROT_POS.NONE;
    public SENTIDO sentido = SENTIDO.NINGUNO;
    public ActionData[] actions = new ActionData[0];
}
