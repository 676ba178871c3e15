// Stand-in for Grasshopper's GH_Component, its parameter managers and IGH_DataAccess: a component registers
// its parameters when it is made, and the host solves it through Solve.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item,
        list
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);

        bool SetDataList(int index, IEnumerable data);
    }

    public abstract class GH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(Inputs);
            RegisterOutputParams(Outputs);
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_InputParamManager Inputs { get; } = new GH_InputParamManager();
        public GH_OutputParamManager Outputs { get; } = new GH_OutputParamManager();

        public abstract Guid ComponentGuid { get; }

        protected virtual System.Drawing.Bitmap Icon => null;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        // One value for each input in; what SolveInstance set on each output back (null where it set nothing).
        public List<object>[] Solve(params object[] inputs)
        {
            var access = new DataAccess(inputs, Outputs.Params.Count);
            SolveInstance(access);
            return access.Outputs;
        }

        public abstract class GH_ParamManager
        {
            public List<(string Name, GH_ParamAccess Access)> Params { get; } = new List<(string Name, GH_ParamAccess Access)>();

            protected void Add(string name, GH_ParamAccess access) => Params.Add((name, access));
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            /// <summary>
            /// In this stub the nickname and description are ignored and nothing is returned.
            /// Grasshopper keeps both on the parameter and returns the new parameter's index.
            /// </summary>
            public void AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
            public void AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
            public void AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            public void AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
            public void AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
            public void AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
            public void AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
            public void AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(name, access);
        }

        private class DataAccess : IGH_DataAccess
        {
            private readonly object[] inputs;

            public DataAccess(object[] inputs, int outputCount)
            {
                this.inputs = inputs;
                Outputs = new List<object>[outputCount];
            }

            public List<object>[] Outputs { get; }

            public bool GetData<T>(int index, ref T destination)
            {
                // This stub takes only a value that already is a T. Grasshopper's GetData also
                // converts between compatible types, such as an integer into a double, so an input
                // that fails here may succeed in Grasshopper.
                if (!(inputs[index] is T value)) return false;
                destination = value;
                return true;
            }

            public bool SetDataList(int index, IEnumerable data)
            {
                Outputs[index] = data.Cast<object>().ToList();
                return true;
            }
        }
    }
}
