/*
 * Schedules its own game object's destruction liveTime seconds after Start.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float liveTime;
    void Start()
    {
        Destroy(gameObject, liveTime);
    }
}
