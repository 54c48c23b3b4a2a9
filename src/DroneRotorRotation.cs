using UnityEngine;

public class DroneRotorRotation : MonoBehaviour
{
    public Vector3 rotationAxis;
    public float rotationSpeed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void FixedUpdate()
    {
        // Degrees per physics step, not per second: 46 at a 0.02 s step is 2300°/s.
        transform.Rotate(rotationAxis, rotationSpeed);
    }
}
