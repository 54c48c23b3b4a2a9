/*
 * Drifts this object along its local X and Z axes at the set speeds per second.
 */
using UnityEngine;

public class ModularTerrainCloudsControl : MonoBehaviour
{
    [Range(-10, 10)] public float cloudsMoveSpeed_x;
    [Range(-10, 10)] public float cloudsMoveSpeed_z;

    void Update()
    {
        this.gameObject.transform.Translate(cloudsMoveSpeed_x * Time.deltaTime, 0.0f, cloudsMoveSpeed_z * Time.deltaTime);
    }
}
