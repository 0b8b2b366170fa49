// Stand-in for the Vuforia AR library (not Vuforia's code): the object tracker knows whether it
// runs, and camera focus changes are printed.
using UnityEngine;

namespace Vuforia
{
    public class ObjectTracker
    {
        public bool IsActive { get; private set; }

        public bool Start()
        {
            Engine.Print("tracker start");
            return IsActive = true;
        }

        public void Stop()
        {
            Engine.Print("tracker stop");
            IsActive = false;
        }
    }

    public class TrackerManager
    {
        public static readonly TrackerManager Instance = new TrackerManager();
        private readonly ObjectTracker _objectTracker = new ObjectTracker();

        public T GetTracker<T>() where T : class
        {
            return _objectTracker as T;
        }
    }

    public class CameraDevice
    {
        public enum FocusMode
        {
            FOCUS_MODE_CONTINUOUSAUTO
        }

        public static readonly CameraDevice Instance = new CameraDevice();

        public bool SetFocusMode(FocusMode mode)
        {
            Engine.Print("camera focus " + mode);
            return true;
        }
    }
}
