/*
 * Holds the entries for devices found over USB or WiFi. A USB entry carries a serial number and,
 * when built from the model, a three-byte color. A WiFi entry adds an IP address, RSSI, host name,
 * firmware bytes and two version flags. SetStatus merges a newer entry for the same device into an
 * existing one field by field. Equals and GetHashCode compare entries by their contents.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Windows;

namespace MineRel
{
    /// <summary>
    /// Color stays null when the entry is built from a serial number alone; only the model-based
    /// constructor fills it.
    /// </summary>
    class DetectedDeviceUSB : DetectedDeviceBase
    {
        // コンストラクタ
        public DetectedDeviceUSB(string serialNo)
            : base(serialNo)
        {
        }

        /// <summary>
        /// DSTカラー
        /// </summary>
        public byte[] Color
        {
            get;
            set;
        }

        /// <summary>
        /// コンストラクタ(アプリ起動時シリアルナンバー取得用)
        /// </summary>
        /// <param name="model">ALVERO-01データモデル</param>
        public DetectedDeviceUSB(ALVERO010Model model)
            : base(model.ALVERO010Serial)
        {
            // Color is a new array in R, G, B order made from the model's DeviceColor bytes, so
            // writing to it leaves the model unchanged.
            var c = model.DeviceColor;
            Color = new byte[]
            {
                c.R,
                c.G,
                c.B
            };
        }
    }

    /// <summary>
    /// WiFi device for connect chart
    /// </summary>
    class ConnectMethodWiFi : ConnectMethodBase
    {
        public ConnectMethodWiFi()
        {
        }
    }

    /// <summary>
    /// Search window WiFi device class
    /// </summary>
    public class DetectedDeviceWiFi : DetectedDeviceBase
    {
        public System.Net.IPAddress IPAddress
        {
            get;
            private set;
        }

        /// <summary>
        /// WiFi power in RSSI format
        /// </summary>
        public int RSSI
        {
            get;
            private set;
        }

        /// <summary>
        /// DSTカラー
        /// </summary>
        public byte[] Color
        {
            get;
            set;
        }

        public byte[] FWversion
        {
            get;
            set;
        }
        public bool IsVersion_Comparison_Table
        {
            get;
            set;
        }
        public bool IsVersion_Comparison
        {
            get;
            set;
        }

        /// <summary>
        /// Host name in USE or NOT
        /// </summary>
        public bool IsUsed
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts as an empty string so HostName and the default IsUsed of false agree with the
        /// setter's rule before any assignment.
        /// </summary>
        string _HostName = "";
        /// <summary>
        /// Host name (if it is "" or same as Machine name, IsUsed=false
        /// </summary>
        public string HostName
        {
            get
            {
                return _HostName;
            }
            set
            {
                _HostName = value;
                // value must not be null, since Equals is called on it. A host name of "PC1" on a
                // machine named PC1 gives IsUsed false, and so does an empty name; any other name
                // gives true.
                if (value.Equals("") || value.Equals(System.Environment.MachineName))
                {
                    IsUsed = false;
                }
                else
                {
                    IsUsed = true;
                }
            }
        }

        /// <summary>
        /// IP address　およびキャッシュされたシリアルNo.の変更通知
        /// </summary>
        /// <param name="dev"></param>
        /// <returns>true(status not changed)</returns>
        public bool SetStatus(DetectedDeviceWiFi dev)
        {
            // result is taken before any field is copied, so it reports whether the entries
            // already matched under Equals; the steps below then give this entry dev's values.
            bool result = this.Equals(dev);

            if (this.RSSI != dev.RSSI)
            {
                this.RSSI = dev.RSSI;
            }

            // Arrays compare by reference here, so the bytes are copied whenever the two arrays
            // are different objects. CopyTo writes into this entry's existing array, which keeps
            // its identity.
            if (!this.Color.Equals(dev.Color))
            {
                dev.Color.CopyTo(this.Color, 0);
            }

            if (!this.HostName.Equals(dev.HostName))
            {
                this.HostName = dev.HostName;
            }

            // IP addresses are compared by value, so a different instance holding the same address
            // is left as it is.
            if(!object.Equals(this.IPAddress, dev.IPAddress))
            {
                this.IPAddress = dev.IPAddress;
            }

            // The serial-only constructor leaves FWversion null, so a null on either side skips
            // SequenceEqual and takes dev's array; this entry then shares that array object with
            // dev.
            if (this.FWversion == null || dev.FWversion == null || !this.FWversion.SequenceEqual(dev.FWversion))
            {
                this.FWversion = dev.FWversion;
            }
            if (!this.IsVersion_Comparison_Table.Equals(dev.IsVersion_Comparison_Table))
            {
                this.IsVersion_Comparison_Table = dev.IsVersion_Comparison_Table;
            }
            if (!this.IsVersion_Comparison.Equals(dev.IsVersion_Comparison))
            {
                this.IsVersion_Comparison = dev.IsVersion_Comparison;
            }
            return result;
        }

        /// <summary>
        /// color may hold at most three bytes, or CopyTo into the new three-byte array throws; a
        /// shorter array leaves the rest zero. FWversion starts as four zero bytes.
        /// </summary>
        public DetectedDeviceWiFi(System.Net.IPAddress ipaddress, string a_serial, int rssi, byte[] color, string hostname) : base(a_serial)
        {
            IPAddress = ipaddress;
            RSSI = rssi;
            Color = new byte[3];
            color.CopyTo(Color, 0);
            HostName = hostname;
            FWversion = new byte[4];
            IsVersion_Comparison_Table = false;
            IsVersion_Comparison = false;
        }

        public DetectedDeviceWiFi(string a_serial) : base(a_serial)
        {
            IPAddress = null;
            RSSI = 0;
            Color = new byte[3];
            HostName = "";
        }

        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // obj must be a DetectedDeviceWiFi, because the direct cast allows no other type.
            // FWversion and the version flags are not compared, so SetStatus can return true when
            // only those differ.
            DetectedDeviceWiFi other = (DetectedDeviceWiFi)obj;
            return (SerialNo.Equals(other.SerialNo)
                    && this.IsConnect == other.IsConnect
                    && this.IsCommunicate == other.IsCommunicate
                    && this.IsUsed == other.IsUsed
                    && this.RSSI == other.RSSI
                    && Color[0] == other.Color[0]
                    && Color[1] == other.Color[1]
                    && Color[2] == other.Color[2]
                    && HostName.Equals(other.HostName)
                    && object.Equals(IPAddress, other.IPAddress));
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Only fields that Equals also compares are mixed in, so equal entries hash alike. The
            // color packs into 24 bits: R=0x12, G=0x34, B=0x56 gives 0x123456, which is then XORed
            // with the other hashes.
            return this.SerialNo.GetHashCode()
                    ^ this.RSSI.GetHashCode()
                    ^ (this.Color[0] << 16 | this.Color[1] << 8 | this.Color[2])
                    ^ this.HostName.GetHashCode();

        }
    }
}
