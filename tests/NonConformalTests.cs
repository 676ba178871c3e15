/*
 * Checks NonConformal on the example's shell with voxels of size 1. Every test shares one Shell,
 * and it uses CornersInside to judge a voxel by how many of its eight corners lie strictly inside
 * that shell. VoxelizeBrep should keep the voxels the shell crosses, while Voxelizehull should
 * return the full grid over the bounding box and the voxels touching the inside. Further tests
 * check that ExtractRegion cuts the voxels out, that GLatticeFiller clips library cells to the
 * shell, and that Solve lists struts voxel by voxel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using HullLatticeEmbed;
using Rhino.Geometry;
using Xunit;

namespace Tests
{
    public class NonConformalTests
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by every test.
        /// </summary>
        private static readonly Brep Shell = Program.Shell();

        /// <summary>
        /// A count of 8 means the voxel lies wholly inside, and 1 to 7 means the shell crosses it.
        /// </summary>
        private static int CornersInside(Box voxel) => voxel.GetCorners().Count(p => Shell.IsPointInside(p, 0.001, true));

        /// <summary>
        /// Lattice type 5 still gives voxels but no struts.
        /// </summary>
        [Theory]
        [InlineData(1, 4)]
        [InlineData(2, 8)]
        [InlineData(3, 12)]
        [InlineData(4, 16)]
        [InlineData(5, 0)]
        public void SolveFillsTheCrossedVoxelsWithStrutsOfTheLatticeType(double latticeType, int strutsPerVoxel)
        {
            var outputs = new NonConformal().Solve(Shell, 1.0, latticeType);
            var voxels = outputs[0].Cast<Box>().ToList();
            var struts = outputs[1].Cast<Curve>().ToList();

            Assert.NotEmpty(voxels);
            // Struts come voxel by voxel. For example, 10 voxels of type 3 must give 120 struts.
            Assert.Equal(voxels.Count * strutsPerVoxel, struts.Count);
            for (int s = 0; s < struts.Count; s++)
            {
                var corners = voxels[s / strutsPerVoxel].GetCorners();
                Assert.Contains(corners, p => p.DistanceTo(struts[s].PointAtStart) < 1e-9);
                Assert.Contains(corners, p => p.DistanceTo(struts[s].PointAtEnd) < 1e-9);
            }
        }

        [Fact]
        public void VoxelizeBrepKeepsEachVoxelTheShellCrossesAndNoneWhollyInside()
        {
            // The shell's bounding box is 8 x 8 x 6, so both grids of size 1 are the same.
            var voxels = NonConformal.VoxelizeBrep(Shell, 1);
            NonConformal.Voxelizehull(1, Shell, out List<Box> grid);

            // A kept voxel may have no corners inside, but never all eight.
            Assert.All(voxels, v => Assert.InRange(CornersInside(v), 0, 7));
            // Each grid voxel the shell crosses must appear among the kept voxels, matched by
            // centre within 1e-9.
            foreach (var voxel in grid.Where(v => CornersInside(v) > 0 && CornersInside(v) < 8))
            {
                Assert.Contains(voxels, v => v.Center.DistanceTo(voxel.Center) < 1e-9);
            }
        }

        [Fact]
        public void VoxelizehullFindsTheVoxelsOfAShellAwayFromTheOrigin()
        {
            var inside = NonConformal.Voxelizehull(1, Shell, out List<Box> all);

            // With size 1, the 8 x 8 x 6 bounding box holds 384 voxels.
            Assert.Equal(8 * 8 * 6, all.Count);
            // The grid starts at the bounding box's minimum corner, not at the origin.
            Assert.Equal(0, all[0].GetCorners()[0].DistanceTo(Shell.GetBoundingBox(true).Min), 9);
            Assert.NotEmpty(inside);
            Assert.All(inside, v => Assert.True(CornersInside(v) > 0));
            // The inside list is exactly the voxels with at least one corner inside, no more and
            // no fewer.
            Assert.Equal(all.Count(v => CornersInside(v) > 0), inside.Count);
        }

        [Fact]
        public void ExtractRegionCutsTheVoxelsOutOfTheShell()
        {
            var voxels = NonConformal.VoxelizeBrep(Shell, 1);
            var region = NonConformal.ExtractRegion(Shell, voxels);

            // No voxel centre stays in the region, yet the shell's centre does.
            Assert.All(voxels, v => Assert.False(region.IsPointInside(v.Center, 0.001, true)));
            Assert.True(region.IsPointInside(Program.ShellCentre, 0.001, true));
        }

        [Fact]
        public void GLatticeFillerClipsCellsOfTheShippedLibraryToTheShell()
        {
            // The folder is set on the class, so it holds for any later use in the same run.
            NonConformal.GlatticeLibraryFolder = Path.Combine(AppContext.BaseDirectory, "GlatticeLibrary") + "/";
            var voxels = NonConformal.VoxelizeBrep(Shell, 1);

            var struts = NonConformal.GLatticeFiller(voxels, 1, Shell);

            Assert.NotEmpty(struts);
            foreach (var strut in struts)
            {
                // Inside or on the shell: a step of a thousandth towards the shell's centre lands inside.
                Assert.True(Shell.IsPointInside(strut.PointAtStart - (strut.PointAtStart - Program.ShellCentre) * 0.001, 0.001, true));
                // The same check for the strut's end.
                Assert.True(Shell.IsPointInside(strut.PointAtEnd - (strut.PointAtEnd - Program.ShellCentre) * 0.001, 0.001, true));
                // Here voxels[0].X.Length is the voxel edge, 1, so every strut must be at least a
                // third of a unit long.
                Assert.True(strut.GetLength() >= voxels[0].X.Length / 3);
            }
        }
    }
}
