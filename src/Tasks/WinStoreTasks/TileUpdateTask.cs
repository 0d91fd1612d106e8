/*
 * Refreshes the app's live tiles from a background trigger. Run and RunTestHook both go through
 * RunInternal, which holds a deferral until TileHelper finishes. An error is logged rather than
 * thrown, and a cancellation is only reported to telemetry.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using WinStore.Instrumentation;
using WinStore.LiveTileModel;

namespace WinStoreTasks
{
    internal sealed class TileUpdateTask2 : IBackgroundTask, ITileUpdateTaskClass
    {
        /// <summary>
        /// IBackgroundTask.Run must return void, and the deferral taken in RunInternal keeps the
        /// task alive through the await.
        /// </summary>
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            await RunInternal(taskInstance);
        }

        public IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance)
        {
            return RunInternal(taskInstance).AsAsyncAction();
        }

        private async Task RunInternal(IBackgroundTaskInstance taskInstance)
        {
            // Removing before adding keeps exactly one Canceled subscription on a repeated run.
            taskInstance.Canceled -= OnCanceled;
            taskInstance.Canceled += OnCanceled;

            var deferral = taskInstance.GetDeferral();

            try
            {
                await TileHelper.UpdateLiveTilesAsync();
            }
            catch (Exception ex)
            {
                Log.LogExceptionCatch(ex, "Background TileUpdate Task has thrown internally.");
            }

            // Completed after both success and a logged exception, so the system always sees the
            // task finish.
            deferral.Complete();
        }

        private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "TileUpdate");
        }
    }
}
