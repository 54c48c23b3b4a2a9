/*
 * Marks one gate of a track: on start it writes its name and number into three UI texts, and gate
 * 0 also registers the track root as an objective. When an object tagged Player enters, gate 0
 * makes that track the active objective and starts a lap with lastGateNo.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Collider))]
public class CheckPointTrigger : MonoBehaviour
{
    public int CheckPointNr;
    public string gateName;
    public int lastGateNo;

    public Text UIGateName;
    public Text UILeftSide;
    public Text UIRightSide;

    public GameObject trackRoot;
    public Transform spawnLocation;

    private void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.tag == "Player")
        {
            if (CheckPointNr == 0)
            {
                ObjectiveManager.SetActiveObjective(gateName);
                StartNewLAP();
            }

            // Runs after the gate-0 branch, so SetActiveTrack is called before gate 0's own touch
            // is reported.
            LAPTimeController.TouchCheckPoint(CheckPointNr);
        }
    }

    // Start is called before the first frame update
    public void Start()
    {
        if (CheckPointNr == 0)
        {
            ObjectiveManager.RegisterObjective(gateName, trackRoot, spawnLocation);
        }
        UpdateUI();
    }

    public void UpdateUI()
    {
        UIGateName.text = gateName;

        UILeftSide.text = CheckPointNr.ToString();
        UIRightSide.text = CheckPointNr.ToString();
    }

    void StartNewLAP()
    {
        LAPTimeController.SetActiveTrack(gateName, lastGateNo);
    }
}
