/*
 * Runs the periodic store maintenance in the background: background installs, then content cache
 * work, then a check for updates. Run and RunTestHook both go through RunInternal, which holds a
 * deferral until all of the steps have ended. Failures are caught and logged rather than thrown
 * out of the task.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using WinStore.ContentCache;
using WinStore.DataModel.LibraryModel;
using WinStore.DataModel.UpdateModel;
using WinStore.Instrumentation;

namespace WinStoreTasks
{
    internal sealed class StoreUpdateTask2 : IBackgroundTask, IStoreUpdateTaskClass
    {
        /// <summary>
        /// Async void is required by IBackgroundTask.Run, and the deferral inside RunInternal keeps
        /// the task alive while it awaits.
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
            // Unsubscribing first keeps a single Canceled handler if the same instance is run more
            // than once.
            taskInstance.Canceled -= OnCanceled;
            taskInstance.Canceled += OnCanceled;

            var deferral = taskInstance.GetDeferral();

            try
            {
                // An exception here skips the content cache step as well, but the update check
                // below still runs because it has its own try block.
                await BackgroundInstallController.RunBackgroundInstallV2Async();
                await ContentCacheController.RunContentCacheTaskAsync();
            }
            catch (Exception ex)
            {
                Log.LogExceptionCatch(ex, "Background StoreUpdate Task has thrown internally.");
            }

            try
            {
                await LibraryController.RunBackgroundCheckForUpdatesAsync();
            }
            catch (Exception ex)
            {
                Log.LogExceptionCatch(ex, "Background StoreUpdate Task has thrown internally.");
            }

            // Reached whether or not the steps failed, since every exception is caught above.
            deferral.Complete();
        }

        /// <summary>
        /// Cancellation is only logged and reported, and the running work is not stopped.
        /// </summary>
        private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            Log.LogWarning("Asked to cancel. Reason={0}", reason);
            CoreTelemetry.StoreBackgroundTask(CoreTelemetry.BackgroundTaskStage.Cancel, sender?.Task?.Name, reason.ToString());
        }
    }
}
