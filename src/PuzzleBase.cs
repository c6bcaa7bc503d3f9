using UnityEngine;

/// <summary>
/// Base of the puzzle components that Escenario adds when a limit starts a puzzle; Init keeps the
/// puzzle's data for the subclass.
/// </summary>
public class PuzzleBase : MonoBehaviour
{
    protected PuzzleData _data;

    public virtual void Init(PuzzleData data)
    {
        _data = data;
    }
}
