/*
 * Grasshopper component that lays a strut lattice over the shell of a solid. It splits the brep's
 * bounding box into a grid of cells and keeps the cells whose boxes cross the brep surface. It
 * then draws a fixed set of corner-to-corner lines in each kept cell according to the chosen
 * lattice type. SolveInstance runs VoxelizeBrep then LatticeFiller and outputs both the cells and
 * the lines. The other static helpers offer a second path: cells are filled with curve sets picked
 * at random from a library of binary files and clipped to the solid, alongside a corner-based
 * voxelizer and a boolean subtraction of cells from the solid.
 */
using Rhino.Geometry.Intersect;
using Rhino.Geometry;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;

using HullLatticeEmbed;
using System.Security.Policy;



namespace HullLatticeEmbed
{
    public class NonConformal : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the NonConformal class.
        /// </summary>
        public NonConformal()
          : base("NonConformal", "Nickname",
              "Description",
              "SCAD", "Lattice")
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddBrepParameter("InnerShell","InnerShell","InnerShell", GH_ParamAccess.item);
            pManager.AddNumberParameter("VoxSiz", "VoxSiz", "VoxSiz", GH_ParamAccess.item);
            // Read as a double and compared with == in LatticeFiller, so only exactly 1, 2, 3 or 4
            // produce struts; any other value, such as 2.5 or 0, leaves every cell empty.
            pManager.AddNumberParameter("LatticeType", "LatticeType", "1:BCC\n 2:FCC\n 3:FBCC \n4:FBCCZ", GH_ParamAccess.item);
    
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Registration order fixes the output indexes 0 and 1 that SetDataList uses in
            // SolveInstance.
            pManager.AddBoxParameter("voxels", "Voxels", "Voxels", GH_ParamAccess.list);
            pManager.AddCurveParameter("Lats", "Lats", "Lats", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            
            Brep SolidShell = null;
            double VoxSize = 0;
            double Latticetype = 0;
            // Input indexes follow the registration order: 0 is the brep, 1 the cell size, 2 the
            // lattice type.
            DA.GetData(0, ref SolidShell);
            DA.GetData(1, ref VoxSize);
            DA.GetData(2, ref Latticetype);
            // The cells returned are the ones whose boxes cross the brep surface, and the same
            // list is passed both to LatticeFiller and to output 0.
            List<Rhino.Geometry.Box> Voxels = VoxelizeBrep(SolidShell, VoxSize);
            List<Curve> Lats = LatticeFiller(Voxels, Latticetype, SolidShell);
            DA.SetDataList(0, Voxels);
            DA.SetDataList(1, Lats);
            
            
           
                               


        }
        /// <summary>
        /// Builds a grid of cubes of exactly VoxSize starting at the bounding box minimum, using
        /// Ceiling so the grid reaches or overshoots the far side: a 10-unit extent with size 3
        /// gives 4 cubes spanning 12. Every cube goes to AllVoxs, but the return list keeps only
        /// cubes with at least one corner strictly inside the brep, so a cube that crosses the
        /// surface with all corners outside is dropped.
        /// </summary>
        public static List<Rhino.Geometry.Box> Voxelizehull(double VoxSize, Brep SolidShell, out List<Rhino.Geometry.Box> AllVoxs)
        {
            List<Rhino.Geometry.Box> returnVox = new List<Rhino.Geometry.Box>();
            List<Rhino.Geometry.Box> AllVox = new List<Rhino.Geometry.Box>();
            BoundingBox bb = SolidShell.GetBoundingBox(true);
            Interval XInter = new Interval(bb.Min.X, bb.Max.X);
            Interval Yinter = new Interval(bb.Min.Y, bb.Max.Y);
            Interval Zinter = new Interval(bb.Min.Z, bb.Max.Z);
            Point3d MinPt = new Point3d(XInter.Min, Yinter.Min, Zinter.Min);

            double Xseg = Math.Ceiling(XInter.Length / VoxSize);
            double Yseg = Math.Ceiling(Yinter.Length / VoxSize);
            double Zseg = Math.Ceiling(Zinter.Length / VoxSize);
            Interval VoxelInt = new Interval(0, VoxSize);
            List<Point3d> vox = new List<Point3d>();
            List<Point3d> voxY = new List<Point3d>();
            List<Point3d> voxZ = new List<Point3d>();
            for (int i = 0; i < Xseg; i++)
            {
                // Centres of the first row along X, each half a cell in from the minimum corner.
                Point3d pts = new Point3d(VoxSize / 2 + VoxSize * i, VoxSize / 2, VoxSize / 2) + MinPt;
                vox.Add(pts);

            }
            // Starts at 1 because row 0 already exists; each later row copies the whole X row
            // shifted by i cells in Y, so after the AddRange below vox holds Xseg*Yseg centres.
            for (int i = 1; i < Yseg; i++)
            {
                for (int k = 0; k < vox.Count; k++)
                {
                    Point3d pt = new Point3d(vox[k].X, vox[k].Y + VoxSize * i, vox[k].Z);
                    voxY.Add(pt);
                }
            }
            vox.AddRange(voxY);
            // The same copying lifts the full XY layer into Zseg layers; new points go to voxZ
            // rather than vox so the loop bound vox.Count stays fixed while copying.
            for (int i = 1; i < Zseg; i++)
            {
                for (int k = 0; k < vox.Count; k++)
                {
                    Point3d pt = new Point3d(vox[k].X, vox[k].Y, vox[k].Z + VoxSize * i);
                    voxZ.Add(pt);
                }
            }
            vox.AddRange(voxZ);

            for (int i = 0; i < vox.Count; i++)
            {
                Rhino.Geometry.Box Vox = new Rhino.Geometry.Box(Plane.WorldXY, VoxelInt, VoxelInt, VoxelInt);
                // A cube built on intervals 0..VoxSize has its minimum at the origin, so moving it
                // by centre minus half a cell puts its centre on the grid point.
                Transform tran = Transform.Translation(vox[i] - new Point3d(VoxSize / 2, VoxSize / 2, VoxSize / 2));
                Vox.Transform(tran);
                AllVox.Add(Vox);
                Point3d[] points = Vox.GetCorners();

                bool active = false;
                for (int j = 0; j < points.Length; j++)
                {
                    // Strict inclusion with tolerance 0.001, so corners lying on the surface do
                    // not count as inside.
                    if (SolidShell.IsPointInside(points[j], 0.001, true))
                    {
                        active = true;
                        break;
                    }
                }
                if (active)
                    returnVox.Add(Vox);
            }
            AllVoxs = AllVox;

            return returnVox;
        }
        /// <summary>
        /// Corner order follows RhinoCommon Box.GetCorners: 0 to 3 run round the bottom face from
        /// the minimum corner, and 4 to 7 are the top corners above them. Type 1 adds the four body
        /// diagonals, type 2 two diagonals on each vertical side face, type 3 both sets (12
        /// struts), and type 4 adds the four vertical edges as well (16 struts).
        /// </summary>
        public static List<Curve> LatticeFiller( List<Rhino.Geometry.Box> Voxels, double Latticetype, Brep Solidshell)
        {
            List<Curve> returnPolylines = new List<Curve>();

            for (int i = 0; i < Voxels.Count; i++)
            {
                List<Curve> lines = new List<Curve>();
                Rhino.Geometry.Box vox = Voxels[i];
                double size = vox.X.Length;
                Point3d[] pts = vox.GetCorners();
                if (Latticetype == 1)
                {
                    lines.Add(new Line(pts[0], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[5]).ToNurbsCurve());
                 
                         



                }
                if (Latticetype == 2)
                {
                    // Pairs 0-5 and 1-4 cross the minimum-Y face, 1-6 and 2-5 the maximum-X face,
                    // 2-7 and 3-6 the maximum-Y face, 3-4 and 0-7 the minimum-X face; top and
                    // bottom faces get no diagonals.
                    lines.Add(new Line(pts[0], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[0], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[4]).ToNurbsCurve());
                 
                         



                }
                if (Latticetype == 3)
                {
                    lines.Add(new Line(pts[0], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[0], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[0], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[4]).ToNurbsCurve());
                 


                }
                if (Latticetype == 4)
                {
                    lines.Add(new Line(pts[0], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[0], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[0], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[7]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[4]).ToNurbsCurve());
                    // Each vertical edge joins a bottom corner to the top corner directly above
                    // it.
                    lines.Add(new Line(pts[0], pts[4]).ToNurbsCurve());
                    lines.Add(new Line(pts[1], pts[5]).ToNurbsCurve());
                    lines.Add(new Line(pts[2], pts[6]).ToNurbsCurve());
                    lines.Add(new Line(pts[3], pts[7]).ToNurbsCurve());



                }
                for (int j = 0; j < lines.Count; j++)
                {
                    Curve l = lines[j];
                    bool start = Solidshell.IsPointInside(l.PointAtStart, 0.001, true);
                    bool end = Solidshell.IsPointInside(l.PointAtEnd, 0.001, true);
                    Curve[] curi;
                    Point3d[] curp;
                    bool intersection = Rhino.Geometry.Intersect.Intersection.CurveBrep(l, Solidshell, 0.001, out curi, out curp);
                    // Each strut is output at full length and per cell, so struts on a face or
                    // edge shared by neighbouring cells appear once for each of those cells.
                    returnPolylines.Add(l);
                }
            }
            return returnPolylines;
        }


