/*
 * Builds two lookup tables between device keys and COM port names. It queries WMI for Plug and
 * Play devices with a fixed setup-class GUID and takes an address from each device ID. It then
 * reads that address's stored name from the registry and keeps only names starting with ALVERO-.
 * One shared instance is made lazily, and its constructor runs Scan, so the first read of any
 * static property triggers a full scan. CheckAlive uses the resulting table to test whether a
 * key's port can be opened.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Management;
using System.IO.Ports;
using System.Text;
using MineRel;

namespace MineRel
{
    /// <summary>
    /// BluetoothDevices
    /// </summary>
    class BluetoothDevices
    {
        /// <summary>
        /// Singlton Value:BluetoothDevices
        /// </summary>
        static BluetoothDevices theBluetoothDevices = null;

        /// <summary>
        /// Bluetooth2Com
        /// </summary>
        public static Dictionary<string, string> Bluetooth2Com
        {
            // The live dictionary is returned, so a later Scan clears and refills the very object
            // a caller already holds.
            get { return TheBluetoothDevices.bluetooth2com; }
        }

        /// <summary>
        /// Com2Bluetooth
        /// </summary>
        public static Dictionary<string, string> Com2Bluetooth
        {
            get { return TheBluetoothDevices.com2bluetooth; }
        }

        /// <summary>
        /// BluetoothDevices
        /// </summary>
        public static BluetoothDevices TheBluetoothDevices
        {
            get
            {
                // The first access builds the instance and scans once; later accesses reuse it and
                // do not rescan unless Scan is called again.
                if (theBluetoothDevices == null)
                {
                    theBluetoothDevices = new BluetoothDevices();
                }

                return theBluetoothDevices;
            }
        }

        /// <summary>
        /// Bluetooth Key
        /// </summary>
        private Dictionary<string, string> bluetooth2com = new Dictionary<string, string>();

        /// <summary>
        /// Value
        /// </summary>
        private Dictionary<string, string> com2bluetooth = new Dictionary<string, string>();

        /// <summary>
        /// Private Constructor
        /// </summary>
        private BluetoothDevices()
        {
            Scan();
        }

        #region Method

        /// <summary>
        /// Scan
        /// </summary>
        public void Scan()
        {
            // Both maps are emptied first, so after a rescan only devices found again remain.
            bluetooth2com.Clear();
            com2bluetooth.Clear();

            // Takes the first COMn in the device's display name, e.g. "... (COM7)" gives COM7;
            // with no match, Value is an empty string and that is what gets mapped.
            Regex com = new Regex(@"(COM\d+)");
            // Only devices whose registry name starts with ALVERO- are kept. The greedy .* makes
            // the key the text after the last underscore, e.g. ALVERO-X_A_42 gives 42.
            Regex comBT = new Regex(@"^ALVERO-.*_(.*)$");

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    string name = obj["Name"] as string;
                    string classGuid = obj["ClassGuid"] as string;
                    string deviceId = obj["DeviceID"] as string;

                    // InvariantCulture comparison is case-sensitive, so the reported GUID must
                    // match the literal's letter case exactly.
                    if ((classGuid != null) && (deviceId != null) && string.Equals(classGuid, "{4d36e978-e325-11ce-bfc1-08002be10318}", StringComparison.InvariantCulture))
                    {
                        string[] split = deviceId.Split('&');
                        // Device IDs with fewer than five '&' segments are skipped, since the
                        // address is read from the fifth.
                        if (split.Length > 4)
                        {
                            string btAddress = split[4];
                            string[] btSplit = btAddress.Split('_');
                            // The address is the fifth segment up to its first underscore, e.g.
                            // a&b&c&d&00AB12_C1 gives 00AB12.
                            string btAddress2 = btSplit[0];

                            string comString = com.Match(name).Value;
                            string bluetoothName = "";
                            // A segment that is not hex makes Convert throw, which ends the whole
                            // scan. A zero address skips the registry lookup, so the name stays
                            // empty, the pattern fails and the device is dropped.
                            if (Convert.ToUInt64(btAddress2, 16) > 0)
                            {
                                bluetoothName = GetBluetoothRegistryName(btAddress2);
                            }

                            Match m = comBT.Match(bluetoothName);
                            string key = null;

                            if (m.Success)
                            {
                                key = m.Groups[1].ToString();
                            }

                            if (key != null)
                            {
                                // When two devices yield the same key, the later one wins in
                                // bluetooth2com, but com2bluetooth still keeps the earlier port
                                // pointing at that key.
                                bluetooth2com[key] = comString;
                                com2bluetooth[comString] = key;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// GetBluetoothRegistryName
        /// </summary>
        /// <param name="bluetoothAddress"></param>
        /// <returns></returns>
        private string GetBluetoothRegistryName(string bluetoothAddress)
        {
            string ret = "";

            // Reg location where all BlueTooth devices can be found
            string keyName = @"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices";

            // Construct the subkey for this particular device
            string combinedRegKey = string.Format(@"{0}\{1}", keyName, bluetoothAddress);
            // OpenSubKey gives null for an unknown address, and the method then returns an empty
            // name.
            using (RegistryKey testKey = Registry.LocalMachine.OpenSubKey(combinedRegKey))
            {
                if (testKey != null)
                {
                    Byte[] rawName = testKey.GetValue("Name") as byte[];
                    if (rawName != null)
                    {
                        // The Name value is a raw byte array; it is read as ASCII and the trailing
                        // NUL padding is trimmed on return.
                        ret = Encoding.ASCII.GetString(rawName);
                    }
                }
            }

            return ret.TrimEnd('\0');
        }

        #endregion Method

        /// <summary>
        /// Check Alive
        /// </summary>
        /// <returns></returns>
        public static bool CheckAlive(string serial)
        {
            try
            {
                ALVEROLogManager.WriteLogDebug("CheckConnect;  Bluetooth >> OpenCom (" + serial + ")");
                // An unknown key throws KeyNotFoundException here, which the catch turns into
                // false like any open failure.
                SerialPort serialPort = new SerialPort(Bluetooth2Com[serial]);
                // Only opening and closing is tested; success means the port could be opened at
                // that moment.
                serialPort.Open(); serialPort.Close();

                ALVEROLogManager.WriteLogDebug("CheckConnect;  Bluetooth >> Alive (" + serial + ")");
                return true;
            }
            catch (System.Exception e)
            {
                ALVEROLogManager.WriteLogDebug("CheckConnect;  Bluetooth >> Lost (" + serial + ")");
                ALVEROLogManager.WriteLogDebug(e.ToString());
                return false;
            }
        }
    }
}
