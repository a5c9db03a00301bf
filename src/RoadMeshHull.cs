using UnityEngine;
using System.Collections.Generic;

public partial class RoadMesh {

    /// <summary>
    /// The bounding rectangle of the profile's x and y.
    /// </summary>
    private void CalculateProfileBBX() {
        float xMin = profile[0].x, xMax = profile[0].x, yMin = profile[0].y, yMax = profile[0].y;
        foreach (Vector3 p in profile) {
            xMin = Mathf.Min(xMin, p.x);
            xMax = Mathf.Max(xMax, p.x);
            yMin = Mathf.Min(yMin, p.y);
            yMax = Mathf.Max(yMax, p.y);
        }
        profileBBX = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
    }

    /// <summary>
    /// Fills a junction's outline with triangles from the Triangulator, seen from above (x and z),
    /// and adds them to the curved intersection inner sub-mesh. The triangles face up; the texture
    /// is laid flat at texturePerMeter.
    /// </summary>
    public void AddTriangulatedHull(List<Vector3> hull) {
        Vector2[] points = new Vector2[hull.Count];
        for (int i = 0; i < hull.Count; ++i) {
            points[i] = new Vector2(hull[i].x, hull[i].z);
        }
        int[] triangles = new Triangulator(points).Triangulate();

        int index = vertices.Count;
        foreach (Vector3 v in hull) {
            vertices.Add(v);
            texCoords.Add(new Vector2(v.x, v.z) * texturePerMeter);
        }
        for (int i = 0; i + 2 < triangles.Length; i += 3) {
            meshes[innerPrefix].AddTriangle(index + triangles[i], index + triangles[i + 1], index + triangles[i + 2]);
        }
    }
}