        /// <summary>
        /// Splits each bounding box extent into Ceiling(extent / voxelSize) equal steps, so cells
        /// exactly tile the box but may be smaller than voxelSize and differ per axis: an X extent
        /// of 10 with size 3 gives nx = 4 and dx = 2.5. A cell is kept only when its box and the
        /// brep intersect in at least one curve, so cells wholly inside or outside the solid are
        /// left out.
        /// </summary>
        public static List<Rhino.Geometry.Box> VoxelizeBrep(Brep brep, double voxelSize)
        {
            List<Rhino.Geometry.Box> voxels = new List<Rhino.Geometry.Box>();

            // Get the brep's bounding box
            BoundingBox box = brep.GetBoundingBox(true);

            // Calculate the number of voxels along each axis
            int nx = (int)Math.Ceiling(box.Diagonal.X / voxelSize);
            // With a zero extent n is 0 and the step becomes NaN, but the loop for that axis then
            // runs no times, so a flat brep yields no cells.
            double dx = box.Diagonal.X / nx;
            int ny = (int)Math.Ceiling(box.Diagonal.Y / voxelSize);
            double dy = box.Diagonal.Y / ny;
            int nz = (int)Math.Ceiling(box.Diagonal.Z / voxelSize);
            double dz = box.Diagonal.Z / nz;

            // Iterate over all voxels in the bounding box
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                {
                    for (int k = 0; k < nz; k++)
                    {
                        // Create a bounding box for the voxel
                        Point3d min = new Point3d(box.Min.X + i * dx, box.Min.Y + j * dy, box.Min.Z + k * dz);
                        Point3d max = new Point3d(min.X + dx, min.Y + dy, min.Z + dz);
                        Rhino.Geometry.Box voxelBox = new Rhino.Geometry.Box(new Plane(min, Vector3d.XAxis, Vector3d.YAxis), new Interval(0, dx), new Interval(0, dy), new Interval(0, dz));
                        Curve[] curi;
                        Point3d[] curp;
                        // Tolerance comes from the active Rhino document, so a document must be
                        // open when this runs.
                        bool intersect = Rhino.Geometry.Intersect.Intersection.BrepBrep(brep,voxelBox.ToBrep(), Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, out curi, out curp);

                            

                        if (intersect)
                        {
                            // A contact that yields only points and no curves does not keep the
                            // cell.
                            if(curi.Length != 0) { 
                            voxels.Add(voxelBox);
                            }
                        }
                    }
                }
            }

