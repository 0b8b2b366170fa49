/*
 * Holds one dinosaur's own effect prefabs and the z value its flying rocks start from.
 */
using UnityEngine;

/// <summary>
/// 恐龙自己的特效：消失、爆炸、飞行岩石，以及飞行岩石起点的Z值
/// </summary>
public class ObjEffect : MonoBehaviour
{
    public GameObject[] DisappearPrefabs;
    public GameObject ExplodeRockPrefab;
    public GameObject FlyingRockPrefab;
    public float z = 150f;
}
