// Stand-in for Unity's application, log, device, input and camera APIs, and EngineHost: the side the host
// (the example start, the tests) uses to pick the platform, feed touch and mouse input and run frames.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Plain fields with no effect here, while in Unity targetFrameRate caps the frame rate and
        /// runInBackground keeps the player updating when it loses focus.
        /// </summary>
        public static int targetFrameRate;
        public static bool runInBackground;
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// The same folder next to the program on every platform, where Unity's path depends on the
        /// platform, inside the app package on Android.
        /// </summary>
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
        internal static void Reset() => logMessageReceived = null;
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);

        /// <summary>Reaches logMessageReceived even with the logger off.</summary>
        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            if (unityLogger.logEnabled)
                Console.Error.WriteLine("[Exception] " + condition);
            Application.Log(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled)
                return;
            Console.WriteLine("[" + type + "] " + message);
            Application.Log(message?.ToString(), Environment.StackTrace, type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size in settable fields, where Unity's Screen.width and height are
        /// read-only and report the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static float shadowDistance;
        public static int vSyncCount;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed string, where Unity reports the device's model.
        /// </summary>
        public static string deviceModel => "stand-in device";
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public static class Handheld
    {
        public static void Vibrate() => EngineHost.Vibrations++;
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static Touch? _touch;
        internal static Vector2? pointer;
        public static int touchCount => _touch == null ? 0 : 1;
        /// <summary>
        /// The index is ignored and the single touch comes back, or reading Value throws
        /// InvalidOperationException when there is none, whereas Unity checks the index against its
        /// list of touches.
        /// </summary>
        public static Touch GetTouch(int index) => _touch.Value;

        internal static void Reset()
        {
            pointer = null;
            _touch = null;
        }

        internal static void Update()
        {
            bool held = _touch != null && _touch.Value.phase != TouchPhase.Ended;
            if (pointer is Vector2 p)
            {
                TouchPhase phase = !held ? TouchPhase.Began : (p - _touch.Value.position).magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
                _touch = new Touch { position = p, phase = phase };
            }
            else
            {
                _touch = held ? new Touch { position = _touch.Value.position, phase = TouchPhase.Ended } : (Touch?)null;
            }
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360), aspect = (float)Screen.width / Screen.height;
            return new Vector3((p.x / (p.z * tan * aspect) + 1) / 2 * Screen.width, (p.y / (p.z * tan) + 1) / 2 * Screen.height, p.z);
        }
    }

    /// <summary>The host's side of the engine stand-in; not part of Unity's API.</summary>
    public static class EngineHost
    {
        private static GameObject _over, _lastOver, _pressedOn;
        private static bool _pressed, _wasPressed;

        /// <summary>How many times the device was asked to vibrate.</summary>
        public static int Vibrations { get; internal set; }

        public static RuntimePlatform Platform
        {
            get => Application.platform;
            set
            {
                Application.platform = value;
                if (value == RuntimePlatform.IPhonePlayer)
                    IOSHost.Bind();
            }
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Step(float deltaTime) => Engine.Step(deltaTime);

        public static void Run(float seconds, float deltaTime = 1 / 30f)
        {
            for (float t = 0; t < seconds - deltaTime / 2; t += deltaTime)
                Engine.Step(deltaTime);
        }

        /// <summary>A finger on the screen at this point, or lifted with null.</summary>
        public static void Touch(Vector2? position) => Input.pointer = position;

        /// <summary>The mouse is over this object (null for none), with its button pressed or not.</summary>
        public static void Mouse(GameObject over, bool pressed)
        {
            _over = over;
            _pressed = pressed;
        }

        /// <summary>Destroys the scene and clears the engine's state, for a fresh start.</summary>
        public static void Reset()
        {
            Engine.Reset();
            Physics.Reset();
            Application.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Debug.unityLogger.logEnabled = true;
            Input.Reset();
            _over = _lastOver = _pressedOn = null;
            _pressed = _wasPressed = false;
        }

        internal static void DispatchMouse()
        {
            if (_lastOver != _over)
            {
                if (_lastOver != null)
                    Engine.Send(_lastOver, "OnMouseExit", null);
                if (_over != null)
                    Engine.Send(_over, "OnMouseEnter", null);
                _lastOver = _over;
            }
            if (_over != null)
                Engine.Send(_over, "OnMouseOver", null);
            if (_pressed && !_wasPressed && _over != null)
                Engine.Send(_pressedOn = _over, "OnMouseDown", null);
            else if (_pressed && _pressedOn != null)
                Engine.Send(_pressedOn, "OnMouseDrag", null);
            else if (!_pressed && _pressedOn != null)
            {
                Engine.Send(_pressedOn, "OnMouseUp", null);
                _pressedOn = null;
            }
            _wasPressed = _pressed;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Scenes are not rebuilt here: the host builds the one scene itself.</summary>
        public static void LoadScene(string sceneName) { }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
