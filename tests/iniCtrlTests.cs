/*
 * Tests iniCtrl's default arrays and how load, save, get and set treat them, plus the raw profile
 * read and write calls. xUnit builds a new class instance per test, so each test gets a fresh
 * temporary folder, which Dispose deletes. Tests that call load before writing the file check how
 * a missing file is handled.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using static ProjectFinalApocalypse_Config.iniCtrl;

namespace ProjectFinalApocalypse_Config.Tests
{
    /// <summary>
    /// One test a job of iniCtrl, each on an INI file in a temporary folder of its own; load, save
    /// and the profile calls run through the KERNEL32.DLL stand-in of stubs/kernel32.
    /// </summary>
    public class iniCtrlTests : IDisposable
    {
        /// <summary>
        /// These constants shorten the enum-to-index casts used as keys in the tests.
        /// </summary>
        private const int SCREEN_WIDTH = (int)INI_SYSTEM_KEY_NAME.INI_KEY_SCREEN_WIDTH;
        private const int PAUSE = (int)INI_KEY_MAP_KEY_NAME.INI_KEY_PAUSE;

        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        /// <summary>
        /// This only builds a path and never creates the file.
        /// </summary>
        private string file => Path.Combine(folder, "settings.ini");

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NewAndInitializeGiveTheDefaults()
        {
            iniCtrl ini = new iniCtrl(file);
            // There are 13 system defaults and 14 key-mapping defaults; these counts also fix the
            // expected line total in the save test.
            Assert.Equal(new[] { 1280, 720, 1, 0, 0, 0, 0, 1, 100, 100, 0, 0, 0 }, ini.iSystem);
            Assert.Equal(new[] { 0, 1, 0, 0, 2, 0, 4, 5, 6, 7, 0, 9, 10, 11 }, ini.iKeyMapping);

            ini.setIniData(SCT_SYSTEM, SCREEN_WIDTH, 1920);
            ini.setIniData(SCT_KEY_MAP, PAUSE, 3);
            // initialize must overwrite values set earlier in both sections, not only fill in
            // unset ones.
            ini.initialize();
            Assert.Equal(1280, ini.getIniData(SCT_SYSTEM, SCREEN_WIDTH));
            Assert.Equal(9, ini.getIniData(SCT_KEY_MAP, PAUSE));
        }

        [Fact]
        public void LoadReadsBothSectionsAndKeepsDefaultsForWhatIsMissing()
        {
            iniCtrl ini = new iniCtrl(file);
            ini.setIniData(SCT_SYSTEM, SCREEN_WIDTH, 5);
            // The file does not exist yet, and load is still expected to reset SCREEN_WIDTH from 5
            // to the default 1280.
            ini.load();
            Assert.Equal(1280, ini.getIniData(SCT_SYSTEM, SCREEN_WIDTH));

            // This content mixes a comment line, lower and mixed-case section names, and spaces
            // around a key and its value. It also puts BGM_VOL in GAME_CONFIG, which must not
            // change the system value of 100.
            File.WriteAllText(file, "; settings\r\n[system]\r\n SCREEN_WIDTH = 1920 \r\n[GAME_CONFIG]\r\n"
                + "BGM_VOL=5\r\n[Key_Mapping]\r\nPAUSE=3\r\n");
            ini.load();
            Assert.Equal(1920, ini.getIniData(SCT_SYSTEM, SCREEN_WIDTH));
            Assert.Equal(720, ini.getIniData(SCT_SYSTEM, (int)INI_SYSTEM_KEY_NAME.INI_KEY_SCREEN_HEIGHT));
            Assert.Equal(100, ini.getIniData(SCT_SYSTEM, (int)INI_SYSTEM_KEY_NAME.INI_KEY_BGM_VOL));
            Assert.Equal(3, ini.getIniData(SCT_KEY_MAP, PAUSE));
            Assert.Equal(1, ini.getIniData(SCT_KEY_MAP, (int)INI_KEY_MAP_KEY_NAME.INI_KEY_CANCEL));

            // A non-numeric value makes load throw rather than fall back to the default.
            File.WriteAllText(file, "[SYSTEM]\nSE_VOL=loud\n");
            Assert.Throws<FormatException>(() => ini.load());
        }

        [Fact]
        public void SaveWritesEveryKeyKeepsOtherSectionsAndLoadsBack()
        {
            // This foreign section must survive both saves.
            File.WriteAllText(file, "[GAME_CONFIG]\nLEVEL=2\n");
            iniCtrl ini = new iniCtrl(file);
            ini.setIniData(SCT_SYSTEM, SCREEN_WIDTH, 1920);
            ini.save();
            ini.setIniData(SCT_KEY_MAP, PAUSE, 3);
            // The second save must update the SYSTEM section in place rather than add a duplicate.
            ini.save();

            iniCtrl again = new iniCtrl(file);
            again.load();
            Assert.Equal(ini.iSystem, again.iSystem);
            Assert.Equal(ini.iKeyMapping, again.iKeyMapping);
            string[] lines = File.ReadAllLines(file);
            // The expected count is 2 foreign lines, then a header and 13 system keys, then a
            // header and 14 key-map keys, 31 in all, so every key is written, not only the changed
            // ones.
            Assert.Equal(2 + 1 + 13 + 1 + 14, lines.Length);
            // New sections follow the existing content, written as KEY=value with no spaces.
            Assert.Equal(new[] { "[GAME_CONFIG]", "LEVEL=2", "[SYSTEM]", "SCREEN_WIDTH=1920" }, lines[..4]);
            Assert.Contains("PAUSE=3", lines);
        }

        [Fact]
        public void GetAndSetKeepSectionsApartAndIgnoreOthers()
        {
            iniCtrl ini = new iniCtrl(file);
            // GAME_CONFIG is not held in memory: set is ignored, get returns 0, and both arrays
            // stay at their defaults.
            ini.setIniData(SCT_GAME_CFG, 4, 99);
            Assert.Equal(0, ini.getIniData(SCT_GAME_CFG, 4));
            Assert.Equal(new iniCtrl(file).iSystem, ini.iSystem);
            Assert.Equal(new iniCtrl(file).iKeyMapping, ini.iKeyMapping);

            // The same index 4 reaches a separate array in each section.
            ini.setIniData(SCT_SYSTEM, 4, 40);
            ini.setIniData(SCT_KEY_MAP, 4, 44);
            Assert.Equal(40, ini.getIniData(SCT_SYSTEM, 4));
            Assert.Equal(44, ini.getIniData(SCT_KEY_MAP, 4));
        }

        [Fact]
        public void ProfileCallsReadBackWhatWasWritten()
        {
            Assert.NotEqual(0u, WritePrivateProfileString(SCT_GAME_CFG, "LEVEL", "42", file));
            StringBuilder text = new StringBuilder(16);
            // The return value is the number of characters copied, without the terminator: 2 for
            // "42".
            Assert.Equal(2u, GetPrivateProfileString(SCT_GAME_CFG, "LEVEL", "", text, 16, file));
            Assert.Equal("42", text.ToString());
            byte[] bytes = new byte[16];
            Assert.Equal(2u, GetPrivateProfileStringByByteArray(SCT_GAME_CFG, "LEVEL", "", bytes, 16, file));
            // Only the 2 reported bytes are decoded, since the rest of the buffer is not part of
            // the value.
            Assert.Equal("42", Encoding.ASCII.GetString(bytes, 0, 2));
            Assert.Equal(42u, GetPrivateProfileInt(SCT_GAME_CFG, "LEVEL", 7, file));

            // For a missing key, the integer call returns the given default of 7, and the string
            // call copies the default text.
            Assert.Equal(7u, GetPrivateProfileInt(SCT_GAME_CFG, "MISSING", 7, file));
            GetPrivateProfileString(SCT_GAME_CFG, "MISSING", "none", text, 16, file);
            Assert.Equal("none", text.ToString());
        }
    }
}
