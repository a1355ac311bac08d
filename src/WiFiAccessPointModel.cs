/*
 * Represents one access point from a Wi-Fi scan and keeps it current. Update copies a newer scan
 * result in, raises change notifications for the values that changed, and restarts an age counter.
 * LifeDecrement counts that age down once per scan, so the owner can drop entries it no longer
 * sees.
 */
using System;

namespace MineRel
{
    public class WiFiAccessPointModel : ModelBase
    {
        #region Fields
        private const int LIFE_MAX = 3;

        private int LifeCounter = LIFE_MAX;
        #endregion

        #region Properties
        public string Ssid { get; set; }
        public int[] Mac { get; set; } = new int[6];
        public System.Collections.Generic.List<int> Channel { get; set; } = new System.Collections.Generic.List<int>();
        public int SecurityMode { get; set; }
        public int RssiValue { get; set; }
        public int NetworkType { get; set; }
        #endregion

        #region Methods
        public void Update(WiFiAccessPointModel newItem)
        {
            this.Ssid = newItem.Ssid;
            // List and array Equals compare references, so unless both hold the same instance, the
            // new values are copied and a change is raised.
            if (!this.Channel.Equals(newItem.Channel))
            {
                this.Channel = new System.Collections.Generic.List<int>(newItem.Channel);
                OnPropertyChanged(nameof(this.Channel));
            }

            if (!this.Mac.Equals(newItem.Mac))
            {
                // Copies into the existing 6-element array, so newItem.Mac may hold at most 6
                // values.
                newItem.Mac.CopyTo(this.Mac, 0);
                OnPropertyChanged(nameof(this.Mac));
            }
            if (this.NetworkType != newItem.NetworkType)
            {
                this.NetworkType = newItem.NetworkType;
                OnPropertyChanged(nameof(this.NetworkType));
            }
            if (this.RssiValue != newItem.RssiValue)
            {
                this.RssiValue = newItem.RssiValue;
                OnPropertyChanged(nameof(this.RssiValue));
            }
            if (this.SecurityMode != newItem.SecurityMode)
            {
                this.SecurityMode = newItem.SecurityMode;
                OnPropertyChanged(nameof(this.SecurityMode));
            }
            this.LifeCounter = LIFE_MAX;
        }

        /// <summary>
        /// The post-decrement compares the old value. Starting from 3, the calls return false at 3,
        /// 2, 1 and 0, and return true on the fifth call, when the counter was -1.
        /// </summary>
        public bool LifeDecrement()
        {
            return this.LifeCounter-- < 0;
        }
        #endregion

        #region Internal Declarations
        public enum SECURITY_MODE
        {
            OPEN = 0,             ///< no security enable
            WPA,                  ///< WPA-TKIP
            WPA2,                 ///< WPA2-AES
            WEP,                  ///< WEP-40bit or 104bit
            WPA_ENTERPRISE,       ///< WPA-Enterprise
            WPA2_ENTERPRISE,      ///< WPA2-Enterprise
            WPA_WPA2_ENTERPRISE   ///< WPA & WPA2 Enterprise
        }
        #endregion
    }
}