            return voxels;
        }

        public static List<Curve> GLatticeFiller(List<Rhino.Geometry.Box> Voxels, double Latticetype, Brep Solidshell)
        {
            // Unseeded, so the library entry chosen for each voxel changes from run to run.
            Random rand = new Random();
            List<Curve> returnPolylines = new List<Curve>();
            // Voxels must be non-empty; library curves are scaled by the first voxel's X size, and
            // that one size is used for all voxels.
            List<Tuple<List<NurbsCurve>,Vector3d>> Lib =  LoadGLatticeLib(Voxels, Voxels[0].X.Length);

            for (int i = 0; i < Voxels.Count; i++)
            {
                int idx = rand.Next(0, Lib.Count);
                // Translating copies leaves the library curves where they were loaded, so an entry
                // picked again for a later voxel starts from its stored position.
                List<NurbsCurve> NurbsCurves = DeepCopyCRV(Lib[idx].Item1);
                for (int j = 0; j < NurbsCurves.Count; j++) {
                    // The offset is the voxel centre minus half the first voxel's size on each
                    // axis, which equals the voxel's minimum corner for a cube of that size.
                    NurbsCurves[j].Translate((Voxels[i].Center - new Point3d( Voxels[0].X.Length / 2, Voxels[0].X.Length / 2, Voxels[0].X.Length / 2)));
                    NurbsCurve l = NurbsCurves[j];
                    bool start = Solidshell.IsPointInside(l.PointAtStart, 0.001, true);
                    bool end = Solidshell.IsPointInside(l.PointAtEnd, 0.001, true);
                    Curve[] curi;
                    Point3d[] curp;
                    bool intersection = Rhino.Geometry.Intersect.Intersection.CurveBrep(l, Solidshell, 0.001, out curi, out curp);
                    // Exactly two hits: the part between them replaces the curve as a straight
                    // segment, even where the library curve was curved, and pieces shorter than a
                    // third of the voxel X size are dropped, for example under 2 when the size is
                    // 6. Curves with neither end inside and some other hit count produce nothing.
                    if (curp.Length == 2)
                    {
                        l = new Line(curp[0], curp[1]).ToNurbsCurve();
                        if (l.GetLength() < Voxels[i].X.Length / 3) continue;
                        returnPolylines.Add(l);
                    }
                    else if (end || start)
                    {
                        // Here the hit count is not two and at least one end is inside: both ends
                        // inside keeps the curve whole; otherwise the first overlap curve is used
                        // if there is one, else the segment from the inside end to the first hit
                        // point.
                        if (end && start)
                        {
                            returnPolylines.Add(l);
                        } else if (curi.Length != 0)
                        { 
                            
                            // Only the first overlap curve is kept, and it is dropped under the
                            // same one-third length limit.
                            l = curi[0].ToNurbsCurve();
                            if ((l.GetLength()) < Voxels[i].X.Length / 3) continue;
                            returnPolylines.Add(l);
                        }
                        else if (start && !end)
                        {
                            l = new Line(l.PointAtStart, curp[0]).ToNurbsCurve();
                            if (l.GetLength() < Voxels[i].X.Length / 3) continue;
                            returnPolylines.Add(l);
                        }
                        else if (!start && end)
                        {
                            l = new Line(l.PointAtEnd , curp[0]).ToNurbsCurve();
                            if (l.GetLength() < Voxels[i].X.Length / 3) continue;
                            returnPolylines.Add(l);

                        }
                        else
                        {
                            continue;
                        }
                    }
                }
             
            }
            return returnPolylines;
        }
        /// <summary>
        /// Each copy comes from the NurbsCurve copy constructor, so moving or scaling the returned
        /// curves leaves the input list as it was.
        /// </summary>
        public static List<NurbsCurve> DeepCopyCRV(List<NurbsCurve> CRVs)
        {
            List<NurbsCurve> returnCRV = new List<NurbsCurve>();
            for (int i = 0; i < CRVs.Count; i++) { 
            NurbsCurve crv = new NurbsCurve(CRVs[i]);
                returnCRV.Add(crv);
            
            }
            return returnCRV;
        }
        // The folder LoadGLatticeLib reads the cell library from.
        public static string GlatticeLibraryFolder = "D://GlatticeLibrary//";
         /// <summary>
         /// Reads a fixed 198 entries, index i pairing the curve file Glattice{i}.txt with the
         /// vector file Gvects{i}.txt in GlatticeLibraryFolder; a missing file stops the whole load
         /// with an exception from FileStream. The vector of each entry is stored unscaled.
         /// </summary>
         public static List<Tuple<List<NurbsCurve>, Vector3d>> LoadGLatticeLib(List<Rhino.Geometry.Box> Voxels, double VoxSize) { 
        List<Tuple<List<NurbsCurve>, Vector3d>> returnList = new List<Tuple<List<NurbsCurve>, Vector3d>>();
        List<NurbsCurve> nurbscurves = new List<NurbsCurve>();
            for (int i = 0; i < 198; i++)
            {
                string nameCurve = GlatticeLibraryFolder + "Glattice" + i.ToString() + ".txt";
                string nameVec = GlatticeLibraryFolder + "Gvects" + i.ToString() + ".txt";
                List<NurbsCurve> loadCrvs = LoadGLattices(nameCurve);
                for (int j = 0; j < loadCrvs.Count; j++) { 
                    // Scaling is uniform about the world origin, so a point at (1,1,1) moves to
                    // (VoxSize,VoxSize,VoxSize), and GLatticeFiller then shifts the result into
                    // each voxel.
                    loadCrvs[j].Scale(VoxSize);
                }
                Vector3d vect = LoadVects(nameVec);

                Tuple<List<NurbsCurve>, Vector3d> temp = new Tuple<List<NurbsCurve>, Vector3d>(loadCrvs, vect);
                returnList.Add(temp);
            }
            return returnList;
        }
        /// <summary>
        /// Subtracts each voxel box from the solid in turn with tolerance 0.0001, carrying forward
        /// only the first brep of each difference, so if a subtraction splits the solid, the other
        /// pieces take no part in later steps.
        /// </summary>
        public static Brep ExtractRegion(Brep SolidShell, List<Rhino.Geometry.Box> Voxels) { 
          
        for (int i = 0; i < Voxels.Count;i++) 
            {
                SolidShell = Brep.CreateBooleanDifference(SolidShell, Voxels[i].ToBrep(), .0001)[0];
            }
            return SolidShell;
        }
        public static List<NurbsCurve> LoadGLattices(string ModName)
        {
            
                // The file holds a List of NurbsCurve in .NET BinaryFormatter form; the .txt name
                // does not make its content text.
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                System.IO.Stream stream = new System.IO.FileStream(ModName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                List<NurbsCurve> lats = (List<NurbsCurve>)formatter.Deserialize(stream);
               
                return lats;
            

        }
        public static Vector3d LoadVects(string ModName)
        {
           
                // Same reading as LoadGLattices, but the file holds a single boxed Vector3d that
                // is unboxed by the cast.
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                System.IO.Stream stream = new System.IO.FileStream(ModName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                Vector3d vects = (Vector3d)formatter.Deserialize(stream);

                return vects;
            

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => null;
       

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("72036EC2-A937-49BA-8B52-9494546491DD");

        
    }
}
