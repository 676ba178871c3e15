using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace HullLatticeEmbed
{
    public class HullLatticeEmbedInfo : GH_AssemblyInfo
    {
        public override string Name => "HullLatticeEmbed";

        //Return a 24x24 pixel bitmap to represent this GHA library.
        public override Bitmap Icon => null;

        //Return a short string describing the purpose of this GHA library.
        public override string Description => "";

        /// <summary>
        /// Grasshopper identifies this plug-in library by its Id, so the value has to stay the same
        /// for saved definitions to keep finding it.
        /// </summary>
        public override Guid Id => new Guid("EA17DE24-921D-44F0-A30D-FD1BD1C1A358");

        //Return a string identifying you or your company.
        public override string AuthorName => "";

        //Return a string representing your preferred contact details.
        public override string AuthorContact => "";
    }
}
