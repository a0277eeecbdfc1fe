// Stands in for the Unity engine: the player loop, time, input, physics and the engine's services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Each frame: Start for new behaviours, Update, the coroutines that are due, then the frame's
    /// Destroy calls, with OnDestroy for the awoken behaviours they end. An exception thrown by a
    /// script is printed and the frame goes on.
    /// </summary>
    public static class PlayerLoop {
        internal class Routine {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public float Due;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Routine> s_routines = new List<Routine>();
        internal static readonly List<Object> s_destroyed = new List<Object>();

        public static IReadOnlyList<GameObject> Objects => s_objects;
        public static bool Quit { get; internal set; }

        /// <summary>Empties the scene, the clock and the input for a new scene.</summary>
        public static void Reset() {
            s_objects.Clear();
            s_routines.Clear();
            s_destroyed.Clear();
            Time.time = 0;
            Quit = false;
            Input.ButtonsDown.Clear();
            Input.KeysDown.Clear();
            Input.KeysHeld.Clear();
        }

        /// <summary>Runs Awake once the scene's fields are set, as Unity's loader does.</summary>
        public static void Load() {
            Awaken(s_objects);
        }

        public static void Step() {
            Time.time += Time.deltaTime;
            var running = Behaviours(s_objects).Where(b => b.enabled).ToList();
            foreach (var behaviour in running.Where(b => !b.m_started)) {
                behaviour.m_started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in running.Where(b => b && b.enabled && b.gameObject.activeInHierarchy)) {
                Send(behaviour, "Update");
            }
            foreach (var routine in s_routines.ToList()) {
                if (!routine.Owner || !routine.Owner.gameObject.activeInHierarchy) {
                    s_routines.Remove(routine);
                } else if (routine.Due <= Time.time) {
                    Resume(routine);
                }
            }
            var awoken = Behaviours(s_objects).Where(b => b.m_awoken).ToList();
            foreach (var o in s_destroyed) {
                o.m_destroyed = true;
            }
            foreach (var behaviour in awoken.Where(b => !b)) {
                Send(behaviour, "OnDestroy");
            }
            s_destroyed.Clear();
            s_objects.RemoveAll(o => !o);
            Input.ButtonsDown.Clear();
            Input.KeysDown.Clear();
        }

        internal static void Awaken(IEnumerable<GameObject> objects) {
            foreach (var behaviour in Behaviours(objects).Where(b => !b.m_awoken)) {
                behaviour.m_awoken = true;
                Send(behaviour, "Awake");
            }
        }

        internal static void Resume(Routine routine) {
            s_routines.Remove(routine);
            try {
                if (routine.Body.MoveNext()) {
                    routine.Due = Time.time + (routine.Body.Current is WaitForSeconds wait ? wait.m_seconds : 0);
                    s_routines.Add(routine);
                }
            } catch (Exception e) {
                Console.Error.WriteLine(e);
            }
        }

        private static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects) {
            return objects.Where(o => o && o.activeInHierarchy).SelectMany(o => o.m_components.OfType<MonoBehaviour>()).ToList();
        }

        private static void Send(MonoBehaviour behaviour, string message) {
            var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try {
                // A Start declared as IEnumerator is only called here, so its body never runs;
                // Unity runs such a Start as a coroutine.
                method?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public static class Time {
        /// <summary>Every frame is one fixed step of 1/30 s.</summary>
        public static float deltaTime => 1 / 30f;
        public static float time { get; internal set; }
    }

    public enum KeyCode {
        /// <summary>
        /// These members take the values 0 to 3 here, unlike Unity's KeyCode, whose values are
        /// fixed numbers such as 27 for Escape, so casts to int differ.
        /// </summary>
        Alpha1,
        Alpha2,
        Escape,
        LeftShift
    }

    /// <summary>The host sets what is pressed; presses last one frame, held keys until let go.</summary>
    public static class Input {
        public static readonly HashSet<int> ButtonsDown = new HashSet<int>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysHeld = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => ButtonsDown.Contains(button);
        public static bool GetKey(KeyCode key) => KeysHeld.Contains(key) || KeysDown.Contains(key);
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
    }

    public static class Application {
        /// <summary>Ends the player loop.</summary>
        public static void Quit() {
            // This only sets the flag that Program's loop checks, so the current frame and command
            // still finish. In Unity the player closes, and the editor ignores the call.
            PlayerLoop.Quit = true;
        }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
    }

    public static class Random {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed) {
            s_random = new System.Random(seed);
        }

        /// <summary>The max is left out.</summary>
        public static int Range(int min, int max) => s_random.Next(min, max);

        /// <summary>Both ends are in.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(s_random.Next() / (double)(int.MaxValue - 1));
    }

    public static class Physics {
        /// <summary>Hits the nearest sphere collider of an active object on the mask's layers.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default;
            foreach (var o in PlayerLoop.s_objects.Where(o => o && o.activeInHierarchy && (layerMask & 1 << o.layer) != 0)) {
                // Only the first SphereCollider on each object is tested, while Unity's raycast
                // tests every enabled collider of any shape.
                if (!o.TryGetComponent(out SphereCollider sphere)) continue;
                var toCentre = o.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float offSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                float radiusSquared = sphere.radius * sphere.radius;
                if (offSquared > radiusSquared) continue;
                float distance = along - MathF.Sqrt(radiusSquared - offSquared);
                if (distance >= 0 && distance <= maxDistance) {
                    maxDistance = distance;
                    hitInfo.transform = o.transform;
                }
            }
            return hitInfo.transform is not null;
        }
    }

    /// <summary>No renderer: draws nothing.</summary>
    public static class Gizmos {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        /// <summary>
        /// The bounds are dropped, whereas Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { }
}
