using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
namespace WinStoreTasks
{
    sealed class MODiscoveryTask2 : global::Windows.ApplicationModel.Background.IBackgroundTask, global::WinStoreTasks.IMODiscoveryTaskClass
    {
            public async void Run(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
            {
                await RunInternal(taskInstance);
            }
            public Windows.Foundation.IAsyncAction RunTestHook(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
            {
                return RunInternal(taskInstance).AsAsyncAction();
            }
            private async Task RunInternal(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
            {
                BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
                taskInstance.Canceled += this.OnCanceled;
                await Core.RunOEM(Core.TasksToRun.MODiscovery);
                deferral.Complete();
            }
       
            private void OnCanceled(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance sender, global::Windows.ApplicationModel.Background.BackgroundTaskCancellationReason reason)
            {
                global::WinStore.Instrumentation.CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "MODiscovery");
            }
    }
}
namespace WinStoreTasks
{
    sealed class OEMDiscoveryTask2 : global::Windows.ApplicationModel.Background.IBackgroundTask, global::WinStoreTasks.IOEMDiscoveryTaskClass
    {
        public async void Run(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
        {
            await RunInternal(taskInstance);
        }

        public Windows.Foundation.IAsyncAction RunTestHook(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
        {
            return RunInternal(taskInstance).AsAsyncAction();
        }

        private async Task RunInternal(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
        {
            BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            taskInstance.Canceled += this.OnCanceled;
            await Core.RunOEM(Core.TasksToRun.OEMDiscovery | Core.TasksToRun.PreinstalledAppPromotion);
            deferral.Complete();
        }

        private void OnCanceled(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance sender, global::Windows.ApplicationModel.Background.BackgroundTaskCancellationReason reason)
        {
            global::WinStore.Instrumentation.CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "OEMDiscovery");
        }
    }
}
namespace WinStoreTasks
{
    sealed class PreInstallRegisterTask2 : global::Windows.ApplicationModel.Background.IBackgroundTask, global::WinStoreTasks.IPreInstallRegisterTaskClass
    {
        public async void Run(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
        {
            await RunInternal(taskInstance);
        }

        public Windows.Foundation.IAsyncAction RunTestHook(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
        {
            return RunInternal(taskInstance).AsAsyncAction();
        }

        private async Task RunInternal(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance taskInstance)
        {
            global::Windows.ApplicationModel.Background.BackgroundTaskDeferral deferral = taskInstance.GetDeferral();
            taskInstance.Canceled += this.OnCanceled;
            await Core.RunPreInstall();
            deferral.Complete();
        }

        private void OnCanceled(global::Windows.ApplicationModel.Background.IBackgroundTaskInstance sender, global::Windows.ApplicationModel.Background.BackgroundTaskCancellationReason reason)
        {
            global::WinStore.Instrumentation.Log.LogWarning("Asked to cancel. Reason=" + reason);
            global::WinStore.Instrumentation.CoreTelemetry.StoreBackgroundTask(WinStore.Instrumentation.CoreTelemetry.BackgroundTaskStage.BackgroundTaskCanceled, sender?.Task?.Name, reason.ToString());
        }
    }
}
