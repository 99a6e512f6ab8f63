/*
 * Editor debug helper, reached through the static Instance set in Awake. AddSphere queues a wire
 * shape with a lifetime. OnDrawGizmos draws the queued shapes, counts each lifetime down by
 * Time.deltaTime and drops a shape once its lifetime is below zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class GizmosDrawer : MonoBehaviour
{
    public static GizmosDrawer Instance;

    private List<GizmoObject> gizmos = new List<GizmoObject>();

    public enum GizmoType
    {
        Sphere,
        Cube
    }

    private class GizmoObject
    {
        public Vector3 Point;
        public float Radius;
        public Color Color;
        public float TimeRemaining;
        public GizmoType Type;
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDrawGizmos()
    {
        // Walks backward so RemoveAt does not shift the items still to be visited.
        for (int i = gizmos.Count - 1; i > -1; i--)
        {
            var item = gizmos[i];
            item.TimeRemaining -= Time.deltaTime;
            if (item.TimeRemaining < 0)
            {
                gizmos.RemoveAt(i);
            }
            Gizmos.color = item.Color;
            switch (item.Type)
            {
                case GizmoType.Sphere:
                    Gizmos.DrawWireSphere(item.Point, item.Radius);
                    break;
                case GizmoType.Cube:
                    // For cubes, Radius is the edge length.
                    Gizmos.DrawWireCube(item.Point, Vector3.one * item.Radius);
                    break;
            }
        }
    }

    public void AddSphere(Vector3 point, float radius, float duration, Color color)
    {
        var obj = new GizmoObject();
        obj.Color = color;
        obj.Point = point;
        obj.Radius = radius;
        obj.TimeRemaining = duration;
        obj.Type = GizmoType.Sphere;
        gizmos.Add(obj);
    }
}
