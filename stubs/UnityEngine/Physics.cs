// Plain stand-in for the Unity engine: 2D bodies, box colliders, triggers and raycasts.
namespace UnityEngine;

public enum ForceMode2D { Force, Impulse }

public struct Bounds
{
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size)
    {
        this.center = center;
        extents = size * 0.5f;
    }

    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
}

public struct Ray2D
{
    public Vector2 origin, direction;

    public Ray2D(Vector2 origin, Vector2 direction)
    {
        this.origin = origin;
        this.direction = direction;
    }
}

public struct LayerMask
{
    static readonly List<string> layers = new() { "Default" };

    public static int NameToLayer(string layerName)
    {
        // An unknown name is added as a new layer; Unity returns -1 for a layer that is not
        // defined.
        if (!layers.Contains(layerName))
        {
            layers.Add(layerName);
        }
        return layers.IndexOf(layerName);
    }

    public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
}

public class Collider2D : Component
{
    public Vector2 offset;
    public bool isTrigger;

    public virtual Bounds bounds => new Bounds((Vector2)transform.position + offset, Vector3.zero);
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size;

    public override Bounds bounds => new Bounds((Vector2)transform.position + offset, size);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float mass = 1, gravityScale = 1, drag;
    Vector2 change;
    readonly HashSet<Collider2D> touching = new();

    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
        change += force * ((mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1) / mass);

    // Gravity and forces change the velocity, the velocity moves the body, solids push it out to the contact gap, triggers are told.
    internal void Step(Collider2D[] colliders)
    {
        velocity = (velocity + change + new Vector2(0, -9.81f * gravityScale * Time.fixedDeltaTime)) * (1 / (1 + drag * Time.fixedDeltaTime));
        change = default;
        transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
        var own = GetComponent<Collider2D>();
        // Only colliders without a Rigidbody2D push a body, so the two players pass through each
        // other, unlike Unity, where two dynamic bodies collide.
        foreach (var c in colliders.Where(c => !c.isTrigger && !c.GetComponent<Rigidbody2D>()))
        {
            Bounds a = own.bounds, b = c.bounds;
            a.extents += new Vector3(Physics2D.contactGap, Physics2D.contactGap, 0);
            if (Physics2D.Overlap(a, b, out var dx, out var dy))
            {
                var p = transform.position;
                if (dx < dy)
                {
                    p.x += a.center.x < b.center.x ? -dx : dx;
                    velocity.x = 0;
                }
                else
                {
                    p.y += a.center.y < b.center.y ? -dy : dy;
                    velocity.y = 0;
                }
                transform.position = p;
            }
        }
        foreach (var c in colliders.Where(c => c && c.isTrigger))
        {
            if (!Physics2D.Overlap(own.bounds, c.bounds, out _, out _))
            {
                touching.Remove(c);
            }
            else if (touching.Add(c) && gameObject.activeInHierarchy)
            {
                // Only the moving body's object is told; Unity also sends OnTriggerEnter2D to the
                // trigger's object.
                gameObject.Send("OnTriggerEnter2D", c);
            }
        }
    }
}

public static class Physics2D
{
    internal const float contactGap = 0.01f;

    static Collider2D[] Colliders() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).ToArray();

    internal static bool Overlap(Bounds a, Bounds b, out float dx, out float dy)
    {
        dx = a.extents.x + b.extents.x - Mathf.Abs(a.center.x - b.center.x);
        dy = a.extents.y + b.extents.y - Mathf.Abs(a.center.y - b.center.y);
        return dx > 0 && dy > 0;
    }

    internal static void Simulate()
    {
        var colliders = Colliders();
        foreach (var body in GameObject.all.Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b).ToArray())
        {
            if (body.gameObject.activeInHierarchy)
            {
                body.Step(colliders);
            }
        }
    }

    public static bool Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        return Colliders().Any(c =>
        {
            float near = 0, far = distance;
            return (layerMask >> c.gameObject.layer & 1) == 1
                && Slab(origin.x, direction.x, c.bounds.min.x, c.bounds.max.x, ref near, ref far)
                && Slab(origin.y, direction.y, c.bounds.min.y, c.bounds.max.y, ref near, ref far);
        });
    }

    // Narrows the ray's [near, far] span to where it lies between min and max on one axis.
    static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
    {
        if (direction == 0)
        {
            return origin >= min && origin <= max;
        }
        float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
        near = Math.Max(near, Math.Min(t1, t2));
        far = Math.Min(far, Math.Max(t1, t2));
        return near <= far;
    }
}
