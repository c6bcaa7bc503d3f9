/*
 * Teleport exit that overrides press, release and on/off handling as empty methods, so the button
 * reacts to none of them. Its behaviour is PlayGotita, which plays the BASE_SALIR animator state
 * and teleport sound 1, plus an editor gizmo for its bounds.
 */
using DG.Tweening;
using UnityEngine;

public class ObjetoSalidaTeletransporte : ObjetoBoton
{
    public enum STATUS { ON, OFF };

    public override void Init(BotonData data, int orderParent)
    {
        base.Init(data, orderParent);
    }

    public override void PulsaBoton(bool force = false)
    {
    }

    public override void DesPulsaBoton()
    {
    }

    public override void DesPulsaInvoke()
    {
    }

    public override void Reset()
    {
        base.Reset();
    }

    public void PlayGotita()
    {
        GetComponent<Animator>().Play("BASE_SALIR");
        SoundManager.OnTeletransporte(1);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Bounds bound = GetBounds();

        Gizmos.DrawSphere(bound.center, 0.1f);
        // The box is drawn only when a Renderer exists; the center sphere is always drawn.
        if (GetComponent<Renderer>() != null)
        {
            Gizmos.DrawWireCube(bound.center, bound.size);
        }
    }

    public override Bounds GetBounds()
    {
        return base.GetBounds();
    }

    public override void TurnOnObject(string objName)
    {

    }

    public override void TurnOffObject(string objName)
    {

    }
}
