/*
 * Holds the infrastructure Wi-Fi settings, each bound to a region of device memory through units
 * created in the constructor, and runs access-point scans. Run or Rescan sets RunState, may reboot
 * the device, and starts Scan. Scan's background task retries a scan-mode request with cancellable
 * 1.5 s waits until it returns 0, then fetches the results. Those results are reconciled into a
 * private list with one aging entry per SSID and channel, and SSIDMerge folds that into the public
 * list with one entry per SSID. Stop cancels the retry loop and waits briefly for the task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MineRel
{
    public class WiFiInfraModel : ModelBase
    {
        #region Fields
        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static bool IsEnableEnterpriseMode = false;
        public static readonly int ENTERPRISE_ID_LENGTH_MIN = 1;
        public static readonly int ENTERPRISE_ID_LENGTH_MAX = 63;
        public static readonly int ENTERPRISE_PASSWORD_LENGTH_MIN = 0;
        public static readonly int ENTERPRISE_PASSWORD_LENGTH_MAX = 127;
        public static readonly int PERSONAL_PASSWORD_LENGTH_MIN = 8;
        public static readonly int PERSONAL_PASSWORD_LENGTH_MAX = 63;
        #endregion

        #region Properties
        /// <summary>
        /// Reads and writes the device-memory unit directly. Unlike the other memory-backed setters
        /// here, it raises a change notification.
        /// </summary>
        public string SettingSSID
        {
            get
            {
                return this._SettingSSID.Value;
            }
            set
            {
                this._SettingSSID.Value = value;
                OnPropertyChanged(nameof(SettingSSID));
            }
        }
        #endregion

        #region Properties
        public ALVERO010Model ALVERO010Model { get; }
        private E2PROMManager E2PROMManager { get; }

        private ALVEROConnectManager ALVEROConnectManager { get; }

        private System.Threading.CountdownEvent CtrlEvent { get; set; }

        private bool IsCanceled { get; set; }

        string _SettingChannel { get; set; }
        public string SettingChannel { get => _SettingChannel; set { _SettingChannel = value; } }

        /// <summary>
        /// The private list holds one entry per SSID and first channel, each with an age. The
        /// public list below holds one merged entry per SSID and is what a scan reports.
        /// </summary>
        List<WiFiAccessPointModel> _DetectedAccessPointList { get; set; }
        public List<WiFiAccessPointModel> DetectedAccessPointList { get; set; }


        private E2PROMUnitString _SettingSSID { get; set; }
        private E2PROMUnitString _Password { get; set; }
        private E2PROMUnitByteArray _IPAddress { get; set; }
        private E2PROMUnitByteArray _SubNetMask { get; set; }
        private E2PROMUnitByte _Authentication { get; set; }
        private E2PROMUnitByte _AutoIP { get; set; }
        private E2PROMUnitByteArray _EAP_ID { get; set; }
        private E2PROMUnitByteArray _EAP_Password { get; set; }
        private E2PROMUnitByteArray _EAP_IV { get; set; }


        /// <summary>
        /// The setter appends one NUL terminator when it is missing, and the getter trims all
        /// trailing NULs. So setting "abc" stores "abc\0" and reads back "abc".
        /// </summary>
        public string Password
        {
            get => _Password.Value.TrimEnd('\0'); set
            {
                var terminated = value;
                if (!value.EndsWith("\0"))
                {
                    terminated += "\0";
                }
                _Password.Value = terminated;
            }
        }
        public byte[] IPAddress { get => _IPAddress.Value; set => _IPAddress.Value = value; }
        public byte[] SubNetMask { get => _SubNetMask.Value; set => _SubNetMask.Value = value; }
        public byte Authentication { get => _Authentication.Value; set => _Authentication.Value = value; }
        public byte AutoIP { get => _AutoIP.Value; set => _AutoIP.Value = value; }

        public bool RunState { get; set; }

        public byte[] EAP_ID { get => _EAP_ID.Value; set => _EAP_ID.Value = value; }
        public byte[] EAP_Password { get => _EAP_Password.Value; set => _EAP_Password.Value = value; }
        public byte[] EAP_IV { get => _EAP_IV.Value; set => _EAP_IV.Value = value; }

        #region Label blink Proc

        /// <summary>
        /// Starts true; LabelBlinkProc toggles it.
        /// </summary>
        private bool _LabelBlinkFlag { get; set; } = true;
        public bool LabelBlinkFlag { get => _LabelBlinkFlag; set { _LabelBlinkFlag = value; OnPropertyChanged(nameof(LabelBlinkFlag)); }}
        #endregion

        private Task ScanTask { get; set; }
        #endregion


        #region Constructor
        //Params[0]: ALVERO010
        //Params[1]: E2PROM manager
        //Params[2]: Wi-Fi thread manger
        public WiFiInfraModel(ALVERO010Model alvero010Model, E2PROMManager e2promManager, ALVEROConnectManager alveRoConnectManager)
        {
            WiFiProfileXmlModel.WiFiProfileLoad();

            this.ALVERO010Model = alvero010Model;
            this.E2PROMManager = e2promManager;
            this.ALVEROConnectManager = alveRoConnectManager;

            this._DetectedAccessPointList = new List<WiFiAccessPointModel>();
            this.DetectedAccessPointList = new List<WiFiAccessPointModel>();

            // Used only as a cancellable 1.5 s sleep between scan retries. Each scan resets it,
            // so a Stop from an earlier scan does not cut the waits short.
            this.CtrlEvent = new CountdownEvent(1);

            // Each unit is bound to an offset and size in device memory; the IP address and the
            // mask take 4 bytes each.
            this._SettingSSID = e2promManager.FactoryString(E2PROMConstants.WIFI_INFRA_SSID_OFFSET, E2PROMConstants.WIFI_INFRA_SSID_SIZE);
            this._Password = e2promManager.FactoryString(E2PROMConstants.WIFI_INFRA_KEY_OFFSET, E2PROMConstants.WIFI_INFRA_KEY_SIZE);
            this._IPAddress = e2promManager.FactoryByteArray(E2PROMConstants.WIFI_INFRA_IPADDRESS_OFFSET, 4);
            this._SubNetMask = e2promManager.FactoryByteArray(E2PROMConstants.WIFI_INFRA_NETMASK_OFFSET, 4);
            this._Authentication = e2promManager.FactoryByte(E2PROMConstants.WIFI_INFRA_AUTH_OFFSET);
            this._AutoIP = e2promManager.FactoryByte(E2PROMConstants.WIFI_INFRA_DHCP_OFFSET);
            this._EAP_ID = e2promManager.FactoryByteArray(E2PROMConstants.WIFI_INFRA_EP_ID_OFFSET, E2PROMConstants.WIFI_INFRA_EP_ID_SIZE);
            this._EAP_IV = e2promManager.FactoryByteArray(E2PROMConstants.WIFI_INFRA_EP_IV_OFFSET, E2PROMConstants.WIFI_INFRA_EP_IV_SIZE);
            this._EAP_Password = e2promManager.FactoryByteArray(E2PROMConstants.WIFI_INFRA_EP_PW_OFFSET, E2PROMConstants.WIFI_INFRA_EP_PW_SIZE);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Prepares the cancellation state on the calling thread, then does all device work on a
        /// task. RunState is reported false at the end whether or not the scan was cancelled.
        /// </summary>
        private void Scan()
        {
            // Cleared before the task starts, so a Stop right after Run or Rescan is not lost.
            this.IsCanceled = false;
            this.CtrlEvent.Reset();
            this.ScanTask = Task.Factory.StartNew(() =>
            {
                // Any nonzero seed makes the loop run at least once; a return of 0 ends the
                // retries.
                uint retDvi = 0x42000008;
                bool canceled = false;

                while (retDvi != 0)
                {
                    retDvi = this.ALVEROConnectManager.DVIWLChangeMode(ALVEROConnectManager.ChangeMode.MODE_SCAN);
                    // Returns after 1.5 s, or as soon as Stop signals the event. The cancel flag
                    // is checked only after this wait.
                    this.CtrlEvent.Wait(1500);
                    if (this.IsCanceled)
                    {
                        canceled = true;
                        break;
                    }
                }

                // A cancelled scan leaves both lists as they were.
                if (!canceled)
                {
                    List<WiFiAccessPointModel> list = this.ALVEROConnectManager.AccessPointScanResult();

                    this._DetectedAccessPointListUpdate(list);
                    this.SSIDMerge();
                    OnPropertyChanged(nameof(this.DetectedAccessPointList));
                }

                this.RunState = false;
                OnPropertyChanged(nameof(this.RunState));
            });
        }

        /// <summary>
        /// Reconciles a fresh scan into the private list and returns the number of entries added
        /// plus removed. Matches are updated in place and removed from newList, which changes the
        /// caller's list; what remains of newList is appended. Every entry then ages one step. A
        /// match resets to 3 and drops to 2, and an entry missing from four scans in a row is
        /// removed on the fourth.
        /// </summary>
        int _DetectedAccessPointListUpdate(List<WiFiAccessPointModel> newList)
        {
            int count = 0;

            foreach (var item in this._DetectedAccessPointList)
            {
                // Every entry, old and new, needs at least one channel for Channel[0].
                var index = newList.FindIndex(j => item.Ssid.Equals(j.Ssid) && item.Channel[0].Equals(j.Channel[0]));      //Scan error로 MAC이 다르게 나올 수 있기 때문에 Mac 값은 비교를 하지 않는다.    6/11

                if (index >= 0)
                {
                    var newItem = newList[index];
                    item.Update(newItem);
                    newList.Remove(newItem);
                    continue;
                }
            }

            foreach (var item in newList)
            {
                this._DetectedAccessPointList.Add(item);
                count++;
            }

            var removeList = new List<WiFiAccessPointModel>();
            foreach (var item in this._DetectedAccessPointList)
            {
                if (item.LifeDecrement())
                {
                    removeList.Add(item);
                }
            }

            foreach (var item in removeList)
            {
                this._DetectedAccessPointList.Remove(item);
                count++;
            }
            return count;

        }

        /// <summary>
        /// Rebuilds the public list with one entry per SSID. Channels of shown entries are cleared
        /// first, so any entry not refreshed below ends up empty and is removed at the end. For
        /// each SSID, the first matching access point is copied and later ones add their channels.
        /// RSSI takes the larger value unless the merged value is 0. For example, "Home" on channel
        /// 1 at -70 and on channel 36 at -50 merge to channels [1, 36] at -50.
        /// </summary>
        void SSIDMerge()
        {
            List<string> ssidList = new List<string>();
            foreach (var item in this._DetectedAccessPointList)
            {
                int index = ssidList.FindIndex(i => i.Equals(item.Ssid));
                if (index < 0)
                    ssidList.Add(item.Ssid);
            }
            foreach (var item in this.DetectedAccessPointList)
            {
                item.Channel.Clear();
            }
            foreach (var ssidItem in ssidList)
            {
                WiFiAccessPointModel newItem = null;
                foreach (var apItem in this._DetectedAccessPointList)
                {

                    if (ssidItem.Equals(apItem.Ssid))
                    {

                        if (newItem == null)
                        {
                            newItem = new WiFiAccessPointModel();
                            // Update copies the channel list into a new list, so the appends below
                            // do not change apItem.
                            newItem.Update(apItem);
                        }
                        else
                        {
                            foreach (int item in apItem.Channel)
                            {
                                newItem.Channel.Add(item);
                            }

                            if (newItem.RssiValue < apItem.RssiValue && newItem.RssiValue != 0)
                                newItem.RssiValue = apItem.RssiValue;
                        }

                    }
                }

                // newItem is always set here, since ssidItem came from the same private list.
                // Shown entries whose SSID contains the hidden name keep no channels and drop out
                // at the end.
                if (!newItem.Ssid.Contains("ALVERO-010"))     //Hide ALVERO-010 SSID
                {
                    int index = this.DetectedAccessPointList.FindIndex(a => a.Ssid.Equals(ssidItem));
                    if (index < 0)
                        this.DetectedAccessPointList.Add(newItem);
                    else
                    {
                        // Update replaces the shown entry's cleared channel list with the merged
                        // one.
                        this.DetectedAccessPointList[index].Update(newItem);
                    } 
                }
            }

            var removeList = new List<WiFiAccessPointModel>();
            foreach (var item in this.DetectedAccessPointList)
            {
                if (item.Channel.Count == 0)
                {
                    removeList.Add(item);
                }
            }

            foreach (var item in removeList)
            {
                this.DetectedAccessPointList.Remove(item);
            }
        }


        #region Ctrl Func.
        /// <summary>
        /// When the 5 GHz support or region setting has changed, both are written back and the
        /// device is rebooted before scanning.
        /// </summary>
        public void Run()
        {
            this.RunState = true;
            OnPropertyChanged(nameof(RunState));
            if (this.ALVERO010Model._IsWiFi5GSupport.IsChange() || this.ALVERO010Model._ALVERO010WiFiRegionKindByte.IsChange())
            {
                this.ALVERO010Model._IsWiFi5GSupport.WriteBack();
                this.ALVERO010Model._ALVERO010WiFiRegionKindByte.WriteBack();
                this.ALVEROConnectManager.DVIReboot(true);
            }
            this.Scan();
        }

        public void Rescan()
        {
            this.RunState = true;
            OnPropertyChanged(nameof(RunState));
            // An empty result list triggers a device reboot before the new scan.
            if (DetectedAccessPointList.Count == 0)
                this.ALVEROConnectManager.DVIReboot(true);
            this.Scan();
        }

        /// <summary>
        /// Scan must have run first, since ScanTask is set there.
        /// </summary>
        public void Stop()
        {
            this.IsCanceled = true;
            // Signal on an event already at zero throws, hence the IsSet check.
            if (!this.CtrlEvent.IsSet)
                this.CtrlEvent.Signal();

            // Blocks the caller for at most 1 s; the task may still be running when this returns.
            this.ScanTask.Wait(1000);
        }

        /// <summary>
        /// Only sets flags on the device model; nothing is written here. The enterprise variant
        /// below sets the same two flags.
        /// </summary>
        public void SetInfraAuth()
        {
            this.ALVERO010Model.IsSetConnectWiFiInfra = true;  //ALVERO-010 SetConnect and reboot flag
            this.ALVERO010Model.ALVERO010ConnectKind = ConnectKind.WiFiInfra;
        }
        
        public void SetInfraEnterpriseAuth()
        {
            this.ALVERO010Model.IsSetConnectWiFiInfra = true;  //ALVERO-010 SetConnect and reboot flag
            this.ALVERO010Model.ALVERO010ConnectKind = ConnectKind.WiFiInfra;

        }
        #endregion

        #region History
        /// <summary>
        /// Returns the key of the first history item whose SSID matches exactly (ordinal,
        /// case-sensitive). Returns an empty string when there is no history or no match.
        /// </summary>
        public string GetInfraHistory(string ssid)
        {
            string retVal = "";

            if (InfraHistoryManager.InfraHistoryRoot != null)
            {
                foreach (var item in InfraHistoryManager.InfraHistoryRoot.InfraHistoryItem)
                {
                    if (ssid.Equals(item.SSID))
                    {
                        retVal = item.KEY;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Stores the current SSID with the NUL-trimmed password.
        /// </summary>
        public void SetInfraHistory()
        {
            InfraHistoryManager.InfraHistroyWrite(SettingSSID, Password);
        }
        #endregion

        #region Label blink Proc
        /// <summary>
        /// Each call starts another loop that never ends, flipping the flag every 500 ms on a pool
        /// thread.
        /// </summary>
        public void LabelBlinkProc()
        {
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    Thread.Sleep(500);
                    LabelBlinkFlag = !LabelBlinkFlag;
                }
            });
        }
        #endregion

        #endregion
    }
}
