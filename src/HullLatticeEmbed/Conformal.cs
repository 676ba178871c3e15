/*
 * Builds a lattice that follows the space between two surfaces, as a Grasshopper component. Both
 * surfaces are sampled on a grid of u and v steps, and the straight segments between matching
 * samples are cut into layers, so each cell's eight corners follow both surfaces. For every cell,
 * SolveInstance emits its corners, its twelve edge lines and, for lattice type 1 or 2, extra
 * struts that are straight or are arcs built by ArcStrut. The cell count in each direction comes
 * from the size inputs, and cells are emitted in a fixed order: layer, then v row, then u column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace HullLatticeEmbed
{
    public class Conformal : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public Conformal()
          : base("Conformal", "Conformal",
              "Description",
              "SCAD", "Lattice")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Use the pManager object to register your input parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddSurfaceParameter("OutterSurface","OutterSurface","OutterSurface",GH_ParamAccess.item);
            pManager.AddSurfaceParameter("InnerSurface","InnerSurface", "InnerSurface",GH_ParamAccess.item);
            // Compared later by exact equality, so only 1 and 2 add struts; any other value leaves
            // LatticeMod empty.
            pManager.AddNumberParameter("unitcellType","unitcellType", "1 for BCC,2 for FCC", GH_ParamAccess.item);
            // Also compared by exact equality: 1 gives straight struts, 2 gives arcs, and any
            // other value adds no struts.
            pManager.AddNumberParameter("StrutType","StrutType", "1 for linear, 2 for arc", GH_ParamAccess.item);
            // A size of 1 or more is read as a count of sample lines; a size below 1 is read as a
            // parameter step (see SolveInstance).
            pManager.AddNumberParameter("Xsize","Xsize", "Xsize", GH_ParamAccess.item);
            pManager.AddNumberParameter("Zsize","Zsize", "Zsize", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ysize","Ysize", "Ysize", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // Output parameters do not have default values, but they too must have the correct access type.
            pManager.AddSurfaceParameter("InnerSurface","Innersurface","Innersurfac",GH_ParamAccess.list);
            // Every cell adds its own eight corners, so corners shared between cells appear more
            // than once.
            pManager.AddPointParameter("LatticePts", "LatticePts", "LatticePts", GH_ParamAccess.list);
            pManager.AddLineParameter("Hexs", "Hexs", "Hexs", GH_ParamAccess.list);
            // Struts from both lattice types, all as NURBS curves, whether straight or arced.
            pManager.AddCurveParameter("LatticeMod", "LatticeMod", "LatticeMod", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Surface outterSurface = null;
            Surface innerSurface = null;

            double thick = 0.0;
            double strutType = 0.0;
            double latticeType = 0.0;
            double xsize = 0.0;
            double ysize = 0.0;
            double zsize = 0.0;
            // Cell counts per direction; each is overwritten from its size input before the loops
            // read it.
            int Xcount = -1;
            int YCount = -1;
            int ZCount = -1;
            var unitCell = new List<List<Point3d>>();
            var latticePts = new List<Point3d>();
            var hexs = new List<Line>();
            var latticeModulars = new List<NurbsCurve>();

            // Input 5 is read into zsize and input 6 into ysize, matching the Xsize, Zsize, Ysize
            // order registered above.
            DA.GetData(0, ref outterSurface);
            DA.GetData(1, ref innerSurface);
            DA.GetData(2, ref latticeType);
            DA.GetData(3, ref strutType);
            DA.GetData(4, ref xsize);
            DA.GetData(5, ref zsize);
            DA.GetData(6, ref ysize);

            

            // Non-positive sizes, including the 0.0 defaults left when an input has no data, end
            // the solve with no outputs set.
            if (xsize <= 0 || zsize <= 0 || ysize <= 0) return;

            // thick is the distance between the two surfaces at parameter (0, 0).
            var r = outterSurface.PointAt(0, 0);
            thick = innerSurface.PointAt(0, 0).DistanceTo(r);

            // At 1 or more, cells = truncated size - 1 (5 gives 4, and 5.9 also gives 4); below 1,
            // cells = floor(1 / size) (0.3 gives 3). A size from 1 up to 2 gives 0 cells, and the
            // loops below then add nothing.
            if (xsize >= 1) Xcount = (int)xsize - 1;
            else Xcount = (int)(1 / xsize);

            if (ysize >= 1) YCount = (int)ysize - 1;
            else YCount = (int)(1 / ysize);

            if (zsize >= 1) ZCount = (int)zsize - 1;
            else ZCount = (int)(1 / zsize);

            // Sizes become the parameter step actually used, so the last cell ends at 1: 4 cells
            // gives 0.25, and 3 cells gives 1/3 rather than the 0.3 entered. A count of 0 is a
            // floating-point division here and yields infinity, not an exception.
            xsize = 1.0 / Xcount;
            ysize = 1.0 / YCount;
            zsize = 1.0 / ZCount;

            // Cells are produced layer by layer, then row by row along v, then along u, so cell n
            // = (j * ZCount + k) * Xcount + i.
            for (int j = 0; j < YCount; j++)
            {
                for (int k = 0; k < ZCount; k++)
                {
                    for (int i = 0; i < Xcount; i++)
                    {

                        var unitocellpts = new List<Point3d>();
                        // u follows X and v follows Z. Both step from 0 to 1 and are passed
                        // straight to PointAt as surface parameters.
                        double tl = (i * xsize);
                        double tr = ((i + 1) * xsize);
                        double tu = (k * zsize);
                        double td = ((k + 1) * zsize);
                        // a points lie on the inner surface and b points on the outer surface at
                        // the same (u, v), so each a/b pair spans the gap between the surfaces
                        // there.
                        var a0 = innerSurface.PointAt(tl, tu);
                        var b0 = outterSurface.PointAt(tl, tu);
                        var a1 = innerSurface.PointAt(tr, tu);
                        var b1 = outterSurface.PointAt(tr, tu);
                        var a2 = innerSurface.PointAt(tl, td);
                        var b2 = outterSurface.PointAt(tl, td);
                        var a3 = innerSurface.PointAt(tr, td);
                        var b3 = outterSurface.PointAt(tr, td);
                        // Each vector points from the outer sample to the inner one.
                        var b0a0 = a0 - b0;
                        var b1a1 = a1 - b1;
                        var b2a2 = a2 - b2;
                        var b3a3 = a3 - b3;

                        // ul and ur are the layer's start and end fractions across the gap, with 0
                        // at the inner surface and 1 at the outer, applied along each straight
                        // a-to-b segment. With YCount 2, layer 0 spans 0 to 0.5 and layer 1 spans
                        // 0.5 to 1.
                        var ul = ysize * (j);
                        var ur = ysize * (j + 1);
                        // Each b is set before its a because the formula reads the original inner
                        // point a; swapping the two lines would measure b from the already moved
                        // a.
                        b0 = a0 - b0a0 * ur;
                        a0 = a0 - b0a0 * ul;
                        b1 = a1 - b1a1 * ur;
                        a1 = a1 - b1a1 * ul;
                        b2 = a2 - b2a2 * ur;
                        a2 = a2 - b2a2 * ul;
                        b3 = a3 - b3a3 * ur;
                        a3 = a3 - b3a3 * ul;

                        // Corner index encodes position: add 1 for the tr column, 2 for the td row
                        // and 4 for the outer side of the layer, so 7 - n is the corner diagonally
                        // opposite n.
                        unitocellpts.Add(a0);
                        unitocellpts.Add(a1);
                        unitocellpts.Add(a2);
                        unitocellpts.Add(a3);
                        unitocellpts.Add(b0);
                        unitocellpts.Add(b1);
                        unitocellpts.Add(b2);
                        unitocellpts.Add(b3);

                        unitCell.Add(unitocellpts);
                        // Corner c of cell n lands at index 8n + c in latticePts.
                        latticePts.AddRange(unitocellpts);

                        // The twelve edges join each pair of corners whose indices differ in
                        // exactly one bit of that layout; edges shared between cells are repeated,
                        // at 12n + e in hexs.
                        var line_0 = new Line(unitocellpts[0], unitocellpts[1]);
                        var line_1 = new Line(unitocellpts[0], unitocellpts[2]);
                        var line_2 = new Line(unitocellpts[0], unitocellpts[4]);
                        var line_3 = new Line(unitocellpts[1], unitocellpts[3]);
                        var line_4 = new Line(unitocellpts[1], unitocellpts[5]);
                        var line_5 = new Line(unitocellpts[2], unitocellpts[3]);
                        var line_6 = new Line(unitocellpts[2], unitocellpts[6]);

                        var line_7 = new Line(unitocellpts[3], unitocellpts[7]);
                        var line_8 = new Line(unitocellpts[4], unitocellpts[6]);
                        var line_9 = new Line(unitocellpts[4], unitocellpts[5]);
                        var line_10 = new Line(unitocellpts[5], unitocellpts[7]);
                        var line_11 = new Line(unitocellpts[6], unitocellpts[7]);

                        hexs.Add(line_0);
                        hexs.Add(line_1);
                        hexs.Add(line_2);
                        hexs.Add(line_3);
                        hexs.Add(line_4);
                        hexs.Add(line_5);
                        hexs.Add(line_6);
                        hexs.Add(line_7);
                        hexs.Add(line_8);
                        hexs.Add(line_9);
                        hexs.Add(line_10);
                        hexs.Add(line_11);

                        // The centre is the plain average of the eight corners; RhinoCommon allows
                        // Point3d values to be summed and divided.
                        var centerpt = new Point3d();
                        for (int q = 0; q < unitocellpts.Count; q++) centerpt += unitocellpts[q];
                        centerpt /= 8;

                        // Body-centred option: struts run from corners 0 to 3 to their opposites 7
                        // to 4, so the four body diagonals cross near the cell centre.
                        if (latticeType == 1)
                        {
                            for (int q = 0; q < unitocellpts.Count; q++)
                            {
                                // The q != r0 filter lets only q values 0 to 3 through, once each,
                                // so exactly four struts are added per cell.
                                for (int r0 = 0; r0 < 4; r0++)
                                {
                                    if (q != r0) continue;
                                    // strutType 1 draws the straight diagonal, strutType 2 bends
                                    // it through centerpt, and any other value adds nothing.
                                    if (strutType == 1)
                                    {
                                        var line = new Line(unitocellpts[r0], unitocellpts[7 - r0]);

                                        var nline = line.ToNurbsCurve();
                                        latticeModulars.Add(nline);
                                    }
                                    else if (strutType == 2)
                                    {
                                        var narc = ArcStrut(unitocellpts[r0], centerpt, unitocellpts[7 - r0]);
                                        latticeModulars.Add(narc);
                                    }
                                }
                            }
                        }
                        // Face-centred option: two crossing diagonals on four faces, namely the
                        // inner-side face (0-3), the outer-side face (4-7), the tl face (even
                        // indices) and the tr face (odd indices). The tu and td faces get no
                        // diagonals.
                        if (latticeType == 2)
                        {
                            var linesspline = new List<Line>();
                            var arcsspline = new List<NurbsCurve>();
                            for (int q = 0; q < 1; q++)
                            {
                                if (strutType == 1)
                                {
                                    linesspline.Add(new Line(unitocellpts[0], unitocellpts[3]));
                                    linesspline.Add(new Line(unitocellpts[0], unitocellpts[6]));
                                    linesspline.Add(new Line(unitocellpts[1], unitocellpts[2]));
                                    linesspline.Add(new Line(unitocellpts[1], unitocellpts[7]));
                                    linesspline.Add(new Line(unitocellpts[2], unitocellpts[4]));
                                    linesspline.Add(new Line(unitocellpts[3], unitocellpts[5]));
                                    linesspline.Add(new Line(unitocellpts[4], unitocellpts[7]));
                                    linesspline.Add(new Line(unitocellpts[5], unitocellpts[6]));
                                }
                                else if (strutType == 2)
                                {
                                    // Each cp is the average of one face's four corners, and both
                                    // arcs on that face pass through it. The loops pick faces 0-3,
                                    // the even indices, the odd indices and 4-7, in that order.
                                    var cp0 = new Point3d();
                                    for (int w = 0; w < 4; w++)
                                    {
                                        cp0 += unitocellpts[w];
                                    }
                                    cp0 /= 4;
                                    arcsspline.Add(ArcStrut(unitocellpts[0], cp0, unitocellpts[3]));
                                    arcsspline.Add(ArcStrut(unitocellpts[1], cp0, unitocellpts[2]));

                                    var cp1 = new Point3d();
                                    for (int w = 0; w < 7; w += 2)
                                    {
                                        cp1 += unitocellpts[w];
                                    }
                                    cp1 /= 4;
                                    arcsspline.Add(ArcStrut(unitocellpts[2], cp1, unitocellpts[4]));
                                    arcsspline.Add(ArcStrut(unitocellpts[0], cp1, unitocellpts[6]));

                                    var cp2 = new Point3d();
                                    for (int w = 1; w < 8; w += 2)
                                    {
                                        cp2 += unitocellpts[w];
                                    }
                                    cp2 /= 4;
                                    arcsspline.Add(ArcStrut(unitocellpts[1], cp2, unitocellpts[7]));
                                    arcsspline.Add(ArcStrut(unitocellpts[3], cp2, unitocellpts[5]));

                                    var cp3 = new Point3d();
                                    for (int w = 4; w < 8; w++)
                                    {
                                        cp3 += unitocellpts[w];
                                    }
                                    cp3 /= 4;
                                    arcsspline.Add(ArcStrut(unitocellpts[4], cp3, unitocellpts[7]));
                                    arcsspline.Add(ArcStrut(unitocellpts[5], cp3, unitocellpts[6]));

                                }
                            }

                            // Straight struts are converted to NURBS so both strut kinds share the
                            // LatticeMod output; for a given strutType only one of the two lists
                            // has entries.
                            for (int q=0;q<linesspline.Count;q++)
                            {
                                var nc = linesspline[q].ToNurbsCurve();
                                latticeModulars.Add(nc);
                            }

                            for (int q = 0; q < arcsspline.Count; q++)
                            {
                                latticeModulars.Add(arcsspline[q]);
                            }
                        }

                    }
                }

            }

            // The first output passes both input surfaces through, outer first.
            var os = new List<Surface>();
            os.Add(outterSurface);
            os.Add(innerSurface);

            // Output indices follow the registration order: surfaces, corners, edges, struts.
            DA.SetDataList(0, os);
            DA.SetDataList(1, latticePts);
            DA.SetDataList(2, hexs);
            DA.SetDataList(3, latticeModulars);
        }

        /// <summary>
        /// The arc strut from start through pointOnInterior to end. On a flat cell the three points are
        /// collinear and the arc is invalid: the strut is then the straight line from start to end.
        /// </summary>
        private static NurbsCurve ArcStrut(Point3d start, Point3d pointOnInterior, Point3d end)
        {
            // Both lattice types build their arcs here, so an arc strut list can hold straight
            // NURBS lines wherever a diagonal passes through its centre point.
            return new Arc(start, pointOnInterior, end).ToNurbsCurve() ?? new Line(start, end).ToNurbsCurve();
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Returning null leaves the component without a custom icon.
                return null;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("B318E42B-D990-4D2D-9EBB-C4C3EF06B203"); }
        }
    }
}
