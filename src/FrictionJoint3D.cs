/*
 * Damps the attached Rigidbody every physics step by scaling its velocity and angular velocity by
 * (1 - Friction), so Friction 0.1 keeps 90% per step.
 */
using UnityEngine;

public class FrictionJoint3D : MonoBehaviour
{
    [Range(0, 1)]
    public float Friction;

    protected Rigidbody Rigidbody;

    private void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        Rigidbody.velocity *= (1 - Friction);
        Rigidbody.angularVelocity *= (1 - Friction);
    }
}
