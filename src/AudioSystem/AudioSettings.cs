using AudioSystem;
using UnityEngine;
using UnityEngine.Audio;

namespace AudioSystem
{
    /// <summary>
    /// What a clip is used for; each type plays through its own mixer group.
    /// </summary>
    public enum ClipType
    {
        Master,
        UI,
        Dialog,
        Effects,
        Notifications,
        Music,
        Drone
    }

    /// <summary>
    /// Groups an audio source and clip with its ClipType.
    /// </summary>
    public class AudioStruct
    {
        public AudioSource source;
        public AudioClip clip;
        public ClipType type;

    }

    /// <summary>
    /// Maps a ClipType to the mixer group it plays through.
    /// </summary>
    public class ClipTypeAssignment
    {
        public ClipType clipType;
        public AudioMixerGroup mixerGroup;
    }
}
