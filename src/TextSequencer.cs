using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays numbered steps in lockstep: step n shows textList[n] and plays audioList[n]. The two lists
/// may differ in length; the sequence ends only once both are exhausted.
/// </summary>
public class TextSequencer : MonoBehaviour
{
    //INSPECTOR VARIABLFES
    public List<AudioClip> audioList = new List<AudioClip>();
    public List<Text> textList = new List<Text>();
    public float autoIntervalTime = 2f;
    private float lastStepTime;
    public bool isRunning;
    public int currentStep;
    public bool playOnAwake;

    private AudioSource mySpeaker;
    public GameObject sequencerCanvas;

    // Start is called before the first frame update
    void Start()
    {
        mySpeaker = gameObject.GetComponent<AudioSource>();

        if (playOnAwake)
        {
            BeginSequence();
        }
    }

    // Update is called once per frame
    void Update()
    {

        if (isRunning)
        {//sequence is running.
            // A step advances only after its audio stops and at least autoIntervalTime has passed
            // since it began, so the longer of the two decides.
            if (CurrentStepIsFinished())
            {//step is complete than beginn next step
                PlayStep(currentStep + 1);
            }

        }
        else
        {//no sequence is running than close the sequencer
            // The canvas stays up while isRunning is true, including a step past the end of one
            // list but not the other.
            if (sequencerCanvas.activeSelf)
            {
                sequencerCanvas.SetActive(false);
            }
        }

    }
    public void BeginSequence()
    {//starts a new sequence from scratch

        // A second call during a run is ignored, so the steps never restart from zero
        // mid-sequence.
        if (isRunning) return;//dont start a new sequence while another one is running to avoid dublicates 
        currentStep = 0;
        sequencerCanvas.SetActive(true);
        PlayStep(0);
    }


    public void PlayNextStep()
    {//skip current step by manual input
        StopCurrentStep();
        PlayStep(currentStep + 1);
    }

    public void StopSequence()
    {//stops the sequence manually and stopps all audio
        if (!isRunning) return;
        StopCurrentStep();
        isRunning = false;
    }

    private void StopCurrentStep()
    {//stops the current step (stop and disable the audio source and disable the current step textbox)

        if (mySpeaker.isPlaying)
        {
            mySpeaker.Stop();
        }

        // The bound check matters because currentStep can run past the text list when the audio
        // list is longer.
        if (currentStep < textList.Count && textList[currentStep].enabled)
            textList[currentStep].enabled = false;
    }

    private void PlayStep(int stepno)
    {//plays a specific step no from the arrays
        StopCurrentStep();
        currentStep = stepno;
        lastStepTime = Time.time;
        isRunning = true;
        bool audioFinished = false;
        bool textFinished = false;

        // A step index beyond a list counts that list as done. With 3 clips and 5 texts, steps 3
        // and 4 are text only.
        if (currentStep > audioList.Count - 1)
        {
            audioFinished = true;

        }
        else
        {
            mySpeaker.clip = audioList[currentStep];
            mySpeaker.Play();
        }

        if (currentStep > textList.Count - 1)
        {
            textFinished = true;

        }
        else
        {
            textList[currentStep].enabled = true;
        }

        // Stopping here means the Update that follows hides the canvas, so no extra frame is
        // needed to reach the end.
        if (textFinished && audioFinished)
        {
            isRunning = false;
        }
    }

    private bool CurrentStepIsFinished()
    {//evaluate if the current step is totaly finished
        if (mySpeaker.isPlaying) return false; //is audio still playing
        // A zero or negative interval lets steps advance as soon as the audio ends, even on the
        // same frame.
        if (autoIntervalTime > 0)
        {
            if (lastStepTime + autoIntervalTime > Time.time) return false; //auto delay before next step 
        }
        return true;
    }


}
