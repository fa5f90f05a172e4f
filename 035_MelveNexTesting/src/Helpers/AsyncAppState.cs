using System.Threading.Tasks;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.AppState;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.UI.Settings;

namespace MelveNex.Testing.Helpers
{
    /// <summary>
    /// Read-only views of app state used to decide when a test may act or verify.
    /// </summary>
    public static class AsyncAppState
    {
        public static bool IsLoading => OtherVolatileState.IsLoading; 

        public static bool IsRefreshingMetaData => SyncingState.RefreshingMetaData;

        public static bool IsTransitioningAnyElement => OtherVolatileState.AnyElementIsTransitioning; 

        /// <summary>
        /// Check if loading, syncing with the cloud, or a UI element is being transitioned.
        /// <para> Any of these operations should be reason to wait until it is done before taking actions or verification steps. </para>
        /// </summary>
        public static bool IsAnyAsyncChangeInProgress => IsLoading || IsRefreshingMetaData || IsTransitioningAnyElement;

        public static async Task WaitForAllTransitions()
        {            
            // Throws WaitedTooLongException if any element is still transitioning after 240
            // frames.
            await Async.WaitUntilTrue(() => IsTransitioningAnyElement == false, 240);
        }

        /// <summary>
        /// Can take up to 1200 frames if Loading stays true during this wait.
        /// </summary>
        public static async Task WaitUntilNothingIsLoading()
        {
            await Async.WaitUntilTrue(() => IsLoading == false, 1200);
        }

        /// <summary>
        /// Wait until no operation is in progress for n frames.
        /// <para>Loading, syncing and UI element transitions are considered asynchronous changes. </para>
        /// </summary>
        public static async Task<int> WaitUntilNoAsyncChangeInProgressForNConsecutiveFrames(int n = 5, int maxCycles = 10, int maxFramesToWait = 360)
        {
            int cycleCount = 0;
            int consecutiveFramesWithoutAnythingHappening = 0;

            int totalFramesWaited = 0;

            while (consecutiveFramesWithoutAnythingHappening < n)
            {
                if (IsAnyAsyncChangeInProgress)
                {
                    // Any busy frame resets the idle streak, so the n frames must be strictly
                    // consecutive.
                    consecutiveFramesWithoutAnythingHappening = 0;

                    // Throws once the total busy wait exceeds maxFramesToWait or the count of busy
                    // cycles exceeds maxCycles, whichever comes first.
                    if (totalFramesWaited > maxFramesToWait)
                    {
                        throw new WaitedTooLongException();
                    }

                    if(cycleCount > maxCycles)
                    {
                        throw new WaitedTooLongException();
                    }

                    try
                    {
                        // The remaining budget shrinks each cycle; with 360 frames and 300 already
                        // waited, this wait gets only 60.
                        totalFramesWaited += await Async.WaitUntilTrue(() => IsAnyAsyncChangeInProgress == false, maxFramesToWait - totalFramesWaited);
                        cycleCount += 1;
                    }
                    catch (WaitedTooLongException)
                    {
                        throw;
                    }
                }
                else
                {
                    await Task.Yield();
                    consecutiveFramesWithoutAnythingHappening++;
                }
            }
            return totalFramesWaited;
        }
    }
}
