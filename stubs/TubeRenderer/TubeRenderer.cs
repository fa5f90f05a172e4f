// Stand-in for the TubeRenderer asset (global namespace TubeRenderer component): builds a real tube
// mesh (a ring of vertices around each point, joined by triangles, coloured per point) into the
// GameObject's MeshFilter and keeps its length; it is rebuilt on ForceUpdate or in the next
// LateUpdate after points, colours or radius change. Nothing is drawn.
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
    const int Sides = 8;

    Vector3[] _points;
    Color32[] _colors;
    float _radius = 0.1f;
    bool _dirty = true;
    Mesh _mesh;

    public Vector3[] points
    {
        get => _points;
        set { _points = value; _dirty = true; }
    }

    public Color32[] colors
    {
        get => _colors;
        set { _colors = value; _dirty = true; }
    }

    public float radius
    {
        get => _radius;
        set { _radius = value; _dirty = true; }
    }

    /// <summary>The tube mesh, shared with the MeshFilter on this GameObject.</summary>
    public Mesh mesh
    {
        get
        {
            if (_mesh == null)
            {
                _mesh = new Mesh();
                _mesh.name = "Tube";
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                if (meshFilter != null)
                    meshFilter.sharedMesh = _mesh;
            }
            return _mesh;
        }
    }

    /// <summary>Length of the polyline through the points, in local units.</summary>
    public float length { get; private set; }

    public void MarkDynamic()
    {
        mesh.MarkDynamic();
    }

    public void ForceUpdate()
    {
        Rebuild();
    }

    void LateUpdate()
    {
        if (_dirty)
            Rebuild();
    }

    void Rebuild()
    {
        _dirty = false;
        Mesh tube = mesh;
        Vector3[] path = _points ?? new Vector3[0];

        float total = 0f;
        for (int i = 1; i < path.Length; i++)
            total += Vector3.Distance(path[i - 1], path[i]);
        length = total;

        if (path.Length < 2)
        {
            tube.triangles = new int[0];
            tube.vertices = new Vector3[0];
            tube.colors = new Color[0];
            tube.RecalculateBounds();
            return;
        }

        var vertices = new Vector3[path.Length * Sides];
        var vertexColors = new Color[vertices.Length];
        for (int i = 0; i < path.Length; i++)
        {
            Vector3 tangent = (path[Mathf.Min(i + 1, path.Length - 1)] - path[Mathf.Max(i - 1, 0)]).normalized;
            if (tangent == Vector3.zero)
                tangent = Vector3.forward;
            Vector3 side = Mathf.Abs(tangent.y) < 0.99f ? Vector3.up : Vector3.right;
            Vector3 normal = Vector3.Cross(tangent, side).normalized;
            Vector3 binormal = Vector3.Cross(tangent, normal);

            Color color = Color.white;
            if (_colors != null && _colors.Length > 0)
            {
                Color32 c = _colors[Mathf.Min(i, _colors.Length - 1)];
                color = new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
            }

            for (int s = 0; s < Sides; s++)
            {
                float angle = s * 2f * Mathf.PI / Sides;
                vertices[i * Sides + s] = path[i] + (normal * Mathf.Cos(angle) + binormal * Mathf.Sin(angle)) * _radius;
                vertexColors[i * Sides + s] = color;
            }
        }

        var triangles = new int[(path.Length - 1) * Sides * 6];
        int t = 0;
        for (int i = 0; i < path.Length - 1; i++)
        {
            for (int s = 0; s < Sides; s++)
            {
                int a = i * Sides + s;
                int b = i * Sides + (s + 1) % Sides;
                int c = a + Sides;
                int d = b + Sides;
                triangles[t++] = a;
                triangles[t++] = c;
                triangles[t++] = b;
                triangles[t++] = b;
                triangles[t++] = c;
                triangles[t++] = d;
            }
        }

        tube.triangles = new int[0];
        tube.vertices = vertices;
        tube.colors = vertexColors;
        tube.triangles = triangles;
        tube.RecalculateNormals();
        tube.RecalculateBounds();
    }
}
