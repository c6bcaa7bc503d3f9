using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Light puzzle: each name in triggerOn or triggerOff gets a lamp; the door opens when every
/// triggerOn lamp is lit and every triggerOff lamp is dark.
/// </summary>
public class ObjetoControladorTriangulos : MonoBehaviour
{
    private PuertaData _puertaData;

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
            int result = 0;
            // Names are expected as "<n>_TRIANG"; "3_TRIANG" gives 3. A failed parse leaves 0, so
            // the lamp keeps its default position.
            int.TryParse(on.Replace("_TRIANG", string.Empty), out result);
            GameObject gameObject = new GameObject("LUZ_" + on);
            gameObject.GetComponent<Transform>().SetParent(base.GetComponent<Transform>());
            gameObject.GetComponent<Transform>().localScale = new Vector3(0.9f, 1.2f, 1f);
            gameObject.AddComponent<SpriteRenderer>().sprite = sprite;
            gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1;
            // A name present in both lists, or twice in one, makes Dictionary.Add throw.
            _lucesDic.Add(on, gameObject);
            if (result == 1)
            {
                gameObject.GetComponent<Transform>().localPosition = new Vector3(-7.15f, -0.84f, 0f);
            }
            else if (result == 2)
            {
                gameObject.GetComponent<Transform>().localPosition = new Vector3(-6.58f, 4.3f, 0f);
            }
            else if (result == 3)
            {
                gameObject.GetComponent<Transform>().localPosition = new Vector3(-2.7f, 7.3f, 0f);
            }
            else if (result == 4)
            {
                gameObject.GetComponent<Transform>().localPosition = new Vector3(2.57f, 7.32f, 0f);
            }
            else if (result == 5)
            {
                gameObject.GetComponent<Transform>().localPosition = new Vector3(6.45f, 4.3f, 0f);
            }
            else if (result == 6)
            {
                gameObject.GetComponent<Transform>().localPosition = new Vector3(6.48f, -0.87f, 0f);
            }
            // All lamps start unlit regardless of list.
            gameObject.SetActive(value: false);
        }
        foreach (string off in _puertaData.triggerOff)
        {
            int result2 = 0;
            int.TryParse(off.Replace("_TRIANG", string.Empty), out result2);
            GameObject gameObject2 = new GameObject("LUZ_" + off);
            gameObject2.GetComponent<Transform>().SetParent(base.GetComponent<Transform>());
            gameObject2.GetComponent<Transform>().localScale = new Vector3(0.9f, 1.2f, 1f);
            gameObject2.AddComponent<SpriteRenderer>().sprite = sprite;
            gameObject2.GetComponent<SpriteRenderer>().sortingOrder = 1;
            _lucesDic.Add(off, gameObject2);
            if (result2 == 1)
            {
                gameObject2.GetComponent<Transform>().localPosition = new Vector3(-7.15f, -0.84f, 0f);
            }
            else if (result2 == 2)
            {
                gameObject2.GetComponent<Transform>().localPosition = new Vector3(-6.58f, 4.3f, 0f);
            }
            else if (result2 == 3)
            {
                gameObject2.GetComponent<Transform>().localPosition = new Vector3(-2.7f, 7.3f, 0f);
            }
            else if (result2 == 4)
            {
                gameObject2.GetComponent<Transform>().localPosition = new Vector3(2.57f, 7.32f, 0f);
            }
            else if (result2 == 5)
            {
                gameObject2.GetComponent<Transform>().localPosition = new Vector3(6.45f, 4.3f, 0f);
            }
            else if (result2 == 6)
            {
                gameObject2.GetComponent<Transform>().localPosition = new Vector3(6.48f, -0.87f, 0f);
            }
            gameObject2.SetActive(value: false);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Only acts while the door is closed. A true status toggles the sender's lamp; a false status
    /// runs the win check instead of changing a lamp.
    /// </summary>
    public void TriggerPuerta(TriggerPuertaParameters param)
    {
        if (GetComponent<ObjetoPuerta>().Cerrada)
        {
            if (param.status)
            {
                // Sender must be a name from triggerOn or triggerOff, otherwise the lookup throws.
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
        bool flag = true;
        foreach (string on in _puertaData.triggerOn)
        {
            // activeInHierarchy also depends on parents, so a hidden door reads every lamp as off.
            if (!_lucesDic[on].activeInHierarchy)
            {
                flag = false;
            }
        }
        foreach (string off in _puertaData.triggerOff)
        {
            if (_lucesDic[off].activeInHierarchy)
            {
                flag = false;
            }
        }
        if (flag)
        {
            SoundManager.PlayEffect(SoundManager.instance.sonidoPuzzleWin);
            GetComponent<ObjetoPuerta>().Abre(false, null);
            // After a win all lamps are switched off.
            foreach (KeyValuePair<string, GameObject> item in _lucesDic)
            {
                item.Value.SetActive(value: false);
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
        // Unloads assets no longer referenced, including the lamp sprite once these objects are
        // gone.
        Resources.UnloadUnusedAssets();
    }
}
