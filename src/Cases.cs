/// <summary>
/// Puzzle moments passed to SoundManager.OnPuzzle; the values are the ints its switch handles.
/// </summary>
public static class Cases
{
    public const int COMENZAR_PUZZLE = 0;
    public const int SALIR_PUZZLE = 1;
    public const int PUZZLE_RESUELTO = 2;
    public const int PONER_BOLA = 4;
}
