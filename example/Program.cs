// The host's part: what Grasshopper does when it loads the plug-in, and what a user does on the canvas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using HullLatticeEmbed;
using Rhino.Geometry;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Parsing and printing both use the invariant culture, so an argument such as 2.5
            // reads the same on a machine whose locale uses a decimal comma. A non-numeric
            // argument after the first makes double.Parse throw before any command runs.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The first argument picks the command, and every later one is a number, passed on in
            // the order given.
            double[] numbers = args.Skip(1).Select(double.Parse).ToArray();
            NonConformal.GlatticeLibraryFolder = Path.Combine(AppContext.BaseDirectory, "GlatticeLibrary") + "/";
            var shell = Shell();
            // With no arguments the plug-in is only loaded. An unknown command matches no case and
            // prints nothing.
            switch (args.FirstOrDefault())
            {
                case null:
                    Load();
                    break;
                case "conformal":
                    // The component gets the two patch surfaces as its first two inputs and then
                    // each number, boxed as a double, so the component's own input order decides
                    // what each number means.
                    Print(new Conformal(), Patch().Concat(numbers.Cast<object>()).ToArray());
                    break;
                case "nonconformal":
                    // Needs at least two numbers: with fewer, numbers[1] throws before the
                    // component is solved.
                    Print(new NonConformal(), shell, numbers[0], numbers[1]);
                    break;
                case "voxelizehull":
                    // Two lists come back: the returned one, printed as the voxels with a corner
                    // inside, and, through the out parameter, every box made.
                    var inside = NonConformal.Voxelizehull(numbers[0], shell, out List<Box> all);
                    Console.WriteLine($"voxels with a corner inside: {inside.Count} of {all.Count}; first: {Describe(inside.FirstOrDefault())}");
                    break;
                case "extract":
                    var voxels = NonConformal.VoxelizeBrep(shell, numbers[0]);
                    // The region is cut from the same shell and voxels. The next two lines test
                    // voxel centres and the shell centre against it with a tolerance of 0.001.
                    var region = NonConformal.ExtractRegion(shell, voxels);
                    Console.WriteLine($"voxels cut out: {voxels.Count}; their centres still inside: {voxels.Count(v => region.IsPointInside(v.Center, 0.001, true))}");
                    Console.WriteLine($"shell centre {Describe(ShellCentre)} still inside: {region.IsPointInside(ShellCentre, 0.001, true)}");
                    break;
                case "glattice":
                    var struts = NonConformal.GLatticeFiller(NonConformal.VoxelizeBrep(shell, numbers[0]), 1, shell);
                    Console.WriteLine($"struts: {struts.Count}; first: {Describe(struts.FirstOrDefault())}");
                    break;
            }
        }

        // A curved hull patch, outer and inner surface: both twisted, and the thickness varies, so no cell face is flat.
        public static object[] Patch() => new object[]
        {
            NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(12, 0, 2), new Point3d(12, 9, 0), new Point3d(0, 9, 3)),
            NurbsSurface.CreateFromCorners(new Point3d(1, 1, -2), new Point3d(11, 1.5, -1), new Point3d(11, 8, -3), new Point3d(0.5, 8, -1.5))
        };

        // The shell's centre: a parallelepiped's is its bounding box's.
        public static Point3d ShellCentre
        {
            get
            {
                // Builds a fresh Shell on each read. Traced: o is (40, 25, 12) and a + b + c is
                // (5, 5, 6), so the box runs from (38.5, 23.5, 12) to (46.5, 31.5, 18). Its centre
                // (42.5, 27.5, 15) equals o plus half of a + b + c.
                var bb = Shell().GetBoundingBox(true);
                return (bb.Min + bb.Max) / 2;
            }
        }

        // A skewed hexahedron (a parallelepiped) away from the origin.
        public static Brep Shell()
        {
            var o = new Point3d(40, 25, 12);
            var a = new Point3d(6, 1.5, 0.5);
            var b = new Point3d(-1.5, 5, 1);
            var c = new Point3d(0.5, -1.5, 4.5);
            // Corners are in Box.GetCorners order: the bottom face o, o+a, o+a+b, o+b, then the
            // same four plus c on top. CreateFromBox builds its faces from that order.
            return Brep.CreateFromBox(new[] { o, o + a, o + a + b, o + b, o + c, o + a + c, o + a + b + c, o + b + c });
        }

        // What Grasshopper does on loading the plug-in: make its library info and each component.
        private static void Load()
        {
            var info = new HullLatticeEmbedInfo();
            Console.WriteLine($"library: {info.Name} {info.Id}");
            // Finds every non-abstract GH_Component subclass in the assembly that holds the
            // library info. Activator.CreateInstance needs a parameterless constructor for each,
            // and constructing one registers its parameters, so Inputs and Outputs are filled when
            // they are printed.
            foreach (var type in info.GetType().Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(GH_Component)) && !t.IsAbstract))
            {
                var component = (GH_Component)Activator.CreateInstance(type);
                Console.WriteLine($"component: {component.Name} (tab {component.Category}, panel {component.SubCategory})");
                Console.WriteLine($"  in:  {string.Join(", ", component.Inputs.Params.Select(p => $"{p.Name} ({p.Access})"))}");
                Console.WriteLine($"  out: {string.Join(", ", component.Outputs.Params.Select(p => $"{p.Name} ({p.Access})"))}");
            }
        }

        // What a user does on the canvas: feed the inputs, then read each output.
        private static void Print(GH_Component component, params object[] inputs)
        {
            // Solve returns one list per registered output, with null for any output the component
            // did not set, so the loop index also indexes Outputs.Params.
            var outputs = component.Solve(inputs);
            for (int i = 0; i < outputs.Length; i++)
            {
                var items = outputs[i];
                Console.WriteLine($"{component.Outputs.Params[i].Name}: {(items == null ? "unset" : $"{items.Count}; first: {Describe(items.FirstOrDefault())}")}");
            }
        }

        /// <summary>
        /// The null case must stay first: FirstOrDefault on an empty list gives null, which no
        /// typed case matches, and the default branch would then throw on ToString.
        /// </summary>
        private static string Describe(object item)
        {
            switch (item)
            {
                case null:
                    return "null";
                case Point3d p:
                    return $"({p.X:0.###}, {p.Y:0.###}, {p.Z:0.###})";
                case Line l:
                    return Describe(l.ToNurbsCurve());
                case Curve c:
                    return $"{Describe(c.PointAtStart)} to {Describe(c.PointAtEnd)}, length {c.GetLength():0.###}";
                case Box b:
                    // Corners 0 and 6 are diagonally opposite, the bottom one at minimum x and y
                    // and the top one at maximum x and y, so the two points span the box.
                    return $"box from {Describe(b.GetCorners()[0])} to {Describe(b.GetCorners()[6])}";
                case Surface s:
                    return $"surface from {Describe(s.PointAt(0, 0))} to {Describe(s.PointAt(1, 1))}";
                default:
                    return item.ToString();
            }
        }
    }
}
