using DG.Tweening;
using UnityEngine;

/// <summary>
/// Teleport entrance. Chooses an exit id from extraData and sends the character there; id 0 means
/// no exit was found.
/// </summary>
public class ObjetoEntradaTeletransporte : ObjetoBoton
{
    public bool dentro;

    public override void Init(BotonData data, int orderParent)
    {
        base.Init(data, orderParent);
        dentro = false;
    }

    public override void PulsaBoton(bool force = false)
    {
        // dentro blocks repeat presses until DesPulsaBoton clears it.
        if (dentro)
        {
            return;
        }
        dentro = true;
        Debug.Log("ENTRA ENTRADA TELETRANSPORTE");
        Escenario.instance.personaja.DisableButtons();
        int num = 0;
        bool flag = false;
        JSONObject jSONObject = new JSONObject(_data.extraData);
        if (jSONObject != null && jSONObject.HasField("tipo"))
        {
            // "sencillo" uses a fixed id_salida; any other tipo checks a list of destinations.
            if (jSONObject.GetField("tipo").str == "sencillo")
            {
                num = (int)jSONObject.GetField("id_salida").i;
                if (jSONObject.HasField("lento"))
                {
                    flag = jSONObject.GetField("lento").b;
                }
            }
            else
            {
                JSONObject field = jSONObject.GetField("destinos");
                if (field != null && field.IsArray)
                {
                    Debug.Log("Es ARRAY");
                    // First destination whose conditions all hold wins; later ones are not
                    // checked.
                    for (int i = 0; i < field.Count; i++)
                    {
                        bool flag2 = true;
                        JSONObject field2 = field[i].GetField("condicionesOn");
                        int j;
                        // A destination without condicionesOn, or without condicionesOff, is
                        // always skipped, even if the other list passes.
                        if ((bool)field2)
                        {
                            for (j = 0; j < field2.Count; j++)
                            {
                                // A key missing from objectsStatus counts as false: it fails
                                // condicionesOn and passes condicionesOff.
                                if (!Escenario.instance.objectsStatus.ContainsKey(field2[j].str) || !Escenario.instance.objectsStatus[field2[j].str])
                                {
                                    flag2 = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            flag2 = false;
                        }
                        if (!flag2)
                        {
                            continue;
                        }
                        JSONObject field3 = field[i].GetField("condicionesOff");
                        if ((bool)field3)
                        {
                            for (int k = 0; k < field3.Count; k++)
                            {
                                if (Escenario.instance.objectsStatus.ContainsKey(field3[k].str) && Escenario.instance.objectsStatus[field3[k].str])
                                {
                                    flag2 = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            flag2 = false;
                        }
                        if (!flag2)
                        {
                            continue;
                        }
                        if (flag2)
                        {
                            num = (int)field[i].GetField("id_salida").i;
                            break;
                        }
                    }
                }
            }
        }
        if (num != 0)
        {
            Debug.LogWarning("[ SALIDA ENCONTRADA -> ] [" + num + "]");
            Escenario.instance.GotoObjetoSalidaTeletransporte(num, flag);
        }
        else
        {
            // No exit found: buttons come back so the player is not left locked.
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
        if (base.GetComponent<Renderer>() != null)
        {
            Gizmos.DrawWireCube(bounds.center, bounds.size);
        }
    }
}
