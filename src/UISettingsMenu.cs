/*
 * Settings panel that copies values between a SettingsManager and its sliders and toggle. Opening
 * loads the manager's values into the controls, refreshes the number labels and slides the panel
 * to activePosition; closing writes the controls back, applies audio, saves and slides the panel
 * away. Any UnPaused event closes the panel, and its Start raises Paused once. setState holds the
 * last request and displayState the last finished slide, and MoveMenu runs one slide at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsMenu : MonoBehaviour
{
    //MOVEMENT VARIABLES
    public RectTransform statusPanel;
    private bool displayState;
    private bool isMoving;
    /// <summary>
    /// Last requested state: true from OpenMenu until CloseMenu, and CloseMenu uses it to tell
    /// whether there is anything to save.
    /// </summary>
    private bool setState;
    public Vector3 activePosition;
    public Vector3 inactivePosition;
    public float moveSpeed;

    //UI CONFIGURATION
    private SettingsManager manager;

    public Slider UISliderRollAndPitch;
    public Text UIRollAndPitch;
    public Slider UISliderYaw;
    public Text UIYaw;
    public Slider UISliderThrust;
    public Text UIThrust;
    public Toggle UIToggleInvert;
    public Slider UISlider1stFOV;
    public Text UI1stFOV;

    //AUDIO
    public Slider UIAudioSliderMaster;
    public Text UIAudioMaster;
    public Slider UIAudioSliderDrone;
    public Text UIAudioDrone;
    public Slider UIAudioSliderUI;
    public Text UIAudioUI;
    public Slider UIAudioSliderEffects;
    public Text UIAudioEffects;
    public Slider UIAudioSliderDialog;
    public Text UIAudioDialog;
    public Slider UIAudioSliderNotifications;
    public Text UIAudioNotifications;
    public Slider UIAudioSliderMusic;
    public Text UIAudioMusic;


    // Start is called before the first frame update
    void Start()
    {
        // Raising the shared Paused event here lets its other listeners react as soon as this
        // component starts; this class itself listens only for UnPaused.
        GenericEventManager.TriggerEvent("Paused");
    }

    private void OnEnable()
    {
        GenericEventManager.StartListening("UnPaused", OnUnPaused);

        // Looked up again on each enable, so the copy methods use whichever tagged manager exists
        // at that time.
        manager = GameObject.FindGameObjectWithTag("SettingsManager").GetComponent<SettingsManager>();
    }

    private void OnDisable()
    {
        GenericEventManager.StopListening("UnPaused", OnUnPaused);
    }

    private void OnUnPaused()
    {
        // Any unpause closes this menu, and closing an opened menu also saves the slider values.
        CloseMenu();
    }

    public void ToggleMenu()
    {
        // Decided by the last finished slide, so a press during an opening slide calls OpenMenu
        // again.
        if (displayState)
        {
            CloseMenu();
        }
        else
        {
            OpenMenu();
        }

    }

    public void OpenMenu()
    {
        // The controls are filled before the slide starts, so the panel does not show old values
        // while it moves in.
        ValuesToUI();
        setState = true;
        StartCoroutine(MoveMenu());
    }

    public void CloseMenu()
    {
        // Only a menu opened since its last close writes the UI back and saves; otherwise the
        // sliders still hold their scene defaults, not the loaded settings.
        if (setState) UIToValues();
        setState = false;
        StartCoroutine(MoveMenu());
    }

    private IEnumerator MoveMenu()
    {
        // A request made mid-slide waits for that slide to end, then slides to its own state.
        while (isMoving) yield return null;
        isMoving = true;
        float remainingDistance = 999;

        Vector3 targetPosition;
        if (setState)
        {
            targetPosition = activePosition;
        }
        else
        {
            targetPosition = inactivePosition;
        }


        while (remainingDistance > 1f)
        {

            remainingDistance = Vector3.Distance(statusPanel.anchoredPosition, targetPosition);
            // Each frame moves a fixed moveSpeed fraction of the remaining gap, not scaled by
            // Time.deltaTime, so the panel still moves while Time.timeScale is 0; with moveSpeed
            // 0.25 a 200 unit gap shrinks to 150, then 112.5.
            statusPanel.anchoredPosition = Vector3.Lerp(statusPanel.anchoredPosition, targetPosition, moveSpeed);

            yield return null;
        }


        displayState = setState;

        isMoving = false;
    }

    public void ValuesToUI()
    {
        // Setting Slider.value clamps it to the slider's range and fires onValueChanged, so labels
        // may also update through listeners; UpdateUIValues then sets all of them directly.
        if (manager == null) return;
        UISliderRollAndPitch.value = manager.pitchSense;
        UISliderYaw.value = manager.yawSense;
        UISliderThrust.value = manager.thrustSense;
        UIToggleInvert.isOn = manager.invertMouse;
        UISlider1stFOV.value = manager.FOV1st;
        UIAudioSliderDialog.value = manager.AudioDialogVolume;
        UIAudioSliderDrone.value = manager.AudioDroneVolume;
        UIAudioSliderEffects.value = manager.AudioEffectsVolume;
        UIAudioSliderMaster.value = manager.AudioMasterVolume;
        UIAudioSliderMusic.value = manager.AudioMusicVolume;
        UIAudioSliderNotifications.value = manager.AudioNotifiactionVolume;
        UIAudioSliderUI.value = manager.AudioUIVolume;
        UpdateUIValues();
    }

    public void UIToValues()
    {
        if (manager == null) return;
        manager.pitchSense = UISliderRollAndPitch.value;
        manager.yawSense = UISliderYaw.value;
        manager.thrustSense = UISliderThrust.value;
        manager.invertMouse = UIToggleInvert.isOn;
        manager.FOV1st = UISlider1stFOV.value;
        // Volumes are stored as ints, so slider values are truncated: 57.8 becomes 57.
        // Sensitivities and FOV keep their fractions.
        manager.AudioDialogVolume = (int)UIAudioSliderDialog.value;
        manager.AudioDroneVolume = (int)UIAudioSliderDrone.value;
        manager.AudioEffectsVolume = (int)UIAudioSliderEffects.value;
        manager.AudioMasterVolume = (int)UIAudioSliderMaster.value;
        manager.AudioMusicVolume = (int)UIAudioSliderMusic.value;
        manager.AudioNotifiactionVolume = (int)UIAudioSliderNotifications.value;
        manager.AudioUIVolume = (int)UIAudioSliderUI.value;
        // Every value is assigned first, so both UpdateAudioValues and SaveSettings see the new
        // settings.
        manager.UpdateAudioValues();
        manager.SaveSettings();

    }
    public void UpdateUIValues()
    {
        if (manager == null) return;
        // F1 shows one decimal, so 2.46 shows as "2.5"; N shows two decimals with group
        // separators, so 75 shows as "75.00", in the current culture.
        UIRollAndPitch.text = UISliderRollAndPitch.value.ToString("F1");
        UIYaw.text = UISliderYaw.value.ToString("F1");
        UIThrust.text = UISliderThrust.value.ToString("F1");
        UI1stFOV.text = UISlider1stFOV.value.ToString("F1");
        UIAudioDialog.text = UIAudioSliderDialog.value.ToString("N");
        UIAudioDrone.text = UIAudioSliderDrone.value.ToString("N");
        UIAudioEffects.text = UIAudioSliderEffects.value.ToString("N");
        UIAudioMaster.text = UIAudioSliderMaster.value.ToString("N");
        UIAudioMusic.text = UIAudioSliderMusic.value.ToString("N");
        UIAudioNotifications.text = UIAudioSliderNotifications.value.ToString("N");
        UIAudioUI.text = UIAudioSliderUI.value.ToString("N");
    }
}
