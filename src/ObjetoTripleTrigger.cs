using UnityEngine;

/// <summary>
/// A trigger on a background that runs its actions once its three senders (trigger1..3) have
/// each triggered it; which ones have is kept in triggered1..3 and saved with the level.
/// </summary>
public class ObjetoTripleTrigger : MonoBehaviour
{
    private TripleTriggerData _data;

    public void Init(TripleTriggerData data, int orderParent)
    {
        _data = data;
        // Escenario finds the trigger by this name.
        name = _data.name;
    }

    public void SetTrigger(string sender)
    {
        bool wasDone = IsDone();

        if (sender == _data.trigger1)
        {
            _data.triggered1 = true;
        }
        else if (sender == _data.trigger2)
        {
            _data.triggered2 = true;
        }
        else if (sender == _data.trigger3)
        {
            _data.triggered3 = true;
        }
        else
        {
            return;
        }

        // The actions run once, on the call that completes the three.
        if (wasDone || !IsDone()) return;

        for (int i = 0; i < _data.actions.Length; i++)
        {
            ActionData action = _data.actions[i];
            if (action.type == ActionData.ACTION_TYPE.TURN_ON)
            {
                Escenario.instance.SetObject(action.target, true);
            }
            else if (action.type == ActionData.ACTION_TYPE.TURN_OFF)
            {
                Escenario.instance.SetObject(action.target, false);
            }
            else if (action.type == ActionData.ACTION_TYPE.SET_INACTIVE)
            {
                Escenario.instance.SetObjectInactive(action.target);
            }
            else if (action.type == ActionData.ACTION_TYPE.TRIGGER)
            {
                Escenario.instance.SetTrigger(action.target, _data.name, true);
            }
        }
    }

    private bool IsDone()
    {
        return _data.triggered1 && _data.triggered2 && _data.triggered3;
    }
}
