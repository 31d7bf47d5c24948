// Stand-in for UnityEngine.Bounds: axis-aligned boxes in world space.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Stores a center and a half-size. IntersectRay clips the ray against each axis slab and fails
    /// when the slabs leave no overlap, when the box lies behind the origin, or when a parallel
    /// axis misses; from inside the box it gives distance 0.
    /// </summary>
    public struct Bounds
    {
        Vector3 _center;
        Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 size
        {
            get { return _extents * 2f; }
            set { _extents = value * 0.5f; }
        }

        public Vector3 min
        {
            get { return _center - _extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return _center + _extents; }
            set { SetMinMax(min, value); }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }

        public bool IntersectRay(Ray ray, out float distance)
        {
            distance = 0f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo[i] || o > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0f)
            {
                return false;
            }
            distance = Math.Max(near, 0f);
            return true;
        }

        public static bool operator ==(Bounds a, Bounds b)
        {
            return a._center == b._center && a._extents == b._extents;
        }

        public static bool operator !=(Bounds a, Bounds b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Bounds b && this == b;
        }

        public override int GetHashCode()
        {
            return _center.GetHashCode() ^ (_extents.GetHashCode() << 2);
        }

        public override string ToString()
        {
            return "Center: " + _center + ", Extents: " + _extents;
        }
    }
}
