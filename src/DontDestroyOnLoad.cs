using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        // Unity only keeps root GameObjects this way, and only from the first frame on.
        DontDestroyOnLoad(this.gameObject);       
    }
}
