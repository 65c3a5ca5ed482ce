// Plain stand-in for the Unity engine: vectors, maths and the camera's view planes.
namespace UnityEngine;

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public float magnitude => MathF.Sqrt(x * x + y * y);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => default;
    public static Vector3 down => new(0, -1, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public static class Mathf
{
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Abs(float f) => Math.Abs(f);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
}

public struct Plane
{
    public Vector3 normal;
    public float distance;

    public Plane(Vector3 inNormal, float d)
    {
        normal = inNormal;
        distance = d;
    }
}

public static class GeometryUtility
{
    // The four sides of an orthographic camera's view; a point p is inside a plane when normal·p + distance >= 0.
    public static Plane[] CalculateFrustumPlanes(Camera camera)
    {
        Vector3 p = camera.transform.position;
        float h = camera.orthographicSize, w = h * camera.aspect;
        // Returns only the four side planes; Unity's version also gives near and far planes, six
        // in all.
        return new[]
        {
            new Plane(new Vector3(1, 0, 0), w - p.x), new Plane(new Vector3(-1, 0, 0), w + p.x),
            new Plane(new Vector3(0, 1, 0), h - p.y), new Plane(new Vector3(0, -1, 0), h + p.y)
        };
    }

    public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) => planes.All(p =>
        p.normal.x * (p.normal.x > 0 ? bounds.max.x : bounds.min.x) + p.normal.y * (p.normal.y > 0 ? bounds.max.y : bounds.min.y) + p.distance >= 0);
}
