using System.Collections.Generic;

namespace MelveNex.Modules.TexturedMesh
{
    /// <summary>
    /// Records which vertex and cell attribute arrays changed, with their indices.
    /// </summary>
    struct MeshProperties
    {
        public bool IsVertexIdArray;
        public bool IsCellsIdArray;

        //Indices of modified Vertex attribs
        public List<int> IdxVertex;

        //Indices of modified Cell Vertex attribs
        public bool SameNumberOfGroupsForCellsAndVertex;
        public List<int> IdxCells;
    }

}
