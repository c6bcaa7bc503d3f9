/// <summary>
/// The player's settings (datau.json). Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class UserData
{
    public string version = "";
    // "none" marks a first run: MainController then picks the language from the system.
    public string lang = "none";
    // 0 to 100; below 10 is muted.
    public int volume = 100;
    // A width of 0 means no resolution has been saved yet.
    public int screenWidth = 0;
    public int screenHeight = 0;
    public int refresh = 0;
}
