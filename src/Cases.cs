/// <summary>
/// Puzzle moments passed to SoundManager.OnPuzzle, under the names PuzzleLightsOut uses for
/// SoundManager.TipoEventosPuzzle.
/// </summary>
public static class Cases
{
    public const int COMENZAR_PUZZLE = SoundManager.TipoEventosPuzzle.Puzzle_2_Entrar;
    public const int SALIR_PUZZLE = SoundManager.TipoEventosPuzzle.Puzzle_Salir;
    public const int PUZZLE_RESUELTO = SoundManager.TipoEventosPuzzle.Puzzle_Resuelto;
    public const int PONER_BOLA = SoundManager.TipoEventosPuzzle.Bola_Colocada;
}
