// Stand-in for RhinoCommon's Rhino.Geometry.Brep and Rhino.Geometry.Intersect.Intersection: a Brep is a closed
// triangulated polyhedron; only the members this plug-in and its host's part call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Brep
    {
        private readonly List<Brep> removed = new List<Brep>();

        private Brep(List<Point3d[]> triangles)
        {
            Triangles = triangles;
        }

        internal List<Point3d[]> Triangles { get; }

        // 8 corners in Box.GetCorners order; each of the six faces as two triangles.
        public static Brep CreateFromBox(IEnumerable<Point3d> corners)
        {
            var c = corners.ToArray();
            int[] faces = { 0, 1, 2, 3, 4, 5, 6, 7, 0, 1, 5, 4, 1, 2, 6, 5, 2, 3, 7, 6, 3, 0, 4, 7 };
            var triangles = new List<Point3d[]>();
            for (int f = 0; f < faces.Length; f += 4)
            {
                triangles.Add(new[] { c[faces[f]], c[faces[f + 1]], c[faces[f + 2]] });
                triangles.Add(new[] { c[faces[f]], c[faces[f + 2]], c[faces[f + 3]] });
            }
            return new Brep(triangles);
        }

        // A plain stand-in for the solid boolean: firstBrep's triangles, remembering secondBrep as cut out.
        public static Brep[] CreateBooleanDifference(Brep firstBrep, Brep secondBrep, double tolerance)
        {
            var difference = new Brep(firstBrep.Triangles);
            difference.removed.AddRange(firstBrep.removed);
            difference.removed.Add(secondBrep);
            return new[] { difference };
        }

        public BoundingBox GetBoundingBox(bool accurate)
        {
            var points = Triangles.SelectMany(t => t).ToList();
            return new BoundingBox(new Point3d(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)), new Point3d(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }

        // Parity of one ray's crossings, and inside none of the breps cut out of this one.
        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            var ray = new Vector3d(0.5773, 0.5801, 0.5749);
            int crossings = Triangles.Count(t => Intersect.Intersection.Hit(point, ray, t, out double s) && s > 0);
            return crossings % 2 == 1 && !removed.Any(b => b.IsPointInside(point, tolerance, strictlyIn));
        }
    }
}

namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
        // One line curve where a triangle of brepA crosses a triangle of brepB; no points.
        public static bool BrepBrep(Brep brepA, Brep brepB, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            var curves = new List<Curve>();
            foreach (var a in brepA.Triangles)
            {
                foreach (var b in brepB.Triangles)
                {
                    var hits = EdgeHits(a, b).Concat(EdgeHits(b, a)).ToList();
                    if (hits.Count == 0) continue;
                    var far = hits.OrderBy(p => p.DistanceTo(hits[0])).Last();
                    if (far.DistanceTo(hits[0]) > tolerance) curves.Add(new Line(hits[0], far).ToNurbsCurve());
                }
            }
            intersectionCurves = curves.ToArray();
            intersectionPoints = new Point3d[0];
            return true;
        }

        // The points where the curve (a curved one by short chords) crosses the brep's triangles, merged
        // within tolerance, in order along the curve; no overlap curves.
        public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
        {
            var polyline = curve.ToNurbsCurve().Polyline();
            var points = new List<Point3d>();
            for (int i = 1; i < polyline.Count; i++)
            {
                var chord = polyline[i] - polyline[i - 1];
                double slack = tolerance / chord.Length;
                var hits = new List<double>();
                foreach (var triangle in brep.Triangles)
                {
                    if (Hit(polyline[i - 1], chord, triangle, out double t) && t >= -slack && t <= 1 + slack) hits.Add(Math.Clamp(t, 0, 1));
                }
                foreach (var t in hits.OrderBy(t => t))
                {
                    var point = polyline[i - 1].Move(chord, t);
                    if (points.Count == 0 || points[points.Count - 1].DistanceTo(point) > tolerance) points.Add(point);
                }
            }
            overlapCurves = new Curve[0];
            intersectionPoints = points.ToArray();
            return true;
        }

        // The points where the edges of triangle a cross triangle b.
        private static IEnumerable<Point3d> EdgeHits(Point3d[] a, Point3d[] b)
        {
            for (int i = 0; i < 3; i++)
            {
                var edge = a[(i + 1) % 3] - a[i];
                if (Hit(a[i], edge, b, out double t) && t >= 0 && t <= 1) yield return a[i].Move(edge, t);
            }
        }

        // Moeller-Trumbore: whether the line origin + t * direction crosses the triangle, and at which t.
        internal static bool Hit(Point3d origin, Vector3d direction, Point3d[] triangle, out double t)
        {
            t = 0;
            var e1 = triangle[1] - triangle[0];
            var e2 = triangle[2] - triangle[0];
            var p = Vector3d.Cross(direction, e2);
            double det = Vector3d.Dot(e1, p);
            if (Math.Abs(det) < 1e-12) return false;
            var s = origin - triangle[0];
            var q = Vector3d.Cross(s, e1);
            double u = Vector3d.Dot(s, p) / det, v = Vector3d.Dot(direction, q) / det;
            t = Vector3d.Dot(e2, q) / det;
            return u >= 0 && v >= 0 && u + v <= 1;
        }
    }
}
