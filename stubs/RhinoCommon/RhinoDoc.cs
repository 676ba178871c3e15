// Stand-in for RhinoCommon's Rhino.RhinoDoc: the document open in Rhino, with its model tolerance.
namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();

        public double ModelAbsoluteTolerance => 0.001;
    }
}
