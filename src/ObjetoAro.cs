/*
 * Drives one rotatable ring piece in a scene. Init loads its sprite from Resources by the data's
 * name, applies the stored rotation and, unless Escenario's object status marks it off, starts an
 * idle tween. Rotacion reads the transform's z angle as a quarter-turn orientation, and
 * SaveRotation writes that angle back into the AroData and reports it to Escenario as trigger
 * keys. Normal rings use their bare name as the key; other rings use their name plus the
 * orientation, which CheckTriggersBeforeRotation and ResetTriggers withdraw. Init must run first,
 * since most members read _data without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using BrireTec.Tweens;
using UnityEngine;
using UnityEngine.Events;

public class ObjetoAro : MonoBehaviour
{
    /// <summary>
    /// The same AroData instance passed to Init, so SaveRotation and TurnOffObject change the
    /// caller's object too.
    /// </summary>
    AroData _data;
    int _ordenParent;
    /// <summary>
    /// True while PlayAnimacion's tweens run; it stops a second call from stacking tweens and lets
    /// StopAnimacion do nothing when idle.
    /// </summary>
    bool _isAnimating;

    public string id_name
    {
        get { return _data != null ? _data.name : string.Empty; }
    }

    public bool Inactive
    {
        get { return _data != null && _data.inactive; }
    }

    public int Orden
    {
        get
        {
            return _ordenParent;
        }
    }

    public float Z
    {
        get { return 0f; }
    }

    /// <summary>
    /// Depth from the parent order in steps of 2, offset by -0.5: Orden 3 gives (3-1)*2 + 0 - 0.5 =
    /// 3.5.
    /// </summary>
    public float GlobalZ
    {
        get { return (Orden - 1) * 2f + Z - 0.5f; }
    }

    public BotonData.ROT_POS Rotacion
    {
        get
        {
            float angle;
            angle = this.GetComponent<Transform>().localRotation.eulerAngles.z;
            // Snaps the euler angle to the nearest quarter turn, e.g. 88.7 becomes 90 and 359
            // becomes 0 (a full turn is upright).
            angle = Mathf.RoundToInt(angle / 90) % 4 * 90;
            // localRotation.z is the quaternion component, not the angle; it is 0 when there is no
            // rotation about z, so that case is forced to upright.
            if (this.GetComponent<Transform>().localRotation.z == 0)
            {
                angle = 0;
            }
            angle = Mathf.Round(angle);
            if (angle == 0)
            {
                return BotonData.ROT_POS.NORMAL;
            }
            else if (angle == 90f)
            {
                return BotonData.ROT_POS.IZQUIERDA;
            }
            else if (angle == 270)
            {
                return BotonData.ROT_POS.DERECHA;
            }
            else if (angle == 180)
            {
                return BotonData.ROT_POS.BOCABAJO;
            }
            else
            {
                return BotonData.ROT_POS.NINGUNA;
            }
        }
    }

    /// <summary>
    /// Stores the current orientation in _data.rot, swapping 90 and 270 (an enum value of 90 is
    /// stored as 270), then publishes the ring's triggers.
    /// </summary>
    public void SaveRotation()
    {
        _data.rot = (int)this.Rotacion;

        if (_data.rot == 90f)
        {
            _data.rot = 270f;
        }
        else if (_data.rot == 270f)
        {
            _data.rot = 90f;
        }

        // Normal rings use their bare name as the key: true when upright, false otherwise, for
        // every TRIGGER action.
        if (_data.isNormal)
        {
            if ((int)this.Rotacion == 0)
            {
                if (_data.actions != null && _data.actions.Length > 0)
                {
                    for (int i = 0; i < _data.actions.Length; i++)
                    {
                        if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER)
                        {
                            Escenario.instance.SetTrigger(_data.actions[i].target, _data.name, true);
                        }
                    }
                }
            }
            else
            {
                if (_data.actions != null && _data.actions.Length > 0)
                {
                    for (int i = 0; i < _data.actions.Length; i++)
                    {
                        if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER)
                        {
                            Escenario.instance.SetTrigger(_data.actions[i].target, _data.name, false);
                        }
                    }
                }
            }
        }
        else
        {
            // Other rings only set their name-plus-orientation key, e.g. a ring named X lying
            // IZQUIERDA sets key XIZQUIERDA, and only on targets Escenario reports active;
            // clearing the previous orientation's key is left to ResetTriggers.
            if (_data.actions != null && _data.actions.Length > 0)
            {
                for (int i = 0; i < _data.actions.Length; i++)
                {
                    if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER)
                    {
                        if (Escenario.instance.GetTriggerData(_data.actions[i].target).active)
                        {
                            Escenario.instance.SetTrigger(_data.actions[i].target, _data.name + this.Rotacion.ToString(), true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Withdraws what SaveRotation set: non-normal rings clear all four orientation keys, normal
    /// rings set their name key false. Inactive rings keep their triggers as they are.
    /// </summary>
    public void CheckTriggersBeforeRotation()
    {
        if (Inactive)
        {
            return;
        }

        if (!_data.isNormal)
        {
            ResetTriggers();
        }
        else
        {
            if (_data.actions != null && _data.actions.Length > 0)
            {
                for (int i = 0; i < _data.actions.Length; i++)
                {
                    if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER)
                    {
                        Escenario.instance.SetTrigger(_data.actions[i].target, _data.name, false);
                    }
                }
            }
        }
    }

    public ActionData[] Actions
    {
        get { return _data.actions; }
    }

    /// <summary>
    /// orderParent becomes Orden and so feeds GlobalZ; the sprite path is built from _data.name.
    /// </summary>
    public void Init(AroData data, int orderParent)
    {
        _data = data;

        _ordenParent = orderParent;

        this.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/aros/" + _data.name);
        this.gameObject.GetComponent<Transform>().localRotation = Quaternion.Euler(0f, 0f, _data.rot);
        this.gameObject.GetComponent<Transform>().localPosition = Vector3.zero;
        this.gameObject.GetComponent<Transform>().localScale = Vector3.one;

        // Default layer is -1; the four aro_cara pieces step down from -1 to -4, so each later one
        // draws beneath the earlier ones.
        this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -1;
        if (_data.name == "aros_cara/aro_cara1")
        {
            this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -1;
        }
        else if (_data.name == "aros_cara/aro_cara2")
        {
            this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -2;
        }
        else if (_data.name == "aros_cara/aro_cara3")
        {
            this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -3;
        }
        else if (_data.name == "aros_cara/aro_cara4")
        {
            this.gameObject.GetComponent<SpriteRenderer>().sortingOrder = -4;
        }

        //Apago o encenc?
        if (Escenario.instance.objectsStatus.ContainsKey(_data.name) && !Escenario.instance.objectsStatus[_data.name])
        {
            // An entry set to false in objectsStatus starts the ring inactive, which also skips
            // the animation below; an absent entry leaves the data's own flag.
            _data.inactive = true;
        }

        if (!_data.inactive)
        {
            PlayAnimacion();
        }

        if (!_data.isNormal)
        {
            // Non-normal rings publish their orientation key at the end of the frame through
            // DelayedInit.
            StartCoroutine(DelayedInit());
        }
    }

    /// <summary>
    /// Waits for the end of the frame, then clears all four orientation keys before SaveRotation
    /// sets the one for the current angle, so only one of them stays true.
    /// </summary>
    IEnumerator DelayedInit()
    {
        yield return new WaitForEndOfFrame();
        ResetTriggers();
        SaveRotation();
    }

    public void PlayAnimacion()
    {
        // Only normal rings animate.
        if (_data.isNormal)
        {
            if (_isAnimating)
            {
                return;
            }
            
            StopAnimacion();

            _isAnimating = true;

            // Two one-second SineInOut tweens, one driving a slot to 0.4 and the other a different
            // slot to -0.4; StopAnimacion returns both slots to 0.
            Juggler.TweenTo(this.gameObject, 1f, Ease.SineInOut, false, null, null, 0, true, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, 0.4f, null, null, null, null, null, null, null, null, null, null, null, null);
            Juggler.TweenTo(this.gameObject, 1f, Ease.SineInOut, false, 0.5f, null, 0, true, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, -0.4f, null, null, null, null, null, null, null, null, null, null, null);
        }
    }

    public void StopAnimacion()
    {
        if (_isAnimating)
        {
            // Cancelling first keeps the running tweens from competing with the return-to-zero
            // tweens below.
            Juggler.CancelTweens(this.gameObject);
            Juggler.TweenTo(this.gameObject, 1f, Ease.SineInOut, false, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null, null);
            Juggler.TweenTo(this.gameObject, 1f, Ease.SineInOut, false, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, 0, null, null, null, null, null, null, null, null, null, null, null);
            _isAnimating = false;
        }
    }

    void Update()
    {
    }

    public void ResetTriggers()
    {
        // Normal rings have no orientation keys, so this does nothing for them.
        if (!_data.isNormal && _data.actions != null && _data.actions.Length > 0)
        {
            for (int i = 0; i < _data.actions.Length; i++)
            {
                if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER)
                {
                    Escenario.instance.SetTrigger(_data.actions[i].target, _data.name + BotonData.ROT_POS.NORMAL.ToString(), false);
                    Escenario.instance.SetTrigger(_data.actions[i].target, _data.name + BotonData.ROT_POS.IZQUIERDA.ToString(), false);
                    Escenario.instance.SetTrigger(_data.actions[i].target, _data.name + BotonData.ROT_POS.DERECHA.ToString(), false);
                    Escenario.instance.SetTrigger(_data.actions[i].target, _data.name + BotonData.ROT_POS.BOCABAJO.ToString(), false);
                }
            }
        }
    }

    public AroData GetData()
    {
        return _data;
    }

    public virtual void TurnOffObject(string objName)
    {
        // Ignores other names and an already inactive ring; the ring's triggers are left
        // unchanged.
        if (objName == _data.name)
        {
            if (!_data.inactive)
            {
                _data.inactive = true;
                StopAnimacion();
            }
        }
    }

    void OnDestroy()
    {
        // Clears the orientation keys so a destroyed ring leaves none of them true, and stops
        // tweens still targeting this object.
        ResetTriggers();
        Juggler.CancelTweens(this.gameObject);
    }
}
