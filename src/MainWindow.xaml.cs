/*
 * Runs the main tool-box window as a WPF view model plus a thin code-behind window.
 * MainWindowViewModel reacts to model property changes and turns each ToolBoxModel state into
 * enabled tabs, cursor, status-bar text and colour, tray-menu flags and window visibility. It also
 * carries out the user's save, reboot, tab-change and minimize requests, asking through dialogs
 * first where unsaved edits exist. MainWindow builds the model, the view models and the tray icon,
 * then starts the model. It forwards each button click to the view model, hooks the Windows
 * device-change message, and routes the close button into the minimize logic. Exit stops
 * background work off the UI thread, then closes.
 */
namespace MineRel
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Reflection;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Windows.Interop;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Win32;

    public class MainWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Re-types the base class's model on every access. The constructor hands a ToolBoxModel to
        /// the base, so the cast holds for the lifetime of this view model.
        /// </summary>
        private new ToolBoxModel model => (ToolBoxModel)base.model;

        // ***************************************************
        // Definitions
        // ***************************************************

        public const int DVI_DSTFS_MAX_TIME = 180000;

        // ***************************************************
        // Windows System
        // ***************************************************

        private string _MainWindowTitle { get; set; }
        /// <summary>
        /// Never read or written by any code in this class.
        /// </summary>
        private string _MainWindowTitleSoftwareVersion { get; set; }

        // ***************************************************
        // TabVisivle
        // ***************************************************

        private bool _TabSDCardVisible { get; set; }
        /// <summary>
        /// Never read: TabGSensorVisible computes its value from the model instead.
        /// </summary>
        private bool _TabGSensorVisible { get; set; }
        private bool _TabDebugVisible { get; set; }
        private bool _TabConnectionVisible { get; set; }

        /// <summary>
        /// Set to true as the last step of Shutdown, after tasks are stopped and connecting is
        /// cancelled, so a reader seeing true knows those calls have returned.
        /// </summary>
        public bool FlagShatdown { get; private set; }

        // ***************************************************
        // Label
        // ***************************************************

        public string HomeTabName { get; set; }
        public string CommunicationTabName { get; set; }
        public string BuzzerTabName { get; set; }
        public string GSensorTabName { get; set; }
        public string SDCardTabName { get; set; }
        public string DeviceColorTabName { get; set; }
        public string DeviceInformationTabName { get; set; }
        public string UpdateStateTabName { get; set; }
        public string DebugModeTabName { get; set; }
        public string MaintenanceTabName { get; set; }
        public string ToolBoxStatusInitializeLabel { get; set; }
        public string ToolBoxStatusIdleLabel { get; set; }
        public string ToolBoxStatusTryingToConnectLabel { get; set; }
        public string ToolBoxStatusCommunicableLabel { get; set; }
        public string ToolBoxStatusTryingToCommunicateLabel { get; set; }
        public string ToolBoxStatusCommunicatingLabel { get; set; }
        public string ToolBoxStatusDetectingLabel { get; set; }
        public string ToolBoxStatusNotOperableLabel { get; set; }
        public string ToolBoxStatusOtherAppCommunicatingLabel { get; set; }
        public string ToolBoxStatusExitLabel { get; set; }
        public string ToolBoxLanguageLabel { get; set; }
        public string ToolBoxWindowTitle { get; set; }
        private System.Windows.Media.Brush _ToolBoxStatusBarLabelColor { get; set; }
        private bool _IsToolBoxStatusBarLabel_flashingAnimation { get; set; }

        // ***************************************************
        // Tabs
        // ***************************************************

        // Tabs
        public HomeTabViewModel HomeTab { get; set; }
        public CommunicationTabViewModel CommunicationTab { get; set; }
        public BuzzerTabViewModel BuzzerTab { get; set; }
        public GSensorTabViewModel GSensorTab { get; set; }
        public SDCardTabViewModel SDCardTab { get; set; }
        public DeviceColorTabViewModel DeviceColorTab { get; set; }
        public DeviceInformationTabViewModel DeviceInformationTab { get; set; }
        public UpdateStateTabViewModel UpdateStateTab { get; set; }
        public DebugModeTabViewModel DebugModeTab { get; set; }
        public MaintenanceTabViewModel MaintenanceTab { get; set; }
        public DialogViewModel DialogViewModel { get; set; }
        /// <summary>
        /// True when there is no dialog view model or its dialog is closed, so the main window's
        /// controls are disabled while a dialog is up. OnChanged_IsEnableMainWindow re-raises this
        /// when IsShowDialog changes.
        /// </summary>
        public bool IsEnableMainWindow { get { return ((this.DialogViewModel == null) || (this.DialogViewModel.IsShowDialog == false)); } }
        /// <summary>
        /// Blocks resizing, including minimize, while a dialog is shown; otherwise only minimize is
        /// offered. Refreshed together with IsEnableMainWindow.
        /// </summary>
        public ResizeMode WindowResizeMode
        {
            get
            {
                return ((this.DialogViewModel != null) && this.DialogViewModel.IsShowDialog == true) ?
                       ResizeMode.NoResize :
                       ResizeMode.CanMinimize;
            }
        }
        /// <summary>
        /// Written directly by OnChangedMainWindowState without a change notification, so the
        /// public setter's equality check compares against the state the window already reports.
        /// </summary>
        private WindowState _MainWindowState { get; set; }
        /// <summary>
        /// Starts as the enum's default value until NormalizeWindow or ExecMinimizeWindow sets it.
        /// </summary>
        private Visibility _MainWindowVisible { get; set; }
        /// <summary>
        /// Backing flag for the 100 ms window below; cleared only by that timer.
        /// </summary>
        private bool _IsCalledTwiceTryMinimizeWindow { get; set; }
        /// <summary>
        /// Arms a 100 ms window after a refused minimize, so a second minimize request in that time
        /// restores the window instead of asking again. Setting false does nothing; only the timer
        /// clears it.
        /// </summary>
        private bool IsCalledTwiceTryMinimizeWindow
        {
            get { return _IsCalledTwiceTryMinimizeWindow; }
            set
            {
                if (value == true)
                {
                    // Each true assignment makes a new one-shot timer, fired once after 100 ms and
                    // then stopped and disposed inside its own handler.
                    var _timer = new System.Timers.Timer(100);
                    // System.Timers.Timer raises Elapsed on a thread-pool thread, so the flag is
                    // cleared off the UI thread without a change notification.
                    _timer.Elapsed += delegate (object sender, System.Timers.ElapsedEventArgs e)
                    {
                        ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Stop Timer and IsCalledTwiceTryMinimizeWindow >>  " + _IsCalledTwiceTryMinimizeWindow.ToString() + " to False");
                        _IsCalledTwiceTryMinimizeWindow = false;
                        _timer.Stop();
                        _timer.Dispose();
                    };
                    ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Start Timer and IsCalledTwiceTryMinimizeWindow >>  " + _IsCalledTwiceTryMinimizeWindow.ToString() + " to " + value.ToString());
                    // The flag is set before the timer starts, so the Elapsed handler cannot run
                    // before the flag is true.
                    _IsCalledTwiceTryMinimizeWindow = value;
                    _timer.Start();
                }
            }
        }
        /// <summary>
        /// Raised as a property change because the dialog callback in TryMinimizeWindow reads and
        /// clears it.
        /// </summary>
        private bool _IsWindowClosingButtonPressed { get; set; }

        /// <summary>
        /// Set by the window's Closing handler just before TryMinimizeWindow. This lets the OK path
        /// minimize properly instead of only hiding, and lets either answer clear it again.
        /// </summary>
        public bool IsWindowClosingButtonPressed
        {
            get { return _IsWindowClosingButtonPressed; }
            set
            {
                _IsWindowClosingButtonPressed = value;
                OnPropertyChanged("IsWindowClosingButtonPressed");
            }
        }

        /// <summary>
        /// Maps between the combo box index and the model's language name. The getter scans the
        /// whole list, so if a name appears under several keys, the last match wins. If no name
        /// matches, it returns 0. Setting -1, which the combo box sends when it has no selection,
        /// falls back to the Language_default setting in the app config. A choice that changes the
        /// name reloads the labels, as a changed language file does.
        /// </summary>
        public int LanguageComboBoxSelectedIndex
        {
            // Example: the list holds {0:"English", 1:"Japanese"} and the model holds "Japanese",
            // so the loop leaves 1.
            get
            {
                int languageComboBoxSelectedIndex = 0;
                foreach (var item in LabelManager.LanguageNameList_Dynamic())
                {
                    if (item.Value.Equals(model.LanguageName))
                    {
                        languageComboBoxSelectedIndex = item.Key;
                    }
                }
                return languageComboBoxSelectedIndex;
            }
            set
            {
                string languageName = model.LanguageName;
                if (value == -1)
                {
                    model.LanguageName = ConfigurationManager.AppSettings["Language_default"];
                }
                else
                {
                    model.LanguageName = LabelManager.LanguageNameList_Dynamic()[value];
                }
                if (model.LanguageName != languageName)
                {
                    OnChanged_LanguageFile_LastWriteTime(this, null);
                }
            }
        }

        /// <summary>
        /// Every read checks for duplicate names and, if any exist, opens the DuplicatedWarning
        /// dialog. Each binding refresh can therefore show it again. The list is returned as is,
        /// duplicates included.
        /// </summary>
        public List<string> LanguageComboBoxItemsSource
        {
            get
            {
                var languageName = model.LanguageNameLabel;
                var languageNameCounts = languageName.Count;
                // The Select(x => x) is an identity projection; only the distinct count matters.
                // For ["English","Japanese","English"], 3 differs from 2, so the warning is
                // raised.
                var languageNameDistinctCounts = languageName.Select(x => x).Distinct().Count();
                if (languageNameCounts != languageNameDistinctCounts)
                {
                    // Groups the names and keeps each group with more than one member, joined by
                    // commas. The example above gives "English"; two repeated names give
                    // "English,Japanese".
                    var duplicatedName = string.Join(",", languageName.GroupBy(name => name).Where(name => name.Count() > 1).Select(group => group.Key).ToList());
                    DialogViewModel.OpenDialog("DuplicatedWarning", new string[] { duplicatedName });
                }
                return languageName;
            }
        }

        // ***************************************************
        // Tabs Select Flag
        // ***************************************************

        public bool TabColorVisible
        {
            get { return _TabColorVisible; }
            set
            {
                _TabColorVisible = value;
                OnPropertyChanged("TabColorVisible");
            }
        }
        /// <summary>
        /// Only this and the flags below start true; the window opens with every tab usable until
        /// ReflectEnableTabSelect or a state change says otherwise.
        /// </summary>
        private bool _TabColorVisible { get; set; } = true;
        private bool _IsEnableTabSelect { get; set; } = true;
        private bool _IsEnableHomeTab { get; set; } = true;
        private bool _IsEnebleCommunicationTab { get; set; } = true;
        private bool _IsEnableBuzzerTab { get; set; } = true;
        private bool _IsEnableGSensorTab { get; set; } = true;
        private bool _IsEnableSDCardTab { get; set; } = true;
        private bool _IsEnableInfoTab { get; set; } = true;
        private bool _IsEnableColorTab { get; set; } = true;
        private bool _IsEnableDebugTab { get; set; } = true;
        private bool _IsEnableUpdateTab { get; set; } = true;
        private bool _IsEnableMaintenanceTab { get; set; } = true;
        private bool _IsEnableLanguageSelect { get; set; } = true;
        /// <summary>
        /// Arrow until a ToolBoxState or update/format change sets Wait or No.
        /// </summary>
        private Cursor _MainWindowCursor { get; set; } = Cursors.Arrow;
        /// <summary>
        /// Forwards to HomeTab, which must already exist when this is first used; the constructor
        /// creates it first.
        /// </summary>
        public bool IsEnableDetectAgain
        {
            get
            {
                return HomeTab.IsEnableDetectAgain;
            }
            set
            {
                // Over USB the flag is forced to false whatever value is passed. For example, the
                // Idle state's true still leaves detect-again off on USB.
                if (model.ConnectState.ConnectInterface == ConnectInterface.USB)
                {
                    HomeTab.IsEnableDetectAgain = false;
                }
                else
                {
                    HomeTab.IsEnableDetectAgain = value;
                }
            }
        }
        /// <summary>
        /// A pass-through to HomeTab, used by the ToolBoxState switch to turn sub-panel selection
        /// on only in Idle.
        /// </summary>
        public bool IsEnableSelectSubPanel
        {
            get
            {
                return HomeTab.IsEnableSelectSubPanel;
            }
            set
            {
                HomeTab.IsEnableSelectSubPanel = value;
            }
        }

        /// <summary>
        /// A pass-through to HomeTab; the ToolBoxState switch enables interface choice only in Idle
        /// and Communicable.
        /// </summary>
        public bool IsEnableSelectConnectInterface
        {
            get
            {
                return HomeTab.IsEnableSelectConnectInterface;
            }
            set
            {
                HomeTab.IsEnableSelectConnectInterface = value;
            }
        }
        /// <summary>
        /// Stored on the connect state rather than here, so whatever reads that model, such as the
        /// tray icon built from it, sees the same flag.
        /// </summary>
        public bool IsEnableTaskTrayReboot
        {
            get
            {
                return model.ConnectState.IsEnableReboot;
            }
            set
            {
                model.ConnectState.IsEnableReboot = value;
            }
        }
        /// <summary>
        /// Like IsEnableTaskTrayReboot, kept on the connect state.
        /// </summary>
        public bool IsEnableTaskTrayExit
        {
            get
            {
                return model.ConnectState.IsEnableExit;
            }
            set
            {
                model.ConnectState.IsEnableExit = value;
            }
        }
        /// <summary>
        /// Built on first read from the window-title label plus the installer version and cached.
        /// After a language reload the old text stays until the setter is used.
        /// </summary>
        public string MainWindowTitle
        {
            get
            {
                if (_MainWindowTitle == null)
                {
                    _MainWindowTitle = ToolBoxWindowTitle + model.InstallerVersion;
                }
                return _MainWindowTitle;
            }
            set
            {
                _MainWindowTitle = value;
                OnPropertyChanged("MainWindowTitle");
            }
        }

        public Cursor MainWindowCursor
        {
            get { return _MainWindowCursor; }
            set
            {
                _MainWindowCursor = value;
                OnPropertyChanged("MainWindowCursor");
            }
        }
        /// <summary>
        /// Starts empty so the status bar shows nothing until the first ToolBoxState change writes
        /// a label.
        /// </summary>
        private string _ToolBoxStatusBarLabel { get; set; } = "";
        /// <summary>
        /// Filled only from the localized status labels in OnChanged_ToolBoxState, so it changes
        /// text after a reload only at the next state change.
        /// </summary>
        public string ToolBoxStatusBarLabel
        {
            get { return _ToolBoxStatusBarLabel; }
            set
            {
                _ToolBoxStatusBarLabel = value;
                OnPropertyChanged("ToolBoxStatusBarLabel");
            }
        }

        /// <summary>
        /// The ToolBoxState switch sets it black for most states and red for Communicating and
        /// OtherAppCommunicating.
        /// </summary>
        public System.Windows.Media.Brush ToolBoxStatusBarLabelColor
        {
            get { return _ToolBoxStatusBarLabelColor; }
            set
            {
                _ToolBoxStatusBarLabelColor = value;
                OnPropertyChanged("ToolBoxStatusBarLabelColor");
            }
        }

        /// <summary>
        /// True only while the state is Communicating; every other state turns it off.
        /// </summary>
        public bool IsToolBoxStatusBarLabel_flashingAnimation
        {
            get { return _IsToolBoxStatusBarLabel_flashingAnimation; }
            set
            {
                _IsToolBoxStatusBarLabel_flashingAnimation = value;
                OnPropertyChanged("IsToolBoxStatusBarLabel_flashingAnimation");
            }
        }

        /// <summary>
        /// Cleared to empty in Initialize, Idle, Detecting and Exit; copied from the model's serial
        /// number in the other states except OtherAppCommunicating, which leaves it as it was.
        /// </summary>
        private string _ToolBoxSerialLabel { get; set; } = "";
        public string ToolBoxSerialLabel
        {
            get { return _ToolBoxSerialLabel; }
            set
            {
                _ToolBoxSerialLabel = value;
                OnPropertyChanged("ToolBoxSerialLabel");
            }
        }

        /// <summary>
        /// The getter reads the model, not the backing field. OnChanged_SDCardTabVisible only
        /// re-raises the name so the view asks the model again.
        /// </summary>
        public bool TabSDCardVisible
        {
            get { return model.ALVERO010.IsVisibleSDCardTab; }
            set
            {
                _TabSDCardVisible = value;
                OnPropertyChanged("TabSDCardVisible");
            }
        }

        /// <summary>
        /// Read-only and computed on each read. In drive-recorder mode only the retention flag
        /// counts. Otherwise the G-sensor must also be installed: retention true with no G-sensor
        /// gives false.
        /// </summary>
        public bool TabGSensorVisible
        {
            get
            {
                if (model.ALVERO010.IsMode_DriveRecorder)
                {
                    return model.ALVERO010.IsSSM4_ExistRetention;
                }
                else
                {
                    return model.ALVERO010.IsSSM4_ExistRetention && model.ConnectState.IsInstalled_ConnectedDeviceGSensor;
                }
            }
        }

        /// <summary>
        /// Opened only by Ctrl+Shift+D in the window and closed by CloseDebugTab.
        /// </summary>
        public bool TabDebugVisible
        {
            get { return _TabDebugVisible; }
            set
            {
                if (value)
                {
                    // Showing the tab also marks it as opened in the model. Hiding it later leaves
                    // that mark set.
                    model.ALVERO010.IsDebugTabOpend = true;
                }
                _TabDebugVisible = value;
                OnPropertyChanged("TabDebugVisible");
            }
        }

        /// <summary>
        /// Fed from the connect state's wireless-installed flag by OnChanged_TabVisible.
        /// </summary>
        public bool TabConnectionVisible
        {
            get { return _TabConnectionVisible; }
            set
            {
                _TabConnectionVisible = value;
                OnPropertyChanged("TabConnectionVisible");
            }
        }
        /// <summary>
        /// Each IsSelected*Tab getter compares the model's tab with its own, and its setter acts
        /// only on true. A deselected tab's false is ignored, and only the newly chosen tab moves
        /// the model.
        /// </summary>
        public bool IsSelectedHomeTab
        {
            get { return model.SelectedTabType == TabType.Home; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Home);
                }
            }
        }

        public bool IsSelectedCommunicationTab
        {
            get { return model.SelectedTabType == TabType.Connection; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Connection);
                }
            }
        }

        public bool IsSelectedBuzzerTab
        {
            get { return model.SelectedTabType == TabType.Buzzer; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Buzzer);
                }
            }
        }

        public bool IsSelectedGSensorTab
        {
            get { return model.SelectedTabType == TabType.GSensor; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.GSensor);
                }
            }
        }

        public bool IsSelectedSDCardTab
        {
            get { return model.SelectedTabType == TabType.SDCard; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.SDCard);
                }
            }
        }

        public bool IsSelectedDeviceColorTab
        {
            get { return model.SelectedTabType == TabType.Color; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Color);
                }
            }
        }

        public bool IsSelectedDeviceInformationTab
        {
            get { return model.SelectedTabType == TabType.Info; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Info);
                }
            }
        }

        public bool IsSelectedUpdateStateTab
        {
            get { return model.SelectedTabType == TabType.Update; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Update);
                }
            }
        }

        /// <summary>
        /// Unlike the other tabs, the debug tab runs OnSelectedDebugTab on every true, even when
        /// the model already has Debug and ChangeTabSelect does nothing.
        /// </summary>
        public bool IsSelectedDebugModeTab
        {
            get { return model.SelectedTabType == TabType.Debug; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Debug);
                    DebugModeTab.OnSelectedDebugTab();
                }
            }
        }

        public bool IsSelectedMaintenanceTab
        {
            get { return model.SelectedTabType == TabType.Maintenance; }
            set
            {
                if (value)
                {
                    ChangeTabSelect(TabType.Maintenance);
                }
            }
        }

        /// <summary>
        /// The setter is private: only ToolBoxState, update-status and format-status handlers lock
        /// or unlock tab switching. The window's tab-click handler swallows clicks while it is
        /// false.
        /// </summary>
        public bool IsEnableTabSelect
        {
            get { return _IsEnableTabSelect; }
            private set
            {
                _IsEnableTabSelect = value;
                OnPropertyChanged("IsEnableTabSelect");
            }
        }
        public bool IsEnableHomeTab
        {
            get { return _IsEnableHomeTab; }
            set
            {
                _IsEnableHomeTab = value;
                OnPropertyChanged("IsEnableHomeTab");
            }
        }

        public bool IsEnableCommunicationTab
        {
            get { return _IsEnebleCommunicationTab; }
            set
            {
                _IsEnebleCommunicationTab = value;
                OnPropertyChanged("IsEnableCommunicationTab");
            }
        }

        public bool IsEnableBuzzerTab
        {
            get { return _IsEnableBuzzerTab; }
            set
            {
                _IsEnableBuzzerTab = value;
                OnPropertyChanged("IsEnableBuzzerTab");
            }
        }

        public bool IsEnableGSensorTab
        {
            get { return _IsEnableGSensorTab; }
            set
            {
                _IsEnableGSensorTab = value;
                OnPropertyChanged("IsEnableGSensorTab");
            }
        }

        public bool IsEnableSDCardTab
        {
            get { return _IsEnableSDCardTab; }
            set
            {
                _IsEnableSDCardTab = value;
                OnPropertyChanged("IsEnableSDCardTab");
            }
        }

        public bool IsEnableInfoTab
        {
            get { return _IsEnableInfoTab; }
            set
            {
                _IsEnableInfoTab = value;
                OnPropertyChanged("IsEnableInfoTab");
            }
        }

        public bool IsEnableColorTab
        {
            get { return _IsEnableColorTab; }
            set
            {
                _IsEnableColorTab = value;
                OnPropertyChanged("IsEnableColorTab");
            }
        }

        public bool IsEnableDebugTab
        {
            get { return _IsEnableDebugTab; }
            set
            {
                _IsEnableDebugTab = value;
                OnPropertyChanged("IsEnableDebugTab");
            }
        }

        public bool IsEnableUpdateTab
        {
            get { return _IsEnableUpdateTab; }
            set
            {
                _IsEnableUpdateTab = value;
                OnPropertyChanged("IsEnableUpdateTab");
            }
        }

        public bool IsEnableMaintenanceTab
        {
            get { return _IsEnableMaintenanceTab; }
            set
            {
                _IsEnableMaintenanceTab = value;
                OnPropertyChanged("IsEnableMaintenanceTab");
            }
        }

        public bool IsEnableLanguageSelect
        {
            get { return _IsEnableLanguageSelect; }
            set
            {
                _IsEnableLanguageSelect = value;
                OnPropertyChanged("IsEnableLanguageSelect");
            }
        }

        /// <summary>
        /// Handed to the peer-to-peer setting window view model when one is created; nothing in
        /// this class sets it.
        /// </summary>
        public bool IsShowPTPAdvancedSetting { get; set; }

        // ***************************************************
        // Window State
        // ***************************************************

        // Window State Change

        public void OnChangedMainWindowState(WindowState state)
        {
            // Stores the state without notification, then restores on Normal and tries to minimize
            // on Minimized; Maximized is only stored. On Normal, NormalizeWindow's state setter
            // sees no change and raises nothing for the state.
            ALVEROLogManager.WriteLogInfo("MainWindowViewModel;  Change MainWindowState to " + state.ToString());
            _MainWindowState = state;
            if (state == WindowState.Normal)
            {
                NormalizeWindow();
            }
            else if (state == WindowState.Minimized)
            {
                TryMinimizeWindow();
            }
        }

        /// <summary>
        /// Starts true so the window appears in the taskbar at launch.
        /// </summary>
        private bool _IsShowInTaskbar { get; set; } = true;

        /// <summary>
        /// Raises a change only on a real change, so writes that repeat the current value cause no
        /// binding round trip.
        /// </summary>
        public WindowState MainWindowState
        {
            get { return _MainWindowState; }
            set
            {
                if (_MainWindowState != value)
                {
                    ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  MainWindowState >>  " + _MainWindowState.ToString() + " to " + value.ToString());
                    _MainWindowState = value;
                    OnPropertyChanged("MainWindowState");
                }
            }
        }
        /// <summary>
        /// Collapsed hides the window while it is minimized to the tray; NormalizeWindow brings it
        /// back.
        /// </summary>
        public Visibility MainWindowVisible
        {
            get { return _MainWindowVisible; }
            set
            {
                if (_MainWindowVisible != value)
                {
                    ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  MainWindowVisible >>  " + _MainWindowVisible.ToString() + " to " + value.ToString());
                    _MainWindowVisible = value;
                    OnPropertyChanged("MainWindowVisible");
                }
            }
        }

        /// <summary>
        /// Turned off together with collapsing the window, leaving the tray icon as the only way
        /// back.
        /// </summary>
        public bool IsShowInTaskbar
        {
            get { return _IsShowInTaskbar; }
            set
            {
                if (_IsShowInTaskbar != value)
                {
                    ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  IsShowInTaskbar >>  " + _IsShowInTaskbar.ToString() + " to " + value.ToString());
                    _IsShowInTaskbar = value;
                    OnPropertyChanged("IsShowInTaskbar");
                }
            }
        }

        /// <summary>
        /// The window stays on top on every tab except Home and Debug. OnChanged_SelectedTabType
        /// re-raises it after each tab change.
        /// </summary>
        public bool IsTopmost
        {
            get { return (model.SelectedTabType != TabType.Home) && (model.SelectedTabType != TabType.Debug); }
        }

        /// <summary>
        /// True only in the OtherAppCommunicating state; any other state gives false.
        /// </summary>
        public bool IsToolBox_and_ALVERO010_Connected
        {
            get { return (model.ToolBoxState == ToolBoxModel.TOOL_BOX_STATE.OtherAppCommunicating); }
        }

        /// <summary>
        /// Decides in order. A repeat within 100 ms restores the window. An update or SD format in
        /// progress restores it. Outside interface mode, unsaved edits ask first and a clean state
        /// minimizes. In interface mode the window restores and a can't-minimize dialog opens.
        /// </summary>
        public void TryMinimizeWindow()
        {
            if (IsCalledTwiceTryMinimizeWindow == true)
            {
                ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  IsCalledTwiceTryMinimizeWindow is True");
                NormalizeWindow();
                return;
            }
            ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Try MinimizeWindow");
            // An update or SD format blocks minimizing, so the window is put back to normal
            // without a dialog.
            if ((model.UpdateStatus == UpdateStatus.Update) || (model.FormatStatus == FormatState.Formatting))
            {
                ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  ALVERO010 is Updating/SD Formatting");
                NormalizeWindow();
                return;
            }
            // The dirty check applies only when not in drive-recorder-to-interface mode; that mode
            // skips to the refusal at the end.
            if (model.ALVERO010.IsMode_DriveRecorderToInterface == false)
            {
                if (model.ALVERO010.IsDirty)
                {
                    ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Dirty is True");
                    // The dialog is asynchronous: this method returns at once and the callback
                    // decides later. Results other than OK and Cancel leave the window as it is.
                    this.DialogViewModel.OpenDialog("WindowMinimize_Warning", delegate (MessageBoxResult result)
                    {
                        switch (result)
                        {
                            case System.Windows.MessageBoxResult.OK:
                                ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Don't Sava data and Minimize window");
                                // OK discards the unsaved edits for the current tab before hiding.
                                TabChangeReset();
                                // From the close button the window is still Normal, so it is set
                                // minimized and fully minimized. From the minimize button it
                                // already is minimized, so it is only hidden.
                                if (IsWindowClosingButtonPressed)
                                {
                                    IsWindowClosingButtonPressed = false;
                                    MainWindowState = WindowState.Minimized;
                                    if ((model.SelectedTabType != TabType.Home) && (model.SelectedTabType != TabType.Debug))
                                    {
                                        model.SelectedTabType = TabType.Home;
                                    }
                                    ExecMinimizeWindow();
                                    return;
                                }
                                // Hides without touching the state, which is already Minimized
                                // here, and moves off tabs other than Home and Debug, as
                                // ExecMinimizeWindow does.
                                MainWindowVisible = Visibility.Collapsed;
                                IsShowInTaskbar = false;
                                if ((model.SelectedTabType != TabType.Home) && (model.SelectedTabType != TabType.Debug))
                                {
                                    model.SelectedTabType = TabType.Home;
                                }
                                return;
                            case System.Windows.MessageBoxResult.Cancel:
                                ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Don't Sava data and Normalize Window");
                                NormalizeWindow();
                                // Arms the 100 ms window so the state change caused by restoring
                                // cannot reopen the warning.
                                IsCalledTwiceTryMinimizeWindow = true;
                                if (IsWindowClosingButtonPressed)
                                {
                                    IsWindowClosingButtonPressed = false;
                                }
                                return;
                        }
                    });
                    return;
                }
                else
                {
                    ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Dirty is False");
                    // No unsaved edits: minimize to the tray straight away.
                    ExecMinimizeWindow();
                    return;
                }
            }
            ALVEROLogManager.WriteLogDebug("MainWindowViewModel;  Cancel Minimize.(DriverecorderMode)");
            // In drive-recorder-to-interface mode the window cannot go to the tray. It is
            // restored, the reason is shown, and the 100 ms window is armed against an immediate
            // second try.
            NormalizeWindow();
            DialogViewModel.OpenDialog("ToolBoxCantMinimize");
            IsCalledTwiceTryMinimizeWindow = true;
        }

        /// <summary>
        /// Sets state, visibility and taskbar presence together. Each setter raises only on a real
        /// change, so repeated calls are cheap.
        /// </summary>
        public void NormalizeWindow()
        {
            ALVEROLogManager.WriteLogInfo("MainWindowViewModel;  Nomalize Window");
            MainWindowState = System.Windows.WindowState.Normal;
            MainWindowVisible = Visibility.Visible;
            IsShowInTaskbar = true;
        }

        /// <summary>
        /// Minimizes, hides and drops the taskbar entry. It also leaves any tab but Home or Debug,
        /// so the window reopens on Home, which is not topmost.
        /// </summary>
        private void ExecMinimizeWindow()
        {
            ALVEROLogManager.WriteLogInfo("MainWindowViewModel;  Minimize Window");
            MainWindowState = WindowState.Minimized;
            MainWindowVisible = Visibility.Collapsed;
            IsShowInTaskbar = false;
            if ((model.SelectedTabType != TabType.Home) && (model.SelectedTabType != TabType.Debug))
            {
                model.SelectedTabType = TabType.Home;
            }
        }

        /// <summary>
        /// Called on a pool thread by the window's Exit. A release-button task is queued only if a
        /// device is connected, before all tasks are stopped and connecting is cancelled.
        /// </summary>
        public void Shutdown()
        {
            ToolBoxModel toolBoxModel = this.model;
            if (toolBoxModel.ConnectState.ConnectedDevice != null)
            {
                TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CLICK_RELEASE_BUTTON, toolBoxModel.ConnectState.ConnectInterface);
            }
            toolBoxModel.TaskManager.StopAllTask();
            toolBoxModel.ConnectState.Cancel();
            FlagShatdown = true;
        }

        /// <summary>
        /// Maps a model property name to its handler; the constructor replaces this empty table
        /// with the filled one.
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        /// <summary>
        /// Order matters. Tabs first, since pass-through properties read HomeTab. Then the label
        /// table before binding labels, then the handler table and event hooks, then the initial
        /// Home tab. The model's dialog delegate is set last.
        /// </summary>
        public MainWindowViewModel(ToolBoxModel model, DialogViewModel dialogViewModel)
            : base(model)
        {
            // Instance each tab and bind label dictionary
            HomeTab = new HomeTabViewModel(model.ConnectState, this);
            // The tabs share the ALVERO010 model and, where they show dialogs, the same dialog
            // view model given to this constructor.
            CommunicationTab = new CommunicationTabViewModel(model.ALVERO010, dialogViewModel);
            BuzzerTab = new BuzzerTabViewModel(model.ALVERO010);
            GSensorTab = new GSensorTabViewModel(model.ALVERO010, dialogViewModel);
            SDCardTab = new SDCardTabViewModel(model.ALVERO010);
            DeviceColorTab = new DeviceColorTabViewModel(model.ALVERO010);
            DeviceInformationTab = new DeviceInformationTabViewModel(model.ALVERO010);
            UpdateStateTab = new UpdateStateTabViewModel(model.ALVERO010, dialogViewModel, model.ConnectState);
            DebugModeTab = new DebugModeTabViewModel(model, dialogViewModel);
            MaintenanceTab = new MaintenanceTabViewModel(model, dialogViewModel);
            this.DialogViewModel = dialogViewModel;

            // Maps each label key to the property that receives its text. Adding a label here
            // makes BindLanguageViewModel and later reloads able to reach it.
            LabelDictionary = new Dictionary<string, Action<string>>()
            {
                {"ToolBoxLanguageLabel", (string s) => ToolBoxLanguageLabel = s},
                {"ToolBoxWindowTitle", (string s) => ToolBoxWindowTitle = s},
                {"HomeTabName", (string s) => HomeTabName = s},
                {"CommunicationTabName", (string s) => CommunicationTabName = s},
                {"BuzzerTabName", (string s) => BuzzerTabName = s},
                {"DebugModeTabName", (string s) => DebugModeTabName = s},
                {"MaintenanceTabName", (string s) => MaintenanceTabName = s},
                {"DeviceColorTabName", (string s) => DeviceColorTabName = s},
                {"DeviceInformationTabName", (string s) => DeviceInformationTabName = s},
                {"GSensorTabName", (string s) => GSensorTabName = s},
                {"SDCardTabName", (string s) => SDCardTabName = s},
                {"UpdateStateTabName", (string s) => UpdateStateTabName = s},
                {"ToolBoxStatusTryingToConnectLabel", (string s) => ToolBoxStatusTryingToConnectLabel = s},
                {"ToolBoxStatusCommunicableLabel", (string s) => ToolBoxStatusCommunicableLabel = s},
                {"ToolBoxStatusTryingToCommunicateLabel", (string s) => ToolBoxStatusTryingToCommunicateLabel = s},
                {"ToolBoxStatusCommunicatingLabel", (string s) => ToolBoxStatusCommunicatingLabel = s},
                {"ToolBoxStatusOtherAppCommunicatingLabel", (string s) => ToolBoxStatusOtherAppCommunicatingLabel = s},
                {"ToolBoxStatusNotOperableLabel", (string s) => ToolBoxStatusNotOperableLabel = s},
                {"ToolBoxStatusDetectingLabel", (string s) => ToolBoxStatusDetectingLabel = s},
                {"ToolBoxStatusInitializeLabel", (string s) => ToolBoxStatusInitializeLabel = s},
                {"ToolBoxStatusIdleLabel", (string s) => ToolBoxStatusIdleLabel = s},
                {"ToolBoxStatusExitLabel", (string s) => ToolBoxStatusExitLabel = s},
            };
            // Runs once here; ReflectViewModelLabel runs it again after each language reload.
            LabelManager.BindLanguageViewModel(this);

            // Bind Model Event
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                { "SelectedTabType" , OnChanged_SelectedTabType },
                { "UpdateStatus" , OnChanged_UpdateStatus },
                { "FormatStatus" , OnChanged_SDCardFormatStatus },
                { "IsInstalled_ConnectedDeviceGSensor" , OnChanged_GSensorTabVisible },
                { "IsInstalled_ConnectedDeviceSD" , OnChanged_TabVisible },
                { "IsInstalled_ConnectedWireless" , OnChanged_TabVisible },
                { "ToolBoxState" , OnChanged_ToolBoxState },
                { "CheckForceUpdateMode" , OnChanged_CheckForceUpdateMode },
                { "CheckSDCardTabVisible" , OnChanged_SDCardTabVisible },
                { "CheckGSensorTabVisible" , OnChanged_GSensorTabVisible },
                { "LanguageNameLabel", OnChanged_LanguageNameLabel },
                { "LanguageFile_LastWriteTime", OnChanged_LanguageFile_LastWriteTime }
            };

            // Both handlers hear every connect-state property change, not only named ones. Any
            // change re-reads the wireless tab visibility and recomputes the enabled tabs.
            model.ConnectState.PropertyChanged += this.OnChanged_TabVisible;
            model.ConnectState.PropertyChanged += this.OnChanged_ConnectedDevice;
            // Lets IsEnableMainWindow and WindowResizeMode follow the dialog's IsShowDialog.
            this.DialogViewModel.PropertyChanged += this.OnChanged_IsEnableMainWindow;

            // Select Tab
            ChangeTabSelect(TabType.Home);

            // Bind View Model dialog method
            model.OpenDialog = new ToolBoxModel.RequestOpenDialog(RequestOpenDialog);
        }

        /// <summary>
        /// Writes only on a real change, so the model's SelectedTabType handlers fire once per
        /// actual switch and not for repeats.
        /// </summary>
        public void ChangeTabSelect(TabType tabType)
        {
            if (model.SelectedTabType != tabType)
            {
                model.SelectedTabType = tabType;
            }
        }

        /// <summary>
        /// With retry the device is reconnected first, and any nonzero result returns false without
        /// writing. Otherwise the write-back's own result is returned.
        /// </summary>
        public bool WriteBack(bool retry)
        {
            ToolBoxModel toolBoxModel = this.model;
            if (retry == true)
            {
                if (toolBoxModel.ALVERO010.Reconnect() != 0)
                {
                    return false;
                }
            }
            return toolBoxModel.ALVERO010.WriteBack();
        }

        /// <summary>
        /// Waits while a connect check is active, polling every 200 ms. The test 5000 &lt; i*200
        /// first holds at i = 26, about 5.2 s, when the skip flag is queued false and false is
        /// returned.
        /// </summary>
        public bool CallContextRestart()
        {
            int i = 0;
            while (ToolBoxModel.IsActiveCheckConnect)
            {
                System.Threading.Thread.Sleep(200);
                i++;
                if (5000 < (i * 200))
                {
                    TaskManager.PushToolBoxQueue(TaskName.SET_SKIPFLG_CHECK, false);
                    return false;
                }
            }

            try
            {
                // cmd runs choice with a 1-second timeout defaulting to Y, which serves as a
                // pause, then START launches the entry assembly again. The empty quoted title
                // keeps START from taking the path as a window title.
                var startInfo = new ProcessStartInfo
                {
                    Arguments = "/C choice /C Y /N /D Y /T 1 & START " + "\"\" \"" + Assembly.GetEntryAssembly().Location + "\"",
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    FileName = "cmd.exe"
                };
                // The new copy starts first and this process is then killed, so the pause gives
                // the old process time to end.
                Process.Start(startInfo);
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch
            {
            }
            // Reached only if Start or Kill threw, since the catch swallows the error. The method
            // then waits 500 ms, queues the current state and reports true.
            System.Threading.Thread.Sleep(500);

            TaskManager.PushWindowStateQueue(model.ToolBoxState, 2, true);
            return true;
        }

        /// <summary>
        /// Starts the model's background work; the window calls this after every handler and
        /// delegate is hooked.
        /// </summary>
        public void StartToolBoxModel()
        {
            model.Start();
        }

        /// <summary>
        /// Marks the device disconnected and clears the change flags of the tab being left, so no
        /// unsaved-edit prompt follows. Then it reboots, flags that device info changed and returns
        /// to Home.
        /// </summary>
        public void RebootAndHome()
        {
            ToolBoxModel toolBoxModel = this.model;
            toolBoxModel.ConnectState.ConnectedDevice.IsConnect = false;
            switch (model.SelectedTabType)
            {
                case TabType.Home:
                    break;
                case TabType.Connection:
                    // Only the communication tab also clears its connect-kind change flag, which
                    // Exec_SaveSetting uses to decide on re-detection.
                    CommunicationTab.IsInputChanged = false;
                    CommunicationTab.IsChangedSelectConnectKind = false;
                    break;
                case TabType.Buzzer:
                    BuzzerTab.IsInputChanged = false;
                    break;
                case TabType.GSensor:
                    GSensorTab.IsInputChanged = false;
                    break;
                case TabType.Color:
                    DeviceColorTab.IsInputChanged = false;
                    break;
            }
            toolBoxModel.ALVERO010.Reboot();
            model.IsChangedDeviceInfo = true;
            ChangeTabSelect(TabType.Home);
        }

        /// <summary>
        /// The disconnect is pushed to listeners before the reboot. Unlike RebootAndHome, a missing
        /// device is skipped, not dereferenced.
        /// </summary>
        public void RebootForSave()
        {
            ToolBoxModel toolBoxModel = this.model;
            if (toolBoxModel.ConnectState.ConnectedDevice != null)
            {
                toolBoxModel.ConnectState.ConnectedDevice.IsConnect = false;
                toolBoxModel.ConnectState.Notify_OnChanged_ConnectedDevice();
            }
            toolBoxModel.ALVERO010.Reboot();
            toolBoxModel.IsChangedDeviceInfo = true;
        }

        /// <summary>
        /// Connect checks are skipped while the scan model runs, then turned back on. All four edit
        /// flags are cleared before the list window is built from the scan result.
        /// </summary>
        public WiFiConnectInfraListWindowViewModel CreateWifiConnectInfraListWindowViewModel()
        {
            ToolBoxModel toolBoxModel = this.model;
            toolBoxModel.SetSkipCheckConnect(true);
            WiFiInfraModel wiFiInfraModel = toolBoxModel.ALVERO010.CreateWiFiInfraModel();
            wiFiInfraModel.Run();
            CommunicationTab.IsInputChanged = false;
            BuzzerTab.IsInputChanged = false;
            GSensorTab.IsInputChanged = false;
            DeviceColorTab.IsInputChanged = false;
            toolBoxModel.SetSkipCheckConnect(false);
            return new WiFiConnectInfraListWindowViewModel(wiFiInfraModel);
        }

        /// <summary>
        /// Each call creates a fresh peer-to-peer model from the ALVERO010 model.
        /// </summary>
        public WiFiConnectPTPWindowViewModel CreateWiFiConnectPTPWindowViewModel()
        {
            return new WiFiConnectPTPWindowViewModel(this.model.ALVERO010.CreateWiFiPTPModel());
        }

        /// <summary>
        /// Same model source as the plain window, plus the advanced-setting flag.
        /// </summary>
        public WiFiConnectPTPSettingWindowViewModel CreateWiFiConnectPTPSettingWindowViewModel()
        {
            return new WiFiConnectPTPSettingWindowViewModel(this.model.ALVERO010.CreateWiFiPTPModel(), IsShowPTPAdvancedSetting);
        }

        /// <summary>
        /// Skips connect checks while the test model runs, as the Wi-Fi scan does. The window
        /// checks the model's error flag before showing anything.
        /// </summary>
        public GSensorTestWindowViewModel CreateGSensorTestWindowViewModel()
        {
            ToolBoxModel toolBoxModel = this.model;
            toolBoxModel.SetSkipCheckConnect(true);
            GSensorTestModel gSensorTestModel = toolBoxModel.ALVERO010.CreateGsensorTestModel();
            gSensorTestModel.Run();
            toolBoxModel.SetSkipCheckConnect(false);
            return new GSensorTestWindowViewModel(gSensorTestModel);
        }

        /// <summary>
        /// Formatting starts only after OK in the warning; any other answer does nothing. The
        /// format is given DVI_DSTFS_MAX_TIME as its limit.
        /// </summary>
        public void SDCardFormatStart()
        {
            DialogViewModel.OpenDialog("SDFormatWarning",
                delegate (MessageBoxResult result)
                {
                    if (result == MessageBoxResult.OK)
                    {
                        SDCardTab.StartSDCardFormat(DVI_DSTFS_MAX_TIME);
                    }
                });
        }

        /// <summary>
        /// Nothing happens for a null or already selected tab. With unsaved edits the change waits
        /// for OK, which first discards the edits. Any exception on the way is swallowed, leaving
        /// the current tab.
        /// </summary>
        public void TryChangeTab(TabItem targetTab)
        {
            try
            {
                if (targetTab == null)
                {
                    return;
                }
                if (targetTab.IsSelected == true)
                {
                    return;
                }
                if (model.ALVERO010.IsDirty == true)
                {
                    DialogViewModel.OpenDialog("UnsavedWarning",
                    delegate (MessageBoxResult result)
                    {
                        if (result == System.Windows.MessageBoxResult.OK)
                        {
                            TabChangeReset();
                            ExecChangeTab(targetTab);
                        }
                    });
                }
                else
                {
                    ExecChangeTab(targetTab);
                }
            }
            catch { }
        }

        /// <summary>
        /// Selects the tab first, then clears the SD format state, re-applies the downgrade
        /// checkbox and clears a finished update status.
        /// </summary>
        private void ExecChangeTab(TabItem targetTab)
        {
            targetTab.IsSelected = true;
            SDCardTab.ResetSDCardFormatState();
            ForceUpdateCheck();
            UpdateStatusReset();
        }

        /// <summary>
        /// False only while the ALVERO010 model is idle. Any other state returns true, after
        /// opening the unsaved warning if edits exist, so true does not by itself mean edits are
        /// present.
        /// </summary>
        public bool TabChangeCheck()
        {
            if (model.ALVERO010.State == ALVERO010Model.STATE.IDLE)
            {
                return false;
            }
            if (model.ALVERO010.IsDirty)
            {
                RequestOpenDialog("UnsavedWarning");
                return true;
            }
            return true;
        }

        /// <summary>
        /// Resets the ALVERO010 model for the tab currently selected, so call it before the
        /// selection moves, then clears the four tabs' edit flags.
        /// </summary>
        public void TabChangeReset()
        {
            TabType tabType = model.SelectedTabType;
            model.ALVERO010.Reset(tabType);
            CommunicationTab.IsInputChanged = false;
            BuzzerTab.IsInputChanged = false;
            GSensorTab.IsInputChanged = false;
            DeviceColorTab.IsInputChanged = false;
        }

        // Click release button command to device
        public void OnClick_ReleaseDevice()
        {
            // Queued in order: release, a connect check, then the Detecting window state.
            TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CLICK_RELEASE_BUTTON, model.ConnectState.ConnectInterface);
            TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHECK_CONNECT, null);
            TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Detecting, 0, false);
        }

        /// <summary>
        /// Sets the cancel flag and disables the cancel button so it cannot be pressed while the
        /// forced release is queued. Wi-Fi also queues a fresh detection.
        /// </summary>
        public void OnClick_CancelDevice()
        {
            model.ConnectState.IsCancelTryConnect = true;
            HomeTab.MainDevice.IsEnabledCancelButton = false;
            TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.FORCE_RELEASE, null);
            if (model.ConnectState.ConnectInterface == ConnectInterface.WIFI)
            {
                TaskManager.PushToolBoxQueue(TaskName.DETECT_DEVICES, null);
            }
        }

        public void ResetListLabel()
        {
            model.ALVERO010.ResetDictionary();
        }

        /// <summary>
        /// Runs for each real tab change. It refreshes every selection getter, clears edit flags,
        /// updates topmost and may report an ini-file value error.
        /// </summary>
        private void OnChanged_SelectedTabType(object s, PropertyChangedEventArgs e)
        {
            // Updata Tab if Tab Change
            OnPropertyChanged("IsSelectedHomeTab");
            // All ten are raised because each getter derives from the one model value; the old and
            // new tab both need a refresh.
            OnPropertyChanged("IsSelectedCommunicationTab");
            OnPropertyChanged("IsSelectedBuzzerTab");
            OnPropertyChanged("IsSelectedGSensorTab");
            OnPropertyChanged("IsSelectedSDCardTab");
            OnPropertyChanged("IsSelectedDeviceColorTab");
            OnPropertyChanged("IsSelectedDeviceInformationTab");
            OnPropertyChanged("IsSelectedUpdateStateTab");
            OnPropertyChanged("IsSelectedDebugModeTab");
            OnPropertyChanged("IsSelectedMaintenanceTab");
            // Reset IsChanged
            CommunicationTab.IsInputChanged = false;
            BuzzerTab.IsInputChanged = false;
            GSensorTab.IsInputChanged = false;
            DeviceColorTab.IsInputChanged = false;
            // Update isTopmost
            OnPropertyChanged("IsTopmost");

            // The value-error dialog appears only on entering the G-sensor tab. The result is then
            // set to SUCCESS, so it shows once per error.
            if ((model.ALVERO010.InifileResult == ALVERO010Model.INIFILE_READ_STATE.VALUE_ERROR) &&
                (model.SelectedTabType == TabType.GSensor))
            {
                DialogViewModel.OpenDialog("InifileSelect_ValueFailed");
                model.ALVERO010.InifileResult = ALVERO010Model.INIFILE_READ_STATE.SUCCESS;
            }
        }

        /// <summary>
        /// Reached from every connect-state change and from the two installed-flag names. The
        /// setter already raises TabConnectionVisible and the next line raises it again.
        /// </summary>
        private void OnChanged_TabVisible(object s, PropertyChangedEventArgs e)
        {
            TabConnectionVisible = model.ConnectState.IsInstalled_ConnectedWireless;
            OnPropertyChanged("TabConnectionVisible");
        }

        /// <summary>
        /// Only re-raises; the getter reads the model.
        /// </summary>
        private void OnChanged_SDCardTabVisible(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TabSDCardVisible");
        }

        /// <summary>
        /// Handles both the G-sensor installed flag and the G-sensor visibility check; the getter
        /// recomputes from the model.
        /// </summary>
        private void OnChanged_GSensorTabVisible(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("TabGSensorVisible");
        }

        /// <summary>
        /// Any connect-state change recomputes tab enabling in the non-blocking mode.
        /// </summary>
        private void OnChanged_ConnectedDevice(object s, PropertyChangedEventArgs e)
        {
            ReflectEnableTabSelect(false);
        }

        /// <summary>
        /// Ignored while the ALVERO010 model is idle or the Home tab is shown; elsewhere it locks
        /// or unlocks tab switching.
        /// </summary>
        private void OnChanged_UpdateStatus(object s, PropertyChangedEventArgs e)
        {
            // not updated
            if (model.ALVERO010.State == ALVERO010Model.STATE.IDLE)
            {
                // An idle model leaves the current tab, cursor and language settings alone.
                return;
            }

            // On Home the switch states from OnChanged_ToolBoxState stand.
            if (IsSelectedHomeTab == true)
            {
                return;
            }

            // Lock Tab Select when update
            IsEnableTabSelect =           ((model.UpdateStatus == UpdateStatus.Update) == false);
            // Update locks tabs and language and shows a wait cursor. Done, Failed or Normal
            // unlock them with an arrow cursor.
            MainWindowCursor = ((model.UpdateStatus == UpdateStatus.Update) == true) ? Cursors.Wait : Cursors.Arrow;
            IsEnableLanguageSelect      = ((model.UpdateStatus == UpdateStatus.Update) == false);
        }

        /// <summary>
        /// Mirrors OnChanged_UpdateStatus for SD formatting, then tells the SD tab about the
        /// change.
        /// </summary>
        private void OnChanged_SDCardFormatStatus(object s, PropertyChangedEventArgs e)
        {
            // not updated
            if (model.ALVERO010.State == ALVERO010Model.STATE.IDLE)
            {
                // Same idle rule as the update handler.
                return;
            }

            // Same Home-tab rule as the update handler.
            if (IsSelectedHomeTab == true)
            {
                return;
            }

            // Lock Tab Select when formatting
            IsEnableTabSelect           = ((model.FormatStatus == FormatState.Formatting) == false);
            // Formatting locks tabs and language with a wait cursor; any other format state
            // unlocks them.
            MainWindowCursor            = ((model.FormatStatus == FormatState.Formatting) == true) ? Cursors.Wait : Cursors.Arrow;
            IsEnableLanguageSelect      = ((model.FormatStatus == FormatState.Formatting) == false);
            // Passes nulls, so that handler must not rely on its arguments.
            SDCardTab.OnChanged_IsSDCardFormat(null, null);
        }

        /// <summary>
        /// Re-applies the downgrade checkbox through its setter whenever the model's force-update
        /// check changes.
        /// </summary>
        private void OnChanged_CheckForceUpdateMode(object s, PropertyChangedEventArgs e)
        {
            ForceUpdateCheck();
        }

        /// <summary>
        /// Filters the dialog's changes to IsShowDialog, the only one that affects enabling and
        /// resize mode.
        /// </summary>
        private void OnChanged_IsEnableMainWindow(object s, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsShowDialog"))
            {
                OnPropertyChanged("IsEnableMainWindow");
                OnPropertyChanged("WindowResizeMode");
            }
        }

        /// <summary>
        /// Re-raising makes the combo box read the list again, which reruns the duplicate-name
        /// check.
        /// </summary>
        private void OnChanged_LanguageNameLabel(object s, System.ComponentModel.PropertyChangedEventArgs e)
        {     
            OnPropertyChanged("LanguageComboBoxItemsSource");
        }

        /// <summary>
        /// Also called with nulls from the language setter. It reloads labels from the source,
        /// resets list and dialog labels, then pushes text into this view model, its tabs and the
        /// dialog.
        /// </summary>
        private void OnChanged_LanguageFile_LastWriteTime(object s, PropertyChangedEventArgs e)
        {
            var language = RegManager.Language;
            LabelManager.ReloadLanuage();
            ResetListLabel();
            DialogViewModel.ResetDialogLabel();
            ReflectViewModelLabel();
            DialogViewModel.ReflectViewModelLabel();
        }

        /// <summary>
        /// True disables all ten tabs. False derives them from connection, mode and update state,
        /// so a call with false always overwrites a previous call with true.
        /// </summary>
        private void ReflectEnableTabSelect(bool isAllTabDisabled)
        {
            // Used by TryingToCommunicate, which also keeps tab switching on but leaves no tab to
            // switch to.
            if (isAllTabDisabled == true)
            {
                IsEnableBuzzerTab = false;
                IsEnableColorTab = false;
                IsEnableGSensorTab = false;
                IsEnableInfoTab = false;
                IsEnableSDCardTab = false;
                IsEnableCommunicationTab = false;
                IsEnableUpdateTab = false;
                IsEnableHomeTab = false;
                IsEnableDebugTab = false;
                IsEnableMaintenanceTab = false;
            }
            else
            {
                // Connected means a device exists and reports IsConnect; otherwise the
                // not-connected branch below applies.
                if ((model.ConnectState.ConnectedDevice != null) &&
                    (model.ConnectState.ConnectedDevice.IsConnect == true))
                {
                    // Interface mode exposes only G-sensor, Debug and Maintenance, plus Update
                    // when an update is needed.
                    if (model.ALVERO010.IsMode_DriveRecorderToInterface)
                    {
                        // The two branches differ only in the Update tab.
                        if (model.ALVERO010.UpdateStatusModel.IsNeedUpdate == true)
                        {
                            IsEnableBuzzerTab = false;
                            IsEnableColorTab = false;
                            IsEnableGSensorTab = true;
                            IsEnableInfoTab = false;
                            IsEnableSDCardTab = false;
                            IsEnableCommunicationTab = false;
                            IsEnableUpdateTab = true;
                            IsEnableHomeTab = false;
                            IsEnableDebugTab = true;
                            IsEnableMaintenanceTab = true;
                        }
                        else
                        {
                            IsEnableBuzzerTab = false;
                            IsEnableColorTab = false;
                            IsEnableGSensorTab = true;
                            IsEnableInfoTab = false;
                            IsEnableSDCardTab = false;
                            IsEnableCommunicationTab = false;
                            IsEnableUpdateTab = false;
                            IsEnableHomeTab = false;
                            IsEnableDebugTab = true;
                            IsEnableMaintenanceTab = true;
                        }
                    }
                    else
                    {
                        // Not update mode
                        if ((model.ALVERO010.UpdateStatusModel.IsMainFirm_FactoryDefault == false) ||
                            (model.ALVERO010.UpdateStatusModel.IsMainNeedUpdate == false))
                        {
                            // Reached unless the main firmware is both factory default and in need
                            // of update. G-sensor and SD follow the installed flags. Update and
                            // Maintenance need USB, so over Wi-Fi or Bluetooth they stay off.
                            IsEnableBuzzerTab = true;
                            IsEnableColorTab = true;
                            IsEnableGSensorTab = model.ConnectState.IsInstalled_ConnectedDeviceGSensor;
                            IsEnableInfoTab = true;
                            IsEnableSDCardTab = model.ConnectState.IsInstalled_ConnectedDeviceSD;
                            IsEnableCommunicationTab = true;
                            IsEnableHomeTab = true;
                            IsEnableDebugTab = true;
                            IsEnableUpdateTab = (model.ConnectState.ConnectInterface == ConnectInterface.USB);
                            IsEnableMaintenanceTab = (model.ConnectState.ConnectInterface == ConnectInterface.USB);
                        }
                        // Update mode
                        else
                        {
                            // Factory-default main firmware that needs an update: only Debug, plus
                            // Update over USB, can be used.
                            IsEnableBuzzerTab = false;
                            IsEnableColorTab = false;
                            IsEnableGSensorTab = false;
                            IsEnableInfoTab = false;
                            IsEnableSDCardTab = false;
                            IsEnableCommunicationTab = false;
                            IsEnableHomeTab = false;
                            IsEnableDebugTab = true;
                            IsEnableUpdateTab = (model.ConnectState.ConnectInterface == ConnectInterface.USB);
                            IsEnableMaintenanceTab = false;
                        }
                    }
                }
                else
                {
                    // No connected device. Drive-recorder mode offers Home, G-sensor and Debug;
                    // otherwise Home, Info and Debug.
                    if (model.ALVERO010.IsMode_DriveRecorder)
                    {
                        IsEnableBuzzerTab = false;
                        IsEnableColorTab = false;
                        IsEnableGSensorTab = true;
                        IsEnableInfoTab = false;
                        IsEnableSDCardTab = false;
                        IsEnableCommunicationTab = false;
                        IsEnableUpdateTab = false;
                        IsEnableHomeTab = true;
                        IsEnableDebugTab = true;
                        IsEnableMaintenanceTab = false;
                    }
                    else
                    {
                        IsEnableBuzzerTab = false;
                        IsEnableColorTab = false;
                        IsEnableGSensorTab = false;
                        IsEnableInfoTab = true;
                        IsEnableSDCardTab = false;
                        IsEnableCommunicationTab = false;
                        IsEnableUpdateTab = false;
                        IsEnableHomeTab = true;
                        IsEnableDebugTab = true;
                        IsEnableMaintenanceTab = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each state sets the full set of window flags, the status text and colour, then
        /// recomputes the tabs. No state carries over another's settings; a state not listed
        /// changes nothing.
        /// </summary>
        private void OnChanged_ToolBoxState(object s, PropertyChangedEventArgs e)
        {
            switch (model.ToolBoxState)
            {
                // Everything is locked with a wait cursor and the serial number is cleared in the
                // label and the model.
                case ToolBoxModel.TOOL_BOX_STATE.Initialize:
                    IsEnableTabSelect = false;
                    MainWindowCursor = Cursors.Wait;
                    IsEnableLanguageSelect = false;
                    IsEnableDetectAgain = false;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = false;
                    IsEnableTaskTrayExit = false;
                    ToolBoxSerialLabel = "";
                    model.ALVERO010SerialNo = "";
                    ToolBoxStatusBarLabel = ToolBoxStatusInitializeLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
                // Everything is open again. Interface and sub-panel choice are allowed only here;
                // Communicable also allows the interface.
                case ToolBoxModel.TOOL_BOX_STATE.Idle:
                    IsEnableTabSelect = true;
                    MainWindowCursor = Cursors.Arrow;
                    IsEnableLanguageSelect = true;
                    IsEnableDetectAgain = true;
                    IsEnableSelectSubPanel = true;
                    IsEnableTaskTrayReboot = true;
                    IsEnableTaskTrayExit = true;
                    ToolBoxSerialLabel = "";
                    ToolBoxStatusBarLabel = ToolBoxStatusIdleLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = true;
                    break;
                // A connection is being made: no tab switching and a wait cursor, but
                // detect-again, language and tray commands stay available.
                case ToolBoxModel.TOOL_BOX_STATE.TryingToConnect:
                    IsEnableTabSelect = false;
                    MainWindowCursor = Cursors.Wait;
                    IsEnableLanguageSelect = true;
                    IsEnableDetectAgain = true;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = true;
                    IsEnableTaskTrayExit = true;
                    ToolBoxSerialLabel = model.ALVERO010SerialNo;
                    ToolBoxStatusBarLabel = ToolBoxStatusTryingToConnectLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
                // Ready to communicate: tabs unlocked with an arrow cursor, and the interface may
                // be changed.
                case ToolBoxModel.TOOL_BOX_STATE.Communicable:
                    IsEnableTabSelect = true;
                    MainWindowCursor = Cursors.Arrow;
                    IsEnableLanguageSelect = true;
                    IsEnableDetectAgain = true;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = true;
                    IsEnableTaskTrayExit = true;
                    ToolBoxSerialLabel = model.ALVERO010SerialNo;
                    ToolBoxStatusBarLabel = ToolBoxStatusCommunicableLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = true;
                    break;
                // Tab switching stays on but all tabs are disabled, and tray reboot and exit are
                // off until the state moves on.
                case ToolBoxModel.TOOL_BOX_STATE.TryingToCommunicate:
                    IsEnableTabSelect = true;
                    MainWindowCursor = Cursors.Arrow;
                    IsEnableDetectAgain = false;
                    IsEnableLanguageSelect = true;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = false;
                    IsEnableTaskTrayExit = false;
                    ToolBoxSerialLabel = model.ALVERO010SerialNo;
                    ToolBoxStatusBarLabel = ToolBoxStatusTryingToCommunicateLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(true);
                    IsEnableSelectConnectInterface = false;
                    break;
                // The only state with a red, flashing status label.
                case ToolBoxModel.TOOL_BOX_STATE.Communicating:
                    IsEnableTabSelect = true;
                    MainWindowCursor = Cursors.Arrow;
                    IsEnableLanguageSelect = true;
                    IsEnableDetectAgain = true;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = true;
                    IsEnableTaskTrayExit = true;
                    ToolBoxSerialLabel = model.ALVERO010SerialNo;
                    ToolBoxStatusBarLabel = ToolBoxStatusCommunicatingLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                    IsToolBoxStatusBarLabel_flashingAnimation = true;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
                // Detection clears the serial number and shows a wait cursor, but tab switching
                // stays on.
                case ToolBoxModel.TOOL_BOX_STATE.Detecting:
                    IsEnableTabSelect = true;
                    MainWindowCursor = Cursors.Wait;
                    IsEnableDetectAgain = false;
                    IsEnableLanguageSelect = false;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = true;
                    IsEnableTaskTrayExit = true;
                    ToolBoxSerialLabel = "";
                    model.ALVERO010SerialNo = "";
                    ToolBoxStatusBarLabel = ToolBoxStatusDetectingLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
                // Every control and tray command is off, but the serial label is still refreshed.
                case ToolBoxModel.TOOL_BOX_STATE.NotOperable:
                    IsEnableTabSelect = false;
                    MainWindowCursor = Cursors.Wait;
                    IsEnableDetectAgain = false;
                    IsEnableLanguageSelect = false;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = false;
                    IsEnableTaskTrayExit = false;
                    ToolBoxSerialLabel = model.ALVERO010SerialNo;
                    ToolBoxStatusBarLabel = ToolBoxStatusNotOperableLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
                // Returns to Home first, then locks everything with a No cursor and a red steady
                // label. The serial label keeps its last value.
                case ToolBoxModel.TOOL_BOX_STATE.OtherAppCommunicating:
                    ChangeTabSelect(TabType.Home);
                    IsEnableTabSelect = false;
                    MainWindowCursor = Cursors.No;
                    IsEnableDetectAgain = false;
                    IsEnableLanguageSelect = false;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = true;
                    IsEnableTaskTrayExit = true;
                    ToolBoxStatusBarLabel = ToolBoxStatusOtherAppCommunicatingLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
                // Shutdown view: everything off, serial cleared in label and model, wait cursor.
                case ToolBoxModel.TOOL_BOX_STATE.Exit:
                    IsEnableTabSelect = false;
                    MainWindowCursor = Cursors.Wait;
                    IsEnableDetectAgain = false;
                    IsEnableLanguageSelect = false;
                    IsEnableSelectSubPanel = false;
                    IsEnableTaskTrayReboot = false;
                    IsEnableTaskTrayExit = false;
                    ToolBoxSerialLabel = "";
                    model.ALVERO010SerialNo = "";
                    ToolBoxStatusBarLabel = ToolBoxStatusExitLabel;
                    ToolBoxStatusBarLabelColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                    IsToolBoxStatusBarLabel_flashingAnimation = false;
                    ReflectEnableTabSelect(false);
                    IsEnableSelectConnectInterface = false;
                    break;
            }
        }

        /// <summary>
        /// The overloads differ only in arguments. Each uses the main window title as the dialog
        /// caption; the one-string overload is what the model's OpenDialog delegate receives.
        /// </summary>
        private void RequestOpenDialog(string dialogKindStr)
        {
            DialogViewModel.OpenDialog(
                this.MainWindowTitle,
                dialogKindStr);
        }

        /// <summary>
        /// Passes null parameters so the callback reaches its matching position.
        /// </summary>
        private void RequestOpenDialog(string dialogKindStr, DialogViewModel.ResultCallback callback)
        {
            DialogViewModel.OpenDialog(
                this.MainWindowTitle,
                dialogKindStr,
                null,
                callback);
        }

        /// <summary>
        /// For dialogs whose text takes parameters, such as an SSID.
        /// </summary>
        private void RequestOpenDialog(string dialogKindStr, string[] param)
        {
            DialogViewModel.OpenDialog(
                this.MainWindowTitle,
                dialogKindStr,
                param);
        }

        /// <summary>
        /// Validates, writes back, reboots and returns to Home. When the peer-to-peer kind is set
        /// or the target changed to infrastructure, it then releases, re-detects and opens a dialog
        /// with the matching SSID.
        /// </summary>
        public void Exec_SaveSetting()
        {
            ToolBoxModel toolBoxModel = this.model;
            // A non-null result is the error text; the dialog gets a newline and that text. The
            // Communicating state is queued again and nothing is written.
            var errorContents = toolBoxModel.ALVERO010.ValidateForSaveSetting();
            if (errorContents != null)
            {
                this.DialogViewModel.OpenDialog("ValidateForSaveSettingCaution", new string[] { "\n",errorContents});
                TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Communicating, 1, true);
                return;
            }
            // No reconnect before writing; a false result goes to the failure branch at the end.
            if (WriteBack(false))
            {
                // SSIDが入力されていれば安心して再起動できる
                // SSIDが入力されているかどうかを確認するため、再起動前に処理する
                string saveFailedDialogName = null;
                string[] ssidOrPassphase = null;
                // Read once after the write and reused for the wait time, the interface choice and
                // the dialog.
                ConnectKind connectKind = toolBoxModel.ALVERO010.ALVERO010ConnectKind;
                // With peer-to-peer as the kind, the follow-up dialog is always prepared, whether
                // or not the kind was changed.
                if (toolBoxModel.ALVERO010.ALVERO010ConnectKind == ConnectKind.WiFiPTP)
                {
                    saveFailedDialogName = "Change_Accesspoint_PTP";
                    ssidOrPassphase = new string[] { toolBoxModel.ALVERO010.SSIDWiFiPTP };
                }
                // 保存ボタンが押下された時の接続先を比較して接続先が変更されていれば
                // 再検知する
                if (CommunicationTab.IsChangedSelectConnectKind == true)
                {
                    // Only a changed kind of WiFiInfra swaps in the infrastructure dialog and
                    // SSID; a changed kind of WiFiPTP keeps the peer-to-peer choice above.
                    if (connectKind == ConnectKind.WiFiInfra)
                    {
                        saveFailedDialogName = "Change_Accesspoint_Infra";
                        ssidOrPassphase = new string[] { toolBoxModel.ALVERO010.SSIDWiFiInfra };
                    }
                    // Cleared here so the next save compares against this choice.
                    CommunicationTab.IsChangedSelectConnectKind = false;
                    // Example: a change to Bluetooth sets 5000 and prepares no follow-up dialog; a
                    // change to either Wi-Fi kind sets 10000. Any other kind leaves the wait time
                    // as it was.
                    switch (connectKind)
                    {
                        // 接続先の候補が変更されていれば、検出待ち時間を変更する
                        case ConnectKind.WiFiPTP:
                        // Both Wi-Fi kinds share the longer wait.
                        case ConnectKind.WiFiInfra:
                            ConnectStateModel.DETECT_WAIT_TIME = 10000;
                            break;
                        // Bluetooth uses the shorter wait.
                        case ConnectKind.Bluetooth:
                            ConnectStateModel.DETECT_WAIT_TIME = 5000;
                            break;
                    }
                }
                // Rebooting before switching the interface means detection after the reboot starts
                // on the new interface.
                RebootForSave();
                // Any kind other than Bluetooth maps to WIFI.
                toolBoxModel.ConnectState.ConnectInterface = (connectKind == ConnectKind.Bluetooth) ? ConnectInterface.BLUETOOTH : ConnectInterface.WIFI;
                ChangeTabSelect(TabType.Home);
                // Blocks the calling thread for 2 s; from a button click that is the UI thread, so
                // the window does not respond meanwhile.
                System.Threading.Thread.Sleep(2000);
                // DoNothing is passed where a callback is required but nothing follows the dialog.
                RequestOpenDialog("Save_Success", new DialogViewModel.ResultCallback(DoNothing));
                // Only for the cases set above; Bluetooth and an unchanged infrastructure target
                // skip this.
                if (saveFailedDialogName != null)
                {
                    // Releases the device on the new interface before starting detection again.
                    toolBoxModel.ConnectState.ReleaseConnectedDevice(toolBoxModel.ConnectState.ConnectInterface);
                    //接続先がPTPのままでは再検知に失敗してしまうことが予想されるので、代わりにPC1を検知する
                    toolBoxModel.ConnectState.ExecDetectDevice();
                    // Shows the SSID the user must join for the new target.
                    RequestOpenDialog(saveFailedDialogName, ssidOrPassphase);
                }
            }
            else
            {
                // A failed write discards the edits and returns to Home before reporting.
                TabChangeReset();
                ChangeTabSelect(TabType.Home);
                RequestOpenDialog("Save_Failed", new DialogViewModel.ResultCallback(DoNothing));
            }
        }

        /// <summary>
        /// Only an SD check result of 1 lets the ini file be copied; any other value ends in the
        /// send-failed dialog after discarding edits.
        /// </summary>
        public void OnClick_GSensorReflectButton()
        {
            if (model.ALVERO010.SDCardCheckResult == 1)
            {
                // The copy reports success through IsSDInifileCopyFromPC, read next.
                model.ALVERO010.SDInifileCopyFromPC();
                // Success reboots to apply the file, as saving settings does; failure discards
                // edits instead.
                if (model.ALVERO010.IsSDInifileCopyFromPC)
                {
                    RebootForSave();
                    ChangeTabSelect(TabType.Home);
                    RequestOpenDialog("Save_Success", new DialogViewModel.ResultCallback(DoNothing));
                }
                else
                {
                    TabChangeReset();
                    ChangeTabSelect(TabType.Home);
                    RequestOpenDialog("Save_Failed", new DialogViewModel.ResultCallback(DoNothing));
                }
            }
            else
            {
                // Also returns to Home so no tab is left with discarded edits.
                TabChangeReset();
                ChangeTabSelect(TabType.Home);
                RequestOpenDialog("InifileSendToSDcard_Failed", new DialogViewModel.ResultCallback(DoNothing));
            }
        }

        /// <summary>
        /// Passes straight to the maintenance tab.
        /// </summary>
        public void Exec_SavaErrorReport()
        {
            MaintenanceTab.SaveErrorReport();
        }

        /// <summary>
        /// Both branches write back the value the checkbox already has, so its setter runs again
        /// with the same value.
        /// </summary>
        public void ForceUpdateCheck()
        {
            // Called on each tab change and each force-update mode change.
            if (DebugModeTab.IsEnableDowngradeCheckBoxIsChecked)
            {
                DebugModeTab.IsEnableDowngradeCheckBoxIsChecked = true;
            }
            else
            {
                DebugModeTab.IsEnableDowngradeCheckBoxIsChecked = false;
            }
        }

        /// <summary>
        /// Only on the update tab, a Done or Failed status returns to Normal; Update is left
        /// running.
        /// </summary>
        public void UpdateStatusReset()
        {
            // Checked against the model's tab, read after ExecChangeTab has selected the new tab
            // item.
            if (IsSelectedUpdateStateTab)
            {
                if ((model.UpdateStatus == UpdateStatus.Done) ||
                    (model.UpdateStatus == UpdateStatus.Failed))
                {
                    model.UpdateStatus = UpdateStatus.Normal;
                }
            }
        }

        /// <summary>
        /// Passed as a callback where no follow-up is needed.
        /// </summary>
        public void DoNothing(MessageBoxResult dummy)
        {
        }

        /// <summary>
        /// Moves to Home before hiding, so the selection is never on a hidden tab.
        /// </summary>
        public void CloseDebugTab()
        {
            ChangeTabSelect(TabType.Home);
            TabDebugVisible = false;
        }

        /// <summary>
        /// Reboots without clearing edit flags or changing tab, unlike RebootAndHome.
        /// </summary>
        public void DebugReboot()
        {
            model.ALVERO010.Reboot();
        }

        /// <summary>
        /// The argument is passed through to the model's extended reboot unchanged.
        /// </summary>
        public void GsensorButtonSaveSettingCancel()
        {
            model.ALVERO010.RebootEx(1);
        }

        /// <summary>
        /// A cancelled file dialog ends quietly; only a false result from the conversion opens the
        /// failure dialog.
        /// </summary>
        public void CreateEncryptedXmlFile()
        {
            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            var fullpath = "";

            // Starts on the desktop and shows only .xlsx files.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = desktopPath;
            ofd.Filter = "Excelファイル (*.xlsx)|*.xlsx";
            ofd.Title = "Encrypted xml file output";

            // ShowDialog returns nullable bool; only true continues, and false or null returns.
            if (ofd.ShowDialog() == true)
            {
                fullpath = ofd.FileName;
            }
            else
            {
                return;
            }

            // The chosen workbook and the model's version-combination list name go to the
            // conversion.
            if (model.VersionCombination.VersionCombiRead_and_MakeXml(fullpath, model.ConnectState.VersionCombinationList_fileName) == false)
            {
                this.DialogViewModel.OpenDialog("CreateEncryptedXml_Failed");
            }
        }

        /// <summary>
        /// Dispatches model changes by property name; names not in the table are ignored. Any
        /// exception from a handler is swallowed, so a failing handler leaves the view partly
        /// updated without a report.
        /// </summary>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // ContainsKey guards the indexer, which would throw on an unknown name.
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch { /* do-nothing */ }
        }

        /// <summary>
        /// Rebinds this view model's labels, then each tab's, then clears the four edit flags.
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
            // Tabs
            HomeTab.ReflectViewModelLabel();
            // Every tab is refreshed so a language switch changes all pages at once.
            CommunicationTab.ReflectViewModelLabel();
            BuzzerTab.ReflectViewModelLabel();
            GSensorTab.ReflectViewModelLabel();
            SDCardTab.ReflectViewModelLabel();
            DeviceColorTab.ReflectViewModelLabel();
            DeviceInformationTab.ReflectViewModelLabel();
            UpdateStateTab.ReflectViewModelLabel();
            DebugModeTab.ReflectViewModelLabel();
            MaintenanceTab.ReflectViewModelLabel();
            
            // Reset IsChanged
            CommunicationTab.IsInputChanged = false;
            // The edit flags are cleared after the labels so setting label text is not left
            // counted as a user edit.
            BuzzerTab.IsInputChanged = false;
            GSensorTab.IsInputChanged = false;
            DeviceColorTab.IsInputChanged = false;
        }
    }

    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set by App before the window exists (/d): this instance does not start.
        /// </summary>
        public static bool IsNeedShutdown { get; set; }

        /// <summary>
        /// The standard Windows message sent when a device is added or removed.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;

        /// <summary>
        /// A named system event: any process that opens this same name shares the handle. That lets
        /// a second instance signal this one to exit.
        /// </summary>
        private const string OWN_EVENTHANDLE_STR = "ALVERO010_Toolbox";

        /// <summary>
        /// Stays null when IsNeedShutdown is set; Exit, Window_Closing and Window_StateChanged test
        /// for null.
        /// </summary>
        private readonly MainWindowViewModel viewModel;

        /// <summary>
        /// Created from the connect state so the tray menu reflects that model.
        /// </summary>
        private readonly NotifyIconWrapper notifyIcon;

        /// <summary>
        /// Disposed in Exit after the tray icon.
        /// </summary>
        private EventWaitHandle ownEventHandle;

        /// <summary>
        /// Set once by Exit. It keeps Exit from running twice and lets Window_Closing allow the
        /// real close.
        /// </summary>
        private bool isExiting;

        /// <summary>
        /// Creates the model, the view models and the tray icon, and starts the background tasks.
        /// </summary>
        public MainWindow()
        {
            // The XAML is loaded even for an instance that will not start, so the window object is
            // complete before the early return.
            InitializeComponent();
            // With the flag set, no model, view model, tray icon or event is created.
            if (IsNeedShutdown)
            {
                return;
            }

            // Registry setup runs before the model is built.
            RegManager.Initialize();
            ToolBoxModel toolBoxModel = new ToolBoxModel();
            // The dialog caption comes from the window-title label as loaded at this point.
            DialogViewModel dialogViewModel = new DialogViewModel(new DialogModel(), LabelManager.GetLabel("ToolBoxWindowTitle"), this);
            // Creating the view model subscribes it to the model and dialog before anything
            // starts.
            viewModel = new MainWindowViewModel(toolBoxModel, dialogViewModel);
            DataContext = viewModel;

            // The tray menu's handlers are attached here so reboot, about and exit work once the
            // icon exists.
            notifyIcon = new NotifyIconWrapper(toolBoxModel.ConnectState);
            // Restart runs on a pool thread because it sleeps and waits for the connect check; on
            // the UI thread that would freeze the window.
            notifyIcon.toolStripMenuItem_Reboot.Click += (s, e) => Task.Run(() => viewModel.CallContextRestart());
            notifyIcon.toolStripMenuItem_About.Click += (s, e) => dialogViewModel.OpenDialog("AboutVersion", new string[] { toolBoxModel.ToolBoxVersion });
            notifyIcon.toolStripMenuItem_Exit.Click += (s, e) => Exit();
            // A double-click on the tray icon brings the window back.
            notifyIcon.NotifyIcon.DoubleClick += (s, e) => viewModel.NormalizeWindow();

            // The model may call this from a background thread. Dispatcher.Invoke runs the restore
            // and Activate on the UI thread and waits for them.
            toolBoxModel.ShowForeground = () => Dispatcher.Invoke(() =>
            {
                viewModel.NormalizeWindow();
                Activate();
            });

            // "/d" of another instance sets this event: exit as the tray's Exit does.
            ownEventHandle = new EventWaitHandle(false, EventResetMode.AutoReset, OWN_EVENTHANDLE_STR);
            // Waits once with no timeout, since executeOnlyOnce is true. The callback runs on a
            // pool thread and so posts Exit to the UI thread.
            ThreadPool.RegisterWaitForSingleObject(ownEventHandle, (state, timedOut) => Dispatcher.BeginInvoke(new Action(Exit)), null, Timeout.Infinite, true);

            // Starts only after every handler, the tray icon and the exit event are in place, so
            // early model events reach them.
            viewModel.StartToolBoxModel();
            // App.IsMinimizeWindow starts the window minimized to the tray.
            if (App.IsMinimizeWindow)
            {
                // After the first Show, which would make the window visible again.
                Loaded += (s, e) => viewModel.TryMinimizeWindow();
            }
        }

        /// <summary>
        /// The window handle exists only once the source is initialized, so the hook is added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Adds WndProc to this window's message handling.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// A USB device came or went: the next USB check queries WMI again.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only device-change messages are acted on.
            if (msg == WM_DEVICECHANGE)
            {
                // Reacts to any device-change message; the message's kind and details are not
                // read.
                USBManager.CheckALVERO_010();
            }
            // Zero with handled left false, so normal processing of every message continues.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Stops the background tasks off the UI thread (they marshal to it while they end), then
        /// closes the window and the application.
        /// </summary>
        private void Exit()
        {
            // A second request while exiting, or an instance that never started, is ignored.
            if (isExiting || viewModel == null)
            {
                return;
            }
            // Set before shutdown begins, so the Close below passes Window_Closing instead of
            // being turned into a minimize.
            isExiting = true;
            // ContinueWith runs after Shutdown ends, whether it succeeded or threw. Invoke returns
            // to the UI thread for disposal and closing.
            Task.Run(() => viewModel.Shutdown()).ContinueWith(t => Dispatcher.Invoke(() =>
            {
                // Disposing removes the tray icon, then the event handle is released before
                // closing.
                notifyIcon.Dispose();
                ownEventHandle.Dispose();
                Close();
                Application.Current.Shutdown();
            }));
        }

        /// <summary>
        /// Forwards the release button.
        /// </summary>
        private void ReleaseDevice_Click(object sender, RoutedEventArgs e)
        {
            viewModel.OnClick_ReleaseDevice();
        }

        /// <summary>
        /// Forwards the cancel button.
        /// </summary>
        private void CancelDevice_Click(object sender, RoutedEventArgs e)
        {
            viewModel.OnClick_CancelDevice();
        }

        /// <summary>
        /// Detects again on the chosen interface, as choosing the interface does.
        /// </summary>
        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            // Queues detection on the task queue, not directly.
            TaskManager.PushToolBoxQueue(TaskName.DETECT_DEVICES, null);
        }

        /// <summary>
        /// Each detected-device row's DataContext is its own view model. It is cast directly and
        /// moved into the main device slot.
        /// </summary>
        private void SelectDevice_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if the clicked element's DataContext is not a
            // SubDetectedDeviceViewModel.
            SubDetectedDeviceViewModel device = (SubDetectedDeviceViewModel)((FrameworkElement)sender).DataContext;
            viewModel.HomeTab.SetSubToMain(device.GetDeviceModel());
        }

        /// <summary>
        /// The view model runs the scan before the modal list window opens, with this window as
        /// owner.
        /// </summary>
        private void WiFiInfraSetting_Click(object sender, RoutedEventArgs e)
        {
            new WiFiConnectInfraListWindow(viewModel.CreateWifiConnectInfraListWindowViewModel()) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// The full peer-to-peer setting window where the Debug tab allows changing it, else the
        /// plain one.
        /// </summary>
        private void WiFiPTPSetting_Click(object sender, RoutedEventArgs e)
        {
            // The communication tab's flag picks the window; both are modal with this window as
            // owner.
            if (viewModel.CommunicationTab.IsEnableChangeWiFiPTPSetting)
            {
                new WiFiConnectPTPSettingWindow(viewModel.CreateWiFiConnectPTPSettingWindowViewModel()) { Owner = this }.ShowDialog();
            }
            else
            {
                new WiFiConnectPTPWindow(viewModel.CreateWiFiConnectPTPWindowViewModel()) { Owner = this }.ShowDialog();
            }
        }

        /// <summary>
        /// Save runs synchronously on the UI thread, including its 2-second pause.
        /// </summary>
        private void SaveSetting_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Exec_SaveSetting();
        }

        private void BuzzerTest_Click(object sender, RoutedEventArgs e)
        {
            viewModel.BuzzerTab.OnClickBuzzerTest();
        }

        private void WiFiBuzzerTest_Click(object sender, RoutedEventArgs e)
        {
            viewModel.BuzzerTab.OnClick_WiFi_BuzzerTest();
        }

        private void InifileSelect_Click(object sender, RoutedEventArgs e)
        {
            viewModel.GSensorTab.OnClick_InifileSelectButton();
        }

        private void InifileSave_Click(object sender, RoutedEventArgs e)
        {
            viewModel.GSensorTab.OnClick_InifileSaveButton();
        }

        private void GSensorReflect_Click(object sender, RoutedEventArgs e)
        {
            viewModel.OnClick_GSensorReflectButton();
        }

        private void GSensorCancel_Click(object sender, RoutedEventArgs e)
        {
            viewModel.GsensorButtonSaveSettingCancel();
        }

        /// <summary>
        /// The test window, unless the unit could not start the test (no +B power).
        /// </summary>
        private void GSensorTest_Click(object sender, RoutedEventArgs e)
        {
            // The test model has already run when this returns, so its error flag is ready.
            GSensorTestWindowViewModel testViewModel = viewModel.CreateGSensorTestWindowViewModel();
            // With the error flag set, a warning replaces the test window.
            if (testViewModel.GSensorModel.GetErrorFlg())
            {
                viewModel.DialogViewModel.OpenDialog("GSensorVBATWarning");
                return;
            }
            new GSensorWindow(testViewModel) { Owner = this }.ShowDialog();
        }

        private void SDCardFormat_Click(object sender, RoutedEventArgs e)
        {
            viewModel.SDCardFormatStart();
        }

        private void SelectFirmVersion_Changed(object sender, SelectionChangedEventArgs e)
        {
            viewModel.DebugModeTab.OnChanged_SlectFirmVersion();
        }

        private void DebugWriteBack_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DebugModeTab.OnClick_WriteEEPROMButton();
        }

        private void ReadRTC_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DebugModeTab.ExecReadRTC();
        }

        private void WriteRTC_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DebugModeTab.ExecWriteRTC();
        }

        private void WriteEEPROM_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DebugModeTab.ExecWriteEEPROM();
        }

        private void CreateVersionCombinationXml_Click(object sender, RoutedEventArgs e)
        {
            viewModel.CreateEncryptedXmlFile();
        }

        private void DebugReboot_Click(object sender, RoutedEventArgs e)
        {
            viewModel.DebugReboot();
        }

        private void CloseDebugTab_Click(object sender, RoutedEventArgs e)
        {
            viewModel.CloseDebugTab();
        }

        private void SaveErrorReport_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Exec_SavaErrorReport();
        }

        private void SaveE2PROM_Click(object sender, RoutedEventArgs e)
        {
            viewModel.MaintenanceTab.OnClick_SaveE2PROMButton();
        }

        private void InitializeE2PROM_Click(object sender, RoutedEventArgs e)
        {
            viewModel.MaintenanceTab.OnClick_InitializeE2PROMButton();
        }

        /// <summary>
        /// Ctrl+Shift+D shows the Debug tab, which nothing else opens.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the exact Ctrl+Shift combination counts; adding Alt does not match.
            if (e.Key == Key.D && Keyboard.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
            {
                viewModel.TabDebugVisible = true;
            }
        }

        private void UpdateStart_Click(object sender, RoutedEventArgs e)
        {
            viewModel.UpdateStateTab.UpdateStart();
        }

        private void SoftwareVersion_Click(object sender, RoutedEventArgs e)
        {
            viewModel.UpdateStateTab.OnclickSoftwareVersion();
        }

        /// <summary>
        /// The close button is handled as a minimize request; the real close happens only through
        /// Exit.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // During Exit, or without a view model, the close proceeds.
            if (isExiting || viewModel == null)
            {
                return;
            }
            // Cancelling keeps the window alive; TryMinimizeWindow then decides whether it hides
            // or stays.
            e.Cancel = true;
            // Set first so the OK path in TryMinimizeWindow can tell the close button from a
            // minimize.
            viewModel.IsWindowClosingButtonPressed = true;
            viewModel.TryMinimizeWindow();
        }

        /// <summary>
        /// Every window state change, including the ones the view model causes, reaches
        /// OnChangedMainWindowState.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // The null check covers an instance that never built its view model.
            viewModel?.OnChangedMainWindowState(WindowState);
        }

        /// <summary>
        /// A click on a tab header goes through the view model, which asks about unsaved edits.
        /// </summary>
        private void TabItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached to tab items, so the cast is expected to succeed; a null or
            // already selected tab is left to normal handling.
            TabItem tab = sender as TabItem;
            if (tab == null || tab.IsSelected)
            {
                return;
            }
            // Marking the click handled stops the tab control from selecting the tab itself; only
            // TryChangeTab may select it.
            e.Handled = true;
            // With switching locked the click is swallowed and the tab does not change.
            if (viewModel.IsEnableTabSelect)
            {
                viewModel.TryChangeTab(tab);
            }
        }
    }
}
