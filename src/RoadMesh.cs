/*
 * Builds road geometry for the RoadNode children of this object by sweeping a cross-section
 * profile along them. GenerateMesh sets the order: Initialize prepares the profile and empty
 * triangle sets, TraverseGraph stores texture v coordinates in each node's neighbourData, per-node
 * generators receive this instance, ConnectNeighbours joins strips of adjacent nodes, and Generate
 * turns each triangle set into a child GameObject. All vertices go into one pair of vertex and uv
 * lists, while triangles are sorted into sub-meshes keyed by string, one per run of profile
 * segments between breakpoints. NavigationOrdering sorts navigation points by angle around a node.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class RoadMesh : MonoBehaviour {

    /// <summary>
    /// Sub-mesh keys are these prefixes plus a run number. Initialize, GetMeshIndex and Generate
    /// must build the same keys, or dictionary lookups throw KeyNotFoundException.
    /// </summary>
    private const string breakpointPrefix = "road material ";
    private const string intersectPrefix = "intersection material ";
    private const string innerPrefix = "curved intersection inner material ";
    /// <summary>
    /// Clean finds generated children by this name, so every object from CreateMeshObject carries
    /// it.
    /// </summary>
    private const string meshObjectName = "RoadMesh";
    /// <summary>
    /// A LayerMask value of -1 sets every bit, so vertex rays hit all layers by default.
    /// </summary>
    public LayerMask meshLayer = 0, vertexCastLayer = -1;
    public GameObject lightMapReference;
    public Material[] defaultMaterials;
    public string[] defaultTags;
    public PhysicMaterial defaultPhysicsMaterial;
    public bool castRays = true;
    public bool subMeshIntersections = false;

    /// <summary>
    /// roadElevation lifts ray-cast vertices above the hit ground. texturePerMeter converts metres
    /// of road into texture v units, so 5 m at 0.2 gives 1.0.
    /// </summary>
    public float roadElevation = 0.5f, texturePerMeter = 0.2f;

    /// <summary>
    /// Scales dir before profile x is applied, so with a unit dir a profile x of 1 lands meshWidth
    /// units from the centre.
    /// </summary>
    public float meshWidth = 10.0f;

    /// <summary>
    /// CreateNodeMeshes sets this for each node, and ConnectNeighbours sets it to 2. GetMeshIndex
    /// sends triangles to intersection sub-meshes only while it is above 2.
    /// </summary>
    private int neighbourCount = 0;

    private List<Vector3> vertices;
    private List<Vector2> texCoords;
    private Dictionary<string, TriangleSet> meshes;
    public TextureMode textureMode = TextureMode.wrapX;

    /// <summary>
    /// x runs across the road from -1 to 1 and y is height. CalculateTextureCoordinates overwrites
    /// z with the texture u coordinate. Consecutive duplicate points (indices 4/5 and 8/9 here) are
    /// breakpoints that split the road into separately textured sub-meshes.
    /// </summary>
    public Vector3[] profile = new Vector3[]{
        new Vector3(0, -1, 0),
        new Vector3(-1, -1.0f, 0),
        new Vector3(-1.0f, 0.06f, 0),
        new Vector3(-0.8f, 0.06f, 0),
        new Vector3(-0.77f, 0.0f, 0),
        new Vector3(-0.77f, 0.0f, 0),
        new Vector3(-0.3f, 0.0f, 0),
        new Vector3(0.3f, 0.0f, 0),
        new Vector3(0.77f, 0.0f, 0),
        new Vector3(0.77f, 0.0f, 0),
        new Vector3(0.8f, 0.06f, 0),
        new Vector3(1.0f, 0.06f, 0),
        new Vector3(1.0f, -1, 0),
        new Vector3(0, -1, 0)
    };

    private Rect profileBBX;

    /// <summary>
    /// Maps profile x against the profile bounding box. If profileBBX.width is 2, x is returned
    /// unchanged, so 0.8 gives 0.8.
    /// </summary>
    private float NormalizedProfileCoordinate(int profIndex) {
        return (profile[profIndex].x * 2) / profileBBX.width;
    }

    /// <summary>
    /// Returns the texture spacing of segment i. wrapX measures only the horizontal spread and
    /// wrapY only the height. wrapDistance measures the true length, with x stretched by meshWidth.
    /// Needs i &lt; profile.Length - 1.
    /// </summary>
    private float Distance(int i) {
        float d = 0;
        switch (textureMode) {
            case TextureMode.wrapX:
                d = Mathf.Abs(profile[i].x - profile[i + 1].x);
                break;
            case TextureMode.wrapY:
                d = Mathf.Abs(profile[i].y - profile[i + 1].y);
                break;
            case TextureMode.wrapDistance:
                Vector3 dif = profile[i] - profile[i + 1];
                dif.x *= meshWidth;
                dif.z = 0;
                d = dif.magnitude;
                break;
            default:
                d = Mathf.Abs(profile[i].x - profile[i + 1].x);
                break;
        }
        return d;
    }

    /// <summary>
    /// Gives each profile point a u coordinate that runs from 0 to 1 within its run, in proportion
    /// to cumulative Distance. Example with wrapX, run 0 of the default profile (x = 0, -1, -1,
    /// -0.8, -0.77): cumulative 0, 1, 1, 1.2, 1.23, so u = 0, 0.81, 0.81, 0.98, 1.
    /// </summary>
    private void CalculateTextureCoordinates() {
        float[] d = new float[profile.Length];
        float cur = 0;
        int i = 0;
        for (; i < profile.Length - 1; ++i) {
            d[i] = cur;
            cur += Distance(i);
        }
        d[i] = cur;

        int first = 0;
        // There is one pass per run. Each run ends at a breakpoint, and the last run ends at the
        // final profile point, so there are breakpoints + 1 runs.
        for (int j = 0; j <= profileBreakpoints.Length; ++j) {
            int last = profile.Length - 1;
            if (j < profileBreakpoints.Length)
                last = profileBreakpoints[j];

            for (int k = first; k <= last; ++k) {
                profile[k].z = (d[k] - d[first]) / (d[last] - d[first]);
            }
            // The duplicate twin of a breakpoint starts the next run, so that run begins again at
            // u = 0.
            first = last + 1;
        }
    }

    /// <summary>
    /// Records each segment whose two points coincide. For the default profile this gives [4, 8].
    /// </summary>
    private void CalculateBreakpoints() {
        System.Collections.ArrayList ary = new System.Collections.ArrayList();

        for (int i = 0; i < profile.Length - 1; ++i) {
            if (!HasQuad(i))
                ary.Add(i);
        }

        // ArrayList boxes its ints, so ToArray(typeof(int)) is needed to get a typed int array
        // back.
        profileBreakpoints = (int[])ary.ToArray(typeof(int));
    }

    int[] profileBreakpoints;

    /// <summary>
    /// Holds the outward normal of each segment, made by crossing the segment direction with -z.
    /// The field is static, so every RoadMesh shares it, and it holds the profile initialised most
    /// recently.
    /// </summary>
    static Vector3[] profileNormals;

    void InitializeProfile() {
        profileNormals = new Vector3[profile.Length - 1];
        for (int i = 0; i < profile.Length - 1; ++i)
            profileNormals[i] = Vector3.Cross((profile[i + 1] - profile[i]).normalized, new Vector3(0, 0, -1));

        CalculateBreakpoints();
        CalculateProfileBBX();
        CalculateTextureCoordinates();

        // Finds the first segment with horizontal extent, which is 0 for the default profile. The
        // strip-joining methods measure direction and winding on this segment, because a segment
        // without horizontal extent would not point across the road.
        profileTestIndex = 0;

        while (profileTestIndex < profile.Length - 1 &&
            profile[profileTestIndex].x == profile[profileTestIndex + 1].x) {
            profileTestIndex++;
        }
    }

    /// <summary>
    /// Returns true when segment profileIndex has length and so spans a quad. The last index also
    /// counts as true.
    /// </summary>
    public bool HasQuad(int profileIndex) {
        if ((profileIndex + 1) >= profile.Length)
            return true;

        return !(profile[profileIndex].x == profile[profileIndex + 1].x
            && profile[profileIndex].y == profile[profileIndex + 1].y);
    }

    /// <summary>
    /// The run number of a segment is the count of breakpoints at or before it. With breakpoints
    /// [4, 8], segments 0–3 map to run 0, 5–7 to run 1 and 9–12 to run 2.
    /// </summary>
    string GetMeshIndex(int profileIndex) {
        for (int i = 0; i < profileBreakpoints.Length; ++i) {
            if (profileIndex < profileBreakpoints[i])
                if (subMeshIntersections && neighbourCount > 2)
                    return intersectPrefix + i;
                else
                    return breakpointPrefix + i;
        }

        if (subMeshIntersections && neighbourCount > 2)
            return intersectPrefix + profileBreakpoints.Length;
        else
            return breakpointPrefix + profileBreakpoints.Length;
    }

    /// <summary>
    /// Must run before any vertex is added. It resets the shared lists and creates every key that
    /// GetMeshIndex and Generate use.
    /// </summary>
    void Initialize() {
        InitializeProfile();

        texCoords = new List<Vector2>();
        vertices = new List<Vector3>();
        meshes = new Dictionary<string, TriangleSet>();

        for (int i = 0; i < profileBreakpoints.Length + 1; ++i) {
            meshes[breakpointPrefix + i] = new TriangleSet();
            if (subMeshIntersections) {
                meshes[intersectPrefix + i] = new TriangleSet();
            }
        }

        meshes[innerPrefix] = new TriangleSet();
    }

    public Vector3 GetProfileCoordinate(int profileIndex, Vector3 pos, Vector3 dir, Vector3 up) {
        Vector3 vDash = pos + dir * profile[profileIndex].x + up * profile[profileIndex].y;

        return Cast(vDash, profile[profileIndex].y);
    }

    /// <summary>
    /// Casts straight down from 1000 units above v. On a hit, the height becomes ground plus
    /// roadElevation plus profile height, so ground 3, elevation 0.5 and profile 0.06 give 3.56. On
    /// a miss, or when castRays is off, v is returned unchanged.
    /// </summary>
    Vector3 Cast(Vector3 v, float prof) {
        RaycastHit hit;
        if (castRays
            && Physics.Raycast(v + Vector3.up * 1000, -Vector3.up, out hit, float.PositiveInfinity,
                vertexCastLayer.value)) {
            v.y = hit.point.y + roadElevation + prof;
        }

        return v;
    }

    /// <summary>
    /// Appends one full cross-section of profile.Length vertices and returns the index of its first
    /// vertex. angle banks the road: each point is raised by its normalized x times angle, so one
    /// edge rises and the other sinks. texc is the v coordinate of the whole strip.
    /// </summary>
    public int AddVertexStrip(Vector3 pos, Vector3 dir, float texc, float angle) {
        dir *= meshWidth;
        int index = vertices.Count;

        Vector3 up = Vector3.up;

        for (int i = 0; i < profile.Length; ++i) {
            Vector3 v = GetProfileCoordinate(i, pos, dir, up);

            v += up * NormalizedProfileCoordinate(i) * angle;

            vertices.Add(v);
            texCoords.Add(new Vector2(profile[i].z, texc));
        }

        return index;
    }

    /// <summary>
    /// Appends a reversed copy of a strip and returns its start, so strips laid out in opposite
    /// directions can be joined. u stays in forward order so the texture is not mirrored. With
    /// length 14, new vertex 0 is old vertex 13 but takes the u of old vertex 0.
    /// </summary>
    public int DuplicateInverse(int index, int length) {
        int n = vertices.Count;
        int count = 0;

        for (int i = index + length - 1; i >= index; --i) {
            Vector3 v = vertices[i];
            vertices.Add(v);
            texCoords.Add(new Vector2(texCoords[index + count].x, texCoords[i].y));
            count++;
        }

        return n;
    }

    /// <summary>
    /// Appends the first profile.Length / 2 points and returns their start index. inner receives
    /// the last vertex added. For an even profile length, an extra vertex is cast midway between
    /// the two central points, so -0.3 and 0.3 give x = 0 and the default profile yields 8
    /// vertices.
    /// </summary>
    public int AddSemiStrip(Vector3 pos, Vector3 dir, out Vector3 inner, float texc) {
        dir *= meshWidth;
        int index = vertices.Count;
        inner = Vector3.zero;

        Vector3 up = Vector3.up;
        int i;
        Vector3 v;
        for (i = 0; i < (profile.Length / 2); ++i) {
            v = GetProfileCoordinate(i, pos, dir, up);

            vertices.Add(v);
            texCoords.Add(new Vector2(profile[i].z, texc));
            inner = v;
        }

        int low = profile.Length / 2 - 1;
        int high = profile.Length / 2;
        if (profile.Length % 2 == 0) {
            Vector3 a = (pos + dir * profile[low].x) + new Vector3(0, profile[low].y, 0);
            Vector3 b = (pos + dir * profile[high].x) + new Vector3(0, profile[high].y, 0);

            Vector3 innerV = Cast((a + b) / 2, (profile[low].y + profile[high].y) / 2);
            vertices.Add(innerV);
            texCoords.Add(new Vector2((profile[low].z + profile[high].z) / 2, texc));
            inner = innerV;
        }

        return index;
    }

    /// <summary>
    /// Adds two triangles per segment between two half strips, wound like the unflipped case of
    /// ConnectStripsFlipFree. For an even profile length, the last segment reaches the added
    /// midpoint vertex.
    /// </summary>
    public void ConnectSemi(int indexA, int indexB) {
        for (int i = 0; i < profile.Length / 2; ++i) {
            if (!HasQuad(i))
                continue;

            string meshKey = GetMeshIndex(i);

            meshes[meshKey].AddTriangle(indexA + i + 1, indexA + i, indexB + i);
            meshes[meshKey].AddTriangle(indexB + i + 1, indexA + i + 1, indexB + i);
        }
    }

    int profileTestIndex;

    /// <summary>
    /// If the test segment points opposite ways in the two strips, one strip is duplicated in
    /// reverse before joining. c is B's mirrored point, where its test point lies after reversal.
    /// Comparing the resulting normal with the profile normal decides whether A or B is reversed.
    /// </summary>
    public void ConnectStrips(int indexA, int indexB) {
        Vector3 a, b, c;
        Vector3 otherForward = (vertices[indexA + profileTestIndex] -
            vertices[indexA + profileTestIndex + 1]).normalized;

        if (Vector3.Dot(otherForward, (vertices[indexB + profileTestIndex] -
            vertices[indexB + profileTestIndex + 1]).normalized) < 0) {
            a = vertices[indexA + profileTestIndex + 1];
            b = vertices[indexA + profileTestIndex];
            c = vertices[indexB + profile.Length - 1 - profileTestIndex];
            Vector3 normal = Vector3.Cross((b - a).normalized, (c - a).normalized);
            if (Vector3.Dot(normal, profileNormals[profileTestIndex]) < 0) {
                indexA = DuplicateInverse(indexA, profile.Length);
            }
            else {
                indexB = DuplicateInverse(indexB, profile.Length);
            }
        }
        ConnectStripsFlipFree(indexA, indexB);
    }

    /// <summary>
    /// Adds two triangles per non-degenerate segment, assuming both strips list their points in the
    /// same order. The winding is tested once on the test segment. If that normal opposes the
    /// profile normal, every triangle is wound the other way.
    /// </summary>
    public void ConnectStripsFlipFree(int indexA, int indexB) {
        Vector3 a = vertices[indexA + profileTestIndex + 1], b = vertices[indexA + profileTestIndex], c = vertices[indexB + profileTestIndex];

        a = Vector3.Cross((b - a).normalized, (c - a).normalized).normalized;
        bool flip = Vector3.Dot(profileNormals[profileTestIndex], a) < 0;

        for (int i = 0; i < profile.Length - 1; ++i) {
            if (!HasQuad(i))
                continue;
            string meshKey = GetMeshIndex(i);

            if (flip) {
                meshes[meshKey].AddTriangle(indexA + i + 1, indexB + i, indexA + i);
                meshes[meshKey].AddTriangle(indexB + i + 1, indexB + i, indexA + i + 1);

            }
            else {
                meshes[meshKey].AddTriangle(indexA + i + 1, indexA + i, indexB + i);
                meshes[meshKey].AddTriangle(indexB + i + 1, indexA + i + 1, indexB + i);
            }
        }
    }
    /// <summary>
    /// Adds a strip and, when startIndex is not negative, joins it to the previous one. Pass -1 for
    /// the first strip and the returned index for each next one.
    /// </summary>
    public int AddQuadStrip(int startIndex, Vector3 to, Vector3 widthTo, float texc, float angle) {
        int i = AddVertexStrip(to, widthTo, texc, angle);

        if (startIndex >= 0) {
            ConnectStripsFlipFree(startIndex, i);
        }

        return i;
    }

    /// <summary>
    /// Fills uv2 by mapping vertex x and z into the reference renderer's bounds: x becomes v, and z
    /// becomes u reversed. A vertex at minimum x and z gets (1, 0).
    /// </summary>
    void AddLightMapUV(MeshFilter mf) {
        if (lightMapReference == null)
            return;

        Vector2[] uv2 = new Vector2[mf.sharedMesh.vertices.Length];
        Bounds bounds = lightMapReference.renderer.bounds;

        for (int i = 0; i < mf.sharedMesh.vertices.Length; ++i) {
            uv2[i].y = (mf.sharedMesh.vertices[i].x - bounds.min.x) / bounds.size.x;
            uv2[i].x = 1 - (mf.sharedMesh.vertices[i].z - bounds.min.z) / bounds.size.z;
        }

        mf.sharedMesh.uv2 = uv2;
    }

    /// <summary>
    /// Returns null when there is no whole triangle. Each triangle index gets its own copy of
    /// vertex and uv, and ts.triangles is rewritten in place. Indices [5, 3, 7] become [0, 1, 2]
    /// over v5, v3, v7, so ts no longer indexes the shared list.
    /// </summary>
    public GameObject CreateMeshObject(List<Vector3> vertices, List<Vector2> texCoords, TriangleSet ts, Material m, string tag) {
        if (ts.triangles.Count < 3)
            return null;

        GameObject go = new GameObject(meshObjectName);

        go.layer = Utils.ToLayerNumber(meshLayer);
        go.tag = tag;
        go.transform.parent = this.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        MeshFilter mf = (MeshFilter)go.AddComponent(typeof(MeshFilter));
        MeshCollider mc = (MeshCollider)go.AddComponent(typeof(MeshCollider));
        MeshRenderer ms = (MeshRenderer)go.AddComponent(typeof(MeshRenderer));
        ms.sharedMaterial = m;

        mf.sharedMesh = new Mesh();

        List<Vector3> remVerts = new List<Vector3>();
        List<Vector2> remTexs = new List<Vector2>();

        for (int i = 0; i < ts.triangles.Count; ++i) {
            int ind = ts.triangles[i];

            remVerts.Add(vertices[ind]);
            remTexs.Add(texCoords[ind]);

            ts.triangles[i] = remVerts.Count - 1;
        }

        mf.sharedMesh.vertices = remVerts.ToArray();
        mf.sharedMesh.uv = remTexs.ToArray();
        mf.sharedMesh.triangles = ts.triangles.ToArray();

        // Must follow the vertex assignment, because it reads the vertices back from the mesh.
        AddLightMapUV(mf);

        mf.sharedMesh.Optimize();
        mf.sharedMesh.RecalculateNormals();

        mc.material = defaultPhysicsMaterial;
        mc.sharedMesh = mf.sharedMesh;
        mc.smoothSphereCollisions = true;
        return go;
    }

    /// <summary>
    /// Builds objects in a fixed order: road runs, then intersection runs when enabled, then the
    /// inner set. Materials and tags are taken by running count, so each array needs runs + 1
    /// entries, or 2 × runs + 1 with intersections. For the default profile that is 4 or 7.
    /// </summary>
    void Generate() {
        string debugOut = "";
        int count = 0;
        for (int i = 0; i < profileBreakpoints.Length + 1; ++i) {
            debugOut += "Added sub-mesh: " + breakpointPrefix + i + " with " +
                meshes[breakpointPrefix + i].triangles.Count + " triangles.\n";
            CreateMeshObject(vertices, texCoords, meshes[breakpointPrefix + i],
                defaultMaterials[count], defaultTags[count]);
            ++count;
        }

        if (subMeshIntersections) {
            for (int i = 0; i < profileBreakpoints.Length + 1; ++i) {
                debugOut += "Added sub-mesh: " + intersectPrefix + i + " with " +
                meshes[intersectPrefix + i].triangles.Count + " triangles.\n";
                CreateMeshObject(vertices, texCoords, meshes[intersectPrefix + i],
                    defaultMaterials[count], defaultTags[count]);
                ++count;
            }
        }

        debugOut += "Added sub-mesh: " + innerPrefix + " with " + meshes[innerPrefix].triangles.Count + " triangles.\n";
        CreateMeshObject(vertices, texCoords, meshes[innerPrefix],
            defaultMaterials[count], defaultTags[count]);
    }

    /// <summary>
    /// Returns true only when the nearest RoadMesh above the node is this one.
    /// </summary>
    public bool BelongsToMesh(RoadNode node) {
        Component rm = Utils.GetComponentInParents<RoadMesh>(node.transform);
        return rm == this;
    }

    /// <summary>
    /// Reads the v coordinate stored by TraverseGraph and returns true when AltCoord also exists.
    /// Past the stored connections it returns 0 for index 0. Otherwise it extends from connection
    /// 0, so 1.0 + 4 m × 0.2 = 1.8.
    /// </summary>
    public bool GetTexCoord(RoadNode node, int connection, out float texC, out float altC) {
        altC = 0;
        if (connection < node.neighbourData.Count) {
            texC = (float)node.neighbourData[connection]["TexCoord"];
            if (node.neighbourData[connection].Contains("AltCoord")) {
                altC = (float)node.neighbourData[connection]["AltCoord"];
                return true;
            }
        }
        else if (connection == 0) {
            texC = 0;
        }
        else {
            Vector3 cur = node.transform.position;
            Vector3 con = (Vector3)node.neighbourData[0]["ConnectionPoint"];
            altC = (float)node.neighbourData[0]["TexCoord"];
            texC = altC + (con - cur).magnitude * texturePerMeter;
        }

        return false;
    }

    public void GenerateTexCoords(RoadNode node) {
        TraverseGraph(node, null, new List<RoadNode>(), 0);
    }

    /// <summary>
    /// Depth-first walk that stores a running v coordinate on each connection. The parent entry
    /// gets texIn. Each other entry adds the distance in through the centre and out, so 0 + (2 + 3)
    /// × 0.2 = 1.0. The gap to the neighbour's point is added before recursing. A visited neighbour
    /// closes a loop and gets AltCoord.
    /// </summary>
    void TraverseGraph(RoadNode node, RoadNode parent, List<RoadNode> visited, float texIn) {
        visited.Add(node);
        Hashtable parentData;
        if (parent == null)
            parentData = node.neighbourData[0];
        else
            parentData = node.DataOf(parent);

        Vector3 cur = node.transform.position;
        Vector3 con = (Vector3)parentData["ConnectionPoint"];
        float texM = texIn;
        // Hashtable.Add throws if the key already exists, so entries must not hold TexCoord before
        // the walk.
        parentData.Add("TexCoord", texIn);
        for (int i = 0; i < node.neighbourData.Count; ++i) {
            if (node.neighbourData[i] != parentData) {
                Vector3 nPosition = (Vector3)node.neighbourData[i]["ConnectionPoint"];
                texM = texIn + ((cur - con).magnitude + ((nPosition - cur).magnitude)) * texturePerMeter;

                node.neighbourData[i].Add("TexCoord", texM);

                RoadNode n = (RoadNode)node.neighbourData[i]["Node"];
                // Neighbours in another RoadMesh get a coordinate but are not walked.
                if (BelongsToMesh(n)) {
                    Vector3 rBack = (Vector3)n.DataOf(node)["ConnectionPoint"];
                    texM += ((rBack - nPosition).magnitude) * texturePerMeter;
                    if (visited.Contains(n)) {
                        if (!node.neighbourData[i].Contains("AltCoord")) {
                            n.DataOf(node)["AltCoord"] = texM;
                        }
                    }
                    else {
                        TraverseGraph(n, node, visited, texM);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Children are collected first because destroying them while enumerating transform changes the
    /// list. The mesh is destroyed explicitly because a new Mesh() is not freed with its
    /// GameObject.
    /// </summary>
    public void Clean() {
        ArrayList children = new ArrayList();
        foreach (Transform child in transform) {
            if (child.name == meshObjectName) {
                children.Add(child);
            }
        }
        foreach (Transform child in children) {
            MeshFilter mf = (MeshFilter)child.GetComponent(typeof(MeshFilter));
            if (mf != null) {
                DestroyImmediate(mf.sharedMesh);
            }

            DestroyImmediate(child.gameObject);
        }
    }

    /// <summary>
    /// Picks a generator by curve type for each node, falling back to the curved one.
    /// neighbourCount is set first so that junction triangles can go to intersection sub-meshes.
    /// Only the last non-null debug curves are kept.
    /// </summary>
    public void CreateNodeMeshes() {
        RoadNode[] rn = (RoadNode[])GetComponentsInChildren(typeof(RoadNode));
        foreach (RoadNode node in rn) {
            neighbourCount = node.neighbourData.Count;
            RoadMeshGenerator mg;
            switch (node.type) {
                case RoadCurveType.curved:
                    mg = new CurvedMeshGenerator(this);
                    break;
                case RoadCurveType.straight:
                    mg = new StraightMeshGenerator(this);
                    break;
                case RoadCurveType.roundabout:
                    mg = new RoundaboutMeshGenerator(this);
                    break;
                default:
                    mg = new CurvedMeshGenerator(this);
                    break;
            }
            mg.GenerateNodeMesh(node);
            if (mg.debugData != null) {
                debug = mg.debugData;
            }
        }
    }

    /// <summary>
    /// neighbourCount is pinned to 2 so joining pieces use road sub-meshes. Each pair is joined
    /// once, from the node seen first. Each side's Index entry gives the start of its strip.
    /// </summary>
    public void ConnectNeighbours() {
        neighbourCount = 2;
        List<RoadNode> iteratedNodes = new List<RoadNode>();

        RoadNode[] rn = (RoadNode[])GetComponentsInChildren(typeof(RoadNode));
        foreach (RoadNode node in rn) {
            iteratedNodes.Add(node);
            foreach (Hashtable h in node.neighbourData) {
                RoadNode n = (RoadNode)h["Node"];
                if (!iteratedNodes.Contains(n) && BelongsToMesh(n))
                    ConnectStrips((int)h["Index"], (int)n.DataOf(node)["Index"]);
            }
        }
    }

    public static RoadMesh GetRoadMeshForNode(RoadNode rn) {
        return Utils.GetComponentInParents<RoadMesh>(rn.transform);
    }

    public List<Connection> AllOutsideConnections() {
        List<Connection> conn = new List<Connection>();

        RoadNode[] rn = (RoadNode[])GetComponentsInChildren(typeof(RoadNode));
        foreach (RoadNode node in rn) {
            foreach (Hashtable h in node.neighbourData) {
                RoadNode n = (RoadNode)h["Node"];
                if (!BelongsToMesh(n)) {
                    conn.Add(new Connection(node, n));
                }
            }
        }

        return conn;
    }

    /// <summary>
    /// Initialize must come first because it resets the lists and keys. Generate comes last because
    /// it reads the finished triangle sets.
    /// </summary>
    public void GenerateMesh() {
        Initialize();

        RoadNode[] rn = (RoadNode[])GetComponentsInChildren(typeof(RoadNode));
        foreach (RoadNode node in rn) {
            node.tag = this.tag;
        }

        GenerateTexCoords((RoadNode)GetComponentInChildren(typeof(RoadNode)));

        CreateNodeMeshes();
        ConnectNeighbours();

        Generate();
    }

    /// <summary>
    /// Draws each tree link as a black line one unit above the nodes, recursing through the
    /// children.
    /// </summary>
    void RenderTree(SpanningTree<RoadNode> tree) {
        foreach (SpanningTree<RoadNode> child in tree.children) {
            Gizmos.color = Color.black;
            Gizmos.DrawLine(tree.data.transform.position + Vector3.up, child.data.transform.position + Vector3.up);
            RenderTree(child);
        }
    }

    private Bezier[] debug;

    /// <summary>
    /// Draws each stored curve as 20 segments sampled evenly from t = 0 to 1.
    /// </summary>
    void OnDrawGizmos() {
        if (debug != null) {
            Gizmos.color = Color.red;

            foreach (Bezier b in debug) {
                for (int i = 0; i < 20; ++i) {
                    float f = ((float)i) / 20;
                    float l = ((float)(i + 1)) / 20;
                    Gizmos.DrawLine(b.Evaluate(f), b.Evaluate(l));
                }
            }
        }
    }
};

/// <summary>
/// Orders navigation points by ConnectionOrdering.CalculateAngle of their offset from the node, so
/// sorting arranges them around it.
/// </summary>
public class NavigationOrdering : IComparer<NavigationPoint> {
    Vector3 control;
    public NavigationOrdering(RoadNode n) {
        control = n.transform.position;
    }

    public int Compare(NavigationPoint lhs, NavigationPoint rhs) {
        return ConnectionOrdering.CalculateAngle(lhs.transform.position - control).CompareTo(ConnectionOrdering.CalculateAngle(rhs.transform.position - control));
    }
}
