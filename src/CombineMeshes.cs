/*
 * Joins two meshes into a new mesh with a single submesh by appending B's vertex data after A's.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CombineMeshes
{
    public static Mesh MergeMeshes(Mesh meshA, Mesh meshB)
    {
        // Vertices
        var verticesA = meshA.vertices.ToList();
        var vertexCountA = verticesA.Count;
        var verticesB = meshB.vertices.ToList();
        verticesA.AddRange(verticesB);

        // Triangles
        var trianglesA = meshA.GetTriangles(0).ToList();
        for (var i = 0; i < meshB.triangles.Length; i++)
        {
            // B's indices are shifted past A's vertices, e.g. with 4 vertices in A, B's triangle
            // 0,1,2 becomes 4,5,6.
            trianglesA.Add(meshB.triangles[i] + vertexCountA);
        }

        // UVs
        var uvA = new List<Vector4>();
        // Only submesh 0 of A and UV channel 0 are kept; other channels are not copied.
        meshA.GetUVs(0, uvA);
        var uvB = new List<Vector4>();
        meshB.GetUVs(0, uvB);
        uvA.AddRange(uvB);

        // Normals
        var normalsA = meshA.normals.ToList();
        // The UV and normal lists line up with the vertices only when both meshes have one UV and
        // one normal per vertex.
        normalsA.AddRange(meshB.normals);

        var mesh = new Mesh();
        mesh.SetVertices(verticesA);
        mesh.SetTriangles(trianglesA, 0);
        mesh.SetUVs(0, uvA);
        mesh.SetNormals(normalsA);

        return mesh;
    }
}
