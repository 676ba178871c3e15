/*
 * Checks Conformal.Solve on the example's hull patch and on a flat hull between two parallel
 * planes. Each test reads Solve's output lists by index: corner points in outputs[1], struts in
 * outputs[3]. Struts must be grouped cell by cell, with each strut starting and ending on a corner
 * of its own cell. Arc struts must bend on the curved patch but stay straight on the flat one, and
 * a size of zero must leave every output null.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using HullLatticeEmbed;
using Rhino.Geometry;
using Xunit;

namespace Tests
{
    public class ConformalTests
    {
        // The example's hull patch, solved as the host solves Conformal.
        private static List<object>[] Solve(double unitcellType, double strutType, double xsize, double zsize, double ysize)
        {
            var patch = Program.Patch();
            // The sizes are passed on in the order xsize, zsize, ysize, so the tests' (3, 3, 2)
            // sets zsize to 3 and ysize to 2.
            return new Conformal().Solve(patch[0], patch[1], unitcellType, strutType, xsize, zsize, ysize);
        }

        // Each strut of cell c (struts are listed cell by cell) starts and ends on a corner of c.
        private static void AssertStrutsJoinCellCorners(List<object>[] outputs, int strutsPerCell)
        {
            var points = outputs[1].Cast<Point3d>().ToList();
            var struts = outputs[3].Cast<NurbsCurve>().ToList();
            // Eight corner points per cell: for example, 32 points make 4 cells, and 4 struts per
            // cell make 16 struts.
            Assert.Equal(points.Count / 8 * strutsPerCell, struts.Count);
            for (int s = 0; s < struts.Count; s++)
            {
                // Integer division gives the strut's cell. With 4 struts per cell, strut 5 belongs
                // to cell 1, whose corners are points 8 to 15.
                var corners = points.Skip(s / strutsPerCell * 8).Take(8).ToList();
                Assert.Contains(corners, p => p.DistanceTo(struts[s].PointAtStart) < 1e-9);
                Assert.Contains(corners, p => p.DistanceTo(struts[s].PointAtEnd) < 1e-9);
            }
        }

        [Fact]
        public void BccLinesFillTwoByTwoByOneCells()
        {
            // 32 corner points are 4 cells, the 2 x 2 x 1 named by the test.
            var outputs = Solve(1, 1, 3, 3, 2);

            Assert.Equal(2, outputs[0].Count);
            Assert.Equal(32, outputs[1].Count);
            Assert.Equal(48, outputs[2].Count);
            AssertStrutsJoinCellCorners(outputs, 4);
        }

        [Theory]
        [InlineData(2, 1, 8)]
        [InlineData(1, 2, 4)]
        [InlineData(2, 2, 8)]
        public void FccAndArcStrutsJoinCellCorners(double unitcellType, double strutType, int strutsPerCell)
        {
            var outputs = Solve(unitcellType, strutType, 3, 3, 2);

            AssertStrutsJoinCellCorners(outputs, strutsPerCell);
            if (strutType == 2)
            {
                // An arc strut must be longer than its chord by more than 1e-6, so it really bends
                // on the curved patch.
                Assert.All(outputs[3].Cast<NurbsCurve>(), c => Assert.True(c.GetLength() > c.PointAtStart.DistanceTo(c.PointAtEnd) + 1e-6));
            }
        }

        // Between two parallel planes every cell is a box: an arc strut through its centre is straight.
        [Theory]
        [InlineData(1, 4)]
        [InlineData(2, 8)]
        public void ArcStrutsOnAFlatHullAreStraight(double unitcellType, int strutsPerCell)
        {
            // A 12 x 9 rectangle with a copy 3 below it, so the sizes 3, 3 and 2 tile it exactly.
            var outer = NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(12, 0, 0), new Point3d(12, 9, 0), new Point3d(0, 9, 0));
            var inner = NurbsSurface.CreateFromCorners(new Point3d(0, 0, -3), new Point3d(12, 0, -3), new Point3d(12, 9, -3), new Point3d(0, 9, -3));
            var outputs = new Conformal().Solve(outer, inner, unitcellType, 2.0, 3.0, 3.0, 2.0);

            AssertStrutsJoinCellCorners(outputs, strutsPerCell);
            // The curve's length must equal its chord to 9 decimal places.
            Assert.All(outputs[3].Cast<NurbsCurve>(), c => Assert.Equal(c.PointAtStart.DistanceTo(c.PointAtEnd), c.GetLength(), 9));
        }

        [Fact]
        public void SizeOfZeroLeavesEveryOutputUnset()
        {
            // Assert.Null, passed as a method group, is applied to each of the output lists.
            Assert.All(Solve(1, 1, 3, 0, 2), Assert.Null);
        }
    }
}
