/*
 * Models one connected device for a settings tool. Almost every public property is a live view of
 * a byte, word or block in the device EEPROM, read and written through e2promManager while State
 * is CONNECTED. Otherwise, or after any I/O exception (which also calls Disconnect), a fixed or
 * cached value is returned. Connect takes the connection manager under syncObj, repairs stored
 * parameters in VerifyParameter and sets State, then loads the SD card's gsensor.ini into the
 * G-sensor settings and raises change events so bound views re-read everything. Writes stay in
 * e2promManager until WriteBack or another Flush persists them.
 */
using MineRel.Manager;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace MineRel
{
    /// <summary>
    /// Change notification comes from ModelBase through OnPropertyChanged. A new instance is IDLE
    /// with no connection manager, and device-backed properties only reach the device after Connect
    /// or Reconnect sets State to CONNECTED.
    /// </summary>
    public class ALVERO010Model : ModelBase
    {
        /// <summary>
        /// Disconnect and Reboot() set IDLE; Connect and Reconnect set CONNECTED.
        /// </summary>
        public enum STATE
        {
            IDLE,
            CONNECTED
        }
        /// <summary>
        /// Chooses which path InifileNameCheck and SDInifileCopyFromPC use: WRITE takes
        /// InifileSaveFilePath, READ takes InifileSelectFilePath.
        /// </summary>
        public enum INIFILE_STATE
        {
            READ,
            WRITE
        }
        /// <summary>
        /// ReflectInifileData sets SUCCESS after a verified file is applied and VALUE_ERROR when
        /// Verify rejects it.
        /// </summary>
        public enum INIFILE_READ_STATE
        {
            SUCCESS,
            VALUE_ERROR,
            FILENAME_ERROR
        }
        /// <summary>
        /// CONNECTED is returned at once when the model is already connected. CANCEL is returned
        /// when IsCancelTryConnect is set at the check after an attempt.
        /// </summary>
        public enum TRY_CONNECT_STATE
        {
            SUCCESS,
            FAIL,
            CANCEL,
            CONNECTED
        }

        /// <summary>
        /// Results of OutputAllEEPROMData(path, isOverwrite), which checks in this order:
        /// directory, existing file, data, then the write itself.
        /// </summary>
        public enum OUTPUT_FILE_STATE
        {
            SUCCESS,
            FILE_EXISTS,
            DIRECTORY_NOT_EXISTS,
            DATA_ERROR,
            WRITE_ERROR
        }

        /// <summary>
        /// Last ini object built by ReflectInifileData or CreateInifileData; each call replaces it.
        /// </summary>
        public ALVERO010Inifile inifileInfo;
        /// <summary>
        /// Destination for CreateInifileData and, in WRITE state, the file that SDInifileCopyFromPC
        /// copies to the card.
        /// </summary>
        public string InifileSaveFilePath;
        /// <summary>
        /// Source read by ReflectInifileData; SDInifileRead points it at temp.ini in the system
        /// temp folder before reading the card.
        /// </summary>
        public string InifileSelectFilePath;
        /// <summary>
        /// File-name part most recently validated by InifileNameCheck.
        /// </summary>
        public string CheckFileName;       
        public string SelectFilePath;
        /// <summary>
        /// Set by callers before InifileNameCheck or SDInifileCopyFromPC run, since both branch on
        /// it.
        /// </summary>
        public INIFILE_STATE InifileState;

        /// <summary>
        /// Backing field for InifileResult; assigning it directly raises no event.
        /// </summary>
        private INIFILE_READ_STATE _InifileResult;
        /// <summary>
        /// True means the G-sensor values are treated as differing from the last ini snapshot.
        /// SettingValueChange and SDInifileCopyFromPC set it to true; SettingValueChange and
        /// GSensorTabDisplayClear can clear it.
        /// </summary>
        public bool IsSettingValueChange;

        /// <summary>
        /// Snapshot of the five G-sensor values as last read from or written to an ini file.
        /// SettingValueChange compares the live values against these fields.
        /// </summary>
        public int GSensorSensitive_bkup;
        public bool IsGSensorWekeUpHPFOn_bkup;
        public bool IsGSensorMeasurementHPFOn_bkup;
        public GSensorWakeUpHPFFrequencyLevel GSensorWakeUpHPFFrequencyState_bkup;
        public GSensorMeasurementHPFFrequencyLevel GSensorMeasurementHPFFrequencyState_bkup;
        /// <summary>
        /// Display state captured at the end of a normal Connect. GSensorTabDisplayClear restores
        /// DisplayFilePath, DisplayFileName and the no-file flag from these three fields.
        /// </summary>
        public string FilePathTmp;
        public string FileNameTmp;
        public bool IsNoFilePathNameTmp;
        /// <summary>
        /// Status word from the last SDCardCheck; SDInifileRead treats 1 as a card being present.
        /// </summary>
        public uint SDCardCheckResult;
        /// <summary>
        /// Result of the last card-to-PC copy in SDInifileRead, which decides whether the ini is
        /// applied.
        /// </summary>
        public bool IsSDInifileCopyToPC;
        /// <summary>
        /// Result of the last PC-to-card copy in SDInifileCopyFromPC.
        /// </summary>
        public bool IsSDInifileCopyFromPC;
        /// <summary>
        /// Cleared when a card ini is about to be read or the G-sensor tab is reset. While false,
        /// SettingValueChange reports the settings as changed.
        /// </summary>
        public bool IsReflectReady;
        /// <summary>
        /// Filled by reference by DVIGetSdCardStatus in SDCardCheck, then copied to
        /// SDCardCheckResult.
        /// </summary>
        public uint pdwStatus;

        /// <summary>
        /// Backing fields for the display name and path, starting empty so bindings never see null.
        /// </summary>
        private string _DisplayFileName = "";
        private string _DisplayFilePath = "";

        /// <summary>
        /// Card-side ini name used by SDInifileCopyFromPC; SDInifileRead uses the same name through
        /// its own literal.
        /// </summary>
        private const string SDGsensorIni = "gsensor.ini";

        /// <summary>
        /// Connection handle. Each connect or mode query replaces it through
        /// GetALVEROConnectManager, and it is disposed and nulled on failure or in Disconnect.
        /// </summary>
        private ALVEROConnectManager ALVEROConnectManager { get; set; }
        /// <summary>
        /// EEPROM access object created in Connect. It is null before the first connect and after a
        /// failed one, and Disconnect keeps it so Reconnect can reuse it.
        /// </summary>
        private E2PROMManager e2promManager { get; set; }
        /// <summary>
        /// Lock taken by TryConnect, TryConnectOnce and Connect, so only one of them builds or
        /// disposes the connection manager at a time.
        /// </summary>
        private Object syncObj { get; set; } = new Object();
        private bool _IsSDCardFormat { get; set; }
        private FormatState _SDCardFormatState { get; set; }
        private bool _IsEnableChangeWiFiPTPSetting { get; set; }
        private bool _IsCheckForceUpdateMode { get; set; }
        /// <summary>
        /// Starts true; changes only through IsEnableDetailedUpdate.
        /// </summary>
        private bool _IsEnableDetailedUpdate { get; set; } = true;
        /// <summary>
        /// Lazy cache for ColorInformationDict; ResetDictionary sets it back to null.
        /// </summary>
        private Dictionary<int, ColorInformation> _ColorInformationDict { get; set; }
        /// <summary>
        /// Last known region, returned while disconnected; starts at NORTH_AMERICA.
        /// </summary>
        private WiFiRegionKind _ALVERO010WiFiRegionKind { get; set; } = WiFiRegionKind.NORTH_AMERICA;
        /// <summary>
        /// Caches for the buzzer settings. The getters return them while disconnected, and the
        /// setters update them even when nothing is written to the device.
        /// </summary>
        private BuzzerFrequencyLevel _ALVERO010BuzzerFrequencyLevel { get; set; }
        private BuzzerPattern _ALVERO010BuzzerPattern { get; set; }
        private BuzzerPatternIntermittedKind _ALVERO010BuzzerPatternIntermittedKind { get; set; } = BuzzerPatternIntermittedKind.IntermittedKind1;
        private bool _IsEnableAllWiFiCannnel24G { get; set; }
        private bool _IsEnableAllPTPCannnel5G { get; set; }

        public string InstallerVersion { get; set; } = "";
        public string DriverVersion_0404 { get; set; } = "";
        public string DriverVersion_0500 { get; set; } = "";
        public String ToolBoxVersion { get; set; } = "";
        public string ErrorReportFilePath { get; set; } = "";

        /// <summary>
        /// Last values computed by the matching *Default properties. Each getter rereads the
        /// settings and overwrites its field, so these fields are never read first.
        /// </summary>
        private byte _GSensorSensitiveDefault { get; set; }
        private byte _GSensorWekeUpHPFOnDefault { get; set; }
        private byte _GSensorWakeUpHPFFrequencyStateDefault { get; set; }
        private byte _GSensorMeasurementResolutionStateDefault { get; set; }
        private byte _GSensorMeasurementHPFOnDefault { get; set; }
        private byte _GSensorMeasurementHPFFrequencyStateDefault { get; set; }
        private byte _GSensorMeasurementFrequencyStateDefault { get; set; }

        /// <summary>
        /// Raw byte behind IsGSensorWekeUpHPFOn. The getter returns 0xFF when disconnected or when
        /// the read fails, and a failed read also disconnects. The setter reads the current byte
        /// and writes only when it differs, so the public property's event fires only on a real
        /// change. The write stays pending in e2promManager until a Flush.
        /// </summary>
        private byte _GSensorWekeUpHPFOn
        {
            get
            {
                byte ret = 0xff;
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        e2promManager.Read(E2PROMConstants.G_SENSOR_WAKEUP_HPF_OFFSET, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ret;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        byte currentValue = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_WAKEUP_HPF_OFFSET, ref currentValue);
                        if (currentValue != value)
                        {
                            e2promManager.Write(E2PROMConstants.G_SENSOR_WAKEUP_HPF_OFFSET, value);
                            OnPropertyChanged("IsGSensorWekeUpHPFOn");
                        }

                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }

        }
        /// <summary>
        /// Same read-compare-write pattern as _GSensorWekeUpHPFOn, for the wake-up frequency byte.
        /// GSensorWakeUpHPFFrequencyState maps values 0 to 3 onto its enum.
        /// </summary>
        private byte _GSensorWakeUpHPFFrequencyState
        {
            get
            {
                byte ret = 0xff;
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        e2promManager.Read(E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_OFFSET, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ret;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte currentValue = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_OFFSET, ref currentValue);
                        if (currentValue != value)
                        {
                            e2promManager.Write(E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_OFFSET, value);
                            OnPropertyChanged("GSensorWakeUpHPFFrequencyState");
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Same read-compare-write pattern for the measurement switch byte, raising
        /// IsGSensorMeasurementHPFOn on change.
        /// </summary>
        private byte _GSensorMeasurementHPFOn
        {
            get
            {
                byte ret = 0xff;
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        e2promManager.Read(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_OFFSET, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ret;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte currentValue = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_OFFSET, ref currentValue);
                        if (currentValue != value)
                        {
                            e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_OFFSET, value);
                            OnPropertyChanged("IsGSensorMeasurementHPFOn");
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Same read-compare-write pattern for the measurement frequency byte, raising
        /// GSensorMeasurementHPFFrequencyState on change.
        /// </summary>
        private byte _GSensorMeasurementHPFFrequencyState
        {
            get
            {
                byte ret = 0xff;
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        e2promManager.Read(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_OFFSET, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ret;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte currentValue = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_OFFSET, ref currentValue);
                        if (currentValue != value)
                        {

                            e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_OFFSET, value);
                            OnPropertyChanged("GSensorMeasurementHPFFrequencyState");
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        //** WiFi Buzzer P_ALVERO-010
        private BuzzerFrequencyLevel _ALVERO010_WiFi_BuzzerFrequencyLevel { get; set; }
        /// <summary>
        /// Caches for the second buzzer, mirroring the first buzzer's caches and returned while
        /// disconnected.
        /// </summary>
        private BuzzerPattern _ALVERO010_WiFi_BuzzerPattern { get; set; }
        private BuzzerPatternIntermittedKind _ALVERO010_WiFi_BuzzerPatternIntermittedKind { get; set; } = BuzzerPatternIntermittedKind.IntermittedKind1;
        //** G-Sensor Advanced Setting 
        private bool _IsGSensorAdvancedSetting_state { get; set; }
        /// <summary>
        /// Backing fields for the G-sensor tab flags; the public wrappers add change notification.
        /// </summary>
        private bool _IsReflectSetting_state { get; set; }
        private bool _IsGsensorNoFilePathName_state { get; set; }
        /// <summary>
        /// Reports Normal until UpdateStatusModel exists. The setter writes through to
        /// UpdateStatusModel, so it needs a model, which Connect and Reconnect create.
        /// </summary>
        public UpdateStatus UpdateStatus
        {
            get
            {
                if (this.UpdateStatusModel == null)
                {
                    return UpdateStatus.Normal;
                }
                return this.UpdateStatusModel.UpdateStatus;
            }
            set
            {
                this.UpdateStatusModel.UpdateStatus = value;
                OnPropertyChanged("UpdateStatus");
            }
        }

        /// <summary>
        /// Plain auto-property that raises nothing on assignment, so every path that changes it
        /// calls OnPropertyChanged("State") itself. All EEPROM-backed properties check it before
        /// using e2promManager.
        /// </summary>
        public STATE State { get; set; }

        /// <summary>
        /// Two bytes, each 0xFF when disconnected or on failure; the read fills the array in place.
        /// </summary>
        public byte[] HardwareDestination
        {
            get
            {
                byte[] ret = new byte[]{ 0xff, 0xff };
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        
                        e2promManager.Read(E2PROMConstants.PRODUCT_HARD_DEST_OFFSET, E2PROMConstants.PRODUCT_HARD_DEST_SIZE, (byte[])ret);
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// EEPROM unit for the region byte, created lazily by FactoryByte. Disconnect clears it and
        /// Reset rebuilds it, so the next access binds to current data.
        /// </summary>
        public E2PROMUnitByte _ALVERO010WiFiRegionKindByte { get; set; }

        /// <summary>
        /// Known bytes map to the matching region. Any other stored byte is replaced by the
        /// WiFi_Region_Default setting, which is written straight to the EEPROM and cached. When
        /// disconnected or after a failure, the last cached region is returned.
        /// </summary>
        public WiFiRegionKind ALVERO010WiFiRegionKind
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        if (_ALVERO010WiFiRegionKindByte == null)
                        {
                            _ALVERO010WiFiRegionKindByte = e2promManager.FactoryByte(E2PROMConstants.WIFI_REGION_OFFSET);
                        }
                        byte val = _ALVERO010WiFiRegionKindByte.Value;
                        switch (val)
                        {
                            case (byte)WiFiRegionKind.NORTH_AMERICA:
                                _ALVERO010WiFiRegionKind = WiFiRegionKind.NORTH_AMERICA;
                                break;
                            case (byte)WiFiRegionKind.EUROPE:
                                _ALVERO010WiFiRegionKind = WiFiRegionKind.EUROPE;
                                break;
                            case (byte)WiFiRegionKind.JAPAN:
                                _ALVERO010WiFiRegionKind = WiFiRegionKind.JAPAN;
                                break;
                            case (byte)WiFiRegionKind.CHINA:
                                _ALVERO010WiFiRegionKind = WiFiRegionKind.CHINA;
                                break;
                            default:
                                {
                                    String name = "WiFi_Region_Default";
                                    // Convert.ToInt32 of a missing setting gives 0, so without the
                                    // key the value 0 is cast to the enum and written.
                                    int defaultRegion = Convert.ToInt32(ConfigurationManager.AppSettings[name]);
                                    _ALVERO010WiFiRegionKind = (WiFiRegionKind)defaultRegion;
                                    e2promManager.Write(E2PROMConstants.WIFI_REGION_OFFSET, (byte)defaultRegion);
                                    break;
                                }
                        }

                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return _ALVERO010WiFiRegionKind;
            }
            // Unknown enum values are stored as the configured default. The EEPROM write happens
            // only when the new value differs from the cached region, and the cache and event are
            // updated even while disconnected. There is no try block here, so EEPROM errors reach
            // the caller.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (_ALVERO010WiFiRegionKindByte == null)
                    {
                        _ALVERO010WiFiRegionKindByte = e2promManager.FactoryByte(E2PROMConstants.WIFI_REGION_OFFSET);
                    }

                    switch (value)
                    {
                        case WiFiRegionKind.NORTH_AMERICA:
                            _ALVERO010WiFiRegionKindByte.Value = (byte)WiFiRegionKind.NORTH_AMERICA;
                            break;
                        case WiFiRegionKind.EUROPE:
                            _ALVERO010WiFiRegionKindByte.Value = (byte)WiFiRegionKind.EUROPE;
                            break;
                        case WiFiRegionKind.JAPAN:
                            _ALVERO010WiFiRegionKindByte.Value = (byte)WiFiRegionKind.JAPAN;
                            break;
                        case WiFiRegionKind.CHINA:
                            _ALVERO010WiFiRegionKindByte.Value = (byte)WiFiRegionKind.CHINA;
                            break;
                        default:
                            {
                                String name = "WiFi_Region_Default";
                                int defaultRegion = Convert.ToInt32(ConfigurationManager.AppSettings[name]);
                                _ALVERO010WiFiRegionKindByte.Value = (byte)defaultRegion;
                            }
                            break;
                    }
                    // The comparison is against the cached region, not the byte just read from the
                    // device.
                    if (value != _ALVERO010WiFiRegionKind)
                    {
                        e2promManager.Write(E2PROMConstants.WIFI_REGION_OFFSET, _ALVERO010WiFiRegionKindByte.Value);
                    }
                }

                _ALVERO010WiFiRegionKind = value;
                OnPropertyChanged("ALVERO010WiFiRegionKind");
            }
        }
        /// <summary>
        /// EEPROM unit for the 5 GHz byte. Like the region unit, Disconnect clears it and Reset
        /// rebuilds it.
        /// </summary>
        public E2PROMUnitByte _IsWiFi5GSupport { get; set; }

        /// <summary>
        /// Reads count exactly 1 as supported. Writes set 1 or 0 on the unit and call its WriteBack
        /// only when IsChange reports a difference. The setter does nothing and raises nothing
        /// while disconnected.
        /// </summary>
        public bool IsWiFi5GSupport
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        if (_IsWiFi5GSupport == null)
                        {
                            _IsWiFi5GSupport = e2promManager.FactoryByte(E2PROMConstants.WIFI_5G_EN_OFFSET);
                        }
                        return _IsWiFi5GSupport.Value == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (_IsWiFi5GSupport == null)
                    {
                        _IsWiFi5GSupport = e2promManager.FactoryByte(E2PROMConstants.WIFI_5G_EN_OFFSET);
                    }
                    _IsWiFi5GSupport.Value = value ? (byte)1 : (byte)0;
                    if (_IsWiFi5GSupport.IsChange())
                    {
                        _IsWiFi5GSupport.WriteBack();
                    }
                    OnPropertyChanged("IsWiFi5GSupport");
                }
            }
        }
        /// <summary>
        /// Alias of IsWiFi5GSupport whose setter also copies the value to IsEnableAllPTPCannnel5G,
        /// so enabling 5 GHz also turns that flag on.
        /// </summary>
        public bool IsEnable5GHz
        {
            get
            {
                return IsWiFi5GSupport;
            }
            set
            {
                IsWiFi5GSupport = value;
                IsEnableAllPTPCannnel5G = value;
                OnPropertyChanged("IsEnable5GHz");
            }
        }

        /// <summary>
        /// UI flag not stored on the device here; CheckWiFiPTPChannel can turn it on.
        /// </summary>
        public bool IsEnableAllWiFiCannnel24G
        {
            get
            {
                return _IsEnableAllWiFiCannnel24G;
            }
            set
            {
                _IsEnableAllWiFiCannnel24G = value;
                OnPropertyChanged("IsEnableAllWiFiCannnel24G");
            }
        }
        /// <summary>
        /// UI flag not stored on the device here; IsEnable5GHz keeps it equal to the 5 GHz choice.
        /// </summary>
        public bool IsEnableAllPTPCannnel5G
        {
            get
            {
                return _IsEnableAllPTPCannnel5G;
            }
            set
            {
                _IsEnableAllPTPCannnel5G = value;
                OnPropertyChanged("IsEnableAllPTPCannnel5G");
            }
        }
        /// <summary>
        /// Read by Fix5GHzSupport and FixForceUpdate during Connect.
        /// </summary>
        public bool IsDebugTabOpend { get; set; }


        /// <summary>
        /// Maps the network-type byte: INFRA, P2P and BLUETOOTH map to their kinds, and any other
        /// byte maps to Other. A disconnected model or a failed read gives Bluetooth.
        /// </summary>
        public ConnectKind ALVERO010ConnectKind
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        ConnectKind ret = ConnectKind.Bluetooth;
                        byte val =0xff;
                        e2promManager.Read(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, ref val);
                        switch ((E2PROMConstants.WIFI_NETWORK_TYPE)val)
                        {
                            case E2PROMConstants.WIFI_NETWORK_TYPE.INFRA:
                                ret = ConnectKind.WiFiInfra;
                                break;
                            case E2PROMConstants.WIFI_NETWORK_TYPE.P2P:
                                ret = ConnectKind.WiFiPTP;
                                break;
                            case E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH:
                                ret = ConnectKind.Bluetooth;
                                break;
                            default:
                                ret = ConnectKind.Other;
                                break;
                        }
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ConnectKind.Bluetooth;
            }
            // Reads the device first and returns early when nothing changes. Other has no case, so
            // setting it writes nothing but still raises the event. There is no try block, so
            // write errors propagate.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (ALVERO010ConnectKind == value)
                    {
                        return;
                    }

                    switch (value)
                    {
                        case ConnectKind.WiFiInfra:
                            e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.INFRA);
                            break;
                        case ConnectKind.WiFiPTP:
                            e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.P2P);
                            break;
                        case ConnectKind.Bluetooth:
                            e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH);
                            break;
                    }
                    OnPropertyChanged("ALVERO010ConnectKind");
                }
            }
        }
        /// <summary>
        /// Only the byte value 1 counts as set. VerifyParameter uses 0xFF to disable while this
        /// setter writes 0, and both read back as false.
        /// </summary>
        public bool IsSetConnectWiFiInfra
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte val =0xff;
                        e2promManager.Read(E2PROMConstants.WIFI_INFRASTRUCTURE_EN_OFFSET, ref val);
                        return val == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    byte setVal = value ? (byte)1 : (byte)0;
                    e2promManager.Write(E2PROMConstants.WIFI_INFRASTRUCTURE_EN_OFFSET, setVal);
                    OnPropertyChanged("IsSetConnectWiFiInfra");
                }
            }
        }
        /// <summary>
        /// Same encoding as IsSetConnectWiFiInfra, for the peer-to-peer enable byte.
        /// </summary>
        public bool IsSetConnectWiFiPTP
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        byte val =0xff;
                        e2promManager.Read(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, ref val);
                        return val == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    byte setVal = value ? (byte)1 : (byte)0;
                    e2promManager.Write(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, setVal);
                    OnPropertyChanged("IsSetConnectWiFiPTP");
                }
            }
        }

        /// <summary>
        /// Bluetooth is always reported as configured; no byte is stored for it.
        /// </summary>
        public bool IsSetConnectBluetooth
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Byte 1 means on. The setter writes 1 or 0 without comparing and raises the event after
        /// each write.
        /// </summary>
        public bool IsBuzzerOn
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte val = 0xff;
                        e2promManager.Read(E2PROMConstants.SET_BUZZER_EN_OFFSET, ref val);
                        return val == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte setVal = value ? (byte)1 : (byte)0;
                        e2promManager.Write(E2PROMConstants.SET_BUZZER_EN_OFFSET, setVal);
                        OnPropertyChanged("IsBuzzerOn");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// The stored word must equal one of the values in BuzzerFrequencyLevelDict. If settings
        /// give Middle 2000 and the device holds 2000, Middle is returned. A word matching no level
        /// is overwritten with Middle's value and Middle is cached. While disconnected, the cached
        /// level is returned.
        /// </summary>
        public BuzzerFrequencyLevel ALVERO010BuzzerFrequencyLevel
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        ushort val = 0xffff;
                        e2promManager.Read(E2PROMConstants.SET_BUZZER_FREQ_OFFSET, ref val);
                        foreach (KeyValuePair<BuzzerFrequencyLevel, int> ele in BuzzerFrequencyLevelDict)
                        {
                            if (ele.Value == val)
                            {
                                return ele.Key;
                            }
                        }
                        {
                            val = (ushort)BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle];
                            e2promManager.Write(E2PROMConstants.SET_BUZZER_FREQ_OFFSET, val);
                            _ALVERO010BuzzerFrequencyLevel = BuzzerFrequencyLevel.Middle;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }

                }
                return _ALVERO010BuzzerFrequencyLevel;
            }
            // A value below zero keeps the cached level. While connected, the chosen level's
            // configured word is written; the cache is updated either way. The dictionary lookup
            // is outside any try block.
            set
            {
                BuzzerFrequencyLevel valBuzzerFrequencyLevel = _ALVERO010BuzzerFrequencyLevel;
                if (0 <= value)
                {
                    valBuzzerFrequencyLevel = value;
                }

                if (State == STATE.CONNECTED)
                {
                    ushort setVal = (ushort)BuzzerFrequencyLevelDict[valBuzzerFrequencyLevel];
                    e2promManager.Write(E2PROMConstants.SET_BUZZER_FREQ_OFFSET, setVal);
                }
                _ALVERO010BuzzerFrequencyLevel = valBuzzerFrequencyLevel;

            }

        }
        /// <summary>
        /// The device byte maps to Intermitted when it equals that pattern's value; any other byte
        /// maps to Continuous.
        /// </summary>
        public BuzzerPattern ALVERO010BuzzerPattern
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        byte val = 0xff;
                        // Once InvalidPattern is cached, the device is no longer read and
                        // InvalidPattern keeps being returned until the setter stores a valid
                        // pattern.
                        if (_ALVERO010BuzzerPattern != BuzzerPattern.InvalidPattern)
                        {
                            e2promManager.Read(E2PROMConstants.SET_BUZZER_PATTERN_OFFSET, ref val);
                            _ALVERO010BuzzerPattern = val == (byte)BuzzerPattern.Intermitted ? BuzzerPattern.Intermitted : BuzzerPattern.Continuous;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }

                }
                return _ALVERO010BuzzerPattern;
            }
            // InvalidPattern is cached but never written to the device.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (value != BuzzerPattern.InvalidPattern)
                    {

                        byte setVal = value == BuzzerPattern.Intermitted ? (byte)BuzzerPattern.Intermitted : (byte)BuzzerPattern.Continuous;
                        e2promManager.Write(E2PROMConstants.SET_BUZZER_PATTERN_OFFSET, setVal);
                    }
                }
                _ALVERO010BuzzerPattern = value;
            }

        }
        /// <summary>
        /// Looks up the stored ON/OFF time pair in BuzzerPatternDict. The loop runs to the end, so
        /// if two kinds share a pair, the last one in enumeration order wins. With no match, both
        /// words are rewritten to Kind1's pair and Kind1 is cached.
        /// </summary>
        public BuzzerPatternIntermittedKind ALVERO010BuzzerPatternIntermittedKind
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        ushort valON = 0;
                        ushort valOFF = 0;
                        e2promManager.Read(E2PROMConstants.SET_BUZZER_ON_TIME_OFFSET, ref valON);
                        e2promManager.Read(E2PROMConstants.SET_BUZZER_OFF_TIME_OFFSET, ref valOFF);
                        bool bExists = false;
                        foreach (KeyValuePair<BuzzerPatternIntermittedKind, int[]> ele in BuzzerPatternDict)
                        {
                            if (ele.Value[0] == valON && ele.Value[1] == valOFF)
                            {
                                bExists = true;
                                _ALVERO010BuzzerPatternIntermittedKind = ele.Key;
                            }
                        }

                        if (!bExists)
                        {
                            valON = (ushort)BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][0];
                            valOFF = (ushort)BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][1];
                            e2promManager.Write(E2PROMConstants.SET_BUZZER_ON_TIME_OFFSET, valON);
                            e2promManager.Write(E2PROMConstants.SET_BUZZER_OFF_TIME_OFFSET, valOFF);
                            _ALVERO010BuzzerPatternIntermittedKind = BuzzerPatternIntermittedKind.IntermittedKind1;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return _ALVERO010BuzzerPatternIntermittedKind;
            }
            // Values below zero are ignored. The constructor adds every enum value to
            // BuzzerPatternDict, so each non-negative declared kind has a pair to write.
            set
            {
                if (value < 0)
                {
                    return;
                }
                if (State == STATE.CONNECTED)
                {
                    ushort valON = (ushort)BuzzerPatternDict[value][0];
                    ushort valOFF = (ushort)BuzzerPatternDict[value][1];
                    e2promManager.Write(E2PROMConstants.SET_BUZZER_ON_TIME_OFFSET, valON);
                    e2promManager.Write(E2PROMConstants.SET_BUZZER_OFF_TIME_OFFSET, valOFF);
                }
                _ALVERO010BuzzerPatternIntermittedKind = value;

            }
        }

        //** P_ALVERO-010
        public Dictionary<BuzzerFrequencyLevel, int> BuzzerFrequencyLevelDict { get; set; }
        /// <summary>
        /// Each entry is {ON time, OFF time} at index 0 and 1, filled from settings in the
        /// constructor.
        /// </summary>
        public Dictionary<BuzzerPatternIntermittedKind, int[]> BuzzerPatternDict { get; set; }
        /// <summary>
        /// Returns null when the buzzer is off or the model is disconnected; IsBuzzerOn is itself
        /// an EEPROM read. A stored 0 or anything above 0x3C (60) is rewritten to 0x3C, so a
        /// non-null result is always between 1 and 60.
        /// </summary>
        public int? ALVERO010TimeToAlert
        {
            get
            {
                if (IsBuzzerOn && State == STATE.CONNECTED)
                {
                    try
                    {
                        byte time = 0xff;
                        e2promManager.Read(E2PROMConstants.SET_BUZZER_TIME_OFFSET, ref time);
                        if (time == 0x00 || time > 0x3c)
                        {
                            time = 0x3c;
                            e2promManager.Write(E2PROMConstants.SET_BUZZER_TIME_OFFSET, time);
                        }
                        return time;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return null;
            }
            // Null is ignored. The byte cast keeps the low 8 bits, so 300 would be stored as 44.
            // The setter does no range check; the getter repairs out-of-range bytes on its next
            // read.
            set
            {
                if (value.HasValue && State == STATE.CONNECTED)
                {
                    try
                    {
                        byte time = (byte)value.Value;
                        e2promManager.Write(E2PROMConstants.SET_BUZZER_TIME_OFFSET, time);
                    }
                    catch
                    {
                        Disconnect();
                    }
                }

            }
        }
        /// <summary>
        /// Reads GSensor_Sensitive_Default as a percent and converts it to the register scale with
        /// the GSensorSensitive setter's formula: 0x7F minus value*126/100, truncated. A setting of
        /// 50 gives 127 - 63 = 64. A missing or unparsable setting uses
        /// G_SENSOR_SENSITIVE_DEFAULT_NOFIND, which goes through the same conversion.
        /// </summary>
        public byte GSensorSensitiveDefault
        {
            get
            {
                byte _Val = 0xFF;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_Sensitive_Default"]);
                    if (val != null)
                    {
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_SENSITIVE_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_SENSITIVE_DEFAULT_NOFIND;
                }
                _GSensorSensitiveDefault = (byte)(0x7F - (_Val * 126) / 100d);
                return _GSensorSensitiveDefault;
            }
        }
        /// <summary>
        /// Raw byte with no conversion, reread from settings on every access. A missing key or a
        /// value that is not a byte gives the NOFIND constant.
        /// </summary>
        public byte GSensorWekeUpHPFOnDefault
        {
            get
            {
                byte _Val = E2PROMConstants.G_SENSOR_WAKEUP_HPF_DEFAULT_NOFIND;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_WekeUpHPFOn_Default"]);
                    if (val != null)
                    {
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_WAKEUP_HPF_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_WAKEUP_HPF_DEFAULT_NOFIND;
                }
                _GSensorWekeUpHPFOnDefault = _Val;
                return _GSensorWekeUpHPFOnDefault;
            }
        }
        /// <summary>
        /// Same lookup as GSensorWekeUpHPFOnDefault for the wake-up frequency setting.
        /// VerifyParameter and GsensorHPFReturnToDefault write this byte as is.
        /// </summary>
        public byte GSensorWakeUpHPFFrequencyStateDefault
        {
            get
            {
                byte _Val = E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_DEFAULT_NOFIND;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_WakeUpHPFFrequency_State_Default"]);
                    if (val != null)
                    {
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_DEFAULT_NOFIND;
                }
                _GSensorWakeUpHPFFrequencyStateDefault = _Val;
                return _GSensorWakeUpHPFFrequencyStateDefault;
            }
        }
        /// <summary>
        /// Same lookup for the measurement resolution setting, used only by VerifyParameter.
        /// </summary>
        public byte GSensorMeasurementResolutionStateDefault
        {
            get
            {
                byte _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_DEFAULT_NOFIND;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_MeasurementResolution_State_Default"]);
                    if (val != null)
                    {
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_DEFAULT_NOFIND;
                }
                _GSensorMeasurementResolutionStateDefault = _Val;
                return _GSensorMeasurementResolutionStateDefault;
            }
        }
        /// <summary>
        /// Same lookup for the measurement switch setting, used by VerifyParameter and
        /// GsensorHPFReturnToDefault.
        /// </summary>
        public byte GSensorMeasurementHPFOnDefault
        {
            get
            {
                byte _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_DEFAULT_NOFIND;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_MeasurementHPFOn_Default"]);
                    if (val != null)
                    {
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_DEFAULT_NOFIND;
                }
                _GSensorMeasurementHPFOnDefault = _Val;
                return _GSensorMeasurementHPFOnDefault;
            }
        }
        /// <summary>
        /// Same lookup for the measurement frequency setting, used by VerifyParameter and
        /// GsensorHPFReturnToDefault.
        /// </summary>
        public byte GSensorMeasurementHPFFrequencyStateDefault
        {
            get
            {
                byte _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_DEFAULT_NOFIND;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_MeasurementHPFFrequency_State_Default"]);
                    if(val != null)
                    {                    
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_DEFAULT_NOFIND;
                }
                _GSensorMeasurementHPFFrequencyStateDefault = _Val;
                return _GSensorMeasurementHPFFrequencyStateDefault;
            }
        }
        /// <summary>
        /// Same lookup for the measurement rate setting, used only by VerifyParameter.
        /// </summary>
        public byte GSensorMeasurementFrequencyStateDefault
        {
            get
            {
                byte _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_DEFAULT_NOFIND;
                try
                {
                    string val = Convert.ToString(ConfigurationManager.AppSettings["GSensor_MeasurementFrequency_State_Default"]);
                    if (val != null)
                    {
                        _Val = Convert.ToByte(val);
                    }
                    else
                    {
                        _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_DEFAULT_NOFIND;
                    }
                }
                catch
                {
                    _Val = E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_DEFAULT_NOFIND;
                }
                _GSensorMeasurementFrequencyStateDefault = _Val;
                return _GSensorMeasurementFrequencyStateDefault;
            }
        }

        /// <summary>
        /// Converts the click register back to a percent in integer math: 100*(0x7F - reg)/126.
        /// Register 64 gives 6300/126 = 50, 1 gives 100, and 0x7F gives 0. A register of 0 or above
        /// 0x7F is first replaced by GSensorSensitiveDefault and written back. A disconnected model
        /// or a failed read returns 0.
        /// </summary>
        public int GSensorSensitive
        {
            get
            {
                int ret15 = 0x00;
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte val_11 = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_CLICK_OFFSET, ref val_11);
                        if(val_11 > 0x7F || val_11 == 0x00)
                        {
                            val_11 = GSensorSensitiveDefault;
                            e2promManager.Write(E2PROMConstants.G_SENSOR_CLICK_OFFSET, val_11);
                        }
                        ret15 = 100 * (0x7F - val_11) / 126;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ret15;
            }
            // Inverse of the getter, computed in double and truncated by the byte cast. 33 gives
            // 127 - 41.58 = 85.42, stored as 85, which reads back as 100*42/126 = 33. The value is
            // logged before the write and is not compared with the current byte.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte setVal = (byte)(0x7F - (value * 126) / 100d);
                        ALVEROLogManager.WriteLogInfo(string.Format("GSensor;  Set value >> {0}", setVal));
                        e2promManager.Write(E2PROMConstants.G_SENSOR_CLICK_OFFSET, setVal);
                        OnPropertyChanged("GSensorSensitive");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// True only when the raw byte is 1. The 0xFF returned for a disconnected or failed read
        /// counts as off.
        /// </summary>
        public bool IsGSensorWekeUpHPFOn
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        return this._GSensorWekeUpHPFOn == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            // This setter always raises the event; the private setter raises it again when the
            // byte actually changes.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {                    
                        byte setVal = value ? (byte)1 : (byte)0;
                        _GSensorWekeUpHPFOn = setVal;
                        OnPropertyChanged("IsGSensorWekeUpHPFOn");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// No State check here: the private getter returns 0xFF when disconnected, which matches no
        /// case and leaves the MAX default. The setter relies on the private setter, which writes
        /// only while connected and only on change.
        /// </summary>
        public GSensorWakeUpHPFFrequencyLevel GSensorWakeUpHPFFrequencyState
        {
            get
            {
                GSensorWakeUpHPFFrequencyLevel ret = GSensorWakeUpHPFFrequencyLevel.MAX;

                switch (this._GSensorWakeUpHPFFrequencyState)
                {
                    case 0:
                        ret = GSensorWakeUpHPFFrequencyLevel.MAX;
                        break;
                    case 1:
                        ret = GSensorWakeUpHPFFrequencyLevel.High;
                        break;
                    case 2:
                        ret = GSensorWakeUpHPFFrequencyLevel.Middle;
                        break;
                    case 3:
                        ret = GSensorWakeUpHPFFrequencyLevel.Low;
                        break;
                }

                return ret;
            }
            set
            {
                switch (value)
                {
                    case GSensorWakeUpHPFFrequencyLevel.MAX:
                        _GSensorWakeUpHPFFrequencyState = 0;
                        break;
                    case GSensorWakeUpHPFFrequencyLevel.High:
                        _GSensorWakeUpHPFFrequencyState = 1;
                        break;
                    case GSensorWakeUpHPFFrequencyLevel.Middle:
                        _GSensorWakeUpHPFFrequencyState = 2;
                        break;
                    case GSensorWakeUpHPFFrequencyLevel.Low:
                        _GSensorWakeUpHPFFrequencyState = 3;
                        break;
                }
            }
        }

        /// <summary>
        /// Bytes 0, 1 and 2 map to normal, High and Low; any other byte reads as normal. The setter
        /// reads the device first and skips identical writes.
        /// </summary>
        public GSensorMeasurementResolutionLevel GSensorMeasurementResolutionState
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        GSensorMeasurementResolutionLevel ret = GSensorMeasurementResolutionLevel.normal;
                        byte val = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET, ref val);
                        switch (val)
                        {
                            case 0:
                                ret = GSensorMeasurementResolutionLevel.normal;
                                break;
                            case 1:
                                ret = GSensorMeasurementResolutionLevel.High;
                                break;
                            case 2:
                                ret = GSensorMeasurementResolutionLevel.Low;
                                break;
                        }
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return GSensorMeasurementResolutionLevel.normal;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (this.GSensorMeasurementResolutionState == value)
                    {
                        return;
                    }
                    try
                    {
                        switch (value)
                        {
                            case GSensorMeasurementResolutionLevel.normal:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET, (byte)0);
                                break;
                            case GSensorMeasurementResolutionLevel.High:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET, (byte)1);
                                break;
                            case GSensorMeasurementResolutionLevel.Low:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET, (byte)2);
                                break;
                        }
                        OnPropertyChanged("GSensorMeasurementResolutionState");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// The setter raises no event itself; the private setter raises IsGSensorMeasurementHPFOn
        /// when the byte changes.
        /// </summary>
        public bool IsGSensorMeasurementHPFOn
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        return this._GSensorMeasurementHPFOn == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {

                        byte setVal = value ? (byte)1 : (byte)0;
                        _GSensorMeasurementHPFOn = setVal;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Values 0 to 3 map to MAX, High, Middle and Low; the 0xFF from a failed private read
        /// reads as MAX. The setter compares through this getter first, so an unchanged level
        /// writes nothing and raises no event.
        /// </summary>
        public GSensorMeasurementHPFFrequencyLevel GSensorMeasurementHPFFrequencyState
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        GSensorMeasurementHPFFrequencyLevel ret = GSensorMeasurementHPFFrequencyLevel.MAX;

                        switch (this._GSensorMeasurementHPFFrequencyState)
                        {
                            case 0:
                                ret = GSensorMeasurementHPFFrequencyLevel.MAX;
                                break;
                            case 1:
                                ret = GSensorMeasurementHPFFrequencyLevel.High;
                                break;
                            case 2:
                                ret = GSensorMeasurementHPFFrequencyLevel.Middle;
                                break;
                            case 3:
                                ret = GSensorMeasurementHPFFrequencyLevel.Low;
                                break;
                        }

                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return GSensorMeasurementHPFFrequencyLevel.MAX;
                
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (this.GSensorMeasurementHPFFrequencyState == value)
                    {
                        return;
                    }
                    try
                    {
                        switch (value)
                        {
                            case GSensorMeasurementHPFFrequencyLevel.MAX:
                                _GSensorMeasurementHPFFrequencyState = 0;
                                break;
                            case GSensorMeasurementHPFFrequencyLevel.High:
                                _GSensorMeasurementHPFFrequencyState = 1;
                                break;
                            case GSensorMeasurementHPFFrequencyLevel.Middle:
                                _GSensorMeasurementHPFFrequencyState = 2;
                                break;
                            case GSensorMeasurementHPFFrequencyLevel.Low:
                                _GSensorMeasurementHPFFrequencyState = 3;
                                break;
                        }
                        OnPropertyChanged("GSensorMeasurementHPFFrequencyState");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Bytes 1 to 7 and 9 map to the enum. Byte 8 and every other value read as FREQUENCY_1Hz,
        /// as does a disconnected model.
        /// </summary>
        public GSensorMeasurementFrequencyLevel GSensorMeasurementFrequencyState
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        GSensorMeasurementFrequencyLevel ret = GSensorMeasurementFrequencyLevel.FREQUENCY_1Hz;
                        byte val = 0xff;
                        e2promManager.Read(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, ref val);
                        switch (val)
                        {
                            case 1:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_1Hz;
                                break;
                            case 2:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_10Hz;
                                break;
                            case 3:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_25Hz;
                                break;
                            case 4:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_50Hz;
                                break;
                            case 5:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_100Hz;
                                break;
                            case 6:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_200Hz;
                                break;
                            case 7:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_400Hz;
                                break;
                            case 9:
                                ret = GSensorMeasurementFrequencyLevel.FREQUENCY_1kHN5kL;
                                break;

                        }

                        return ret;

                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return GSensorMeasurementFrequencyLevel.FREQUENCY_1Hz;

            }
            // Writes the byte code for the chosen rate, the reverse of the getter's table, after
            // skipping unchanged values.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (this.GSensorMeasurementFrequencyState == value)
                    {
                        return;
                    }
                    try
                    {
                        switch (value)
                        {
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_1Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)1);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_10Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)2);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_25Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)3);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_50Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)4);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_100Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)5);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_200Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)6);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_400Hz:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)7);
                                break;
                            case GSensorMeasurementFrequencyLevel.FREQUENCY_1kHN5kL:
                                e2promManager.Write(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, (byte)9);
                                break;

                        }
                        OnPropertyChanged("GSensorMeasurementFrequencyState");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no colors were parsed from the label data. Otherwise it reads the
        /// color bytes and returns the table entry whose R, G and B match the first three. If none
        /// matches, entry 0 is written to the device and returned. While disconnected, entry 0 is
        /// returned.
        /// </summary>
        public ColorInformation DeviceColor
        {
            get
            {
                if (ColorInformationDict == null || ColorInformationDict.Count == 0)
                {
                    return null;
                }
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] colorBytes = new byte[E2PROMConstants.LORNEREN_COLOR_SIZE];
                        e2promManager.Read(E2PROMConstants.LORNEREN_COLOR_OFFSET, (uint)colorBytes.Length, colorBytes);
                        byte valR = colorBytes[0];
                        byte valG = colorBytes[1];
                        byte valB = colorBytes[2];
                        foreach (KeyValuePair<int, ColorInformation> ele in ColorInformationDict)
                        {
                            if (ele.Value.R == valR && ele.Value.G == valG && ele.Value.B == valB)
                            {
                                return ele.Value;
                            }
                        }
                        {
                            colorBytes[0] = ColorInformationDict[0].R;
                            colorBytes[1] = ColorInformationDict[0].G;
                            colorBytes[2] = ColorInformationDict[0].B;
                            e2promManager.Write(E2PROMConstants.LORNEREN_COLOR_OFFSET, (uint)colorBytes.Length, colorBytes);
                            return ColorInformationDict[0];
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return ColorInformationDict[0];
            }
            // Fills an array of LORNEREN_COLOR_SIZE with R, G and B, so any bytes after the third
            // are written as 0.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] colorBytes = new byte[E2PROMConstants.LORNEREN_COLOR_SIZE];
                        colorBytes[0] = value.R;
                        colorBytes[1] = value.G;
                        colorBytes[2] = value.B;
                        e2promManager.Write(E2PROMConstants.LORNEREN_COLOR_OFFSET, (uint)colorBytes.Length, colorBytes);
                        OnPropertyChanged("DeviceColor");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Built once from label items of type ColorLabel whose Option holds "R,G,B"; "255,0,0"
        /// becomes R=255, G=0, B=0, and extra fields are ignored. Entries with fewer than three
        /// fields or a part that is not a byte are skipped. Keys therefore run consecutively from 0
        /// in item order, and entry 0 is the fallback color.
        /// </summary>
        public Dictionary<int, ColorInformation> ColorInformationDict
        {
            get
            {
                if (_ColorInformationDict == null)
                {
                    _ColorInformationDict = new Dictionary<int, ColorInformation>();
                    int cntColor = 0;
                    foreach (ItemInfo ele in LabelManager.XmlRoot.Contents.Item)
                    {
                        if (ele.Type.Equals("ColorLabel"))
                        {
                            string[] colorValue = ele.Option.Split(',');
                            if (colorValue.Length >= 3)
                            {
                                byte[] colorBytes = new byte[3];
                                try
                                {
                                    colorBytes[0] = byte.Parse(colorValue[0]);
                                    colorBytes[1] = byte.Parse(colorValue[1]);
                                    colorBytes[2] = byte.Parse(colorValue[2]);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                                ColorInformation colInf = new ColorInformation();
                                colInf.Name = ele.Name;
                                colInf.Label = ele.Label;
                                colInf.R = colorBytes[0];
                                colInf.G = colorBytes[1];
                                colInf.B = colorBytes[2];
                                _ColorInformationDict.Add(cntColor, colInf);
                                cntColor++;
                            }
                        }
                    }
                    return _ColorInformationDict;
                }
                else
                {
                    return _ColorInformationDict;
                }
            }
        }
        /// <summary>
        /// Reads the serial and copies it into RegManager.SerialNo when it differs. The registered
        /// value is returned in every case, so a disconnected model reports the last serial seen.
        /// </summary>
        public string ALVERO010Serial
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        string serial = "";
                        e2promManager.Read(E2PROMConstants.PRODUCT_SERIAL_OFFSET, E2PROMConstants.PRODUCT_SERIAL_SIZE, ref serial);
                        if (!RegManager.SerialNo.Equals(serial))
                        {
                            RegManager.SerialNo = serial;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return RegManager.SerialNo;
            }
        }
        public string ALVERO010FWVersion
        {
            get
            {
                byte[] ret = new byte[E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE];
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        e2promManager.Read(E2PROMConstants.PROGRAM_MAIN_VERSION_OFFSET, (uint)ret.Length, ret);
                        string valReturn = string.Join(".", ret);
                        foreach (byte val in ret)
                        {
                            if (val != 0xFF)
                            {
                                return valReturn;
                            }
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
            // Parses the first four dot-separated parts as bytes. Fewer parts or a bad number
            // fills the whole array with 0xFF: "1.2" fails on the third part. The write still
            // happens, and only a write failure disconnects.
            set
            {
                if (State == STATE.CONNECTED)
                {
                    byte[] setVal = new byte[E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE];
                    try
                    {
                        string[] buf = value.Split('.');
                        for (int cnt = 0; cnt < 4; cnt++)
                        {
                            setVal[cnt] = byte.Parse(buf[cnt]);
                        }
                    }
                    catch
                    {
                        for (int cnt = 0; cnt < setVal.Length; cnt++)
                        {
                            setVal[cnt] = 0xff;
                        }
                    }
                    try
                    {
                        e2promManager.Write(E2PROMConstants.PROGRAM_MAIN_VERSION_OFFSET, (uint)setVal.Length, setVal);
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Raw timestamp string from the EEPROM, or empty when disconnected or on failure.
        /// </summary>
        public string ALVERO010FWVersionTimeStamp
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        string ret = "";
                        e2promManager.Read(E2PROMConstants.PROGRAM_MAIN_TIMESTAMP_OFFSET, E2PROMConstants.PROGRAM_MAIN_TIMESTAMP_SIZE, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Read only when IsInstalledWireless is true, which is a separate EEPROM read of the
        /// module table.
        /// </summary>
        public string ALVERO010WiFiFWVersion
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    if (IsInstalledWireless)
                    {
                        try
                        {
                            byte[] ret = new byte[E2PROMConstants.PROGRAM_WIFI_VERSION_SIZE];
                            e2promManager.Read(E2PROMConstants.PROGRAM_WIFI_VERSION_OFFSET, (uint)ret.Length, ret);
                            string valReturn = string.Join(".", ret);
                            foreach (byte val in ret)
                            {
                                if (val != 0xFF)
                                {
                                    return valReturn;
                                }
                            }
                        }
                        catch
                        {
                            Disconnect();
                        }
                    }
                }
                return "-";
            }
        }
        /// <summary>
        /// Same join-with-dots and all-0xFF rule as ALVERO010FWVersion, for the second-stage
        /// version area.
        /// </summary>
        public string ALVERO010BootVersion
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] ret = new byte[E2PROMConstants.PROGRAM_2ND_VERSION_SIZE];
                        e2promManager.Read(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, (uint)ret.Length, ret);
                        string valReturn = string.Join(".", ret);
                        foreach (byte val in ret)
                        {
                            if (val != 0xFF)
                            {
                                return valReturn;
                            }
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
        }
        /// <summary>
        /// Formats the bytes as colon-separated hex, so 0x00, 0x1A, 0x2B ... become "00:1A:2B:...".
        /// Six bytes all 0xFF give "-". The read happens only when the wireless module is present.
        /// </summary>
        public string ALVERO010WiFiMACAddress
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        if (IsInstalledWireless)
                        {
                            byte[] ret = new byte[E2PROMConstants.PROGRAM_WIFI_MAC_SIZE];
                            e2promManager.Read(E2PROMConstants.PROGRAM_WIFI_MAC_OFFSET, (uint)ret.Length, ret);
                            if (ret[0] != 0xFF || ret[1] != 0xFF || ret[2] != 0xFF || ret[3] != 0xFF || ret[4] != 0xFF || ret[5] != 0xFF)
                            {
                                return BitConverter.ToString(ret).Replace('-', ':');
                            }
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
        }
        /// <summary>
        /// Same formatting and blank check as ALVERO010WiFiMACAddress, gated on IsInstalledEther.
        /// </summary>
        public string ALVERO010EtherMACAddress
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        if (IsInstalledEther)
                        {
                            byte[] ret = new byte[E2PROMConstants.J2534_ETHER_MAC_SIZE];
                            e2promManager.Read(E2PROMConstants.J2534_ETHER_MAC_OFFSET, (uint)ret.Length, ret);
                            if (ret[0] != 0xFF || ret[1] != 0xFF || ret[2] != 0xFF || ret[3] != 0xFF || ret[4] != 0xFF || ret[5] != 0xFF)
                            {
                                return BitConverter.ToString(ret).Replace('-', ':');
                            }
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
            // Expects one dot-separated decimal number per MAC byte, unlike the getter's colon hex
            // output. There is no State check: with no connection or bad input, the exception is
            // caught and Disconnect runs.
            set
            {
                byte[] setVal = new byte[E2PROMConstants.J2534_ETHER_MAC_SIZE];
                try
                {
                    string[] buf = value.Split('.');
                    for (int cnt = 0; cnt < E2PROMConstants.J2534_ETHER_MAC_SIZE; cnt++)
                    {
                        setVal[cnt] = byte.Parse(buf[cnt]);
                    }
                    e2promManager.Write(E2PROMConstants.J2534_ETHER_MAC_OFFSET, (uint)setVal.Length, setVal);
                }
                catch
                {
                    Disconnect();
                }
                
            }
        }

        /// <summary>
        /// Reads the whole module table on every call and tests one entry; both 0 and 0xFF mean not
        /// installed.
        /// </summary>
        public bool IsInstalledWireless
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] module = new byte[E2PROMConstants.PRODUCT_MODULE_SIZE];
                        e2promManager.Read(E2PROMConstants.PRODUCT_MODULE_OFFSET, (uint)module.Length, module);
                        if (module[E2PROMConstants.PRODUCT_MODULE_OFFSET_WIRELESS] != 0xff &&
                            module[E2PROMConstants.PRODUCT_MODULE_OFFSET_WIRELESS] != 0)
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same module-table test for the Ether entry; ALVERO010EtherMACAddress depends on it.
        /// </summary>
        public bool IsInstalledEther
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] module = new byte[E2PROMConstants.PRODUCT_MODULE_SIZE];
                        e2promManager.Read(E2PROMConstants.PRODUCT_MODULE_OFFSET, (uint)module.Length, module);
                        if (module[E2PROMConstants.PRODUCT_MODULE_OFFSET_ETHER] != 0xff &&
                            module[E2PROMConstants.PRODUCT_MODULE_OFFSET_ETHER] != 0)
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same module-table test for the SD entry.
        /// </summary>
        public bool IsInstalledSD
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {

                        byte[] module = new byte[E2PROMConstants.PRODUCT_MODULE_SIZE];
                        e2promManager.Read(E2PROMConstants.PRODUCT_MODULE_OFFSET, (uint)module.Length, module);
                        if (module[E2PROMConstants.PRODUCT_MODULE_OFFSET_SD] != 0xff && 
                            module[E2PROMConstants.PRODUCT_MODULE_OFFSET_SD] != 0)
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Same module-table test for the G-sensor entry.
        /// </summary>
        public bool IsInstalledGSensor
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {

                        byte[] module = new byte[E2PROMConstants.PRODUCT_MODULE_SIZE];
                        e2promManager.Read(E2PROMConstants.PRODUCT_MODULE_OFFSET, (uint)module.Length, module);
                        if (module[E2PROMConstants.PRODUCT_MODULE_OFFSET_GSENSOR] != 0xff &&
                            module[E2PROMConstants.PRODUCT_MODULE_OFFSET_GSENSOR] != 0)
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Set on connect from whether the interface passed in was USB.
        /// </summary>
        public bool ALVERO010UsbMode { get; private set; }

        /// <summary>
        /// False when no EEPROM manager exists yet; otherwise reports whatever e2promManager
        /// tracks.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (e2promManager == null)
                {
                    return false;
                }
                return e2promManager.IsDirty;
            }
        }
        public UpdateStatusModel UpdateStatusModel { get; set; }
        /// <summary>
        /// SDCardFormatStart sets it before the background format and clears it on every exit of
        /// the task.
        /// </summary>
        public bool IsSDCardFormat
        {
            get
            {
                return _IsSDCardFormat;
            }
            set
            {
                _IsSDCardFormat = value;
                OnPropertyChanged("IsSDCardFormat");
            }
        }
        /// <summary>
        /// Progress of the background SD format, written from the format task's thread.
        /// </summary>
        public FormatState SDCardFormatState
        {
            get
            {
                return _SDCardFormatState;
            }
            set
            {
                _SDCardFormatState = value;
                OnPropertyChanged("SDCardFormatState");
            }
        }
        // 無線接続タブの情報を通信して取得する
        public string SSIDWiFiInfra
        {
            // Returns the stored SSID, possibly empty; "-" appears only when disconnected or on
            // failure.
            get
            {
                if (State == STATE.CONNECTED)
                {
                    string ret = "";
                    try
                    {
                        e2promManager.Read(E2PROMConstants.WIFI_INFRA_SSID_OFFSET, E2PROMConstants.WIFI_INFRA_SSID_SIZE, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }

        }
        /// <summary>
        /// The raw byte is cast to the enum without a range check; AUTO is returned when
        /// disconnected.
        /// </summary>
        public E2PROMConstants.WIFI_INFRA_DHCP IsCheckedAutoIPAdressWiFiInfra
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte ret = 0;
                        e2promManager.Read(E2PROMConstants.WIFI_INFRA_DHCP_OFFSET, ref ret);
                        return (E2PROMConstants.WIFI_INFRA_DHCP)ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return E2PROMConstants.WIFI_INFRA_DHCP.AUTO;
            }
        }
        /// <summary>
        /// Four bytes a, b, c, d become "a.b.c.d" in decimal; all four at 0xFF means not set and
        /// gives "-".
        /// </summary>
        public string IPAdressWiFiInfra
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] ret = new byte[4];
                        e2promManager.Read(E2PROMConstants.WIFI_INFRA_IPADDRESS_OFFSET, 4, ret);
                        if (ret != null && ret.Length == 4)
                        {
                            if (ret[0] != 0xFF || ret[1] != 0xFF || ret[2] != 0xFF || ret[3] != 0xFF)
                            {
                                return (Convert.ToString(ret[0]) + "." + Convert.ToString(ret[1]) + "." + Convert.ToString(ret[2]) + "." + Convert.ToString(ret[3]));
                            }
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
        }
        /// <summary>
        /// Same as SSIDWiFiInfra, for the peer-to-peer SSID.
        /// </summary>
        public string SSIDWiFiPTP
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    string ret = "";
                    try
                    {
                        e2promManager.Read(E2PROMConstants.WIFI_P2P_SSID_OFFSET, E2PROMConstants.WIFI_P2P_SSID_SIZE, ref ret);
                        return ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
        }
        /// <summary>
        /// Channels 0 and 255 both mean unset and give "-". Other values are returned as decimal
        /// text, which CheckWiFiPTPChannel and ValidateForSaveSetting compare with "12" and "13".
        /// </summary>
        public string ChannelWiFiPTP
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte channel = 0;
                        e2promManager.Read(E2PROMConstants.WIFI_PEER2PEER_CH_OFFSET, ref channel);
                        switch(channel)
                        {
                            case 0:
                            case 255:
                                break;
                            default:
                                return Convert.ToString(channel);
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
        }
        /// <summary>
        /// The raw byte is cast to the enum without a range check; AUTO is returned when
        /// disconnected.
        /// </summary>
        public E2PROMConstants.WIFI_PTP_DHCP IsCheckedAutoIPAdressWiFiPTP
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte ret = 0;
                        e2promManager.Read(E2PROMConstants.WIFI_PEER2PEER_DHCP_OFFSET, ref ret);
                        return (E2PROMConstants.WIFI_PTP_DHCP)ret;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return E2PROMConstants.WIFI_PTP_DHCP.AUTO;
            }
        }
        /// <summary>
        /// Same formatting and all-0xFF rule as IPAdressWiFiInfra, for the peer-to-peer address.
        /// </summary>
        public string IPAddressWiFiPTP
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] ret = new byte[4];
                        e2promManager.Read(E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET, 4, ret);
                        if (ret != null && ret.Length == 4)
                        {
                            if (ret[0] != 0xFF || ret[1] != 0xFF || ret[2] != 0xFF || ret[3] != 0xFF)
                            {
                                return (Convert.ToString(ret[0]) + "." + Convert.ToString(ret[1]) + "." + Convert.ToString(ret[2]) + "." + Convert.ToString(ret[3]));
                            }
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return "-";
            }
        }
        public bool IsEnableChangeWiFiPTPSetting
        {
            get
            {
                return _IsEnableChangeWiFiPTPSetting;
            }
            set
            {
                _IsEnableChangeWiFiPTPSetting = value;
                OnPropertyChanged("IsEnableChangeWiFiPTPSetting");
            }
        }

        /// <summary>
        /// Looks up the registered serial in the Bluetooth-to-COM map. An empty map, a missing
        /// serial or a disconnected model gives "-".
        /// </summary>
        public string ComPorNumberBluetooth
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    string serial = RegManager.SerialNo;
                    Dictionary<string, string> dict = BluetoothDevices.Bluetooth2Com;
                    foreach (KeyValuePair<string, string> element in dict)
                    {
                        if (dict.ContainsKey(serial))
                        {
                            return dict[serial];
                        }
                    }
                }
                return "-";
            }
        }

        public bool IsEnableDetailedUpdate
        {
            get
            {
                return _IsEnableDetailedUpdate;
            }
            set
            {
                _IsEnableDetailedUpdate = value;
                OnPropertyChanged("IsEnableDetailedUpdate");
            }
        }
        /// <summary>
        /// FixForceUpdate sets it during Connect when the debug tab is open.
        /// </summary>
        public bool IsCheckForceUpdateMode
        {
            get
            {
                return _IsCheckForceUpdateMode;
            }
            set
            {
                _IsCheckForceUpdateMode = value;
                OnPropertyChanged("IsCheckForceUpdateMode");
            }
        }
        /// <summary>
        /// Checked by TryConnect after each attempt and by TryConnectOnce after its single probe.
        /// </summary>
        public bool IsCancelTryConnect { get; set; }

        public bool IsVisibleSDCardTab {
            get
            {
                return _IsVisibleSDCardTab;
            }
            set
            {
                _IsVisibleSDCardTab = value;
                OnPropertyChanged("IsVisibleSDCardTab");
            }
        }
        public bool IsVisibleGSensorTab
        {
            get
            {
                return _IsVisibleGSensorTab;
            }
            set
            {
                _IsVisibleGSensorTab = value;
                OnPropertyChanged("IsVisibleGSensorTab");
            }
        }
        //**デバッグタブ用プロパティ
        public byte[] EEPROMDebugWriteValue { get; set; }
        /// <summary>
        /// Inputs for DebugWriteEEPROM; address plus length must stay within 0xFFF.
        /// </summary>
        public uint EEPROMDebugWriteAddress { get; set; }
        private bool _IsVisibleSDCardTab { get; set; }
        private bool _IsVisibleGSensorTab { get; set; }


        //**P-ALVERO-010 Start***
        public bool IsIntegrationVersionHard
        {
            // True only when the first byte of the integration-version area is 1.
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte[] ret = new byte[E2PROMConstants.PRODUCT_HARD_INTEGRATION_VERSION_SIZE];

                        e2promManager.Read(E2PROMConstants.PRODUCT_HARD_INTEGRATION_VERSION_OFFSET, (uint)ret.Length, ret);
                        if (ret[0] == 1) {
                            return true;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same pattern as ALVERO010Serial: the read value is copied into RegManager.Model_Number,
        /// and the registered value is returned.
        /// </summary>
        public string ALVERO010ModelNumber
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        string ret_String = "";
                        e2promManager.Read(E2PROMConstants.PRODUCT_MODELNUMBER_OFFSET, E2PROMConstants.PRODUCT_MODELNUMBER_SIZE, ref ret_String);
                        if (!RegManager.Model_Number.Equals(ret_String))
                        {
                            RegManager.Model_Number = ret_String;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return RegManager.Model_Number;
            }
        }

        //**WiFi Buzzer
        public bool IsWiFiBuzzerVisible
        {
            // Hidden when the serial starts with "01": "01xx..." gives false and "02xx..." gives
            // true. An empty serial also hides it. ALVERO010Serial is read more than once, and
            // each read goes to the device when connected.
            get
            {
                if (ALVERO010Serial == "") {
                    return false;
                }
                string pattern = ALVERO010Serial.Substring(0, 4);
                Regex regex = new Regex(@"^01");
                return !regex.IsMatch(pattern);
            }
        }

        /// <summary>
        /// Second-buzzer counterpart of IsBuzzerOn: byte 1 means on, and the setter writes 1 or 0
        /// without comparing.
        /// </summary>
        public bool IsWiFiBuzzerOn
        {
            get
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte val = 0xff;
                        e2promManager.Read(E2PROMConstants.SET_WIFI_BUZZER_EN_OFFSET, ref val);
                        return val == 1;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return false;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    try
                    {
                        byte setVal = value ? (byte)1 : (byte)0;
                        e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_EN_OFFSET, setVal);
                        OnPropertyChanged("IsWiFiBuzzerOn");
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
            }
        }
        /// <summary>
        /// Second-buzzer counterpart of ALVERO010BuzzerFrequencyLevel, matched against
        /// WiFi_BuzzerFrequencyLevelDict. An unmatched word is rewritten to Middle.
        /// </summary>
        public BuzzerFrequencyLevel ALVERO010_WiFi_BuzzerFrequencyLevel
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        ushort val = 0xffff;
                        e2promManager.Read(E2PROMConstants.SET_WIFI_BUZZER_FREQ_OFFSET, ref val);
                        foreach (KeyValuePair<BuzzerFrequencyLevel, int> ele in WiFi_BuzzerFrequencyLevelDict)
                        {
                            if (ele.Value == val)
                            {
                                return ele.Key;
                            }
                        }
                        {
                            val = (ushort)WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle];
                            e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_FREQ_OFFSET, val);
                            _ALVERO010_WiFi_BuzzerFrequencyLevel = BuzzerFrequencyLevel.Middle;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }

                }
                return _ALVERO010_WiFi_BuzzerFrequencyLevel;
            }
            // A value below zero keeps the cached level; the cache is updated even while
            // disconnected.
            set
            {
                BuzzerFrequencyLevel valBuzzerFrequencyLevel = _ALVERO010_WiFi_BuzzerFrequencyLevel;

                if (0 <= value)
                {
                    valBuzzerFrequencyLevel = value;
                }

                if (State == STATE.CONNECTED)
                {
                    ushort setVal = (ushort)WiFi_BuzzerFrequencyLevelDict[valBuzzerFrequencyLevel];
                    e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_FREQ_OFFSET, setVal);
                }
                _ALVERO010_WiFi_BuzzerFrequencyLevel = valBuzzerFrequencyLevel;
            }
        }
        /// <summary>
        /// Same rules as ALVERO010BuzzerPattern, including the sticky InvalidPattern cache.
        /// </summary>
        public BuzzerPattern ALVERO010_WiFi_BuzzerPattern
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        byte val = 0xff;
                        if (_ALVERO010_WiFi_BuzzerPattern != BuzzerPattern.InvalidPattern)
                        {
                            e2promManager.Read(E2PROMConstants.SET_WIFI_BUZZER_PATTERN_OFFSET, ref val);
                            _ALVERO010_WiFi_BuzzerPattern = val == (byte)BuzzerPattern.Intermitted ? BuzzerPattern.Intermitted : BuzzerPattern.Continuous;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }

                }
                return _ALVERO010_WiFi_BuzzerPattern;
            }
            set
            {
                if (State == STATE.CONNECTED)
                {
                    if (value != BuzzerPattern.InvalidPattern)
                    {

                        byte setVal = value == BuzzerPattern.Intermitted ? (byte)BuzzerPattern.Intermitted : (byte)BuzzerPattern.Continuous;
                        e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_PATTERN_OFFSET, setVal);
                    }
                }
                _ALVERO010_WiFi_BuzzerPattern = value;
            }

        }
        /// <summary>
        /// Same matching as ALVERO010BuzzerPatternIntermittedKind against WiFi_BuzzerPatternDict.
        /// The last matching kind wins, and no match rewrites both words to Kind1.
        /// </summary>
        public BuzzerPatternIntermittedKind ALVERO010_WiFi_BuzzerPatternIntermittedKind
        {
            get
            {
                if (State == STATE.CONNECTED)
                {

                    try
                    {
                        ushort valON = 0;
                        ushort valOFF = 0;
                        e2promManager.Read(E2PROMConstants.SET_WIFI_BUZZER_ON_TIME_OFFSET, ref valON);
                        e2promManager.Read(E2PROMConstants.SET_WIFI_BUZZER_OFF_TIME_OFFSET, ref valOFF);
                        bool bExists = false;
                        foreach (KeyValuePair<BuzzerPatternIntermittedKind, int[]> ele in WiFi_BuzzerPatternDict)
                        {
                            if (ele.Value[0] == valON && ele.Value[1] == valOFF)
                            {
                                bExists = true;
                                _ALVERO010_WiFi_BuzzerPatternIntermittedKind = ele.Key;
                            }
                        }

                        if (!bExists)
                        {
                            valON = (ushort)WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][0];
                            valOFF = (ushort)WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][1];
                            e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_ON_TIME_OFFSET, valON);
                            e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_OFF_TIME_OFFSET, valOFF);
                            _ALVERO010_WiFi_BuzzerPatternIntermittedKind = BuzzerPatternIntermittedKind.IntermittedKind1;
                        }
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return _ALVERO010_WiFi_BuzzerPatternIntermittedKind;
            }
            set
            {
                if (value < 0)
                {
                    return;
                }
                if (State == STATE.CONNECTED)
                {
                    ushort valON = (ushort)WiFi_BuzzerPatternDict[value][0];
                    ushort valOFF = (ushort)WiFi_BuzzerPatternDict[value][1];
                    e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_ON_TIME_OFFSET, valON);
                    e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_OFF_TIME_OFFSET, valOFF);
                }
                _ALVERO010_WiFi_BuzzerPatternIntermittedKind = value;

            }
        }

        //** P_ALVERO-010
        public Dictionary<BuzzerFrequencyLevel, int> WiFi_BuzzerFrequencyLevelDict { get; set; }
        /// <summary>
        /// {ON time, OFF time} pairs read from the WiFi_IntervalTime settings in the constructor.
        /// </summary>
        public Dictionary<BuzzerPatternIntermittedKind, int[]> WiFi_BuzzerPatternDict { get; set; }
        /// <summary>
        /// Same 1-to-60 repair as ALVERO010TimeToAlert, gated on IsWiFiBuzzerOn.
        /// </summary>
        public int? ALVERO010_WiFi_TimeToAlert
        {
            get
            {
                if (IsWiFiBuzzerOn && State == STATE.CONNECTED)
                {
                    try
                    {
                        byte time = 0xff;
                        e2promManager.Read(E2PROMConstants.SET_WIFI_BUZZER_TIME_OFFSET, ref time);
                        if (time == 0x00 || time > 0x3c)
                        {
                            time = 0x3c;
                            e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_TIME_OFFSET, time);
                        }
                        return time;
                    }
                    catch
                    {
                        Disconnect();
                    }
                }
                return null;
            }
            set
            {
                if (value.HasValue && State == STATE.CONNECTED)
                {
                    try
                    {
                        byte time = (byte)value.Value;
                        e2promManager.Write(E2PROMConstants.SET_WIFI_BUZZER_TIME_OFFSET, time);
                    }
                    catch
                    {
                        Disconnect();
                    }
                }

            }
        }

        //**P-ALVERO-010 End
        public bool IsConnect1stBoot { get; set; }
        /// <summary>
        /// Connect sets it when the device reports drive-recorder mode. RebootEx and ModeFlagChange
        /// move between this flag and IsMode_DriveRecorderToInterface.
        /// </summary>
        public bool IsMode_DriveRecorder { get; private set; }
        public bool IsMode_DriveRecorderToInterface { get; private set; }

        /// <summary>
        /// Static paths computed once when the type initialises: four sit under the executable's
        /// folder, and the timer log sits under the user's Personal folder.
        /// </summary>
        private static string ERRORREPORT_DIRECTRY { get; } = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\ErrorReport";
        private static string TIMERLOG_DIRECTORY { get; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ALVERO-010";
        private static string TOOLBOXLOG_DIRECTORY { get; } = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\Log";
        private static string EEPROMBUCKUP_DIRECTORY { get; } = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\Backup";
        private static string GSENSORSETTING_DIRECTORY { get; } = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\Setting";
        private static string E2PROMDATAFILE_EXTENSION { get; } = ".e2p";
        private static string ARCHIVEFILE_EXTENSION { get; } = ".zip";

        public bool IsSSM4_ExistRetention { get; set; }
        public bool IsSolnera_FlagRetention { get; set; }
        /// <summary>
        /// Status identifier passed to DVIGetSdCardStatus by SDCardCheck.
        /// </summary>
        public UInt32 dwStatusId = 0x00000001;

        //**G-Sensor Advanced Setting  

        public bool IsGSensorAdvancedSetting_state 
        {
            // Plain flag for the G-sensor advanced view, with change notification.
            get
            {
                return this._IsGSensorAdvancedSetting_state;
            }
            set
            {
                this._IsGSensorAdvancedSetting_state = value;
                OnPropertyChanged("IsGSensorAdvancedSetting_state");
            }
        }

        public bool IsReflectSetting_state
        {
            get
            {
                // SettingValueChange, SDInifileCopyFromPC and GSensorTabDisplayClear set this to
                // show whether the current values match the ini snapshot.
                return this._IsReflectSetting_state;
            }
            set
            {
                this._IsReflectSetting_state = value;
                OnPropertyChanged("IsReflectSetting_state");
            }
        }

        public bool IsGsensorNoFilePathName_state 
        {
            get
            {
                // True when no ini file is associated with the G-sensor tab; SDInifileRead and
                // GSensorTabDisplayClear drive it.
                return this._IsGsensorNoFilePathName_state;
            }
            set
            {
                this._IsGsensorNoFilePathName_state = value;
                OnPropertyChanged("IsGsensorNoFilePathName_state");
            }
        }

        /// <summary>
        /// Raises its event only for VALUE_ERROR, so listeners hear about rejected files but not
        /// successes.
        /// </summary>
        public INIFILE_READ_STATE InifileResult 
        {
            get
            {
                return this._InifileResult;
            }
            set
            {
                this._InifileResult = value;
                if (this._InifileResult == INIFILE_READ_STATE.VALUE_ERROR)
                {
                    OnPropertyChanged("InifileResult");
                }
            }
        }

        /// <summary>
        /// Name shown for the loaded ini; ReflectInifileData fills it from the file's own
        /// information section.
        /// </summary>
        public string DisplayFileName {
            get
            {
                return _DisplayFileName;
            }
            set
            {
                _DisplayFileName = value;
                OnPropertyChanged("DisplayFileName");
            }
        }
        public String DisplayFilePath
        {
            get
            {
                return _DisplayFilePath;
            }
            set
            {
                _DisplayFilePath = value;
                OnPropertyChanged("DisplayFilePath");
            }
        }

        /// <summary>
        /// Builds the four buzzer tables from application settings, then starts IDLE with no
        /// managers. Keys come from enum names or numbers: level Middle reads "BuzzerMiddle" and
        /// "WiFi_BuzzerMiddle", and a pattern kind with numeric value 2 reads "IntervalTimeON2" and
        /// "IntervalTimeOFF2". A missing key converts to 0 through Convert.ToInt32(null).
        /// </summary>
        public ALVERO010Model()
        {
            //**P_ALVERO-010
            BuzzerFrequencyLevelDict = new Dictionary<BuzzerFrequencyLevel, int>();
            foreach (BuzzerFrequencyLevel ele in Enum.GetValues(typeof(BuzzerFrequencyLevel)))
            {
                // InvalidFrequency gets no entry in either frequency table.
                if (ele != BuzzerFrequencyLevel.InvalidFrequency)
                {
                    string name = "Buzzer" + ele.ToString();
                    int val = Convert.ToInt32(ConfigurationManager.AppSettings[name]);
                    BuzzerFrequencyLevelDict.Add(ele, val);
                }
            }

            BuzzerPatternDict = new Dictionary<BuzzerPatternIntermittedKind, int[]>();
            foreach (BuzzerPatternIntermittedKind ele in Enum.GetValues(typeof(BuzzerPatternIntermittedKind)))
            {
                String nameON = "IntervalTimeON" + (int)ele;
                String nameOFF = "IntervalTimeOFF" + (int)ele;
                int valON = Convert.ToInt32(ConfigurationManager.AppSettings[nameON]);
                int valOFF = Convert.ToInt32(ConfigurationManager.AppSettings[nameOFF]);
                BuzzerPatternDict.Add(ele, new int[2] { valON, valOFF });
            }

            //** WiFi BuzzerDictionary P-ALVERO-010
            WiFi_BuzzerFrequencyLevelDict = new Dictionary<BuzzerFrequencyLevel, int>();
            foreach (BuzzerFrequencyLevel ele in Enum.GetValues(typeof(BuzzerFrequencyLevel)))
            {
                if (ele != BuzzerFrequencyLevel.InvalidFrequency)
                {
                    string name = "WiFi_Buzzer" + ele.ToString();
                    int val = Convert.ToInt32(ConfigurationManager.AppSettings[name]);
                    WiFi_BuzzerFrequencyLevelDict.Add(ele, val);
                }
            }
            WiFi_BuzzerPatternDict = new Dictionary<BuzzerPatternIntermittedKind, int[]>();
            foreach (BuzzerPatternIntermittedKind ele in Enum.GetValues(typeof(BuzzerPatternIntermittedKind)))
            {
                String nameON = "WiFi_IntervalTimeON" + (int)ele;
                String nameOFF = "WiFi_IntervalTimeOFF" + (int)ele;
                int valON = Convert.ToInt32(ConfigurationManager.AppSettings[nameON]);
                int valOFF = Convert.ToInt32(ConfigurationManager.AppSettings[nameOFF]);
                WiFi_BuzzerPatternDict.Add(ele, new int[2] { valON, valOFF });
            }

            ALVEROConnectManager = null;
            e2promManager = null;
            State = STATE.IDLE;
        }
        /// <summary>
        /// Forwards any UpdateStatusModel change as an UpdateStatus change on this model.
        /// </summary>
        private void OnPropertyChanged_UpdateStatus(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged("UpdateStatus");
        }
        /// <summary>
        /// Only turns force-update mode on; it never clears it.
        /// </summary>
        private void FixForceUpdate()
        {
            if (IsDebugTabOpend)
            {
                IsCheckForceUpdateMode = true;
            }
        }
        /// <summary>
        /// Repairs stored parameters through e2promManager with no State checks, so Connect can
        /// call it before State becomes CONNECTED. Each rule reads a byte or word and writes a
        /// replacement only when its predicate marks the value invalid. The network defaults come
        /// first, so the consistency block sees a defined network type.
        /// </summary>
        private void VerifyParameter()
        {
            // With x => x == 0xFF, an unset byte is replaced and any other value is kept.
            void e2prom_setDefaultByte(uint offset, byte value, Func<byte, bool> compr)
            {
                byte current = 0;
                e2promManager.Read(offset, ref current);
                if (compr(current))
                {
                    e2promManager.Write(offset, value);
                }
            }
            // Word-sized version of the same rule, used for buzzer frequencies and ON/OFF times.
            void e2prom_setDefaultWord(uint offset, ushort value, Func<ushort, bool> compr)
            {
                ushort current = 0;
                e2promManager.Read(offset, ref current);
                if (compr(current))
                {
                    e2promManager.Write(offset, value);
                }
            }

            // Later rules accept a buzzer frequency word only if it equals the configured High,
            // Middle or Low value, and ON/OFF words only if they equal Kind1's or Kind2's,
            // otherwise Kind1. Time thresholds of 0 or above 0x3C become 0x3C. The GPS kind
            // becomes 0x01 when it is zero or has upper-nibble bits set, so 0x12 is reset and 0x03
            // is kept.
            ALVEROLogManager.WriteLogDebug("VerifyParameter;  start");
            //接続先のセットが未設定の場合は、Bluetoothに設定
            e2prom_setDefaultByte(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH, (x) => x == 0xFF);
            //WiFiのリージョンが未設定の場合は、北米
            e2prom_setDefaultByte(E2PROMConstants.WIFI_REGION_OFFSET, (byte)WiFiRegionKind.NORTH_AMERICA, (x) => x == 0xFF);
            //インフラ認証、PTP認証のパラメータが未設定の場合、システム判定で対応する。
            e2prom_setDefaultByte(E2PROMConstants.WIFI_INFRA_AUTH_OFFSET, 0x08, (x) => x == 0xFF);
            // Same unset-to-default rule for the infra DHCP byte and the peer-to-peer auth and
            // DHCP bytes.
            e2prom_setDefaultByte(E2PROMConstants.WIFI_INFRA_DHCP_OFFSET, 0x00, (x) => x == 0xFF);
            e2prom_setDefaultByte(E2PROMConstants.WIFI_PEER2PEER_AUTH_OFFSET, 0x03, (x) => x == 0xFF);
            e2prom_setDefaultByte(E2PROMConstants.WIFI_PEER2PEER_DHCP_OFFSET, 0x00, (x) => x == 0xFF);
            e2prom_setDefaultByte(E2PROMConstants.WIFI_INFRASTRUCTURE_EN_OFFSET, 0xFF, (x) => x == 0xFF);
            e2prom_setDefaultByte(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, 0xFF, (x) => x == 0xFF);
            //接続関連の情報整合性チェック。整合しない場合は、「接続先のセットが未設定の場合は、Bluetoothに設定」を適用する
            {
                // Each check below that fails disables its mode with 0xFF and switches the network
                // type to Bluetooth.
                byte valNetwork = 0xff;
                e2promManager.Read(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, ref valNetwork);
                switch ((E2PROMConstants.WIFI_NETWORK_TYPE)valNetwork)
                {
                    case E2PROMConstants.WIFI_NETWORK_TYPE.INFRA:
                        string strInfraSSID = "";
                        e2promManager.Read(E2PROMConstants.WIFI_INFRA_SSID_OFFSET, E2PROMConstants.WIFI_INFRA_SSID_SIZE, ref strInfraSSID);
                        // An empty SSID string counts as not configured.
                        if (strInfraSSID.Length == 0)
                        {
                            ALVEROLogManager.WriteLogDebug("VerifyParameter;  Infra SSID is not set, disable Infra, Enable bluetooth");
                            e2promManager.Write(E2PROMConstants.WIFI_INFRASTRUCTURE_EN_OFFSET, (byte)0xff);
                            e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH);
                        }
                        // This check runs even if the SSID check already switched to Bluetooth. A
                        // non-AUTO setting needs a static address, and four 0xFF bytes mean there
                        // is none.
                        byte valInfraDHCP = 0;
                        e2promManager.Read(E2PROMConstants.WIFI_INFRA_DHCP_OFFSET, ref valInfraDHCP);
                        if (valInfraDHCP != (byte)E2PROMConstants.WIFI_INFRA_DHCP.AUTO)
                        {
                            byte[] valInfraIP = new byte[4];
                            e2promManager.Read(E2PROMConstants.WIFI_INFRA_IPADDRESS_OFFSET, 4, valInfraIP);
                            if (valInfraIP[0] == 0xff && valInfraIP[1] == 0xff && valInfraIP[2] == 0xff && valInfraIP[3] == 0xff)
                            {
                                ALVEROLogManager.WriteLogDebug("VerifyParameter;  Infra IPAddress is not set, disable Infra, Enable bluetooth");
                                e2promManager.Write(E2PROMConstants.WIFI_INFRASTRUCTURE_EN_OFFSET, (byte)0xff);
                                e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH);
                            }
                        }
                        break;
                    case E2PROMConstants.WIFI_NETWORK_TYPE.P2P:
                        byte[] valP2PIP = new byte[4];
                        e2promManager.Read(E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET, 4, valP2PIP);
                        // An unset peer-to-peer address is filled from the
                        // WiFiPTP_IPAddress_Default setting split on dots. A missing key, fewer
                        // than four parts or a bad number falls into the catch, which writes the
                        // four constant default bytes instead.
                        if (valP2PIP[0] == 0xff && valP2PIP[1] == 0xff && valP2PIP[2] == 0xff && valP2PIP[3] == 0xff)
                        {
                            try
                            {
                                ALVEROLogManager.WriteLogDebug("VerifyParameter;  PTP IPAddress is not set, set default");
                                String name = "WiFiPTP_IPAddress_Default";
                                string[] sArray = ConfigurationManager.AppSettings[name].Split('.');
                                valP2PIP[0] = Convert.ToByte(sArray[0]);
                                valP2PIP[1] = Convert.ToByte(sArray[1]);
                                valP2PIP[2] = Convert.ToByte(sArray[2]);
                                valP2PIP[3] = Convert.ToByte(sArray[3]);
                                e2promManager.Write(E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET, 4, valP2PIP);
                            }
                            catch
                            {
                                valP2PIP[0] = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_0;
                                valP2PIP[1] = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_1;
                                valP2PIP[2] = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_2;
                                valP2PIP[3] = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_3;
                                e2promManager.Write(E2PROMConstants.WIFI_P2P_IPADDRESS_OFFSET, 4, valP2PIP);
                            }
                        }
                        byte valP2PChannel = 0;
                        e2promManager.Read(E2PROMConstants.WIFI_PEER2PEER_CH_OFFSET, ref valP2PChannel);
                        // Only channels 0 and 0xFF fail; every other channel keeps peer-to-peer
                        // mode.
                        switch(valP2PChannel) {
                            case 0:
                            case 0xff:
                                ALVEROLogManager.WriteLogDebug("VerifyParameter;  PTP Channerl is not set, disable PTP, Enable bluetooth");
                                e2promManager.Write(E2PROMConstants.WIFI_PEER2PEER_EN_OFFSET, (byte)0xff);
                                e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH);
                                break;
                        }
                        break;
                    case E2PROMConstants.WIFI_NETWORK_TYPE.SCAN:
                        break;
                    case E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH:
                        break;
                    default:
                        // Any network type byte not named in the cases above is replaced by
                        // Bluetooth.
                        e2promManager.Write(E2PROMConstants.WIFI_NETWORK_TYPE_OFFSET, (byte)E2PROMConstants.WIFI_NETWORK_TYPE.BLUETOOTH);
                        break;
                }
            }
            //ブザー制御有無設定が未設定の場合は、OFFにする
            e2prom_setDefaultByte(E2PROMConstants.SET_BUZZER_EN_OFFSET, 0, (x) => x == 0xff);
            //ブザ制御閾値が未設定の場合は、60[s]に設定する
            e2prom_setDefaultByte(E2PROMConstants.SET_BUZZER_TIME_OFFSET, 0x3c, (x) => x == 0x00 || x > 0x3C);
            //ブザ周波数設定が未設定の場合は、[中]に設定する
            e2prom_setDefaultWord(E2PROMConstants.SET_BUZZER_FREQ_OFFSET, (ushort)BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle],
                                   (x) => (BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.High] != x) &&
                                   (BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle] != x) &&
                                   (BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Low] != x));
            //ブザーパターンが不正な場合は、0に設定する
            e2prom_setDefaultByte(E2PROMConstants.SET_BUZZER_PATTERN_OFFSET, 0, (x) => (x != 0) && (x != 1));
            //ブザーON時間が未設定の場合は、間欠パターン1の値に設定する
            e2prom_setDefaultWord(E2PROMConstants.SET_BUZZER_ON_TIME_OFFSET, (ushort)BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][0],
                                   (x) => (BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][0] != x) &&
                                    (BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind2][0] != x));
            //ブザーOFF時間が未設定の場合は、間欠パターン1の値に設定する
            e2prom_setDefaultWord(E2PROMConstants.SET_BUZZER_OFF_TIME_OFFSET, (ushort)BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][1],
                                   (x) => (BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][1] != x) &&
                                    (BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind2][1] != x));
            //WiFiブザー制御有無設定が未設定の場合は、OFFにする P_ALVERO-010
            e2prom_setDefaultByte(E2PROMConstants.SET_WIFI_BUZZER_EN_OFFSET, 0, (x) => x == 0xff);
            //ブザ制御閾値が未設定の場合は、60[s]に設定する
            e2prom_setDefaultByte(E2PROMConstants.SET_WIFI_BUZZER_TIME_OFFSET, 0x3c, (x) => x == 0x00 || x > 0x3C);
            //ブザ周波数設定が未設定の場合は、[中]に設定する
            e2prom_setDefaultWord(E2PROMConstants.SET_WIFI_BUZZER_FREQ_OFFSET, (ushort)WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle],
                                   (x) => (WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.High] != x) &&
                                   (WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle] != x) &&
                                   (WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Low] != x));
            //ブザーパターンが不正な場合は、0に設定する
            e2prom_setDefaultByte(E2PROMConstants.SET_WIFI_BUZZER_PATTERN_OFFSET, 0, (x) => (x != 0) && (x != 1));
            //ブザーON時間が未設定の場合は、間欠パターン1の値に設定する
            e2prom_setDefaultWord(E2PROMConstants.SET_WIFI_BUZZER_ON_TIME_OFFSET, (ushort)WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][0],
                                   (x) => (WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][0] != x) &&
                                    (WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind2][0] != x));
            //ブザーOFF時間が未設定の場合は、間欠パターン1の値に設定する
            e2prom_setDefaultWord(E2PROMConstants.SET_WIFI_BUZZER_OFF_TIME_OFFSET, (ushort)WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][1],
                                   (x) => (WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind1][1] != x) &&
                                    (WiFi_BuzzerPatternDict[BuzzerPatternIntermittedKind.IntermittedKind2][1] != x));
            //GPS機種不明、GPS機種設定が未設定の場合は、3D GNSSに設定する
            e2prom_setDefaultByte(E2PROMConstants.GPS_GNESS_KIND_OFFSET, 0x01,
                                    (x) => ((x & 0xf0) != 0) || (x == 0));
            //GPSアシスト種別が不正な場合は、0に設定する
            e2prom_setDefaultByte(E2PROMConstants.GPS_ASYST_KIND_OFFSET, 0x00,
                                    (x) => (x > 3));
            //GPS-UTS時差が未設定の場合は、0に設定する
            e2prom_setDefaultByte(E2PROMConstants.GPS_UTS_LOCAL_TIME_OFFSET, 0x00,
                                   (x) => ((x > 12) || (x < (-12))));
            //GSensor 衝撃検知 感度
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_CLICK_OFFSET, GSensorSensitiveDefault,
                                   (x) => ((x != GSensorSensitiveDefault)));
            //GSensor 方向スケール
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_SCALE_OFFSET, 0x00,
                                   (x) => ( x > 4 ));
            //GSensor 衝撃検知HPFスイッチ設定
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_WAKEUP_HPF_OFFSET, GSensorWekeUpHPFOnDefault,
                                   (x) => ((x != GSensorWekeUpHPFOnDefault)));
            //GSensor 衝撃検知HPFスイッチ設定周波数
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_WAKEUP_HPF_FREQUENCY_OFFSET, GSensorWakeUpHPFFrequencyStateDefault,
                                   (x) => ((x != GSensorWakeUpHPFFrequencyStateDefault)));
            //GSensor 3軸方位測定設定
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_MEASUREMENT_RESOLUTION_OFFSET, GSensorMeasurementResolutionStateDefault,
                                   (x) => ((x != GSensorMeasurementResolutionStateDefault)));
            //GSensor 測定HPFスイッチ設定
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_OFFSET, GSensorMeasurementHPFOnDefault,
                                   (x) => ((x != GSensorMeasurementHPFOnDefault)));
            //GSensor 測定HPFスイッチ設定周波数
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_MEASUREMENT_HPF_FREQUENCY_OFFSET, GSensorMeasurementHPFFrequencyStateDefault,
                                   (x) => ((x != GSensorMeasurementHPFFrequencyStateDefault)));
            //GSensor 測定頻度設定
            e2prom_setDefaultByte(E2PROMConstants.G_SENSOR_MEASUREMENT_FREQUENCY_OFFSET, GSensorMeasurementFrequencyStateDefault,
                                   (x) => ((x != GSensorMeasurementFrequencyStateDefault)));
            // By this point the G-sensor rules have reset every G-sensor byte that differs from
            // its configured default. Each normal connect therefore starts from the defaults
            // before SDInifileRead applies the card's ini. This single Flush persists all repairs
            // at once.
            e2promManager.Flush();
        }
        /// <summary>
        /// Raises change events for every device-backed property, and each bound getter then reads
        /// the EEPROM again. It then queues a main-window update. A new device property needs a
        /// line here to refresh after connect or reconnect.
        /// </summary>
        public void PushAllPropetyChanged()
        {
            OnPropertyChanged("DeviceColor");
            OnPropertyChanged("ALVERO010BootVersion");
            OnPropertyChanged("ALVERO010BuzzerFrequencyLevel");
            OnPropertyChanged("ALVERO010BuzzerPattern");
            OnPropertyChanged("ALVERO010BuzzerPatternIntermittedKind");
            OnPropertyChanged("ALVERO010ConnectKind");
            OnPropertyChanged("ALVERO010EtherMACAddress");
            OnPropertyChanged("ALVERO010FWVersion");
            OnPropertyChanged("ALVERO010FWVersionTimeStamp");
            OnPropertyChanged("ALVERO010Serial");
            OnPropertyChanged("ALVERO010TimeToAlert");
            OnPropertyChanged("ALVERO010WiFiFWVersion");
            OnPropertyChanged("ALVERO010WiFiMACAddress");
            OnPropertyChanged("ALVERO010WiFiRegionKind");
            OnPropertyChanged("GSensorSensitive");
            OnPropertyChanged("IsGSensorWekeUpHPFOn");
            OnPropertyChanged("GSensorWakeUpHPFFrequencyState");
            OnPropertyChanged("GSensorMeasurementResolutionState");
            OnPropertyChanged("IsGSensorMeasurementHPFOn");
            OnPropertyChanged("GSensorMeasurementHPFFrequencyState");
            OnPropertyChanged("GSensorMeasurementFrequencyState");
            OnPropertyChanged("IsBuzzerOn");
            OnPropertyChanged("IsSetConnectBluetooth");
            OnPropertyChanged("IsSetConnectWiFiInfra");
            OnPropertyChanged("IsSetConnectWiFiPTP");
            OnPropertyChanged("IsWiFi5GSupport");
            OnPropertyChanged("ALVERO010UsbMode");
            OnPropertyChanged("UpdateStatusModel");
            OnPropertyChanged("IsInstalledGSensor");
            OnPropertyChanged("IsInstalledSD");
            OnPropertyChanged("IsInstalledWireless");
            OnPropertyChanged("IsInstalledEther");
            OnPropertyChanged("IsSDCardFormat");
            OnPropertyChanged("SDCardFormatState");
            OnPropertyChanged("SSIDWiFiInfra");
            OnPropertyChanged("SSIDWiFiPTP");
            OnPropertyChanged("ChannelWiFiPTP");
            OnPropertyChanged("ComPorNumberBluetooth");
            OnPropertyChanged("IsCheckedAutoIPAdressWiFiInfra");
            OnPropertyChanged("IPAdressWiFiInfra");
            OnPropertyChanged("IsCheckedAutoIPAdressWiFiPTP");
            OnPropertyChanged("IPAddressWiFiPTP");
            OnPropertyChanged("ALVERO010ModelNumber");
            OnPropertyChanged("IsWiFiBuzzerVisible");
            OnPropertyChanged("IsWiFiBuzzerOn");
            OnPropertyChanged("ALVERO010_WiFi_TimeToAlert");
            OnPropertyChanged("ALVERO010_WiFi_BuzzerFrequencyLevel");
            OnPropertyChanged("ALVERO010_WiFi_BuzzerPattern");
            OnPropertyChanged("ALVERO010_WiFi_BuzzerPatternIntermittedKind");
            TaskManager.PushToolBoxQueue(TaskName.UPDATE_MAIN_WINDOW, null);
        }
        /// <summary>
        /// These factories share this model's EEPROM and connection managers; before Connect they
        /// pass null managers.
        /// </summary>
        public WiFiInfraModel CreateWiFiInfraModel()
        {
            return new WiFiInfraModel(this, e2promManager, ALVEROConnectManager);
        }
        public WiFiPTPModel CreateWiFiPTPModel()
        {
            return new WiFiPTPModel(this, e2promManager);
        }
        public GSensorTestModel CreateGsensorTestModel()
        {
            return new GSensorTestModel(this, e2promManager, ALVEROConnectManager);
        }
        /// <summary>
        /// Probes up to three times whether the device answers in interface or second-boot mode.
        /// Each attempt holds syncObj and releases the manager in finally, because State cannot be
        /// CONNECTED here, so no connection is left open for Connect. After a failed, uncancelled
        /// attempt it sleeps 3000 ms, including after the third, so three failures sleep about 9 s.
        /// Failure or cancel ends in Disconnect.
        /// </summary>
        public TRY_CONNECT_STATE TryConnect()
        {
            if (State == STATE.CONNECTED)
            {
                return TRY_CONNECT_STATE.CONNECTED;
            }
            TRY_CONNECT_STATE retState = TRY_CONNECT_STATE.FAIL;
            for (int cnt = 0; cnt < 3; cnt++)
            {
                Monitor.Enter(syncObj);
                try
                {
                    ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
                    ALVEROConnectManager.DviMode mode = ALVEROConnectManager.DVIGetMode();
                    if (mode == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE || mode == ALVEROConnectManager.DviMode.DVI_GETMODE_2ND_BOOT)
                    {
                        retState = TRY_CONNECT_STATE.SUCCESS;
                    }
                }
                catch
                {
                    retState = TRY_CONNECT_STATE.FAIL;
                }
                finally
                {
                    //失敗しているのに、リソースが残っているとToolBox全体がリソースを失うので、ココで解放する。
                    if (ALVEROConnectManager != null && State != STATE.CONNECTED)
                    {
                        ALVEROConnectManager.Dispose();
                        ALVEROConnectManager = null;
                    }
                    Monitor.Exit(syncObj);
                }
                // Success is checked before cancel, so a cancel request made during a successful
                // probe is not reported.
                if (retState == TRY_CONNECT_STATE.SUCCESS)
                {
                    break;
                }
                if (IsCancelTryConnect)
                {
                    retState = TRY_CONNECT_STATE.CANCEL;
                    break;
                }
                System.Threading.Thread.Sleep(3000);
            }
            if (retState == TRY_CONNECT_STATE.FAIL || retState == TRY_CONNECT_STATE.CANCEL)
            {
                Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
            }
            return retState;
        }
        /// <summary>
        /// Single-probe form of TryConnect: no retry, no sleep and no Disconnect on failure. A set
        /// cancel flag turns any result, even SUCCESS, into CANCEL.
        /// </summary>
        public TRY_CONNECT_STATE TryConnectOnce()
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call TryConnectOnce");
            if (State == STATE.CONNECTED)
            {
                return TRY_CONNECT_STATE.CONNECTED;
            }
            TRY_CONNECT_STATE retState = TRY_CONNECT_STATE.FAIL;
            {
                Monitor.Enter(syncObj);
                try
                {
                    ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
                    ALVEROConnectManager.DviMode mode = ALVEROConnectManager.DVIGetMode();
                    if (mode == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE || mode == ALVEROConnectManager.DviMode.DVI_GETMODE_2ND_BOOT)
                    {
                        retState = TRY_CONNECT_STATE.SUCCESS;
                    }
                }
                catch
                {
                    retState = TRY_CONNECT_STATE.FAIL;
                }
                finally
                {
                    //失敗しているのに、リソースが残っているとToolBox全体がリソースを失うので、ココで解放する。
                    if (ALVEROConnectManager != null && State != STATE.CONNECTED)
                    {
                        ALVEROConnectManager.Dispose();
                        ALVEROConnectManager = null;
                    }
                    Monitor.Exit(syncObj);
                }
            }
            if (IsCancelTryConnect)
            {
                retState = TRY_CONNECT_STATE.CANCEL;
            }
            return retState;
        }
        /// <summary>
        /// Full connect, including parameter repair and ini loading.
        /// </summary>
        public bool Connect(ConnectInterface connectInterface)
        {
            return Connect(connectInterface, false);
        }
        /// <summary>
        /// Reads the device mode and, unless isConnectOnly, brings the model to CONNECTED.
        /// Interface and second-boot modes set the device clock and count as connected. First-boot
        /// does too, but takes a reduced path. Drive-recorder mode forces connect-only, and any
        /// other mode or an exception releases both managers. The result reports whether State ends
        /// CONNECTED, or for connect-only whether the mode counted.
        /// </summary>
        public bool Connect(ConnectInterface connectInterface, bool isConnectOnly)
        {
            STATE toState = STATE.IDLE;

            try
            {
                //**DRひ対策
                int timeOut = 1000;
                int msec = 0;
                // Polls every 200 ms while the manager reports loaded and gives up once msec
                // exceeds 1000, which happens on the sixth poll at 1200 ms. This return happens
                // before the lock is taken.
                while (ALVEROConnectManager.IsLoaded)
                {
                    Thread.Sleep(200);
                    msec += 200;
                    if (timeOut < msec)
                    {
                        //タイムアウト
                        ALVEROLogManager.WriteLogDebug("ALVERO010Model;  ALVEROConnectManager wait timeout. Failed to Connect.");
                        return false;
                    }
                }
                Monitor.Enter(syncObj);
                // Runs on every call, so connecting while already CONNECTED still replaces both
                // managers.
                ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();

                e2promManager = new E2PROMManager(ALVEROConnectManager);

                ALVEROConnectManager.DviMode mode = ALVEROConnectManager.DVIGetMode();

                if (mode == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE || mode == ALVEROConnectManager.DviMode.DVI_GETMODE_2ND_BOOT)
                {
                    ALVEROConnectManager.DVISetLocalTime();
                    toState = STATE.CONNECTED;
                    if (IsConnect1stBoot)
                    {
                        IsConnect1stBoot = false;
                    }
                }
                else if(mode == ALVEROConnectManager.DviMode.DVI_GETMODE_1ST_BOOT)
                {
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  GetMode DVI_GETMODE_1ST_BOOT");
                    ALVEROConnectManager.DVISetLocalTime();
                    toState = STATE.CONNECTED;
                    IsConnect1stBoot = true;
                }
                else if (mode == ALVEROConnectManager.DviMode.DVI_GETMODE_DRIVERECORDER)
                {
                    // toState stays IDLE here, so Connect returns false while keeping both
                    // managers and recording the mode.
                    isConnectOnly = true;
                    IsMode_DriveRecorder = true;

                }
                else
                {
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  GetMode Error. Failed to Connect.");
                    e2promManager = null;
                    if (ALVEROConnectManager != null)
                    {
                        ALVEROConnectManager.Dispose();
                        ALVEROConnectManager = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogDebug("GetMode;  Exception occored");
                ALVEROLogManager.WriteLogDebug(ex.ToString());
                e2promManager = null;
                if (ALVEROConnectManager != null)
                {
                    ALVEROConnectManager.Dispose();
                    ALVEROConnectManager = null;
                }
                toState = STATE.IDLE;
            }
            //** JISXOR
            if (isConnectOnly)
            {
                // Returns without touching State, UpdateStatusModel or the EEPROM.
                Monitor.Exit(syncObj);
                return toState == STATE.CONNECTED;
            }

            // In first-boot mode only the second-boot version and address are reset to 0xFF, State
            // is set and an UpdateStatusModel is created. VerifyParameter, ini loading and the
            // full property refresh are skipped. Exceptions are swallowed, and the result is read
            // back from State.
            if (IsConnect1stBoot)
            {
                try
                {
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  EEPROM_2ndBoot_Ver_RewriteTo_FF");
                    e2promManager.EEPROM_2ndBoot_Ver_RewriteTo_FF();
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  EEPROM_2ndBoot_Address_RewriteTo_FF");
                    e2promManager.EEPROM_2ndBoot_Address_RewriteTo_FF();
                    //**P-ALVERO-010
                    ALVERO010UsbMode = connectInterface == ConnectInterface.USB;
                    State = toState;


                    OnPropertyChanged("State");
                    //初回起動だと、他のブロックにアクセス出来ない
                    UpdateStatusModel = new UpdateStatusModel(e2promManager, ALVEROConnectManager, this);
                    UpdateStatusModel.PropertyChanged += OnPropertyChanged_UpdateStatus;
                    
                    Push_Connect1stBoot_PropetyChanged();
                }
                catch
                {
                    //何もしない
                }
                finally
                {
                    Monitor.Exit(syncObj);
                }
                return this.State == STATE.CONNECTED;
            }
            try
            {
                //Normal Connect
                if (State != toState)
                {
                    
                    // Runs only on a real transition: once CONNECTED, a repeated Connect skips
                    // repair and ini loading.
                    ALVEROLogManager.WriteLogDebug(string.Format("ALVERO010Model;  State changed  >> {0} to {1}",State,toState));
                    // SSID Rewriting
                    e2promManager.SSID_Rewriting();

                    // Runs before State changes because it uses e2promManager directly.
                    VerifyParameter();
                    e2promManager.FwVer_RewriteTo_FF();
                    //**P-ALVERO-010
                    ALVERO010UsbMode = connectInterface == ConnectInterface.USB;
                    // State must be CONNECTED before the calls below, because Fix5GHzSupport,
                    // SDInifileRead and the G-sensor setters read and write only while connected.
                    State = toState;

                    OnPropertyChanged("State");
                    UpdateStatusModel = new UpdateStatusModel(e2promManager, ALVEROConnectManager, this);
                    UpdateStatusModel.PropertyChanged += OnPropertyChanged_UpdateStatus;
                    Fix5GHzSupport();
                    FixForceUpdate();

                    //** IV2.00以前のため、ここで再度Scanする
                    BluetoothDevices.TheBluetoothDevices.Scan();

                    //** G-Sensorタブ情報取得
                    GSensorTabDisplayClear();
                    // GSensorTabDisplayClear above restored the previously saved display values.
                    // SDInifileRead now replaces them from the card, and the next lines capture
                    // the result for later clears.
                    SDInifileRead();
                    IsReflectSetting_state = false;
                    FilePathTmp = DisplayFilePath;
                    FileNameTmp = DisplayFileName;
                    IsNoFilePathNameTmp = IsGsensorNoFilePathName_state;

                    PushAllPropetyChanged();
                }
            }
            finally
            {
                // Releases the lock taken after the wait loop, on both the transition and no-op
                // paths.
                Monitor.Exit(syncObj);
            }
            return (State == STATE.CONNECTED);
        }
        /// <summary>
        /// Releases the connection and clears the two cached unit bytes, so the next access binds
        /// to fresh data. e2promManager is kept, because Reconnect reattaches it. The explicit
        /// event is needed because assigning State raises nothing.
        /// </summary>
        public void Disconnect(string caller)
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call Disconnect by " + caller);
            if (ALVEROConnectManager != null)
            {
                ALVEROConnectManager.Dispose();
                ALVEROConnectManager = null;
            }
            State = STATE.IDLE;
            _ALVERO010WiFiRegionKindByte = null;
            _IsWiFi5GSupport = null;

            //State = STATE.IDLE;ではDST010Model_PropertyChangedが反応しないので
            OnPropertyChanged("State");
        }
        /// <summary>
        /// Logs "none" as the caller.
        /// </summary>
        public void Disconnect()
        {
            Disconnect("none");
        }
        /// <summary>
        /// Reattaches the existing e2promManager to a fresh connection and calls its Reset. Returns
        /// -1 when the EEPROM manager cannot reconnect, 0 when the device is in interface mode, and
        /// 1 otherwise; second-boot mode does not count here. An exception drops both managers and
        /// UpdateStatusModel. A state change rebuilds UpdateStatusModel and refreshes every
        /// property.
        /// </summary>
        public int Reconnect()
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call Reconnect");
            STATE toState = STATE.IDLE;

            try
            {
                ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
                if (!e2promManager.Reconnect(ALVEROConnectManager))
                {
                    // Returns before any State change or notification.
                    return -1;
                }
                e2promManager.Reset();
                if (ALVEROConnectManager.DVIGetMode() == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE)
                {
                    toState = STATE.CONNECTED;
                }
            }
            catch
            {
                UpdateStatusModel = null;
                e2promManager = null;
                if (ALVEROConnectManager != null)
                {
                    ALVEROConnectManager.Dispose();
                    ALVEROConnectManager = null;
                }
                toState = STATE.IDLE;
            }
            if (State != toState)
            {
                State = toState;
                OnPropertyChanged("State");
                UpdateStatusModel = new UpdateStatusModel(e2promManager, ALVEROConnectManager, this);
                UpdateStatusModel.PropertyChanged += OnPropertyChanged_UpdateStatus;
                PushAllPropetyChanged();
            }
            if (State == STATE.CONNECTED)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Calls e2promManager.Reset, rebinds the two cached unit bytes, then raises events for the
        /// given tab so its bindings read the device again. The G-sensor tab also clears
        /// IsReflectReady and restores the saved file display. Does nothing before the first
        /// connect.
        /// </summary>
        public void Reset(TabType tabType)
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call Reset");
            if (e2promManager == null)
            {
                return;
            }
            e2promManager.Reset();

            _ALVERO010WiFiRegionKindByte = e2promManager.FactoryByte(E2PROMConstants.WIFI_REGION_OFFSET);
            _IsWiFi5GSupport = e2promManager.FactoryByte(E2PROMConstants.WIFI_5G_EN_OFFSET);

            switch (tabType)
            {

                case TabType.Connection:
                    OnPropertyChanged("IsWiFi5GSupport");
                    OnPropertyChanged("IsSetConnectBluetooth");
                    OnPropertyChanged("IsSetConnectWiFiInfra");
                    OnPropertyChanged("IsSetConnectWiFiPTP");
                    OnPropertyChanged("ALVERO010WiFiRegionKind");
                    break;
                case TabType.Buzzer:
                    OnPropertyChanged("IsBuzzerOn");
                    OnPropertyChanged("ALVERO010TimeToAlert");
                    OnPropertyChanged("ALVERO010BuzzerFrequencyLevel");
                    OnPropertyChanged("ALVERO010BuzzerPattern");
                    OnPropertyChanged("ALVERO010BuzzerPatternIntermittedKind");
                    OnPropertyChanged("IsWiFiBuzzerVisible");
                    OnPropertyChanged("IsWiFiBuzzerOn");
                    OnPropertyChanged("ALVERO010_WiFi_TimeToAlert");
                    OnPropertyChanged("ALVERO010_WiFi_BuzzerFrequencyLevel");
                    OnPropertyChanged("ALVERO010_WiFi_BuzzerPattern");
                    OnPropertyChanged("ALVERO010_WiFi_BuzzerPatternIntermittedKind");
                    break;
                case TabType.GSensor:
                    OnPropertyChanged("GSensorSensitive");
                    OnPropertyChanged("IsGSensorWekeUpHPFOn");
                    OnPropertyChanged("GSensorWakeUpHPFFrequencyState");
                    OnPropertyChanged("GSensorMeasurementResolutionState");
                    OnPropertyChanged("IsGSensorMeasurementHPFOn");
                    OnPropertyChanged("GSensorMeasurementHPFFrequencyState");
                    OnPropertyChanged("GSensorMeasurementFrequencyState");
                    IsReflectReady = false;
                    GSensorTabDisplayClear();
                    break;
                case TabType.Color:
                    OnPropertyChanged("DeviceColor");
                    break;
                case TabType.SDCard:
                case TabType.Info:
                    break;
            }
        }
        /// <summary>
        /// Persists pending EEPROM writes; a failure disconnects and returns false.
        /// </summary>
        public bool WriteBack()
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call Writeback");
            try
            {
                e2promManager.Flush();
            }
            catch
            {
                Disconnect();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Sets State to IDLE without raising its event, then asks the device to reboot without
        /// waiting.
        /// </summary>
        public void Reboot()
        {
            State = STATE.IDLE;
            Reboot(false);
        }
        public void Reboot(bool isWait)
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call Reboot >> wait = " + isWait.ToString());
            ALVEROConnectManager.DVIReboot(isWait);
        }
        /// <summary>
        /// Gets a connection manager if none is held. From drive-recorder mode it marks
        /// IsMode_DriveRecorderToInterface; a later call while that flag is set clears it. mode is
        /// passed straight to the device.
        /// </summary>
        public void RebootEx(UInt32 mode)
        {
            if (ALVEROConnectManager == null)
            {
                ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
            }

            //**JISXOR
            if (IsMode_DriveRecorder)
            {
                IsMode_DriveRecorderToInterface = true;
            }
            else if (IsMode_DriveRecorderToInterface)
            {
                IsMode_DriveRecorderToInterface = false;
            }

            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call RebootEx >> mode = " + mode.ToString());
            ALVEROConnectManager.DVIRebootEx(mode);
        }
        /// <summary>
        /// Returns at once. A task marks the window not operable, starts the format, then polls
        /// status every 500 ms. timeout is in ms and counted from 1000 to include the first 1 s
        /// wait. With 3000, polls happen at 1000, 1500, 2000, 2500 and 3000, about 3.5 s in all,
        /// before Timeout.
        /// </summary>
        public void SDCardFormatStart(int timeout)
        {
            ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Call SDCardFormatStart");
            int wait_time = 500;
            IsSDCardFormat = true;
            TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 1, false);
            Task.Factory.StartNew(() =>
            {
                SDCardFormatState = FormatState.Formatting;
                if (ALVEROConnectManager.StartSDFormat() != 0)
                {
                    IsSDCardFormat = false;
                    SDCardFormatState = FormatState.Failed;
                }
                else
                {
                    Thread.Sleep(1000);
                    int count = 1000;
                    bool isFinished = false;
                    do
                    {
                        // Status 0 ends with Success, 9 ends with Failed, 3 keeps polling, and any
                        // other value ends with Failed.
                        uint ret = ALVEROConnectManager.GetSDFormatStatus();
                        if (ret == 0)
                        {
                            SDCardFormatState = FormatState.Success;
                            isFinished = true;
                        }
                        else if (ret == 0x00000009)
                        {
                            SDCardFormatState = FormatState.Failed;
                            isFinished = true;
                        }
                        else if (ret == 3)
                        {
                            Thread.Sleep(wait_time);
                            count += wait_time;
                        }
                        else
                        {
                            SDCardFormatState = FormatState.Failed;
                            isFinished = true;
                        }
                    } while (!isFinished && timeout >= count);
                    if (!isFinished)
                    {
                        SDCardFormatState = FormatState.Timeout;
                    }
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  SDCardFormat >> " + SDCardFormatState.ToString());
                }
                // Runs on every path, so the window returns to Idle even after a failed start.
                IsSDCardFormat = false;
                TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Idle, 1, true);
            });
        }
        /// <summary>
        /// Outside the debug tab, a device reporting 5 GHz support has it switched off. WriteBack
        /// runs only when something changed.
        /// </summary>
        public void Fix5GHzSupport()
        {
            bool isChange = false;
            if (IsDebugTabOpend)
            {
                if (this.IsWiFi5GSupport != this.IsEnable5GHz)
                {
                    IsWiFi5GSupport = IsEnable5GHz;
                    isChange = true;
                }
            }
            else
            {
                if (IsWiFi5GSupport)
                {
                    IsWiFi5GSupport = false;
                    isChange = true;
                }
            }
            if (isChange)
            {
                WriteBack();
            }
        }

        /// <summary>
        /// The next ColorInformationDict access rebuilds the table from the label data.
        /// </summary>
        public void ResetDictionary()
        {
            _ColorInformationDict = null;
        }

        /// <summary>
        /// Creates the backup folder on first use and returns its path.
        /// </summary>
        public string GetBackupDirectory()
        {
            if (!Directory.Exists(EEPROMBUCKUP_DIRECTORY))
            {
                Directory.CreateDirectory(EEPROMBUCKUP_DIRECTORY);
            }

            return EEPROMBUCKUP_DIRECTORY;
        }

        /// <summary>
        /// Creates the G-sensor settings folder on first use and returns its path.
        /// </summary>
        public string GetGsensorSettingDirectory()
        {
            if (!Directory.Exists(GSENSORSETTING_DIRECTORY))
            {
                Directory.CreateDirectory(GSENSORSETTING_DIRECTORY);
            }

            return GSENSORSETTING_DIRECTORY;
        }
        /// <summary>
        /// Dumps the whole EEPROM into the error report folder and returns the file path, or null
        /// on any failure.
        /// </summary>
        public string OutputAllEEPROMData()
        {
            string tempFilePath = null;
            try
            {
                byte[] eepbf = null;
                if (e2promManager != null)
                {
                    eepbf = e2promManager.GetAllData();
                }
                if (!Directory.Exists(ERRORREPORT_DIRECTRY))
                {
                    Directory.CreateDirectory(ERRORREPORT_DIRECTRY);
                }
                // The file name carries a second-level timestamp. If the EEPROM data is null,
                // WriteAllBytes throws, the error is logged, and null is returned.
                tempFilePath = ERRORREPORT_DIRECTRY + "\\eeprom_" + DateTime.Now.ToString("yyyyMMddHHmmss") + E2PROMDATAFILE_EXTENSION;
                ALVEROLogManager.WriteLogInfo("ALVERO010;  OutputAllEEPROMData >> " + tempFilePath);
                File.WriteAllBytes(tempFilePath, eepbf);
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogError("ALVERO010Model.OutputAllEEPROMData();  Exception occored >> " + ex.ToString());
                tempFilePath = null;
            }
            return tempFilePath;
        }
        //EEPROMのデータを取得し、ファイルに書き出す
        //引数の戻り値で結果が示される
        public OUTPUT_FILE_STATE OutputAllEEPROMData(string path, bool isOverwrite) {
           
            // A bare file name gives an empty directory, which Directory.Exists reports as
            // missing.
            string dir = System.IO.Path.GetDirectoryName(path);

            //指定したディレクトリが存在しない、エラー
            if (System.IO.Directory.Exists(dir) == false) {
                ALVEROLogManager.WriteLogError("ALVERO010;  Output EEPROM error. No directory [" + dir +"]");
                return OUTPUT_FILE_STATE.DIRECTORY_NOT_EXISTS;
            }

            //指定ファイルが存在し、かかつ上書き不可能、エラー
            if (System.IO.File.Exists(path) == true && isOverwrite == false) {
                ALVEROLogManager.WriteLogError("ALVERO010;  Output EEPROM error. No directory [" + dir + "]");
                return OUTPUT_FILE_STATE.FILE_EXISTS;
            }


            try
            {
                byte[] eepbf = null;
                if (e2promManager != null)
                {
                    eepbf = e2promManager.GetAllData();
                }
                // No manager or no data gives DATA_ERROR without touching the file.
                if (eepbf == null) {
                    return OUTPUT_FILE_STATE.DATA_ERROR;
                }
                ALVEROLogManager.WriteLogInfo("ALVERO010;  OutputAllEEPROMData >> " + path);
                File.WriteAllBytes(path, eepbf);
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogError("ALVERO010Model.OutputAllEEPROMData();  Exception occored >> " + ex.ToString());
                return OUTPUT_FILE_STATE.WRITE_ERROR;
            }

            return OUTPUT_FILE_STATE.SUCCESS;

        }
        //指定ファイルの削除
        //ファイルの存在チェックを行ってから削除する
        public void RemoveEEPROMData(string filePath)
        {
            // A null path fails File.Exists and does nothing, which CreateErrorReport's finally
            // relies on when no dump was made.
            if (File.Exists(filePath))
            {
                ALVEROLogManager.WriteLogDebug("ALVERO010Model;  Delete temp EEPROMData >> " + filePath);
                try
                {
                    File.Delete(filePath);
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("ALVERO010Model.RemoveEEPROMData();  Exception occured. " + ex.ToString());
                }
            }
        }

        // エラーレポートを作成する
        public bool CreateErrorReport()
        {
            // Zips the EEPROM dump together with every file in the timer-log and tool log folders.
            // The archive is named with a second-level timestamp and stored in
            // ErrorReportFilePath. A failed dump aborts with false; a missing log folder is only
            // logged and adds no files. The temporary dump is deleted in finally whatever the
            // outcome.
            string tempFilePath = null;
            try
            {
                ErrorReportFilePath = ERRORREPORT_DIRECTRY + "\\ToolBoxLog_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ARCHIVEFILE_EXTENSION;
                ALVEROLogManager.WriteLogInfo("Maintenance;  CreateErrorReport >> " + ErrorReportFilePath);
                //eepromのデータを書き出し、そのファイルパスを受け取って、生成した圧縮ファイルに含める
                tempFilePath = OutputAllEEPROMData();
                if (tempFilePath == null)
                {
                    ALVEROLogManager.WriteLogError("Maintenance;  CreateErrorReport failed");
                    return false;
                }
                //ログベースの一時ファイルにアクセス
                List<String> timerLogFileList = new List<String>();
                try
                {
                    foreach (String fName in Directory.EnumerateFiles(TIMERLOG_DIRECTORY, "*"))
                    {
                        timerLogFileList.Add(fName);
                    }
                }
                catch
                {
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  CreateErrorReport >> Error to get TimeLog files, directory[" + TIMERLOG_DIRECTORY + "]");
                }
                ALVEROLogManager.WriteLogDebug(String.Format("ALVERO010Model;  CreateErrorReport >> [TimerLog] {0} files", timerLogFileList.Count));
                //ToolBoxのログフォルダまでのファイルにアクセス
                List<String> logFileList = new List<String>();
                try
                {
                    foreach (String fName in Directory.EnumerateFiles(TOOLBOXLOG_DIRECTORY, "*"))
                    {
                        logFileList.Add(fName);
                    }
                }
                catch
                {
                    ALVEROLogManager.WriteLogDebug("ALVERO010Model;  CreateErrorReport >> Error to get ToolBox files, directory[" + TOOLBOXLOG_DIRECTORY + "]");
                }
                ALVEROLogManager.WriteLogDebug(String.Format("ALVERO010Model;  CreateErrorReport >> [ToolBoxLog] {0} files", logFileList.Count));
                List<String> targetFileList = new List<String>() { tempFilePath };
                targetFileList.AddRange(timerLogFileList);
                targetFileList.AddRange(logFileList);

                ALVEROLogManager.WriteLogDebug("ALVERO010Model;  CreateErrorReport >> start ZipArchive");
                ZipArchiveManager.ArchiveStatus res = OutputZipFile(ErrorReportFilePath, targetFileList);
                if (res != ZipArchiveManager.ArchiveStatus.NOERROR)
                {
                    ALVEROLogManager.WriteLogError("ALVERO010Model;  CreateErrorReport >> failed to ZipArchive. ret = " + res);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogError("ALVERO010Model.CreateErrorReport();  Exception occored >> " + ex.ToString());
                return false;
            }
            finally
            {
                RemoveEEPROMData(tempFilePath);
            }
        }

        //圧縮ファイルを作成する
        public ZipArchiveManager.ArchiveStatus OutputZipFile(String outputFilePath, List<String> targetFiles)
        {
            // Archives without overwrite first; if the output already exists, it retries once with
            // overwrite. Other statuses are returned unchanged.
            ZipArchiveManager.ArchiveStatus ret = ZipArchiveManager.ExecArchive(outputFilePath, targetFiles, false);
            switch (ret)
            {
                case ZipArchiveManager.ArchiveStatus.NOERROR:
                    break;
                case ZipArchiveManager.ArchiveStatus.OUTPUT_FILE_EXISTS:
                    ret = ZipArchiveManager.ExecArchive(outputFilePath, targetFiles, true);
                    break;
                case ZipArchiveManager.ArchiveStatus.OUTPUT_DIR_NOT_EXIST:
                    break;
                case ZipArchiveManager.ArchiveStatus.ARCHIVE_FILE_NOT_FOUND:
                    break;
                case ZipArchiveManager.ArchiveStatus.ARCHIVE_EXEPTION:
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Formats the six values as "a/b/c d:e:f" without zero padding, so 5 prints as "5".
        /// Returns an empty string when disconnected or on failure.
        /// </summary>
        public string GetDeviceRTC()
        {
            String dateStr = "";
            if (State == STATE.CONNECTED)
            {
                try
                {
                    UInt32[] date = new UInt32[6];
                    ALVEROConnectManager.GetRTC(ref date);
                    dateStr = String.Format("{0}/{1}/{2} {3}:{4}:{5}", date[0], date[1], date[2], date[3], date[4], date[5]);
                }
                catch
                {
                    Disconnect();
                }
            }
            return dateStr;
        }

        /// <summary>
        /// Sends the PC's local time; false when disconnected or when the call fails, and a failure
        /// also disconnects.
        /// </summary>
        public bool SetDeviceRTC()
        {
            bool retVal = true;
            if (State == STATE.CONNECTED)
            {
                try
                {
                    ALVEROConnectManager.DVISetLocalTime();
                }
                catch
                {
                    retVal = false;
                    Disconnect();
                }

            }
            else
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Writes EEPROMDebugWriteValue at EEPROMDebugWriteAddress and flushes at once. The end may
        /// not pass 0xFFF: address 0xFF0 with 15 bytes ends at 0xFFF and is written, while 16 bytes
        /// end at 0x1000 and are refused. Any exception, including one from a null value array,
        /// disconnects.
        /// </summary>
        public bool DebugWriteEEPROM()
        {
            bool retVal = true;
            if (State == STATE.CONNECTED)
            {
                try
                {
                    if (0xFFFu < EEPROMDebugWriteAddress || 0xFFFu < (EEPROMDebugWriteAddress + EEPROMDebugWriteValue.Length))
                    {
                        retVal = false;
                    }
                    else
                    {
                        e2promManager.Write(EEPROMDebugWriteAddress, (uint)EEPROMDebugWriteValue.Length, EEPROMDebugWriteValue);
                        e2promManager.Flush();
                    }
                }
                catch
                {
                    retVal = false;
                    Disconnect();
                }
            }
            else
            {
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Channels 12 and 13 turn the all-2.4 GHz-channels flag on; other channels leave it as it
        /// is. Each comparison is a separate EEPROM read.
        /// </summary>
        public void CheckWiFiPTPChannel()
        {
            if (ChannelWiFiPTP == "12" || ChannelWiFiPTP == "13")
            {
                IsEnableAllWiFiCannnel24G = true;
            }
        }

        /// <summary>
        /// Pass-through that uses e2promManager directly, so a manager must exist.
        /// </summary>
        public void ALVERO010_2ndBoot_Address_RewriteTo_FF()
        {
            e2promManager.EEPROM_2ndBoot_Address_RewriteTo_FF();
        }

        /// <summary>
        /// Pass-through to e2promManager.Reset; a manager must exist.
        /// </summary>
        public void E2promReset()
        {
            e2promManager.Reset();
        }
        /// <summary>
        /// First-boot connects refresh only the UpdateStatusModel binding.
        /// </summary>
        public void Push_Connect1stBoot_PropetyChanged()
        {
            OnPropertyChanged("UpdateStatusModel");
        }

        /// <summary>
        /// Compares the live G-sensor values with the _bkup snapshot. A switch or frequency
        /// difference counts only when the switch is on at either side, so differing frequencies
        /// with both off are ignored. Sensitivity always counts. IsReflectReady being false also
        /// forces the changed state.
        /// </summary>
        public void SettingValueChange()
        {
            bool WakeupChange =false;
            bool MeasureChange = false;
            //Inifileと比較する対象がGsensor内蔵装置の場合と、SDカード内にセットされたinifile内容が異なるかを判定する.
            if (IsGSensorWekeUpHPFOn || IsGSensorWekeUpHPFOn_bkup) {
                if (IsGSensorWekeUpHPFOn_bkup != IsGSensorWekeUpHPFOn || GSensorWakeUpHPFFrequencyState_bkup != GSensorWakeUpHPFFrequencyState) {
                    WakeupChange = true;
                }
            }
            if (GSensorSensitive_bkup != GSensorSensitive) {
                WakeupChange = true;
            }
            if (IsGSensorMeasurementHPFOn || IsGSensorMeasurementHPFOn_bkup) {
                if (IsGSensorMeasurementHPFOn_bkup != IsGSensorMeasurementHPFOn || GSensorMeasurementHPFFrequencyState_bkup != GSensorMeasurementHPFFrequencyState) {
                    MeasureChange = true;
                }
            }
            //取り込みボタンを押した時点でIsReflectReadyがfalseで起動するので取込後に差異がなかった場合にIsReflectReadyをtrue(反映ボタン無効化)にする。

            if (WakeupChange == true || MeasureChange == true || IsReflectReady == false)
            {
                IsReflectSetting_state = false;
                IsSettingValueChange = true;
            }
            else
            {
                IsReflectSetting_state = true;
                IsSettingValueChange = false;
            }
        }
        /// <summary>
        /// Returns a localised message when the region is NORTH_AMERICA and the peer-to-peer
        /// channel is 12 or 13; otherwise returns null.
        /// </summary>
        public string ValidateForSaveSetting()
        {
            string ret = null;
            switch (ALVERO010WiFiRegionKind)
            {
                case WiFiRegionKind.NORTH_AMERICA:
                    if (ChannelWiFiPTP == "12" || ChannelWiFiPTP == "13")
                    {
                        ret = LabelManager.GetLabel("ValidateForSaveSetting_Region-Channel");
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Loads InifileSelectFilePath. If the name is valid and Verify accepts the contents for
        /// the current State, it applies them through the G-sensor setters, which write only while
        /// connected. A frequency is applied only when its switch is 1; other switch values leave
        /// both untouched. The _bkup snapshot is then read from the device whether or not Verify
        /// passed.
        /// </summary>
        public void ReflectInifileData()
        {
            inifileInfo = new ALVERO010Inifile(this.InifileSelectFilePath);

            if (InifileNameCheck() == true)
            {
                if (inifileInfo.Verify(State) == true)
                {
                    DisplayFileName = inifileInfo.FileInformationFileName;
                    if (inifileInfo.WakeUpSettingsHPF == 0)
                    {
                        IsGSensorWekeUpHPFOn = false;
                    }
                    else if (inifileInfo.WakeUpSettingsHPF == 1)
                    {
                        IsGSensorWekeUpHPFOn = true;
                        switch (inifileInfo.WakeUpSettingsHPFFreq)
                        {
                            case 0:
                                GSensorWakeUpHPFFrequencyState = GSensorWakeUpHPFFrequencyLevel.MAX;
                                break;
                            case 1:
                                GSensorWakeUpHPFFrequencyState = GSensorWakeUpHPFFrequencyLevel.High;
                                break;
                            case 2:
                                GSensorWakeUpHPFFrequencyState = GSensorWakeUpHPFFrequencyLevel.Middle;
                                break;
                            case 3:
                                GSensorWakeUpHPFFrequencyState = GSensorWakeUpHPFFrequencyLevel.Low;
                                break;
                        }
                    }
                    // The file holds a percent; the setter converts it to the register scale.
                    GSensorSensitive = inifileInfo.WakeUpSettingsSensitivity;
                    if (inifileInfo.MeasurementSettingsHPF == 0)
                    {
                        IsGSensorMeasurementHPFOn = false;
                    }
                    else if (inifileInfo.MeasurementSettingsHPF == 1)
                    {
                        IsGSensorMeasurementHPFOn = true;
                        switch (inifileInfo.MeasurementSettingsHPFFreq)
                        {
                            case 0:
                                GSensorMeasurementHPFFrequencyState = GSensorMeasurementHPFFrequencyLevel.MAX;
                                break;
                            case 1:
                                GSensorMeasurementHPFFrequencyState = GSensorMeasurementHPFFrequencyLevel.High;
                                break;
                            case 2:
                                GSensorMeasurementHPFFrequencyState = GSensorMeasurementHPFFrequencyLevel.Middle;
                                break;
                            case 3:
                                GSensorMeasurementHPFFrequencyState = GSensorMeasurementHPFFrequencyLevel.Low;
                                break;
                        }
                    }
                    InifileResult = INIFILE_READ_STATE.SUCCESS;
                }
                else
                {
                    InifileResult = INIFILE_READ_STATE.VALUE_ERROR;
                }
                IsGSensorWekeUpHPFOn_bkup = IsGSensorWekeUpHPFOn;
                GSensorWakeUpHPFFrequencyState_bkup = GSensorWakeUpHPFFrequencyState;
                GSensorSensitive_bkup = GSensorSensitive;
                IsGSensorMeasurementHPFOn_bkup = IsGSensorMeasurementHPFOn;
                GSensorMeasurementHPFFrequencyState_bkup = GSensorMeasurementHPFFrequencyState;
            }
        }

        /// <summary>
        /// Validates the file name of the save or select path, chosen by InifileState. Characters \
        /// / : * ? " &lt; &gt; [ ] | = ; are refused, and only printable ASCII 0x20 to 0x7E is
        /// allowed, with at least one character. "gs_1.ini" passes; "a=b.ini" fails.
        /// </summary>
        public bool InifileNameCheck()
        {
            char[] ini_invalidchars = (@"\/:*?""<>[]|=;").ToCharArray();
            bool InifileCheck=false;
            if(InifileState == INIFILE_STATE.WRITE)
            {
                CheckFileName = System.IO.Path.GetFileName(InifileSaveFilePath);
            }
            else if(InifileState == INIFILE_STATE.READ)
            {
                CheckFileName = System.IO.Path.GetFileName(InifileSelectFilePath);         
            }

            if((CheckFileName.IndexOfAny(ini_invalidchars) < 0) && 
               Regex.IsMatch(CheckFileName, @"^[\x20-\x7E]+$"))
            {
                InifileCheck = true;
            }
            else　{
                InifileCheck = false;
            }

            return InifileCheck;
        }
        public void CreateInifileData()
        {
            inifileInfo = new ALVERO010Inifile(this.InifileSaveFilePath);

            if (InifileNameCheck() == true)
            {
                if (IsGSensorWekeUpHPFOn == true)
                {
                    inifileInfo.WakeUpSettingsHPF = 1;
                    switch (GSensorWakeUpHPFFrequencyState)
                    {
                        case GSensorWakeUpHPFFrequencyLevel.MAX:
                            inifileInfo.WakeUpSettingsHPFFreq = 0;
                            break;
                        case GSensorWakeUpHPFFrequencyLevel.High:
                            inifileInfo.WakeUpSettingsHPFFreq = 1;
                            break;
                        case GSensorWakeUpHPFFrequencyLevel.Middle:
                            inifileInfo.WakeUpSettingsHPFFreq = 2;
                            break;
                        case GSensorWakeUpHPFFrequencyLevel.Low:
                            inifileInfo.WakeUpSettingsHPFFreq = 3;
                            break;
                    }
                }
                else
                {
                    inifileInfo.WakeUpSettingsHPF = 0;
                    inifileInfo.WakeUpSettingsHPFFreq = 3;
                }
                inifileInfo.WakeUpSettingsSensitivity = GSensorSensitive;
                if (IsGSensorMeasurementHPFOn == true)
                {
                    inifileInfo.MeasurementSettingsHPF = 1;
                    switch (GSensorMeasurementHPFFrequencyState)
                    {
                        case GSensorMeasurementHPFFrequencyLevel.MAX:
                            inifileInfo.MeasurementSettingsHPFFreq = 0;
                            break;
                        case GSensorMeasurementHPFFrequencyLevel.High:
                            inifileInfo.MeasurementSettingsHPFFreq = 1;
                            break;
                        case GSensorMeasurementHPFFrequencyLevel.Middle:
                            inifileInfo.MeasurementSettingsHPFFreq = 2;
                            break;
                        case GSensorMeasurementHPFFrequencyLevel.Low:
                            inifileInfo.MeasurementSettingsHPFFreq = 3;
                            break;
                    }
                }
                else
                {
                    inifileInfo.MeasurementSettingsHPF = 0;
                    inifileInfo.MeasurementSettingsHPFFreq = 3;
                }
                inifileInfo.MeasurementSettingsResolution = 1;
                inifileInfo.MeasurementSettingsMeasurementFreq = 7;
                inifileInfo.FileInformationFileName = System.IO.Path.GetFileName(InifileSaveFilePath);
                inifileInfo.FileInformationVersion = "1.0.0.1";

                // Enum.ToObject converts the stored frequency number by the enum's underlying
                // value.
                IsGSensorWekeUpHPFOn_bkup = Convert.ToBoolean(inifileInfo.WakeUpSettingsHPF);
                GSensorWakeUpHPFFrequencyState_bkup = (GSensorWakeUpHPFFrequencyLevel)Enum.ToObject(typeof(GSensorWakeUpHPFFrequencyLevel), (inifileInfo.WakeUpSettingsHPFFreq));
                GSensorSensitive_bkup = inifileInfo.WakeUpSettingsSensitivity;
                IsGSensorMeasurementHPFOn_bkup = Convert.ToBoolean(inifileInfo.MeasurementSettingsHPF);
                GSensorMeasurementHPFFrequencyState_bkup = (GSensorMeasurementHPFFrequencyLevel)Enum.ToObject(typeof(GSensorMeasurementHPFFrequencyLevel), (inifileInfo.MeasurementSettingsHPFFreq));



                inifileInfo.OutputInifile(this.InifileSaveFilePath);
            }
        }
        /// <summary>
        /// Clears the change flags and restores the display from the values Connect saved, or
        /// blanks it when no file was loaded then.
        /// </summary>
        private void GSensorTabDisplayClear()
        {
            IsReflectSetting_state = false;
            IsSettingValueChange = false;

            if (IsNoFilePathNameTmp)
            {
                IsGsensorNoFilePathName_state = true;
                DisplayFileName = "";
                DisplayFilePath = "";
            }
            else
            {
                IsGsensorNoFilePathName_state = false;
                DisplayFileName = FileNameTmp;
                DisplayFilePath = FilePathTmp;
            }
        }
        /// <summary>
        /// Only a DVI_GETMODE_ERROR answer changes anything: it clears IsMode_DriveRecorder if set,
        /// otherwise IsMode_DriveRecorderToInterface. Any exception clears both flags.
        /// </summary>
        public void ModeFlagChange()
        {
            try
            {
                ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
                if (ALVEROConnectManager.DVIGetMode() == ALVEROConnectManager.DviMode.DVI_GETMODE_ERROR)
                {
                    //通常モードに戻す
                    if (IsMode_DriveRecorder)
                    {
                        IsMode_DriveRecorder = false;
                    }
                    else
                    {
                        IsMode_DriveRecorderToInterface = false;
                    }
                }
            }
            catch
            {
                IsMode_DriveRecorder = false;
                IsMode_DriveRecorderToInterface = false;
            }
        }

        /// <summary>
        /// Copies the save or select file, chosen by InifileState, to gsensor.ini on the card, but
        /// only in interface mode. It then marks the settings as changed and not yet reflected. The
        /// copy result is kept in IsSDInifileCopyFromPC.
        /// </summary>
        public void SDInifileCopyFromPC()
        {
            String fFilePath;
            String fPath = SDGsensorIni;
            if (this.InifileState == INIFILE_STATE.WRITE)
            {
                fFilePath = InifileSaveFilePath;
            }
            else
            {
                fFilePath = InifileSelectFilePath;
            }
            ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
            if (ALVEROConnectManager.DVIGetMode() == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE)
            {
                IsSDInifileCopyFromPC = ALVEROConnectManager.GtsPutFile(fFilePath, fPath);
                IsReflectSetting_state = false;
                IsSettingValueChange = true;
            }
        }

        /// <summary>
        /// Works only in interface mode; otherwise SDCardCheckResult keeps its previous value.
        /// </summary>
        public void SDCardCheck()
        {
            ALVEROConnectManager = ALVEROConnectManager.GetALVEROConnectManager();
            if (ALVEROConnectManager.DVIGetMode() == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE)
            {
                ALVEROConnectManager.DVIGetSdCardStatus(dwStatusId, ref pdwStatus);
                SDCardCheckResult = pdwStatus;
            }
        }

        /// <summary>
        /// Copies the card's gsensor.ini to temp.ini in the system temp folder and applies it with
        /// ReflectInifileData. It then flushes the resulting EEPROM writes and deletes the temp
        /// copy. If there is no card or the copy fails, the no-file flag is set instead. The
        /// display name and path are cleared first, and ReflectInifileData fills the name again.
        /// </summary>
        public void SDInifileRead()
        {
            string fPath = "gsensor.ini";
            String fFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp.ini");
            InifileSelectFilePath = fFilePath;
            DisplayFileName = "";
            DisplayFilePath = "";

            SDCardCheck();

            if (SDCardCheckResult == 1)//Card In
            {
                // copy to inifile.
                IsReflectReady = false;
                // Uses the manager that SDCardCheck just acquired.
                IsSDInifileCopyToPC = ALVEROConnectManager.GtsGetFile(fPath, fFilePath);
            }
            else//Card Out
            {
                IsSDInifileCopyToPC = false;
            }
            if (IsSDInifileCopyToPC == true)
            {
                IsGsensorNoFilePathName_state = false;
                ReflectInifileData();
                e2promManager.Flush();
                System.IO.File.Delete(InifileSelectFilePath);
            }
            else
            {
                IsGsensorNoFilePathName_state = true;
            }
        }
        /// <summary>
        /// Writes the four configured switch and frequency defaults through the private setters, so
        /// only changed bytes are written and only while connected. Nothing is flushed here.
        /// </summary>
        public void GsensorHPFReturnToDefault()
        {
            _GSensorWekeUpHPFOn = GSensorWekeUpHPFOnDefault;
            _GSensorWakeUpHPFFrequencyState = GSensorWakeUpHPFFrequencyStateDefault;
            _GSensorMeasurementHPFOn = GSensorMeasurementHPFOnDefault;
            _GSensorMeasurementHPFFrequencyState = GSensorMeasurementHPFFrequencyStateDefault;
        }
    }
}
