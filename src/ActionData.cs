/// <summary>
/// One action run by an object, limit or trigger. Required for Unity to serialize this class's
/// public fields.
/// </summary>
[System.Serializable]
public class ActionData
{
    /// <summary>
    /// The kind of action this record holds; the type field has no initializer, so a newly
    /// constructed action starts at the first member, TURN_ON.
    /// </summary>
    public enum ACTION_TYPE
    {
        TURN_ON,
        TURN_OFF,
        SET_INACTIVE,
        TRIGGER,
        CAN_MOVE_SIDES,
        CAN_MOVE_RIGHT,
        CAN_MOVE_LEFT,
        CAN_ROTATE_BOTH,
        CAN_ROTATE_LEFT,
        CAN_ROTATE_RIGHT,
        CHANGE_STATE,
        TURN_SCENERY,
        TRIGGER_TRIPLE,
        TRIGGER_MUSIC,
        PLAY_TRIGGER_MUSIC,
        TURN_ARO,
        PICK_FRAGMENTO_CLONES,
        PALOBOLA_ENABLED_CLONES,
        TRIGGER_PUERTA,
        TRIGGER_GROUP,
        PICK_FRAGMENT,
        CHECK_TUTORIAL,
        PLAY_OFF_VOICE,
        PICK_BALL,
        START_PUZZLE,
        ENTER_LOOP,
        EXIT_LOOP,
        END_LOOP,
        END_LETHE,
        END_MNEMOSYNE,
        TRIGGER_GOTO_PALO,
        TRIGGER_PUERTA_CARA
    }

    public enum REPEAT_TYPE
    {
        ONCE,
        ALWAYS
    }

    public ACTION_TYPE type;
    /// <summary>
    /// target and data start as empty strings rather than null, so a freshly constructed action
    /// holds text in both fields.
    /// </summary>
    public string target = "";
    public string data = "";
    /// <summary>
    /// A new action starts with repeat set to ONCE and triggered set to false.
    /// </summary>
    public REPEAT_TYPE repeat = REPEAT_TYPE.ONCE;
    public bool triggered = false;
}
