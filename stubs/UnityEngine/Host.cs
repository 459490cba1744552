// A stand-in for the Unity engine: the host's part, one small entry point for the example and the tests.
// It sends the scripts' messages (their private methods, found by name as Unity does), runs the frames
// and finds the trigger contacts.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Host {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<(BoxCollider, CharacterController)> contacts = new HashSet<(BoxCollider, CharacterController)>();

        // Set by Application.Quit: the host's loop ends.
        public static bool quit;

        internal static void Send(Component target, string message, params object[] args) {
            MethodInfo method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Enable(MonoBehaviour behaviour) {
            if (!behaviour.awoken) {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            Send(behaviour, "OnEnable");
        }

        private static void SendToActive(string message) {
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                if (behaviour.gameObject.activeSelf) {
                    if (message == "Start") {
                        if (behaviour.started) continue;
                        behaviour.started = true;
                    }
                    Send(behaviour, message);
                }
            }
        }

        // One frame: time moves on, the keys are held, trigger contacts, then Start, Update and LateUpdate.
        public static void Frame(float deltaTime, params KeyCode[] held) {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.before = Input.held;
            Input.held = new HashSet<KeyCode>(held);

            List<Component> active = objects.Where(o => o.activeSelf).SelectMany(o => o.components).ToList();
            foreach (BoxCollider box in active.OfType<BoxCollider>().Where(b => b.isTrigger)) {
                foreach (CharacterController controller in active.OfType<CharacterController>()) {
                    if (!box.bounds.Contains(controller.transform.position)) {
                        contacts.Remove((box, controller));
                    } else if (contacts.Add((box, controller))) {
                        foreach (MonoBehaviour behaviour in box.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
                            Send(behaviour, "OnTriggerEnter", controller);
                        }
                    }
                }
            }

            SendToActive("Start");
            SendToActive("Update");
            SendToActive("LateUpdate");
        }

        // Unloads the level as Unity unloads a scene: OnDisable to every behaviour, and nothing is left.
        public static void Unload() {
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                if (behaviour.gameObject.activeSelf) Send(behaviour, "OnDisable");
            }
            objects.Clear();
            behaviours.Clear();
            contacts.Clear();
            Input.held.Clear();
            quit = false;
        }
    }
}
