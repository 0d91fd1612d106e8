// Stand-in for the Store core library's mobile-operator and OEM discovery, and its handling of the
// maker's preinstalled apps. The device is read from the environment: STORE_SIM_OPERATOR is the SIM's
// operator (MCC+MNC; unset: no SIM), STORE_OEMID and STORE_SCMID the ids the maker wrote on the device.
using System;
using System.Threading.Tasks;
using WinStore.Core.Configuration;
using WinStore.Instrumentation;

namespace WinStore.MODiscovery
{
    public static class MODiscoveryController
    {
        const string LAST_DISCOVERY_KEY = "MODiscoveryTime";

        public static Task EnsureFreshnessAsync(bool forced)
        {
            object last;
            if (!forced && StoreConfiguration.Values.TryGetValue(LAST_DISCOVERY_KEY, out last) && DateTimeOffset.UtcNow - (DateTimeOffset)last < TimeSpan.FromDays(1))
            {
                return Task.CompletedTask;
            }
            StoreConfiguration.Moid = Environment.GetEnvironmentVariable("STORE_SIM_OPERATOR");
            StoreConfiguration.Values[LAST_DISCOVERY_KEY] = DateTimeOffset.UtcNow;
            Log.LogInformation("MO discovery ran, MOID={0}", StoreConfiguration.Moid);
            return Task.CompletedTask;
        }
    }
}

namespace WinStore.OemDiscovery
{
    public static class OemDiscoveryController
    {
        public static Task RunAsync(bool forceQuery)
        {
            if (!forceQuery && StoreConfiguration.Oemid != null)
            {
                return Task.CompletedTask;
            }
            StoreConfiguration.Oemid = Environment.GetEnvironmentVariable("STORE_OEMID");
            StoreConfiguration.Scmid = Environment.GetEnvironmentVariable("STORE_SCMID");
            Log.LogInformation("OEM discovery ran, OEMID={0} SCMID={1}", StoreConfiguration.Oemid, StoreConfiguration.Scmid);
            return Task.CompletedTask;
        }

        public static Task PromotePreinstalledAppsAsync()
        {
            Log.LogInformation("Promoted the preinstalled apps of OEMID={0}", StoreConfiguration.Oemid);
            return Task.CompletedTask;
        }

        public static Task RegisterPreinstalledAppsAsync()
        {
            Log.LogInformation("Registered the preinstalled apps of OEMID={0}", StoreConfiguration.Oemid);
            return Task.CompletedTask;
        }
    }
}
