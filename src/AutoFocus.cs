/*
 * Switches the Vuforia camera to continuous autofocus three seconds after Start, and again half a
 * second after each resume from pause. Both paths run as coroutines, so the wait does not block
 * the frame.
 */
using UnityEngine;
using System.Collections;

public class AutoFocus : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(_IStart());
    }

    IEnumerator _IStart()
    {
        yield return new WaitForSeconds(3);
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {   // 完全启动后，再自动聚焦
            StartCoroutine(_IResetFocusMode());
        }
    }


    IEnumerator _IResetFocusMode()
    {
        yield return new WaitForSeconds(0.5f);
        Vuforia.CameraDevice.Instance.SetFocusMode(Vuforia.CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }
}
