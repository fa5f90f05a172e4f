/*
 * When a selected item finishes being moved, its new transform is recorded as an update and pushed
 * to the server and all clients, and then the manipulated callout is refreshed. Awake hooks the
 * mixed-reality manipulation-ended list, and FirstFrame hooks one end-of-drag event chosen by
 * platform. Both paths use the same filter, which skips the push when nothing usable is selected
 * or AppConfig.GlobalPushToServer is off.
 */
using UnityEngine;

using MelveNex.AppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.TexturedMesh;
using Unity.Netcode;

using Plugins.elleLin.API;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.Modules.Multiplayer;

namespace MelveNex.API.Content.Server.State
{
    public static class StateAPISetup
    {
        public static void Awake()
        {
            MelveNexWorldInteractableActions.MixedRealityManipulationEndedActions.Add(worldInteractable =>
            {
                MelveNexContentBase lastMelveNexContent = GrabLastSelectedContent();
                
                if (lastMelveNexContent == null || !AppConfig.GlobalPushToServer)
                    return;
                
                UpdateTransformStateByDragging(lastMelveNexContent);
                BlocksServer.UpdateManipulatedCallout(worldInteractable.manipulatorTarget);
            });
        }
        

        public static void FirstFrame()
        {
            // Android, WSA and every unlisted platform use the gizmo drag-end hook, and only
            // HoloLens2 uses the elleLin manipulation-ended event, so each FirstFrame call
            // registers exactly one of the two.
            switch (AppConfig.Platform)
            {
                case Platform.Android:
                case Platform.WSA:
                default:
                    RuntimeLevelDesignModule.RegisterActionOnGizmoPostDragEndEvent(UpdateAction);
                    break;
                case Platform.HoloLens2:
                    Plugins.elleLin.API.APISetup.RegisterActionOnManipulationEndedEvent(UpdateAction);
                    break;
            }
        }

        private static void UpdateAction()
        {
            
            MelveNexContentBase lastMelveNexContent = GrabLastSelectedContent();
            
                
            if (lastMelveNexContent == null || !AppConfig.GlobalPushToServer)
                return;
                
            UpdateTransformStateByDragging(lastMelveNexContent);
            // The Awake handler passes the manipulator target of the interactable that fired, but
            // this path takes the callout target from the selection API's transform gizmo target.
            BlocksServer.UpdateManipulatedCallout(API.Selection.SelectionAPI.TransformGizmoTarget);
        }

        private static MelveNexContentBase GrabLastSelectedContent()
        {
            MelveNexContentBase lastMelveNexContent = GlobalSelector.LastSelectedMelveNexContent;
            
            if (lastMelveNexContent == null)
                return null;
                
            // Cross-section content is handled like an empty selection: a warning is logged and
            // the null return makes both callers skip the push.
            if (lastMelveNexContent is MelveNexCrossSection)
            {
                Debug.LogWarning("Cross section plane state is currently broken. Ignoring push");
                return null;
            }
                
            return lastMelveNexContent;
        }

        private static void UpdateTransformStateByDragging(MelveNexContentBase lastSelectedMelveNexContent)
        {
            Core.Data.Updates.UpdatesFactory.CreateUpdateTransformContent(lastSelectedMelveNexContent.BaseState);
            Content.Server.State.PushStateAPI.PushStateToServerAndAllClients(lastSelectedMelveNexContent.BaseState);
        }
    }
}
