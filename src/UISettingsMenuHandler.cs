/*
 * Simpler settings bridge: ValuesToUI copies pitch, yaw, mouse inversion and first-person FOV from
 * the assigned SettingsManager into the controls, and ValuesToManager assigns them back without
 * calling any save method. QuitGame starts a coroutine that quits after a one second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsMenuHandler : MonoBehaviour
{
    public Slider rotationSense;
    public Slider turnSense;
    public Slider FOV1st;
    public SettingsManager settingsManager;
    public Toggle invertMouse;
    public Toggle directControl;
    // Start is called before the first frame update
    void Start()
    {



    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ValuesToUI()
    {
        rotationSense.value = settingsManager.pitchSense;
        turnSense.value = settingsManager.yawSense;
        invertMouse.isOn = settingsManager.invertMouse;
        FOV1st.value = settingsManager.FOV1st;
    }

    public void ValuesToManager()
    {
        settingsManager.pitchSense = rotationSense.value;
        settingsManager.yawSense = turnSense.value;
        settingsManager.invertMouse = invertMouse.isOn;
        settingsManager.FOV1st = FOV1st.value;
    }

    public void QuitGame()
    {
        StartCoroutine("QuitAfterTime");

    }

    IEnumerator QuitAfterTime()
    {
        Debug.Log("Waiting to quit");
        // A realtime wait, so the delay still passes when Time.timeScale is 0, as it is while
        // paused.
        yield return new WaitForSecondsRealtime(1);
        Debug.Log("quit now");
        Application.Quit();
    }

}
