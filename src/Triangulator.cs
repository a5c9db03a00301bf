using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A set of triangle indexes.  These can correspond to a set of vertex indexes
/// as the resulting triangulation knows nothing of the point space used for this
/// resolution.
/// </summary>
public class TriangleSet {
    /// <summary>
    /// The triangle indexes in groups of 3.
    /// </summary>
    public List<int> triangles;

    /// <summary>
    /// Constructor to initialize the triangle list.
    /// </summary>
    public TriangleSet() {
        triangles = new List<int>();
    }

    /// <summary>
    /// Adds a new triangle to the list.
    /// </summary>
    public void AddTriangle(int indexA, int indexB, int indexC) {
        triangles.Add(indexA);
        triangles.Add(indexB);
        triangles.Add(indexC);
    }
}


/// <summary>
/// Takes a set of data in 2D, and resolves a triangulation system for that input.
/// This triangulation system will follow along the bounds of the point set, and
/// not uses additional points to fill.
///
/// The points should be in clockWise or counterClockWise order.  The winding is
/// taken from the sign of the polygon's area.
///
/// This is a far from optimal solution, but it will iterate over it very quickly
/// and resolve a bounded hull for the rendering unit.
/// </summary>
public class Triangulator {
    /// <summary>
    /// The current full set of points being maintained.
    /// </summary>
    private List<Vector2> m_points = new List<Vector2>();

    /// <summary>
    /// Constructor that takes an array of Vector2 value
    /// for points and copies it into the list.
    /// </summary>
    public Triangulator(Vector2[] points) {
        m_points = new List<Vector2>(points);
    }

    /// <summary>
    /// Ear clipping: returns index triples into the input array, or an empty array when fewer than
    /// three points are given.
    /// </summary>
    public int[] Triangulate() {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];

        // A positive area means counter-clockwise winding; otherwise the index order is reversed
        // so every clipped ear is tested with the same convexity sign.
        if (Area() > 0) {
            for (int v = 0; v < n; v++)
                V[v] = v;
        } else {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;
        // Guard against degenerate input: if 2 * nv tries pass with no ear clipped, the partial
        // result so far is returned instead of looping forever.
        int count = 2 * nv;
        int max = 0; int z = nv -1;
        for (int v = nv - 1; nv > 2;) {
            if ((count--) <= 0) return indices.ToArray();
            
            // u, z, w are three consecutive entries of V, wrapping to 0 at nv; e.g. with nv = 4
            // and z = 3 the next tries are u = 3, z = 0, w = 1.
            int u = z;
            if (nv <= u)
                u = 0;
            z = u + 1;
            if (nv <= z)
                z = 0;

            int w = z + 1;
            if (nv <= w)
                w = 0;

            if (Snip(u, z, w, nv, V)) {
                int a, b, c, s, t;
 
                a = V[u];
                b = V[z];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                max++;

                // Removes the clipped middle vertex by shifting the rest of V down one place,
                // shrinking the live polygon to nv - 1 entries.
                for (s = z, t = z + 1; t < nv; s++, t++) V[s] = V[t]; nv--;

                // The try budget is reset after each clip because the smaller polygon may have new
                // ears.
                count = 2 * nv;
            }
        }
        // Reversing the list flips the winding of every triangle along with their order.
        indices.Reverse();

        return indices.ToArray();
    }

    /// <summary>
    /// The signed area of the polygon; its sign gives the winding order.
    /// </summary>
    float Area () {
        int n = m_points.Count;
        float A = 0.0f;
        // Shoelace sum over each edge p to q, with p starting at the last point so the closing
        // edge is included.
        for (int p = n - 1, q = 0; q < n; p = q++) {
            Vector2 Vp = m_points[p];
            Vector2 Vq = m_points[q];
            A +=  Vp.x * Vq.y - Vq.x * Vp.y;                                                                                                                                                     
        } 
        return (A * 0.5f);
    }

    /// <summary>
    /// Checks whether the triangle u, v, w can be cut off: it must be convex and
    /// contain none of the remaining points.
    /// </summary>
    bool Snip(int u, int v, int w, int n, int[] V){
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];
        // A cross product below float.Epsilon means a reflex or collinear corner, which cannot be
        // an ear.
        if (float.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++){
            if ((p == u) || (p == v) || (p == w)) continue;
            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P)) return false;
        }

        return true;
    }

    /// <summary>
    /// Checks whether point P lies inside the triangle A, B, C.
    /// </summary>
    bool InsideTriangle (Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx= P.x - A.x; apy= P.y - A.y;
        bpx= P.x - B.x; bpy= P.y - B.y;
        cpx= P.x - C.x; cpy= P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // Zero counts as inside, so a point lying on an edge also blocks the ear.
        return ((aCROSSbp >= 0f) && (bCROSScp >= 0f) && (cCROSSap >= 0f));
    }
}
