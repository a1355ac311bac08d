/*
 * Central model for a desktop tool that detects a device over USB, Wi-Fi or Bluetooth, tracks
 * which window state the UI shows, and controls how the selected tab and the device's connection
 * change together. The constructor clears the stored connection identity, builds the device model
 * (ALVERO010), the UDP, version-combination and connection-state helpers, and forwards selected
 * PropertyChanged events under this class's own property names. It then creates the TaskManager
 * and queues the Initialize window state; Start later queues Idle and starts the periodic
 * connection-check tasks. CheckConnectDevice is the polling step: each call inspects the current
 * interface, may switch it, tries to connect and pushes window states or CHANGE_TAB work into
 * TaskManager's queues. The static IsActiveCheckConnect flag marks a check in progress, so
 * ExecChangeTabSelect and both EEPROM format methods can wait until it ends before they use the
 * device.
 */
using DocumentFormat.OpenXml.Office2010.Excel;
using MineRel;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace MineRel
{
    /// <summary>
    /// Tool model class
    /// </summary>
    public class ToolBoxModel : ModelBase
    {
        /// <summary> device state enum </summary>
        public enum TOOL_BOX_STATE
        {
            /// <summary>
            /// Values that the constructor, Start, the tab logic and CheckConnectDevice push
            /// through TaskManager.PushWindowStateQueue; the backing field starts at Idle.
            /// </summary>
            Initialize,             /// <summary> connected but user interface is invalid (display message window) </summary>
            Idle,                   /// <summary> waiting for connection </summary>
            TryingToConnect,        /// <summary> trying to connect to the device </summary>
            Communicable,           /// <summary> communication is possible, connected but unused </summary>
            TryingToCommunicate,    /// <summary> user interface invalid and trying to communicate with the device (display message window) </summary>
            Communicating,          /// <summary> connected and current tab is used </summary>
            Detecting,              /// <summary> detecting connected device </summary>
            NotOperable,            /// <summary> cannot be used </summary>
            OtherAppCommunicating,  /// <summary> now communicating by other app (display message window) </summary>
            Exit,                   /// <summary> close app </summary>
        }

        /// <summary> Delegate to control main window </summary>
        public delegate void ControlMainWindow();

        /// <summary>
        /// Delegate to require open dialog
        /// </summary>
        /// <param name="dialogKindStr">dialog label strings</param>
        public delegate void RequestOpenDialog(String dialogKindStr);

        /// <summary>
        /// TaskManager class
        /// </summary>
        public TaskManager TaskManager { get; set; }

        /// <summary>
        /// Show dialog delegate
        /// </summary>
        public RequestOpenDialog OpenDialog { get; set; }

        /// <summary>
        /// Show main window delegate
        /// </summary>
        public ControlMainWindow ShowForeground { get; set; }

        /// <summary>
        /// Tool state
        /// </summary>
        public TOOL_BOX_STATE ToolBoxState
        {
            get { return this._ToolBoxState; }
            set
            {
                // Only a real change is logged at Info level; assigning the current value again is
                // logged at Debug level. In both cases the value is stored and PropertyChanged is
                // raised, so listeners are notified even when the state did not change.
                if (this._ToolBoxState != value)
                {
                    ALVEROLogManager.WriteLogInfo("ToolBox;  Change state >> " + this._ToolBoxState.ToString() + " to " + value.ToString());
                }
                else
                {
                    ALVEROLogManager.WriteLogDebug("ToolBoxState;  >> " + this._ToolBoxState.ToString() + " to " + value.ToString());
                }
                this._ToolBoxState = value;
                this.OnPropertyChanged(nameof(ToolBoxState));
            }
        }

        /// <summary>
        /// Tool state
        /// </summary>
        private TOOL_BOX_STATE _ToolBoxState { get; set; } = TOOL_BOX_STATE.Idle;

        /// <summary>
        /// Constructor
        /// </summary>
        public ToolBoxModel()
        {
            // Every construction starts with an empty COMport, SerialNo, IPAddress and
            // Model_Number in the registry. The Bluetooth branch of CheckConnectDevice later
            // writes SerialNo and COMport back when a device is already connected.
            ALVEROLogManager.WriteLogDebug("ToolBoxModel;  clear registry >> COMport, SerialNo, IPAddress");
            RegManager.COMport = "";
            RegManager.SerialNo = "";
            RegManager.IPAddress = "";
            RegManager.Model_Number = "";

            /// UDP connection standard 
            ALVERO010 = new ALVERO010Model();
            // Construction order matters here: ALVERO010, UDPManager and VersionCombination must
            // exist before ConnectState, because its constructor receives all three.
            this.UDPManager = new UDPManager();
            VersionCombination = new VersionCombinationModel();
            ConnectState = new ConnectStateModel(UDPManager, ALVERO010, VersionCombination);

            /// Log output version information
            this.ALVERO010.ToolBoxVersion = this.ToolBoxVersion;
            // Reading InstallerVersion and the driver version properties here is their first
            // access, so it triggers their lazy lookups in the registry and in file version info.
            // The results are then copied into the device model and logged.
            this.ALVERO010.InstallerVersion = this.InstallerVersion;
            ALVEROLogManager.WriteLogInfo("ToolBox;  InstallerVersion >> " + this.InstallerVersion);
            // The getter calls FileVersionInfo.GetVersionInfo on the library path from the
            // registry. That call throws FileNotFoundException when the file is absent, and
            // nothing in this constructor catches it.
            this.ALVERO010.DriverVersion_0404 = this.DriverVersion_0404;
            ALVEROLogManager.WriteLogInfo("ToolBox;  DriverVersion >> " + this.DriverVersion_0404);
            this.ALVERO010.DriverVersion_0500 = this.DriverVersion_0500;
            ALVEROLogManager.WriteLogInfo("ToolBox;  DriverVersion >> " + this.DriverVersion_0500);

            // The previous value is retained in the old installer when the SSM4 checkbox is checked.
            if (RegManager.SSM4_Exist)
            {
                // Both retention flags are only ever raised here, never cleared. A false registry
                // value leaves the device model's flag at whatever value it already holds.
                this.ALVERO010.IsSSM4_ExistRetention = true;
            }

            // The previous value is retained in the old installer when the Solnera checkbox is checked.
            if (RegManager.Solnera_Flag)
            {
                this.ALVERO010.IsSolnera_FlagRetention = true;
            }

            /// ALVERO model change state
            this.ALVERO010.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged_UpdateStatus);
            // Several handlers are attached to the same ALVERO010 event. Each one filters on a
            // single property name and re-raises the change under this class's property name, so
            // bindings on ToolBoxModel refresh when the device model changes.
            this.ALVERO010.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged_SDCardFormatState);
            // Connection-state changes are watched separately; OnChanged_ConnectedDevice copies
            // the connected device's serial number into ALVERO010SerialNo.
            this.ConnectState.PropertyChanged += new PropertyChangedEventHandler(this.OnChanged_ConnectedDevice);

            /// UpdateDeviceInfo change state
            this.ALVERO010.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged_IsCheckForceUpdateMode);

            /// UpdateDeviceInfo change state
            this.ALVERO010.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged_IsCheckSDCardTabVisible);

            /// UpdateDeviceInfo change state
            this.ALVERO010.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged_IsCheckGSensorTabVisible);

            /// Status manager
            this.TaskManager = new TaskManager(this);

            /// ToolBox（Initial・connection check）
            Task.Factory.StartNew(() =>
            {
                // Queuing initial display
                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Initialize, 1, false);
            });

            /// Language File LastWriteTime
            LanguageFileCheck();
        }

        #region property

        /// <summary> FPGA Status </summary>
        public UpdateStatus UpdateStatus
        {
            // A pass-through to the device model. The setter writes the value into ALVERO010 and
            // raises the change on this class; changes made directly on ALVERO010 reach listeners
            // through OnPropertyChanged_UpdateStatus.
            get { return this.ALVERO010.UpdateStatus; }
            set { this.ALVERO010.UpdateStatus = value; this.OnPropertyChanged(nameof(UpdateStatus)); }
        }

        /// <summary> SDCardFormat Status </summary>
        public FormatState FormatStatus
        {
            // Same pattern as UpdateStatus, but the name differs: this property is FormatStatus
            // here and SDCardFormatState on the device model, which is why the handler maps one
            // name to the other.
            get { return this.ALVERO010.SDCardFormatState; }
            set { this.ALVERO010.SDCardFormatState = value; this.OnPropertyChanged(nameof(FormatStatus)); }
        }

        /// <summary> Check FPGA forced Update flag </summary>
        public Boolean CheckForceUpdateMode
        {
            // The forced-update flag lives on the device model. This property only forwards it and
            // raises the change under CheckForceUpdateMode.
            get { return this.ALVERO010.IsCheckForceUpdateMode; }
            set { this.ALVERO010.IsCheckForceUpdateMode = value; this.OnPropertyChanged(nameof(CheckForceUpdateMode)); }
        }

        /// <summary> Visible SD Upload tab or not </summary>
        public Boolean CheckSDCardTabVisible
        {
            // Read-only. Change notification for it comes only from
            // OnPropertyChanged_IsCheckSDCardTabVisible, when the device model reports
            // IsVisibleSDCardTab.
            get { return this.ALVERO010.IsVisibleSDCardTab; }
        }

        /// <summary> Visible Gsensor Tab or not </summary>
        public Boolean CheckGSensorTabVisible
        {
            // Read-only, like the SD card flag; its change notification comes from
            // OnPropertyChanged_IsCheckGSensorTabVisible.
            get { return this.ALVERO010.IsVisibleGSensorTab; }
        }

        /// <summary> Permission to reboot from tasktray1 </summary>
        public bool IsEnableTaskTrayReboot
        {
            // A plain stored flag with change notification. Nothing else in this class reads it.
            get { return this._IsEnableTaskTrayReboot; }
            set { this._IsEnableTaskTrayReboot = value; this.OnPropertyChanged(nameof(IsEnableTaskTrayReboot)); }
        }
        private bool _IsEnableTaskTrayReboot { get; set; } = false;

        /// <summary>
        /// other app communication presence flag
        /// </summary>
        public bool IsExistOtherAppMutex
        {
            get { return this._IsExistOtherAppMutex; }
            private set
            {
                // Acts only on a real change. Besides storing the value, it sets the
                // connection-check interval on TaskManager: 1000 ms while another app holds the
                // mutex and 3000 ms otherwise, so checks run faster while the other app is active.
                if (this._IsExistOtherAppMutex != value)
                {
                    ALVEROLogManager.WriteLogDebug("OtherAppMutex;  IsExist = " + this._IsExistOtherAppMutex.ToString() + " to " + value.ToString());
                    this._IsExistOtherAppMutex = value;
                    /// It goes to the TaskManager interval.
                    TaskManager.CHECK_CONNECT_INTERVAL = (value == true ? CHECK_CONNECT_INTERVAL_FAST : CHECK_CONNECT_INTERVAL_NORMAL);
                }
            }
        }
        private bool _IsExistOtherAppMutex { get; set; } = false;

        /// <summary>
        /// Tool version
        /// </summary>
        public String ToolBoxVersion
        {
            get
            {
                // Unless a value has been assigned, every read asks the executing assembly's file
                // for its ProductVersion again. The result is not cached, unlike InstallerVersion
                // and the driver versions.
                if (this._ToolBoxVersion == null)
                    return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;

                return this._ToolBoxVersion;
            }

            set
            {
                this._ToolBoxVersion = value;
            }
        }
        private string _ToolBoxVersion { get; set; }

        /// <summary>
        /// Selected TabItem
        /// </summary>
        public TabType SelectedTabType
        {
            get
            {
                return this._SelectedTabType;
            }
            set
            {
                // Re-selecting the current tab returns at once, with no log entry and no
                // notification.
                if (this._SelectedTabType == value)
                    return;

                /// Change tab
                ALVEROLogManager.WriteLogInfo("ToolBox;  ChangeTabSelect >>  " + this._SelectedTabType.ToString() + " to " + value.ToString());

                // Leaving Home: switching to Debug only flips the field; switching to GSensor in
                // drive-recorder mode reboots and disconnects the device first; any other target
                // is handed to the task queue.
                if (this._SelectedTabType == TabType.Home)
                {
                    if (value == TabType.Debug)
                    {
                        /// Home > Debug [device state Home SSM]
                        this._SelectedTabType = value;
                        this.OnPropertyChanged(nameof(SelectedTabType));
                    }
                    else if (value == TabType.GSensor && this.ALVERO010.IsMode_DriveRecorder)
                    {
                        /// Home > GSensor [device state DriveRecorder]
                        this.ALVERO010.RebootEx(3);
                        // The device is rebooted with RebootEx(3) and disconnected before the tab
                        // changes. The number passed to RebootEx has no meaning that this code
                        // shows.
                        this.ALVERO010.Disconnect();
                        this._SelectedTabType = value;
                        this.OnPropertyChanged(nameof(SelectedTabType));
                    }
                    else
                    {
                        /// others
                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 1, true);
                        // On the queued path, the field keeps its old value and no change is
                        // raised here. The actual switch, and any connect or disconnect it needs,
                        // is left to the queued CHANGE_TAB task carrying the requested tab.
                        TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, value);
                    }
                }
                else if (this._SelectedTabType == TabType.Debug)
                {
                    // From Debug to Home, the device model's state decides: if it is IDLE no
                    // device work is needed, otherwise the change goes through the queue.
                    if (value == TabType.Home)
                    {
                        /// Debug > Home [device state Home or Debug]
                        if (this.ALVERO010.State == ALVERO010Model.STATE.IDLE)
                        {
                            /// Debug > Home [device state Home]
                            this._SelectedTabType = value;
                            this.OnPropertyChanged(nameof(SelectedTabType));
                        }
                        else
                        {
                            /// Debug > Home [device state Debug]
                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 1, true);
                            // The device is not IDLE, so the Home switch needs device work; the
                            // tab stays Debug until the queued task completes.
                            TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, value);
                        }
                    }
                    else
                    {
                        /// Debug > others [device state Debug]
                        if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                        {
                            /// [device state Debug]
                            this._SelectedTabType = value;
                            // The device model is already CONNECTED, so moving from Debug to
                            // another tab needs no new connection.
                            this.OnPropertyChanged(nameof(SelectedTabType));
                        }
                        else
                        {
                            /// [device state Home or DriveRecorder]
                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 1, true);
                            // The device is not yet CONNECTED, so the change is queued and the
                            // window shows TryingToCommunicate while it is carried out.
                            TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, value);
                        }
                    }
                }
                else
                {
                    /// others
                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 1, true);
                    // Any other starting tab always goes through the queue, whatever the target
                    // is.
                    TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, value);
                }
            }
        }
        private TabType _SelectedTabType { get; set; }

        /// <summary> ToolBox Language Name </summary>
        public String LanguageName
        {
            get { return this._LanguageName; }
            // The setter writes the language to the registry, but it raises no PropertyChanged.
            set { this._LanguageName = value; RegManager.Language = value; }
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so the stored language is read
        /// from the registry once, at construction.
        /// </summary>
        private String _LanguageName { get; set; } = RegManager.Language;

        /// <summary> ToolBox Language Name </summary>
        public List<String> LanguageNameLabel
        {
            get { return this._LanguageNameLabel; }
            // Replacing the list raises a change, which LanguageFileCheck relies on to tell
            // listeners that the language files have changed.
            set { this._LanguageNameLabel = value; this.OnPropertyChanged(nameof(LanguageNameLabel)); }
        }
        private List<String> _LanguageNameLabel { get; set; } = null;

        /// <summary> ToolBox Langage file updated time </summary>
        public List<String> LanguageFile_LastWriteTime
        {
            get { return this._LanguageFile_LastWriteTime; }
            set { this._LanguageFile_LastWriteTime = value; this.OnPropertyChanged(nameof(LanguageFile_LastWriteTime)); }
        }
        private List<String> _LanguageFile_LastWriteTime { get; set; }

        /// <summary> ToolBox Installer Version </summary>
        public String InstallerVersion
        {
            get
            {
                if (this._InstallerVersion == null)
                {
                    // The registry value is read lazily and cached. If the registry returns null,
                    // the field stays null and the next read queries the registry again.
                    this._InstallerVersion = RegManager.InstallerVersion;
                    return this._InstallerVersion;
                }
                return this._InstallerVersion;
            }
            set
            {
                this._InstallerVersion = value;
            }
        }
        private String _InstallerVersion { get; set; } = null;

        /// <summary>
        /// ALVERO-010_Driver_04xx version
        /// </summary>
        public String DriverVersion_0404
        {
            get
            {
                if (this._DriverVersion_0404 == null)
                {
                    // The file version is looked up once and cached. If FileVersion is null, the
                    // lookup repeats on the next read.
                    FileVersionInfo fv = FileVersionInfo.GetVersionInfo(RegManager.LibraryPath_0404);
                    this._DriverVersion_0404 = fv.FileVersion;
                    return this._DriverVersion_0404;
                }

                return this._DriverVersion_0404;
            }
            set
            {
                this._DriverVersion_0404 = value;
            }
        }
        private String _DriverVersion_0404 { get; set; } = null;

        /// <summary>
        /// ALVERO-010_Driver_05xx version
        /// </summary>
        public String DriverVersion_0500
        {
            get
            {
                if (this._DriverVersion_0500 == null)
                {
                    // Same lazy lookup as DriverVersion_0404, but it reads the file at
                    // LibraryPath_0500.
                    FileVersionInfo fv = FileVersionInfo.GetVersionInfo(RegManager.LibraryPath_0500);
                    this._DriverVersion_0500 = fv.FileVersion;
                    return this._DriverVersion_0500;
                }
                return this._DriverVersion_0500;
            }
            set
            {
                this._DriverVersion_0500 = value;
            }
        }
        private String _DriverVersion_0500 { get; set; } = null;

        /// <summary>
        /// Now connect interface is valid or not.
        /// </summary>
        public Boolean IsChangedDeviceInfo { get; set; } = false;

        /// <summary>
        /// ALVERO010 model
        /// </summary>
        public ALVERO010Model ALVERO010 { get; set; }

        /// <summary>
        /// Connect state model
        /// </summary>
        public ConnectStateModel ConnectState { get; set; }

        /// <summary>
        /// FPGA version combination model
        /// </summary>
        public VersionCombinationModel VersionCombination { get; set; }

        /// <summary>
        /// UDP Manager
        /// </summary>
        public UDPManager UDPManager { get; set; }

        /// <summary>
        /// Trace log output enabled or not
        /// </summary>
        public bool ALVERO010TimerLog
        {
            // Trace logging counts as on whenever the registry's TraceLogType string is not empty.
            get { return RegManager.TraceLogType.Length != 0; }
            set
            {
                if (value)
                {
                    ALVEROLogManager.WriteLogDebug("ToolBoxModel;  set TimerLog");
                    // Turning logging on stores "ToolBox" and returns early, so existing log files
                    // are left alone.
                    RegManager.TraceLogType = "ToolBox";
                    return;
                }

                ALVEROLogManager.WriteLogDebug("ToolBoxModel;  delete TimerLog");
                // Turning logging off removes the registry value first, then deletes the log files
                // below.
                RegManager.DeleteTraceLogType();

                /// delete trace log files
                try
                {
                    // Turning trace logging off deletes every file in the Documents\ALVERO-010
                    // folder. Any error, including a missing folder, is ignored.
                    DirectoryInfo logDirectory = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ALVERO-010");
                    // GetFiles lists only files directly in the folder, so any subfolders and
                    // their contents survive.
                    foreach (FileInfo logFile in logDirectory.GetFiles())
                    {
                        logFile.Delete();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Serial number of the target device
        /// </summary>
        public String ALVERO010SerialNo
        {
            set
            {
                // Only a real change is logged, and an empty string is logged as "none". The value
                // is always stored and PropertyChanged is always raised, even when it is
                // unchanged.
                if (this._ALVERO010SerialNo != value)
                {
                    if (value != "")
                    {
                        ALVEROLogManager.WriteLogInfo("ToolBox;  TargetDevice >> " + value);
                    }
                    else
                    {
                        ALVEROLogManager.WriteLogInfo("ToolBox;  TargetDevice >> none");
                    }
                }
                this._ALVERO010SerialNo = value;
                this.OnPropertyChanged(nameof(ALVERO010SerialNo));
            }
            get { return this._ALVERO010SerialNo; }
        }
        private String _ALVERO010SerialNo { get; set; } = "";

        #endregion property

        #region event

        /// <summary> FPGA Status changed </summary>
        private void OnPropertyChanged_UpdateStatus(object sender, PropertyChangedEventArgs e)
        {
            // This handler and the four below it follow the same pattern: match one property name
            // on the device model and raise the matching property of this class.
            if (e.PropertyName.Equals("UpdateStatus"))
            {
                this.OnPropertyChanged(nameof(UpdateStatus));
            }
        }

        /// <summary> SDCardFormat Status changed </summary>
        private void OnPropertyChanged_SDCardFormatState(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SDCardFormatState"))
            {
                this.OnPropertyChanged(nameof(FormatStatus));
            }
        }

        /// <summary> FPGA forced Update flag changed </summary>
        private void OnPropertyChanged_IsCheckForceUpdateMode(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsCheckForceUpdateMode"))
            {
                this.OnPropertyChanged(nameof(CheckForceUpdateMode));
            }
        }

        /// <summary> SD Upload tab visibility changed </summary>
        private void OnPropertyChanged_IsCheckSDCardTabVisible(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisibleSDCardTab"))
            {
                this.OnPropertyChanged(nameof(CheckSDCardTabVisible));
            }
        }

        /// <summary> Gsensor tab visibility changed </summary>
        private void OnPropertyChanged_IsCheckGSensorTabVisible(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisibleGSensorTab"))
            {
                this.OnPropertyChanged(nameof(CheckGSensorTabVisible));
            }
        }

        /// <summary> Connected device changed </summary>
        private void OnChanged_ConnectedDevice(object sender, PropertyChangedEventArgs e)
        {
            // Only a non-empty serial number is copied. When the device is released (null device
            // or empty serial), ALVERO010SerialNo keeps the last known value.
            if (e.PropertyName.Equals("ConnectedDevice") && this.ConnectState.ConnectedDevice != null && this.ConnectState.ConnectedDevice.SerialNo != "")
            {
                this.ALVERO010SerialNo = this.ConnectState.ConnectedDevice.SerialNo;
            }
        }

        #endregion event

        #region method

        /// <summary> ALVERO process state </summary>
        public void Start()
        {
            // Runs on a background task so the caller is not blocked. It sleeps
            // CHECK_CONNECT_INTERVAL_NORMAL (3000 ms) so the Initialize display can be shown, then
            // queues Idle, sleeps another 100 ms and starts the periodic checks. About 3.1 s pass
            // before the first check is started.
            Task.Factory.StartNew(() =>
            {
                /// Wait for other process initial window display
                Thread.Sleep(CHECK_CONNECT_INTERVAL_NORMAL);

                /// Queuing idle window display
                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 1, true);

                /// Process interval.
                Thread.Sleep(100);

                ALVEROLogManager.WriteLogInfo("ToolBoxModel;  CheckConnect >> Start");
                // From this point TaskManager runs the periodic connection checks, at the interval
                // that IsExistOtherAppMutex may change.
                TaskManager.StartCheckConectTasks();
            });

        }

        /// <summary> Execute the process of changing the tab selection state. </summary>
        public void ExecChangeTabSelect(TabType tabType)
        {
            // The request is logged before the early return, so repeated requests for the current
            // tab still show up in the debug log.
            ALVEROLogManager.WriteLogDebug("ToolBoxModel;  ExecChangeTabSelect >> " + this._SelectedTabType.ToString() + " to " + tabType.ToString());

            if (this._SelectedTabType == tabType) return;
            // A switch to Debug, or to Info while no device serial is known, needs no device work.
            // Both cases skip to the final assignment.
            if (tabType == TabType.Debug)
            {
                /// change to debug tab
                /// [device state] nothing to do
            }
            else if (tabType == TabType.Info && this.ALVERO010SerialNo == "")
            {
                /// change to info tab without target device
                /// [device state] nothing to do
            }
            else if (this._SelectedTabType == TabType.Home)
            {
                /// Home > OTHER [device state Home]
                if (this.ALVERO010.Connect(this.ConnectState.ConnectInterface))
                {
                    /// connection succeed
                    this.ConnectState.Cancel();
                    // The device connected over the current interface, so the pending connection
                    // attempt in ConnectState is cancelled and the window shows Communicating.
                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 1, true);
                }
                else
                {
                    /// communication failure
                    tabType = TabType.Home;
                    // After a failed connect, the target is overwritten with Home, so the final
                    // assignment lands on Home. Example: Home to Update with Connect returning
                    // false ends on Home, with Idle queued.
                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 1, true);
                }
            }
            else if (this._SelectedTabType == TabType.Debug)
            {
                /// Debug > OTHER [device state Debug]
                if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED && tabType == TabType.Home)
                {
                    /// communication start
                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 1, true);
                    // Returning to Home from a connected Debug session queues a fresh connection
                    // check, so the device is found again after the disconnect below.
                    TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHECK_CONNECT);

                    // The disconnect runs on its own task, so this method goes on to switch the
                    // tab without waiting for it. It passes this method's full name, taken by
                    // reflection, to Disconnect.
                    Task.Factory.StartNew(() =>
                    {
                        this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                    });
                }
                else if (this.ALVERO010.State == ALVERO010Model.STATE.IDLE && tabType != TabType.Home)
                {
                    /// communication start
                    if (this.ALVERO010.Connect(this.ConnectState.ConnectInterface))
                    {
                        /// connection succeed
                        this.ConnectState.Cancel();
                        // Same connect-or-fall-back handling as the Home branch: on success the
                        // pending attempt is cancelled and Communicating is queued.
                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 1, true);
                    }
                    else
                    {
                        /// communication failure
                        tabType = TabType.Home;
                        // The connect failed, so the tab is forced back to Home and Idle is
                        // queued.
                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 1, true);
                    }
                }
            }
            else if (tabType == TabType.Home)
            {
                /// OTHER > Home [device state DriveRecorder]
                /// wait connection check
                var limit = 6000;
                // The wait adds 100 ms per sleep and stops when no check is active or when total
                // passes limit. If a check stays active: after the 60th sleep total is 6000, and
                // 6000 >= 6000 keeps the loop going; the 61st sleep brings total to 6100 and ends
                // it. That is about 6.1 s at most. The disconnect below runs even after a timeout.
                var total = 0;
                do
                {
                    // The static flag is set and cleared by CheckConnectDevice, so this waits for
                    // a check that is still running.
                    if (!ToolBoxModel.IsActiveCheckConnect) break;

                    System.Threading.Thread.Sleep(100);
                    total += 100;
                }
                while (limit >= total);

                /// communication start
                this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                // After the disconnect the window shows TryingToCommunicate, and a check is queued
                // to find the device again.
                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 1, true);
                TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHECK_CONNECT);
            }

            /// Change tab
            this._SelectedTabType = tabType;

            // Every path except the early return reaches here, so the field and its change
            // notification always reflect the tab actually chosen, including a Home fallback.
            this.OnPropertyChanged(nameof(SelectedTabType));
        }

        /// <summary> Whether ALVERO-010_Loadand or ALVERO-010_Reset is running? </summary>
        public void FindOtherAppMutex()
        {
            try
            {
                // OpenExisting throws WaitHandleCannotBeOpenedException when no mutex of that name
                // exists; the catch below turns that case into false.
                using (Mutex mutex = Mutex.OpenExisting("ALVERO-010_Load"))
                {
                    // The mutex exists. The flag becomes true only when the device model is IDLE
                    // and ALVEROConnectManager.IsLoaded is false; with the library loaded, or in
                    // any other device state, the mutex is treated as not belonging to another
                    // app.
                    if (this.ALVERO010.State == ALVERO010Model.STATE.IDLE)
                    {
                        /// Exist Mutex is double work. At this time, enter >>Home >>Debug.
                        if (ALVEROConnectManager.IsLoaded == true)
                        {
                            this.IsExistOtherAppMutex = false;
                        }
                        else
                        {
                            this.IsExistOtherAppMutex = true;
                        }
                        // The mutex is released by the using block on both returns.
                        return;
                    }
                    else
                    {
                        this.IsExistOtherAppMutex = false;
                        return;
                    }
                }
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // No mutex means no other app is active, which also returns the check interval to
                // normal through the property setter.
                this.IsExistOtherAppMutex = false;
                return;
            }
        }

        /// <summary> Set whether to skip connection state confirmation. </summary>
        public void SetSkipCheckConnect(bool isSkip)
        {
            // The log shows the old and new values. Setting false here is also what ends a wait in
            // SkipCheckConnect with success.
            ALVEROLogManager.WriteLogDebug("ToolBoxModel;  SetSkipCheckConnect >> " + this.IsSkipCheckConnect.ToString() + " to " + isSkip.ToString());
            this.IsSkipCheckConnect = isSkip;
        }

        /// <summary> Wait until the connection status check process is complete. </summary>
        public bool SkipCheckConnect(int timeout)
        {
            // Sets the skip flag, then polls every 500 ms. The wait succeeds when other code
            // clears the flag and fails once more than timeout ms have passed, in which case this
            // method clears the flag itself. Example: timeout 2000 gives checks at about 0, 500,
            // 1000, 1500 and 2000 ms, and the strict comparison fails first at about 2500 ms.
            int skipCheckTime = Environment.TickCount;
            bool succeed = true;

            this.IsSkipCheckConnect = true;
            while (true)
            {
                int loopTime = Environment.TickCount;
                // Elapsed time is measured from Environment.TickCount in milliseconds, so timeout
                // is in milliseconds.
                if (timeout < loopTime - skipCheckTime)
                {
                    succeed = false;
                    this.IsSkipCheckConnect = false;
                    break;
                }

                // Only an outside call such as SetSkipCheckConnect(false) clears the flag;
                // CheckConnectDevice only reads it.
                if (!this.IsSkipCheckConnect)
                {
                    succeed = true;
                    break;
                }

                System.Threading.Thread.Sleep(500);
            }
            return succeed;
        }

        /// <summary> update meinwindow </summary>
        public void UpdateMainWindow()
        {
            // Raises change notifications by literal name, so listeners re-read these three
            // values. None of these names is declared as a property in this class.
            OnPropertyChanged("IsInstalled_ConnectedWireless");
            OnPropertyChanged("IsInstalled_ConnectedDeviceGSensor");
            OnPropertyChanged("IsInstalled_ConnectedDeviceSD");
        }

        /// <summary> 接続チェック </summary>
        public Boolean CheckConnectDevice()
        {
            /// Check Other App
            this.FindOtherAppMutex();

            // The mutex check above runs even when the check is skipped, so IsExistOtherAppMutex
            // and the check interval stay current. False is returned only on this skip path.
            if (IsSkipCheckConnect)
            {
                ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  skip");
                return false;
            }

            /// Language File LastWriteTime
            LanguageFileCheck();

            // The log shows the interface state that decides which branch of the switch below
            // runs.
            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + this.ConnectState.ConnectInterface.ToString());

            ///When a connection check occurs, the semaphore is set.
            IsActiveCheckConnect = true;

            // Each call handles one interface and may only switch to another. The new interface is
            // acted on at the next call. Example: DEFAULT with no USB device and ConnPriority 2
            // switches to BLUETOOTH, and the Bluetooth connect attempt happens on the following
            // check.
            switch (this.ConnectState.ConnectInterface)
            {
                case ConnectInterface.DEFAULT:
                    // A USB device always takes precedence over the registry priority.
                    if (USBManager.FindALVERO_010())
                    {
                        ConnectState.ConnectInterface = ConnectInterface.USB;

                        if (this.IsExistOtherAppMutex)
                        {
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Change to USB, OtherApp found");

                            //OtherAppを開いている場合
                            /// Screen changed to other communication display
                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.OtherAppCommunicating, 0, false);
                        }
                        else
                        {
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Change to USB, OtherApp not found");

                            //OtherAppを開いていない場合
                            /// Display changed to communicating window
                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 0, false);

                            // One USB connect attempt. The argument 2 is passed as it stands and
                            // its meaning is not shown here.
                            ConnectStateModel.TRY_CONNECT_STATE result = this.ConnectState.TryConnectDeviceUSB(2);

                            // On any result other than SUCCESS, the USB device record is released
                            // and the window returns to Idle.
                            if (result != ConnectStateModel.TRY_CONNECT_STATE.SUCCESS)
                            {
                                /// Connection failure process
                                this.ConnectState.ReleaseConnectedDevice(ConnectInterface.USB);

                                /// Display changed to idle window Dummy
                                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);
                            }
                            else if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                            {
                                /// Screen changed to communication window
                                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 0, false);
                            }
                            else if (this.ALVERO010.IsMode_DriveRecorder == true)
                            {
                                /// communicable state
                                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicable, 0, false);
                            }
                            else
                            {
                                // The connection succeeded but the model is neither CONNECTED nor
                                // in drive-recorder mode. If the connection state reports that an
                                // update is needed, the Update tab is requested here too.
                                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicable, 0, false);
                                if (this.ConnectState.IsNeedUpdate)
                                {
                                    this.ExecNeedToUpdate();
                                }
                            }
                        }
                    }
                    /// no device with USB
                    else
                    {
                        /// Device connection immediately after launch is not performed
                        /// Priority connection process
                        int priority = RegManager.ConnPriority;
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + this.ConnectState.ConnectInterface.ToString() + " >> Change to ConnPri" + priority);
                        // Priority 1, and any unknown value, select Wi-Fi; only 2 selects
                        // Bluetooth.
                        switch (priority)
                        {
                            case 1:
                                ConnectState.ConnectInterface = ConnectInterface.WIFI;
                                break;

                            case 2:
                                ConnectState.ConnectInterface = ConnectInterface.BLUETOOTH;
                                break;

                            default:
                                ConnectState.ConnectInterface = ConnectInterface.WIFI;
                                break;
                        }
                    }

                    break;

                // The interface is already USB, so the question is whether the device is still
                // present and whether it is connected yet.
                case ConnectInterface.USB:
                    if (USBManager.FindALVERO_010())
                    {
                        //OtherAppを開いている場合
                        if (this.IsExistOtherAppMutex)
                        {
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> OtherApp found");

                            /// Screen changed to other communication display
                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.OtherAppCommunicating, 0, false);
                        }
                        else if (this.ConnectState.ConnectedDevice == null)
                        {
                            /// Not connected process
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Not connected, Try connect");
                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 0, false);

                            // Only the SUCCESS, FAIL and CANCEL results cause any action; any
                            // other value is ignored.
                            switch (this.ConnectState.TryConnectDeviceUSB(2))
                            {
                                case ConnectStateModel.TRY_CONNECT_STATE.SUCCESS:

                                    /// communicating window
                                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 0, false);
                                    // Checked in order: an update needed on a G-sensor-capable
                                    // drive-recorder device opens the Update tab; without an
                                    // update such a device opens the GSensor tab; an update needed
                                    // otherwise goes through ExecNeedToUpdate, which also brings
                                    // the main window forward.
                                    if (this.ConnectState.IsNeedUpdate && this.ALVERO010.IsMode_DriveRecorderToInterface && this.ConnectState.IsInstalled_ConnectedDeviceGSensor)
                                    {
                                        TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, TabType.Update);
                                    }
                                    else if (this.ALVERO010.IsMode_DriveRecorderToInterface && this.ConnectState.IsInstalled_ConnectedDeviceGSensor)
                                    {
                                        /// Display change to Gsensor window
                                        /// For the time being, do nothing even if Gsensor is not mounted
                                        TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, TabType.GSensor);
                                    }
                                    else if (this.ConnectState.IsNeedUpdate)
                                    {
                                        this.ExecNeedToUpdate();
                                    }

                                    break;

                                // On FAIL, the USB device record is released and the window
                                // returns to Idle.
                                case ConnectStateModel.TRY_CONNECT_STATE.FAIL:
                                    /// Connection failure process
                                    this.ConnectState.ReleaseConnectedDevice(ConnectInterface.USB);

                                    /// Display changed to idle window
                                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);

                                    // The assignment goes through the SelectedTabType setter, not
                                    // the field, so leaving a non-Home tab may itself queue a
                                    // CHANGE_TAB task.
                                    if (this.SelectedTabType != TabType.Home)
                                    {
                                        /// Screen changed to wait idle window
                                        this.SelectedTabType = TabType.Home;
                                    }

                                    break;

                                // On CANCEL, the record is released and Idle is queued like FAIL,
                                // but the tab is left as it is.
                                case ConnectStateModel.TRY_CONNECT_STATE.CANCEL:
                                    /// Connection cancel process
                                    this.ConnectState.ReleaseConnectedDevice(ConnectInterface.USB);

                                    /// Display changed to idle window
                                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);

                                    break;
                                default:
                                    break;
                            }
                        }
                        /// connected
                        else
                        {
                            // The device is present and already recorded, so only the displayed
                            // state is refreshed.
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected [" + this.ConnectState.ConnectedDevice.SerialNo + "]");

                            // While the tool is NotOperable, the window state is left untouched.
                            if (ToolBoxState != TOOL_BOX_STATE.NotOperable)
                            {
                                // The flag is only reset here; nothing else in this branch depends
                                // on it.
                                if (this.IsChangedDeviceInfo == true)
                                {
                                    this.IsChangedDeviceInfo = false;
                                }

                                /// Display information update
                                if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                                {
                                    // The window state follows the device model: CONNECTED shows
                                    // Communicating, anything else shows Communicable.
                                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 0, false);
                                }
                                else
                                {
                                    TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicable, 0, false);
                                }
                            }
                        }
                    }

                    /// If the USB device is not established.
                    else
                    {
                        // The USB device is gone. The model's mode flags are updated and the
                        // record is released before a wireless interface is chosen from the
                        // priority.
                        this.ALVERO010.ModeFlagChange();

                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Lost");

                        /// Release information
                        this.ConnectState.ReleaseConnectedDevice(ConnectInterface.USB);

                        // Same priority mapping as the DEFAULT case: 2 selects Bluetooth, anything
                        // else selects Wi-Fi.
                        int priority = RegManager.ConnPriority;
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + this.ConnectState.ConnectInterface.ToString() + " >> Change to ConnPri" + priority);
                        switch (priority)
                        {
                            case 1:
                                ConnectState.ConnectInterface = ConnectInterface.WIFI;
                                break;

                            case 2:
                                ConnectState.ConnectInterface = ConnectInterface.BLUETOOTH;
                                break;

                            default:
                                ConnectState.ConnectInterface = ConnectInterface.WIFI;
                                break;
                        }

                        // The tab is forced back to Home, through the setter, after the device is
                        // lost.
                        if (this.SelectedTabType != TabType.Home)
                        {
                            /// Screen changed to wait idle window
                            this.SelectedTabType = TabType.Home;
                        }
                    }
                    break;

                // In Wi-Fi mode, a USB device found on the machine takes over. The Wi-Fi record is
                // released and the interface becomes USB; the USB connect itself waits for the
                // next call.
                case ConnectInterface.WIFI:
                    if (USBManager.FindALVERO_010())
                    {
                        /// Interface Change Process
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Change to USB");

                        if (ConnectState.ConnectedDevice != null)
                        {
                            /// Release information
                            ConnectState.ReleaseConnectedDevice(ConnectInterface.WIFI);
                        }

                        ConnectState.ConnectInterface = ConnectInterface.USB;
                        // Leaving a non-Home tab goes through the setter, which may queue a tab
                        // change.
                        if (SelectedTabType != TabType.Home) SelectedTabType = TabType.Home;
                    }
                    //OtherAppを開いている場合
                    else if (this.IsExistOtherAppMutex)
                    {
                        /// Display changed to waiting for other communication window
                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.OtherAppCommunicating, 0, false);
                    }
                    else if (ConnectState.ConnectedDevice != null)
                    {
                        // A Bluetooth record while in Wi-Fi mode is released. The interface stays
                        // WIFI, so the next call starts without a device.
                        if (ConnectState.ConnectedDevice is DetectedDeviceBT)
                        {
                            /// Interface Change Process
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> ConnectedDevice not mutch [Bluetooth]");

                            /// Release information
                            ConnectState.ReleaseConnectedDevice(ConnectInterface.BLUETOOTH);
                        }
                        else
                        {
                            // wasDisconnect stays true only if the device was marked connected and
                            // a tab other than Home is open. Example: device connected, Update tab
                            // open, TryConnectDeviceWiFi returns FAIL and was not cancelled, so
                            // the Alert_Disconnected dialog opens and the tab goes to Home. From
                            // Home, or for a device not yet connected, FAIL only queues Idle.
                            bool wasDisconnect = true;

                            if (!ConnectState.ConnectedDevice.IsConnect)
                            {
                                /// Not connected process
                                ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> ConnectedDevice not null, not connected");

                                // A device that is not connected is shown as TryingToCommunicate
                                // while the Wi-Fi attempt below runs.
                                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 0, false);
                                wasDisconnect = false;
                            }

                            if (SelectedTabType == TabType.Home) wasDisconnect = false;

                            // One Wi-Fi connect attempt. The argument 2 is passed as it stands.
                            switch (ConnectState.TryConnectDeviceWiFi(2))
                            {
                                case ConnectStateModel.TRY_CONNECT_STATE.SUCCESS:
                                    // The mutex state was read at the start of this call. With
                                    // another app present, success is only logged and the window
                                    // state is not changed.
                                    if (!this.IsExistOtherAppMutex)
                                    {
                                        //OtherAppを開いていない場合
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected, OtherApp not found [" + this.ConnectState.ConnectedDevice.SerialNo + "]");

                                        /// communicating window
                                        if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 0, false);
                                        else
                                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicable, 0, false);
                                    }
                                    else
                                    {
                                        //OtherAppを開いている場合
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected, OtherApp found [" + this.ConnectState.ConnectedDevice.SerialNo + "]");
                                    }
                                    break;

                                case ConnectStateModel.TRY_CONNECT_STATE.FAIL:
                                    /// Display information update
                                    if (!this.IsExistOtherAppMutex)
                                    {
                                        //OtherAppを開いていない場合
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Lost, OtherApp not found");
                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);
                                    }

                                    /// Specified device lost.
                                    if (wasDisconnect && !ConnectState.IsCancelTryConnect)
                                    {
                                        // The dialog is shown only when an OpenDialog handler is
                                        // set; without one, only the tab change to Home happens.
                                        this.OpenDialog?.Invoke("Alert_Disconnected");
                                        SelectedTabType = TabType.Home;
                                    }
                                    break;

                                case ConnectStateModel.TRY_CONNECT_STATE.CANCEL:
                                    if (!this.IsExistOtherAppMutex)
                                    {
                                        //OtherAppを開いていない場合
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Lost, OtherApp not found");
                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);
                                    }

                                    // Unlike FAIL, which keeps the device record for the next
                                    // attempt, CANCEL releases it.
                                    ConnectState.ReleaseConnectedDevice(ConnectInterface.WIFI);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    /// No device Dummy
                    else
                    {
                        // In Wi-Fi mode with no device record, the window simply shows Idle.
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Not connected");

                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);
                    }
                    break;

                // The Bluetooth case follows the Wi-Fi pattern: USB takes over first, then another
                // app's mutex, then the recorded device.
                case ConnectInterface.BLUETOOTH:
                    if (USBManager.FindALVERO_010())
                    {
                        /// Interface Change Process
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Change to USB");

                        if (ConnectState.ConnectedDevice != null)
                        {
                            /// Release information
                            ConnectState.ReleaseConnectedDevice(ConnectInterface.BLUETOOTH);
                        }
                        ConnectState.ConnectInterface = ConnectInterface.USB;
                        if (SelectedTabType != TabType.Home) SelectedTabType = TabType.Home;
                    }
                    //OtherAppを開いている場合
                    else if (this.IsExistOtherAppMutex)
                    {
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> OtherApp found");

                        /// Screen changed to other communication display
                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.OtherAppCommunicating, 0, false);
                    }
                    else if (this.ConnectState.ConnectedDevice != null)
                    {
                        // A Wi-Fi record while in Bluetooth mode is released; the interface stays
                        // BLUETOOTH.
                        if (ConnectState.ConnectedDevice is DetectedDeviceWiFi)
                        {
                            /// Interface Change Process
                            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> ConnectedDevice not mutch [WiFi]");

                            /// Release information
                            ConnectState.ReleaseConnectedDevice(ConnectInterface.WIFI);
                        }
                        else
                        {
                            // The device is already connected. Its serial number and COM port are
                            // written to the registry before the device model's TryConnectOnce
                            // runs.
                            if (ConnectState.ConnectedDevice.IsConnect)
                            {
                                /// Already Connected process
                                RegManager.SerialNo = this.ConnectState.ConnectedDevice.SerialNo;
                                // The cast expects a DetectedDeviceBT; any other device type here
                                // would raise InvalidCastException.
                                RegManager.COMport = ((DetectedDeviceBT)ConnectState.ConnectedDevice).COMport;

                                ALVERO010Model.TRY_CONNECT_STATE result = ALVERO010Model.TRY_CONNECT_STATE.FAIL;

                                // Up to three attempts. Each FAIL marks the device not connected
                                // and notifies listeners, and any other result stops the loop.
                                // Example: FAIL, FAIL, SUCCESS sends two notifications and then
                                // takes the SUCCESS branch, which queues Communicable.
                                for (var retry = 0; retry < 3; retry++)
                                {
                                    result = this.ALVERO010.TryConnectOnce();

                                    /// Disconnect if communication fails
                                    if (result != ALVERO010Model.TRY_CONNECT_STATE.FAIL) break;

                                    this.ConnectState.ConnectedDevice.IsConnect = false;
                                    this.ConnectState.Notify_OnChanged_ConnectedDevice();
                                }

                                // SUCCESS shows Communicable, CONNECTED shows Communicating, FAIL
                                // returns to Home, and CANCEL also releases the device.
                                switch (result)
                                {
                                    case ALVERO010Model.TRY_CONNECT_STATE.SUCCESS:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected(Home) [" + this.ConnectState.ConnectedDevice.SerialNo + "]");

                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicable, 0, false);

                                        break;

                                    case ALVERO010Model.TRY_CONNECT_STATE.CONNECTED:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected [" + this.ConnectState.ConnectedDevice.SerialNo + "]");

                                        /// Display change to communicating window
                                        /// This process is performed when there is no communication / tab view switching.
                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 0, false);

                                        break;

                                    // All three attempts failed. The record is kept but marked not
                                    // connected and the window shows TryingToCommunicate, so the
                                    // next call takes the not-connected branch and runs
                                    // TryConnectDeviceBluetooth.
                                    case ALVERO010Model.TRY_CONNECT_STATE.FAIL:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected to Lost");

                                        /// Disconnect process
                                        if (this.ConnectState.ConnectedDevice != null)
                                        {
                                            this.ConnectState.ConnectedDevice.IsConnect = false;
                                            this.ConnectState.Notify_OnChanged_ConnectedDevice();
                                        }

                                        SelectedTabType = TabType.Home;

                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 0, false);

                                        break;

                                    // CANCEL releases the Bluetooth record and returns to Idle, so
                                    // the next call finds no device.
                                    case ALVERO010Model.TRY_CONNECT_STATE.CANCEL:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected to Lost");

                                        /// Disconnect process
                                        ConnectState.ReleaseConnectedDevice(ConnectInterface.BLUETOOTH);

                                        SelectedTabType = TabType.Home;

                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);

                                        break;
                                    default:
                                        break;
                                }
                            }
                            /// no connection
                            else
                            {
                                /// Wait for connection
                                TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.TryingToCommunicate, 0, false);

                                // One Bluetooth connect attempt. The argument 2 is passed as it
                                // stands.
                                switch (this.ConnectState.TryConnectDeviceBluetooth(2))
                                {
                                    case ConnectStateModel.TRY_CONNECT_STATE.SUCCESS:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Connected and Loaded [" + this.ConnectState.ConnectedDevice.SerialNo + "]");

                                        /// Screen changed to communication window
                                        if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicating, 0, false);
                                        else
                                            TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Communicable, 0, false);

                                        break;

                                    // On FAIL, the record and the TryingToCommunicate state are
                                    // both kept, so the next call tries again.
                                    case ConnectStateModel.TRY_CONNECT_STATE.FAIL:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Load failed");

                                        /// idle medium state
                                        break;

                                    case ConnectStateModel.TRY_CONNECT_STATE.CANCEL:
                                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Load canceled");

                                        /// Disconnect process
                                        ConnectState.ReleaseConnectedDevice(ConnectInterface.BLUETOOTH);

                                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);

                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                    /// No device Dummy
                    else
                    {
                        // In Bluetooth mode with no device record, the window simply shows Idle.
                        ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " >> Not connected");

                        TaskManager.PushWindowStateQueue(TOOL_BOX_STATE.Idle, 0, false);
                    }
                    break;
            }

            // Reached by every branch of the switch, so the flag below is cleared after each
            // completed check.
            ALVEROLogManager.WriteLogDebug("CheckConnectDevice;  " + ConnectState.ConnectInterface.ToString() + " End");

            ///End of connection check
            IsActiveCheckConnect = false;

            // True means a check ran, whatever its outcome; false is returned only for the skip
            // path.
            return true;
        }

        /// <summary> LanguageFile check process </summary>
        private void LanguageFileCheck()
        {
            // Reads the current language labels and file write times. On the first call the stored
            // lists are filled; later calls compare and replace both lists, which raises their
            // change notifications, only when either list differs.
            List<String> languageList = LabelManager.LanguageLabelList_Dynamic();
            List<String> t_languageFile_LastWriteTime = LabelManager.LanguageFile_LastWriteTime_Dynamic();

            // The null case asks LabelManager again rather than reusing languageList, so
            // LabelManager is read twice on the first call.
            if (LanguageNameLabel == null)
            {
                LanguageNameLabel = LabelManager.LanguageLabelList_Dynamic();
            }

            if (LanguageFile_LastWriteTime == null)
            {
                LanguageFile_LastWriteTime = LabelManager.LanguageFile_LastWriteTime_Dynamic();
            }
            else
            {
                // SequenceEqual compares in order, so the same labels listed in a different order
                // count as a change.
                if (LanguageNameLabel.SequenceEqual(languageList))
                {
                    if (LanguageFile_LastWriteTime.SequenceEqual(t_languageFile_LastWriteTime))
                    {
                        // Nothing changed, so nothing is assigned and no notification is raised.
                        return;
                    }
                    else
                    {
                        LanguageFile_LastWriteTime = t_languageFile_LastWriteTime;
                        LanguageNameLabel = languageList;
                    }
                }
                else
                {
                    // When the labels differ, both lists are replaced, even if the write times
                    // happen to match.
                    LanguageFile_LastWriteTime = t_languageFile_LastWriteTime;
                    LanguageNameLabel = languageList;
                }
            }
        }

        /// <summary> Executed when FPGA update required. </summary>
        private void ExecNeedToUpdate()
        {
            /// Necessary tab change process for update screen display
            TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, TabType.Update);

            // The main window is brought forward only when a ShowForeground handler is set.
            this.ShowForeground?.Invoke();
        }

        /// <summary> Read the default EEPROM image from the resource </summary>
        private int[] GetDefaultEEPROMResource()
        {
            // 4096 entries, filled from a CSV of at most 256 data rows of 16 columns. The first
            // row and the first column of each row are skipped. A cell lands at (row - 1) * 16 +
            // (column - 1); for example, row index 2, column index 3 maps to 1 * 16 + 2 = 18.
            int[] result = new int[4096];

            var myAssembly = Assembly.GetExecutingAssembly();
            var resFilePath = "MineRel.Resources.EEPROM_FORMAT_IMAGE.csv";
            string resTextFile = "";

            // If the resource is missing, the text stays empty. Splitting it gives a single line,
            // the parse loop never runs, and the returned array is all zeros.
            using (var stream = myAssembly.GetManifestResourceStream(resFilePath))
            {
                if (stream != null)
                {
                    using (var reader = new StreamReader(stream))
                        resTextFile = reader.ReadToEnd();
                }
            }

            try
            {
                var lines = resTextFile.Split('\n');
                // The CSV cells are hex. "-1" is kept as a marker for a byte that must not be
                // written. A trailing empty line splits into one cell, so its column loop does not
                // run.
                for (int line = 1; line < lines.Length; line++)
                {
                    var nums = lines[line].Replace("\r", "").Split(',');
                    for (int column = 1; column < nums.Length; column++)
                    {
                        // Entries that no cell covers stay 0 and are written as zero bytes. More
                        // than 16 columns or 256 data rows, or a non-hex cell, throws inside the
                        // try.
                        if (nums[column].Equals("-1"))
                            result[(line - 1) * 0x10 + column - 1] = -1;
                        else
                            result[(line - 1) * 0x10 + column - 1] = int.Parse(nums[column], System.Globalization.NumberStyles.HexNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogError("ToolBox.GetDefaultEEPROMResource;  Exception occured.");
                ALVEROLogManager.WriteLogError(ex.ToString());

                // Null signals a parse failure; both format methods treat it as an invalid image
                // and disconnect.
                return null;
            }

            return result;
        }

        /// <summary> format E2PROM using setting file </summary>
        public Boolean ExecE2PROMFormat()
        {
            // The skip flag is requested through TaskManager's queue before the wait, and the
            // finally block requests it cleared on every exit, including the early throws.
            try
            {
                /// avoid communication conflicts
                TaskManager.PushToolBoxQueue(TaskName.SET_SKIPFLG_CHECK, true);

                // Waits in 100 ms steps for a running check to finish. timeout reaches 0 after 100
                // sleeps and goes negative after the 101st, so the method gives up after about
                // 10.1 s.
                int timeout = 10000;
                while (ToolBoxModel.IsActiveCheckConnect)
                {
                    System.Threading.Thread.Sleep(100);
                    timeout -= 100;
                    if (timeout < 0)
                    {
                        /// Timeout. Connection check is not completed.
                        ALVEROLogManager.WriteLogError("ToolBox;  Timed out because the connection check did not finish.");
                        throw new Exception("Timeout");
                    }
                }

                // Formatting is only done over USB; any other interface ends in the catch, which
                // returns false.
                if (this.ConnectState.ConnectInterface != ConnectInterface.USB)
                {
                    ALVEROLogManager.WriteLogError(String.Format("ToolBox;  Cannot Exec with ConnectInterface: {0}", this.ConnectState.ConnectInterface));
                    throw new Exception("ConnectInterface is not USB");
                }

                // An existing session is closed first, so the connect below starts fresh.
                if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                {
                    this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                }

                // Connect is called with a second argument of true, whose meaning is not shown
                // here. On failure the method ends in the catch.
                if (!this.ALVERO010.Connect(ConnectInterface.USB, true))
                {
                    ALVEROLogManager.WriteLogError("ToolBox;  Failed to connect device.");
                    throw new Exception("Connect only Failed");
                }

                int[] settingData = GetDefaultEEPROMResource();

                /// Invalid default EEPROM image.
                if (settingData == null)
                {
                    this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                    throw new Exception("Invalid DefaultEEPROM");
                }

                ALVEROLogManager.WriteLogDebug("ToolBox;  Format E2PROM, start.");

                // Consecutive non-marker bytes are grouped into one write that starts at the run's
                // first index, and a -1 ends the run. Example: [-1, 0x12, 0x34, -1, 0x56] writes 2
                // bytes at address 1 inside the loop, then 1 byte at address 4 after it.
                List<byte> writeData = new List<byte>();
                int writeAddr = -1;
                for (int i = 0; i < settingData.Length; i++)
                {
                    if (settingData[i] == -1)
                    {
                        if (writeAddr != -1)
                        {
                            // Each write starts a new list, so bytes from one run are never sent
                            // again in the next.
                            ALVEROConnectManager.GetALVEROConnectManager().DVIE2PROMWrite((uint)writeAddr, (uint)writeData.Count, writeData.ToArray());
                            writeData = new List<byte>();
                            writeAddr = -1;
                        }
                    }
                    else
                    {
                        if (writeAddr == -1)
                        {
                            writeAddr = i;
                        }
                        writeData.Add((byte)settingData[i]);
                    }
                }

                // A run that reaches the end of the image is written here, since no -1 follows it.
                if (writeAddr != -1)
                {
                    ALVEROConnectManager.GetALVEROConnectManager().DVIE2PROMWrite((uint)writeAddr, (uint)writeData.Count, writeData.ToArray());
                }

                ALVEROLogManager.WriteLogDebug("ToolBox;  Format E2PROM, end.");

                // The device is rebooted and then disconnected. Any exception from the writes, the
                // reboot or the disconnect leads to false.
                this.ALVERO010.Reboot();
                this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);

                return true;
            }
            catch (Exception)
            {
                // On failure, the method disconnects only if the model still reports CONNECTED.
                if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                {
                    this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                }
                return false;
            }
            finally
            {
                /// avoid communication conflicts
                TaskManager.PushToolBoxQueue(TaskName.SET_SKIPFLG_CHECK, false);
            }
        }

        /// <summary> Connection state check process  Only done after 1st startup </summary>
        public Boolean Connect1stBoot_ExecE2PROMFormat()
        {
            // The same sequence as ExecE2PROMFormat, but no skip-flag request is pushed before or
            // after. Keeping checks away from the device relies only on waiting for
            // IsActiveCheckConnect.
            try
            {
                // Same bounded wait of about 10.1 s as in ExecE2PROMFormat.
                int timeout = 10000;
                while (ToolBoxModel.IsActiveCheckConnect)
                {
                    System.Threading.Thread.Sleep(100);
                    timeout -= 100;
                    if (timeout < 0)
                    {
                        /// Timeout. Connection check is not completed.
                        ALVEROLogManager.WriteLogError("ToolBox;  Timed out because the connection check did not finish.");
                        throw new Exception("Timeout");
                    }
                }

                // This variant also formats over USB only.
                if (this.ConnectState.ConnectInterface != ConnectInterface.USB)
                {
                    ALVEROLogManager.WriteLogError(String.Format("ToolBox;  Cannot Exec with ConnectInterface: {0}", this.ConnectState.ConnectInterface));
                    throw new Exception("ConnectInterface is not USB");
                }

                if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                {
                    this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                }

                // The device is reopened over USB with the same second argument as in
                // ExecE2PROMFormat.
                if (!this.ALVERO010.Connect(ConnectInterface.USB, true))
                {
                    ALVEROLogManager.WriteLogError("ToolBox;  Failed to connect device.");
                    throw new Exception("Connect only Failed");
                }

                int[] settingData = GetDefaultEEPROMResource();

                /// Invalid default EEPROM image.
                if (settingData == null)
                {
                    this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                    throw new Exception("Invalid DefaultEEPROM");
                }

                ALVEROLogManager.WriteLogDebug("ToolBox;  Format E2PROM, start.");

                // The same run grouping as in ExecE2PROMFormat: consecutive non-marker bytes go
                // out in one write at the run's first index.
                List<byte> writeData = new List<byte>();
                int writeAddr = -1;
                for (int i = 0; i < settingData.Length; i++)
                {
                    if (settingData[i] == -1)
                    {
                        if (writeAddr != -1)
                        {
                            ALVEROConnectManager.GetALVEROConnectManager().DVIE2PROMWrite((uint)writeAddr, (uint)writeData.Count, writeData.ToArray());
                            writeData = new List<byte>();
                            writeAddr = -1;
                        }
                    }
                    else
                    {
                        if (writeAddr == -1)
                        {
                            writeAddr = i;
                        }
                        writeData.Add((byte)settingData[i]);
                    }
                }

                // A run that reaches the end of the image is written here.
                if (writeAddr != -1)
                {
                    ALVEROConnectManager.GetALVEROConnectManager().DVIE2PROMWrite((uint)writeAddr, (uint)writeData.Count, writeData.ToArray());
                }

                ALVEROLogManager.WriteLogDebug("ToolBox;  Format E2PROM, end.");

                // The device is rebooted and then disconnected once the image is written.
                this.ALVERO010.Reboot();
                this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);

                return true;
            }
            catch (Exception)
            {
                // On failure, the method disconnects only if the model still reports CONNECTED,
                // then returns false. This variant has no finally step.
                if (this.ALVERO010.State == ALVERO010Model.STATE.CONNECTED)
                {
                    this.ALVERO010.Disconnect(MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + MethodBase.GetCurrentMethod().Name);
                }
                return false;
            }
        }

        /// <summary> GsensorSetting Checkbox state storage </summary>
        public bool IsGsensorAdvancedSettingCheckBox_state
        {
            get { return this._IsGsensorAdvancedSettingCheckBox_state; }
            // The new value is copied to the device model before the change is raised, so
            // listeners read a consistent state from both.
            set { this._IsGsensorAdvancedSettingCheckBox_state = value; this.ALVERO010.IsGSensorAdvancedSetting_state = this._IsGsensorAdvancedSettingCheckBox_state; this.OnPropertyChanged("IsGsensorAdvancedSettingCheckBox_state"); }
        }

        /// <summary> GsensorSetting Checkbox state storage </summary>
        private Boolean _IsGsensorAdvancedSettingCheckBox_state { get; set; } = false;

        #endregion method

        #region Define

        /// <summary>
        /// Check intervals in milliseconds. FAST is applied while another app holds the mutex, and
        /// NORMAL otherwise; Start also sleeps NORMAL before the first check.
        /// </summary>
        private const int CHECK_CONNECT_INTERVAL_FAST = 1000;
        private const int CHECK_CONNECT_INTERVAL_NORMAL = 3000;

        #endregion Define

        /// <summary>
        /// Whether the connection state check is running or not
        /// </summary>
        public static Boolean IsActiveCheckConnect { get; set; } = false;

        /// <summary>
        /// Whether to skip connection state confirmation or not
        /// </summary>
        private Boolean IsSkipCheckConnect { get; set; } = false;
    }
}
