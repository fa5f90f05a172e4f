/*
 * A Unity component, at most one per GameObject, that holds the block linked to that object; only
 * SetBlock can change it.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent.Blocks
{
    [DisallowMultipleComponent]
    public class MelveNexBlockComponent : MonoBehaviour
    {
        public BaseBlock Block { get; private set; }

        public void SetBlock(BaseBlock block)
        {
            Block = block;
        }
    }
}
