// Stand-in for RhinoCommon's Rhino.Geometry.Point3d and Vector3d: only the members this plug-in calls.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static Point3d operator /(Point3d a, double d) => new Point3d(a.X / d, a.Y / d, a.Z / d);

        public double DistanceTo(Point3d other) => (this - other).Length;

        // This point moved by vector v times t.
        internal Point3d Move(Vector3d v, double t = 1) => new Point3d(X + v.X * t, Y + v.Y * t, Z + v.Z * t);
    }

    [Serializable]
    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);

        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);

        /// <summary>
        /// Internal here, whereas RhinoCommon's Vector3d.Length is public.
        /// </summary>
        internal double Length => Math.Sqrt(Dot(this, this));

        internal static double Dot(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        internal static Vector3d Cross(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }
}
