// Stand-in for the vendor's software and firmware update package. Nothing is downloaded: a check
// compares the installed version with the newest one named in UpdateVersions.ini beside the
// executable ([Software] <software ID>=<version>, [Firmware] <firmware ID>=<version>); an ID the
// file does not name has no newer version. As the package does with its own window, a check that
// finds a newer version tells the user which one (a silent firmware check does not), and a check
// started by ActivateSoftwareUpdate also tells "up to date" and "could not check". It shows
// message boxes, so it is built into the program, not the library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Meltazo
{
    public enum UpdateCheckStatus
    {
        NoUpdateIsAvailable = 0,
        UpdateIsAvailable = 1,
        FailToCheck = 2
    }

    internal static class UpdateVersions
    {
        public static readonly TimeSpan AutoCheckInterval = TimeSpan.FromDays(1);

        /// <summary>
        /// Shows the program's string AKey, filled with AArgs, on the program's UI thread.
        /// </summary>
        public static void Tell(string AKey, params object[] AArgs)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                MeltazoUtil.ShowMessageBox(string.Format(MeltazoUtil.GetResourceString(AKey), AArgs), App.AppTitle, MessageBoxButton.OK)));
        }

        public static UpdateCheckStatus Check(string ASection, string AID, string AInstalledVersion, out string ANewest)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateVersions.ini");
            ANewest = "";
            if (string.IsNullOrEmpty(AID) || !File.Exists(file))
                return UpdateCheckStatus.FailToCheck;

            ANewest = Util.GetIniFileString(file, ASection, AID, "");
            if (ANewest == "")
                return UpdateCheckStatus.NoUpdateIsAvailable;

            // Dotted numbers compared part by part; a missing part counts as 0 ("1.2" = "1.2.0").
            string[] newParts = ANewest.Split('.');
            string[] curParts = (AInstalledVersion ?? "").Split('.');
            for (int i = 0; i < Math.Max(newParts.Length, curParts.Length); i++)
            {
                uint newPart = 0, curPart = 0;
                if (((i < newParts.Length) && !uint.TryParse(newParts[i], out newPart)) ||
                    ((i < curParts.Length) && !uint.TryParse(curParts[i], out curPart)))
                    return UpdateCheckStatus.FailToCheck;
                if (newPart != curPart)
                    return (newPart > curPart) ? UpdateCheckStatus.UpdateIsAvailable : UpdateCheckStatus.NoUpdateIsAvailable;
            }
            return UpdateCheckStatus.NoUpdateIsAvailable;
        }
    }

    public static class CTSWUpdateLibrary
    {
        /// <summary>
        /// Starts a check of the application at once, whenever the last one ran, and tells its
        /// result whatever it is.
        /// </summary>
        public static void ActivateSoftwareUpdate()
        {
            AppUpdateManager.StartCheck(TimeSpan.Zero, true);
        }
    }

    public static class AppUpdateManager
    {
        private static readonly object checkLock = new object();
        private static DateTime lastCheck = DateTime.MinValue;
        private static bool checking = false;

        /// <summary>
        /// True while a check of the application runs.
        /// </summary>
        public static bool UpdatingInProgress
        {
            get { lock (checkLock) return checking; }
        }

        /// <summary>
        /// The software ID is the one the program's data file names ([General] SoftwareID); the
        /// installed version is the running program's.
        /// </summary>
        public static UpdateCheckStatus CheckApplicationUpdate()
        {
            lock (checkLock)
            {
                checking = true;
                lastCheck = DateTime.Now;
            }
            string dat = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Util.GetAppExeNameWithoutExt() + ".dat");
            string softwareID = File.Exists(dat) ? Util.GetIniFileString(dat, "General", "SoftwareID", "") : "";
            Assembly exe = Assembly.GetEntryAssembly();
            string newest;
            UpdateCheckStatus result = UpdateVersions.Check("Software", softwareID, (exe != null) ? exe.GetName().Version.ToString() : "", out newest);
            lock (checkLock)
                checking = false;
            if (result == UpdateCheckStatus.UpdateIsAvailable)
                UpdateVersions.Tell("resStrMsgAppUpdateIsAvailable", newest);
            return result;
        }

        /// <summary>
        /// Checks in the background when no check has run for a day.
        /// </summary>
        public static void AutoCheckApplicationUpdate()
        {
            StartCheck(UpdateVersions.AutoCheckInterval, false);
        }

        /// <summary>
        /// ATellAll: tells "up to date" and "could not check" too.
        /// </summary>
        internal static void StartCheck(TimeSpan AInterval, bool ATellAll)
        {
            lock (checkLock)
            {
                if (checking || (DateTime.Now - lastCheck < AInterval))
                    return;
                checking = true;
            }
            Task.Run(() =>
            {
                UpdateCheckStatus result = CheckApplicationUpdate();
                if (ATellAll && (result != UpdateCheckStatus.UpdateIsAvailable))
                    UpdateVersions.Tell((result == UpdateCheckStatus.NoUpdateIsAvailable) ? "resStrMsgAppIsUpToDate" : "resStrMsgFailToCheckUpdate");
            });
        }
    }

    public static class FWUpdateManager
    {
        private static string firmwareID = "";
        private static string deviceName = "";
        // Kept for the package's download request, which the stand-in does not make.
        private static string serialNumber = "";
        private static readonly Dictionary<string, DateTime> lastChecks = new Dictionary<string, DateTime>();
        private static bool checking = false;

        /// <summary>
        /// True while a firmware check runs.
        /// </summary>
        public static bool UpdatingInProgress
        {
            get { return checking; }
        }

        public static void SetFirmwareID(string AFirmwareID)
        {
            firmwareID = AFirmwareID;
        }

        public static void SetDeviceName(string ADeviceName)
        {
            deviceName = ADeviceName;
        }

        public static void SetSerialNumber(string ASerialNumber)
        {
            serialNumber = ASerialNumber;
        }

        /// <summary>
        /// True when the current firmware ID has not been checked for a day.
        /// </summary>
        public static bool IsAutoCheckFirmwareUpdateNow()
        {
            DateTime last;
            return !lastChecks.TryGetValue(firmwareID, out last) || (DateTime.Now - last >= UpdateVersions.AutoCheckInterval);
        }

        public static UpdateCheckStatus CheckFirmwareUpdate(string AVersion, bool ASilent)
        {
            checking = true;
            lastChecks[firmwareID] = DateTime.Now;
            string newest;
            UpdateCheckStatus result = UpdateVersions.Check("Firmware", firmwareID, AVersion, out newest);
            checking = false;
            if ((result == UpdateCheckStatus.UpdateIsAvailable) && !ASilent)
                UpdateVersions.Tell("resStrFirmwareUpdateIsAvailable", deviceName, newest);
            return result;
        }
    }
}
