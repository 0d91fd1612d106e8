/*
 * Tests the task classes end to end against the stubs. Each test activates a class from the
 * WinStoreTasks assembly by reflection and either runs it with a HostTaskInstance or sends it a
 * message through an AppServiceConnection. Each test then checks the stored configuration, the run
 * counters or the captured console output. The constructor resets the shared process state before
 * every test, because xUnit builds a new instance per test; that state is the configuration
 * container, the device environment variables and Console.Out.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Windows.ApplicationModel.AppService;
using Windows.ApplicationModel.Background;
using Windows.Foundation.Collections;
using Windows.Storage;
using WinStore.Core.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinStoreTasks.Tests
{
    // Each test activates the task classes by name, as the host (example/) does, on a device whose
    // Store configuration is new, and reads what the tasks logged.
    public sealed class TaskTests
    {
        /// <summary>
        /// Captures every Log line of the test, since the Log stub writes to the console.
        /// </summary>
        readonly StringWriter _output = new StringWriter();

        public TaskTests()
        {
            // Without this clearing, a timestamp left by an earlier test would make MO discovery
            // skip within its one-day window, and a stored Oemid would make unforced OEM discovery
            // skip.
            ApplicationData.Current.LocalSettings.CreateContainer("StoreConfiguration", ApplicationDataCreateDisposition.Always).Values.Clear();
            Environment.SetEnvironmentVariable("STORE_SIM_OPERATOR", "310260");
            Environment.SetEnvironmentVariable("STORE_OEMID", "Contoso");
            Environment.SetEnvironmentVariable("STORE_SCMID", "ContosoSCM");
            // Console.Out is global, so each test installs its own writer; since tests run one at
            // a time, their outputs stay apart.
            Console.SetOut(_output);
        }

        private static IBackgroundTask Activate(string className)
        {
            // Passing true makes GetType throw when the class is absent, so a renamed task class
            // fails the test instead of giving a null reference.
            return (IBackgroundTask)Activator.CreateInstance(Assembly.Load("WinStoreTasks").GetType("WinStoreTasks." + className, true));
        }

        private static Task Run(string className)
        {
            // Null trigger details mean the task is offered no app service connection.
            var instance = new HostTaskInstance(className, null);
            Activate(className).Run(instance);
            // This ends only when the task completes its deferral; a task that never does would
            // leave the awaiting test hanging.
            return instance.Completion;
        }

        private static async Task<AppServiceResponse> Send(ValueSet message, string serviceName = "microsoft-storeconfig")
        {
            var connection = new AppServiceConnection();
            // The task must subscribe to RequestReceived during Run, before SendMessageAsync,
            // because the stub connection answers Failure at once when no handler is subscribed.
            Activate("StoreConfigurationTask2").Run(new HostTaskInstance("StoreConfigurationTask2", new AppServiceTriggerDetails { Name = serviceName, AppServiceConnection = connection }));
            return await connection.SendMessageAsync(message);
        }

        [Theory]
        [InlineData("MODiscoveryTask2")]
        [InlineData("UICCPinLockStateChangeHandler")]
        public async Task Discovery_takes_the_SIM_operator(string className)
        {
            await Run(className);
            // Both the plain MO discovery task and the SIM lock handler must store the operator
            // given by STORE_SIM_OPERATOR.
            Assert.Equal("310260", StoreConfiguration.Moid);
        }

        [Fact]
        public async Task OEMDiscoveryTask2_takes_the_device_ids_and_promotes_the_preinstalled_apps()
        {
            await Run("OEMDiscoveryTask2");
            Assert.Equal(("Contoso", "ContosoSCM"), (StoreConfiguration.Oemid, StoreConfiguration.Scmid));
            Assert.Contains("Promoted the preinstalled apps of OEMID=Contoso", _output.ToString());
        }

        [Fact]
        public async Task StoreConfigurationTask2_answers_GetConfiguration()
        {
            // Runs MO discovery through the service first; the container was cleared, so otherwise
            // there would be no MOID to report.
            await Send(new ValueSet { { "Command", "MODiscovery" } });
            var response = await Send(new ValueSet { { "Command", "GetConfiguration" } });
            Assert.Equal(AppServiceResponseStatus.Success, response.Status);
            Assert.Equal(9, response.Message.Count);
            Assert.Equal("310260", response.Message["MOID"]);
        }

        [Theory]
        [InlineData("PreInstallRegisterTask2", "Registered the preinstalled apps")]
        [InlineData("StoreUpdateTask2", "Background install ran[\\s\\S]*Content cache ran[\\s\\S]*Checked for updates")]
        [InlineData("TileUpdateTask2", "Updated the live tiles")]
        public async Task Task_does_its_work(string className, string log)
        {
            await Run(className);
            Assert.Matches(log, _output.ToString());
        }

        [Fact]
        public async Task Test_hooks_run_the_same_work()
        {
            // Awaiting the hook's IAsyncAction goes through the stub GetAwaiter, so the hook must
            // return one made by AsAsyncAction.
            await ((IMODiscoveryTaskClass)Activate("MODiscoveryTask2")).RunTestHook(new HostTaskInstance("MODiscoveryTask2", null));
            var configuration = await ((IStoreConfigurationTaskClass)Activate("StoreConfigurationTask2")).HandleCommandTestHook("GetConfiguration");
            Assert.Equal("310260", configuration["MOID"]);
        }

        [Fact]
        public async Task StoreConfigurationTask2_answers_UnknownCommand_and_serves_only_its_own_name()
        {
            // A command that matches none is echoed back under UnknownCommand.
            Assert.Equal("Foo", (await Send(new ValueSet { { "Command", "Foo" } })).Message["UnknownCommand"]);
            // A message with no Command key still gets an UnknownCommand entry, with a null value.
            var response = await Send(new ValueSet());
            Assert.True(response.Message.ContainsKey("UnknownCommand"));
            Assert.Null(response.Message["UnknownCommand"]);
            // Another service name must get Failure, which the stub gives when no handler
            // subscribes or the handler completes its deferral without answering.
            Assert.Equal(AppServiceResponseStatus.Failure, (await Send(new ValueSet { { "Command", "GetConfiguration" } }, "microsoft-other")).Status);
        }

        [Fact]
        public async Task Only_forced_MO_discovery_takes_a_new_SIM_within_a_day()
        {
            // Trace: this run stores 310260 with a timestamp; the unforced second run falls within
            // a day and skips, so 23410 is ignored. The SIM lock handler then takes 23410, and the
            // MODiscovery command takes 26201, so both bypass the freshness check.
            await Run("MODiscoveryTask2");
            Environment.SetEnvironmentVariable("STORE_SIM_OPERATOR", "23410");
            await Run("MODiscoveryTask2");
            Assert.Equal("310260", StoreConfiguration.Moid);
            await Run("UICCPinLockStateChangeHandler");
            Assert.Equal("23410", StoreConfiguration.Moid);
            Environment.SetEnvironmentVariable("STORE_SIM_OPERATOR", "26201");
            await Send(new ValueSet { { "Command", "MODiscovery" } });
            Assert.Equal("26201", StoreConfiguration.Moid);
        }

        [Fact]
        public async Task Each_discovery_task_counts_only_its_own_runs()
        {
            // The counts are read first and compared as deltas, since earlier runs in the process
            // may already have raised them.
            long mo = TaskSettings2.MODiscoveryTaskRunCount, oem = TaskSettings2.OEMDiscoveryTaskRunCount;
            await Run("MODiscoveryTask2");
            Assert.Equal((mo + 1, oem), (TaskSettings2.MODiscoveryTaskRunCount, TaskSettings2.OEMDiscoveryTaskRunCount));
            await Run("OEMDiscoveryTask2");
            Assert.Equal((mo + 1, oem + 1), (TaskSettings2.MODiscoveryTaskRunCount, TaskSettings2.OEMDiscoveryTaskRunCount));
        }

        [Theory]
        [InlineData("MODiscoveryTask2", "MODiscovery")]
        [InlineData("OEMDiscoveryTask2", "OEMDiscovery")]
        [InlineData("PreInstallRegisterTask2", "PreInstallRegisterTask2")]
        [InlineData("StoreConfigurationTask2", "StoreConfiguration")]
        [InlineData("StoreUpdateTask2", "StoreUpdateTask2")]
        [InlineData("TileUpdateTask2", "TileUpdate")]
        [InlineData("UICCPinLockStateChangeHandler", "UICCPinLockStateChange")]
        public void Cancelling_a_task_records_its_name_and_the_reason(string className, string taskName)
        {
            var instance = new HostTaskInstance(className, null);
            // Run is not awaited; the cancel comes as soon as Run returns, so the class must have
            // subscribed to Canceled by then.
            Activate(className).Run(instance);
            instance.Cancel(BackgroundTaskCancellationReason.Terminating);
            // The expected line comes from the telemetry stub's Task and Details fields. The task
            // name checked is the one each class reports, which can differ from its class name:
            // MODiscoveryTask2 reports MODiscovery.
            Assert.Contains("Task=" + taskName + " Details=Terminating", _output.ToString());
        }
    }
}
