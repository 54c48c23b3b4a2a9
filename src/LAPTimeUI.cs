using UnityEngine;
using UnityEngine.UI;

public class LAPTimeUI : MonoBehaviour
{
    public LAPTimeController LAPTimeController;
    public Text currentTime;
    public Text BestTime;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        UpdateUI();
    }

    /// <summary>
    /// Does nothing until a controller is assigned. After that, both texts are refreshed every
    /// frame.
    /// </summary>
    void UpdateUI()
    {
        if (LAPTimeController == null)
        {
            return;
        }

        currentTime.text = LAPTimeController.GetCurrentTime();
        BestTime.text = LAPTimeController.GetBestTime();
    }
}
