// Stand-in for Unity's built-in components (not Unity's code): cameras, renderers, colliders and
// raycast, the animator with its clip events, audio sources and the microphone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Camera : Component
    {
        public bool orthographic;
        public float orthographicSize = 1f;
        public float fieldOfView = 60f;

        // Half the view's width and height at a depth.
        private Vector2 _Half(float depth)
        {
            float h = orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360);
            return new Vector2(h * Screen.width / Screen.height, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = _Half(p.z);
            return new Vector3((p.x / half.x + 1) * Screen.width / 2, (p.y / half.y + 1) * Screen.height / 2, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = _Half(position.z);
            var p = new Vector3((position.x * 2 / Screen.width - 1) * half.x, (position.y * 2 / Screen.height - 1) * half.y, position.z);
            return transform.position + transform.rotation * p;
        }

        // From a perspective camera's position through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, ScreenToWorldPoint(new Vector3(position.x, position.y, 1)) - transform.position);
        }
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled collider on the ray, each taken as a sphere around its object.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float best = float.MaxValue;
            // Only enabled SphereColliders are tested, with the radius scaled by the x scale
            // alone. Unity also tests other collider shapes and scales a sphere's radius by its
            // largest axis.
            foreach (var c in Engine.Find<SphereCollider>(false).Where(c => c.enabled))
            {
                Vector3 to = c.transform.position - ray.origin;
                float along = Vector3.Dot(to, ray.direction);
                float r = c.radius * c.transform.lossyScale.x, miss = (to - ray.direction * along).sqrMagnitude;
                if (along >= 0 && miss <= r * r && along - (float)Math.Sqrt(r * r - miss) < best)
                {
                    best = along - (float)Math.Sqrt(r * r - miss);
                    hit.collider = c;
                }
            }
            return hit.collider != null;
        }
    }

    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public int intParameter;
    }

    public struct AnimatorStateInfo
    {
        internal string state;

        public bool IsName(string name)
        {
            return state == name;
        }
    }

    /// <summary>
    /// A trigger moves to its state in the transition table, or to the state of its own name; the
    /// current state's clip loops each second and sends its events to the object.
    /// </summary>
    public class Animator : Behaviour
    {
        public string state = "None";
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        public Dictionary<string, AnimationEvent[]> clips = new Dictionary<string, AnimationEvent[]>();
        private float _time;

        /// <summary>
        /// In this stub a trigger switches state at once, restarts the clip clock and prints a
        /// line. In Unity a trigger only sets a parameter that the controller's transitions consume
        /// on a later update.
        /// </summary>
        public void SetTrigger(string name)
        {
            string to;
            if (!transitions.TryGetValue(name, out to))
            {
                to = name;
            }
            Engine.Print("animator " + gameObject.name + " trigger " + name + " -> " + to);
            state = to;
            _time = 0;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = state };
        }

        private void Update()
        {
            string playing = state;
            float from = _time;
            _time += Time.deltaTime;
            AnimationEvent[] events;
            if (clips.TryGetValue(playing, out events))
            {
                foreach (var e in events)
                {
                    // Every clip is treated here as one second long and looping, so an event at
                    // 0.95 fires at 0.95, 1.95 and so on. Unity places events along the clip's
                    // real length.
                    if (state == playing && Math.Floor(_time - e.time) > Math.Floor(from - e.time))
                    {
                        gameObject.SendMessage(e.functionName, e.intParameter);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A silent placeholder with a name and a length; the microphone's clip holds samples.
    /// </summary>
    public class AudioClip : Object
    {
        public float length;
        internal float[] samples = new float[0];

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && samples.Length > 0; i++)
            {
                data[i] = samples[(offsetSamples + i) % samples.Length];
            }
            return true;
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1f;
        private float _end;

        public bool isPlaying
        {
            get { return clip != null && Time.time < _end; }
        }

        /// <summary>
        /// Play makes no sound here. It prints and counts the clip as playing for its length over
        /// the pitch's absolute value: 1.5 s at pitch 0.5 gives 3 s. Unity plays the audio.
        /// </summary>
        public void Play()
        {
            Engine.Print("audio play " + clip.name + " pitch " + pitch);
            _end = Time.time + clip.length / Math.Abs(pitch);
        }

        public void Stop()
        {
            Engine.Print("audio stop " + clip.name);
            _end = 0;
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            // This stub only prints; Unity creates a temporary object that plays the clip.
            Engine.Print("audio play " + clip.name + " at " + position);
        }
    }

    /// <summary>
    /// Records from the WAV file the host names (silence without one), advancing with game time.
    /// </summary>
    public static class Microphone
    {
        internal static string input;
        private static AudioClip _clip;
        private static int _startFrame, _frequency;
        private static bool _loop, _on;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            Engine.Print("microphone start " + (input ?? "(silence)"));
            _clip = new AudioClip("Microphone", lengthSec) { samples = _Read(input, lengthSec * frequency, frequency) };
            _startFrame = Engine.frame;
            _frequency = frequency;
            _loop = loop;
            _on = true;
            return _clip;
        }

        private static int _Recorded
        {
            get { return (int)((long)(Engine.frame - _startFrame) * _frequency / Engine.Fps); }
        }

        public static int GetPosition(string deviceName)
        {
            if (!_on)
            {
                return 0;
            }
            return _loop ? _Recorded % _clip.samples.Length : Math.Min(_Recorded, _clip.samples.Length);
        }

        public static bool IsRecording(string deviceName)
        {
            return _on && (_loop || _Recorded < _clip.samples.Length);
        }

        public static void End(string deviceName)
        {
            if (_on)
            {
                Engine.Print("microphone end");
            }
            _on = false;
        }

        // 16-bit PCM WAV, first channel, taken at the clip's frequency.
        private static float[] _Read(string file, int count, int frequency)
        {
            var samples = new float[count];
            if (file == null)
            {
                return samples;
            }
            byte[] b = File.ReadAllBytes(file);
            int channels = 1, rate = frequency;
            for (int at = 12; at + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, at, 4);
                int size = BitConverter.ToInt32(b, at + 4);
                at += 8;
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(b, at + 2);
                    rate = BitConverter.ToInt32(b, at + 4);
                }
                else if (id == "data")
                {
                    long frames = Math.Min(size, b.Length - at) / (2 * channels);
                    for (int i = 0; i < count && (long)i * rate / frequency < frames; i++)
                    {
                        samples[i] = BitConverter.ToInt16(b, at + (int)((long)i * rate / frequency) * 2 * channels) / 32768f;
                    }
                    break;
                }
                at += size + (size & 1);
            }
            return samples;
        }
    }
}
