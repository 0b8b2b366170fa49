/*
 * Lets touch input drag, rotate, resize and tap the dragon it sits on; Dragon enables it only
 * while that dragon is active. Unity reports the first touch as mouse button 0. A press on a
 * collider tagged Dragon starts a drag; otherwise one-finger swipes rotate around the AR camera's
 * up or right axis. Two fingers pinch-scale within _MinScale and _MaxScale. A press on the dragon
 * released within 0.1 s calls PlayRandom.
 */
using UnityEngine;
using System.Collections;

//  一个手指按住就旋转
public class GestureControl : MonoBehaviour
{
    private Touch _preTouch1;			// 上一帧的触碰点1
    private Touch _preTouch2;			// 上一帧的触碰点2
    private float _prevTouchTime;
    private Camera _ARCamera;
    public float _ScaleFactor;
    bool _skipNext;

    bool _isDraging;
    private bool _isPressing;       // 是否按住推倒龙
    public float _MinScale;
    public float _MaxScale;
    private float _pressTime;

    void Awake()
    {
        _ARCamera = Single<GameManager>.get.ARCamera;
    }

    void Update()
    {
        switch (Input.touchCount)
        {
            // 一只手指对屏幕执行的操作
            case 1:
                // 按在龙身上则拖动
                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = _ARCamera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit))
                    {
                        if (hit.collider.tag == Statics.Tag.Dragon)
                        {
                            StartCoroutine(_IOnDrag());
                        }
                    }
                }

                if (_isDraging == false)
                {
                    // 旋转
                    // 获取Touch对象
                    float curTouchTime = Time.time;
                    // Rotation happens only if the previous one-finger frame was under 0.1 s ago,
                    // that is during a continuous swipe. The first frame of a new touch only
                    // records the time.
                    if (curTouchTime - _prevTouchTime < 0.1f) // 如果这两次点中时间小于0.1秒
                    {
                        // Set when a touch began without movement; discards one rotation frame.
                        if (_skipNext)
                        {
                            _skipNext = false;
                        }
                        else
                        {
                            Touch t1 = Input.GetTouch(0);
                            Vector2 pos = t1.deltaPosition;
                            // The larger delta axis wins, at 2.5 degrees per pixel: horizontal
                            // motion spins around the camera's up axis, vertical motion tilts
                            // around its right axis. For example, a 10-pixel left swipe turns 25
                            // degrees.
                            if (Mathf.Abs(pos.x) > Mathf.Abs(pos.y))
                            {
                                transform.Rotate(Single<GameManager>.get.ARCamera.GetComponent<Transform>().up, -t1.deltaPosition.x  * 2.5f, Space.World);
                            }
                            else
                            {
                                transform.Rotate(Single<GameManager>.get.ARCamera.GetComponent<Transform>().right, t1.deltaPosition.y * 2.5f, Space.World);
                            }
                        }
                    }
                    else  // 否则
                    {
                        // 获取触碰点
                        Touch t1 = Input.GetTouch(0);
                        // 获取距离移动向量
                        Vector2 t1Vector = t1.deltaPosition;
                        // 如果移动向量为（0,0），这里会造成两次点中时间大于0.1秒后的下一次滑动失效
                        if (t1Vector == Vector2.zero)
                            _skipNext = true;
                    }
                    _prevTouchTime = curTouchTime;
                }

                break;
            case 2:
                // 获取两个触碰点
                Touch touch1 = Input.GetTouch(0);
                // The baseline is stored when the second finger lands, so the first pinch frame
                // scales from that distance.
                Touch touch2 = Input.GetTouch(1);
                // 如果第二个触碰点是开始阶段
                if (touch2.phase == TouchPhase.Began)
                {
                    // 保存本帧两个触碰点
                    _preTouch1 = touch1;
                    _preTouch2 = touch2;
                }
                else
                {
                    // 得到上一帧两个触碰点的距离
                    float distancePre = Vector2.Distance(_preTouch1.position, _preTouch2.position);
                    // 得到本帧两个触碰点的距离
                    float distanceCur = Vector2.Distance(touch1.position, touch2.position);
                    // 产生与缩放倍数成必然正比的值
                    float distance = (distanceCur - distancePre) * _ScaleFactor;
                    // The distance change times _ScaleFactor is added to every axis; for example,
                    // fingers moving 100 pixels apart with factor 0.001 add 0.1. A result at or
                    // past the bounds is dropped for that frame, though the baseline still
                    // advances.
                    Vector3 scale = transform.localScale + Vector3.one * distance;
                    if (scale.x > _MinScale && scale.x < _MaxScale)
                    {
                        transform.localScale = scale;
                    }

                    // 保存本帧两个触碰点
                    _preTouch1 = touch1;
                    _preTouch2 = touch2;
                }
                break;
        }

        // 按住恐龙摸地
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = _ARCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.tag == Statics.Tag.Dragon)
                {
                    _isPressing = true;
                }
            }
        }

        if (_isPressing)
        {
            if (Input.GetMouseButtonUp(0))
            {
                _isPressing = false;

                // Presses held 0.1 s or longer are holds, not taps, and only reset the timer.
                if (_pressTime < 0.1f)
                {
                    Single<DragonAnimatorController>.get.PlayRandom();
                }
                _pressTime = 0;
            }
            else
            {
                _pressTime += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Keeps the dragon at its original screen depth and keeps its offset from the touch point, so
    /// it does not jump to the finger. The loop runs every physics step until button 0 is released.
    /// </summary>
    IEnumerator _IOnDrag()
    {
        _isDraging = true;

        Vector3 dragonScreenPos = _ARCamera.WorldToScreenPoint(transform.position);
        Vector3 inputScreenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragonScreenPos.z);
        Vector3 offset = transform.position - _ARCamera.ScreenToWorldPoint(inputScreenPos);
        while (Input.GetMouseButton(0))
        {
            Vector3 curScreenPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dragonScreenPos.z);
            Vector3 curPos = _ARCamera.ScreenToWorldPoint(curScreenPos) + offset;
            transform.position = curPos;
            yield return new WaitForFixedUpdate();
        }

        _isDraging = false;
    }
}
