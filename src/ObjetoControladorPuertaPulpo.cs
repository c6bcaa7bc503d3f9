/*
 * Drives a four-stage symbol puzzle on a door. Init builds four symbol sprites around the door,
 * restores progress from four named trigger records, and shows the symbol set for the first
 * untriggered stage. TriggerPuertaCara handles each solved stage: it advances _currentTrigger,
 * swaps the symbols through SetImages, turns the face rings through RotaArosAleatorio and arms the
 * next trigger. Stage 2 first opens the door through ObjetoPuerta, and stage 3 ends the puzzle by
 * hiding the face rings and storing the PerrosEnded state. Input is locked shortly after each
 * solved stage and unlocked three seconds later.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ObjetoControladorPuertaPulpo : MonoBehaviour
{
    private Sprite _sprCirculo;

    private Sprite _sprCuadrado;

    private Sprite _sprRombo;

    private Sprite _sprTriangulo;

    private GameObject _goArriba;

    private GameObject _goDerecha;

    private GameObject _goIzquierda;

    private GameObject _goAbajo;

    /// <summary>
    /// Index of the stage whose trigger is armed, from 0 to 3. A value of 4 means all four stages
    /// are done, and SetImages then clears the symbols.
    /// </summary>
    private int _currentTrigger;

    /// <summary>
    /// Trigger records in stage order, filled once in Init. The list index equals the stage index,
    /// so the order of the four Add calls matters.
    /// </summary>
    private List<TriggerData> _triggerDatas = new List<TriggerData>();

    public void Init(PuertaData data)
    {
        _sprCirculo = Resources.Load<Sprite>("Escenarios/elementos/aros/simbolos/simbolo_circulo");
        _sprCuadrado = Resources.Load<Sprite>("Escenarios/elementos/aros/simbolos/simbolo_cuadrado");
        _sprRombo = Resources.Load<Sprite>("Escenarios/elementos/aros/simbolos/simbolo_rombo");
        _sprTriangulo = Resources.Load<Sprite>("Escenarios/elementos/aros/simbolos/simbolo_triangulo");
        // The symbol objects are parented to this object's parent, so they sit beside the door and
        // OnDestroy must remove them by hand. The offsets form a diamond: top at y 5.8, bottom at
        // y 4.5, and right and left at x ±0.7, y 5.1.
        _goArriba = new GameObject("Arriba");
        _goArriba.GetComponent<Transform>().parent = GetComponent<Transform>().parent;
        _goArriba.AddComponent<SpriteRenderer>().sprite = _sprCirculo;
        _goArriba.GetComponent<SpriteRenderer>().sortingOrder = 1;
        _goArriba.GetComponent<Transform>().localScale = 1.5f * Vector3.one;
        _goArriba.GetComponent<Transform>().localPosition = new Vector3(0f, 5.8f, 0f);
        _goArriba.GetComponent<Transform>().localRotation = Quaternion.identity;
        _goAbajo = new GameObject("Abajo");
        _goAbajo.GetComponent<Transform>().parent = GetComponent<Transform>().parent;
        _goAbajo.AddComponent<SpriteRenderer>().sprite = _sprCirculo;
        _goAbajo.GetComponent<SpriteRenderer>().sortingOrder = 1;
        _goAbajo.GetComponent<Transform>().localScale = 1.5f * Vector3.one;
        _goAbajo.GetComponent<Transform>().localPosition = new Vector3(0f, 4.5f, 0f);
        _goAbajo.GetComponent<Transform>().localRotation = Quaternion.identity;
        _goDerecha = new GameObject("Derecha");
        _goDerecha.GetComponent<Transform>().parent = GetComponent<Transform>().parent;
        _goDerecha.AddComponent<SpriteRenderer>().sprite = _sprCirculo;
        _goDerecha.GetComponent<SpriteRenderer>().sortingOrder = 1;
        _goDerecha.GetComponent<Transform>().localScale = 1.5f * Vector3.one;
        _goDerecha.GetComponent<Transform>().localPosition = new Vector3(0.7f, 5.1f, 0f);
        _goDerecha.GetComponent<Transform>().localRotation = Quaternion.identity;
        _goIzquierda = new GameObject("Izquierda");
        _goIzquierda.GetComponent<Transform>().parent = GetComponent<Transform>().parent;
        _goIzquierda.AddComponent<SpriteRenderer>().sprite = _sprCirculo;
        _goIzquierda.GetComponent<SpriteRenderer>().sortingOrder = 1;
        _goIzquierda.GetComponent<Transform>().localScale = 1.5f * Vector3.one;
        _goIzquierda.GetComponent<Transform>().localPosition = new Vector3(-0.7f, 5.1f, 0f);
        _goIzquierda.GetComponent<Transform>().localRotation = Quaternion.identity;
        _triggerDatas.Add(Escenario.instance.GetTriggerData("trigger_CarasPerro_1"));
        _triggerDatas.Add(Escenario.instance.GetTriggerData("trigger_CarasPerro_2"));
        _triggerDatas.Add(Escenario.instance.GetTriggerData("trigger_CarasPerro_3"));
        _triggerDatas.Add(Escenario.instance.GetTriggerData("trigger_CarasPerro_4"));
        for (int i = 0; i < _triggerDatas.Count; i++)
        {
            _triggerDatas[i].active = false;
        }

        // This is the default for when all four records are already triggered, and the loop
        // overwrites it with the first untriggered index. Example: records 0 and 1 triggered and 2
        // not gives stage 2, with trigger 2 armed.
        _currentTrigger = 4;
        for (int i = 0; i < _triggerDatas.Count; i++)
        {
            if (!_triggerDatas[i].triggered)
            {
                _currentTrigger = i;
                _triggerDatas[i].active = true;
                break;
            }
        }
        Debug.LogWarning("CurrentTrigger ->" + _currentTrigger);
        // The symbols are hidden only when the door is open and every stage is done. A closed door
        // with every stage done still goes to SetImages, which clears the sprites.
        if (!data.cerrada && _currentTrigger >= 4)
        {
            _goIzquierda.SetActive(false);
            _goDerecha.SetActive(false);
            _goArriba.SetActive(false);
            _goAbajo.SetActive(false);
        }
        else
        {
            SetImages();
            DOVirtual.DelayedCall(1f, delegate
            {
                SetFirstTimeTriggersAros();
            });
        }
    }

    /// <summary>
    /// Each of stages 0 to 3 has its own fixed layout of one symbol per position. Any other value,
    /// such as 4, removes all four sprites.
    /// </summary>
    private void SetImages()
    {
        if (_currentTrigger == 0)
        {
            _goArriba.GetComponent<SpriteRenderer>().sprite = _sprCirculo;
            _goAbajo.GetComponent<SpriteRenderer>().sprite = _sprRombo;
            _goDerecha.GetComponent<SpriteRenderer>().sprite = _sprCuadrado;
            _goIzquierda.GetComponent<SpriteRenderer>().sprite = _sprTriangulo;
            return;
        }
        if (_currentTrigger == 1)
        {
            _goArriba.GetComponent<SpriteRenderer>().sprite = _sprTriangulo;
            _goAbajo.GetComponent<SpriteRenderer>().sprite = _sprCuadrado;
            _goDerecha.GetComponent<SpriteRenderer>().sprite = _sprRombo;
            _goIzquierda.GetComponent<SpriteRenderer>().sprite = _sprCirculo;
            return;
        }
        if (_currentTrigger == 2)
        {
            _goArriba.GetComponent<SpriteRenderer>().sprite = _sprCuadrado;
            _goAbajo.GetComponent<SpriteRenderer>().sprite = _sprTriangulo;
            _goDerecha.GetComponent<SpriteRenderer>().sprite = _sprCirculo;
            _goIzquierda.GetComponent<SpriteRenderer>().sprite = _sprRombo;
            return;
        }
        if (_currentTrigger == 3)
        {
            _goArriba.GetComponent<SpriteRenderer>().sprite = _sprRombo;
            _goAbajo.GetComponent<SpriteRenderer>().sprite = _sprCirculo;
            _goDerecha.GetComponent<SpriteRenderer>().sprite = _sprCuadrado;
            _goIzquierda.GetComponent<SpriteRenderer>().sprite = _sprTriangulo;
            return;
        }
        _goArriba.GetComponent<SpriteRenderer>().sprite = null;
        _goAbajo.GetComponent<SpriteRenderer>().sprite = null;
        _goDerecha.GetComponent<SpriteRenderer>().sprite = null;
        _goIzquierda.GetComponent<SpriteRenderer>().sprite = null;
    }

    public void TriggerPuertaCara(string triggerName)
    {
        for (int i = 0; i < _triggerDatas.Count; i++)
        {
            // Only a record with this name that is already marked triggered is handled. The branch
            // below is chosen by _currentTrigger, not by the matched index i.
            if (!(_triggerDatas[i].name == triggerName) || !_triggerDatas[i].triggered)
            {
                continue;
            }
            // Input is locked after 0.2 s, and each branch unlocks it 3 s after the branch runs.
            DOVirtual.DelayedCall(0.2f, delegate
            {
                Escenario.instance.personaja.DisableButtons();
                Escenario.instance.personaja.Quieto(true);
            });
            _triggerDatas[i].active = false;
            if (_currentTrigger == 2)
            {
                // At stage 2, advancing waits for the door's open callback. The stage-3 trigger is
                // armed, the symbols swapped and the rings turned only after Abre calls back.
                GetComponent<ObjetoPuerta>().Abre(false, delegate
                {
                    Escenario.instance.personaja.DisableButtons();
                    _currentTrigger = 3;
                    _triggerDatas[_currentTrigger].active = true;
                    SetImages();
                    RotaArosAleatorio();
                    DOVirtual.DelayedCall(3f, delegate
                    {
                        Escenario.instance.personaja.EnableButtons();
                    });
                });
            }
            else if (_currentTrigger == 3)
            {
                // On the final stage, moving to 4 clears the symbols and turns every ring to 180
                // degrees. It also switches off the four face-ring objects and stores the
                // PerrosEnded state.
                _currentTrigger = 4;
                SetImages();
                RotaArosAleatorio(last: true);
                Escenario.instance.SetObject("aros_cara/aro_cara1", status: false);
                Escenario.instance.SetObject("aros_cara/aro_cara2", status: false);
                Escenario.instance.SetObject("aros_cara/aro_cara3", status: false);
                Escenario.instance.SetObject("aros_cara/aro_cara4", status: false);
                Escenario.instance.SetObjectState("PerrosEnded", true);
                DOVirtual.DelayedCall(3f, delegate
                {
                    Escenario.instance.personaja.EnableButtons();
                });
            }
            else
            {
                // Stages 0 and 1 turn the rings and advance, and the bounds check keeps the index
                // inside the four records before the next trigger is armed.
                RotaArosAleatorio();
                _currentTrigger++;
                SetImages();
                if (_currentTrigger < _triggerDatas.Count)
                {
                    Debug.LogWarning("TriggerPuertaCara -> poniendo trigger en activo " + _triggerDatas[_currentTrigger].name);

                    _triggerDatas[_currentTrigger].active = true;
                }
                DOVirtual.DelayedCall(3f, delegate
                {
                    Escenario.instance.personaja.EnableButtons();
                });
            }
            break;
        }
    }

    private void SetFirstTimeTriggersAros()
    {
    }

    /// <summary>
    /// Angles go out in list order, not at random: the first matching ring gets 0, the next 90,
    /// then 180, then 270. With last set, each ring gets 180, and because Remove drops one matching
    /// value per pass, the four copies serve four rings.
    /// </summary>
    private void RotaArosAleatorio(bool last = false)
    {
        List<float> angles;
        if (last)
        {
            angles = new List<float>
            {
                180f,
                180f,
                180f,
                180f
            };
        }
        else
        {
            angles = new List<float>
            {
                0f,
                90f,
                180f,
                270f
            };
        }
        // Face rings are the ObjetoAro objects under the scene whose id_name contains aros_cara,
        // taken in the order GetComponentsInChildren returns them.
        ObjetoAro[] aros = Escenario.instance.GetComponentsInChildren<ObjetoAro>();
        List<ObjetoAro> arosCara = new List<ObjetoAro>();
        for (int i = 0; i < aros.Length; i++)
        {
            if (aros[i].id_name.Contains("aros_cara"))
            {
                arosCara.Add(aros[i]);
            }
        }
        for (int j = 0; j < arosCara.Count; j++)
        {
            float nextRota = angles[0];
            angles.Remove(nextRota);
            ObjetoAro objAro = arosCara[j];
            // Each turn lasts 1 s and starts after 1.5 s plus 0.5 s per ring, so ring 0 starts at
            // 1.5 s and ring 3 at 3.0 s, ending at 4.0 s. On completion the ring's triggers are
            // reset and its new rotation saved.
            objAro.GetComponent<Transform>().DOLocalRotate(new Vector3(0f, 0f, nextRota), 1f).SetEase(Ease.InOutSine).OnStart(delegate
            {
                SoundManager.OnGiro(0, true);
            })
                .OnComplete(delegate
                {
                    objAro.ResetTriggers();

                    objAro.SaveRotation();
                })
                .SetDelay(j * 0.5f + 1.5f);
        }
    }

    /// <summary>
    /// The symbol objects are siblings rather than children, so destroying this object alone would
    /// leave them in the scene.
    /// </summary>
    private void OnDestroy()
    {
        Object.Destroy(_goAbajo);
        Object.Destroy(_goArriba);
        Object.Destroy(_goDerecha);
        Object.Destroy(_goIzquierda);
    }
}
