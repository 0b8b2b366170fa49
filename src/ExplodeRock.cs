/*
 * Removes the explosion rock three seconds after it starts.
 */
using UnityEngine;

/// <summary>
/// 飞行岩石飞完后爆炸的岩石
/// </summary>
public class ExplodeRock : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 3f);
    }
}
