/*
 * Records from the default microphone while the button is held and replays the recording when it
 * is released. A press starts a fresh 12-second, 8000 Hz clip and a coroutine that, every 0.05 s,
 * stores the write position and picks a volume sprite from m_1 to m_5. Either the release or the
 * clip filling up calls _PlayRecordClip, and the _hasPlayed flag lets it run only once per press.
 * It stops the microphone and plays the clip at the active dragon's pitch, but only if more than
 * 0.8 s was captured.
 */
using System.Collections;
using UnityEngine;

public class RecordButton : MonoBehaviour
{
    private const int _SampleRate = 8000;
    private const float _MinRecordTime = 0.8f;
    private const int _MaxRecordTime = 12;
    private const int _sampleSize = 128;

    private AudioClip _recordClip;
    private bool _isPressing;
    private int _lastPos;
    private float[] _sampleArray = new float[_sampleSize];
    private bool _hasPlayed;

    public GameObject MicrophoneWindow;
    public UISprite MicrophoneSprite;

    private int _volume
    {
        get
        {
            if (Microphone.IsRecording(null))
            {
                // Reads the 128 samples ending just before the write position. Until that many
                // samples exist, the values read on the previous check are reused.
                int pos = Microphone.GetPosition(null) - (_sampleSize + 1);

                if (pos >= 0)
                {
                    _recordClip.GetData(_sampleArray, pos);
                }

                float currentMax = 0;

                foreach(var val in _sampleArray)
                {
                    if(val > currentMax)
                    {
                        currentMax = val;
                    }
                }

                // The peak is multiplied by 15, then 1 is added, capped at 5. A peak of 0.1 gives
                // (int)1.5+1 = 2, and a peak of 0.3 gives 5.
                int volume = (int)(currentMax * 3 * 5) + 1;

                if (volume > 5)
                    return 5;
                else
                    return volume;
            }

            return 1;
        }
    }

    private void OnPress(bool isPressing)
    {
        _isPressing = isPressing;

        if (isPressing)
        {
            _hasPlayed = false;
            // Ends any recording still running, so each press begins a new clip.
            Microphone.End(null);
            _recordClip = Microphone.Start(null, false, _MaxRecordTime, _SampleRate);
            StartCoroutine(_ShowVolume());
        }
        else
        {
            if (!_hasPlayed)
            {
                _PlayRecordClip();
            }
        }
    }

    private IEnumerator _ShowVolume()
    {
        MicrophoneWindow.SetActive(true);

        while (_isPressing)
        {
            // Recording has stopped while the button is still pressed, which means the non-looping
            // 12-second clip has filled, so playback starts here.
            if (!Microphone.IsRecording(null))
            {
                if (!_hasPlayed)
                {
                    _PlayRecordClip();
                }
                break;
            }

            _lastPos = Microphone.GetPosition(null);
            yield return new WaitForSeconds(0.05f);

            MicrophoneSprite.spriteName = "m_" + _volume;
        }
    }

    private void _PlayRecordClip()
    {
        _hasPlayed = true;
        MicrophoneSprite.spriteName = "m_1";
        MicrophoneWindow.SetActive(false);
        Microphone.End(null);

        // _lastPos counts samples, so dividing by 8000 gives seconds. A position of 8000 is 1 s
        // and plays; 6000 is 0.75 s and does not.
        if ((float)_lastPos / _SampleRate > _MinRecordTime)
        {
            Single<RecordAudioController>.get.ResetRecordClip(_recordClip);
            Single<RecordAudioController>.get.ReSetPitch(Single<GameManager>.get.activeDragon.Pitch);
            Single<RecordAudioController>.get.Play();
        }
    }
}
