// Stands in for the Unity engine: objects, components and behaviours, with nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        internal virtual bool Alive => !m_destroyed;

        /// <summary>A destroyed object is false and == null.</summary>
        public static implicit operator bool(Object o) => o is not null && o.Alive;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Copies a GameObject with its components and their field values.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            // Children of the original are not copied, and a clone's fields still point at the
            // original's objects. Unity's Instantiate copies the whole hierarchy and points
            // references inside it at the copies.
            foreach (var component in original.m_components.Skip(1)) {
                var clone = (Component)component.MemberwiseClone();
                if (clone is MonoBehaviour behaviour) {
                    behaviour.m_awoken = behaviour.m_started = false;
                }
                copy.Attach(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.parent = parent;
            PlayerLoop.Awaken(new[] { copy });
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o) {
            PlayerLoop.s_destroyed.Add(o);
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            PlayerLoop.s_objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal override bool Alive => !m_destroyed && (transform.parent is null || transform.parent.gameObject.Alive);

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            // A tag that no object has gives an empty array here, where Unity throws for a tag
            // that is not defined in its tag manager.
            return PlayerLoop.s_objects.Where(o => o.tag == tag && o && o.activeInHierarchy).ToArray();
        }

        public void SetActive(bool value) {
            // Only the flag changes. Unlike Unity, no OnEnable or OnDisable is sent, and an object
            // first made active after Load or Instantiate never gets Awake, though its Start still
            // runs on the next Step.
            m_active = value;
        }

        public T AddComponent<T>() where T : Component, new() {
            var component = new T();
            Attach(component);
            return component;
        }

        public bool TryGetComponent<T>(out T component) {
            component = m_components.OfType<T>().FirstOrDefault();
            return component != null;
        }

        internal void Attach(Component component) {
            component.gameObject = this;
            m_components.Add(component);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Alive => !m_destroyed && gameObject.Alive;
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        public Transform parent;

        /// <summary>Turns forward (+z) toward the point, with world up kept up.</summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
            var direction = worldPosition - position;
            if (direction == Vector3.zero) return;
            float degrees = 180 / MathF.PI;
            rotation = Quaternion.Euler(-MathF.Asin(direction.y / direction.magnitude) * degrees, MathF.Atan2(direction.x, direction.z) * degrees, 0);
        }
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool m_awoken, m_started;

        /// <summary>Runs to the first yield now, then resumes each frame after Update once due.</summary>
        public void StartCoroutine(IEnumerator routine) {
            PlayerLoop.Resume(new PlayerLoop.Routine { Owner = this, Body = routine });
        }

        public void StopAllCoroutines() {
            PlayerLoop.s_routines.RemoveAll(r => r.Owner == this);
        }
    }

    public class WaitForSeconds {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) {
            m_seconds = seconds;
        }
    }

    public class ScriptableObject : Object { }

    public class Mesh : Object { }

    public class AudioClip : Object { }

    /// <summary>Stands in for the sound device: prints the clip and where it plays.</summary>
    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip) {
            Console.WriteLine($"Sound {clip.name} plays at {transform.position}");
        }
    }

    public class SphereCollider : Component {
        public float radius = 0.5f;
    }

    /// <summary>An overhead camera: screen point (x, y) lies over world (x, 0, y).</summary>
    public class Camera : Behaviour {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(o => o.TryGetComponent(out Camera c) ? c : null).FirstOrDefault(c => c is not null);

        public Ray ScreenPointToRay(Vector3 position) {
            return new Ray(new Vector3(position.x, transform.position.y, position.y), new Vector3(0, -1, 0));
        }
    }
}
