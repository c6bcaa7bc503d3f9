/*
 * Runs a light puzzle on a door. Init creates one hidden light sprite for each name in the door
 * data's triggerOn and triggerOff lists, keyed by that name. While the door is closed,
 * TriggerPuerta toggles the sender's light when status is true and runs CheckTriggers when it is
 * false. The puzzle is solved when every triggerOn light is lit and every triggerOff light is
 * dark. Solving plays the win sound, opens the door and hides all lights.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjetoControladorTriangulos : MonoBehaviour
{
    private PuertaData _puertaData;

    /// <summary>
    /// Light objects keyed by trigger name. A name that appears twice across both lists makes
    /// Dictionary.Add throw in Init.
    /// </summary>
    private Dictionary<string, GameObject> _lucesDic = new Dictionary<string, GameObject>();

    private void Start()
    {
    }

    public void Init(PuertaData puertaData)
    {
        _puertaData = puertaData;
        Sprite sprite = Resources.Load<Sprite>("Escenarios/elementos/bolaluz");
        foreach (string on in _puertaData.triggerOn)
        {
            int numero = 0;
            // The slot number is the name with _TRIANG removed, so 3_TRIANG gives 3 and the
            // position (-2.7, 7.3). A name that does not parse leaves numero at 0, and no position
            // branch runs.
            int.TryParse(on.Replace("_TRIANG", string.Empty), out numero);
            GameObject luz = new GameObject("LUZ_" + on);
            luz.GetComponent<Transform>().SetParent(GetComponent<Transform>());
            luz.GetComponent<Transform>().localScale = new Vector3(0.9f, 1.2f, 1f);
            luz.AddComponent<SpriteRenderer>().sprite = sprite;
            luz.GetComponent<SpriteRenderer>().sortingOrder = 1;
            _lucesDic.Add(on, luz);
            if (numero == 1)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(-7.15f, -0.84f, 0f);
            }
            else if (numero == 2)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(-6.58f, 4.3f, 0f);
            }
            else if (numero == 3)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(-2.7f, 7.3f, 0f);
            }
            else if (numero == 4)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(2.57f, 7.32f, 0f);
            }
            else if (numero == 5)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(6.45f, 4.3f, 0f);
            }
            else if (numero == 6)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(6.48f, -0.87f, 0f);
            }
            luz.SetActive(false);
        }
        // Built the same way as the on lights, with the same six slot positions. On and off lights
        // differ only in the state CheckTriggers requires of them.
        foreach (string off in _puertaData.triggerOff)
        {
            int numero = 0;
            int.TryParse(off.Replace("_TRIANG", string.Empty), out numero);
            GameObject luz = new GameObject("LUZ_" + off);
            luz.GetComponent<Transform>().SetParent(GetComponent<Transform>());
            luz.GetComponent<Transform>().localScale = new Vector3(0.9f, 1.2f, 1f);
            luz.AddComponent<SpriteRenderer>().sprite = sprite;
            luz.GetComponent<SpriteRenderer>().sortingOrder = 1;
            _lucesDic.Add(off, luz);
            if (numero == 1)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(-7.15f, -0.84f, 0f);
            }
            else if (numero == 2)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(-6.58f, 4.3f, 0f);
            }
            else if (numero == 3)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(-2.7f, 7.3f, 0f);
            }
            else if (numero == 4)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(2.57f, 7.32f, 0f);
            }
            else if (numero == 5)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(6.45f, 4.3f, 0f);
            }
            else if (numero == 6)
            {
                luz.GetComponent<Transform>().localPosition = new Vector3(6.48f, -0.87f, 0f);
            }
            luz.SetActive(false);
        }
    }

    private void Update()
    {
    }

    public void TriggerPuerta(TriggerPuertaParameters param)
    {
        if (GetComponent<ObjetoPuerta>().Cerrada)
        {
            if (param.status)
            {
                // This toggles rather than sets, so a sender firing twice puts its light back
                // where it was. The sender must be a key created in Init, or the lookup throws.
                _lucesDic[param.sender].SetActive(!_lucesDic[param.sender].activeInHierarchy);
            }
            else
            {
                CheckTriggers();
            }
        }
    }

    private void CheckTriggers()
    {
        // Example: triggerOn {1_TRIANG, 4_TRIANG} with triggerOff {2_TRIANG} is solved only when
        // lights 1 and 4 are shown and light 2 is hidden. Empty lists leave resuelto true.
        bool resuelto = true;
        foreach (string on in _puertaData.triggerOn)
        {
            if (!_lucesDic[on].activeInHierarchy)
            {
                resuelto = false;
            }
        }
        foreach (string off in _puertaData.triggerOff)
        {
            if (_lucesDic[off].activeInHierarchy)
            {
                resuelto = false;
            }
        }
        if (resuelto)
        {
            SoundManager.PlayEffect(SoundManager.instance.sonidoPuzzleWin);
            GetComponent<ObjetoPuerta>().Abre(false, null);
            foreach (KeyValuePair<string, GameObject> item in _lucesDic)
            {
                item.Value.SetActive(false);
            }
        }
    }

    private void OnDestroy()
    {
        if (_lucesDic != null && _lucesDic.Count > 0)
        {
            foreach (KeyValuePair<string, GameObject> item in _lucesDic)
            {
                Object.Destroy(item.Value);
            }
            _lucesDic.Clear();
        }
        Resources.UnloadUnusedAssets();
    }
}
