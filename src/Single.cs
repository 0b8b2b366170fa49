/*
 * Base class that gives each subclass T one static instance. Enabling a T registers it if no
 * instance is registered yet, and disabling clears the slot. When the slot is empty, get falls
 * back to searching the scene for an active T.
 */
using UnityEngine;

public class Single<T> : MonoBehaviour where T : Single<T>
{
    private static T _instance;

    protected void Awake()
    {
        // Empty.
    }

    public static T get
    {
        get
        {
            return _instance == null ? FindObjectOfType<T>() : _instance;
        }
    }

    protected void OnEnable()
    {
        if (!_instance)
            _instance = this as T;
        else
            Debug.LogError("Sing<" + typeof(T) + "> has already exist in " + _instance.name + ", " + gameObject.name + " init failed!");
    }

    protected void OnDisable()
    {
        _instance = null;
    }

    protected void OnDestroy()
    {
    }
}
