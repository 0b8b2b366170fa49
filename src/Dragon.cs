/*
 * Controls one trackable dinosaur: it notices when its renderer becomes enabled, moves under
 * GameManager's active parent, is revealed with effects, and returns to its original pose when
 * play ends. Start backs up the renderer's materials and clears them, so the dragon draws nothing
 * until Show restores them after the flying rock reaches it. Update turns a newly enabled renderer
 * into activation unless it came within 0.1 s of reScanTime; in that case it restarts the tracker.
 * Animation callbacks count loops, play sounds at the AR camera, and push inactive dragons back to
 * Idle and Frozen.
 */
using UnityEngine;
using System.Collections;
using Vuforia;

public class Dragon : MonoBehaviour
{
    private Renderer _dragonMesh;                       // 恐龙模型自身renderer
    /// <summary>
    /// Loops finished in the current action; compared against LimtLoopCounts[actionIndex] and
    /// cleared by PlayRandom.
    /// </summary>
    [HideInInspector]
    public int AnimLoopCount;               // 动画播放次数计数器
    private Animator _anim;                             // 动画控制
    private Material[] _dragonMaterialsBak;             // 恐龙材质备份
    private Collider _dragonCollider;                   // 恐龙碰撞体

    private bool _isActive;                             // 当前这只是不是被扫描到了

    public bool OneMesh = true;                            // 只有一个mesh
    public ObjEffect objEffect;                         // 其他特效
    public int[] LimtLoopCounts;                        // 动画播放限制次数，成年长颈和成年三角循环3次，其他循环2次

    public AudioClip attackClip;
    public AudioClip deadCip;

    public float Pitch = 0.5f;                          // 叫声频率

    /// <summary>
    /// Original parent and local pose, captured in Awake so ResetToOriginal can put the dragon back
    /// exactly as it started.
    /// </summary>
    private Transform _parent;                          // 父节点
    private Vector3 _localPos, _localScale;
    private Quaternion _localRot;

    void Awake()
    {
        _isActive = false;
        _parent = transform.parent;
        _localPos = transform.localPosition;
        _localRot = transform.localRotation;
        _localScale = transform.localScale;

        _anim = GetComponent<Animator>();
        objEffect = GetComponent<ObjEffect>();
    }

    void Start()
    {
        _dragonMesh = GetComponentInChildren<Renderer>();
        // The renderer gets an empty material array, so the model stays invisible even while
        // enabled; Show puts the backup back.
        _dragonMaterialsBak = _dragonMesh.materials;
        _dragonMesh.materials = new Material[0];
        _dragonCollider = GetComponentInChildren<Collider>();
    }

    void Update()
    {
        if (!_isActive)
        {
            if (_dragonMesh.enabled)
            {
                // Nothing in this class enables _dragonMesh, so an enabled one counts as a
                // detection. Detections too close to reScanTime are rejected and the object
                // tracker restarted. For example, reScanTime 5.00 and Time.time 5.05 gives 0.05,
                // which is not above 0.1.
                if (Time.time - Single<GameManager>.get.reScanTime > 0.1f)
                {
                    // SetActiveDragon enters Playing, which resets any previously active dragon
                    // unless the state is already Playing. It then sends the flying rock whose
                    // arrival calls Show.
                    _SetActive();
                    Hide();
                    Single<GameManager>.get.SetActiveDragon(this);
                }
                else
                {
                    _dragonMesh.enabled = false;
                    TrackerManager.Instance.GetTracker<ObjectTracker>().Stop();
                    TrackerManager.Instance.GetTracker<ObjectTracker>().Start();
                }
            }
        }
    }

