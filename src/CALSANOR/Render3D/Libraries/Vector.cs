/*
 * A three-component float vector value type with component-wise addition and subtraction, division
 * by a scalar, normalising, and cross and dot products. Each by-value static overload forwards its
 * copied arguments to the ref overload, which does the work without copying the structs on the
 * call. Normalise builds on DotProduct for the length and on the divide operator. The fields are
 * public and mutable, so Reset and direct assignment change a vector in place.
 */
using System;

namespace CALSANOR.Render3D
{
    public struct Vector
    {
        public float x;
        public float y;
        public float z;

        public Vector(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Reset()
        {
            x = y = z = 0;
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector operator /(Vector vector, float divisor)
        {
            // A zero divisor yields infinities or NaN under float rules; Normalise avoids this by
            // checking the length first.
            return new Vector(vector.x / divisor, vector.y / divisor, vector.z / divisor);
        }

        public static Vector Normalise(Vector vector)
        {
            return Normalise(ref vector);
        }

        // A zero vector has no direction and stays zero
        public static Vector Normalise(ref Vector vector)
        {
            // The length is the square root of the vector dotted with itself: (3, 4, 0) gives
            // sqrt(25) = 5 and normalises to (0.6, 0.8, 0).
            float length = (float)Math.Sqrt(DotProduct(ref vector, ref vector));
            return (length > 0) ? vector / length : vector;
        }

        public static Vector CrossProduct(Vector a, Vector b)
        {
            return CrossProduct(ref a, ref b);
        }

        public static Vector CrossProduct(ref Vector a, ref Vector b)
        {
            // Right-handed component formula: (1, 0, 0) x (0, 1, 0) gives (0*0 - 0*1, 0*0 - 1*0,
            // 1*1 - 0*0) = (0, 0, 1).
            return new Vector(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static float DotProduct(Vector a, Vector b)
        {
            return DotProduct(ref a, ref b);
        }

        public static float DotProduct(ref Vector a, ref Vector b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }
    }
}
