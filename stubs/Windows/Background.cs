// Stand-in for the Windows Runtime's Windows.ApplicationModel.Background: what a background task
// is handed by Windows when it is activated.
using System;

namespace Windows.ApplicationModel.Background
{
    public interface IBackgroundTask
    {
        void Run(IBackgroundTaskInstance taskInstance);
    }

    public interface IBackgroundTaskInstance
    {
        event BackgroundTaskCanceledEventHandler Canceled;

        uint SuspendedCount { get; }

        BackgroundTaskRegistration Task { get; }

        object TriggerDetails { get; }

        BackgroundTaskDeferral GetDeferral();
    }

    public delegate void BackgroundTaskCanceledEventHandler(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason);

    /// <summary>
    /// Windows defines more reasons than these two, such as LoggingOff, Uninstall and
    /// ExecutionTimeExceeded.
    /// </summary>
    public enum BackgroundTaskCancellationReason
    {
        Abort,
        Terminating,
    }

    public sealed class BackgroundTaskRegistration
    {
        public string Name { get; internal init; }
    }

    public sealed class BackgroundTaskDeferral
    {
        readonly Action _complete;

        internal BackgroundTaskDeferral(Action complete)
        {
            _complete = complete;
        }

        public void Complete()
        {
            _complete();
        }
    }
}
