using UnityEngine;

public class DestroyByTime : MonoBehaviour
{
    public float TimeToLife;
    private float StartTime;
    // Start is called before the first frame update
    void Start()
    {
        StartTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // TimeToLife is in seconds from Start; zero or less destroys on the first Update.
        if (Time.time >= StartTime + TimeToLife)
        {
            Destroy(this.gameObject);
        }
    }
}
