/*
 * Turns roll, pitch and yaw input into a torque impulse on the drone's Rigidbody each frame.
 * Inputs are scaled by sensitivities from the SettingsManager found by tag at Start and by the
 * body's mass. Both RollPitch parts are clamped to plus or minus maxRotationLimit, the Y part is
 * flipped when invertMouse is set, and the result is multiplied by Time.deltaTime.
 */
using UnityEngine;

public class DroneController : MonoBehaviour
{
    private SettingsManager mySettings;

    public float maxRotationLimit;

    private Rigidbody rb;

    private float horizontal;
    private float vertical;
    private float vertRotation;

    private DefaultActions inputAction;
    private Vector2 rollPitch;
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
        rb = this.gameObject.GetComponent<Rigidbody>();
        mySettings = GameObject.FindGameObjectWithTag("SettingsManager").GetComponent<SettingsManager>();
    }

    void Update()
    {
        rollPitch = inputAction.GALREVIKInput.RollPitch.ReadValue<Vector2>();
        yaw = inputAction.GALREVIKInput.Yaw.ReadValue<float>();

        // Both RollPitch axes use pitchSense; only yaw uses yawSense.
        float vertical = rollPitch.x * mySettings.pitchSense * rb.mass;
        float vertRotation = rollPitch.y * mySettings.pitchSense * rb.mass;
        float horizontal = yaw * mySettings.yawSense * rb.mass;

        // vertical and vertRotation are clamped; horizontal passes unchanged.
        RespectRotationLimits(ref vertical, ref vertRotation, ref horizontal);

        if (mySettings.invertMouse)
        {
            vertRotation *= -1;
        }

        // vertRotation turns about local X, horizontal about local Y, and vertical, negated, about
        // local Z.
        rb.AddRelativeTorque(new Vector3(vertRotation * Time.deltaTime, horizontal * Time.deltaTime, vertical * Time.deltaTime * -1), ForceMode.Impulse);
    }

    private void RespectRotationLimits(ref float vertical, ref float vertRotation, ref float horizontal)
    {
        // A limit of zero or below turns clamping off. Example: with limit 5, a vertical of -8
        // becomes -5.
        if (maxRotationLimit > 0)
        {
            if (vertRotation > 0 && vertRotation > maxRotationLimit)
            {
                vertRotation = maxRotationLimit;
            }
            if (vertRotation < 0 && vertRotation < maxRotationLimit * -1)
            {
                vertRotation = maxRotationLimit * -1;
            }

            if (vertical > 0 && vertical > maxRotationLimit)
            {
                vertical = maxRotationLimit;
            }
            if (vertical < 0 && vertical < maxRotationLimit * -1)
            {
                vertical = maxRotationLimit * -1;
            }
        }
    }
}
