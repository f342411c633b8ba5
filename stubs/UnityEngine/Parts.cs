// Stand-in for engine parts that are not rebuilt (not the engine): sound prints to standard output, one-state animators, box triggers, canvas data.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private float _length;

        public float length => _length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, _length = (float)lengthSamples / frequency };
    }

    /// <summary>
    /// The speaker: each sound started prints one line with the clip's name, the source's volume and,
    /// when it plays through a mixer group, that group's level.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public AudioMixerGroup outputAudioMixerGroup;

        public void PlayOneShot(AudioClip clip) => Print(clip);

        public void Play() => Print(clip);

        public void Stop()
        {
        }

        private void Print(AudioClip sound)
        {
            if (sound == null)
                return;
            AudioMixerGroup group = outputAudioMixerGroup;
            string level = group == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, ", {0} {1:0.0} dB", group.name, group.Level);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[sound] {0} (volume {1:0.00}{2})", sound.name, volume, level));
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public float normalizedTime;
    }

    /// <summary>One default state, one second long, advanced by frames while enabled; keeps the last trigger.</summary>
    public sealed class Animator : Behaviour
    {
        private const int DefaultStateHash = 1;
        [NonSerialized] private float _time;
        [NonSerialized] internal string LastTrigger;

        public void SetTrigger(string name) => LastTrigger = name;
        public void Rebind() => _time = 0f;
        public void Update(float deltaTime) => _time += deltaTime;
        public void Play(int stateNameHash, int layer, float normalizedTime) => _time = normalizedTime;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { fullPathHash = DefaultStateHash, normalizedTime = _time };
    }

    /// <summary>Uses its object's rect; the first frame two colliders overlap and one is a trigger, OnTriggerEnter2D goes to both.</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public sealed class BoxCollider2D : Collider2D
    {
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Camera : Behaviour
    {
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public float scaleFactor = 1f;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas canvas = t.GetComponent<Canvas>();
                    if (canvas != null)
                        root = canvas;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Material : Object
    {
        [NonSerialized] internal readonly Dictionary<string, float> Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => Floats[name] = value;
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixerGroup : Object
    {
        [NonSerialized] internal AudioMixer Mixer;
        [NonSerialized] internal string VolumeName;

        /// <summary>The group's exposed volume in dB; 0 until it is set.</summary>
        internal float Level => Mixer.GetFloat(VolumeName, out float db) ? db : 0f;
    }

    /// <summary>Keeps its exposed values, each group's volume among them; SetFloat changes no sound.</summary>
    public sealed class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();

        /// <summary>A mixer with the named groups, each volume exposed under its name (in Unity, an asset made in the editor).</summary>
        public AudioMixer(params (string group, string volume)[] groups)
        {
            foreach ((string group, string volume) in groups)
                _groups.Add(new AudioMixerGroup { name = group, Mixer = this, VolumeName = volume });
        }

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => _groups.FindAll(g => g.name == subPath).ToArray();
    }
}