    public void ResetToOriginal()
    {
        // 造出爆炸物
        if(objEffect != null)
        {
            Instantiate(objEffect.DisappearPrefabs[Random.Range(0, objEffect.DisappearPrefabs.Length)], transform.position, transform.rotation);
        }
        else
        {
            Instantiate(Single<GameManager>.get.DisappearPrefabs[Random.Range(0, Single<GameManager>.get.DisappearPrefabs.Length)], transform.position, transform.rotation);
        }

        transform.SetParent(_parent);
        transform.localPosition = _localPos;
        transform.localScale = _localScale;
        transform.localRotation = _localRot;

        _dragonMesh.materials = new Material[0];
        _dragonMesh.enabled = false;

        // 不止一个网格的话，其他分身也要隐藏
        if (!OneMesh)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = false;
            }
        }

        _dragonCollider.enabled = false;
        GetComponent<GestureControl>().enabled = false;

        // GameManager still holds this dragon as active at this point, so Idle acts on it before
        // the Frozen trigger.
        Single<DragonAnimatorController>.get.Idle();
        SetTrigger(Statics.Trigger.Frozen);

        _isActive = false;
    }

    void _SetActive()
    {
        transform.SetParent(Single<GameManager>.get.ActiveTrans);
        GetComponent<GestureControl>().enabled = true;
        // A dragon smaller than the gesture minimum has _MinScale added to each axis; for example,
        // 0.2 with _MinScale 0.5 becomes 0.7.
        if (transform.localScale.x < GetComponent<GestureControl>()._MinScale)
        {
            transform.localScale += Vector3.one * GetComponent<GestureControl>()._MinScale;
        }
        SetTrigger(Statics.Trigger.Active);

        _isActive = true;
    }

    /// <summary>
    /// The count is incremented before the comparison, so a limit of 2 sends the dragon to Idle on
    /// the second call and clears the counter. An inactive dragon is forced to Idle and Frozen
    /// instead.
    /// </summary>
    public void UpdateAnimLoopCount(int actionIndex)
    {

        if (_isActive)
        {
            // 递增计数器
            if (++AnimLoopCount >= LimtLoopCounts[actionIndex])
            {
                AnimLoopCount = 0;
                Single<DragonAnimatorController>.get.Idle();
            }
        }
        else
        {
            AnimLoopCount = 0;
            if (!IsPlaying(Statics.AnimClipName.Idle))
            {
                SetTrigger(Statics.Trigger.Idle);
            }
            if (!IsPlaying(Statics.AnimClipName.None))
            {
                SetTrigger(Statics.Trigger.Frozen);
            }
        }
    }

    public void DiedOver()
    {
        StartCoroutine(_IDiedOver());
    }

    System.Collections.IEnumerator _IDiedOver()
    {
        yield return new WaitForSeconds(1.2f);
        Single<DragonAnimatorController>.get.Idle();
    }

    public bool IsPlaying(string animClipName)
    {
        return _anim.GetCurrentAnimatorStateInfo(0).IsName(animClipName);
    }

    public void SetTrigger(string triggerName)
    {
        _anim.SetTrigger(triggerName);
    }

    public void Hide()
    {
        // Empties the main renderer's materials rather than disabling it; combined models disable
        // every other child renderer instead.
        _dragonMesh.materials = new Material[0];

        // 如果是复合模型，则需要特定的进行隐藏（不然子模型会一起隐藏）
        if (!OneMesh)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in renderers)
            {
                // 隐藏非Unit的模型
                if (renderer != _dragonMesh)
                {
                    renderer.enabled = false;
                }
            }
        }
    }

    public void Show()
    {
        StartCoroutine(_IShow());
    }

    IEnumerator _IShow()
    {
        // 出现之前先创建爆炸物特效
        if(objEffect != null)
        {
            Instantiate(objEffect.ExplodeRockPrefab, transform.position, transform.rotation);
        }
        else
        {
            Instantiate(Single<GameManager>.get.ExplodeRockPrefab, transform.position, transform.rotation);
        }
        _dragonMesh.materials = _dragonMaterialsBak;
        if (!OneMesh)
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
            foreach (Renderer renderer in renderers)
            {
                if (renderer != _dragonMesh)
                {
                    renderer.enabled = true;
                }
            }
        }
        yield return new WaitForSeconds(0.6f);

        // 播放炸裂声
        AudioSource.PlayClipAtPoint(attackClip, Single<GameManager>.get.ARCamera.transform.position);
    }


    /// <summary>
    /// With loopCount 0 the attack clip plays on every call. Otherwise it plays only when
    /// AnimLoopCount is a multiple of loopCount; for example, loopCount 2 sounds at counts 0, 2 and
    /// 4. Inactive dragons are sent to Idle and Frozen without sound.
    /// </summary>
    public void OnAnimAttack(int loopCount)
    {
        if (_isActive)
        {

            if (loopCount == 0)
            {
                AudioSource.PlayClipAtPoint(attackClip, Single<GameManager>.get.ARCamera.transform.position);
            }
            else
            {
                if (AnimLoopCount % loopCount == 0)
                {
                    AudioSource.PlayClipAtPoint(attackClip, Single<GameManager>.get.ARCamera.transform.position);
                }
            }
        }
        else
        {
            if (!IsPlaying(Statics.AnimClipName.Idle))
            {
                SetTrigger(Statics.Trigger.Idle);
            }
            if (!IsPlaying(Statics.AnimClipName.None))
            {
                SetTrigger(Statics.Trigger.Frozen);
            }
        }
    }

    public void OnAnimDead()
    {
        if (_isActive)
        {
            AudioSource.PlayClipAtPoint(deadCip, Single<GameManager>.get.ARCamera.transform.position);
        }
        else
        {
            if (!IsPlaying(Statics.AnimClipName.Idle))
            {
                SetTrigger(Statics.Trigger.Idle);
            }
            if (!IsPlaying(Statics.AnimClipName.None))
            {
                SetTrigger(Statics.Trigger.Frozen);
            }
        }
    }
}
