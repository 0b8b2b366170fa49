/*
 * Drives the game from a text script with no window. Main registers and loads the scenes through
 * Start, then passes each input line to Run until input ends or Engine.quitting is set. Run takes
 * the first word as the command and the rest as its argument text, which is split again on spaces
 * for commands with several arguments. Commands that name objects resolve them through _Find,
 * which prints an error and returns null on no match, so each caller stops quietly. Only wait,
 * touch, lift and click advance frames; the other commands change state or print without stepping.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Does the engine's part: registers the scenes, starts the start scene and runs frames on the
/// commands read from standard input, one a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start();
        string line;
        while (!Engine.quitting && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
        // When input simply ends, the run closes through the same Application.Quit call as the
        // quit command, and the call is skipped if quitting is already set.
        if (!Engine.quitting)
        {
            Application.Quit();
        }
    }

    public static void Start()
    {
        Engine.Reset();
        Engine.AddScene(Statics.Scene.Start, Scenes.BuildStart);
        Engine.AddScene(Statics.Scene.Play, Scenes.BuildPlay);
        Engine.Load(Statics.Scene.Start);
    }

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait":
                // Seconds become a rounded frame count. With Fps at 30, "wait 0.5" gives 15 steps.
                // The loop stops early once a frame sets quitting.
                for (int n = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) * Engine.Fps); n > 0 && !Engine.quitting; n--)
                {
                    Engine.Step();
                }
                break;
            case "detect":
                _Detect(rest);
                break;
            case "touch":
                // Each argument is an x,y pair with invariant-culture decimals, so "touch 100,200
                // 300,400" presses two points before one frame runs.
                Input.Press(args.Select(p => p.Split(',')).Select(p => new Vector2(_Float(p[0]), _Float(p[1]))).ToArray());
                Engine.Step();
                break;
            case "lift":
                Input.Lift();
                Engine.Step();
                break;
            case "click":
                // The optional third argument is cut from the raw rest text so it can hold spaces:
                // "click Btn OnPick Some Text" passes "Some Text".
                _Click(args[0], args[1], args.Length > 2 ? rest.Split(' ', 3)[2] : null);
                break;
            case "type":
                // The text is everything after the object name, with its spaces kept.
                _Type(args[0], rest.Split(' ', 2)[1]);
                break;
            case "screen":
                Screen.width = int.Parse(args[0]);
                Screen.height = int.Parse(args[1]);
                break;
            case "mic":
                Microphone.input = rest;
                break;
            case "pause":
            case "resume":
                // Pause sends true and resume sends false to every receiver of OnApplicationPause.
                Engine.Broadcast("OnApplicationPause", words[0] == "pause");
                break;
            case "show":
                _Show(rest);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Engine.Print("error: unknown command " + line);
                break;
        }
    }

    private static float _Float(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // Found by name anywhere in the loaded scene, active or not; "a/b" is b under the first a.
    private static GameObject _Lookup(string name)
    {
        string[] path = name.Split('/', 2);
        // With "a/b", only transforms named a contribute t.Find(b), and the result must still
        // carry the last path part as its name. The first match in Engine.Find's order wins.
        return Engine.Find<Transform>(true).Select(t => path.Length == 1 ? t : t.name == path[0] ? t.Find(path[1]) : null).FirstOrDefault(t => t != null && t.name == path[path.Length - 1])?.gameObject;
    }

    private static GameObject _Find(string name)
    {
        var go = _Lookup(name);
        if (go == null)
        {
            Engine.Print("error: no object " + name);
        }
        return go;
    }

    // As Vuforia's handler does for a card it sees while the object tracker runs.
    private static void _Detect(string name)
    {
        var dragon = Engine.Find<Dragon>(true).FirstOrDefault(d => d.name == name);
        // The dinosaur is shown only while the object tracker is active. Renderers and colliders
        // under its card parent are enabled, inactive children included. An unknown name does
        // nothing and prints nothing.
        if (dragon != null && Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>().IsActive)
        {
            foreach (var r in dragon.transform.parent.GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = true;
            }
            foreach (var c in dragon.transform.parent.GetComponentsInChildren<Collider>(true))
            {
                c.enabled = true;
            }
        }
    }

    // What an NGUI button's event does, in one frame.
    private static void _Click(string name, string method, string arg)
    {
        var go = _Find(name);
        if (go == null)
        {
            return;
        }
        // An argument that names an object is passed as that GameObject. Otherwise "true" or
        // "false" becomes a bool, and any other text stays a string.
        object value = arg == null ? null : (object)_Lookup(arg) ?? arg;
        bool flag;
        if (value is string && bool.TryParse(arg, out flag))
        {
            value = flag;
        }
        // The message is handed to Engine.Step as its callback, so the click and one frame happen
        // together.
        Engine.Step(() => go.SendMessage(method, value));
    }

    private static void _Type(string name, string text)
    {
        var go = _Find(name);
        // A popup list takes the text as its value. Any other found object must carry a UILabel,
        // whose text is set.
        if (go != null && go.GetComponent<UIPopupList>() != null)
        {
            go.GetComponent<UIPopupList>().value = text;
        }
        else if (go != null)
        {
            go.GetComponent<UILabel>().text = text;
        }
    }

    private static void _Show(string name)
    {
        var go = _Find(name);
        if (go == null)
        {
            return;
        }
        var t = go.transform;
        // Extra fields are added only for components the object has. Alpha and slider value use
        // invariant culture with at most three decimals, so 0.70588 prints as 0.706.
        string s = go.name + " active=" + go.activeInHierarchy + " pos=" + t.position + " rot=" + t.rotation + " scale=" + t.localScale;
        var widget = go.GetComponent<UIWidget>();
        if (widget != null)
        {
            s += string.Format(CultureInfo.InvariantCulture, " alpha={0:0.###} depth={1}", widget.alpha, widget.depth);
        }
        if (widget is UILabel)
        {
            s += " text=\"" + ((UILabel)widget).text + "\"";
        }
        if (widget is UISprite)
        {
            s += " sprite=" + ((UISprite)widget).spriteName;
        }
        if (go.GetComponent<UISlider>() != null)
        {
            s += string.Format(CultureInfo.InvariantCulture, " value={0:0.###}", go.GetComponent<UISlider>().value);
        }
        if (go.GetComponent<UIToggle>() != null)
        {
            s += " value=" + go.GetComponent<UIToggle>().value;
        }
        if (go.GetComponent<UIPopupList>() != null)
        {
            s += " value=" + go.GetComponent<UIPopupList>().value;
        }
        Engine.Print("show " + s);
    }
}
