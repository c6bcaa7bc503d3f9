/*
 * A light switch button with its own ON/OFF state, mirrored from _data.pulsado. A press is guarded
 * by dentro until release, and it runs the base press when off and the base release when on.
 * ChangeButtonState flips the switch directly when the target matches this object's name. Flipping
 * updates the sprite, the scene's object state and any door or group triggers the switch drives.
 */
using DG.Tweening;
using UnityEngine;

public class ObjetoInterruptorLuz : ObjetoBoton
{
    public enum STATUS
    {
        ON,
        OFF
    }

    /// <summary>
    /// Set from _data.pulsado in Init and kept in step with it by ChangeButtonState.
    /// </summary>
    private STATUS status;

    public bool dentro;

    public override void Init(BotonData data, int orderParent)
    {
        base.Init(data, orderParent);
        if (_data.pulsado)
        {
            status = STATUS.ON;
        }
        else
        {
            status = STATUS.OFF;
        }
        dentro = false;
    }

    public override void PulsaBoton(bool force = false)
    {
        if (dentro)
        {
            return;
        }
        dentro = true;
        // The branch follows _data.pulsado, not status, and status is assigned before the base
        // call runs.
        if (!_data.pulsado)
        {
            status = STATUS.ON;
            base.PulsaBoton();
        }
        else
        {
            status = STATUS.OFF;
            // This calls the base release directly, because this class's own DesPulsaBoton only
            // clears dentro.
            base.DesPulsaBoton();
        }
    }

    public void ChangeButtonState(string target)
    {
        // The check uses the GameObject name, while the triggers below send _data.name as the
        // sender.
        if (!(target == name))
        {
            return;
        }
        // Turning on loads the pressed sprite and sends every TRIGGER_PUERTA or TRIGGER_GROUP
        // action with status true. Other action types are ignored here.
        if (status == STATUS.OFF)
        {
            status = STATUS.ON;
            _data.pulsado = true;
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spritePulsado);
            Escenario.instance.SetObjectState(name, true);
            if (_data.actions.Length > 0)
            {
                for (int i = 0; i < _data.actions.Length; i++)
                {
                    if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_PUERTA)
                    {
                        Escenario.instance.SetTriggerPuerta(_data.actions[i].target, status: true, _data.name);
                    }
                    else if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER_GROUP)
                    {
                        Escenario.instance.SetTriggerGroup(_data.groupId, status: true, _data.name);
                    }
                }
            }
        }
        else
        {
            // This mirrors the branch above, using status false and the normal sprite.
            status = STATUS.OFF;
            _data.pulsado = false;
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
            Escenario.instance.SetObjectState(name, false);
            if (_data.actions.Length > 0)
            {
                for (int j = 0; j < _data.actions.Length; j++)
                {
                    if (_data.actions[j].type == ActionData.ACTION_TYPE.TRIGGER_PUERTA)
                    {
                        Escenario.instance.SetTriggerPuerta(_data.actions[j].target, status: false, _data.name);
                    }
                    else if (_data.actions[j].type == ActionData.ACTION_TYPE.TRIGGER_GROUP)
                    {
                        Escenario.instance.SetTriggerGroup(_data.groupId, status: false, _data.name);
                    }
                }
            }
        }
    }

    public override void DesPulsaBoton()
    {
        // This only re-arms the press guard and leaves the on/off state unchanged.
        dentro = false;
    }

    public override void DesPulsaInvoke()
    {
        base.DesPulsaInvoke();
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

    public override Bounds GetBounds()
    {
        return base.GetBounds();
    }

    public override void TurnOnObject(string objName)
    {
        base.TurnOnObject(objName);
    }

    public override void TurnOffObject(string objName)
    {
        base.TurnOffObject(objName);
    }
}
