// Stand-in for Unity's physics queries. 2D: a ray cast from a point hits the first active box
// collider placed over that point (its object's position plus offset, its size times the object's
// scale); nothing else is hit. 3D: the app places no 3D colliders, so a ray hits nothing.
// Layer masks know Unity's built-in layers.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public partial struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        int mask;

        public static int NameToLayer(string layerName) => Array.IndexOf(builtIn, layerName);

        public static implicit operator LayerMask(int value) => new LayerMask { mask = value };
        public static implicit operator int(LayerMask m) => m.mask;
    }

    public partial class Collider : Component { }

    public partial class Collider2D : Behaviour { }

    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        internal bool Covers(Vector2 p)
        {
            var c = (Vector2)transform.position + offset;
            float w = size.x * transform.localScale.x / 2, h = size.y * transform.localScale.y / 2;
            return Math.Abs(p.x - c.x) <= w && Math.Abs(p.y - c.y) <= h;
        }
    }

    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public static partial class Physics2D
    {
        // The app casts from a point with no direction: whatever collider lies under that point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) =>
            new RaycastHit2D { collider = Object.FindObjectsOfType<BoxCollider2D>().FirstOrDefault(c => c.isActiveAndEnabled && c.Covers(origin)) };
    }
}
