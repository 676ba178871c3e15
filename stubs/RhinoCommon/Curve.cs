// Stand-in for RhinoCommon's Rhino.Geometry Line, Arc, Curve and NurbsCurve: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public struct Line
    {
        private readonly Point3d from;
        private readonly Point3d to;

        public Line(Point3d from, Point3d to)
        {
            this.from = from;
            this.to = to;
        }

        public NurbsCurve ToNurbsCurve() => new NurbsCurve(1, new[] { from, to }, new double[] { 1, 1 }, new double[] { 0, 0, 1, 1 });
    }

    public struct Arc
    {
        private readonly Point3d start;
        private readonly Point3d interior;
        private readonly Point3d end;

        public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
        {
            start = startPoint;
            interior = pointOnInterior;
            end = endPoint;
        }

        // The circular arc through the three points as a rational degree-2 curve with spans of at most
        // 90 degrees; null for an invalid arc (coincident or collinear points).
        public NurbsCurve ToNurbsCurve()
        {
            Vector3d u = interior - start, v = end - start, w = Vector3d.Cross(u, v);
            double uu = Vector3d.Dot(u, u), vv = Vector3d.Dot(v, v), ww = Vector3d.Dot(w, w);
            if (ww <= 1e-12 * uu * vv) return null;
            var center = start.Move(Vector3d.Cross(v, w), uu / (2 * ww)).Move(Vector3d.Cross(w, u), vv / (2 * ww));
            var x = start - center;
            var y = Vector3d.Cross(w, x) * (1 / w.Length);
            var e = end - center;
            double sweep = Math.Atan2(Vector3d.Dot(e, y), Vector3d.Dot(e, x));
            if (sweep <= 0) sweep += 2 * Math.PI;
            int spans = (int)Math.Ceiling(sweep / (Math.PI / 2) - 1e-9);
            double step = sweep / spans;
            var points = new Point3d[2 * spans + 1];
            var weights = new double[2 * spans + 1];
            var knots = new double[2 * spans + 4];
            for (int i = 0; i < points.Length; i++)
            {
                weights[i] = i % 2 == 1 ? Math.Cos(step / 2) : 1;
                double angle = step * i / 2;
                points[i] = center.Move(x, Math.Cos(angle) / weights[i]).Move(y, Math.Sin(angle) / weights[i]);
            }
            for (int i = 0; i < knots.Length; i++) knots[i] = Math.Min(spans, (i - 1) / 2);
            return new NurbsCurve(2, points, weights, knots);
        }
    }

    [Serializable]
    public abstract class Curve
    {
        public abstract Point3d PointAtStart { get; }
        public abstract Point3d PointAtEnd { get; }

        public abstract double GetLength();

        public abstract NurbsCurve ToNurbsCurve();
    }

    [Serializable]
    public class NurbsCurve : Curve
    {
        private readonly int degree;
        private readonly Point3d[] points;
        private readonly double[] weights;
        private readonly double[] knots; // the full clamped knot vector: points + degree + 1 values

        internal NurbsCurve(int degree, Point3d[] points, double[] weights, double[] knots)
        {
            this.degree = degree;
            this.points = points;
            this.weights = weights;
            this.knots = knots;
        }

        public NurbsCurve(NurbsCurve other)
          : this(other.degree, (Point3d[])other.points.Clone(), (double[])other.weights.Clone(), (double[])other.knots.Clone())
        {
        }

        public override Point3d PointAtStart => points[0];
        public override Point3d PointAtEnd => points[points.Length - 1];

        public override double GetLength()
        {
            // In this stub the length of a curve of degree above one is summed over 100 chords,
            // slightly under the true length. RhinoCommon computes it to within a tolerance.
            var polyline = Polyline();
            double length = 0;
            for (int i = 1; i < polyline.Count; i++) length += polyline[i].DistanceTo(polyline[i - 1]);
            return length;
        }

        public override NurbsCurve ToNurbsCurve() => new NurbsCurve(this);

        public bool Translate(Vector3d translationVector)
        {
            for (int i = 0; i < points.Length; i++) points[i] = points[i].Move(translationVector);
            return true;
        }

        public bool Scale(double scaleFactor)
        {
            for (int i = 0; i < points.Length; i++) points[i] = new Point3d(points[i].X * scaleFactor, points[i].Y * scaleFactor, points[i].Z * scaleFactor);
            return true;
        }

        // The curve itself for degree 1, else 100 short chords along it.
        internal List<Point3d> Polyline()
        {
            if (degree == 1) return points.ToList();
            double t0 = knots[degree], t1 = knots[points.Length];
            return Enumerable.Range(0, 101).Select(i => PointAt(t0 + (t1 - t0) * i / 100)).ToList();
        }

        // de Boor's algorithm on the homogeneous control points.
        private Point3d PointAt(double t)
        {
            int k = degree;
            while (k < points.Length - 1 && t >= knots[k + 1]) k++;
            var d = new double[degree + 1][];
            for (int j = 0; j <= degree; j++)
            {
                var p = points[k - degree + j];
                var w = weights[k - degree + j];
                d[j] = new[] { p.X * w, p.Y * w, p.Z * w, w };
            }
            for (int r = 1; r <= degree; r++)
            {
                for (int j = degree; j >= r; j--)
                {
                    int i = k - degree + j;
                    double a = (t - knots[i]) / (knots[i + degree - r + 1] - knots[i]);
                    for (int c = 0; c < 4; c++) d[j][c] = (1 - a) * d[j - 1][c] + a * d[j][c];
                }
            }
            return new Point3d(d[degree][0] / d[degree][3], d[degree][1] / d[degree][3], d[degree][2] / d[degree][3]);
        }
    }
}
