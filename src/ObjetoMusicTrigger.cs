/*
 * Holds a note-sequence puzzle. SetTrigger advances through the data's condition list as matching
 * sender names arrive; once all of them match in order, it marks the data triggered, schedules a
 * sequence sound and runs the data's actions through the scenario singleton. PlayTriggerMusicCo
 * replays the expected notes at fixed intervals, and playingSeq keeps replays from overlapping.
 * Init positions the object by depth and takes a pooled 3D audio source, which Update feeds with
 * posX and GlobalZ each frame and OnDestroy restores and hands back. currentPosition is shared by
 * SetTrigger and PlayTriggerMusic, which resets it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjetoMusicTrigger : MonoBehaviour
{
    protected MusicTriggerData _data;
    [HideInInspector]
    public AudioSource audioSource;
    protected int _ordenParent;

    public MusicTriggerData Data { get { return _data; } }

    public int Orden { get { return _ordenParent; } }
    public float Z { get { return _data.posZ; } }
    public float GlobalZ
    {
        get
        {
            // Each parent order adds 2 units; posZ is then shifted down by 1 and bent. Negative
            // values move toward zero by 35%, values in (0, 0.7] shrink by 10%, values above 7
            // grow by 10%, and values in (0.7, 7] pass unchanged. E.g. order 1 with posZ 0 gives
            // -2.46 + (-1 + 0.35) = -3.11.
            float inBaseOrder = ((Orden - 1) * 2) - 2.46f;
            float inTriggerZ = Z - 1f;
            if (inTriggerZ < 0f)
            {
                inTriggerZ += 0.35f * Mathf.Abs(inTriggerZ);
            }
            else if (inTriggerZ > 0f && inTriggerZ <= 0.7f)
            {
                inTriggerZ -= 0.1f * Mathf.Abs(inTriggerZ);
            }else if (inTriggerZ > 7f)
            {
                inTriggerZ += 0.1f * Mathf.Abs(inTriggerZ);
            }
            return inBaseOrder + inTriggerZ;
        }
    }

    private string _senderTemp = String.Empty;
    private int currentPosition = 0;
    private bool checkPlayedMoved = false;
    private bool playingSeq = false;

    //METODOS PUBLICOS

    public void Init(MusicTriggerData data, int orderParent)
    {
        _data = data;
        _ordenParent = orderParent;

        name = _data.name;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        // The source comes from SoundManager's pool and is given back in OnDestroy; no clip is set
        // on it here.
        audioSource = SoundManager.getAudioSource3D();
        audioSource.loop = false;
        audioSource.name = Data.name.ToString();


        Vector3 pos = new Vector3();
        Vector3 scale = Vector3.one;

        // posZ 2 gives depthFactor 0 and posZ 0 gives depthFactor 1, so x runs from 2.6 to 8.3 and y from -3
        // to -10.
        float depthFactor = (2f - _data.posZ) / 2f;

        pos.y = -(3 + (6 * depthFactor) + depthFactor * 1);

        pos.x = 2.6f + (5.7f * depthFactor);

        // posX only picks the side: a negative value mirrors x to the left, zero centres it, and
        // any positive value keeps the depth-based x.
        if (_data.posX < 0) pos.x = pos.x * -1;
        if (_data.posX == 0) pos.x = 0;

        pos.z = -1;

        transform.localPosition = pos;

        scale.x = scale.y = scale.z = 0.4f + (depthFactor * 1f);
        transform.localScale = scale;
    }

    public void SetTrigger(string sender, string data)
    {
        // Once the data is triggered, input is ignored, so the actions do not run again while that
        // flag stays set.
        if (_data.triggered) return;

        // The sender's note plays before matching, for right and wrong inputs alike.
        Escenario.instance.PlayButtonNote(sender, false);

        // conditions must be non-empty here. With conditions A,B,C, inputs A then B move
        // currentPosition to 2, and C completes the sequence.
        if (_data.conditions[currentPosition] == sender)
        {
            currentPosition++;
            if (currentPosition == _data.conditions.Length)
            {
                _data.triggered = true;

                // The sequence sound starts half a second after completion, while the actions
                // below run at once.
                DOVirtual.DelayedCall(0.5f, () =>
                {
                    SoundManager.OnSecuencia(2, 0);
                });

                if (_data.actions != null && _data.actions.Length > 0)
                {
                    for (int i = 0; i < _data.actions.Length; i++)
                    {
                        if (_data.actions[i].type == ActionData.ACTION_TYPE.TRIGGER)
                        {
                            Escenario.instance.SetTrigger(_data.actions[i].target, _data.name, true);
                        }
                        else if (_data.actions[i].type == ActionData.ACTION_TYPE.TURN_ON)
                        {
                            Escenario.instance.SetObject(_data.actions[i].target, true);
                        }
                        else if (_data.actions[i].type == ActionData.ACTION_TYPE.TURN_OFF)
                        {
                            Escenario.instance.SetObject(_data.actions[i].target, false);
                        }
                        else if (_data.actions[i].type == ActionData.ACTION_TYPE.SET_INACTIVE)
                        {
                            Escenario.instance.SetObjectInactive(_data.actions[i].target);
                        }

                    }

                }
            }
        }
        else
        {
            // On a mismatch, progress restarts, but the wrong input is checked against the first
            // condition so that it can begin a new attempt; with A,B,C, the inputs A,A leave
            // currentPosition at 1.
            currentPosition = 0;
            if (_data.conditions[currentPosition] == sender)
            {
                currentPosition++;
            }
        }
    }

    public void PlayTriggerMusic(string sender)
    {
        if (!_data.triggered && !playingSeq)
        {
            // Replaying the sequence discards whatever partial input the player had entered.
            currentPosition = 0;
            StartCoroutine(PlayTriggerMusicCo(0.2f, sender));
        }
       
    }

    /// <summary>
    /// Plays each condition's note 0.6 seconds apart after the initial delay; with three conditions
    /// and a delay of 0.2, the coroutine lasts about 0.2 + 3 × 0.6 = 2 seconds.
    /// </summary>
    IEnumerator PlayTriggerMusicCo(float delay, string sender)
    {
        playingSeq = true;
        int ind = 0;
        yield return new WaitForSeconds(delay);
        while (ind < _data.conditions.Length)
        {
            Escenario.instance.PlayButtonNote(_data.conditions[ind], true);
            ind++;
            yield return new WaitForSeconds(0.6f);
        }
        playingSeq = false;
    }

    public virtual void Reset()
    {
    }

    void OnDrawGizmos()
    {
    }

    void Update()
    {
        // While paused, neither the movement check nor the audio position is updated.
        if (Escenario.instance.Paused) return;

        if (checkPlayedMoved)
        {
            if (Escenario.instance.personaja.Speed != 0)
            {
                checkPlayedMoved = false;
                Escenario.instance.SetObject(_senderTemp, false);
            }
        }

        if (audioSource)
        {
            SoundManager.Update3DSound(audioSource, _data.posX, GlobalZ);
        }
    }

    private void OnDestroy()
    {
        if (audioSource != null)
        {
            // The rolloff and distances are set before the source returns to the pool, so the next
            // user receives these values.
            audioSource.rolloffMode = AudioRolloffMode.Logarithmic;
            audioSource.minDistance = 5;
            audioSource.maxDistance = 50;
            SoundManager.returnAudioSource(audioSource);
            audioSource = null;
        }
    }
}
