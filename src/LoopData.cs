/// <summary>
/// State of the looping level. Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class LoopData
{
    public bool inactive = false;
    public int ballsPicked = 0;
    public int fragmentsPicked = 0;
    public bool bola1 = false;
    public bool bola2 = false;
    public bool bola3 = false;
}
