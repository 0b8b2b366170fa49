/*
 * Declares a MonoBehaviour whose scanning-update method has an empty body.
 */
using UnityEngine;

public class Scanner : MonoBehaviour
{
    public void OnScanningUpdate()
    {
    }
}
