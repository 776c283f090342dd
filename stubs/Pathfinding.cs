// Replacement of the path-finding add-on: FindPath fills Path at once with a shortest chain of
// waypoints, the children of the scene object "WaypointPathfinder", linked where nothing blocks
// the straight line between two.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Pathfinding : MonoBehaviour
{
    public List<Vector3> Path { get; } = new List<Vector3>();

    // From the waypoint nearest the start to the one nearest the end, then the end; empty when
    // no chain joins them.
    public void FindPath(Vector3 start, Vector3 end)
    {
        Path.Clear();
        GameObject holder = GameObject.Find("WaypointPathfinder");
        if (holder == null || holder.transform.childCount == 0) return;
        List<Vector3> points = holder.transform.Cast<Transform>().Select(t => t.position).ToList();
        int from = Nearest(points, start), to = Nearest(points, end), n = points.Count;
        var dist = Enumerable.Repeat(float.PositiveInfinity, n).ToArray();
        var previous = Enumerable.Repeat(-1, n).ToArray();
        var done = new bool[n];
        dist[from] = 0;
        for (int step = 0; step < n; step++)
        {
            int u = Enumerable.Range(0, n).Where(i => !done[i]).OrderBy(i => dist[i]).First();
            if (float.IsPositiveInfinity(dist[u]) || u == to) break;
            done[u] = true;
            for (int v = 0; v < n; v++)
            {
                float d = dist[u] + Vector3.Distance(points[u], points[v]);
                if (!done[v] && d < dist[v] && !Physics.Blocked(points[u], points[v])) { dist[v] = d; previous[v] = u; }
            }
        }
        if (float.IsPositiveInfinity(dist[to])) return;
        for (int i = to; i != -1; i = previous[i]) Path.Insert(0, points[i]);
        Path.Add(end);
    }

    static int Nearest(List<Vector3> points, Vector3 p) =>
        Enumerable.Range(0, points.Count).OrderBy(i => Vector3.Distance(points[i], p)).First();
}
