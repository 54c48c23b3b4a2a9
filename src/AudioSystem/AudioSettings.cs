using AudioSystem;
using UnityEngine;
using UnityEngine.Audio;

namespace AudioSystem
{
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
