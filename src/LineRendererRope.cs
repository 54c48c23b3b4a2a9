/*
 * Each frame copies the world positions of the rope point objects, in list order, into a
 * LineRenderer to draw the rope.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineRendererRope : MonoBehaviour
{
    public List<GameObject> ropePoints = new List<GameObject>();
    public LineRenderer lineRenderer;
    private Vector3[] positions;

    void Start()
    {
        // Sized once here, so points added to the list after Start are not drawn.
        positions = new Vector3[ropePoints.Count];
    }

    void Update()
    {
        for (int i = 0; i < positions.Length; i++)
        {
            Vector3 pos = ropePoints[i].transform.position;
            positions[i].Set(pos.x, pos.y, pos.z);
        }
        lineRenderer.SetPositions(positions);
    }
}
