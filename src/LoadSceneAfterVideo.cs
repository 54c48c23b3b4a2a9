using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

/// <summary>
/// Plays the intro video on this object, then loads build index sceneID; the Pause action skips
/// straight to the load.
/// </summary>
public class LoadSceneAfterVideo : MonoBehaviour
{
    public int sceneID;

    private VideoPlayer myPlayer;       // The video player component
    private bool sceneLoaded = false;   // Whether the scene has been (asynchronously) loaded
    private bool sceneLoading = false;  // Whether the load has been started, so it starts once
    private DefaultActions inputAction;

    private void Awake()
    {
        // Created in Awake because OnEnable, which enables it, runs right after Awake and before
        // Start.
        inputAction = new DefaultActions();
    }

    private void OnEnable()
    {
        inputAction.Enable();
    }

    private void OnDisable()
    {
        inputAction.Disable();
    }

    /* Start is called right before the first frame. */
    private void Start()
    {
        myPlayer = GetComponent<VideoPlayer>();
        StartCoroutine(WaitForVideoToEnd());
    }

    /* Update is called every frame. */
    private void Update()
    {
        if (inputAction.GALREVIKInput.Pause.triggered)
        {
            StartCoroutine(LoadScene(sceneID));
        }
    }

    /* Waiting until video is done ... */
    IEnumerator WaitForVideoToEnd()
    {
        // isPlaying is only polled after 5 s, so a video that has not started yet is not taken as
        // finished.
        yield return new WaitForSeconds(5);

        while (myPlayer.isPlaying)
        {
            yield return null;
        }
        StartCoroutine(LoadScene(sceneID));
        while (!sceneLoaded)
        {
            yield return null;
        }
        StartScene(sceneID);
    }

    /* Load the scene sceneIndex asynchronously in the background. */
    IEnumerator LoadScene(int sceneIndex)
    {
        if (sceneLoading) yield break;
        sceneLoading = true;
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneIndex);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        sceneLoaded = true;
    }

    /* Immediately switch to scene sceneIndex. */
    void StartScene(int sceneIndex)
    {
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(sceneIndex));
    }
}
