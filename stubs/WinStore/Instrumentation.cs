// Stand-in for the Store core library's logging and telemetry: each call writes one line to standard output.
using System;
using Windows.ApplicationModel.Background;

namespace WinStore.Instrumentation
{
    public static class Log
    {
        public static void LogVerbose(string format, params object[] args)
        {
            Write("Verbose", format, args);
        }

        public static void LogInformation(string format, params object[] args)
        {
            Write("Information", format, args);
        }

        public static void LogWarning(string format, params object[] args)
        {
            Write("Warning", format, args);
        }

        public static void LogExceptionCatch(Exception ex, string message)
        {
            Write("Error", "{0} {1}: {2}", message, ex.GetType().Name, ex.Message);
        }

        private static void Write(string level, string format, params object[] args)
        {
            Console.WriteLine("[" + level + "] " + string.Format(format, args));
        }
    }

    public static class CoreTelemetry
    {
        public enum BackgroundTaskStage
        {
            Start,
            Run,
            Cancel,
            BackgroundTaskCanceled,
        }

        public static void StoreBackgroundTask(BackgroundTaskStage stage, string taskName, string details)
        {
            Log.LogInformation("Telemetry StoreBackgroundTask Stage={0} Task={1} Details={2}", stage, taskName, details);
        }

        public static void StoreCanceledBackgroundTask(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason, string taskName)
        {
            StoreBackgroundTask(BackgroundTaskStage.BackgroundTaskCanceled, taskName, reason.ToString());
        }
    }
}
