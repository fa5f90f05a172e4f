/*
 * Once per frame, drains four shared queues: annotations and probes that need their UI set up, and
 * annotation and probe blocks that need their UI Toolkit inspector rebuilt. Each queue is cleared
 * right after it is processed.
 */
using MelveNex.UI.UIActions;
using MelveNex.AppState;
using UnityEngine;

namespace MelveNex.UI.UIActions.Components
{
    public class SyncAnnotationInspectorComponent : MonoBehaviour
    {
        void Update()
        {
            // The count check skips the work on frames with nothing queued. Clearing only after
            // the loop keeps the collection unchanged while it is being enumerated.
            if (Queues.AnnotationsToUpdateUI.Count != 0)
            {
                Queues.AnnotationsToUpdateUI.ForEach(UIActionsInterface.SetupAnnotationUI);
                Queues.AnnotationsToUpdateUI.Clear();
            }
            
            if (Queues.AnnotationsBlocksToUpdateInspector.Count != 0)
            {
                foreach (var block in Queues.AnnotationsBlocksToUpdateInspector)
                {
                    UIActionsInterface.SetupUIToolkitForBlock(block);
                }
                Queues.AnnotationsBlocksToUpdateInspector.Clear();
            }
            
            if (Queues.ProbesToUpdateUI.Count != 0)
            {
                Queues.ProbesToUpdateUI.ForEach(UIActionsInterface.SetupProbeUI);
                Queues.ProbesToUpdateUI.Clear();
            }

            if (Queues.ProbesBlocksToUpdateInspector.Count != 0)
            {
                foreach (var block in Queues.ProbesBlocksToUpdateInspector)
                {
                    UIActionsInterface.SetupUIToolkitForBlock(block);
                }
                Queues.ProbesBlocksToUpdateInspector.Clear();
            }
        }
    }
}
