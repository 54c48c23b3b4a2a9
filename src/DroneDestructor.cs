/*
 * Breaks the drone apart once a collision happens while its kinetic energy, half the mass times
 * speed squared, exceeds impactForceToBreak. Crash runs once: it disables DroneController and
 * turns every child of modelRoot into an untagged, unparented object with its own Rigidbody and no
 * rotor spin.
 */
using System.Linq;
using UnityEngine;

public class DroneDestructor : MonoBehaviour
{
    public float impactForceToBreak = 10;
    public bool crashed;

    public GameObject modelRoot;

    void Start()
    {

    }

    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision other)
    {
        Rigidbody rb = this.gameObject.GetComponent<Rigidbody>();

        float impactForce = KineticEnergy(rb);

        // Example: mass 1 at speed 5 gives 12.5, above the default 10.
        if (impactForce > impactForceToBreak)
        {
            Crash();
        }
    }

    float KineticEnergy(Rigidbody rb)
    {
        return 0.5f * rb.mass * Mathf.Pow(rb.velocity.magnitude, 2);
    }

    void Crash()
    {
        if(crashed)
        {
            return;
        }

        crashed = true;

        this.gameObject.GetComponent<DroneController>().enabled = false;

        // Walks a copy of the children, since each one leaves modelRoot inside the loop.
        foreach (Transform model in modelRoot.transform.Cast<Transform>().ToArray())
        {
            foreach (DroneRotorRotation rotor in model.gameObject.GetComponents<DroneRotorRotation>())
            {
                Destroy(rotor);
            }

            model.gameObject.tag = "Untagged";
            model.gameObject.AddComponent<Rigidbody>();
            model.parent = null;
        }
    }    
}
