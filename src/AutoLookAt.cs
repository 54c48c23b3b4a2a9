using UnityEngine;

public class AutoLookAt : MonoBehaviour
{

    public Transform LookAtTarget;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's null check also catches a destroyed target, so the rotation just holds.
        if (LookAtTarget == null)
        {
            return;
        }

        transform.LookAt(LookAtTarget);
    }
}
