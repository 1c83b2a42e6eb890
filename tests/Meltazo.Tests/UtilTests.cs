/*
 * Tests the Util and XmlParserUtil helpers that read the shipped Meltazo.dat as INI, name save
 * files, split a Run-key command line, read numbers the same way under any culture and flatten
 * profile XML into a Hashtable. ShippedDataFile climbs from the test binary's folder to the one
 * that holds src/Meltazo.dat. Every temporary file or folder a test creates is removed in a
 * finally block.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using Meltazo;
using Xunit;

namespace Meltazo.Tests
{
    public class UtilTests
    {
        static string ShippedDataFile()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Climbs one parent per pass and stops only when a folder holds src/Meltazo.dat.
            while (!File.Exists(Path.Combine(dir.FullName, "src", "Meltazo.dat")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "src", "Meltazo.dat");
        }

        [Fact]
        public void ShippedDataFileNamesTheProductAsLoadProductInfoReadsIt()
        {
            string strDat = ShippedDataFile();
            // Together these lookups show that a key is found only under its own section, and that
            // a missing file yields the default instead of an error.
            Assert.Equal("FF5D627E-8012-4ECF-9F98-E587EC857AAE", Util.GetIniFileString(strDat, "Settings", "6B18CF79-E415-44AF-A908-3641FB1A314E", ""));
            Assert.Equal("BlasterXAcousticEngine", Util.GetIniFileString(strDat, "general", "softwareid", ""));
            Assert.Equal("none", Util.GetIniFileString(strDat, "General", "6B18CF79-E415-44AF-A908-3641FB1A314E", "none"));
            Assert.Equal("none", Util.GetIniFileString(strDat + ".missing", "Settings", "SoftwareID", "none"));
        }

        [Fact]
        public void SaveNameIsANewGuidFileWithTheExtension()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strFolder);
            try
            {
                // Only a path is built: a new GUID file name plus the extension inside the given
                // folder, with no file created.
                string strName = Util.GetSaveGuidFullName(strFolder, ".xml");
                Assert.Equal(strFolder, Path.GetDirectoryName(strName));
                Assert.EndsWith(".xml", strName);
                Assert.True(Guid.TryParse(Path.GetFileNameWithoutExtension(strName), out _));
                Assert.False(File.Exists(strName));
            }
            finally
            {
                Directory.Delete(strFolder, true);
            }
        }

        [Fact]
        public void RunKeyCommandLineSplitsIntoExeAndSwitch()
        {
            // The quoted exe path stays one element with its quotes removed, and the switch
            // becomes the second element.
            Assert.Equal(new[] { @"C:\Program Files\Meltazo\Meltazo.exe", "/r" }, Util.ParseCmdlineStr("\"C:\\Program Files\\Meltazo\\Meltazo.exe\" /r"));
        }

        [Fact]
        public void ProfileNumbersAreReadInvariantAndBadTextIsZero()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as its decimal separator, so "0.5" still giving 0.5f
            // shows the parsing ignores the thread culture; text that cannot be parsed, or is
            // empty, gives 0.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(0.5f, Util.ConvertStringToFloat("0.5"));
                Assert.Equal(0f, Util.ConvertStringToFloat("loud"));
                Assert.Equal(0, Util.ConvertStringToInt(""));
            }
            finally
            {
                // The culture is restored so that later tests on this thread are not affected.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ProfileXmlIsFlattenedIntoInfoAndSettingsKeys()
        {
            string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
            // Element text becomes parent_child keys and attributes become
            // section_element_attribute keys; the root element is left out of every key.
            File.WriteAllText(strFile, "<?xml version='1.0' encoding='UTF-8'?><profile><info><device_id>USB_VID_041E</device_id><version>2.0</version></info>" +
                "<settings><surround enable=\"true\" level=\"0.67\" /><color mode=\"ZetaC\" /></settings></profile>");
            try
            {
                Hashtable hash = new Hashtable();
                Assert.True(XmlParserUtil.LoadXmlFile(strFile, hash));
                Assert.Equal("USB_VID_041E", hash["info_device_id"]);
                Assert.Equal("2.0", hash["info_version"]);
                Assert.Equal("true", hash["settings_surround_enable"]);
                Assert.Equal("0.67", hash["settings_surround_level"]);
                Assert.Equal("ZetaC", hash["settings_color_mode"]);

                // Truncated XML makes LoadXmlFile return false instead of throwing.
                File.WriteAllText(strFile, "<profile><info>");
                Assert.False(XmlParserUtil.LoadXmlFile(strFile, new Hashtable()));
            }
            finally
            {
                File.Delete(strFile);
            }
        }

        [Fact]
        public void SecondProfileLoadedIntoTheTableReplacesTheFirst()
        {
            string strFirst = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
            string strSecond = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
            File.WriteAllText(strFirst, "<profile><info><profile_name>Game</profile_name></info><settings><surround enable=\"true\" /><bass enable=\"true\" /></settings></profile>");
            File.WriteAllText(strSecond, "<profile><info><profile_name>Music</profile_name></info><settings><surround enable=\"false\" /></settings></profile>");
            try
            {
                Hashtable hash = new Hashtable();
                Assert.True(XmlParserUtil.LoadXmlFile(strFirst, hash));
                Assert.True(XmlParserUtil.LoadXmlFile(strSecond, hash));
                // A count of 2 rather than 4 shows the table is cleared before each load: the
                // first file's settings_bass_enable key is gone, not merely left behind.
                Assert.Equal(2, hash.Count);
                Assert.Equal("Music", hash["info_profile_name"]);
                Assert.Equal("false", hash["settings_surround_enable"]);
            }
            finally
            {
                File.Delete(strFirst);
                File.Delete(strSecond);
            }
        }
    }
}
