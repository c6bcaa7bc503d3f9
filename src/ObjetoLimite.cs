/*
 * Places a boundary marker under its scenario parent, setting its position and scale from depth.
 * It exposes the data's depth, its rotation relative to the parent, its facing and its actions to
 * other code. Init must run before any property or GetBounds, because they all read the stored
 * data. GetBounds builds a fixed-size box around the world position, shifted up or down by the
 * facing, and OnDrawGizmos draws it in the editor.
 */
using DG.Tweening;
using UnityEngine;

public class ObjetoLimite : MonoBehaviour
{
    private LimiteData _data;
    private int _ordenParent;

    public int Orden { get { return _ordenParent; } }
    public float Z { get { return _data.posZ; } }
    /// <summary>
    /// Each parent order step adds 2 units: order 1 with posZ 1 gives 0 + 1 - 0.5 = 0.5, and order
    /// 2 with the same posZ gives 2.5.
    /// </summary>
    public float GlobalZ { get { return ((Orden - 1) * 2) + Z - 0.5f; } }

    public BotonData.ROT_POS Rotacion
    {
        get
        {
            BotonData.ROT_POS rotacionParent = GetComponentInParent<FondoEscenario>().Rotacion;
            // Subtracts the parent's rotation from this boundary's own, treating the enum values
            // as degrees as the wrap at 360 requires; e.g. parent 90 and own 0 gives 270, while
            // parent 0 and own 90 gives 450, wrapped to 90.
            float rotacionActual = (360 - (int)rotacionParent) + (int)_data.rotacion;
            if (rotacionActual >= 360) rotacionActual -= 360;
            return (BotonData.ROT_POS)rotacionActual;
        }
    }

    public Personaja.POSICION Sentido
    {
        get
        {
            // The ESPALDAS check casts the character facing into the boundary's own enum, so it
            // matches by underlying value; DETRAS maps to FRENTE and any other value to NONE.
            if (_data.sentido == (LimiteData.SENTIDO)Personaja.POSICION.ESPALDAS) return Personaja.POSICION.ESPALDAS;
            else if (_data.sentido == LimiteData.SENTIDO.DETRAS) return Personaja.POSICION.FRENTE;
            else return Personaja.POSICION.NONE;
        }
    }

    public ActionData[] Actions
    {
        get
        {
            return _data.actions;
        }
    }

    public void Init(LimiteData data, int orderParent)
    {
        _data = data;
        _ordenParent = orderParent;

        Vector3 pos = new Vector3();
        Vector3 scale = Vector3.one;

        // posZ 2 gives depthFactor 0 and posZ 0 gives depthFactor 1; y then runs from -3 to -10 and scale from
        // 0.4 to 1.4.
        float depthFactor = (2f - _data.posZ) / 2f;

        pos.y = -(3 + (6 * depthFactor) + depthFactor * 1);
        pos.x = 0;
        pos.z = -1;

        // Swaps or negates the x and y offset so the marker sits on the side that matches its
        // rotation; a rotation outside these four leaves localPosition as it was.
        if (_data.rotacion == BotonData.ROT_POS.NONE)
            transform.localPosition = pos;
        else if (_data.rotacion == BotonData.ROT_POS.DERECHA)
            transform.localPosition = new Vector3(- pos.y, pos.x, pos.z);
        else if (_data.rotacion == BotonData.ROT_POS.IZQUIERDA)
            transform.localPosition = new Vector3(pos.y, pos.x, pos.z);
        else if (_data.rotacion == BotonData.ROT_POS.BOCABAJO)
            transform.localPosition = new Vector3(pos.x, - pos.y, pos.z);

        scale.x = scale.y = scale.z = 0.4f + (depthFactor * 1f);
        transform.localScale = scale;

        // The renderer gets no sprite, so the object draws nothing, but its presence lets
        // OnDrawGizmos draw the wire box.
        gameObject.AddComponent<SpriteRenderer>().sprite = null;



    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Bounds renderedBound = GetBounds();
        Gizmos.DrawSphere(renderedBound.center, 0.1f);

        if (GetComponent<Renderer>() != null)
        {
            Gizmos.DrawWireCube(renderedBound.center, renderedBound.size);
        }
    }

    public Bounds GetBounds()
    {
        var center = transform.position;
        // The box ignores the transform's scale: z is fixed at 0.1 and the size at 2 x 1.5 x 0.5,
        // and only the y of the center moves with the facing.
        center.z = 0.1f;
        var size = new Vector3(2f, 1.5f, 0.5f);

        if (_data.sentido == (LimiteData.SENTIDO)Personaja.POSICION.ESPALDAS) center.y += 0.5f;
        else if (_data.sentido == LimiteData.SENTIDO.DETRAS) center.y -= 0.5f;

        return new Bounds(center, size);
    }

    public LimiteData GetData()
    {
        return _data;
    }


}
