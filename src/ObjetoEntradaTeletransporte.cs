/*
 * A teleport entrance button. On press it reads the button's extraData JSON to choose an exit id,
 * then asks Escenario to move there, or gives input back if none is found. A tipo of sencillo
 * names the exit directly. Any other tipo walks the destinos array and takes the first entry whose
 * conditions match the scene's objectsStatus flags. The dentro flag blocks repeat presses until
 * DesPulsaBoton clears it.
 */
using DG.Tweening;
using UnityEngine;

public class ObjetoEntradaTeletransporte : ObjetoBoton
{
    /// <summary>
    /// Set on press, cleared by DesPulsaBoton, and reset to false in Init.
    /// </summary>
    public bool dentro;

    public override void Init(BotonData data, int orderParent)
    {
        base.Init(data, orderParent);
        dentro = false;
    }

    public override void PulsaBoton(bool force = false)
    {
        if (dentro)
        {
            return;
        }
        dentro = true;
        Debug.Log("ENTRA ENTRADA TELETRANSPORTE");
        // Input is locked before parsing. This method re-enables it only when no exit is found.
        Escenario.instance.personaja.DisableButtons();
        // An idSalida of 0 means no exit, so an id_salida of 0 in the data acts the same as no
        // match.
        int idSalida = 0;
        bool lento = false;
        JSONObject extra = new JSONObject(_data.extraData);
        if (extra != null && extra.HasField("tipo"))
        {
            if (extra.GetField("tipo").str == "sencillo")
            {
                idSalida = (int)extra.GetField("id_salida").i;
                if (extra.HasField("lento"))
                {
                    // lento is read only in the sencillo form, and the destinos path always passes
                    // false.
                    lento = extra.GetField("lento").b;
                }
            }
            else
            {
                JSONObject destinos = extra.GetField("destinos");
                if (destinos != null && destinos.IsArray)
                {
                    Debug.Log("Es ARRAY");
                    for (int i = 0; i < destinos.Count; i++)
                    {
                        bool cumple = true;
                        // An entry qualifies only if both condicionesOn and condicionesOff are
                        // present, every On key exists and is true, and no Off key is true. A list
                        // that is present but empty passes. Example: flags {A: true, B: false}
                        // with On [A] and Off [B] match.
                        JSONObject condicionesOn = destinos[i].GetField("condicionesOn");
                        int j;
                        if (condicionesOn)
                        {
                            for (j = 0; j < condicionesOn.Count; j++)
                            {
                                if (!Escenario.instance.objectsStatus.ContainsKey(condicionesOn[j].str) || !Escenario.instance.objectsStatus[condicionesOn[j].str])
                                {
                                    cumple = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            cumple = false;
                        }
                        if (!cumple)
                        {
                            continue;
                        }
                        JSONObject condicionesOff = destinos[i].GetField("condicionesOff");
                        if (condicionesOff)
                        {
                            for (int k = 0; k < condicionesOff.Count; k++)
                            {
                                if (Escenario.instance.objectsStatus.ContainsKey(condicionesOff[k].str) && Escenario.instance.objectsStatus[condicionesOff[k].str])
                                {
                                    cumple = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            cumple = false;
                        }
                        if (!cumple)
                        {
                            continue;
                        }
                        if (cumple)
                        {
                            idSalida = (int)destinos[i].GetField("id_salida").i;
                            break;
                        }
                    }
                }
            }
        }
        if (idSalida != 0)
        {
            Debug.LogWarning("[ SALIDA ENCONTRADA -> ] [" + idSalida + "]");
            Escenario.instance.GotoObjetoSalidaTeletransporte(idSalida, lento);
        }
        else
        {
            Escenario.instance.personaja.EnableButtons();
        }
    }

    public override void DesPulsaBoton()
    {
        if (dentro)
        {
            dentro = false;
        }
    }

    public override void Reset()
    {
        base.Reset();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Bounds bounds = GetBounds();
        Gizmos.DrawSphere(bounds.center, 0.1f);
        if (GetComponent<Renderer>() != null)
        {
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }
    }
}
