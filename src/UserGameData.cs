using BrireTec.Serialization;

/// <summary>
/// The player's progress (dataugd.json). Required for Unity to serialize this class's public
/// fields.
/// </summary>
[System.Serializable]
public class UserGameData
{
    /// <summary>
    /// Switch and trigger states by name; a concrete class so JsonUtility can save it.
    /// </summary>
    [System.Serializable]
    public class ObjectsStatusDictionary : SerializableDictionaryBase<string, bool> { }

    // The new-game start position of the character.
    public const float START_Z = 0.2f;

    public float lastZ = START_Z;
    public float rotation = 0f;
    public int recuerdos = 0;
    public int balls = 0;
    public bool allBalls = false;
    public bool tutoAndar = false;
    public bool tutoSalto = false;
    public bool tutoLados = false;
    public bool tutoGiro = false;
    public ObjectsStatusDictionary objectsStatus = new ObjectsStatusDictionary();

    /// <summary>
    /// Back to the new-game state; objectsStatus is cleared in place.
    /// </summary>
    public void ResetGame()
    {
        lastZ = START_Z;
        rotation = 0f;
        recuerdos = 0;
        balls = 0;
        allBalls = false;
        tutoAndar = false;
        tutoSalto = false;
        tutoLados = false;
        tutoGiro = false;
        if (objectsStatus == null) objectsStatus = new ObjectsStatusDictionary();
        objectsStatus.Clear();
    }
}
