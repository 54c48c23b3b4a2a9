using UnityEngine;

/// <summary>
/// Turns the rig toward where the drone will be predictionTime seconds ahead, based on its current
/// velocity.
/// </summary>
public class PredictionalRotationAndLookAt : MonoBehaviour
{
    private GameObject drone;
    public GameObject lookAtPredicitonObject;
    public GameObject predictionObject;
    public GameObject myCamera;

    // how far into the future the object will be predicted
    public float predictionTime = 0.15f;
    // the distance between the drone object and the predicition object that it has to be before the myCamera will start to rotate
    public float minPredictionDistanceToRotate = 1f;
    // the rotation speed the myCamera will use to rotate to the lookAtPrediction object
    public float rotationSpeed = 1f;

    void Start()
    {
        
    }

    /// <summary>
    /// The lookup repeats every step while the drone is missing. A destroyed drone compares equal
    /// to null, so a respawned one is found again. In FixedUpdate, Time.deltaTime is the fixed
    /// step, so the default values move 0.02 of the remaining angle per step.
    /// </summary>
    void FixedUpdate()
    {
        // Searches for the drone if it has not been found yet
        if (drone == null)
        {
            // The object tagged Player must have a Rigidbody, which GetPredictionPosition reads.
            drone = GameObject.FindGameObjectWithTag("Player");
        }
        // Checks if the drone has ben found yet
        if (drone != null)
        {
            // Sets the future position of the drone with the coresponding predictionTime
            predictionObject.transform.position = GetPredictionPosition(predictionTime);
            // Makes the lookAtPredicitionObject point towards the drone
            lookAtPredicitonObject.transform.LookAt(predictionObject.transform);
            // Checks if the two objects a far enough apart for the camera to rotate
            if (Vector3.Distance(drone.transform.position, predictionObject.transform.position) > minPredictionDistanceToRotate)
                // the camera is rotated towards the lookAtPrediction object
                transform.rotation = Quaternion.Lerp(transform.rotation, lookAtPredicitonObject.transform.rotation, Time.deltaTime * rotationSpeed);
        }
        // Lets the Camera look at the Prediction object
        myCamera.transform.LookAt(predictionObject.transform);
    }

    // Calculates the position that the drone will be at in #predictionTime seconds based on its current velocity
    private Vector3 GetPredictionPosition(float predictionTime)
    {
        // The rigidbody of the drone is needed to get its velocity
        Rigidbody droneBody = drone.GetComponent<Rigidbody>();
        // Calculation for the future position
        return droneBody.position + predictionTime * droneBody.velocity;
    }
}
