using System.Collections.Generic;
using UnityEngine;

public class Gutter : MonoBehaviour
{
    [SerializeField]
    private Transform _pathHolder;
    [SerializeField]
    private MeshFilter _filter;
    [SerializeField]
    private float _width = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        CreateGutter();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void CreateGutter()
    {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();

        float distance = 0;
        // One point per path child, though the loop only builds one segment between each pair of
        // children.
        lineRenderer.positionCount = _pathHolder.childCount;
        // Builds one quad per pair of consecutive path points and merges them into one mesh.
        for (int i = 0; i < _pathHolder.childCount-1; i++)
        {
            Vector3[] vertices = new Vector3[4];
            // Each end of the quad is pushed both ways along the sideways direction by _width, so
            // the gutter is twice _width wide.
            vertices[0] = vertices[1] = _pathHolder.GetChild(i).position;
            vertices[2] = vertices[3] = _pathHolder.GetChild(i + 1).position;

            var d1 = DirPathElement(i, _pathHolder);
            vertices[0] -= d1 * _width;
            vertices[1] += d1 * _width;
            var d2 = DirPathElement(i + 1, _pathHolder);
            // The corners run round the quad, so the far end's two are pushed in the other order.
            vertices[2] += d2 * _width;
            vertices[3] -= d2 * _width;

            var mesh = QuadGenerator.Generate(vertices, Vector2Int.one, Vector3.zero, false);

            //modify uvs to stich properly on side
            List<Vector4> uvs = new List<Vector4>();
            mesh.GetUVs(0, uvs);
            // The U coordinate grows with distance along the path, so the texture tiles
            // continuously across segments.
            var l = Vector3.Distance(_pathHolder.GetChild(i).position, _pathHolder.GetChild(i + 1).position);
            uvs[0] = new Vector4(uvs[0].x + distance, uvs[0].y, uvs[0].z, uvs[0].w);
            uvs[1] = new Vector4(uvs[1].x + distance, uvs[1].y, uvs[1].z, uvs[0].w);
            uvs[2] = new Vector4(uvs[2].x + distance + l, uvs[2].y, uvs[2].z, uvs[0].w);
            uvs[3] = new Vector4(uvs[3].x + distance + l, uvs[3].y, uvs[3].z, uvs[0].w);
            mesh.SetUVs(0, uvs);

            if (i == 0)
            {
                _filter.mesh = mesh;
            }
            else
            {
                // Each segment is merged into the growing mesh, so the total cost grows with the
                // square of the path length.
                _filter.mesh = CombineMeshes.MergeMeshes(_filter.mesh, mesh);
            }

            distance += l;
        }
    }

    private Vector3 DirPathElement(int index, Transform pathHolder)
    {
        Vector3 d = Vector3.zero;
        // The side direction is the path's direction at the point, from the first point toward
        // the last, turned 90 degrees about the up axis.
        if (index == 0)
        {
            var d1 = pathHolder.GetChild(index + 1).position - pathHolder.GetChild(index).position;
            d1.y = 0;
            d += d1.normalized;
            d = Quaternion.AngleAxis(90, Vector3.up) * d;
        }
        else if (index == pathHolder.childCount - 1)
        {
            var d1 = pathHolder.GetChild(index).position - pathHolder.GetChild(index - 1).position;
            d1.y = 0;
            d += d1.normalized;
            d = Quaternion.AngleAxis(90, Vector3.up) * d;
        }
        else
        {
            // Inside the path the incoming and outgoing directions are added, which gives the
            // path's mean direction at the corner.
            var d1 = pathHolder.GetChild(index).position - pathHolder.GetChild(index - 1).position;
            d1.y = 0;
            d += d1.normalized;
            d1 = pathHolder.GetChild(index + 1).position - pathHolder.GetChild(index).position;
            d1.y = 0;
            d += d1.normalized;
            d = Quaternion.AngleAxis(90, Vector3.up) * d;
        }
        // Direction is kept flat.
        d.y = 0;
        return d.normalized;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for (int i = 0; i < _pathHolder.childCount - 1; i++)
        {
            Gizmos.DrawLine(_pathHolder.GetChild(i).position, _pathHolder.GetChild(i + 1).position);
        }
    }

}
