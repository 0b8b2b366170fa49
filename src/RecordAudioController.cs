/*
 * Wraps the AudioSource on this object that replays the latest voice recording. RecordButton sets
 * its clip and pitch, and Play replays it, including from the panel's repeat button.
 */
using UnityEngine;

public class RecordAudioController : Single<RecordAudioController>
{
    private AudioSource _recordAudio;

    private void Awake()
    {
        base.Awake();
        _recordAudio = GetComponent<AudioSource>();
    }


    //--------------------------------------
    //                PUBLIC
    //--------------------------------------

    public void ResetRecordClip(AudioClip recordClip)
    {
        _recordAudio.clip = recordClip;
    }

    public void Play()
    {
        _recordAudio.Play();
    }

    public void ReSetPitch(float pitch)
    {
        _recordAudio.pitch = pitch;
    }
}
