/// <summary>
/// Serializable data for a named trigger: condition strings, actions, and flags starting
/// untriggered and active.
/// </summary>
[System.Serializable]
public class TriggerData
{
    public string name;
    public string[] conditions;
    public string[] conditionsOff;
    public ActionData[] actions;
    public bool triggered = false;
    public bool active = true;
}
