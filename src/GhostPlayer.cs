using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One recorded sample of the drone's pose.
/// </summary>
public struct PositionData
{
    public Vector3 position;
    public Quaternion rotation;
}

/// <summary>
/// Replays a saved recording on the ghost, one sample per physics step as PositionRecorder records
/// them, and stops at the last sample.
/// </summary>
public class GhostPlayer : MonoBehaviour
{
    LinkedListNode<PositionData> currentSample;

    public void StartPlaying(LinkedList<PositionData> recording)
    {
        currentSample = recording.First;
    }

    void FixedUpdate()
    {
        if (currentSample == null)
        {
            return;
        }

        transform.position = currentSample.Value.position;
        transform.rotation = currentSample.Value.rotation;
        currentSample = currentSample.Next;
    }
}
