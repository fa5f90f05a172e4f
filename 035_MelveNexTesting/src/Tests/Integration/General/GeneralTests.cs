/*
 * Runs one scripted scenario against the live UI: log in with fixed credentials, load the first
 * project in the explorer, drive the position fields of the transform controls, then unload the
 * space. The steps call app actions and set fields directly, with short delays between them in
 * place of waiting for app state.
 */
using System.Linq;
using System.Threading.Tasks;
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI;
using MelveNex.Testing.Helpers;
using MelveNex.API.Selection;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.MelveNexRoutines.UIToolkitControlsExtensions;
using MelveNex.API.App.Routines;
using MelveNex.API.Content.Modification;
using MelveNex.UI.UIActions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using UnityEngine;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;

namespace MelveNex.Testing.Tests.Integration.General
{
    public static class GeneralTests
    {
        /// <summary>
        /// Used both as a delay in milliseconds and as the number of steps in the transform loop
        /// below.
        /// </summary>
        const int ActionDelay = 100;

        public static async Task Test2()
        {
            Debug.Log("Starting: Test2");
            
            await Login();
            Debug.Log("Logged in");
            
            var space = await LoadProject();
            Debug.Log("Loaded project");

            await ChangeTransform(space);
            Debug.Log("Changed transform");

            await Task.Delay(ActionDelay);
            await UIActionsInterface.UnloadSpace(space);
            
            // Leaves two seconds for the unload to finish before the end is logged.
            await Task.Delay(2000);
            
            Debug.Log("Finished: Test2");
        }

        static async Task ChangeTransform(MelveNexSpace melveNexSpace)
        {
            // The position field is marked focused before its text is set, so the value is applied
            // as if typed in by a user.
            UIToolkitElements.TransformControls.transformPosition.IsFocused = true;
            UIToolkitElements.TransformControls.transformPosition.SetTextFieldsFromVector3(Vector3.one * 0.1f);
            
            await Task.Delay(ActionDelay);
            
            // Arguments are passed exactly as here: null and true.
            GameObjectManipulation.ResetTransformToModifiers(null, true);
            await Task.Yield();
            
            SelectionAPI.SelectContent(melveNexSpace.Contents.StaticMeshes.FirstOrDefault());
            await Task.Delay(ActionDelay);

            // The returned task is not awaited, so the camera refocus runs while the loop below
            // changes the position.
            CameraActions.FocusSelection(true);
            
            // Moves the position one frame at a time in 100 steps of 0.01 per axis, from 0 up to
            // 0.99 on each axis.
            for (var i = 0; i < ActionDelay; i++)
            {
                UIToolkitElements.TransformControls.transformPosition.SetTextFieldsFromVector3(Vector3.one *
                    0.01f * i);

                await Task.Yield();
            }
        }

        static async Task<MelveNexSpace> LoadProject()
        {
            InputSimulation.ClickButton(UIToolkitElements.OpenExplorerButton.Button);

            const int index = 0;
            // Index 0 picks the first project in the explorer list, whichever project that is.
            UIToolkitElements.ExplorerAvailableProjectsList.SetSelection(index);

            // The list selection above makes that project the selected space meta.
            return await UIActionsInterface.LoadSpace(Core.GlobalAppState.GlobalSelector.SelectedSpaceMeta);
        }

        static async Task Login()
        {
            await Task.Delay(ActionDelay);
            await UIActionsInterface.Login("qa-tester@company.example", "<password>");
        }
    }
}
