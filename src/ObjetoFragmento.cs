/*
 * A collectible fragment. Init enlarges it by 10% and moves it to z -2, and a fragment already
 * marked inactive starts hidden. The first press while the object is active sets pulsado. Each
 * PICK_FRAGMENT action then plays a sound, adds a memory ball to the game interface and hides the
 * sprite. Reset keeps collected fragments hidden and reloads the normal sprite otherwise.
 */
using DG.Tweening;
using UnityEngine;

public class ObjetoFragmento : ObjetoBoton
{
    public override void Init(BotonData data, int orderParent)
    {
        base.Init(data, orderParent);
        Vector3 localScale = GetComponent<Transform>().localScale;
        localScale *= 1.1f;
        GetComponent<Transform>().localScale = localScale;
        Vector3 localPosition = GetComponent<Transform>().localPosition;
        localPosition.z = -2f;
        GetComponent<Transform>().localPosition = localPosition;
        if (_data.inactive)
        {
            // Marking pulsado here makes every later press do nothing.
            _data.pulsado = true;
            GetComponent<SpriteRenderer>().sprite = null;
        }
    }

    public override void PulsaBoton(bool force = false)
    {
        if (gameObject.activeInHierarchy && !_data.pulsado)
        {
            // This is set before the action loop, so the fragment counts as pressed even without a
            // PICK_FRAGMENT action. Two such actions would add two balls.
            _data.pulsado = true;
            if (_data.actions.Length > 0)
            {
                for (int i = 0; i < _data.actions.Length; i++)
                {
                    if (_data.actions[i].type == ActionData.ACTION_TYPE.PICK_FRAGMENT)
                    {
                        SoundManager.OnBola(2, null);
                        MainController.instance.interfaceJuego.AddBolaRecuerdo();
                        GetComponent<SpriteRenderer>().sprite = null;
                        _data.inactive = true;

                    }
                }
            }
        }
    }

    public override void Reset()
    {
        if (_data.pulsado || _data.inactive)
        {
            GetComponent<SpriteRenderer>().sprite = null;
        }
        else
        {
            GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Escenarios/elementos/" + _data.spriteNormal);
        }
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

    /// <summary>
    /// Both overrides have empty bodies, so turn-on and turn-off requests have no effect on a
    /// fragment.
    /// </summary>
    public override void TurnOnObject(string objName)
    {
    }

    public override void TurnOffObject(string objName)
    {
    }
}
