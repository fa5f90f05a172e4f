using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Template of a 3D object the user drags into a space: what kind it is, its colour, the
    /// content it belongs to (e.g. a geo model) and its index there (e.g. a structural element).
    /// </summary>
    public class Object3D
    {
        public Object3DType Object3DType;
        public Color Color = Color.white;
        public MelveNexContentBase LinkedContent;
        public int Index;

        public Object3D(Object3DType object3DType)
        {
            Object3DType = object3DType;
        }

        public Object3D(Object3DType object3DType, MelveNexContentBase linkedContent, int index, Color color)
        {
            Object3DType = object3DType;
            LinkedContent = linkedContent;
            Index = index;
            Color = color;
        }
    }
}
