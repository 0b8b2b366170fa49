// Stand-in for Unity's player services (not Unity's code): time, screen, touch input, Application,
// PlayerPrefs in a file, WWW over real HTTP, the Android bridge, scene loading and yield types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.frame / Engine.Fps; }
        }

        public static float deltaTime
        {
            // Every frame lasts exactly 1/Fps here, unlike Unity, where deltaTime is the measured
            // length of the last frame.
            get { return 1f / Engine.Fps; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Plain settable fields with a fixed 1280x720 default, unlike Unity, where width and
        /// height are read-only and follow the real screen.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended
    }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>
    /// Fingers on the screen; mouse button 0 and mousePosition follow the first finger.
    /// </summary>
    public static class Input
    {
        private static Touch[] _touches = new Touch[0];
        private static bool _down, _up;

        public static int touchCount
        {
            get { return _touches.Length; }
        }

        public static Vector3 mousePosition { get; private set; }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _up;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && _touches.Length > 0 && _touches[0].phase != TouchPhase.Ended;
        }

        // Fingers down or moved to these points for the next frame.
        internal static void Press(Vector2[] points)
        {
            var touches = new Touch[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                bool held = i < _touches.Length;
                touches[i].position = points[i];
                touches[i].deltaPosition = held ? points[i] - _touches[i].position : Vector2.zero;
                touches[i].phase = !held ? TouchPhase.Began : touches[i].deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            }
            _down = _touches.Length == 0;
            _touches = touches;
            mousePosition = points[0];
        }

        internal static void Lift()
        {
            _up = _touches.Length > 0;
            for (int i = 0; i < _touches.Length; i++)
            {
                _touches[i].phase = TouchPhase.Ended;
                _touches[i].deltaPosition = Vector2.zero;
            }
        }

        // After a frame, lifted fingers are gone and the others rest where they are.
        internal static void EndFrame()
        {
            _down = _up = false;
            if (_touches.Any(t => t.phase == TouchPhase.Ended))
            {
                _touches = new Touch[0];
            }
            for (int i = 0; i < _touches.Length; i++)
            {
                _touches[i].phase = TouchPhase.Stationary;
                _touches[i].deltaPosition = Vector2.zero;
            }
        }
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        English,
        Japanese
    }

    public static class Application
    {
        private static string _dataPath;
        private static readonly byte[] _blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        public static string persistentDataPath
        {
            get { return _dataPath ?? (persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent")); }
            // This setter exists only in the stub and creates the folder; in Unity
            // persistentDataPath is read-only.
            set { _dataPath = Directory.CreateDirectory(value).FullName; }
        }

        // From LANG, as a phone gives its system language.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("zh") ? SystemLanguage.ChineseSimplified : lang.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints the address, unlike Unity, which opens it.
            Engine.Print("OpenURL " + url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        // A blank placeholder image, written a frame later.
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(persistentDataPath, filename);
            Engine.Later(1f / Engine.Fps, () =>
            {
                File.WriteAllBytes(path, _blankPng);
                Engine.Print("file written " + path);
            });
        }
    }

    /// <summary>
    /// Kept in a file in persistentDataPath, one key=value a line.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string _file;
        private static Dictionary<string, string> _prefs;

        private static Dictionary<string, string> _Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (file != _file)
                {
                    _file = file;
                    _prefs = File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1)) : new Dictionary<string, string>();
                }
                return _prefs;
            }
        }

        public static bool HasKey(string key)
        {
            return _Prefs.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return _Prefs.TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            _Prefs[key] = value;
        }

        public static void Save()
        {
            var prefs = _Prefs.Select(p => p.Key + "=" + p.Value).ToArray();
            File.WriteAllLines(_file, prefs);
            Engine.Print("file written " + _file);
        }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Engine.Print("error: " + message);
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The encoding argument is ignored here; Unity uses it to encode the value.
        /// </summary>
        public void AddField(string fieldName, string value, Encoding e)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    /// <summary>
    /// A real HTTP request, GET or a POST of the form, through the http_proxy setting; error is set
    /// when it fails or the status is not 2xx. It is done when constructed.
    /// </summary>
    public class WWW : IDisposable
    {
        public string text, error;

        /// <summary>
        /// The request blocks until its reply or failure, unlike Unity's WWW, which runs in the
        /// background and is polled or yielded on.
        /// </summary>
        public WWW(string url, WWWForm form = null)
        {
            Engine.Print("WWW " + (form == null ? "GET " : "POST ") + url);
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy), Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy) };
            using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
            {
                try
                {
                    var response = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                    text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.GetBaseException().Message;
                }
            }
            if (error != null)
            {
                Engine.Print("WWW error " + error);
            }
        }

        // The request's client is released when it ends, so nothing is left to free here.
        public void Dispose()
        {
        }
    }

    public class AndroidJavaObject
    {
        protected readonly string _name;

        public AndroidJavaObject(string name)
        {
            _name = name;
        }

        public void Call(string methodName, params object[] args)
        {
            // Only prints the call, unlike Unity, which invokes the Java method.
            Engine.Print("android " + _name + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            // Returns a new object named after the field instead of reading the Java static field
            // as Unity does.
            return (T)(object)new AndroidJavaObject(_name + "." + fieldName);
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public bool allowSceneActivation = true;

        // A scene built in code is ready at once; it waits at 0.9 for activation, as in the engine.
        public float progress
        {
            get { return 0.9f; }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForFixedUpdate
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is switched at the end of the frame in which allowSceneActivation is set.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.loading = new AsyncOperation { scene = sceneName };
        }
    }
}
