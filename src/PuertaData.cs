using UnityEngine;

/// <summary>
/// The door of a background. Required for Unity to serialize this class's public fields.
/// </summary>
[System.Serializable]
public class PuertaData
{
    public enum CIERRE
    {
        LADOS,
        ARRIBA,
        ESCALA,
        ROTACION
    }

    public string name;
    public float posZ;
    public float posX;
    public bool cerrada = true;
    public bool abriertaPrimeraVez = false;
    public CIERRE cierre;
    public string[] triggerOn = new string[0];
    public string[] triggerOff = new string[0];
    public string audioClipKey = "";
    public bool audioLoop = false;
    public string spriteNormal = "";
    public string spriteNormalDos = "";
    // A zero vector means no override.
    public Vector3 lposvector;
    public Vector3 lscalvector;
    public string puzzleAsociado = "";
}
