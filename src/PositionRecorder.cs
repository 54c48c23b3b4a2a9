/*
 * Records this object's position and rotation once per physics step while recording is on, and
 * keeps a finished copy to replay as a ghost. StartRecording begins a fresh list, and
 * StopRecording ends it and optionally copies it as the saved recording. StartGhost spawns one
 * ghost at the first saved sample and hands the saved list to its GhostPlayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionRecorder : MonoBehaviour
{
    public float maxRecordTimeInS = 100.0f;
    public GameObject ghost;

    LinkedList<PositionData> recording;
    LinkedList<PositionData> finishedRecording;
    bool isRecording = false;
    bool recordingSaved = false;
    public bool onlySaveWhenFaster = false;

    void FixedUpdate()
    {
        if (isRecording)
        {
            // Limit in samples: with maxRecordTimeInS 100 and fixedDeltaTime 0.02, recording stops
            // without saving once the count exceeds 5000. The Record call below still adds one
            // more sample in that same step.
            if (recording.Count > Mathf.Round(maxRecordTimeInS / Time.fixedDeltaTime))
            {
                StopRecording(false);
                Debug.LogWarning("Aufzeichnungsdauer überschritten!");
            }

            Record();
        }
    }

    void Record()
    {
        PositionData data;
        data.position = transform.position;
        data.rotation = transform.rotation;
        recording.AddLast(data);
    }

    public void StartRecording()
    {
        recording = new LinkedList<PositionData>();
        isRecording = true;
        Debug.Log("Starte Aufzeichnung...");
    }

    public void StopRecording(bool saveRecording)
    {
        isRecording = false;
        Debug.Log("Aufzeichnung gestoppt!");

        if (saveRecording)
        {
            // A separate copy, so a later StartRecording leaves the saved recording unchanged.
            finishedRecording = new LinkedList<PositionData>(recording);
            recordingSaved = true;
        }
    }

    /// <summary>
    /// Plays the saved recording, placing the ghost at its first sample; without a saved
    /// recording nothing happens. Existing ghosts are removed first, so only one plays.
    /// </summary>
    public void StartGhost()
    {
        if (!recordingSaved) return;
        // Destroy all other ghosts
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Ghost"))
        {
            GameObject.Destroy(g);
        }
        // Create the Ghost
        GameObject newGhost = GameObject.Instantiate(ghost, finishedRecording.First.Value.position, finishedRecording.First.Value.rotation);
        // The tag lets the next StartGhost find and remove this ghost.
        newGhost.tag = "Ghost";
        GhostPlayer ghostPlayer = newGhost.GetComponent<GhostPlayer>();
        if (ghostPlayer == null)
        {
            Debug.LogError("Ghost-Prefab hat keinen GhostPlayer-Script zugewiesen!");
            return;
        }

        // Start the Playback
        ghostPlayer.StartPlaying(finishedRecording);
    }
}
