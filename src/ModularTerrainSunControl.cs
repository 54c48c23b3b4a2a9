/*
 * Rotates this object about X and Y at the set speeds in degrees per second.
 */
using UnityEngine;

public class ModularTerrainSunControl : MonoBehaviour
{
    [Range(-10, 10)] public float sunRotationSpeed_x;
    [Range(-10, 10)] public float sunRotationSpeed_y;

    void Update()
    {
        this.gameObject.transform.Rotate(sunRotationSpeed_x * Time.deltaTime, sunRotationSpeed_y * Time.deltaTime, 0.0f);
    }
}
