// Stand-in for the Unity engine's player loop (not Unity's code): scenes, the lifecycle messages,
// coroutines, Instantiate and Destroy, at 60 frames a second of game time. Every effect that leaves
// the game is printed as one line with the game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Game time moves only when Step is called, exactly 1/60 second per frame, unlike Unity, where
    /// frame time follows the real frame rate; destruction and Instantiate also differ from Unity,
    /// as noted below.
    /// </summary>
    public static class Engine
    {
        internal const int Fps = 60;
        internal static int frame;
        internal static bool building;
        internal static AsyncOperation loading;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        public static bool quitting;

        private class Routine
        {
            public MonoBehaviour owner;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public int resume;
            public bool dead;
        }

        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly List<KeyValuePair<int, Action>> _timers = new List<KeyValuePair<int, Action>>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Print(string text)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.000}] {1}", Time.time, text));
        }

        /// <summary>
        /// A fresh start of the program: the loaded scene is unloaded and game time starts at zero.
        /// </summary>
        public static void Reset()
        {
            Unload();
            _scenes.Clear();
            frame = 0;
            quitting = false;
            Input.Lift();
            Input.EndFrame();
        }

        public static void AddScene(string name, Action build)
        {
            _scenes[name] = build;
        }

        public static void Load(string name)
        {
            Print("scene load " + name);
            Unload();
            building = true;
            try
            {
                _scenes[name]();
            }
            finally
            {
                building = false;
            }
            foreach (var go in roots.ToArray())
            {
                SyncTree(go);
            }
        }

        private static void Unload()
        {
            foreach (var go in roots.ToArray())
            {
                Kill(go);
            }
            _routines.Clear();
            _timers.Clear();
            loading = null;
        }

        /// <summary>
        /// Takes an object built in code out of the scene, as an asset to Instantiate.
        /// </summary>
        public static void Prefab(GameObject go)
        {
            roots.Remove(go);
            go.inScene = false;
        }

        /// <summary>
        /// One frame: Start, the input event if any, Update, coroutines, timers, then a scene switch.
        /// </summary>
        public static void Step(Action input = null)
        {
            frame++;
            foreach (var b in behaviours.ToArray())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            if (input != null)
            {
                input();
            }
            foreach (var b in behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Call(b, "Update");
                }
            }
            foreach (var r in _routines.ToArray())
            {
                if (!r.dead && r.resume <= frame)
                {
                    Advance(r);
                }
            }
            foreach (var t in _timers.Where(t => t.Key <= frame).ToArray())
            {
                _timers.Remove(t);
                t.Value();
            }
            if (loading != null && loading.allowSceneActivation)
            {
                Load(loading.scene);
            }
            Input.EndFrame();
        }

        internal static void Later(float seconds, Action action)
        {
            _timers.Add(new KeyValuePair<int, Action>(frame + Frames(seconds), action));
        }

        private static int Frames(float seconds)
        {
            return (int)Math.Ceiling(seconds * Fps - 1e-3);
        }

        public static void Broadcast(string method, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.live)
                {
                    Call(b, method, args);
                }
            }
        }

        internal static void Quit()
        {
            Print("Quit");
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            quitting = true;
        }

        /// <summary>
        /// Calls a method by name, looked up on the most derived type first; an exception is printed.
        /// </summary>
        internal static bool Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name);
            MethodInfo m;
            if (!_methods.TryGetValue(key, out m))
            {
                for (var t = key.Item1; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name);
                }
                _methods[key] = m;
            }
            if (m == null)
            {
                return false;
            }
            int count = m.GetParameters().Length;
            try
            {
                m.Invoke(target, count == 0 ? null : args.Length == count ? args : new object[count]);
            }
            catch (Exception e)
            {
                PrintError(e);
            }
            return true;
        }

        private static void PrintError(Exception e)
        {
            e = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
            string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
            Print("error: " + e.GetType().Name + ": " + e.Message + " " + at);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Print("error: Coroutine couldn't be started because the game object '" + owner.name + "' is inactive");
                return;
            }
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            _routines.Add(r);
            Advance(r);
        }

        /// <summary>
        /// Runs a coroutine to its next yield; a nested IEnumerator runs to its end first.
        /// </summary>
        private static void Advance(Routine r)
        {
            while (r.stack.Count > 0 && !r.dead)
            {
                var top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    PrintError(e);
                    break;
                }
                if (!more)
                {
                    r.stack.Pop();
                    continue;
                }
                var inner = top.Current as IEnumerator;
                if (inner != null)
                {
                    r.stack.Push(inner);
                    continue;
                }
                // Any yielded value other than an IEnumerator or a WaitForSeconds waits exactly
                // one frame here, an AsyncOperation and a WaitForEndOfFrame included, whereas
                // Unity resumes after an AsyncOperation only once it is done and after
                // WaitForEndOfFrame at the end of the same frame.
                var wait = top.Current as WaitForSeconds;
                r.resume = frame + (wait != null ? Math.Max(1, Frames(wait.seconds)) : 1);
                return;
            }
            r.dead = true;
            _routines.Remove(r);
        }

        /// <summary>
        /// Awake on first activation, then OnEnable or OnDisable as the behaviour goes live or not.
        /// Deactivation stops its coroutines.
        /// </summary>
        internal static void Sync(Behaviour b)
        {
            if (building)
            {
                return;
            }
            bool active = !b.destroyed && b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool live = active && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;
            if (live != b.live)
            {
                b.live = live;
                Call(b, live ? "OnEnable" : "OnDisable");
            }
            if (!active)
            {
                foreach (var r in _routines.Where(r => r.owner == b).ToArray())
                {
                    r.dead = true;
                    _routines.Remove(r);
                }
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour)
                {
                    Sync((Behaviour)c);
                }
            }
            foreach (var t in go.transform.children.ToArray())
            {
                SyncTree(t.gameObject);
            }
        }

        /// <summary>
        /// Destroying here sends OnDisable through Sync but never OnDestroy, which Unity sends to
        /// each destroyed component that had been awoken.
        /// </summary>
        internal static void Kill(Object obj)
        {
            if (!obj)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                go.destroyed = true;
                SyncTree(go);
                foreach (var c in go.GetComponentsInChildren<Component>(true))
                {
                    c.destroyed = c.gameObject.destroyed = true;
                    behaviours.Remove(c as Behaviour);
                }
                Reparent(go.transform, null);
                roots.Remove(go);
                return;
            }
            var component = (Component)obj;
            component.destroyed = true;
            if (component is Behaviour)
            {
                Sync((Behaviour)component);
                behaviours.Remove((Behaviour)component);
            }
            component.gameObject.components.Remove(component);
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            if (t._parent != null)
            {
                t._parent.children.Remove(t);
            }
            else
            {
                roots.Remove(t.gameObject);
            }
            t._parent = parent;
            if (parent != null)
            {
                parent.children.Add(t);
            }
            else
            {
                roots.Add(t.gameObject);
            }
        }

        /// <summary>
        /// The components of type T in the loaded scene, in hierarchy order.
        /// </summary>
        public static IEnumerable<T> Find<T>(bool includeInactive)
        {
            return roots.ToArray().SelectMany(go => go.GetComponentsInChildren<T>(includeInactive));
        }

        /// <summary>
        /// Clones a hierarchy with its components and field values; references to objects inside the
        /// original point at their copies.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3? position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var go = Copy(original, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (position.HasValue)
            {
                go.transform.position = position.Value;
                go.transform.rotation = rotation;
            }
            SyncTree(go);
            return go;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, while Unity's Instantiate appends "(Clone)" to
            // it.
            var go = new GameObject(original.name) { tag = original.tag, active = original.active };
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in original.transform.children)
            {
                Reparent(Copy(child.gameObject, map).transform, go.transform);
            }
            return go;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Every instance field without NonSerialized is copied, private ones included, whereas
            // Unity's Instantiate copies only the fields it serializes (public or marked
            // SerializeField) and leaves the rest at their initial values.
            for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                    {
                        value = mapped;
                    }
                    else if (value is Object[])
                    {
                        var array = (Object[])((Object[])value).Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            if (array[i] != null && map.TryGetValue(array[i], out mapped))
                            {
                                array[i] = mapped;
                            }
                        }
                        value = array;
                    }
                    // Reference values other than mapped objects and Object arrays, such as a List
                    // or an int array, are assigned as they are, so the clone shares them with the
                    // original; Unity's Instantiate gives the copy its own serialized lists and
                    // arrays.
                    f.SetValue(to, value);
                }
            }
        }
    }
}
