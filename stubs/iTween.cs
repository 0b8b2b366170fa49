// Stand-in for iTween's MoveTo (not iTween's code): moves the object's world position to a spot
// over a time, or at a speed, looping where asked.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType
    {
        none,
        loop
    }

    public enum EaseType
    {
        linear
    }

    private Vector3 _from, _to;
    private float _duration, _time;
    private bool _loop;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    // A new move on the same object replaces the one it has.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
        tween._from = target.transform.position;
        tween._to = (Vector3)args["position"];
        tween._duration = args.ContainsKey("speed") ? Vector3.Distance(tween._from, tween._to) / (float)args["speed"] : (float)args["time"];
        tween._loop = args.ContainsKey("looptype") && (LoopType)args["looptype"] == LoopType.loop;
        tween._time = 0;
        tween.enabled = true;
    }

    private void Update()
    {
        _time += Time.deltaTime;
        transform.position = Vector3.Lerp(_from, _to, _time / _duration);
        if (_time >= _duration)
        {
            if (_loop)
            {
                _time = 0;
            }
            else
            {
                enabled = false;
            }
        }
    }
}
