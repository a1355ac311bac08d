/*
 * Keeps track of which measuring device the application is connected to and which devices are
 * currently visible over USB, Wi-Fi or Bluetooth. ExecDetectDevice runs the detection routine for
 * the selected interface, and that routine merges what it finds into DetectedDeviceList, matching
 * entries by serial number. SetConnectDevice makes a chosen entry the main device and waits for
 * the toolbox's connection check to pass or fail. The TryConnect methods open the device through
 * ALVERO010 via LoadConnectedDeviceInfo and retry themselves recursively, and
 * ReleaseConnectedDevice undoes a connection. Registry values in RegManager, the ConnectedDevice
 * reference and the shared device list are the state that these calls read and write.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Threading;
using System.Reflection;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace MineRel
{
    /// <summary>
    /// 接続状態を判定するクラス
    /// </summary>
    public class ConnectStateModel : ModelBase
    {
        /// <summary>
        /// 検出待ち時間を制御する値
        /// </summary>
        private static int _DETECT_WAIT_TIME { get; set; }
        /// <summary>
        /// 検出待ち時間を制御する値
        /// </summary>
        /// <remarks>0への代入では前回代入した値を取得する (0の代入しかしない)</remarks>
        public static int DETECT_WAIT_TIME
        {
            // Read-once value: a nonzero value is returned once and then reset to 0. For example,
            // after setting 3000 the first read gives 3000 and every later read gives 0 until the
            // value is set again.
            get
            {
                int val = _DETECT_WAIT_TIME;
                if ( val != 0 )
                {
                    _DETECT_WAIT_TIME = 0;
                }
                return val;
            }
            set
            {
                // Plain store with no notification, so nothing observes a change until the getter
                // consumes the value.
                _DETECT_WAIT_TIME = value;
            }
        }

        /// <summary>
        /// 検出待ち回数の最大値 (Wi-Fi)
        /// </summary>
        private int DETECT_LOOP_WIFI { get; } = 3;

        /// <summary>
        /// ユニキャストによる検出操作の待ち時間 (Wi-Fi : [msec])
        /// </summary>
        private int DETECT_INTERVAL_WIFI { get; } = 1000;

        /// <summary>
        /// 接続種別
        /// </summary>
        private ConnectInterface _ConnectInterface { get; set; } = ConnectInterface.DEFAULT;

        /// <summary>
        /// Device session object that LoadConnectedDeviceInfo connects and disconnects and the
        /// version checks read from. Its State is also used to decide whether a retry should report
        /// the TryingToConnect window state.
        /// </summary>
        private ALVERO010Model ALVERO010 { get; set; }

        /// <summary>
        /// UDPManager
        /// </summary>
        private UDPManager UDPManager { get; set; }

        /// <summary>
        /// VersionCombinationModel
        /// </summary>
        private VersionCombinationModel VersionCombination { get; set; }

        /// <summary>
        /// 接続デバイス読込タスク
        /// </summary>
        private Task LoadDeviceTask { get; set; }
        /// <summary>
        /// 接続デバイス検出タスク
        /// </summary>
        private Task DetectDeviceTask { get; set; }

        /// <summary>
        /// 接続済み機器
        /// </summary>
        private DetectedDeviceBase _ConnecteDevice { get; set; }
        /// <summary>
        /// 接続済み機器
        /// </summary>
        public DetectedDeviceBase ConnectedDevice
        {
            get
            {
                return this._ConnecteDevice;
            }
            // Only this class can replace the connected device. The setter raises no notification,
            // so callers raise "ConnectedDevice" themselves after they assign it.
            private set
            {
                this._ConnecteDevice = value;
            }
        }

        /// <summary>
        /// 検出デバイスリスト
        /// </summary>
        private List<DetectedDeviceBase> _DetectedDeviceList { get; set; } = new List<DetectedDeviceBase>();
        /// <summary>
        /// 検出デバイスリスト
        /// </summary>
        public List<DetectedDeviceBase> DetectedDeviceList
        {
            get
            {
                return this._DetectedDeviceList;
            }
            // Assigning a new list notifies bindings. The detection methods change the existing
            // list in place, so they raise "DetectedDeviceList" explicitly instead.
            set
            {
                this._DetectedDeviceList = value;
                this.OnPropertyChanged("DetectedDeviceList");
            }
        }

        /// <summary>
        /// 接続インタフェース
        /// </summary>
        public ConnectInterface ConnectInterface
        {
            get
            {
                return this._ConnectInterface;
            }
            set
            {
                // Assigning the current value again does nothing, so no detection or connection
                // check is queued.
                if( this._ConnectInterface != value )
                {
                    // Logs the old and the new interface before any side effect runs.
                    ALVEROLogManager.WriteLogInfo( $"Home;  ChangeInterface >> {this._ConnectInterface.ToString()} to {value.ToString()}" );
                    if( value == ConnectInterface.BLUETOOTH || value == ConnectInterface.WIFI )
                    {
                        // The enum value is stored as an int in the registry as the preferred
                        // connection type. Only the two wireless choices are written.
                        RegManager.ConnPriority = (int) value;
                        // Reading DETECT_WAIT_TIME consumes it, so a wait that was set beforehand
                        // applies to this one queued detection only. Later changes queue a
                        // detection with 0.
                        TaskManager.PushToolBoxQueue( TaskName.DETECT_DEVICES, DETECT_WAIT_TIME );
                    }
                    else
                    {
                        // Any interface other than Bluetooth or Wi-Fi re-marks the list
                        // synchronously against the stored serial number instead of queuing a
                        // detection.
                        this.DetectDeviceUSB();
                    }
                    // The backing field changes only after the detection is queued or run, and a
                    // connection check is then queued for every real change.
                    this._ConnectInterface = value;
                    this.OnPropertyChanged( "ConnectInterface" );
                    TaskManager.PushSyncExecTaskQueue( SyncExecTaskName.CHECK_CONNECT, null );
                }
            }
        }

        /// <summary>
        /// 検出中フラグ
        /// </summary>
        private bool _IsDetecting { get; set; } = false;
        /// <summary>
        /// 検出中フラグ
        /// </summary>
        public bool IsDetecting
        {
            get
            {
                return this._IsDetecting;
            }
            private set
            {
                this._IsDetecting = value;
                this.OnPropertyChanged("IsDetecting");
            }
        }

        /// <summary>
        /// 再起動有効フラグ
        /// </summary>
        private bool _IsEnableReboot { get; set; } = false;
        /// <summary>
        /// 再起動有効フラグ
        /// </summary>
        public bool IsEnableReboot
        {
            get
            {
                return this._IsEnableReboot;
            }
            set
            {
                this._IsEnableReboot = value;
                this.OnPropertyChanged("IsEnableReboot");
            }
        }

        /// <summary>
        /// 終了有効フラグ
        /// </summary>
        private bool _IsEnableExit { get; set; } = false;
        /// <summary>
        /// 終了有効フラグ
        /// </summary>
        public bool IsEnableExit
        {
            get
            {
                return this._IsEnableExit;
            }
            set
            {
                this._IsEnableExit = value;
                this.OnPropertyChanged("IsEnableExit");
            }
        }

        /// <summary>
        /// SD カードの有無（接続時取得）
        /// </summary>
        public bool IsInstalled_ConnectedDeviceSD { get; set; } = false;

        /// <summary>
        /// G センサの有無（接続時取得）
        /// </summary>
        public bool IsInstalled_ConnectedDeviceGSensor { get; set; } = false;

        /// <summary>
        /// 無線モジュール情報（接続時取得）
        /// </summary>
        public bool IsInstalled_ConnectedWireless { get; set; } = false;

        /// <summary>
        /// UDP 通信の状態を示す状態変数
        /// </summary>
        public enum DETECT_STATE
        {
            Idle,
            Detecting,
            Detected,
            Notfound,
        };

        /// <summary>
        /// 機器接続の状態を示す状態変数
        /// </summary>
        public enum TRY_CONNECT_STATE
        {
            SUCCESS,
            FAIL,
            CANCEL
        };

        /// <summary>
        /// 検出状態
        /// </summary>
        private DETECT_STATE _DetectState { get; set; } = DETECT_STATE.Idle;

        /// <summary>
        /// 検出状態を保持するプロパティ
        /// </summary>
        public DETECT_STATE DetectState
        {
            get { return _DetectState; }
            set
            {
                _DetectState = value;
                OnPropertyChanged("DetectState");
            }
        }

        /// <summary>
        /// UDP 無線機接続状態 に接続しているかどうか示すプロパティ
        /// </summary>
        private bool _IsVisibleWiFiPower { get; set; }
        /// <summary>
        /// UDP 無線機接続状態 に接続しているかどうか示すプロパティ
        /// </summary>
        public bool IsVisibleWiFiPower
        {
            get
            {
                return _IsVisibleWiFiPower;
            }
            set
            {
                _IsVisibleWiFiPower = value;
                OnPropertyChanged("IsVisibleWiFiPower");
            }
        }
        /// <summary>
        /// Set from outside to abort the TryConnect retries. Each TryConnect method resets it to
        /// false once it has turned its result into CANCEL.
        /// </summary>
        public bool IsCancelTryConnect { get; set; } = false;
        /// <summary>
        /// Filled from the device's update status by LoadConnectedDeviceInfo, and forced to false
        /// when the connection attempt fails.
        /// </summary>
        public bool IsNeedUpdate { get; set; } = false;

        /// <summary>
        /// Wi-Fi同時接続状態
        /// </summary>
        private bool _IsAutoConnectedWiFi_Start { get; set; }
        /// <summary>
        /// Wi-Fi同時接続状態
        /// </summary>
        public bool IsAutoConnectedWiFi_Start
        {
            get
            {
                return _IsAutoConnectedWiFi_Start;
            }
            set
            {
                _IsAutoConnectedWiFi_Start = value;
                OnPropertyChanged("IsAutoConnectedWiFi_Start");
            }
        }

        /// <summary>
        /// Wi-Fi失敗
        /// </summary>
        private bool _IsAutoConnectedWiFi_Success { get; set; }
        /// <summary>
        /// Wi-Fi失敗
        /// </summary>
        public bool IsAutoConnectedWiFi_Success
        {
            get
            {
                return _IsAutoConnectedWiFi_Success;
            }
            set
            {
                _IsAutoConnectedWiFi_Success = value;
                OnPropertyChanged("IsAutoConnectedWiFi_Success");
            }
        }

        /// <summary>
        /// Ver_com_Table 文言
        /// </summary>
        private bool _IsVer_comb_jud_Visible { get; set; } = false;
        /// <summary>
        /// Ver_com_Table 文言
        /// </summary>
        public bool IsVer_comb_jud_Visible
        {
            get
            {
                return _IsVer_comb_jud_Visible;
            }
            set
            {
                _IsVer_comb_jud_Visible = value;
                OnPropertyChanged("IsVer_comb_jud_Visible");
            }
        }
        /// <summary>
        ///  Ver_com_Table 組み合わせ判定フラグ
        /// </summary>
        private bool _IsVer_comb_jud { get; set; } = false;

        /// <summary>
        ///  Ver_com_Table 組み合わせ判定フラグ
        /// </summary>
        public bool IsVer_comb_jud
        {
            get
            {
                return _IsVer_comb_jud;
            }
            set
            {
                _IsVer_comb_jud = value;
                OnPropertyChanged("IsVer_comb_jud");
            }
        }

        /// <summary>
        /// Wi-Fi 切り替え判定フラグ
        /// </summary>
        private bool IsSwitch_Bluetooth_to_WiFi { get; set; } = false;

        /// <summary>
        /// ソケット通信 受信サイズ切捨て時の使用パートサイズ
        /// </summary>
        private int SOCKET_RESPONSE_FIRST_PART { get; } = 7;

        /// <summary>
        /// Name of the version-combination XML file. Version_Combination_Table looks for it in the
        /// folder of the executing assembly.
        /// </summary>
        public string VersionCombinationList_fileName { get; } = "VersionCombinationList.xml";

        /// <summary>
        /// Stores the three collaborators that the detection, connection and version-check methods
        /// use. None of them is created here.
        /// </summary>
        public ConnectStateModel ( UDPManager udp, ALVERO010Model alvero010model,VersionCombinationModel VersionComb)
        {
            UDPManager = udp;
            ALVERO010 = alvero010model;
            VersionCombination = VersionComb;
        }

        /// <summary>
        /// Only the Wi-Fi interface has something to stop here: the UDP manager. Other interfaces
        /// are left untouched.
        /// </summary>
        public void Cancel ()
        {
            if ( ConnectInterface == ConnectInterface.WIFI )
            {
                UDPManager.Stop();
            }
        }

        /// <summary>
        /// Hands a device to the toolbox's connection check. First it pauses the check and waits
        /// for any running pass to finish. Then it installs the device as the main device,
        /// re-enables the check, waits up to about 5 s for the check to start and up to 15 s for it
        /// to end. The result is whether the device then reports IsConnect.
        /// </summary>
        public bool SetConnectDevice ( DetectedDeviceBase device )
        {
            // Asks the toolbox to set the skip flag for the connection check. The 100 ms sleep
            // gives the queue time to act before the flag is polled.
            TaskManager.PushToolBoxQueue( TaskName.SET_SKIPFLG_CHECK, true );
            System.Threading.Thread.Sleep( 100 );
            int loopCount = 0;
            bool ret = true;

            ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Wait to finish CheckConnect >> now : {ToolBoxModel.IsActiveCheckConnect.ToString()}" );
            // Polls every 200 ms while a check is active. More than 5000 ms of polling, that is 26
            // polls, turns ret false, and the loop keeps waiting until the check reports inactive.
            while (ToolBoxModel.IsActiveCheckConnect)
            {
                System.Threading.Thread.Sleep( 200 );
                loopCount++;
                if( 5000 < loopCount * 200 )
                {
                    ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Wait to finish CheckConnect timeout" );
                    ret = false;
                }
            }
            // Only reached with ret true when the earlier check finished within the wait.
            if( ret )
            {
                ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Connect" );
                // The device becomes ConnectedDevice and is flagged as the main device before
                // anything is announced, so bindings see both changes together.
                this.ConnectedDevice = device;
                device.IsMainDevice = true;
                this.OnPropertyChanged( "ConnectedDevice" );
                this.OnPropertyChanged( "DetectedDeviceList" );
                // The window shows TryingToCommunicate, and the skip flag is cleared so the
                // toolbox resumes checking with the new device. The sleep gives that request time
                // to be processed.
                TaskManager.PushWindowStateQueue( ToolBoxModel.TOOL_BOX_STATE.TryingToCommunicate, 0, false );
                TaskManager.PushToolBoxQueue( TaskName.SET_SKIPFLG_CHECK, false );
                System.Threading.Thread.Sleep( 100 );

                loopCount = 0;
                ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Start CheckConnect" );
                // First phase: waits up to about 5 s for a check to start. Each 100 ms poll
                // increments loopCount, and the 51st poll (5100 ms) gives up with ret false.
                while (true)
                {
                    if( ToolBoxModel.IsActiveCheckConnect )
                    {
                        ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Start CheckConnect success" );
                        loopCount = 0;
                        // Second phase: loopCount restarts and the wait lasts while the check
                        // runs, capped at 150 polls of 100 ms (15000 ms).
                        while (ToolBoxModel.IsActiveCheckConnect && loopCount * 100 < 15000)
                        {
                            loopCount++;
                            System.Threading.Thread.Sleep( 100 );
                        }
                        // A timed-out wait is only logged. The result is still taken from the
                        // device state below.
                        if( 15000 <= loopCount * 100 )
                        {
                            ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Start CheckConnect end timeout" );
                        }
                        // Success means the connection check left a connected device in place with
                        // its IsConnect flag set.
                        ret = this.ConnectedDevice != null && this.ConnectedDevice.IsConnect;
                        ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  End CheckConnect >> {ret.ToString()}" );
                        break;
                    }
                    System.Threading.Thread.Sleep( 100 );
                    loopCount++;
                    if (5000 < loopCount * 100)
                    {
                        ALVEROLogManager.WriteLogDebug( $"SetConnectDevice;  Start CheckConnect timeout" );
                        ret = false;
                        break;
                    }
                }
            }
            else
            {
                // The earlier CheckConnect outlasted the wait; the skip flag is still cleared so
                // checks resume.
                TaskManager.PushToolBoxQueue( TaskName.SET_SKIPFLG_CHECK, false );
            }
            // False when the earlier check outlasted its wait, when no check started, or when the
            // device did not end up connected.
            return ret;
        }


        /// <summary>
        /// 接続デバイスUSBを検出
        /// </summary>
        public void DetectDeviceUSB ()
        {
            ALVEROLogManager.WriteLogDebug( $"DetectDeviceUSB;  start" );
            // The serial number stored in the registry identifies the device that is marked as
            // detected.
            string connectedSN = RegManager.SerialNo;
            foreach (DetectedDeviceBase devices in this.DetectedDeviceList)
            {
                // Every entry gets a fresh flag: true only for the entry whose serial number
                // equals the stored one, false for all the others.
                devices.IsDetected = devices.SerialNo.Equals( connectedSN );
            }
            this.OnPropertyChanged("DetectedDeviceList");
            ALVEROLogManager.WriteLogDebug($"DetectDeviceUSB;  end");
        }

        /// <summary>
        /// 接続デバイスWiFiを検出
        /// </summary>
        public void DetectDeviceWiFi ()
        {
            ALVEROLogManager.WriteLogDebug( $"DetectDeviceWiFi;  start" );

            // All entries start undetected. Only devices that answer in this pass are flagged
            // again below.
            foreach (DetectedDeviceBase device in this.DetectedDeviceList)
            {
                device.IsDetected = false;
            }
            this.OnPropertyChanged( "DetectedDeviceList" );
            // Cleared at the start, and set only when a non-Wi-Fi entry is replaced by a Wi-Fi
            // reply during this pass.
            this.IsSwitch_Bluetooth_to_WiFi = false;

            List<DetectedDeviceWiFi> detectedList = new List<DetectedDeviceWiFi>();
            // Three broadcast rounds of 500 ms each are merged, so a device that misses one round
            // can still be found.
            for (int i = 0; i < DETECT_LOOP_WIFI; i++)
            {
                foreach (DetectedDeviceWiFi dL in this.UDPManager.DetectDevices(500))
                {
                    bool isListed = false;
                    // Replies are de-duplicated by serial number. The first reply seen for a
                    // serial is kept and later ones are dropped.
                    foreach (DetectedDeviceWiFi dL2 in detectedList)
                    {
                        if (dL2.SerialNo.Equals(dL.SerialNo))
                        {
                            isListed = true;
                        }
                    }
                    if (!isListed)
                    {
                        detectedList.Add(dL);
                    }
                }
            }
            // Each unique reply is either added as a new entry or used to refresh the existing
            // entry that has the same serial number.
            foreach( DetectedDeviceWiFi d in detectedList )
            {
                // 前の検知リストにSerialNoが含まれるかどうか調べる
                int idx = this.DetectedDeviceList.FindIndex (( DetectedDeviceBase dd ) => { return dd.SerialNo.Equals( d.SerialNo ); } );
                // 前の検知リストの件数が 0、または、前の検知リストにSerialNoが含まれていなかったら
                if( this.DetectedDeviceList.Count == 0 || idx < 0 )
                {
                    // A reply whose host name equals this machine's name means the device is still
                    // registered to this computer. The name is released and a background
                    // connection to that device is started.
                    if (d.HostName.Equals(Environment.MachineName))
                    {
                        // Deregisters this machine's host name on the device. The local copy of
                        // the name is then emptied so the reply no longer shows the registration.
                        UDPManager.HostNameRegister( false, d.IPAddress, Environment.MachineName );
                        d.HostName = "";
                        // Runs SetConnectDevice off the detection thread because it blocks for
                        // seconds. The two AutoConnected flags frame the attempt so the UI can
                        // show its progress and result.
                        Task.Factory.StartNew (() =>
                        {
                            this.IsAutoConnectedWiFi_Start = true;
                            ALVEROLogManager.WriteLogInfo ( $"Host name remained;  Connect " +
                                                         $" to { d.SerialNo} by { this.ConnectInterface}" );
                            this.IsAutoConnectedWiFi_Success =SetConnectDevice( d );
                            this.IsAutoConnectedWiFi_Start = false;
                        });
                    }
                    // A new entry starts detected and not main, with both version-table results
                    // cleared before they are recomputed.
                    d.IsDetected = true; //検知を有効にする
                    d.IsMainDevice = false;
                    d.IsVersion_Comparison_Table = false; // 組み合わせリストの判定を初期化
                    d.IsVersion_Comparison = false; // 組み合わせリストの判定を初期化
                    // Reads the combination table again for each new device. If the file is
                    // missing or unreadable, the device is added without any firmware check.
                    if (Version_Combination_Table()) // 組み合わせリスト取得
                    {
                        d.IsVersion_Comparison_Table = true; // 組み合わせテーブルに記載がある

                        bool IsResRece_main_fmv = false;
                        // Up to three attempts to read the main firmware version. The loop stops
                        // at the first attempt that gets any reply.
                        for (int ii = 0; ii < 3; ii++)
                        {
                            IsResRece_main_fmv = false;
                            d.FWversion = WiFiConnectable_MainFWversionReadOut (d.IPAddress, ref IsResRece_main_fmv);

                            if ( IsResRece_main_fmv == true )
                            {
                                break;
                            }
                        }

                        // With a table present, a device is added only if some reply arrived.
                        // After three silent attempts it stays out of the list for this pass.
                        if ( IsResRece_main_fmv == true && 0 != d.FWversion.Length  )
                        {

                            string get_mainfw_version = string.Join( ".", d.FWversion );
                            d.IsVersion_Comparison = WiFiConnectable_Version_Comparison( get_mainfw_version ); // main fwバージョンチェック
                            // DetectedDeviceBase が持つ依存関係のないプロパティを足す
                            this.DetectedDeviceList.Add ( d );
                            ALVEROLogManager.WriteLogDebug ( $"DetectDeviceWiFi;  detected << {d.SerialNo}");
                        }
                        else if ( IsResRece_main_fmv == true && d.FWversion.Length < 1 )
                        {
                            // A reply that was too short to hold a version still adds the device,
                            // but marked as not matching the table.
                            d.IsVersion_Comparison = false;
                            // DetectedDeviceBase が持つ依存関係のないプロパティを足す
                            this.DetectedDeviceList.Add ( d );
                            ALVEROLogManager.WriteLogDebug ( $"DetectDeviceWiFi;  detected << {d.SerialNo}" );
                        }
                    }
                    else
                    {
                        // DetectedDeviceBase が持つ依存関係のないプロパティを足す
                        this.DetectedDeviceList.Add( d );
                        ALVEROLogManager.WriteLogDebug ( $"DetectDeviceWiFi;  detected << {d.SerialNo}" );
                    }
                }
                else
                {
                    // The entry found under the same serial number is refreshed in place if it is
                    // a Wi-Fi entry, or replaced if it came from another interface.
                    DetectedDeviceBase target = this.DetectedDeviceList[idx];
                    if (target is DetectedDeviceWiFi)
                    {
                        // The current main device is skipped here, so a host name that matches
                        // this machine only triggers an automatic connection for entries that are
                        // not main.
                        if (!target.IsMainDevice && d.HostName.Equals(Environment.MachineName))
                        {
                            UDPManager.HostNameRegister( false, d.IPAddress, Environment.MachineName );
                            d.HostName = "";
                            Task.Factory.StartNew(() =>
                            {
                                this.IsAutoConnectedWiFi_Start = true;
                                ALVEROLogManager.WriteLogInfo($"Host name remained;  Connect "+
                                                            $" to {d.SerialNo} by {this.ConnectInterface}" );
                                this.IsAutoConnectedWiFi_Success =SetConnectDevice( d );
                                this.IsAutoConnectedWiFi_Start = false;
                            });
                        }
                        // Version results on the fresh reply are recomputed before SetStatus
                        // copies the reply into the existing entry.
                        d.IsVersion_Comparison_Table = false; // 組み合わせリストの判定を初期化
                        d.IsVersion_Comparison = false; // 組み合わせリストの判定を初期化
                        // 組み合わせリストの読み込み
                        if (Version_Combination_Table()) // 組み合わせリスト取得
                        {
                            d.IsVersion_Comparison_Table = true; // 組み合わせテーブルに記載がある

                            bool IsResRece_main_fmv = false;
                            for ( int ii = 0; ii < 3; ii++ )
                            {
                                IsResRece_main_fmv = false;
                                d.FWversion = WiFiConnectable_MainFWversionReadOut( d.IPAddress, ref IsResRece_main_fmv );

                                if( IsResRece_main_fmv == true )
                                {
                                    break;
                                }
                            }

                            // Same outcome rules as for a new device. A usable version is matched
                            // against the table, and a short reply counts as no match.
                            if ( IsResRece_main_fmv == true && 0 != d.FWversion.Length )
                            {
                                string get_mainfw_version = string.Join ( ".", d.FWversion );
                                d.IsVersion_Comparison = WiFiConnectable_Version_Comparison ( get_mainfw_version ); // main fwバージョンチェック
                                ALVEROLogManager.WriteLogDebug ( $"DetectDeviceWiFi;  detected << {d.SerialNo}" );
                            }
                            else if ( IsResRece_main_fmv == true && d.FWversion.Length < 1 )
                            {
                                d.IsVersion_Comparison = false;
                                ALVEROLogManager.WriteLogDebug ( $"DetectDeviceWiFi;  detected << {d.SerialNo}" );
                            }
                            else
                            {
                                // No reply after three attempts removes the stale entry. The
                                // continue skips SetStatus and the IsDetected update for it.
                                this.DetectedDeviceList.Remove( target );
                                ALVEROLogManager.WriteLogDebug( $"DetectDeviceWiFi;  Failed to read the firmware version << {d.SerialNo}" );
                                continue;
                            }
                        }
                        ((DetectedDeviceWiFi) target).SetStatus( d );
                    }
                    else
                    {
                        // A Bluetooth or USB entry with the same serial number is replaced by the
                        // Wi-Fi reply. The flag makes sure a fresh detection is queued after this
                        // pass.
                        this.DetectedDeviceList[idx] = d;
                        this.IsSwitch_Bluetooth_to_WiFi = true;
                    }
                    ALVEROLogManager.WriteLogDebug( $"DetectDeviceWiFi;  update << {this.DetectedDeviceList[idx].SerialNo}" );
                    // Reached for refreshed and replaced entries alike, so they are shown as
                    // detected.
                    this.DetectedDeviceList[idx].IsDetected = true;
                }
            }
            // Only a replacement of a non-Wi-Fi entry in this pass leads to the extra detection
            // queued below.
            if( this.IsSwitch_Bluetooth_to_WiFi )
            {
                this.IsSwitch_Bluetooth_to_WiFi = false;
                // UDP にレスポンスがあるけど MainDevice として認識されなかった場合、
                // Bluetooth の MainDevice 以外の機器を検知されている可能性がある
                // Wi-Fi に切り替わったが Bluetooth の機器も検知している状態で Binary 0xa4 に返した場合の不具合があったための対策
                // 一度検知リストをクリアしないとその後の検証不可能
                TaskManager.PushToolBoxQueue( TaskName.DETECT_DEVICES, null );

            }
            // One notification covers all additions, replacements and removals made in place
            // during the pass.
            this.OnPropertyChanged( "DetectedDeviceList" );
            ALVEROLogManager.WriteLogDebug( $"DetectDeviceWiFi;  end" );
        }

        /// <summary>
        /// 接続デバイスBluetooth を検出
        /// </summary>
        public void DetectDeciceBluetooth ()
        {
            ALVEROLogManager.WriteLogDebug( $"DetectDeviceBluetooth;  start" );

            // 利用できるデバイスを取得
            BluetoothDevices.TheBluetoothDevices.Scan();
            // Map from the device name, which is used as the serial number, to its COM port, as
            // filled by the scan just before.
            Dictionary<string, string> btDeviceList = BluetoothDevices.Bluetooth2Com;

            // Resets every entry, so devices missing from this scan keep their entries but show as
            // undetected.
            foreach (DetectedDeviceBase device in this.DetectedDeviceList)
            {
                device.IsDetected = false;
            }

            // Each paired device is matched to a list entry by its name. The COM port travels with
            // the new Bluetooth entry.
            foreach ( KeyValuePair <string, string > bluetooth in btDeviceList )
            {
                // 名前が一致するやつは一致する番号のcomportをセットする
                string bdname = bluetooth.Key;
                
                // 前の検知リストにSerialNoが含まれるかどうか調べる
                int idx = this.DetectedDeviceList.FindIndex (( DetectedDeviceBase d ) =>
                {
                    // The Bluetooth name is compared with the serial number of the stored entry.
                    // Exact, case-sensitive string equality.
                    return bdname.Equals( d.SerialNo );
                });

                // 前の検知リストの件数が 0、または、前の検知リストにSerialNoが含まれていなかったら
                if( this.DetectedDeviceList.Count == 0 || idx < 0 )
                {
                    // An unseen name becomes a new Bluetooth entry that is detected but not the
                    // main device.
                    DetectedDeviceBT dBT = new DetectedDeviceBT( bluetooth.Key, bluetooth.Value );
                    dBT.IsDetected = true;
                    dBT.IsMainDevice = false;
                    // DetectedDeviceBase が持つ依存関係のないプロパティを足す
                    this.DetectedDeviceList.Add( dBT );
                    ALVEROLogManager.WriteLogDebug( $"DetectDeviceBluetooth;  detected << {dBT.SerialNo}" );
                }
                else
                {
                    // An existing Bluetooth entry is only flagged, so its stored COM port and
                    // other fields stay as they are.
                    if (this.DetectedDeviceList[idx] is DetectedDeviceBT)
                    {
                        this.DetectedDeviceList[idx].IsDetected = true;
                    }
                    else
                    {
                        // An entry with the same serial number from another interface is replaced
                        // by a fresh Bluetooth entry, which drops its old IsMainDevice state.
                        DetectedDeviceBT dBT = new DetectedDeviceBT(bluetooth.Key, bluetooth.Value);
                        dBT.IsDetected = true;
                        dBT.IsMainDevice = false;
                        this.DetectedDeviceList[idx] = dBT;
                    }
                }

            }
            this.OnPropertyChanged("DetectedDeviceList");
            ALVEROLogManager.WriteLogDebug($"DetectDeviceBluetooth;  end");
        }


        /// <summary>
        /// USBの接続デバイスの読込を試みる
        /// </summary>
        /// <returns></returns>
        public TRY_CONNECT_STATE TryConnectDeviceUSB( int tryCount )
        {
            // FAIL is the default, so an exception inside the try also ends as a failure or a
            // retry.
            TRY_CONNECT_STATE ret = TRY_CONNECT_STATE.FAIL;
            ALVEROLogManager.WriteLogDebug($"TryConnectDeviceUSB;  start");
            try
            {
                // A placeholder device with an empty serial number becomes ConnectedDevice.
                // LoadConnectedDeviceInfo fills in its real serial number and color from the
                // device.
                DetectedDeviceUSB tmpDevice = new DetectedDeviceUSB("");
                tmpDevice.IsMainDevice = true;
                this.ConnectedDevice = tmpDevice;

                // The overload that takes a target writes into tmpDevice, and it skips the field
                // update when the device reports its first boot.
                if (this.LoadConnectedDeviceInfo(tmpDevice))
                {
                    ret = TRY_CONNECT_STATE.SUCCESS;
                    // When the loaded serial number matches a listed device, that entry is
                    // replaced by the connected instance, so the list and ConnectedDevice share
                    // one object.
                    int idx = this.DetectedDeviceList.FindIndex ( ( DetectedDeviceBase i ) => { return i.SerialNo.Equals( tmpDevice.SerialNo ); } );
                    if( 0 <= idx )
                    {
                        this.DetectedDeviceList[idx] = tmpDevice;
                    }
                    ALVEROLogManager.WriteLogDebug( $"TryConnectDeviceUSB;  success" );
                }
                else
                {
                    ALVEROLogManager.WriteLogDebug( $"TryConnectDeviceUSB;  faild to load device infomation" );
                }
                // The connected flag mirrors the outcome of this attempt, whether or not the
                // device was found in the list.
                this.ConnectedDevice.IsConnect = ret == TRY_CONNECT_STATE.SUCCESS;
                this.OnPropertyChanged("ConnectedDevice");
                this.OnPropertyChanged("DetectedDeviceList");
            }
            catch (Exception e)
            {
                ALVEROLogManager.WriteLogDebug($"TryConnectDeviceUSB;  exception occored");
                ALVEROLogManager.WriteLogDebug(e.ToString());
            }
            ALVEROLogManager.WriteLogDebug($"TryConnectDeviceUSB;  end");
            // Recursive retry: tryCount 2 allows up to three attempts in total. The retry is
            // skipped once a cancel has been requested.
            if (ret != TRY_CONNECT_STATE.SUCCESS && 0 < tryCount && !this.IsCancelTryConnect)
            {
                ALVEROLogManager.WriteLogDebug($"TryConnectDeviceUSB;  retry count <{tryCount}>");
                ret = this.TryConnectDeviceUSB(tryCount - 1);
            }
            // Any level that sees the cancel flag returns CANCEL and clears the flag. Outer levels
            // then see false and pass the inner CANCEL result through unchanged.
            if (this.IsCancelTryConnect)
            {
                ret = TRY_CONNECT_STATE.CANCEL;
                this.IsCancelTryConnect = false;
            }
            return ret;
        }

        /// <summary>
        /// Wifi の接続デバイスの読込を試みる
        /// </summary>
        /// <param name="tryCount"></param>
        /// <returns></returns>
        public TRY_CONNECT_STATE TryConnectDeviceWiFi (int tryCount)
        {
            TRY_CONNECT_STATE ret = TRY_CONNECT_STATE.FAIL;

            ALVEROLogManager.WriteLogDebug($"TryConnectDeviceWiFi;  start");
            try
            {
                // Wi-Fi connection needs a device chosen beforehand, normally through
                // SetConnectDevice. Without one this returns FAIL at once, with no retry.
                if( this.ConnectedDevice == null )
                {
                    ALVEROLogManager.WriteLogDebug($"TryConnectDeviceWiFi;  ConnectedDecice is null");
                    ALVEROLogManager.WriteLogDebug($"TryConnectDeviceWiFi;  end");
                    return TRY_CONNECT_STATE.FAIL;
                }
                DetectedDeviceWiFi dw = this.ConnectedDevice as DetectedDeviceWiFi;
                // Unicast search for the chosen device by IP address and serial number with a 3000
                // ms wait. A null result means no answer, and the attempt fails.
                UDPManager.DetectResponse ddR = this.UDPManager.SearchDevice( dw.IPAddress, dw.SerialNo, 3000 );
                if ( ddR != null )
                {
                    bool isHostNameRegistered = false;
                    // An empty host name means the device is free. This machine's name is
                    // registered on it, and a result of -1 means the registration failed.
                    if (ddR.HostName.Trim().Equals(""))
                    {
                        if (this.UDPManager.HostNameRegister(true, dw.IPAddress, Environment.MachineName) != -1)
                        {
                            dw.HostName = Environment.MachineName;
                            isHostNameRegistered = true;
                        }
                    }
                    else if (ddR.HostName.Equals(Environment.MachineName))
                    {
                        // Already registered to this machine, so the attempt succeeds without
                        // reloading the device info and only the color is refreshed from the
                        // reply. A name belonging to another host leaves ret at FAIL.
                        ALVEROLogManager.WriteLogDebug ( $"TryConnectDeviceWiFi;  success(already connected)" );
                        dw.Color = ddR.Color;
                        ret = TRY_CONNECT_STATE.SUCCESS;
                    }

                    // Right after a new registration, the address and serial number are stored in
                    // the registry and the device info is loaded over the new session.
                    if ( isHostNameRegistered )
                    {
                        RegManager.IPAddress = dw.IPAddress.ToString();
                        RegManager.SerialNo = dw.SerialNo;

                        if (this.LoadConnectedDeviceInfo())
                        {
                            ret = TRY_CONNECT_STATE.SUCCESS;
                            ALVEROLogManager.WriteLogDebug ( $"TryConnectDeviceWiFi;  success(connected)" );
                        }
                        else
                        {
                            ALVEROLogManager.WriteLogDebug ( $"TryConnectDeviceWiFi;  faild to load device infomation" );
                        }
                    }
                }
                // The connected flag reflects this attempt. Retries further down set it again for
                // their own attempts.
                dw.IsConnect = ret == TRY_CONNECT_STATE.SUCCESS;
                this.OnPropertyChanged ( "ConnectedDevice" );
            }
            catch (Exception e)
            {
                ALVEROLogManager.WriteLogDebug($"TryConnectDeviceWiFi;  exception occored");
                ALVEROLogManager.WriteLogDebug(e.ToString());
            }
            ALVEROLogManager.WriteLogDebug($"TryConnectDeviceWiFi;  end");
            // Same retry and cancel rules as the USB path, one recursive attempt per remaining
            // count.
            if (ret != TRY_CONNECT_STATE.SUCCESS && 0 < tryCount && !this.IsCancelTryConnect)
            {
                // While the session object is still connected, the window is put back into the
                // TryingToConnect state before the next attempt.
                if ( this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED )
                {
                    TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.TryingToConnect,
                                                     1, true);
                }
                ALVEROLogManager.WriteLogDebug($"TryConnectDeviceWiFi;  retry count <{tryCount}>");
                ret = this.TryConnectDeviceWiFi(tryCount - 1);
            }
            // A pending cancel overrides whatever the attempts returned and is consumed here.
            if (this.IsCancelTryConnect)
            {
                ret = TRY_CONNECT_STATE.CANCEL;
                this.IsCancelTryConnect = false;
            }
            return ret;
        }
        /// <summary>
        /// bluetoothの接続デバイスの読込を試みる
        /// </summary>
        /// <param name="tryCount"></param>
        /// <returns></returns>
        public TRY_CONNECT_STATE TryConnectDeviceBluetooth (int tryCount)
        {
            // Millisecond tick count used below to measure how long this attempt took before
            // deciding on the pause before a retry.
            int startTime = Environment.TickCount;
            TRY_CONNECT_STATE ret = TRY_CONNECT_STATE.FAIL;

            ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  start");
            try
            {
                // Bluetooth connection needs a device chosen beforehand. Without one this returns
                // FAIL at once, with no retry.
                if( this.ConnectedDevice == null )
                {
                    ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  ConnectedDecice is null");
                    ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  end");
                    return TRY_CONNECT_STATE.FAIL;
                }
                // The COM port and serial number of the chosen device are written to the registry
                // before the connection attempt.
                RegManager.COMport = (this.ConnectedDevice as DetectedDeviceBT).COMport;
                RegManager.SerialNo = this.ConnectedDevice.SerialNo;

                // 該当Com-Portに接続できたかどうか
                // 接続できれば Success できなければ Fail
                if (this.LoadConnectedDeviceInfo())
                {
                    ret = TRY_CONNECT_STATE.SUCCESS;
                    ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  success");
                }
                else
                {
                    ret = TRY_CONNECT_STATE.FAIL;
                    ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  faild to load device infomation");
                }
                this.ConnectedDevice.IsConnect = ret == TRY_CONNECT_STATE.SUCCESS;
                this.OnPropertyChanged("ConnectedDevice");
            }
            catch (Exception e)
            {
                ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  exception occored");
                ALVEROLogManager.WriteLogDebug(e.ToString());

            }
            ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  end");
            // Retry rules match the Wi-Fi path, including the window state shown while the session
            // is still connected.
            if (ret != TRY_CONNECT_STATE.SUCCESS && 0 < tryCount && !this.IsCancelTryConnect)
            {
                if ( this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED )
                {
                    TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.TryingToConnect,
                                                        1, true);
                }
                ALVEROLogManager.WriteLogDebug($"TryConnectDeviceBluetooth;  retry count <{tryCount}>");
                // スレッド同期するようにしたため500msec程度でcreatereadhandleストレスエラーがでることがあるので5000msec 待たさせている
                if( Environment.TickCount - startTime < 500 )
                {
                    // An attempt that failed in under 500 ms is followed by a 5000 ms pause before
                    // the next try. Slower failures retry at once.
                    System.Threading.Thread.Sleep( 5000 );
                }
                ret = this.TryConnectDeviceBluetooth(tryCount - 1);
            }
            if (this.IsCancelTryConnect)
            {
                ret = TRY_CONNECT_STATE.CANCEL;
                this.IsCancelTryConnect = false;
            }
            return ret;
        }

        /// <summary>
        /// 使用登録器の露出値を取得し初期化の必要性を確認する
        /// </summary>
        /// <returns></returns>
        public bool LoadConnectedDeviceInfo ()
        {
            // Returns false at once when a session is already open, so this never reuses a
            // connection that someone else holds.
            if( this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED )
            {
                return false;
            }
            bool bRet = false;
            try
            {
                // Opens a session over the currently selected interface. Everything below reads
                // device data only when the connection succeeded.
                bool connectable = this.ALVERO010.Connect(this.ConnectInterface);
                if (connectable)
                {
                    // Update need and installed options are copied from the session before the
                    // per-interface identity fields are filled in.
                    this.IsNeedUpdate = this.ALVERO010.UpdateStatusModel.IsNeedUpdate;
                    this.IsInstalled_ConnectedDeviceSD = this.ALVERO010.IsInstalledSD;
                    this.IsInstalled_ConnectedDeviceGSensor = this.ALVERO010.IsInstalledGSensor;
                    this.IsInstalled_ConnectedWireless = this.ALVERO010.IsInstalledWireless;
                    // Color and serial number are written onto ConnectedDevice using the subclass
                    // that matches the interface. For Wi-Fi only the color is copied, and DEFAULT
                    // sets nothing.
                    switch( this.ConnectInterface )
                    {
                        case ConnectInterface.USB:
                            // A temporary device object is built from the session just to read its
                            // color and serial number.
                            DetectedDeviceUSB d_d_usb = new DetectedDeviceUSB(this.ALVERO010);
                            (this.ConnectedDevice as DetectedDeviceUSB).Color = d_d_usb.Color;
                            (this.ConnectedDevice as DetectedDeviceUSB).SerialNo = d_d_usb.SerialNo;
                            ALVEROLogManager.WriteLogDebug( $"LoadConnectedDeviceInfo;  { ConnectInterface.ToString()}, " +
                                                         $"{d_d_usb.SerialNo}, { d_d_usb.Color}" );
                            break;
                        case ConnectInterface.WIFI:
                            ALVEROLogManager.WriteLogDebug( $"LoadConnectedDeviceInfo;  {this.ConnectInterface.ToString()}" );
                            (this.ConnectedDevice as DetectedDeviceWiFi).Color = this.ALVERO010.DeviceColor.RGB;
                            break;
                        case ConnectInterface.BLUETOOTH:
                            DetectedDeviceBT d_d_bt = new DetectedDeviceBT(this.ALVERO010);
                            (this.ConnectedDevice as DetectedDeviceBT).Color = d_d_bt.Color;
                            (this.ConnectedDevice as DetectedDeviceBT).SerialNo = d_d_bt.SerialNo;
                            ALVEROLogManager.WriteLogDebug( $"LoadConnectedDeviceInfo;  { ConnectInterface.ToString()}, " +
                                                         $"{d_d_bt.SerialNo}, { d_d_bt.Color}" );
                            break;
                    }
                    // Success is decided once the device data has been copied. A missing or
                    // unreadable version table does not change it.
                    bRet = true;
                    this.OnPropertyChanged("IsInstalled_ConnectedWireless");
                    this.OnPropertyChanged("IsInstalled_ConnectedDeviceGSensor");
                    this.OnPropertyChanged("IsInstalled_ConnectedDeviceSD");
                    // The version verdict is cleared first, so it stays hidden and false unless
                    // the table loads and is checked.
                    this.IsVer_comb_jud=false;
                    this.IsVer_comb_jud_Visible = false;
                    // When the table loads, the verdict compares the driver and firmware versions
                    // reported by the session, and the verdict is shown.
                    if (Version_Combination_Table()) // 組み合わせリスト取得
                    {
                        this.IsVer_comb_jud = Version_Comparison(); // 組み合わせ判定
						this.IsVer_comb_jud_Visible = connectable;
                    }
                }
                else
                {
                    // A failed connection reports no pending update.
                    this.IsNeedUpdate = false;
                }
            }
            catch (Exception e)
            {
                ALVEROLogManager.WriteLogError( $"LoadConnectedDeviceInfo;  {e}" );
            }
            finally
            {
                // Each call that got past the state check ends by closing the session and passes
                // its own qualified method name to Disconnect.
                if( this.ALVERO010 != null )
                {
                    this.ALVERO010.Disconnect( MethodBase.GetCurrentMethod().ReflectedType.FullName + "."
                                           + MethodBase.GetCurrentMethod().Name );
                }
            }
            return bRet;
        }

        /// <summary>
        /// 新規接続機器登録用
        /// 使用登録器の露出値を取得し初期化の必要性を確認する
        /// </summary>
        /// <returns></returns>
        public bool LoadConnectedDeviceInfo (DetectedDeviceBase targetDevice)
        {
            // Same guard as the overload without a parameter: an open session makes this return
            // false at once.
            if( this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED )
            {
                return false;
            }
            bool bRet = false;
            try
            {
                bool connectable = this.ALVERO010.Connect(this.ConnectInterface);
                // On a device in its first-boot state only the update flag is read. The target's
                // serial number and color stay unset, and success is still reported.
                if (this.ALVERO010.IsConnect1stBoot)
                {
                    if (connectable)
                    {
                        this.IsNeedUpdate = this.ALVERO010.UpdateStatusModel.IsNeedUpdate;
                        bRet = true;
                    }
                    else
                    {
                        this.IsNeedUpdate = false;
                    }
                }
                else
                {
                    if (connectable)
                    {
                        this.IsNeedUpdate = this.ALVERO010.UpdateStatusModel.IsNeedUpdate;
                        this.IsInstalled_ConnectedDeviceSD = this.ALVERO010.IsInstalledSD;
                        this.IsInstalled_ConnectedDeviceGSensor = this.ALVERO010.IsInstalledGSensor;
                        this.IsInstalled_ConnectedWireless = this.ALVERO010.IsInstalledWireless;
                          // Fills the target passed in, not ConnectedDevice, so a device can be
                          // loaded before it becomes the connected one.
                          switch( this.ConnectInterface )
                        {
                            case ConnectInterface.USB:
                                DetectedDeviceUSB d_d_usb = new DetectedDeviceUSB(this.ALVERO010);
                                (targetDevice as DetectedDeviceUSB).Color = d_d_usb.Color;
                                (targetDevice as DetectedDeviceUSB).SerialNo = d_d_usb.SerialNo;
                                ALVEROLogManager.WriteLogDebug( $"LoadConnectedDeviceInfo;  { ConnectInterface.ToString()}, " +
                                                             $"{d_d_usb.SerialNo}, { d_d_usb.Color}");
                                break;
                            case ConnectInterface.WIFI:
                                ALVEROLogManager.WriteLogDebug( $"LoadConnectedDeviceInfo;  {this.ConnectInterface.ToString()}" );
                                (targetDevice as DetectedDeviceWiFi).Color = this.ALVERO010.DeviceColor.RGB;
                                break;
                            case ConnectInterface.BLUETOOTH:
                                DetectedDeviceBT d_d_bt = new DetectedDeviceBT(this.ALVERO010);
                                (targetDevice as DetectedDeviceBT).Color = d_d_bt.Color;
                                (targetDevice as DetectedDeviceBT).SerialNo = d_d_bt.SerialNo;
                                ALVEROLogManager.WriteLogDebug( $"LoadConnectedDeviceInfo;  { ConnectInterface.ToString()}, " +
                                                             $"{d_d_bt.SerialNo}, { d_d_bt.Color}" );
                                break;
                        }
                        // Success is set before the notifications and the version check, so an
                        // exception after this point still returns true.
                        bRet = true;
                        this.OnPropertyChanged("IsInstalled_ConnectedWireless");
                        this.OnPropertyChanged("IsInstalled_ConnectedDeviceGSensor");
                        this.OnPropertyChanged("IsInstalled_ConnectedDeviceSD");
                        this.IsVer_comb_jud = false;
                        this.IsVer_comb_jud_Visible = false;
                        if (Version_Combination_Table()) // 組み合わせリスト取得
                        {
                            this.IsVer_comb_jud = Version_Comparison(); // 組み合わせ判定
                            this.IsVer_comb_jud_Visible = connectable;
                        }
                    }
                    else
                    {
                        this.IsNeedUpdate = false;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // The session is closed for every call past the state guard, including calls where
                // an exception was swallowed.
                if( this.ALVERO010 != null )
                {
                    this.ALVERO010.Disconnect( MethodBase.GetCurrentMethod().ReflectedType.FullName + "."
                                           + MethodBase.GetCurrentMethod().Name );
                }
            }
            return bRet;
        }

        /// <summary>
        /// 接続済みデバイスを解除する
        /// </summary>
        public void ReleaseConnectedDevice (ConnectInterface connectInterface)
        {
            ALVEROLogManager.WriteLogDebug($"ReleaceConnectedDevice;  ConnectInterface <{connectInterface.ToString()}>");

            // Interface-specific teardown runs only when a device is connected. The registry and
            // session cleanup below runs in every case.
            if (this.ConnectedDevice != null)
            {
                this.ConnectedDevice.IsConnect = false;
                // The interface passed in chooses the teardown, so a caller can release using the
                // interface that was active before a switch.
                switch (connectInterface)
                {
                    case ConnectInterface.WIFI:
                        // Wi-Fi release removes this machine's name from the device so other hosts
                        // can claim it, and it clears the local copy of the name.
                        if( this.UDPManager != null && ( this.ConnectedDevice is DetectedDeviceWiFi ))
                        {
                            this.UDPManager.HostNameRegister( false, ( this.ConnectedDevice as DetectedDeviceWiFi ).IPAddress, Environment.MachineName );
                            ( this.ConnectedDevice as DetectedDeviceWiFi ).HostName = "";
                        }
                        break;

                    case ConnectInterface.BLUETOOTH:
                        // Bluetooth release disposes the shared connection manager only if it has
                        // been created.
                        if (ALVEROConnectManager.IsLoaded)
                        {
                            ALVEROConnectManager.GetALVEROConnectManager().Dispose();
                        }
                        break;

                    case ConnectInterface.USB:
                    default:
                        break;
                }
                // The list entry with the same serial number loses its main flag. It stays in the
                // list for later detection passes.
                int idx = this.DetectedDeviceList.FindIndex ( ( DetectedDeviceBase i ) => { return i.SerialNo.Equals( this.ConnectedDevice.SerialNo ); } );
                if( 0 <= idx )
                {
                    this.DetectedDeviceList[idx].IsMainDevice = false;
                }
            }
            // Clears every stored connection value, so later calls that read the registry find no
            // device.
            RegManager.SerialNo = "";
            RegManager.COMport = "";
            RegManager.IPAddress = "";
            RegManager.Model_Number = "";

            // The device reference is dropped before the session is closed and the session's
            // property notifications are sent.
            this.ConnectedDevice = null;
            this.OnPropertyChanged("ConnectedDevice");
            this.OnPropertyChanged("DetectedDeviceList");
            this.ALVERO010.Disconnect( MethodBase.GetCurrentMethod().ReflectedType.FullName + "."
                                   + MethodBase.GetCurrentMethod().Name );
            this.ALVERO010.PushAllPropetyChanged();
            // The installed-option flags are reset without notifications. The version verdict is
            // hidden, while its value is left as it was.
            this.IsInstalled_ConnectedDeviceSD = false;
            this.IsInstalled_ConnectedDeviceGSensor = false;
            this.IsInstalled_ConnectedWireless = false;
            this.IsVer_comb_jud_Visible = false;
        }

        /// <summary>
        /// デバイス検出を執行する
        /// </summary>
        public void ExecDetectDevice ()
        {
            // Detection with no delay before it starts.
            this.ExecDetectDevice(0);
        }

        /// <summary>
        /// デバイス検出を執行する
        /// </summary>
        public void ExecDetectDevice (int beforeSleep)
        {
            // The window shows Detecting while the pass runs, and IsDetecting lets bindings show
            // progress.
            TaskManager.PushWindowStateQueue( ToolBoxModel.TOOL_BOX_STATE.Detecting,
                                             2, false );
            this.IsDetecting = true;

            // All entries are cleared to undetected before the delay, so the UI shows a fresh pass
            // even while it is still sleeping.
            foreach (DetectedDeviceBase devices in this.DetectedDeviceList)
            {
                devices.IsDetected = false;
            }
            this.OnPropertyChanged("DetectedDeviceList");

            // Optional delay in milliseconds before any detection starts. A value of 0 continues
            // at once.
            System.Threading.Thread.Sleep( beforeSleep );

            int mSec = 0;
            // DEFAULT matches no case: nothing is detected and every entry stays undetected.
            switch( this.ConnectInterface )
            {
                case ConnectInterface.USB:
                    this.DetectDeviceUSB();
                    break;
                case ConnectInterface.WIFI:
                    this.DetectDeviceWiFi();
                    break;
                case ConnectInterface.BLUETOOTH:
                    this.DetectDeciceBluetooth();
                    // Bluetooth detection is followed by an extra 2000 ms before IsDetecting turns
                    // false.
                    mSec = 2000;
                    break;
            }

            System.Threading.Thread.Sleep( mSec );
            this.IsDetecting = false;

            // Afterwards the window returns to Idle when no device is connected, and to
            // Communicable otherwise.
            TaskManager.PushWindowStateQueue( ( this.ConnectedDevice == null ) ? ToolBoxModel.TOOL_BOX_STATE.Idle : ToolBoxModel.TOOL_BOX_STATE.Communicable,
                                             2, true );
        }

        /// <summary>
        /// プロパティ変更の通知送信
        /// </summary>
        public void Notify_OnChanged_ConnectedDevice ()
        {
            // Lets outside code refresh bindings after changing properties of ConnectedDevice
            // directly.
            this.OnPropertyChanged( "ConnectedDevice" );
        }

        /// <summary>
        /// Vry_com_Table実行
        /// </summary>
        /// <returns></returns>
        public bool Version_Combination_Table()
        {
            // The table file is looked up next to the executing assembly. Each call reads it
            // again, so edits to the file apply to the next check.
            string combiTableFile = System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location).ToString() + "\\" + VersionCombinationList_fileName;

            // A missing file is logged and returns false. Callers then skip every version verdict.
            if (!System.IO.File.Exists(combiTableFile))
            {
                ALVEROLogManager.WriteLogDebug ( $"VersionCombination; No file" );
                return false;
            }

            // A file that exists but fails to load also returns false, leaving whatever
            // VersionCombinationModel now holds unused by the callers here.
            if (VersionCombination.VersionCombiRead_Xml(combiTableFile) == false)
            {
                ALVEROLogManager.WriteLogDebug ( $"VersionCombination; Loading failed" );
                return false;
            }
                return true;
        }
        /// <summary>
        /// Vry_com_Table組み合わせ判定
        /// </summary>
        public bool Version_Comparison ()
        {
            // Uses the rows loaded by the most recent successful Version_Combination_Table call.
            List<VersionCombinationModel.VersionCombiData> VersionCombiTable 
                                       = VersionCombination.VersionCombiDataList;
            // Driver version and firmware version as reported by the open session are the pair
            // being looked up.
            string A_Driver = ALVERO010.DriverVersion_0404;
            string B_Firm = ALVERO010.ALVERO010FWVersion;

            for ( int i = 0; i < VersionCombiTable.Count; i++ )
            {
                string Version_A_Driver = VersionCombiTable[i].A_Driver;
                string Version_B_Firm = VersionCombiTable[i].B_Firm;

                // A row matches only when both of its fields are filled in and equal the session's
                // values exactly as strings. The first matching row ends the scan with true.
                if ( ( Version_A_Driver != null && Version_A_Driver != ""
                    && Version_B_Firm != null && Version_B_Firm != "" )
                    && (Version_A_Driver == A_Driver)
                    && (Version_B_Firm == B_Firm) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Vry_com_Table(WiFi)組み合わせ判定
        /// </summary>
        /// <param name="MainFMversion"></param>
        /// <returns></returns>
        public bool WiFiConnectable_Version_Comparison ( string MainFMversion)
        {
            List<VersionCombinationModel.VersionCombiData> VersionCombiTable 
                                  = VersionCombination.VersionCombiDataList;
            string A_Driver = ALVERO010.DriverVersion_0404;
            // With a single string argument, Join returns that string unchanged, so the dotted
            // version from the caller is compared as it is.
            string B_Firm = string.Join( ".", MainFMversion );

            for ( int i = 0; i < VersionCombiTable.Count; i++ )
            {
                string Version_A_Driver = VersionCombiTable[i].A_Driver;
                string Version_B_Firm = VersionCombiTable[i].B_Firm;

                // Same matching rule as Version_Comparison, but with the firmware version read
                // over Wi-Fi in place of the session's own.
                if ( ( Version_A_Driver != null && Version_A_Driver != ""
                    && Version_B_Firm != null && Version_B_Firm != "" )
                    && ( Version_A_Driver == A_Driver )
                    && ( Version_B_Firm == B_Firm ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Vry_com_Table組み合わせ判定(WiFi)
        /// </summary>
        /// <param name="ipaddress"></param>
        /// <param name="isResReceived"></param>
        /// <returns></returns>
        public byte [] WiFiConnectable_MainFWversionReadOut (IPAddress ipaddress, ref bool isResReceived)
        {
            // Both arrays start empty, so every path returns an array and never null.
            byte[] FirmwareVersion = new byte[] { };
            byte[] getFirmwareVersion = new byte[] { };
            try
            {
                // Reads the basic-information reply from the device at this address. An exception
                // leaves isResReceived unchanged and returns the empty array.
                FirmwareVersion = this.UDPManager.BasicInformationReadOut( ipaddress );
                // The reply must hold the four bytes after the 7-byte header before they are
                // copied. A shorter reply counts as received with an empty version.
                if ( SOCKET_RESPONSE_FIRST_PART + 4 <= FirmwareVersion.Length )
                {
                    // Example: a 12-byte reply gives bytes 7 to 10 as the version, and the empty
                    // result array is first grown to four bytes to receive them.
                    isResReceived = true;
                    Array.Resize ( ref getFirmwareVersion,
                                           getFirmwareVersion.Length + 4 );
                    Array.Copy ( FirmwareVersion, SOCKET_RESPONSE_FIRST_PART, getFirmwareVersion,
                                                                  0, 4 );
                }
                else if ( FirmwareVersion.Length != 0 &&
                            FirmwareVersion.Length < SOCKET_RESPONSE_FIRST_PART + 4 )
                {
                    // A reply of 1 to 10 bytes counts as received but yields no version. Callers
                    // then treat the device as not matching the table.
                    isResReceived = true;
                }
            }
            catch
            {
                // Only logged, so the caller's retry loop decides whether to try again.
                ALVEROLogManager.WriteLogDebug( $"WiFiConnectable_MainFWversionReadOut; fMversion recv failed" );
            }
            // Either four version bytes or an empty array. The isResReceived flag tells a short
            // reply apart from no reply at all.
            return getFirmwareVersion;
        }
    }
}
