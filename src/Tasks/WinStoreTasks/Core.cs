/*
 * Runs the discovery work that the OEM tasks ask for. Each flag set in the argument runs one step,
 * in the fixed order MO discovery, OEM discovery, then promotion of preinstalled apps, and each
 * step is awaited before the next starts. RunPreInstall stands apart and only registers the
 * preinstalled apps.
 */
using System;
using System.Threading.Tasks;
using WinStore.MODiscovery;
using WinStore.OemDiscovery;

namespace WinStoreTasks
{
    internal static class Core
    {
        /// <summary>
        /// Flags combine; for example, a value of 3 runs both discoveries but no promotion.
        /// </summary>
        [Flags]
        internal enum TasksToRun
        {
            MODiscovery = 1,
            OEMDiscovery = 2,
            PreinstalledAppPromotion = 4,
        }

        public static async Task RunOEM(TasksToRun tasksToRun)
        {
            if (tasksToRun.HasFlag(TasksToRun.MODiscovery))
            {
                // The run is counted before the await, so a discovery that throws is still
                // counted.
                TaskSettings2.MODiscoveryTaskRunCount++;
                await MODiscoveryController.EnsureFreshnessAsync(forced: false);
            }

            if (tasksToRun.HasFlag(TasksToRun.OEMDiscovery))
            {
                TaskSettings2.OEMDiscoveryTaskRunCount++;
                await OemDiscoveryController.RunAsync(forceQuery: false);
            }

            if (tasksToRun.HasFlag(TasksToRun.PreinstalledAppPromotion))
            {
                await OemDiscoveryController.PromotePreinstalledAppsAsync();
            }
        }

        public static Task RunPreInstall()
        {
            return OemDiscoveryController.RegisterPreinstalledAppsAsync();
        }
    }
}
