/*
 * Watches the drone's speed to report lift-off and landing through GenericEventManager, and
 * replaces the drone with an explosion and a disabled copy when it hits something fast enough.
 * Speed here is the sum of the absolute velocity components, not the vector length. Collisions
 * refresh lastTouch, and the flight state changes only after 0.2 s without touch or without
 * airborne movement.
 */
using UnityEngine;

public class DroneDestroyOnContact : MonoBehaviour
{
    public GameObject explosionPrefab;

    public GameObject disabledDronePrefab;

    public float minImpactForceToDestroy = 10;
    
    private float lastTouch;
    private float lastAirTime;

    private bool isDestroyed;

    private bool isFlying;
    private bool isLanded;

    private float currentVelocity;
    private Rigidbody rb;

    void Start()
    {
        rb = this.gameObject.GetComponent<Rigidbody>();

        lastTouch = Time.time;
    }

    void Update()
    {
        UpdateVelocity();

        if (isDestroyed)
        {
            return;
        }

        // Moving and untouched for more than 0.2 s counts as flying; LiftOff fires only on the
        // change from not flying.
        if(currentVelocity != 0 && lastTouch + 0.2f < Time.time)
        {
            if(!isFlying)
            {
                GenericEventManager.TriggerEvent("LiftOff");
            }            

            isFlying = true;
            isLanded = false;
            lastAirTime = Time.time;
        }

        // Example: velocity (0.02, -0.01, 0.01) sums to 0.04, below 0.05, so once 0.2 s have
        // passed since the last airborne frame the drone counts as landed.
        if(currentVelocity < 0.05f && lastAirTime + 0.2f <= Time.time)
        {
            if(!isLanded)
            {
                GenericEventManager.TriggerEvent("Landed");
            }            

            isFlying = false;
            isLanded = true;
        }
    }

    private void UpdateVelocity()
    {
        float velX = rb.velocity.x;
        // Multiplying by the sign gives the absolute value.
        velX *= Mathf.Sign(velX);

        float velY = rb.velocity.y;
        velY *= Mathf.Sign(velY);

        float velZ = rb.velocity.z;
        velZ *= Mathf.Sign(velZ);

        currentVelocity = velX + velY + velZ;
    }

    private void OnCollisionEnter(Collision collision)
    {
        UpdateVelocity();

        if (currentVelocity >= minImpactForceToDestroy)
        {
            isDestroyed = true;

            GenericEventManager.TriggerEvent("DroneCrashed");

            SpawnExplosion();

            Instantiate(disabledDronePrefab, this.transform.position, this.transform.rotation);

            Destroy(this.gameObject);
        }
        else
        {
            GenericEventManager.TriggerEvent("Touched");
            lastTouch = Time.time;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        if(!isDestroyed)
        {
            lastTouch = Time.time;
        }        
    }

    private void SpawnExplosion()
    {
        if(explosionPrefab != null)
        {
            Instantiate(explosionPrefab, this.transform.position, Quaternion.identity);
        }
    }
}
