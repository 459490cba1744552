// A stand-in for the Unity engine: time, keyboard input, sound, animator, GUI, logging and the attributes
// that the scripts use. The speaker, the log and the quit print to the console.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode {
        UpArrow, DownArrow, LeftArrow, RightArrow, W, A, S, D, Space, Return, Escape,
        Keypad0, Keypad2, Keypad4, Keypad6, Keypad8, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6
    }

    // The keys that the host holds this frame and held the frame before; no gamepad.
    public static class Input {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => before.Contains(key) && !held.Contains(key);
        /// <summary>
        /// Always 0 in this stub, whatever the axis name, unlike Unity, which reads the axis from
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => 0;
    }

    // A blank silent clip of a length: it stands for the missing sound art.
    public class AudioClip : Object {
        public readonly float length;

        public AudioClip(string name, float length) {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        private float? stopAt;

        public bool isPlaying => stopAt.HasValue && Time.time < stopAt.Value;

        public void Play() {
            // The stop time ignores pitch here, unlike Unity, where a higher pitch plays the clip
            // faster and ends it sooner.
            stopAt = Time.time + clip.length;
            Console.WriteLine("play " + clip.name);
        }

        public void Stop() {
            stopAt = null;
        }
    }

    public class Animator : Behaviour {
        public readonly List<string> triggers = new List<string>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetTrigger(string name) {
            triggers.Add(name);
        }

        public void SetFloat(string name, float value) {
            floats[name] = value;
        }

        // Eases towards the value over about dampTime.
        public void SetFloat(string name, float value, float dampTime, float deltaTime) {
            float current = GetFloat(name);
            floats[name] = dampTime > 0 ? Mathf.Lerp(current, value, deltaTime / dampTime) : value;
        }

        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
    }

    public class GUITexture : Behaviour {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public class GUIText : Behaviour {
        public Color color = new Color(1, 1, 1, 1);
    }

    public static class Application {
        public static void Quit() {
            Console.WriteLine("quit");
            Host.quit = true;
        }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }

    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public class ContextMenu : Attribute {
        public ContextMenu(string itemName) { }
    }

    /// <summary>
    /// Does nothing in this stub, unlike Unity, which adds the required component when the script
    /// is added.
    /// </summary>
    public class RequireComponent : Attribute {
        public RequireComponent(Type requiredComponent) { }
    }
}
