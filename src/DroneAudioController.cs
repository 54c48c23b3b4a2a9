/*
 * Drives the flight sound's pitch and the rotors' spin speed from the current input each frame,
 * and plays the crash sound on any collision. Update sums the absolute values of thrust, pitch,
 * roll and yaw, adds 1.5 while boost is held, and maps the total onto four steps. The pitch eases
 * toward the chosen step through SmoothPitchTowards, while the rotor speed is set at once on every
 * DroneRotorRotation found under this object at Start.
 */
using UnityEngine;

public class DroneAudioController : MonoBehaviour
{
    public float minRotorAnimationSpeed = 20;
    public float maxRotorAnimationSpeed = 46;

    public AudioSource DroneFlying;
    public AudioSource DroneCrash;

    DroneRotorRotation[] rotorList;

    private DefaultActions inputAction;
    private Vector2 rollPitch;
    private float thrustInput;
    private bool thrustBoost;
    private float yaw;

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
        rotorList = this.gameObject.GetComponentsInChildren<DroneRotorRotation>();
    }

    void Update()
    {
        rollPitch = inputAction.GALREVIKInput.RollPitch.ReadValue<Vector2>();
        thrustInput = inputAction.GALREVIKInput.Thrust.ReadValue<float>();
        // Boost counts as held only when its value is above 0.1.
        thrustBoost = inputAction.GALREVIKInput.TrhustBoost.ReadValue<float>() > 0.1f;
        yaw = inputAction.GALREVIKInput.Yaw.ReadValue<float>();

        float pitch = rollPitch.x;
        float roll = rollPitch.y;
        float turn = yaw;
        float forward = thrustInput;

        if (pitch < 0)
        {
            pitch *= -1;
        }

        if (roll < 0)
        {
            roll *= -1;
        }

        if (forward < 0)
        {
            forward *= -1;
        }

        if (turn < 0)
        {
            turn *= -1;
        }

        // Example: thrust 0.5 and roll -0.3 give 0.8, which falls in the 0.75 to 1.4 step; holding
        // boost adds 1.5 and moves it to the top step.
        float totalMagnitude = 0;

        totalMagnitude += forward;
        if (thrustBoost)
        { 
            totalMagnitude += 1.5f; 
        }
        totalMagnitude += pitch;
        totalMagnitude += roll;
        totalMagnitude += turn;

        // With the defaults 20 and 46 this is 33, so the two middle steps spin at 26.5 and 39.5.
        float rotorMidSpeed = (minRotorAnimationSpeed + maxRotorAnimationSpeed) / 2;

        // Exactly zero only when every input is at rest; the sound eases to pitch 0.8 and the
        // rotors drop to the minimum.
        if (totalMagnitude == 0)
        {
            SmoothPitchTowards(DroneFlying, 0.8f);
            UpdateRotorAnimationSpeed(minRotorAnimationSpeed);
            return;
        }

        else
        {
            if (totalMagnitude <= 0.75f)
            {
                SmoothPitchTowards(DroneFlying, 1.0f);
                UpdateRotorAnimationSpeed((rotorMidSpeed + minRotorAnimationSpeed) / 2);
            }
            else if (totalMagnitude <= 1.4f)
            {
                SmoothPitchTowards(DroneFlying, 1.2f);
                UpdateRotorAnimationSpeed((rotorMidSpeed + maxRotorAnimationSpeed) / 2);
            }
            else
            {
                SmoothPitchTowards(DroneFlying, 1.5f);
                UpdateRotorAnimationSpeed(maxRotorAnimationSpeed);
            }
        }
    }

    private void SmoothPitchTowards(AudioSource source, float targetPitch)
    {
        // Returns early once the target is reached; the clamps below land exactly on the target,
        // so this equality check can match.
        if (source.pitch == targetPitch)
        {
            return;
        }
        else
        {
            if (source.pitch > targetPitch)
            {
                // Pitch moves 2 per second toward the target and stops on it, e.g. 0.8 to 1.5
                // takes about 0.35 s.
                source.pitch = Mathf.Max(source.pitch - Time.deltaTime * 2, targetPitch);
            }
            else
            {
                source.pitch = Mathf.Min(source.pitch + Time.deltaTime * 2, targetPitch);
            }
        }
    }

    public void UpdateRotorAnimationSpeed(float newspeed)
    {
        for (int i = 0; i < rotorList.Length; i++)
        {
            rotorList[i].rotationSpeed = newspeed;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        DroneCrash.Play();
    }
}
