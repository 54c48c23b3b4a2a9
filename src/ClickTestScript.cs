using UnityEngine;

public class ClickTestScript : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Legacy Input, not the Input System actions; 0 is the left and 1 the right mouse button.
        if (Input.GetMouseButtonDown(0))
        {
            ScreenMessageManager.PutMessage("Hello! this is a test!", Color.red, Color.white);            
        }

        if (Input.GetMouseButtonDown(1))
        {
            ScreenMessageManager.PutMessage("Yes another test", Color.yellow, Color.black);
        }
    }
}
