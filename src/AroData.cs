/// <summary>
/// A rotating ring. Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class AroData
{
    public string name;
    public float rot = 0f;
    public bool inactive = false;
    public bool isNormal = false;
    public ActionData[] actions = new ActionData[0];
}
