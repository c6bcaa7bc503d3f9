/// <summary>
/// A trigger that runs its actions once its three senders have triggered it (element of
/// FondoData.tripleTrigger). Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class TripleTriggerData
{
    public string name;
    // The three senders: names of the objects whose TRIGGER_TRIPLE action targets this name.
    public string trigger1 = "";
    public string trigger2 = "";
    public string trigger3 = "";
    public bool triggered1 = false;
    public bool triggered2 = false;
    public bool triggered3 = false;
    public ActionData[] actions = new ActionData[0];
}
