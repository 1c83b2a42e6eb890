using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;

namespace Meltazo
{
    /// <summary>
    /// Debug output, ini file, registry and string helpers.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The application's registry key is this root followed by App.AppID (the same company
        /// folder as the profile folders under LocalApplicationData), under HKCU for the user's
        /// settings and under HKLM for what the installer wrote.
        /// </summary>
        public const string RegAppKeyRoot = @"Software\Creative\";

        public static void PrintDebug(string AMessage)
        {
            Trace.WriteLine(AMessage);
        }

        /// <summary>
        /// Reads a value of a Windows ini file as GetPrivateProfileString does: section and key
        /// are compared without case, the value is trimmed and loses one pair of enclosing
        /// quotes, the first match wins, and a missing file, section or key gives ADefault.
        /// </summary>
        public static string GetIniFileString(string AFile, string ASection, string AKey, string ADefault)
        {
            if (!File.Exists(AFile))
                return ADefault;
            bool bInSection = false;
            foreach (string strRawLine in File.ReadAllLines(AFile))
            {
                string strLine = strRawLine.Trim();
                if (strLine.StartsWith("["))
                {
                    int nEnd = strLine.IndexOf(']');
                    string strSection = (nEnd > 0) ? strLine.Substring(1, nEnd - 1) : strLine.Substring(1);
                    bInSection = string.Equals(strSection.Trim(), ASection, StringComparison.OrdinalIgnoreCase);
                }
                else if (bInSection && !strLine.StartsWith(";"))
                {
                    int nEqual = strLine.IndexOf('=');
                    if ((nEqual > 0) && string.Equals(strLine.Substring(0, nEqual).Trim(), AKey, StringComparison.OrdinalIgnoreCase))
                    {
                        string strValue = strLine.Substring(nEqual + 1).Trim();
                        if ((strValue.Length >= 2) && ((strValue[0] == '"' && strValue[strValue.Length - 1] == '"') ||
                            (strValue[0] == '\'' && strValue[strValue.Length - 1] == '\'')))
                            strValue = strValue.Substring(1, strValue.Length - 2);
                        return strValue;
                    }
                }
            }
            return ADefault;
        }

        /// <summary>
        /// The file name of the program (e.g. "Meltazo"), whichever host started it.
        /// </summary>
        public static string GetAppExeNameWithoutExt()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            string strPath = (entry != null) ? entry.Location : Environment.ProcessPath;
            return Path.GetFileNameWithoutExtension(strPath);
        }

        /// <summary>
        /// Splits a command line into its arguments: blanks separate them, double quotes group
        /// blanks into one argument and are dropped. For example "\"C:\\A B\\Meltazo.exe\" /r" gives
        /// the exe path and "/r".
        /// </summary>
        public static string[] ParseCmdlineStr(string ACmdLine)
        {
            List<string> args = new List<string>();
            StringBuilder arg = new StringBuilder();
            bool bInQuotes = false;
            bool bHasArg = false;
            foreach (char c in ACmdLine ?? "")
            {
                if (c == '"')
                {
                    bInQuotes = !bInQuotes;
                    bHasArg = true;
                }
                else if (char.IsWhiteSpace(c) && !bInQuotes)
                {
                    if (bHasArg)
                        args.Add(arg.ToString());
                    arg.Clear();
                    bHasArg = false;
                }
                else
                {
                    arg.Append(c);
                    bHasArg = true;
                }
            }
            if (bHasArg)
                args.Add(arg.ToString());
            return args.ToArray();
        }

        /// <summary>
        /// A full name in AFolder, made of a new GUID and AExt, that no file has yet.
        /// </summary>
        public static string GetSaveGuidFullName(string AFolder, string AExt)
        {
            string strFullName;
            do
            {
                strFullName = Path.Combine(AFolder, Guid.NewGuid().ToString() + AExt);
            }
            while (File.Exists(strFullName));
            return strFullName;
        }

        /// <summary>
        /// Reads the number as the profiles write it (invariant culture); text that is not a
        /// number gives 0.
        /// </summary>
        public static float ConvertStringToFloat(string AValue)
        {
            float fValue;
            if (float.TryParse(AValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
                return fValue;
            return 0;
        }

        public static int ConvertStringToInt(string AValue)
        {
            int nValue;
            if (int.TryParse(AValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue))
                return nValue;
            return 0;
        }

        /// <summary>
        /// The UTF-16 text of a fixed buffer, up to its first zero.
        /// </summary>
        public static string ConvertToUnicodeString(ushort[] ABuffer)
        {
            StringBuilder text = new StringBuilder();
            if (ABuffer != null)
            {
                foreach (ushort c in ABuffer)
                {
                    if (c == 0)
                        break;
                    text.Append((char)c);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// A string value under HKEY_LOCAL_MACHINE, or "" when the key or value is absent (and off
        /// Windows).
        /// </summary>
        public static string GetHKLMRegistryKey(string ASubKey, string AValueName)
        {
            if (!OperatingSystem.IsWindows())
                return "";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ASubKey))
            {
                object value = (key != null) ? key.GetValue(AValueName) : null;
                return (value != null) ? value.ToString() : "";
            }
        }

        /// <summary>
        /// The version the installer recorded under the application's HKLM key, "" when the
        /// application is not installed.
        /// </summary>
        public static string GetSoftwareInstalledVersion(string AAppID)
        {
            return GetHKLMRegistryKey(RegAppKeyRoot + AAppID, "Version");
        }
    }
}
