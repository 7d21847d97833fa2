// Stand-in for the Unity engine, the host that loads the game's scripts: only the members that the
// scripts call, with the player loop and coroutines that they rest on, on a frame clock of 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// The host's player loop: the scene's objects, the frame clock and the frames that run them.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines =
            new List<(MonoBehaviour owner, IEnumerator routine)>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static int frame;

        public static float time => frame * 0.02f;

        /// <summary>
        /// One frame: Start (with focus) for new behaviours, then FixedUpdate, Update and the
        /// steps of the coroutines started before this frame, for behaviours of objects active in
        /// the hierarchy.
        /// </summary>
        public static void Frame()
        {
            (MonoBehaviour owner, IEnumerator routine)[] waiting = coroutines.ToArray();
            MonoBehaviour[] behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.gameObject.activeInHierarchy && started.Add(behaviour))
                {
                    Send(behaviour, "Start");
                    Send(behaviour, "OnApplicationFocus", true);
                }
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                Send(behaviour, "FixedUpdate");
            }

            foreach (MonoBehaviour behaviour in behaviours)
            {
                Send(behaviour, "Update");
            }

            foreach ((MonoBehaviour owner, IEnumerator routine) coroutine in waiting)
            {
                // A routine stops with its behaviour's object, or when it has no step left.
                if (!objects.Contains(coroutine.owner.gameObject) ||
                    !(coroutine.routine.Current is CustomYieldInstruction wait && wait.keepWaiting) &&
                    !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }

            frame++;
            Input.down = KeyCode.None;
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Holds the key down for the next frame.
        /// </summary>
        public static void Press(KeyCode key)
        {
            Input.down = key;
        }

        /// <summary>
        /// Taps the button on the named object; only a shown button that can be pressed answers.
        /// </summary>
        public static bool Click(string name)
        {
            Button button = GameObject.Find(name)?.GetComponent<Button>();
            if (button == null || !button.interactable)
            {
                return false;
            }

            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Calls the behaviour's message method, public or not, as the engine does by name, while
        /// its object is in the scene and active.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (objects.Contains(behaviour.gameObject) && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.GetType()
                    .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// A live copy of the original, with copies of its components, in the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.transform.position = position;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                copy.Add(component.Copy());
            }

            return copy;
        }

        public static void Destroy(GameObject gameObject)
        {
            Host.objects.Remove(gameObject);
        }

        public static void DontDestroyOnLoad(GameObject target)
        {
            target.kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Transform transform => (Transform)components[0];

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        /// <summary>
        /// Attaches the component; a behaviour is woken at once when its object is in the scene.
        /// </summary>
        internal Component Add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.Send(behaviour, "Awake");
            }

            return component;
        }

        public static GameObject Find(string name) =>
            Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component Copy() => (Component)MemberwiseClone();
    }

    /// <summary>
    /// Position and scale are kept in world space; the parent only decides what is shown.
    /// </summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }

        public void SetParent(Transform parent)
        {
            this.parent = parent;
        }

        public void Translate(float x, float y, float z)
        {
            position = new Vector3(position.x + x, position.y + y, position.z + z);
        }
    }

    public class MonoBehaviour : Component
    {
        /// <summary>
        /// Runs the routine to its first yield at once; the player loop steps it from the next frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                Host.coroutines.Add((this, routine));
            }
        }

        /// <summary>
        /// Writes to the log, which is standard error here, not the screen.
        /// </summary>
        public static void print(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class CustomYieldInstruction
    {
        public virtual bool keepWaiting => false;
    }

    public class WaitForEndOfFrame : CustomYieldInstruction
    {
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float end;

        public WaitForSecondsRealtime(float time)
        {
            end = Host.time + time;
        }

        public override bool keepWaiting => Host.time < end;
    }

    public class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    /// <summary>
    /// An HTTP GET made at once, as UnityWebRequest makes it; yielding it waits one frame.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string url;
        private readonly UnityWebRequest request;

        public WWW(string url)
        {
            this.url = url;
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public string error => request.isNetworkError || request.isHttpError ? "cannot fetch " + url : null;

        public AudioClip GetAudioClip() => error == null ? new AudioClip(url, request.downloadHandler.data) : null;

        public void Dispose()
        {
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// Moves at most maxDistanceDelta towards target, landing on it exactly when it is that near.
        /// </summary>
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            float dx = target.x - current.x, dy = target.y - current.y, dz = target.z - current.z;
            float distance = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (distance <= maxDistanceDelta)
            {
                return target;
            }

            float step = maxDistanceDelta / distance;
            return new Vector3(current.x + dx * step, current.y + dy * step, current.z + dz * step);
        }

        /// <summary>
        /// Equal when nearer than 1e-5, as in the engine.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) =>
            (a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z) < 1e-10f;

        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public static readonly Color black = new Color(0), white = new Color(1);

        private float brightness;

        private Color(float brightness)
        {
            this.brightness = brightness;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public enum KeyCode
    {
        None,
        Space
    }

    public static class Input
    {
        internal static KeyCode down;

        public static bool GetKeyDown(KeyCode key) => key == down;
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object value) ? (int)value : defaultValue;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object value) ? (string)value : defaultValue;

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static readonly string persistentDataPath =
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "MusicQuiz")).FullName;

        /// <summary>
        /// False: the stand-in plays the device.
        /// </summary>
        public static bool isEditor => false;
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Writes a blank 1x1 PNG under persistentDataPath, as the device would write the frame.
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="));
        }
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    /// <summary>
    /// A clip from WAV bytes, named by its URL; its length comes from the WAV header.
    /// </summary>
    public class AudioClip : Object
    {
        public readonly float length;

        public AudioClip(string name, byte[] wav)
        {
            this.name = name;
            length = BitConverter.ToInt32(wav, 40) / (float)BitConverter.ToInt32(wav, 28);
        }
    }

    /// <summary>
    /// Plays silently: isPlaying holds until the clip's length has passed on the frame clock.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        private float startTime;
        private bool playing;

        public bool isPlaying => playing && clip != null && Host.time < startTime + clip.length;

        public void Play()
        {
            startTime = Host.time;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>
    /// The device's Java side: records the calls made on it, and startActivity keeps the intent
    /// that it was given, so a share can be seen.
    /// </summary>
    public class AndroidJavaObject
    {
        public static AndroidJavaObject startedActivity;

        private string record;

        public AndroidJavaObject(string className, params object[] args)
        {
            record = className + "(" + string.Join(", ", args) + ")";
        }

        public void Call(string methodName, params object[] args)
        {
            record += "." + methodName + "(" + string.Join(", ", args) + ")";
            if (methodName == "startActivity")
            {
                startedActivity = (AndroidJavaObject)args[0];
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public T GetStatic<T>(string fieldName) =>
            (T)(typeof(T) == typeof(string) ? fieldName : (object)new AndroidJavaObject(fieldName));

        public T CallStatic<T>(string methodName, params object[] args) =>
            (T)(object)new AndroidJavaObject(methodName, args);

        public override string ToString() => record;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
