using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class UIRankEntry : MonoBehaviour
{
    public int rankNo = 1;
    private LAPTimeEntry myEntry;

    public Text rank;
    public Text pilot;
    public Text time;

    // Start is called before the first frame update
    void Start()
    {
        UpdateUI();
    }

    void UpdateUI()
    {
        rank.text = "#" + rankNo.ToString();

        // Without an entry only the rank number is shown.
        if (myEntry != null)
        {
            pilot.text = myEntry.pilot;

            float timeConverted = 100000000;
            // Lap times carry a decimal point whatever the locale. An unparsable one falls back to
            // the large sentinel, so it shows as a very long time.
            if (!float.TryParse(myEntry.lap_time, NumberStyles.Float, CultureInfo.InvariantCulture, out timeConverted))
                timeConverted = 100000000;
            time.text = GetFormatedTime(timeConverted);
        }
    }

    public void SetRankEntry(LAPTimeEntry entry)
    {//sets new rank entry information and updates the UI
        myEntry = entry;
        UpdateUI();
    }

    string GetFormatedTime(float timeValue)
    {
        // For 125.5 this gives seconds 5.5 and minutes 2, shown as "2:5.50". The seconds are not
        // zero-padded.
        float seconds = timeValue % 60;
        float minutes = (timeValue - seconds) / 60;
        return minutes + ":" + seconds.ToString("0.00");
    }
}
