/*
 * Runs when a SIM pin lock state change triggers the background task, holding a deferral while it
 * logs, records start telemetry and forces a refresh through MODiscoveryController. Both Run and
 * the test hook share RunInternal.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using WinStore;
using WinStore.Instrumentation;
using WinStore.MODiscovery;
using CoreTelemetry = WinStore.Instrumentation.CoreTelemetry;

namespace WinStoreTasks
{
    /// <summary>
    /// Background task that will be triggered when SIM remove and insert, such as changing SIM.
    /// </summary>
    internal sealed class UICCPinLockStateChangeHandler : IBackgroundTask
    {
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            await this.RunInternal(taskInstance);
        }

        private async Task RunInternal(IBackgroundTaskInstance taskInstance)
        {
            // The deferral keeps the task alive across the awaits, and the finally block completes
            // it even if the refresh throws.
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            taskInstance.Canceled += this.OnCanceled;
            Log.LogVerbose("UICCPinLockStateChangeTask fired, Suspend Count={0}", taskInstance.SuspendedCount);

            CoreTelemetry.StoreBackgroundTask(CoreTelemetry.BackgroundTaskStage.Start, taskInstance?.Task?.Name, "UICC Pin Lock Task suspend count " + taskInstance?.SuspendedCount);
            try
            {
                await MODiscoveryController.EnsureFreshnessAsync(forced: true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed here, so the async void Run never sees them.
                Log.LogExceptionCatch(ex, "Failed to run UICCPinLockStateChange task");
            }
            finally
            {
                deferral?.Complete();
            }
        }

        private void OnCanceled(
            IBackgroundTaskInstance sender,
            BackgroundTaskCancellationReason reason)
        {
            // Cancellation only records telemetry and does not stop a pending refresh.
            CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "UICCPinLockStateChange");
        }

        public Windows.Foundation.IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance)
        {
            // Unlike the async void Run, this returns an awaitable action, so callers can wait for
            // completion.
            return this.RunInternal(taskInstance).AsAsyncAction();
        }
    }
}
