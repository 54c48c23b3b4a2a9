using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Audio Manager
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager audioManager;                           // Reference to this class through singleton

    /// <summary>
    /// Found lazily and cached; Init runs only when the lookup finds a manager, so the pool exists
    /// before PlaySound adds to it.
    /// </summary>
    public static AudioManager instance                         // Singleton for audio manager
    {
        get
        {
            if (!audioManager)
            {
                audioManager = FindObjectOfType(typeof(AudioManager)) as AudioManager;

                if (!audioManager)
                {
                    Debug.LogError("There needs to be one active AudioManager script on a GameObject in your scene.");
                }
                else
                {
                    audioManager.Init();
                }
            }

            return audioManager;
        }
    }

    /// <summary>
    /// AudioManager Init
    /// </summary>
    void Init()
    {
        // Creates the pool only once; later calls from the getter or each cleanup keep the
        // existing list.
        if(audioSourcePool == null)                             // Check if audio source pool is null
        {
            audioSourcePool = new List<AudioSystem.AudioStruct>();
        }
    }

    List<AudioSystem.AudioStruct> audioSourcePool;              // List to store audio sources in the scene
    float lastCleanUp;                                          // Store last time this list was cleaned up
    /// <summary>
    /// Seconds between cleanup passes; lastCleanUp starts at 0, so the first Update already runs
    /// one.
    /// </summary>
    float cleanUpInterval = 1.0f;                               // Cleanup interval

    /// <summary>
    /// AudioManager Update
    /// </summary>
    void Update()
    {
        if (lastCleanUp + cleanUpInterval <= Time.time)         // If the cleanup interval has passed
        {
            RemovePlayedSources();                              // Remove sources that have finished playing
        }
    }

    /// <summary>
    /// Function to remove sources from the audio source pool if the audio has been played
    /// </summary>
    void RemovePlayedSources()
    {
        // Finished entries are collected first and removed afterwards, so removal never shifts
        // indices during the scan.
        List<AudioSystem.AudioStruct> removeThese = new List<AudioSystem.AudioStruct>();                // Audio structs to remove

        // Update can reach this before anything has touched instance, so the pool is created here
        // if needed.
        Init();                                                                                         // Call init function

        for (int i = 0;i< audioSourcePool.Count;i++)
        {
            // A source whose object was destroyed compares equal to null and is dropped too.
            if(audioSourcePool[i].source == null || audioSourcePool[i].source.isPlaying == false)
            {
                removeThese.Add(audioSourcePool[i]);                                                    // Mark for removal
            }
        }

        for(int i = 0; i< removeThese.Count;i++)
        {
            audioSourcePool.Remove(removeThese[i]);                                                     // Remove the source
            Destroy(removeThese[i].source);                                                             // Destroy the finished source component
        }

        // The timer restarts after each pass, so passes run about once per cleanUpInterval.
        lastCleanUp = Time.time;                                                                        // Set the last cleanup time        
    }

    /// <summary>
    /// Simple function to play a sound without parent
    /// Use this when you are trying to play a UI sound or a sound that does not require a parent 
    /// Sound will automatically be added to "AudioManager"
    /// </summary>
    /// <param name="clip">AudioClip to play, must be imported into Unity and loaded</param>
    /// <param name="type">What the clip will be used for, this will be used to set the mixer group for the audio source</param>
    public static void PlaySound(AudioClip clip, AudioSystem.ClipType type)
    {
        // Each call adds a new AudioSource component to the manager's GameObject; the cleanup
        // destroys it once it has finished.
        AudioSource src = instance.gameObject.AddComponent<AudioSource>();                              // Get reference to the audio manager script and add source to game object

        PlaySound(clip, type, src);                                                                     // Call PlaySound
    }

    /// <summary>
    /// Simple function to play a sound with parent
    /// Sound will automatically be added to the parent
    /// </summary>
    /// <param name="clip">AudioClip to play, must be imported into Unity and loaded</param>
    /// <param name="type">What the clip will be used for, this will be used to set the mixer group for the audio source</param>
    /// <param name="parent">Parent Object for the audio source</param>
    public static void PlaySound(AudioClip clip, AudioSystem.ClipType type, Transform parent)
    {
        // The new AudioSource lives on the parent, so it moves with it; the cleanup destroys it
        // once it has finished or the parent is gone.
        AudioSource src = parent.gameObject.AddComponent<AudioSource>();                                // Get reference to parent object and add audio source to it

        PlaySound(clip, type, src);                                                                     // Call play sound
    }
	    
    /// <summary>
    /// Plays sound with user defined settings for the audio source on that game object 
    /// This is useful if you need to manipulate the audio source to produce different effects 
    /// ie fade in
    /// </summary>
    /// <param name="clip">AudioClip to play, must be imported into Unity and loaded</param>
    /// <param name="type">What the clip will be used for, this will be used to set the mixer group for the audio source</param>
    /// <param name="src">Reference to an audio source to play the audio clip on</param>
    public static void PlaySound(AudioClip clip, AudioSystem.ClipType type, AudioSource src)
    {
        AudioManager manager = instance;                                                                // Get reference to the audio manager script

        //Configure AudioSource
        src.clip = clip;                                                                                // Set audiosource clip   
        // An unmapped ClipType gives a null group, so the source plays without a mixer group.
        src.outputAudioMixerGroup = manager.GetMixerGroup(type);                                        // Set audiosource Mixer Group
        src.Play();                                                                                     // Play the new source sound

        AudioSystem.AudioStruct info = new AudioSystem.AudioStruct();                                   // New Audio Struct
        info.source = src;                                                                              // Set reference for later
        info.clip = clip;                                                                               // Set reference for later
        info.type = type;                                                                               // Set reference for later

        // Tracked so RemovePlayedSources can drop the entry and destroy the source once it stops
        // playing.
        manager.audioSourcePool.Add(info);                                                              // Add sound to the audio pool
    }

    /// <summary>
    /// These fields are assigned in the Inspector; a type whose field is left empty also routes to
    /// null.
    /// </summary>
    public AudioMixer mixer;                           // Default mixer groups for games
    public AudioMixerGroup mixerGroupMaster;
    public AudioMixerGroup mixerGroupUI;
    public AudioMixerGroup mixerGroupDialog;
    public AudioMixerGroup mixerGroupEffects;
    public AudioMixerGroup mixerGroupNotifications;
    public AudioMixerGroup mixerGroupMusic;
    public AudioMixerGroup mixerGroupDrone;

    //  Get the audio mixer group based on the audio clip's intended purpose
    private AudioMixerGroup GetMixerGroup(AudioSystem.ClipType type)            
    {
        // The parameter name is discarded; only the group is needed for routing.
        string mixerParamName = "";                                             // Mixer Param Name Out

        return GetMixerGroup(type, out mixerParamName);
    }

    /// <summary>
    /// This function will assign a return a mixer group to the audio source and set the param name
    /// Param Name is the name of the exposed parameter in the mixer
    /// </summary>
    /// <param name="type"> Represents what audio clip type will be assigned & played through this group</param>
    /// <param name="mixerParamName"> Passed out as an exposed mixer parameter </param>
    /// <returns></returns>
    private AudioMixerGroup GetMixerGroup(AudioSystem.ClipType type, out string mixerParamName) 
    {
        AudioMixerGroup group;

        // Each case pairs a mixer group with the exposed volume parameter that SetVolume writes;
        // the names must match the mixer's exposed parameters.
        switch (type)                                                           // Switch on type
        {
            case AudioSystem.ClipType.UI:                                       // If type is UI
                group = mixerGroupUI;                                           // Use UI Mixer Group Out
                mixerParamName = "VolUI";                                       // Param out "VolUI" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;
            case AudioSystem.ClipType.Dialog:                                   // If type is Dialog
                group = mixerGroupDialog;                                       // Use Dialog Mixer Group Out
                mixerParamName = "VolDialog";                                   // Param out "VolDialog" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;
            case AudioSystem.ClipType.Effects:                                  // If type is Effects
                group = mixerGroupEffects;                                      // Use Effects Mixer Group Out
                mixerParamName = "VolEffects";                                  // Param out "VolEffects" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;
            case AudioSystem.ClipType.Notifications:                            // If type is Notifications
                group = mixerGroupNotifications;                                // Use Notifications Mixer Group Out
                mixerParamName = "VolNotify";                                  // Param out "VolNotify" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;
            case AudioSystem.ClipType.Music:                                    // If type is Music
                group = mixerGroupMusic;                                        // Use Music Mixer Group Out
                mixerParamName = "VolMusic";                                    // Param out "VolMusic" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;
            case AudioSystem.ClipType.Drone:                                    // If type is Drone
                group = mixerGroupDrone;                                        // Use Drone Mixer Group Out
                mixerParamName = "VolEngine";                                   // Param out "VolEngine" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;
            case AudioSystem.ClipType.Master:                                   // If type is Master
                group = mixerGroupMaster;                                       // Use Master Mixer Group Out
                mixerParamName = "VolMaster";                                   // Param out "VolMaster" - required on AudioMater mixer - see [AudioMixer Gruop Volume Prams]
                break;                                                          
            default:                                                            // If none of the available types were assigned
                // Unmapped types log and return null with an empty parameter name.
                Debug.LogError("ClipType " + type.ToString() + " (audio) must be assigned to mixer group.");        // Log error
                group = null;                                                   // No mixer group found
                mixerParamName = "";
                break;
        }

        return group;
    }

    /// <summary>
    /// Sets the volume for a mixer group by type
    /// </summary>
    /// <param name="value">value</param>
    /// <param name="type">type</param>
    public static void SetVolume(float value, AudioSystem.ClipType type)
    {
        AudioManager manager = instance;

            string mixerParamName;
            manager.GetMixerGroup(type, out mixerParamName);
            

            // value is a linear gain squared before conversion, so dB = 40·log10(value): 1 gives 0
            // dB, 0.5 about -12 dB, 0.1 gives -40 dB.
            float mixerDb = 20.0f * Mathf.Log10(value * value);
            // Zero gives log10(0) = -infinity, which is mapped to -80 dB, the lowest level a Unity
            // mixer volume reaches.
            if (float.IsInfinity(mixerDb)) mixerDb = -80f;



            // AudioMixer.SetFloat returns false when the mixer has no exposed parameter by that
            // name.
            manager.mixer.SetFloat(mixerParamName, mixerDb);

    }
}
