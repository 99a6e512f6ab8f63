/*
 * Builds Unity meshes as grids of quads. The size-based overloads turn a width and depth into the
 * four corners of a rectangle centred on the origin in the XZ plane. The point-based path fills
 * any four corners bilinearly with (resolution.x+1)×(resolution.y+1) vertices, UVs and one shared
 * flat normal. GenerateCameraQuad measures the camera's view just past its near plane and asks for
 * a single flipped cell pushed forward by that distance. Enclose uses the point-based overload to
 * build one single-cell wall per edge of a closed loop and merges the walls.
 */
using System.Collections.Generic;
using UnityEngine;

public static class QuadGenerator
{
    public static Mesh Generate(Vector2 size, Vector2Int resolution)
    {
        return GenerateMesh(size, resolution, Vector3.zero, false);
    }

    public static Mesh Generate(Vector2 size, Vector2Int resolution, Vector3 offset, bool flipOrientation)
    {
        return GenerateMesh(size, resolution, offset, flipOrientation);
    }

    public static Mesh Generate(Vector3[] points, Vector2Int resolution, Vector3 offset, bool flipOrientation)
    {
        return GenerateMesh(points, resolution, offset, flipOrientation);
    }

    public static Mesh GenerateCameraQuad(Camera cam)
    {
        var dist = cam.nearClipPlane + 0.1f;
        var frustumSizeAtDist = new Vector2();
        // Width is the world distance between the bottom-left and bottom-right viewport corners at
        // depth dist. Height is the distance between bottom-left and top-left.
        frustumSizeAtDist.x = Vector3.Distance(cam.ViewportToWorldPoint(new Vector3(0f, 0f, dist)), cam.ViewportToWorldPoint(new Vector3(1f, 0f, dist)));
        frustumSizeAtDist.y = Vector3.Distance(cam.ViewportToWorldPoint(new Vector3(0f, 0f, dist)), cam.ViewportToWorldPoint(new Vector3(0f, 1f, dist)));

        return GenerateMesh(frustumSizeAtDist, Vector2Int.one, Vector3.forward * dist, true);
    }

    static Mesh GenerateMesh(
        Vector2 size,
        Vector2Int resolution,
        Vector3 posOffset,
        bool flipOrientation)
    {
        // The other overload depends on this corner order: 0 to 3 spans u and 0 to 1 spans v. For
        // size (2, 4) the corners are (-1,0,-2), (-1,0,2), (1,0,2), (1,0,-2).
        return GenerateMesh(new Vector3[] {
                        new Vector3(-size.x * 0.5f, 0, -size.y * 0.5f),
                        new Vector3(-size.x * 0.5f, 0, size.y * 0.5f),
                        new Vector3(size.x * 0.5f, 0, size.y * 0.5f),
                        new Vector3(size.x * 0.5f, 0, -size.y * 0.5f),
                    },
             resolution, posOffset, flipOrientation);
    }

