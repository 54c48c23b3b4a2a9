/*
 * Pushes the drone along its local up axis and caps its speed. In the default mode Update ramps a
 * stored thrust by input times changeMultiplyer, held within plus or minus maxthrustPower, and
 * FixedUpdate applies it. With pushThrust set, the force comes straight from the current input,
 * multiplied by boostMultiplyer while boost is held. The start speed of every particle system
 * tagged AfterBurner follows the thrust.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DroneThruster : MonoBehaviour
{
    public float currThrust;

    private Rigidbody rb;
    public bool pushThrust;

    private ParticleSystem[] thrustParticleSystems;
    public float thrustToAfterburnerRatio;
    public float maxthrustPower = 1000;
    public float changeMultiplyer = 10;
    public float boostMultiplyer = 2;
    public float velocityLimit = 40;

    public float maxPowerLevel;
    public float currPowerLevel;
    public float powerConsumptionFactor;

    private DefaultActions inputAction;
    private float thrustInput;
    private float thrustBoost;

    private void Awake()
    {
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

    void Start()
    {
        rb = GetComponent<Rigidbody>();

        GameObject[] thrusterParticles = GameObject.FindGameObjectsWithTag("AfterBurner");
        thrustParticleSystems = new ParticleSystem[thrusterParticles.Length];

        for (int i = 0; i < thrusterParticles.Length; i++)
        {
            thrustParticleSystems[i] = thrusterParticles[i].GetComponent<ParticleSystem>();
        }
    }

    void Update()
    {
        thrustInput = inputAction.GALREVIKInput.Thrust.ReadValue<float>();
        thrustBoost = inputAction.GALREVIKInput.TrhustBoost.ReadValue<float>();

        // Runs in both modes before the pushThrust return, so the speed cap applies every frame.
        LimitAllVelocities(velocityLimit);

        if (pushThrust)
        {
            return;
        }

        // Example: input 1 with changeMultiplyer 10 adds 10 per frame, so the default cap of 1000
        // is reached after 100 frames; with no input the thrust stays where it is.
        currThrust += thrustInput * changeMultiplyer;

        if (currThrust > maxthrustPower)
        {
            currThrust = maxthrustPower;
        }

        if (currThrust < maxthrustPower * -1)
        {
            currThrust = maxthrustPower * -1;
        }
    }

    private void LimitAllVelocities(float limit)
    {
        Vector3 velocity = rb.velocity;

        // Each axis is clamped on its own, so a diagonal can go faster than the limit: (40, 40, 0)
        // keeps a total speed of about 56.
        if (Mathf.Abs(velocity.x) > limit)
        {
            velocity.x = LimitVelocity(velocity.x, limit);
        }

        if (Mathf.Abs(velocity.y) > limit)
        {
            velocity.y = LimitVelocity(velocity.y, limit);
        }

        if (Mathf.Abs(velocity.z) > limit)
        {
            velocity.z = LimitVelocity(velocity.z, limit);
        }

        rb.velocity = velocity;
    }

    private float LimitVelocity(float velocity, float limit)
    {
        if (velocity > 0)
        {
            return limit;
        }
        else
        {
            return limit * -1;
        }
    }

    private void FixedUpdate()
    {
        if (pushThrust)
        {
            if( thrustBoost > 0.1f)
            {
                rb.AddForce(transform.up * maxthrustPower * thrustInput * boostMultiplyer * Time.deltaTime);
            }
            else
            {
                rb.AddForce(transform.up * maxthrustPower * thrustInput * Time.deltaTime);
            }
        }
        else
        {
            rb.AddForce(transform.up * currThrust * Time.deltaTime);
        }

        UpdateParticleSystem();
    }

    public void UpdateParticleSystem()
    {
        float particleSpeed;

        if (pushThrust)
        {
            particleSpeed = thrustToAfterburnerRatio * maxthrustPower * thrustInput * Time.deltaTime;
        }
        else
        {
            // In the default mode the particle speed follows the stored thrust, so it turns
            // negative when the thrust is reversed.
            particleSpeed = thrustToAfterburnerRatio * currThrust;
        }

        for (int i = 0; i < thrustParticleSystems.Length; i++)
        {
            ParticleSystem.MainModule main = thrustParticleSystems[i].main;
            main.startSpeed = particleSpeed;
        }
    }

    /// <summary>
    /// Example: thrust 100 with powerConsumptionFactor 0.01 removes 1 from currPowerLevel.
    /// </summary>
    public void DrainPower(float thrust)
    {
        currPowerLevel -= thrust * powerConsumptionFactor;
    }
}
