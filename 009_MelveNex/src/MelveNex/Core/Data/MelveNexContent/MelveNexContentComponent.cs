using UnityEngine;

namespace MelveNex.Core.Data.MelveNexContent
{
    /// <summary>
    /// Attaches a content to its GameObject so scene objects can be traced back to it.
    /// </summary>
    [DisallowMultipleComponent]
    public class MelveNexContentComponent : MonoBehaviour
    {
        public MelveNexContentBase Content;

        private void Update()
        {
            Content?.RunUpdateActions();
        }
    }
}
