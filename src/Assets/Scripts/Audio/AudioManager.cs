/*
 * Plays named sound effects from an inspector list through a pool of AudioSource children.
 * PlaySound takes a free source or creates one, starts it and records an AudioPair holding its
 * stop time. Update stops and pools pairs that are past that time or already silent, and fades the
 * rest to zero over their final fadeTime seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AudioManager : MonoBehaviour {
    [Serializable]
    public class Sound {
        public string name;
        public AudioClip clip;
        /// <summary>
        /// A negative length means the clip's own length is used.
        /// </summary>
        public float length = -1;
        [Range(0, 1)]
        public float volume = 1;
        [Range(0, 3)]
        public float pitch = 1;
    }

    public struct AudioPair {
        public readonly Sound sound;
        public readonly AudioSource source;
        public readonly float stopAt;

        public AudioPair(Sound sound, AudioSource source, float? overrideLength) {
            this.sound = sound;
            this.source = source;

            // An override beats the Sound's length, and a negative result falls back to the clip:
            // a 2 s clip with length -1 stops 2 s from now, or 0.5 s from now with an override of
            // 0.5.
            float length = overrideLength.HasValue ? overrideLength.Value : sound.length;
            this.stopAt = Time.time + (length < 0 ? sound.clip.length : length);
        }
    }

    private static AudioManager instance { get; set; }

    [SerializeField]
    private List<Sound> sounds;

    private List<AudioPair> playingSounds;
    private Stack<AudioSource> freeSources;

    public float fadeTime = 0.5f;

    private void OnEnable() {
        // Only the first enabled manager becomes the instance the static API uses.
        if (instance == null) {
            instance = this;
        }

        freeSources = new Stack<AudioSource>();
        playingSounds = new List<AudioPair>();
    }

    private void OnDisable() {
        if (instance == this) {
            instance = null;
        }
    }

    #region Public API

    public static void PlaySound(string name, float? overrideLength = null, float? overridePitch = null) {
        Sound sound = instance.sounds.Find(s => s.name == name);
        if (sound == null) {
            Debug.LogError(Misc.Fmt("Failed to find sound {0}", name));
            return;
        }

        AudioSource source;
        // New sources are created only when every pooled one is busy.
        if (instance.freeSources.Count > 0) {
            source = instance.freeSources.Pop();
        } else {
            var gameObject = new GameObject("Sound");
            gameObject.transform.parent = instance.transform;
            source = gameObject.AddComponent<AudioSource>();
        }

        source.volume = sound.volume;
        source.clip = sound.clip;

        if (overridePitch.HasValue) {
            source.pitch = overridePitch.Value;
        } else {
            source.pitch = sound.pitch;
        }
        source.Play();

        instance.playingSounds.Add(new AudioPair(sound, source, overrideLength));
    }

    #endregion

    private void Update() {
        playingSounds.RemoveAll(playing => {
            if (Time.time > playing.stopAt || !playing.source.isPlaying) {
                playing.source.Stop();
                freeSources.Push(playing.source);
                return true;
            } else return false;
        });

        for (int i = 0; i < playingSounds.Count; i++) {
            AudioPair playing = playingSounds[i];

            // With stopAt 10 and fadeTime 0.5, at 9.75 the volume is half the Sound's volume.
            if (Time.time > playing.stopAt - fadeTime) {
                float t = Mathf.InverseLerp(playing.stopAt - fadeTime, playing.stopAt, Time.time);
                playing.source.volume = playing.sound.volume * (1 - Mathf.Clamp01(t));
            }
        }
    }
}
