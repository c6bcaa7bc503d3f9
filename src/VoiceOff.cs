/// <summary>
/// Voice lines passed to SoundManager.PlayVoiceOff (voice numbers start at 1).
/// </summary>
public static class VoiceOff
{
    public const int PUZZLE_TIP_NECESITAS_BOLAS = 7;
    public const int PUZZLE_TIP_MOVER_BOLAS = 8;
    public const int PUZZLE_OK_0 = 9;
}
