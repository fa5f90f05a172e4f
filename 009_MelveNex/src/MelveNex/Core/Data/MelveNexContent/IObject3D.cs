/*
 * Marked obsolete, so each use raises a warning. It asks for a linked content, a Color and an
 * Object3DType, each readable and writable.
 */
using System;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    [Obsolete("Use just Object3D composed in the class")]
    public interface IObject3D
    {
        MelveNexContentBase LinkedContent { get; set; }
        Color Color { get; set; }
        Object3DType Object3DType { get; set; }
    }
}
