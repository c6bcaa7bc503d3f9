/// <summary>
/// An area that plays a sound near the player. Required for Unity to serialize this class's
/// public fields.
/// </summary>
[System.Serializable]
public class SoundZoneData
{
    public string name;
    public float posZ;
    public float posX;
    public string audioClipKey = "";
    public bool audioLoop = false;
}
