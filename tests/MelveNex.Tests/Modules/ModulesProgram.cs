using System;
using System.Threading;
using System.Threading.Tasks;
using MelveNex.UI.UIActions;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using MelveNex.Core.GlobalAppState;
using MelveNex.Player;
using MelveNex.Tests.Start;
using UnityEngine.StandIn;

namespace MelveNex.Tests.Modules
{
    /// <summary>
    /// The started program for the module tests: awaits run on the player's frames, and a space is
    /// opened as the program opens one.
    /// </summary>
    public static class ModulesProgram
    {
        /// <summary>
        /// Connects the stand-in servers (when started) before the program starts: the program's
        /// HTTP client takes no new host once it has sent a request.
        /// </summary>
        private static void StartProgram()
        {
            _ = StandInServers.Running;
            _ = StartedProgram.MelveNexObject;
            // Awaits in the test's own calls post back to the player's frames.
            PlayerLoop.Install();
            // The start ends with the first apply of the saved settings (theme, outline mode).
            for (int i = 0; i < 600 && !GlobalSettingsState.EverApplied; i++)
            {
                Program.RunFrames(1);
                Thread.Sleep(10);
            }
        }

        /// <summary>Runs player frames until the task ends (StartedProgram.Run), then returns its result.</summary>
        public static T Run<T>(Func<Task<T>> start)
        {
            StartProgram();
            return StartedProgram.Run(start);
        }

        /// <summary>Runs the given number of player frames.</summary>
        public static void Frames(int count)
        {
            StartProgram();
            Program.RunFrames(count);
        }

        /// <summary>Runs player frames until the condition holds (20 s at most); false if it never did.</summary>
        public static bool FramesUntil(Func<bool> condition)
        {
            StartProgram();
            for (int i = 0; i < 2000 && !condition(); i++)
            {
                Program.RunFrames(1);
                Thread.Sleep(10);
            }

            return condition();
        }

        public static void Run(Func<Task> start) => Run(async () =>
        {
            await start();
            return true;
        });

        private static MelveNexSpace _space;

        /// <summary>
        /// One space for the module tests: a new space's meta data (as the explorer's add button
        /// makes it), loaded as the load-project button loads it (UIActionsInterface.LoadSpace) from the stand-in servers.
        /// </summary>
        public static MelveNexSpace Space
        {
            get
            {
                Xunit.Assert.True(StandInServers.Running);
                if (_space == null)
                {
                    var metaData = new SpaceMetaData(AvailableProjectItem.AvailableProjectItemForNewSpace());
                    _space = Run(() => UIActionsInterface.LoadSpace(metaData));
                }

                return _space;
            }
        }

        /// <summary>
        /// A new page object in the space, named as the program's 3D-object spawn names it
        /// (Object3DAPI.AddNewObject3DAndGUIAndSaveInServer); the explorer lists need the name.
        /// </summary>
        public static MelveNex.Core.Data.MelveNexContent.MelveNexObject3D NewPage(MelveNexSpace space)
        {
            var page = MelveNex.Modules.Objects3D.Objects3DInterface.NewGenericObject3D(space);
            page.Name = MelveNex.Core.PrimalRoutines.Random.GetRandomAnimalName();
            return page;
        }

        /// <summary>Path of a file in tests/MelveNex.Tests/Modules/Data.</summary>
        public static string DataFile(string name) =>
            System.IO.Path.Combine(TestData.RepositoryRoot, "tests", "MelveNex.Tests", "Modules", "Data", name);
    }
}
