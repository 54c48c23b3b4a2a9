using UnityEngine;

public class DisableMeshRenderByDistance : MonoBehaviour
{
    public float distance = 50;
    public bool invert;
    public Renderer myRenderer;
    private GameObject player;
    private void FixedUpdate()
    {
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player");
        }
        // An inspector-assigned renderer is kept; otherwise this object's own is used.
        if (myRenderer == null)
            myRenderer = gameObject.GetComponent<Renderer>();
        if (player != null && myRenderer != null)
        {
            var dist = Vector3.Distance(gameObject.transform.position, player.transform.position);
            // Hidden when nearer than distance; at exactly distance or beyond it shows. Inverted,
            // it shows only when nearer.
            if (dist < distance)
            {
                myRenderer.enabled = invert;

            }
            else
            {
                myRenderer.enabled = !invert;
            }
                
        }
    }
}
