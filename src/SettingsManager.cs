/*
 * Holds input sensitivity, mouse inversion, per-channel audio volumes and first-person FOV,
 * persisted in PlayerPrefs under keys that match the field names. Start loads the stored values,
 * then pushes the volumes to AudioManager. Callers that change fields must call UpdateAudioValues
 * to apply the change and SaveSettings to keep it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    //dictionary for keybindings
    private Dictionary<string, KeyCode> keyBindings = new Dictionary<string, KeyCode>();

    //input options
    public float pitchSense = 150;
    public float yawSense = 200;
    public float thrustSense = 1;
    public bool invertMouse;

    /// <summary>
    /// Volumes are whole percentages, scaled by 1/100 when applied, so 100 becomes 1.0.
    /// </summary>
    public int AudioMasterVolume = 100;
    public int AudioDroneVolume = 100;
    public int AudioUIVolume = 100;
    public int AudioEffectsVolume = 100;
    public int AudioDialogVolume = 100;
    public int AudioNotifiactionVolume = 100;
    public int AudioMusicVolume = 100;
    //FOV
    public float FOV1st = 100.0f;

    void Start()
    {
        LoadSettings();
        UpdateAudioValues();
    }

    void Update()
    {

    }

    public void UpdateAudioValues()
    {
        // Dividing by 100.0f keeps the fraction: 75 gives 0.75, where integer division would give
        // 0.
        AudioManager.SetVolume(this.AudioMasterVolume / 100.0f, AudioSystem.ClipType.Master);
        AudioManager.SetVolume(this.AudioDroneVolume / 100.0f, AudioSystem.ClipType.Drone);
        AudioManager.SetVolume(this.AudioUIVolume / 100.0f, AudioSystem.ClipType.UI);
        AudioManager.SetVolume(this.AudioEffectsVolume / 100.0f, AudioSystem.ClipType.Effects);
        AudioManager.SetVolume(this.AudioDialogVolume / 100.0f, AudioSystem.ClipType.Dialog);
        AudioManager.SetVolume(this.AudioNotifiactionVolume / 100.0f, AudioSystem.ClipType.Notifications);
        AudioManager.SetVolume(this.AudioMusicVolume / 100.0f, AudioSystem.ClipType.Music);
    }
    /// <summary>
    /// Each read falls back to the field's current value, so a missing key keeps the inspector
    /// default.
    /// </summary>
    public void LoadSettings()
    {
        //Load Every Audio Value
        AudioMasterVolume = PlayerPrefs.GetInt("AudioMasterVolume", AudioMasterVolume);
        AudioDroneVolume = PlayerPrefs.GetInt("AudioDroneVolume", AudioDroneVolume);
        AudioUIVolume = PlayerPrefs.GetInt("AudioUIVolume", AudioUIVolume);
        AudioEffectsVolume = PlayerPrefs.GetInt("AudioEffectsVolume", AudioEffectsVolume);
        AudioDialogVolume = PlayerPrefs.GetInt("AudioDialogVolume", AudioDialogVolume);
        AudioNotifiactionVolume = PlayerPrefs.GetInt("AudioNotifiactionVolume", AudioNotifiactionVolume);
        AudioMusicVolume = PlayerPrefs.GetInt("AudioMusicVolume", AudioMusicVolume);

        pitchSense = PlayerPrefs.GetFloat("pitchSense", pitchSense);
        yawSense = PlayerPrefs.GetFloat("yawSense", yawSense);
        thrustSense = PlayerPrefs.GetFloat("thrustSense", thrustSense);
        // No fallback is given here, so a missing key reads as 0 and leaves invertMouse false.
        invertMouse = PlayerPrefs.GetInt("invertMouse") == 1 ? true : false;

        // FOV is stored as an integer, so fractions are dropped: 100.7 saves and loads as 100.
        FOV1st = PlayerPrefs.GetInt("FOV1st", (int)FOV1st);
    }

    public void SaveSettings()
    {
        //Save Every Audio Value
        PlayerPrefs.SetInt("AudioMasterVolume", AudioMasterVolume);
        PlayerPrefs.SetInt("AudioDroneVolume", AudioDroneVolume);
        PlayerPrefs.SetInt("AudioUIVolume", AudioUIVolume);
        PlayerPrefs.SetInt("AudioEffectsVolume", AudioEffectsVolume);
        PlayerPrefs.SetInt("AudioDialogVolume", AudioDialogVolume);
        PlayerPrefs.SetInt("AudioNotifiactionVolume", AudioNotifiactionVolume);
        PlayerPrefs.SetInt("AudioMusicVolume", AudioMusicVolume);

        PlayerPrefs.SetFloat("pitchSense", pitchSense);
        PlayerPrefs.SetFloat("yawSense", yawSense);
        PlayerPrefs.SetFloat("thrustSense", thrustSense);
        // The bool is stored as 1 or 0 to match the read in LoadSettings.
        int invert = 0;
        if (invertMouse)
        {
            invert = 1;
        }
        PlayerPrefs.SetInt("invertMouse", invert);
        PlayerPrefs.SetInt("FOV1st", (int)FOV1st);
        // Save writes the changed preferences to disk now instead of waiting for a later flush.
        PlayerPrefs.Save();
    }
}
