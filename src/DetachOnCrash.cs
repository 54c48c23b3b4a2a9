using UnityEngine;

public class DetachOnCrash : MonoBehaviour
{
    public float impactForceToBreak = 10;

    void Start()
    {

    }

    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision other)
    {
        Debug.Log("Contact");

        // Expects to sit directly under the drone object that holds the Rigidbody; a part that has
        // already broken off has no drone left to measure.
        if (this.gameObject.transform.parent == null) return;
        Rigidbody dronerb = this.gameObject.transform.parent.gameObject.GetComponent<Rigidbody>();

        float impactForce = KineticEnergy(dronerb);

        if (impactForce > impactForceToBreak)
        {
            Debug.Log("Crash on part");
            Crash();
        }
    }

    float KineticEnergy(Rigidbody rb)
    {
        // Kinetic energy, e.g. mass 1 at 5 m/s gives 12.5, above the default 10.
        return 0.5f * rb.mass * Mathf.Pow(rb.velocity.magnitude, 2);
    }

    void Crash()
    {
        this.gameObject.transform.parent = null;
        this.gameObject.AddComponent<Rigidbody>();
        Destroy(this.gameObject.GetComponent<DroneRotorRotation>());
    }
}
