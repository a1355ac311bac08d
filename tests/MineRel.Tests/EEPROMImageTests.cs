/*
 * Tests the default EEPROM image that ToolBoxModel builds and how E2PROMManager behaves when it
 * has no connection. The image is an int array in which -1 marks bytes without a default, so only
 * the named offsets carry real values.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace MineRel.Tests
{
    public class EEPROMImageTests
    {
        [Fact]
        public void InitialiseImageHoldsTheNamedDefaultsAndSkipsTheRest()
        {
            // The image is read the way ExecE2PROMFormat reads it; the model's constructor needs
            // the registry and is not involved.
            var model = (ToolBoxModel)FormatterServices.GetUninitializedObject(typeof(ToolBoxModel));
            var image = (int[])typeof(ToolBoxModel).GetMethod("GetDefaultEEPROMResource", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(model, null);

            Assert.Equal(4096, image.Length);
            Assert.Equal(0x04, image[E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET]);
            Assert.Equal(new[] { 192, 168, 100, 1 }, image.Skip((int)E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET).Take(4));
            // The buzzer frequency takes two bytes, low byte first: 2700 is 0x0A8C, so the image
            // holds 0x8C and then 0x0A.
            Assert.Equal(2700, image[E2PROMConstants.SET_BUZZER_FREQ_OFFSET] | image[E2PROMConstants.SET_BUZZER_FREQ_OFFSET + 1] << 8);
            Assert.Equal(new ALVERO010Model().GSensorSensitiveDefault, image[E2PROMConstants.G_SENSOR_CLICK_OFFSET]);
            // -1 here means the serial bytes have no default, not that the serial is 0xFF.
            Assert.Equal(-1, image[E2PROMConstants.PRODUCT_SERIAL_OFFSET]);
            // Exactly 45 entries are non-negative, so any new default changes this count.
            Assert.Equal(45, image.Count(x => x >= 0));
        }

        [Fact]
        public void AFailedFirstPageLoadReachesTheCaller()
        {
            // No connection to read through, so the page load fails.
            var manager = new E2PROMManager(null);
            // With a null connection, Read and Write both let the failed page load's exception
            // through instead of returning a status.
            Assert.ThrowsAny<System.Exception>(() => manager.Read(E2PROMConstants.PRODUCT_SERIAL_OFFSET, 4, new byte[4]));
            Assert.ThrowsAny<System.Exception>(() => manager.Write(E2PROMConstants.PRODUCT_SERIAL_OFFSET, 4, new byte[4]));
        }
    }
}
