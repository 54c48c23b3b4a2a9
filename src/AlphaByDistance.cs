using UnityEngine;

public class AlphaByDistance : MonoBehaviour
{
    public float minAlpha, maxAlpha = 255, minDistance = 10, maxDistance = 100;
    public bool invert;
    private Renderer myRenderer;
    private GameObject player;
    
    
    
    
    private void Start()
    {
        myRenderer = gameObject.GetComponent<Renderer>();
    }

    private void FixedUpdate()
    {
        if (myRenderer == null) return;
        // Looked up by tag each tick until a Player exists, then cached.
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player");
        }

        if (player != null)
        {
            var dist = Vector3.Distance(gameObject.transform.position, player.transform.position);
            // Outside the range the alpha is left at its last value.
            if (dist >= minDistance && dist <= maxDistance)
            {
                Debug.Log("Distance: " + dist);
                UpdateAlpha(dist);
            }
        }
    }

    private void UpdateAlpha(float distance)
    {
        Color color = myRenderer.material.color;
        var totalDistance = maxDistance - minDistance;
        var totalAlpha = maxAlpha - minAlpha;
        // minAlpha at minDistance up to maxAlpha at maxDistance, the other way round when inverted;
        // with the defaults at 55 units: 255 / 90 * 45 = 127.5.
        var newAlpha = minAlpha + (totalAlpha / totalDistance) * (distance - minDistance);
        if (invert)
        {
            newAlpha = maxAlpha + minAlpha - newAlpha;
        }
        // The alphas are given from 0 to 255, a colour's alpha runs from 0 to 1.
        Color newColor = new Color(color.r, color.g, color.b , newAlpha / 255f);
        myRenderer.material.color = newColor;
    }
}
