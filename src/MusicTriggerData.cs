/// <summary>
/// A trigger fired by playing its note buttons in order. Required for Unity to serialize this
/// class's public fields.
/// </summary>
[System.Serializable]
public class MusicTriggerData
{
    public string name;
    public float posZ;
    public float posX;
    public string[] conditions = new string[0];
    public ActionData[] actions = new ActionData[0];
    public bool triggered = false;
}
