/*
 * Plays a preview of the attached AudioSource at the attached Slider's volume: PlaySample restarts
 * the clip at value / 100, so a slider at 40 plays at 0.4.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Slider))]
public class UIAudioVolumeSampler : MonoBehaviour
{
    private AudioSource audioSample;
    private Slider UISlider;
    // Start is called before the first frame update
    void Start()
    {
        audioSample = gameObject.GetComponent<AudioSource>();
        UISlider = gameObject.GetComponent<Slider>();
    }

    public void PlaySample()
    {
        audioSample.Stop();

        audioSample.volume = UISlider.value / 100f;
        audioSample.Play();
    }
}