    static Mesh GenerateMesh(
       Vector3[] points,
       Vector2Int resolution,
       Vector3 posOffset,
       bool flipOrientation)
    {
        // Resolution counts cells per axis, and adding one gives vertices per axis, so (2, 1)
        // yields 3×2 vertices. Each component must be at least 1 for the u and v divisions below.
        resolution.x += 1;
        resolution.y += 1;

        var verts = new List<Vector3>();
        var uvs = new List<Vector4>();
        var triangles = new List<int>();
        var normals = new List<Vector3>();
        // The face's normal follows the winding below, which flipping reverses.
        var normal = Vector3.Cross(points[3] - points[0], points[1] - points[0]).normalized;
        // For the rectangle from the size overloads with positive sizes, the cross product is (0,
        // -1, 0). An unflipped rectangle's normal therefore points down Y, and a flipped one
        // points up.
        if (flipOrientation)
        {
            normal = -normal;
        }

        for (int i = 0; i < resolution.x; i++)
        {
            var u = (1.0f * i) / (resolution.x - 1);

            for (int j = 0; j < resolution.y; j++)
            {
                var v = (1.0f * j) / (resolution.y - 1);

                // v first walks the 0→1 and 3→2 edges, then u blends between those two points.
                // Column i=0 lies on the 0–1 edge and the last column on the 3–2 edge.
                var left = Vector3.Lerp(points[0], points[1], v);
                var right = Vector3.Lerp(points[3], points[2], v);
                var vertPos = Vector3.Lerp(left, right, u);
                vertPos += posOffset;

                var uv = Vector2.zero;
                // U runs opposite to the vertex u, so the 0–1 edge gets uv.x of 1. Flipping
                // mirrors it back so that uv.x equals u.
                uv.x = 1 - u;
                uv.y = v;

                if (flipOrientation)
                {
                    uv.x = 1 - uv.x;
                }

                // Vertices are appended column by column with j innermost, so vertex (i, j) has
                // index i*resolution.y + j, which is the layout the triangle loop relies on.
                verts.Add(vertPos);
                uvs.Add(new Vector4(uv.x, uv.y, 0, 0));
                normals.Add(normal);
            }
        }

        for (int i = 0; i < resolution.x - 1; i++)
        {
            for (int j = 0; j < resolution.y - 1; j++)
            {
                // With 3×2 vertices, cell (1, 0) has cornerIndex 2, and its corners are 2, 3 (next
                // v), 4 (next u) and 5 (both).
                var cornerIndex = i * resolution.y + j;
                // Both branches emit the same two triangles, split along the cornerIndex to
                // cornerIndex+1+resolution.y diagonal, but with opposite winding.
                if (flipOrientation)
                {
                    triangles.Add(cornerIndex);
                    triangles.Add(cornerIndex + 1);
                    triangles.Add(cornerIndex + 1 + resolution.y);
                    triangles.Add(cornerIndex);
                    triangles.Add(cornerIndex + 1 + resolution.y);
                    triangles.Add(cornerIndex + resolution.y);
                }
                else
                {
                    triangles.Add(cornerIndex + 1 + resolution.y);
                    triangles.Add(cornerIndex + 1);
                    triangles.Add(cornerIndex);
                    triangles.Add(cornerIndex + resolution.y);
                    triangles.Add(cornerIndex + 1 + resolution.y);
                    triangles.Add(cornerIndex);
                }
            }
        }

        var mesh = new Mesh();

        mesh.SetVertices(verts);
        mesh.SetUVs(0, uvs);
        mesh.SetTriangles(triangles, 0);
        mesh.SetNormals(normals);

        return mesh;
    }

    /// <summary>
    /// The second loop is the first shifted by offset, so the walls form the sides of an extrusion
    /// of that depth.
    /// </summary>
    public static Mesh Enclose(Vector3[] groupA, Vector3 offset)
    {
        var groupB = new Vector3[groupA.Length];
        for(int i = 0; i < groupA.Length; i++)
        {
            groupB[i] = groupA[i] + offset;
        }

        return Enclose(groupA, groupB);
    }

    public static Mesh Enclose(Vector3[] groupA, Vector3[] groupB)
    {
        var final = new Mesh();
        // groupA is treated as a closed loop, and the last edge wraps back to point 0. groupB
        // needs at least as many points as groupA. An empty groupA returns the empty starting
        // mesh.
        for (int i = 0; i < groupA.Length; i++)
        {
            var next = i + 1;
            var opposite = i;

            if (i == groupA.Length - 1)
            {
                next = 0;
                opposite = i;
            }

            // With this corner order, the A edge runs along v and the step from A to B runs along
            // u in each single-cell, unflipped wall.
            var sideMesh = QuadGenerator.Generate(new Vector3[]
            {
                groupA[next],
                groupA[opposite],
                groupB[opposite],
                groupB[next]
            },
            Vector2Int.one, Vector3.zero, false);

            final = CombineMeshes.MergeMeshes(final, sideMesh);
        }

        return final;
    }
}
