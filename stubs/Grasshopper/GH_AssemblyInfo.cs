// Stand-in for Grasshopper's GH_AssemblyInfo: what a plug-in tells the host about itself.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
    }
}
