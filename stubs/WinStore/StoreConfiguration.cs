// Stand-in for the Store core library's configuration: the ids and download limits are kept in the
// local settings container "StoreConfiguration"; the device's family, version, architecture and
// hardware are read from this machine.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Windows.Storage;

namespace WinStore.Core.Configuration
{
    public static class StoreConfiguration
    {
        internal static IDictionary<string, object> Values => ApplicationData.Current.LocalSettings.CreateContainer("StoreConfiguration", ApplicationDataCreateDisposition.Always).Values;

        public static string Moid
        {
            get { return Get("Moid") as string; }
            set { Values["Moid"] = value; }
        }

        public static string Oemid
        {
            get { return Get("Oemid") as string; }
            set { Values["Oemid"] = value; }
        }

        public static string Scmid
        {
            get { return Get("Scmid") as string; }
            set { Values["Scmid"] = value; }
        }

        public static ulong UpdateDownloadLimit => Convert.ToUInt64(Get("UpdateDownloadLimit"));

        public static ulong AppDownloadLimit => Convert.ToUInt64(Get("AppDownloadLimit"));

        public static string DeviceFamily => Environment.OSVersion.Platform.ToString();

        public static string DeviceFamilyVersion => Environment.OSVersion.Version.ToString();

        public static string Architecture => RuntimeInformation.OSArchitecture.ToString();

        public static string Hardware => Environment.MachineName;

        private static object Get(string key)
        {
            object value;
            return Values.TryGetValue(key, out value) ? value : null;
        }
    }
}
