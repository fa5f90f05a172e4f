/*
 * Groups GemPy input (data points and surfaces keyed by string) with output (raw mesh bytes).
 */
using System.Collections.Generic;

namespace MelveNex.Core.Data.GemPy
{
    public class GemPyInput
    {
        public List<GemPyDataPoint> DataPoints;
        public Dictionary<string, Surface> Surfaces;
    }

    public class GemPyOutput
    {
        public byte[] RexMeshData;
    }

    public class GemPyModel
    {
        public GemPyInput gemPyInput;
        public GemPyOutput gemPyOutput;
    }
}
