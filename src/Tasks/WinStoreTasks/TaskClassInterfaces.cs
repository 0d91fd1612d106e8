/*
 * Declares the test hooks that a task class can expose. Each RunTestHook takes the task instance
 * and returns an IAsyncAction that a caller can await. The store-configuration hooks let a caller
 * hand in one app service request or a single command string and get the answer as a ValueSet.
 */
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Background;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace WinStoreTasks
{
    internal interface IMODiscoveryTaskClass
    {
        IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance);
    }

    internal interface IOEMDiscoveryTaskClass
    {
        IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance);
    }

    internal interface IPreInstallRegisterTaskClass
    {
        IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance);
    }

    internal interface IStoreUpdateTaskClass
    {
        IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance);
    }

    internal interface ITileUpdateTaskClass
    {
        IAsyncAction RunTestHook(IBackgroundTaskInstance taskInstance);
    }

    internal interface IStoreConfigurationTaskClass
    {
        IAsyncAction OnRequestReceivedTestHook(AppServiceConnection sender, AppServiceRequestReceivedEventArgs args);

        /// <summary>
        /// The tests await this result and read keys such as MOID from it.
        /// </summary>
        IAsyncOperation<ValueSet> HandleCommandTestHook(string command);
    }
}
