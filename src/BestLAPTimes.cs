using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Serializable with public fields so JsonUtility can read and write it.
/// </summary>
[System.Serializable]
public class LAPTimeEntry
{
    public string id;
    public string pilot;
    public string lap_time;
}

public class BestLAPTimes : MonoBehaviour
{
    bool loaded = false;
    string json;
    public LAPTimeEntry[] top10;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SaveLAPTime(string pilot, float time)
    {
        LAPTimeEntry newEntry = new LAPTimeEntry();
        newEntry.pilot = pilot;
        // Written with a decimal point whatever the locale, as the service's lap times are.
        newEntry.lap_time = time.ToString(CultureInfo.InvariantCulture);

        // Keeps the ten fastest entries, fastest first.
        List<LAPTimeEntry> entries = new List<LAPTimeEntry>();
        if (top10 != null)
        {
            entries.AddRange(top10);
        }
        entries.Add(newEntry);
        entries.Sort((a, b) => float.Parse(a.lap_time, CultureInfo.InvariantCulture).CompareTo(float.Parse(b.lap_time, CultureInfo.InvariantCulture)));
        if (entries.Count > 10)
        {
            entries.RemoveRange(10, entries.Count - 10);
        }
        top10 = entries.ToArray();
    }
}
