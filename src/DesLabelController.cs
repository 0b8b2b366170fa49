/*
 * Shows the description label for the active dragon on a background widget, plays the attached
 * audio, and fades the panel out after a delay. Show toggles between two results. A call while
 * hidden activates the child under Labels named after GameManager's active dragon; a call while
 * showing hides it and stops the audio. Update counts up to _delayTime seconds while showing, then
 * eases the background alpha toward zero and hides the label once alpha falls to 0.01 or below.
 * Reset, which OnDisable also calls, clears the timer, alpha and label.
 */
using UnityEngine;

public class DesLabelController : Single<DesLabelController>
{
    private const float _delayTime = 60f;      // 延迟60秒
    private const float _fadeSpeed = 5;
    
    private UIWidget _bgWidget;
    private float _timer;
    private AudioSource _audioSouce;
    private UILabel _curLabel;    // 当前labels中的某一个
    private bool _isShowing;

	public bool IsShowing{
		get { return _isShowing; }
	}
    void Awake()
    {
        base.Awake();
        _isShowing = false;
        _bgWidget = GetComponent<UIWidget>();
        _bgWidget.alpha = 0;
        _timer = 0;
        _audioSouce = GetComponent<AudioSource>();
    }

    public void Reset()
    {
        if (_curLabel != null)
        {
            _curLabel.gameObject.SetActive(false);
        }
        _isShowing = false;
        _bgWidget.alpha = 0;
        _timer = 0;
    }

    public void Show()
    {
        StartCoroutine(_IShow());
    }

    System.Collections.IEnumerator _IShow()
    {
        if (_isShowing == false)
        {
            _curLabel = transform.Find("Labels/" + Single<GameManager>.get.activeDragon.name).GetComponent<UILabel>();
            _curLabel.gameObject.SetActive(true);

            if (_audioSouce.isPlaying == false)
            {
                _audioSouce.Play();
            }

            _timer = 0;
            _isShowing = true;
            yield return 0;
            _bgWidget.alpha = 1;
        }
        else
        {
            if (_audioSouce.isPlaying)
            {
                _audioSouce.Stop();
            }
            _bgWidget.alpha = 0;
            _isShowing = false;
            _curLabel.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (_isShowing)
        {
            if (_timer < _delayTime)
            {
                _timer += Time.deltaTime;
            }
            else
            {
                if (_bgWidget.alpha > 0.01f)
                {
                    // Lerp with 5 × deltaTime removes a fixed share of the remaining alpha each
                    // frame, so the fade slows near zero; at 60 fps about 8% of what is left goes
                    // per frame.
                    _bgWidget.alpha = Mathf.Lerp(_bgWidget.alpha, 0,  _fadeSpeed * Time.deltaTime);
                }
                else
                {
                    _bgWidget.alpha = 0;
                    _isShowing = false;
                    _curLabel.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnTypeWriterFinished()
    {
        if (_audioSouce.isPlaying)
        {
            _audioSouce.Stop();
        }
    }

    public void OnDisable()
    {
        base.OnDisable();
        Reset();
    }
}
