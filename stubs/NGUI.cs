// Stand-in for the NGUI widgets the game uses (not NGUI's code): widgets that hold their values,
// anchoring, toggle groups, TweenAlpha and the typewriter, each sending its finish message.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
    public int depth;
    private Transform _anchor;

    public void SetAnchor(GameObject go)
    {
        SetAnchor(go.transform);
    }

    // The widget is put on its anchor and follows it.
    public void SetAnchor(Transform t)
    {
        _anchor = t;
        Update();
    }

    private void Update()
    {
        if (_anchor != null)
        {
            transform.position = _anchor.position;
        }
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UIPanel : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
    public float value;
}

public class UIPopupList : MonoBehaviour
{
    public string value;
}

/// <summary>
/// Ticking one toggle of a group unticks the others.
/// </summary>
public class UIToggle : MonoBehaviour
{
    public int group;
    private bool _value;

    public bool value
    {
        get { return _value; }
        set
        {
            _value = value;
            if (value && group != 0)
            {
                foreach (var other in Engine.Find<UIToggle>(true).Where(t => t != this && t.group == group))
                {
                    other._value = false;
                }
            }
        }
    }
}

/// <summary>
/// Fades its widget from 'from' to 'to' when enabled; when done it turns itself off and sends
/// callWhenFinished, with its own object, to eventReceiver.
/// </summary>
public class TweenAlpha : MonoBehaviour
{
    public float from = 1f;
    public float to = 0f;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    private float _time;

    private void OnEnable()
    {
        _time = 0;
        GetComponent<UIWidget>().alpha = from;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        GetComponent<UIWidget>().alpha = Mathf.Lerp(from, to, _time / duration);
        if (_time >= duration)
        {
            enabled = false;
            eventReceiver.SendMessage(callWhenFinished, gameObject);
        }
    }
}

/// <summary>
/// Types its label's text out each time it is shown, then sends callWhenFinished to eventReceiver.
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
    public float charsPerSecond = 20f;
    public GameObject eventReceiver;
    public string callWhenFinished;
    private string _text;
    private float _time;
    private bool _typing;

    private void OnEnable()
    {
        var label = GetComponent<UILabel>();
        _text = _text ?? label.text;
        label.text = "";
        _time = 0;
        _typing = true;
    }

    private void Update()
    {
        if (!_typing)
        {
            return;
        }
        _time += Time.deltaTime;
        int shown = System.Math.Min(_text.Length, (int)(_time * charsPerSecond));
        GetComponent<UILabel>().text = _text.Substring(0, shown);
        if (shown == _text.Length)
        {
            _typing = false;
            eventReceiver.SendMessage(callWhenFinished);
        }
    }
}
