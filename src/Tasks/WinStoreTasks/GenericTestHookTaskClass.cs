/*
 * Three background tasks share one shape: the system calls Run, while a test can call RunTestHook
 * and await the same RunInternal through an IAsyncAction. RunInternal takes a deferral, subscribes
 * to cancellation, awaits one Core operation and then completes the deferral. The tasks differ
 * only in which Core work they start and how a cancellation is recorded. Cancellation handlers
 * only report telemetry; they do not stop the awaited work.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using WinStore.Instrumentation;
namespace WinStoreTasks
{
    sealed class MODiscoveryTask2 : IBackgroundTask, IMODiscoveryTaskClass
    {
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            // Run is async void because the background task interface returns nothing, so callers
            // cannot observe completion; RunTestHook gives tests an awaitable path to the same
            // work.
            await RunInternal(taskInstance);
        }
        public IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance)
        {
            return RunInternal(taskInstance).AsAsyncAction();
        }
        private async Task RunInternal(IBackgroundTaskInstance taskInstance)
        {
            // The deferral keeps the task alive across the await and is completed only after the
            // Core call finishes.
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            taskInstance.Canceled += this.OnCanceled;
            await Core.RunOEM(Core.TasksToRun.MODiscovery);
            deferral.Complete();
        }

        private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "MODiscovery");
        }
    }
}
namespace WinStoreTasks
{
    sealed class OEMDiscoveryTask2 : IBackgroundTask, IOEMDiscoveryTaskClass
    {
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
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            taskInstance.Canceled += this.OnCanceled;
            // Both flags are combined so one RunOEM call covers OEM discovery and preinstalled app
            // promotion together.
            await Core.RunOEM(Core.TasksToRun.OEMDiscovery | Core.TasksToRun.PreinstalledAppPromotion);
            deferral.Complete();
        }

        private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "OEMDiscovery");
        }
    }
}
namespace WinStoreTasks
{
    sealed class PreInstallRegisterTask2 : IBackgroundTask, IPreInstallRegisterTaskClass
    {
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
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            taskInstance.Canceled += this.OnCanceled;
            await Core.RunPreInstall();
            deferral.Complete();
        }

        private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            Log.LogWarning("Asked to cancel. Reason=" + reason);
            // The null-conditional chain passes a null task name when sender or its Task is null,
            // instead of throwing.
            CoreTelemetry.StoreBackgroundTask(CoreTelemetry.BackgroundTaskStage.BackgroundTaskCanceled, sender?.Task?.Name, reason.ToString());
        }
    }
}
