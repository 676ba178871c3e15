// Stand-in for RhinoCommon's Rhino.Geometry Surface and NurbsSurface: only the members this plug-in and its host's part call.
namespace Rhino.Geometry
{
    public abstract class Surface
    {
        public abstract Point3d PointAt(double u, double v);
    }

    public class NurbsSurface : Surface
    {
        private readonly Point3d[] corners;

        private NurbsSurface(Point3d[] corners)
        {
            this.corners = corners;
        }

        // The bilinear surface on [0,1] x [0,1] through corner1 (0,0), corner2 (1,0), corner3 (1,1), corner4 (0,1).
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4) => new NurbsSurface(new[] { corner1, corner2, corner3, corner4 });

        public override Point3d PointAt(double u, double v)
        {
            double[] weights = { (1 - u) * (1 - v), u * (1 - v), u * v, (1 - u) * v };
            var point = new Point3d();
            for (int i = 0; i < 4; i++) point = point.Move(corners[i] - new Point3d(), weights[i]);
            return point;
        }
    }
}
