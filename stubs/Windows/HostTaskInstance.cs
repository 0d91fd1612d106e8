// Stand-in for the host, Windows: the task instance it hands to a background task it activates.
// It can be cancelled with a reason, and its Completion ends when the task completes its deferral.
using System.Threading.Tasks;

namespace Windows.ApplicationModel.Background
{
    public sealed class HostTaskInstance : IBackgroundTaskInstance
    {
        readonly TaskCompletionSource _completion = new TaskCompletionSource();

        public HostTaskInstance(string name, object triggerDetails)
        {
            Task = new BackgroundTaskRegistration { Name = name };
            TriggerDetails = triggerDetails;
        }

        public event BackgroundTaskCanceledEventHandler Canceled;

        public uint SuspendedCount { get; }

        public BackgroundTaskRegistration Task { get; }

        public object TriggerDetails { get; }

        public System.Threading.Tasks.Task Completion => _completion.Task;

        public BackgroundTaskDeferral GetDeferral()
        {
            return new BackgroundTaskDeferral(() => _completion.TrySetResult());
        }

        public void Cancel(BackgroundTaskCancellationReason reason)
        {
            Canceled?.Invoke(this, reason);
        }
    }
}
