// A stand-in for the Unity engine: game objects, components, transforms and colliders.
// No rendering, no physics beyond the trigger contacts that Host finds each frame.
using System.Collections.Generic;
using N = System.Numerics;

namespace UnityEngine {
    public class Object {
        public string name;
    }

    public class GameObject : Object {
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";
        public readonly Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) {
                Host.behaviours.Add(behaviour);
                if (activeSelf) Host.Enable(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : class => components.Find(c => c is T) as T;

        /// <summary>
        /// Only this object's own behaviours get OnEnable or OnDisable. In Unity its children also
        /// become inactive in the hierarchy, but Host here checks only each object's own
        /// activeSelf.
        /// </summary>
        public void SetActive(bool value) {
            if (value == activeSelf) return;
            activeSelf = value;
            foreach (Component component in components.ToArray()) {
                if (component is MonoBehaviour behaviour) {
                    if (value) Host.Enable(behaviour);
                    else Host.Send(behaviour, "OnDisable");
                }
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;
    }

    // No scale: the scripts use none.
    public class Transform : Component {
        private Transform parentTransform;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        // As Unity's setter: the world position and rotation stay.
        public Transform parent {
            get { return parentTransform; }
            set {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform = value;
                position = p;
                rotation = r;
            }
        }

        public Vector3 position {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class Collider : Component {
        public bool isTrigger;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The world box around its eight corners.
        public Bounds bounds {
            get {
                N.Vector3 min = new N.Vector3(float.MaxValue), max = new N.Vector3(float.MinValue);
                for (int i = 0; i < 8; i++) {
                    Vector3 corner = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f);
                    N.Vector3 world = transform.TransformPoint(center + new Vector3(corner.n * size.n)).n;
                    min = N.Vector3.Min(min, world);
                    max = N.Vector3.Max(max, world);
                }
                return new Bounds(new Vector3(min), new Vector3(max));
            }
        }
    }

    // Move moves its transform; nothing collides.
    public class CharacterController : Collider {
        public void Move(Vector3 motion) {
            transform.position += motion;
        }
    }
}
