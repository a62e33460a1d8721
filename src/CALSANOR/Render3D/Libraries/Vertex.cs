/*
 * Value type holding a position, a normal and texture coordinates, with shorthand properties over
 * the position and normal components.
 */
using System.Windows.Forms;

namespace CALSANOR.Render3D
{
    public struct Vertex
    {
        public Vector vector;
        public Vector normal;
        public float tU;
        public float tV;

        /// <summary>
        /// this() zero-initializes every field first, so the position and normal can then be
        /// written one component at a time.
        /// </summary>
        public Vertex(float x, float y, float z, float nX, float nY, float nZ, float tU, float tV)
            : this()
        {
            vector.x = x;
            vector.y = y;
            vector.z = z;
            normal.x = nX;
            normal.y = nY;
            normal.z = nZ;
            this.tU = tU;
            this.tV = tV;
        }

        /// <summary>
        /// Normal and texture coordinates are zero.
        /// </summary>
        public Vertex(float x, float y, float z)
            : this(x, y, z, 0, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// Z, normal and texture coordinates are zero, so new Vertex(3, 4) is the point (3, 4, 0).
        /// </summary>
        public Vertex(float x, float y)
            : this(x, y, 0, 0, 0, 0, 0, 0)
        {
        }

        /// <summary>
        /// These properties read and write the position's components in place.
        /// </summary>
        public float x
        {
            get { return vector.x; }
            set { vector.x = value; }
        }

        public float y
        {
            get { return vector.y; }
            set { vector.y = value; }
        }

        public float z
        {
            get { return vector.z; }
            set { vector.z = value; }
        }

        /// <summary>
        /// These properties read and write the normal's components in place.
        /// </summary>
        public float nX
        {
            get { return normal.x; }
            set { normal.x = value; }
        }

        public float nY
        {
            get { return normal.y; }
            set { normal.y = value; }
        }

        public float nZ
        {
            get { return normal.z; }
            set { normal.z = value; }
        }
    }
}
