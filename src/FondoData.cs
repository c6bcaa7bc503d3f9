/// <summary>
/// One background (level piece) of the level file Levels/dataf.
/// Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class FondoData
{
    /// <summary>
    /// Same underlying values as BotonData.ROT_POS (degrees); the code casts one into the other.
    /// </summary>
    public enum ROT_POS
    {
        NORMAL = 0,
        IZQUIERDA = 90,
        BOCABAJO = 180,
        DERECHA = 270,
        NINGUNA = -1
    }

    public enum HALL_RESONANCE
    {
        open,
        closed
    }

    public string id;
    public ROT_POS rotation = ROT_POS.NORMAL;
    public HALL_RESONANCE resonance = HALL_RESONANCE.open;
    public BotonData[] objetos = new BotonData[0];
    public PuertaData[] puerta = new PuertaData[0];
    public LimiteData[] limites = new LimiteData[0];
    public PaloData[] palos = new PaloData[0];
    public TripleTriggerData[] tripleTrigger = new TripleTriggerData[0];
    public MusicTriggerData[] musicTrigger = new MusicTriggerData[0];
    public SoundZoneData[] soundZones = new SoundZoneData[0];
    public AroData[] aroDatas = new AroData[0];
    public LoopData[] loopData = new LoopData[0];
    public TriggerData[] triggers = new TriggerData[0];
}
