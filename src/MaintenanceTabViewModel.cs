/*
 * Backs the maintenance tab: language labels, a timer-log checkbox and a G-sensor advanced-setting
 * checkbox bound straight to ToolBoxModel, and commands that save an error report, write all
 * EEPROM data to a file and format EEPROM. Each long-running command pushes a NotOperable window
 * state, does its work on a Task.Factory task, shows a result dialog through the shared
 * DialogViewModel and then pushes a state back. Enable and visibility properties are computed on
 * read and refreshed by two routes: the ConnectState PropertyChanged subscription and a model
 * event table keyed by property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MineRel
{

    public class MaintenanceTabViewModel : TabViewModelBase
    {
        #region Property
        public string MaintenanceTabLabelWarning { get; set; }
        public string MaintenanceCheckboxIsEnableTimerLog { get; set; }
        public string MaintenanceLabelIsEnableTimerLog { get; set; }

        public string MaintenanceButtonSaveErrorReport { get; set; }
        public string MaintenanceLabelSaveErrorReport { get; set; }

        public string MaintenanceButtonSaveE2PROM { get; set; }
        public string MaintenanceLabelSaveE2PROM { get; set; }

        public string MaintenanceButtonInitializeE2PROM { get; set; }
        public string MaintenanceLabelInitializeE2PROM { get; set; }

        public string MaintenanceButtonWriteE2PROM { get; set; }
        public string MaintenanceLabelWriteE2PROM { get; set; }

        public string MaintenanceLabelBackupDialogAllFiles { get; set; }
        public string MaintenanceLabelBackupDialogTitle { get; set; }

        public string MaintenanceCheckboxIsIsVisibleGSensorAdvancedSetting { get; set; }
        public string MaintenanceLabelIsVisibleGSensorAdvancedSetting { get; set; }

        /// <summary>
        /// Dialog presenter passed in by the constructor; command outcomes are reported through it.
        /// </summary>
        public DialogViewModel DialogViewModel { get; set; } = null;


        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();


        #endregion


        public MaintenanceTabViewModel(ToolBoxModel model, DialogViewModel dialogViewModel) : base(TabType.Maintenance, model)
        {
            this.DialogViewModel = dialogViewModel;
            // Label names mapped to setters, filled before ReflectViewModelLabel runs; the two
            // BackupDialog labels later supply the save dialog's filter text and title.
            this.LabelDictionary = new Dictionary<string, Action<string>>
            {
                { nameof(MaintenanceTabLabelWarning), (s) => MaintenanceTabLabelWarning = s },
                { nameof(MaintenanceCheckboxIsEnableTimerLog), (s) => MaintenanceCheckboxIsEnableTimerLog = s },
                { nameof(MaintenanceLabelIsEnableTimerLog), (s) => MaintenanceLabelIsEnableTimerLog = s },

                { nameof(MaintenanceButtonSaveErrorReport), (s) => MaintenanceButtonSaveErrorReport = s },
                { nameof(MaintenanceButtonSaveE2PROM), (s) => MaintenanceButtonSaveE2PROM = s },
                { nameof(MaintenanceButtonInitializeE2PROM), (s) => MaintenanceButtonInitializeE2PROM = s },
                { nameof(MaintenanceButtonWriteE2PROM), (s) => MaintenanceButtonWriteE2PROM = s },
                {nameof(MaintenanceLabelSaveErrorReport), (s)=>MaintenanceLabelSaveErrorReport = s },
                {nameof(MaintenanceLabelSaveE2PROM), (s)=>MaintenanceLabelSaveE2PROM = s },
                {nameof(MaintenanceLabelInitializeE2PROM), (s)=>MaintenanceLabelInitializeE2PROM = s },
                {nameof(MaintenanceLabelWriteE2PROM), (s)=>MaintenanceLabelWriteE2PROM = s},
                {nameof(MaintenanceLabelBackupDialogAllFiles), (s)=>MaintenanceLabelBackupDialogAllFiles = s},
                {nameof(MaintenanceLabelBackupDialogTitle), (s)=>MaintenanceLabelBackupDialogTitle = s},
                {nameof(MaintenanceCheckboxIsIsVisibleGSensorAdvancedSetting), (s)=>MaintenanceCheckboxIsIsVisibleGSensorAdvancedSetting = s},
                {nameof(MaintenanceLabelIsVisibleGSensorAdvancedSetting), (s)=>MaintenanceLabelIsVisibleGSensorAdvancedSetting = s},
            };

            ReflectViewModelLabel();

            // The handler refreshes IsEnableInitializeE2PROM whenever ConnectInterface changes.
            model.ConnectState.PropertyChanged += OnChanged_IsEnableMainWindow;

            // Keyed by a string literal rather than nameof; an event with that name reaching
            // ModelEventHandler refreshes both G-sensor visibility properties.
            this.ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                {"IsInstalled_ConnectedDeviceGSensor", OnChanged_GSensorTabVisible}
            };
        }

        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Unmatched or null property names are dropped, and the empty catch also absorbs
                // any exception thrown by a handler.
                if (this.ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName].Invoke(sender, e);
                }
            }
            catch
            {
                //nop
            }
        }

        private void OnChanged_GSensorTabVisible(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsEnableGsensorAdvancedSettingCheckBox_Visible));
            OnPropertyChanged(nameof(IsMaintenanceLabelIsVisibleGSensorAdvancedSetting_Visible));
        }

        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
        }

        /// <summary>
        /// No local state: reads and writes go straight to the timer-log flag on ToolBoxModel, and
        /// the setter notifies under this property's name.
        /// </summary>
        public bool IsEnableTimerLogCheckBoxIsChecked
        {
            get
            {
                return ((ToolBoxModel)model).ALVERO010TimerLog;
            }
            set
            {
                ((ToolBoxModel)model).ALVERO010TimerLog = value;
                OnPropertyChanged(nameof(IsEnableTimerLogCheckBoxIsChecked));
            }
        }

        /// <summary>
        /// True only while the connection interface is USB, matching the guard in
        /// OnClick_InitializeE2PROMButton.
        /// </summary>
        public bool IsEnableInitializeE2PROM
        {
            get
            {
                return ((((ToolBoxModel)this.model).ConnectState.ConnectInterface == ConnectInterface.USB));
            }
        }

        public void SaveErrorReport()
        {
            // The current state is captured before NotOperable is pushed, so the same state is
            // pushed back after the report finishes.
            var nowState = ((ToolBoxModel)this.model).ToolBoxState;

            TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 2, false);
            Task.Factory.StartNew(() =>
            {
                // Runs on a worker thread; the dialog call blocks it until the user closes the
                // result box, so the state is restored only after that.
                if (((ToolBoxModel)model).ALVERO010.CreateErrorReport())
                {
                    // The report path fills the success message's placeholder.
                    DialogViewModel.OpenDialog("SavaErrorReport_Success", new string[] { ((ToolBoxModel)model).ALVERO010.ErrorReportFilePath });
                }
                else
                {
                    DialogViewModel.OpenDialog("SavaErrorReport_Failed");
                }

                TaskManager.PushWindowStateQueue(nowState, 2, true);
            });
        }

        public void OnClick_SaveE2PROMButton()
        {
            // While the device model is in the IDLE state, no file dialog opens and the failure
            // dialog is shown straight away.
            if (((ToolBoxModel)this.model).ALVERO010.State == ALVERO010Model.STATE.IDLE)
            {
                this.DialogViewModel.OpenDialog("SavaEEPROMBackup_Failed");
                return;
            }

            //Save Dialog
            string directory_path = ((ToolBoxModel)model).ALVERO010.GetBackupDirectory();
            string extension = "e2p";
            // The suggested name is the device serial, then _e2prom_setting_, a 14-digit
            // yyyyMMddHHmmss timestamp and .e2p.
            string filename = ((ToolBoxModel)model).ALVERO010.ALVERO010Serial + "_e2prom_setting_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + extension;
            // The filter has two entries, e2p files and all files, with the second entry's text
            // taken from a language label; the title also comes from a label.
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                FileName = filename,
                InitialDirectory = directory_path,
                Filter = "e2p Files(*." + extension + ")|*." + extension + "|" + this.MaintenanceLabelBackupDialogAllFiles + "|*.*",
                Title = this.MaintenanceLabelBackupDialogTitle,
            };

            var result = dlg.ShowDialog();

            // Cancel or close returns with no state change and no dialog.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Captured only after the user confirms, so a cancelled save never leaves the window
            // NotOperable.
            var nowState = ((ToolBoxModel)this.model).ToolBoxState;

            TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 2, false);
            Task.Factory.StartNew(() =>
            {

                // The chosen path is read from the closed dialog inside the task; only SUCCESS
                // counts, and every other OUTPUT_FILE_STATE shows the failure dialog.
                if (((ToolBoxModel)model).ALVERO010.OutputAllEEPROMData(dlg.FileName, true) == ALVERO010Model.OUTPUT_FILE_STATE.SUCCESS)
                {
                    DialogViewModel.OpenDialog("SavaEEPROMBackup_Success", new string[] { dlg.FileName });
                }
                else
                {
                    DialogViewModel.OpenDialog("SavaEEPROMBackup_Failed");
                }
                TaskManager.PushWindowStateQueue(nowState, 2, true);

            });
        }


        public void OnClick_InitializeE2PROMButton()
        {
            // Formatting is allowed only over USB; other interfaces are logged at debug level and
            // return without any dialog.
            if (((ToolBoxModel)this.model).ConnectState.ConnectInterface != ConnectInterface.USB)
            {
                ALVEROLogManager.WriteLogDebug(string.Format("Maintenance;  Initialize E2PROM failed (Wrong Interface[{0}])", ((ToolBoxModel)this.model).ConnectState.ConnectInterface));
                return;
            }
            // The two blank-line strings are passed as placeholder values {0} and {1} for the
            // warning text, and the callback runs on the UI thread once the user answers.
            this.DialogViewModel.OpenDialog("E2PROMFormat_Warning", new string[] { "\n\n", "\n\n" },
                                result =>
                                {
                                    // Only OK starts the format; any other button ends here with
                                    // no state change.
                                    if (result == System.Windows.MessageBoxResult.OK)
                                    {
                                        TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 2, false);
                                        Task.Factory.StartNew(() =>
                                        {

                                            if (((ToolBoxModel)model).ExecE2PROMFormat() == true)
                                            {
                                                DialogViewModel.OpenDialog("E2PROMFormat_Success");
                                            }
                                            else
                                            {
                                                DialogViewModel.OpenDialog("E2PROMFormat_Failed");
                                            }
                                            // Pushes Idle rather than a captured earlier state,
                                            // unlike the two save commands.
                                            TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Idle, 2, true);

                                        });
                                    }

                                }
                            );
        }


        public void OnClick_WriteE2PROMButton()
        {
            return;
        }

        /// <summary>
        /// Despite the name, its only effect is to refresh IsEnableInitializeE2PROM when
        /// ConnectInterface changes on ConnectStateModel.
        /// </summary>
        private void OnChanged_IsEnableMainWindow(object s, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(ConnectStateModel.ConnectInterface)))
            {
                OnPropertyChanged(nameof(IsEnableInitializeE2PROM));
            }
        }

        /// <summary>
        /// Pass-through to the G-sensor advanced-setting flag stored on ToolBoxModel.
        /// </summary>
        public bool IsEnableGsensorAdvancedSettingCheckBoxIsChecked
        {
            get
            {
                return ((ToolBoxModel)model).IsGsensorAdvancedSettingCheckBox_state;
            }
            set
            {
                ((ToolBoxModel)model).IsGsensorAdvancedSettingCheckBox_state = value;
                OnPropertyChanged(nameof(IsEnableGsensorAdvancedSettingCheckBoxIsChecked));
            }
        }


        /// <summary>
        /// Both visibility properties compute the same condition, true only when
        /// IsSSM4_ExistRetention and IsInstalled_ConnectedDeviceGSensor are both true; in this
        /// class they are re-notified on the installed-flag event.
        /// </summary>
        public bool IsEnableGsensorAdvancedSettingCheckBox_Visible
        {
            get
            {
                return (((ToolBoxModel)this.model).ALVERO010.IsSSM4_ExistRetention && ((ToolBoxModel)this.model).ConnectState.IsInstalled_ConnectedDeviceGSensor);
            }
        }

        public bool IsMaintenanceLabelIsVisibleGSensorAdvancedSetting_Visible
        {
            get
            {
                return (((ToolBoxModel)this.model).ALVERO010.IsSSM4_ExistRetention && ((ToolBoxModel)this.model).ConnectState.IsInstalled_ConnectedDeviceGSensor);
            }
        }

    }

}
