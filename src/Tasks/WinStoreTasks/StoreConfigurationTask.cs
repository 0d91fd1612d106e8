/*
 * Exposes device and store configuration to a host app through an app service connection, and runs
 * discovery refreshes on request. Run takes the task deferral and, when the trigger is the
 * "microsoft-storeconfig" app service, subscribes to incoming requests. Each request goes through
 * OnRequestReceivedInternal, which reads the "Command" string, lets HandleCommandAsync build a
 * ValueSet reply and sends it back. Both the request deferral and the deferral taken in Run are
 * completed once that reply is handled. The test hooks reach the same private logic as awaitable
 * WinRT operations.
 */
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;
using WinStore.Core.Configuration;
using WinStore.Instrumentation;
using WinStore.MODiscovery;
using WinStore.OemDiscovery;

namespace WinStoreTasks
{
    /// <summary>
    /// Holds the app service connection and the background task deferral between Run and the
    /// request handler.
    /// </summary>
    internal sealed class StoreConfigurationTask2 : IBackgroundTask, IStoreConfigurationTaskClass
    {
        AppServiceConnection _appServiceConnection;
        /// <summary>
        /// Set in Run and completed by OnRequestReceivedInternal after a request, so it is shared
        /// state between the two.
        /// </summary>
        BackgroundTaskDeferral _serviceDeferral;

        public void Run(IBackgroundTaskInstance taskInstance)
        {
            // Removing before adding keeps exactly one Canceled subscription if Run is called
            // again on the same instance.
            taskInstance.Canceled -= OnCanceled;
            taskInstance.Canceled += OnCanceled;

            // The deferral keeps the task alive after Run returns, so incoming requests can still
            // be served.
            _serviceDeferral = taskInstance.GetDeferral();
            Log.LogInformation("StoreConfigurationTask fired, Suspend Count={0}", taskInstance.SuspendedCount);

            CoreTelemetry.StoreBackgroundTask(CoreTelemetry.BackgroundTaskStage.Run, taskInstance?.Task?.Name, "Store Configuration Task suspend count " + taskInstance.SuspendedCount);

            // Setup a connection to the AppService provider
            // when triggered from host app 
            var details = taskInstance.TriggerDetails as AppServiceTriggerDetails;
            // Other triggers, or app services with another name, only get logging and telemetry,
            // and no request handler is attached.
            if (details != null && details.Name == "microsoft-storeconfig")
            {
                _appServiceConnection = details.AppServiceConnection;
                _appServiceConnection.RequestReceived += OnRequestReceived;
            }
        }

        /// <summary>
        /// An event handler must return void, so this wrapper awaits the shared logic without
        /// giving the caller anything to await.
        /// </summary>
        public async void OnRequestReceived(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
        {
            await OnRequestReceivedInternal(sender, args);
        }

        /// <summary>
        /// Returns the same work as an IAsyncAction, so a caller can await completion that the void
        /// handler hides.
        /// </summary>
        public IAsyncAction OnRequestReceivedTestHook(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
        {
            return OnRequestReceivedInternal(sender, args).AsAsyncAction();
        }

        private async Task OnRequestReceivedInternal(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args)
        {
            // The request deferral keeps the connection open while the async command and the reply
            // are still running.
            var requestDeferral = args?.GetDeferral();

            try
            {
                var request = args?.Request;
                // The command is null when the message is missing, has no "Command" key, or holds
                // a non-string value, and null falls to the default branch of HandleCommandAsync.
                var command = request?.Message?.ContainsKey("Command") == true ? request.Message["Command"] as string : null;
                ValueSet resultValue = await HandleCommandAsync(command);

                if (request != null)
                {
                    await request.SendResponseAsync(resultValue);
                }
            }
            catch (Exception ex)
            {
                // A failing command or reply is logged here, so the deferrals below are still
                // completed.
                Log.LogExceptionCatch(ex, "StoreConfigurationTask threw internally.");
            }

            requestDeferral?.Complete();
            // Completing this deferral ends the background task taken in Run once the first
            // request has been handled.
            _serviceDeferral?.Complete();
        }

        public IAsyncOperation<ValueSet> HandleCommandTestHook(string command)
        {
            return HandleCommandAsync(command).AsAsyncOperation();
        }

        /// <summary>
        /// Discovery commands return an empty ValueSet after the refresh finishes; only
        /// "GetConfiguration" fills the reply.
        /// </summary>
        private async Task<ValueSet> HandleCommandAsync(string command)
        {
            ValueSet resultValue = new ValueSet();
            switch (command)
            {
                case "MODiscovery":
                    // MO discovery is forced, while OEM discovery below passes forceQuery false.
                    await MODiscoveryController.EnsureFreshnessAsync(forced: true);
                    break;

                case "OEMDiscovery":
                    await OemDiscoveryController.RunAsync(forceQuery: false);
                    break;

                case "GetConfiguration":
                    resultValue.Add("MOID", StoreConfiguration.Moid);
                    resultValue.Add("OEMID", StoreConfiguration.Oemid);
                    resultValue.Add("SCMID", StoreConfiguration.Scmid);
                    resultValue.Add("DeviceFamily", StoreConfiguration.DeviceFamily);
                    resultValue.Add("DeviceFamilyVersion", StoreConfiguration.DeviceFamilyVersion);
                    resultValue.Add("Architecture", StoreConfiguration.Architecture);
                    resultValue.Add("Hardware", StoreConfiguration.Hardware);
                    resultValue.Add("UpdateDownloadLimit", StoreConfiguration.UpdateDownloadLimit);
                    resultValue.Add("AppDownloadLimit", StoreConfiguration.AppDownloadLimit);
                    break;

                default:
                    // Unknown commands are echoed back under "UnknownCommand", for example "Foo"
                    // replies with UnknownCommand=Foo.
                    resultValue.Add("UnknownCommand", command);
                    break;
            }
            return resultValue;
        }

        private void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            CoreTelemetry.StoreCanceledBackgroundTask(sender, reason, "StoreConfiguration");
        }
    }
}
