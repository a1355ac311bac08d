/*
 * Tests how ALVERO010Inifile checks a G-sensor settings file, how ALVERO010Model checks the file
 * name it saves under, and the model's default sensitivity. ValidSettings fills every field with
 * an in-range value. Each case then changes one field and expects Verify to fail.
 */
using System.Runtime.Serialization;
using MineRel.Manager;
using Xunit;

namespace MineRel.Tests
{
    public class GSensorSettingsTests
    {
        // The constructor reads the file through kernel32; Verify works on the values alone.
        private static ALVERO010Inifile ValidSettings()
        {
            // GetUninitializedObject runs no constructor and no field initializer, so only the
            // fields set below hold values; every other field keeps its type default.
            var ini = (ALVERO010Inifile)FormatterServices.GetUninitializedObject(typeof(ALVERO010Inifile));
            ini.WakeUpSettingsHPF = 1;
            ini.WakeUpSettingsHPFFreq = 3;
            ini.WakeUpSettingsSensitivity = 100;
            ini.MeasurementSettingsResolution = 2;
            ini.MeasurementSettingsHPF = 0;
            ini.MeasurementSettingsHPFFreq = 0;
            ini.MeasurementSettingsMeasurementFreq = 9;
            ini.FileInformationFileName = "gsensor";
            ini.FileInformationVersion = "1.0";
            return ini;
        }

        [Fact]
        public void SettingsFileIsAcceptedOnlyWithEveryValueInRange()
        {
            Assert.True(ValidSettings().Verify(ALVERO010Model.STATE.CONNECTED));
            // The same values fail when the state is IDLE, so Verify also depends on the state it
            // is given.
            Assert.False(ValidSettings().Verify(ALVERO010Model.STATE.IDLE));

            var outOfRange = ValidSettings();
            outOfRange.WakeUpSettingsSensitivity = 101;
            Assert.False(outOfRange.Verify(ALVERO010Model.STATE.CONNECTED));

            var missingKey = ValidSettings();
            // -1 stands for a key that is absent from the file, and it fails the same way a value
            // out of range does.
            missingKey.MeasurementSettingsMeasurementFreq = -1;
            Assert.False(missingKey.Verify(ALVERO010Model.STATE.CONNECTED));

            var noVersion = ValidSettings();
            noVersion.FileInformationVersion = "";
            // An empty version string is enough to reject an otherwise valid file.
            Assert.False(noVersion.Verify(ALVERO010Model.STATE.CONNECTED));
        }

        [Fact]
        public void SettingsFileNameMustBePlainAscii()
        {
            var model = new ALVERO010Model { InifileState = ALVERO010Model.INIFILE_STATE.WRITE };
            model.InifileSaveFilePath = "gsensor_01.ini";
            Assert.True(model.InifileNameCheck());
            model.InifileSaveFilePath = "gsensor=01.ini";
            Assert.False(model.InifileNameCheck());
            // Non-ASCII characters fail just as "=" does, while letters, digits and an underscore
            // pass.
            model.InifileSaveFilePath = "gセンサー.ini";
            Assert.False(model.InifileNameCheck());
        }

        [Fact]
        public void DefaultSensitivityIsKeptOnTheUnitScale()
        {
            // 95 % (App.config and the built-in default) is 0x7F - 95 * 126 / 100 on the unit.
            Assert.Equal((byte)7, new ALVERO010Model().GSensorSensitiveDefault);
        }
    }
}
