// Stand-in for RhinoCommon's Rhino.Geometry Interval, BoundingBox, Plane, Transform and Box: only the members this plug-in calls.
namespace Rhino.Geometry
{
    public struct Interval
    {
        public Interval(double t0, double t1)
        {
            T0 = t0;
            T1 = t1;
        }

        internal double T0 { get; }
        internal double T1 { get; }

        public double Min => System.Math.Min(T0, T1);
        public double Length => T1 - T0;
    }

    public struct BoundingBox
    {
        internal BoundingBox(Point3d min, Point3d max)
        {
            Min = min;
            Max = max;
        }

        public Point3d Min { get; }
        public Point3d Max { get; }
        public Vector3d Diagonal => Max - Min;
    }

    public struct Plane
    {
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            Origin = origin;
            XAxis = xDirection * (1 / xDirection.Length);
            // In this stub Y is only scaled to unit length, not made perpendicular to X as
            // RhinoCommon's Plane is, so a skewed pair of directions gives a skewed frame and
            // ZAxis is not a unit vector.
            YAxis = yDirection * (1 / yDirection.Length);
        }

        internal Point3d Origin { get; set; }
        internal Vector3d XAxis { get; }
        internal Vector3d YAxis { get; }
        internal Vector3d ZAxis => Vector3d.Cross(XAxis, YAxis);

        public static Plane WorldXY => new Plane(new Point3d(0, 0, 0), Vector3d.XAxis, Vector3d.YAxis);

        internal Point3d PointAt(double x, double y, double z) => Origin.Move(XAxis, x).Move(YAxis, y).Move(ZAxis, z);
    }

    public struct Transform
    {
        internal Vector3d Offset { get; private set; }

        public static Transform Translation(Vector3d motion) => new Transform { Offset = motion };
    }

    public struct Box
    {
        private Plane plane;

        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize)
        {
            plane = basePlane;
            X = xSize;
            Y = ySize;
            Z = zSize;
        }

        public Interval X { get; }
        internal Interval Y { get; }
        internal Interval Z { get; }

        public Point3d Center => plane.PointAt((X.T0 + X.T1) / 2, (Y.T0 + Y.T1) / 2, (Z.T0 + Z.T1) / 2);

        public bool Transform(Transform xform)
        {
            plane.Origin = plane.Origin.Move(xform.Offset);
            return true;
        }

        // 0-3 counter-clockwise round the bottom face from (min x, min y), 4-7 the same on top.
        public Point3d[] GetCorners()
        {
            var corners = new Point3d[8];
            for (int i = 0; i < 8; i++)
            {
                var x = (i % 4 == 1 || i % 4 == 2) ? X.T1 : X.T0;
                var y = (i % 4 >= 2) ? Y.T1 : Y.T0;
                corners[i] = plane.PointAt(x, y, i >= 4 ? Z.T1 : Z.T0);
            }
            return corners;
        }

        public Brep ToBrep() => Brep.CreateFromBox(GetCorners());
    }
}
