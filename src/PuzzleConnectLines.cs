/// <summary>
/// The CONNECT_LINES puzzle. No rules of its own are known; it only keeps its data (PuzzleBase).
/// </summary>
public class PuzzleConnectLines : PuzzleBase
{
}
