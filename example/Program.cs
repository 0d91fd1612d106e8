// Plays the host's part, as Windows does: each argument is one activation, ClassName or
// StoreConfigurationTask2:Command. The class is activated by name from the WinStoreTasks assembly and
// run with the host's task instance; a command is sent through the app service microsoft-storeconfig.
using System;
using System.Reflection;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Background;
using Windows.Foundation.Collections;

namespace WinStoreTasksHost
{
    internal static class Program
    {
        private static async Task Main(string[] args)
        {
            foreach (var arg in args)
            {
                await Activate(arg);
            }
        }

        private static async Task Activate(string arg)
        {
            // Only the first colon splits, so a command may hold colons; without one there are no
            // trigger details and nothing is sent.
            var parts = arg.Split(':', 2);
            var task = (IBackgroundTask)Activator.CreateInstance(Assembly.Load("WinStoreTasks").GetType("WinStoreTasks." + parts[0], true));
            var connection = new AppServiceConnection();
            var instance = new HostTaskInstance(parts[0], parts.Length == 2 ? new AppServiceTriggerDetails { Name = "microsoft-storeconfig", AppServiceConnection = connection } : null);
            Console.WriteLine("Activating {0}", arg);
            // Run comes first: a message sent before a handler subscribes RequestReceived gets
            // Failure.
            task.Run(instance);
            if (parts.Length == 2)
            {
                var response = await connection.SendMessageAsync(new ValueSet { { "Command", parts[1] } });
                Console.WriteLine("{0} answered {1}", parts[1], response.Status);
                foreach (var pair in response.Message)
                {
                    Console.WriteLine("  {0} = {1}", pair.Key, pair.Value);
                }
            }
            // Awaited last, so the next argument starts only after this task completes its
            // deferral.
            await instance.Completion;
        }
    }
}
