/// <summary>
/// One puzzle of the level file Levels/datap.
/// Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class PuzzleData
{
    public enum TYPE
    {
        ROTATION,
        UNRAVEL,
        CONNECT_LINES,
        LIGHTS_OUT,
        STOP_AT_TIME,
        ROTATE_BALL,
        PUERTA
    }

    public string id;
    public TYPE type;
    public bool solved = false;
    public bool solved1 = false;
    public bool solved2 = false;
    public string pos1Off = "";
    public string pos1On = "";
    public string pos2Off = "";
    public string pos2On = "";
    public int ballsPositioned = 0;
    public int requiredBalls = 0;
    public string puertaAsociada = "";
}
