/*
 * Backs the update tab by turning the state of an UpdateStatusModel into the texts, visibilities,
 * font weights and colors shown, and by starting the update. Localized strings arrive through the
 * setters in LabelDictionary, and the computed labels choose among them by UpdateStatus and the
 * per-part exec statuses. ModelEventHandler attaches UpdateStatusModelHandler to the model's
 * current UpdateStatusModel, and that handler turns each model property name into change notices
 * for the view properties that read it. UpdateStart hands a completion callback to
 * UpdateStatusModel.Start, which reboots or resets the device, reports the result, returns to the
 * Home tab and clears the per-part statuses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;

namespace MineRel
{
    public class UpdateStateTabViewModel : TabViewModelBase
    {
        /// <summary>
        /// Hides the base field with a typed view. Each read casts base.model, so the base model
        /// must be an ALVERO010Model or every member using it throws InvalidCastException.
        /// </summary>
        private new ALVERO010Model model => (ALVERO010Model)base.model;

        /// <summary>
        /// Every getter below checks this for null first and falls back to an empty string, false,
        /// zero, "normal" or "Black". The constructor copies it from the model, and
        /// ModelEventHandler replaces it when the model reports a new one.
        /// </summary>
        private UpdateStatusModel UpdateStatusModel { get; set; }

        public DialogViewModel DialogViewModel { get; set; }

        //■■ v5.2 connect viewmodel ■■
        public ConnectStateModel ConnectStateModel { get; set; }

        public string TargetSerialNo
        {
            get
            {
                // Wraps the serial in brackets and spaces, so a serial of ABC123 shows as "(
                // ABC123 )".
                return "( " + model.ALVERO010Serial + " )";
            }
        }

        public string UpdateStateConnectingALVERO010 { get; set; }

        public string UpdateStateLabelSoftwareVersion { get; set; }

        public string UpdateStateInformation { get; set; }

        public string UpdateStateLabelLatest { get; set; }

        public string UpdateStateLabelNotLatest { get; set; }

        public string UpdateStateLabelUpdateState
        {
            get
            {
                // Chooses between two localized strings, so it has to be re-raised whenever
                // IsNeedUpdateLabel or the language changes; the status handler and
                // ReflectViewModelLabel both do this.
                return (IsNeedUpdateLabel == false) ?
                    UpdateStateLabelLatest : UpdateStateLabelNotLatest;
            }
        }

        public string UpdateStateLabelFirmware { get; set; }

        public string UpdateStateLabelWiFiFirmware { get; set; }

        public string UpdateStateLabelBootLoader { get; set; }

        public string UpdateStateLabelStatus
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }

                // Normal and unknown states show nothing; Update, Done and Failed each show their
                // own localized text.
                switch (UpdateStatusModel.UpdateStatus)
                {
                    case UpdateStatus.Normal:
                        return "";
                    case UpdateStatus.Update:
                        return UpdateStateCaution;
                    case UpdateStatus.Done:
                        return UpdateStateDone;
                    case UpdateStatus.Failed:
                        return UpdateStateFailed;
                    default:
                        return "";
                }
            }
        }

        public string UpdateStateLabelCounter
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }

                switch (UpdateStatusModel.UpdateStatus)
                {
                    case UpdateStatus.Normal:
                        return "";
                    case UpdateStatus.Update:
                        // Shown only during Update; with UpdateNumOfRunning 2 and UpdateTotalNum 3
                        // this reads "2/3".
                        return UpdateStatusModel.UpdateNumOfRunning + "/" +
                               UpdateStatusModel.UpdateTotalNum;
                    case UpdateStatus.Done:
                        return "";
                    case UpdateStatus.Failed:
                        return "";
                    default:
                        return "";
                }
            }
        }

        public string UpdateStateCaution { get; set; }

        public string UpdateStateDone { get; set; }

        public string UpdateStateFailed { get; set; }

        public string UpdateStateButtonExec { get; set; }

        public string UpdateStateLabelExecuting { get; set; }

        public string UpdateStateLabelCompleted { get; set; }

        public string UpdateStateLabelFailed { get; set; }

        public bool IsProgressBarVisible
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return false;
                }

                return (UpdateStatusModel.UpdateStatus == UpdateStatus.Update);
            }
        }

        /// <summary>
        /// Each of the three per-part rows needs IsEnableDetailedUpdate on the model, a present
        /// UpdateStatusModel and that part's need-update flag. The model is read before the null
        /// check on UpdateStatusModel.
        /// </summary>
        public bool IsFwVisible
        {
            get
            {
                if (model.IsEnableDetailedUpdate == false)
                {
                    return false;
                }
                if (UpdateStatusModel == null)
                {
                    return false;
                }

                return UpdateStatusModel.IsMainNeedUpdate;
            }
        }

        public bool IsWiFiFwVisible
        {
            get
            {
                if (model.IsEnableDetailedUpdate == false)
                {
                    return false;
                }

                if (UpdateStatusModel == null)
                {
                    return false;
                }

                return UpdateStatusModel.IsWiFiNeedUpdate;
            }
        }

        public bool IsBootVisible
        {
            get
            {
                if (model.IsEnableDetailedUpdate == false)
                {
                    return false;
                }

                if (UpdateStatusModel == null)
                {
                    return false;
                }

                return UpdateStatusModel.IsBootNeedUpdate;
            }
        }

        /// <summary>
        /// Unlike the progress bar and counter, the caution stays visible after the update ends,
        /// for Done and Failed as well as Update.
        /// </summary>
        public bool IsCautionVisible
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return false;
                }

                return (UpdateStatusModel.UpdateStatus != UpdateStatus.Normal);
            }
        }

        public bool IsCounterVisible
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return false;
                }
                return (UpdateStatusModel.UpdateStatus == UpdateStatus.Update);
            }
        }

        /// <summary>
        /// Reads true only in Normal status with a pending update. It turns false as soon as an
        /// update starts and stays false through Done and Failed.
        /// </summary>
        public bool IsNeedUpdate
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return false;
                }

                //◆◆ for IsNeedUpdate Property ◆◆
                if (UpdateStatusModel.UpdateStatus != UpdateStatus.Normal)
                {
                    return false;
                }

                return UpdateStatusModel.IsNeedUpdate;
            }
        }

        /// <summary>
        /// Only Done forces false; during Update and after Failed the label still follows the
        /// model's IsNeedUpdateLabel, so a failed run keeps the not-latest text.
        /// </summary>
        public bool IsNeedUpdateLabel
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return false;
                }

                //◆◆ for IsNeedUpdate Property ◆◆
                if (UpdateStatusModel.UpdateStatus == UpdateStatus.Done)
                {
                    return false;
                }

                return UpdateStatusModel.IsNeedUpdateLabel;
            }
        }

        /// <summary>
        /// The Before and After version texts for each part are empty unless that part needs
        /// updating; Before reads the device's current version from the instance.
        /// </summary>
        public string StateLabelFWBefore
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }
                if (UpdateStatusModel.IsMainNeedUpdate == false)
                {
                    return "";
                }
                return UpdateStatusModel.MainCurrentVersion;
            }
        }

        public string StateLabelFWAfter
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }
                if (UpdateStatusModel.IsMainNeedUpdate == false)
                {
                    return "";
                }
                // The fully qualified name reaches the type's static MainUpdateFile rather than
                // the UpdateStatusModel property, which shares the name inside this class; the
                // WiFi and boot After labels work the same way.
                return MineRel.UpdateStatusModel.MainUpdateFile.VersionStr;
            }
        }

        public string StateLabelWiFiFWBefore
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }
                if (UpdateStatusModel.IsWiFiNeedUpdate == false)
                {
                    return "";
                }
                return UpdateStatusModel.WiFiCurrentVersion;

            }
        }

        public string StateLabelWiFiFWAfter
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }
                if (UpdateStatusModel.IsWiFiNeedUpdate == false)
                {
                    return "";
                }
                return MineRel.UpdateStatusModel.WiFiUpdateFile.VersionStr;
            }
        }

        public string StateLabelBootBefore
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }

                if (UpdateStatusModel.IsBootNeedUpdate == false)
                {
                    return "";
                }
                return UpdateStatusModel.BootCurrentVersion;
            }
        }

        public string StateLabelBootAfter
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "";
                }
                if (UpdateStatusModel.IsBootNeedUpdate == false)
                {
                    return "";
                }
                return MineRel.UpdateStatusModel.BootUpdateFile.VersionStr;
            }
        }

        public int ProgressBarValue
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return 0;
                }
                return UpdateStatusModel.ProgressValue;
            }
        }

        /// <summary>
        /// Each exec label is empty unless its part needs updating and the status has left Normal.
        /// While the part is Executing, the text alternates between the executing string and empty
        /// as LabelBlinkFlg toggles. Completed and Failed show steady text, and any other exec
        /// status shows nothing.
        /// </summary>
        public string StateLabelBootExec
        {
            get
            {
                if ((UpdateStatusModel == null) ||
                    (UpdateStatusModel.IsBootNeedUpdate == false))
                {
                    return "";
                }
                if (UpdateStatusModel.UpdateStatus == UpdateStatus.Normal)
                {
                    return "";
                }

                if (UpdateStatusModel.UpdateExecStatusBoot == UpdateExecStatus.Executing)
                {
                    if (UpdateStatusModel.LabelBlinkFlg == true)
                    {
                        return UpdateStateLabelExecuting;
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (UpdateStatusModel.UpdateExecStatusBoot == UpdateExecStatus.Completed)
                {
                    return UpdateStateLabelCompleted;
                }
                else if (UpdateStatusModel.UpdateExecStatusBoot == UpdateExecStatus.Failed)
                {
                    return UpdateStateLabelFailed;
                }
                return "";
            }
        }

        public string StateLabelWiFiExec
        {
            get
            {
                if ((UpdateStatusModel == null) ||
                    (UpdateStatusModel.IsWiFiNeedUpdate == false))
                {
                    return "";
                }
                if (UpdateStatusModel.UpdateStatus == UpdateStatus.Normal)
                {
                    return "";
                }

                if (UpdateStatusModel.UpdateExecStatusWiFi == UpdateExecStatus.Executing)
                {
                    if (UpdateStatusModel.LabelBlinkFlg == true)
                    {
                        return UpdateStateLabelExecuting;
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (UpdateStatusModel.UpdateExecStatusWiFi == UpdateExecStatus.Completed)
                {
                    return UpdateStateLabelCompleted;
                }
                else if (UpdateStatusModel.UpdateExecStatusWiFi == UpdateExecStatus.Failed)
                {
                    return UpdateStateLabelFailed;
                }
                return "";
            }
        }

        public string StateLabelFwExec
        {
            get
            {
                if ((UpdateStatusModel == null) ||
                    (UpdateStatusModel.IsMainNeedUpdate == false))
                {
                    return "";
                }
                if (UpdateStatusModel.UpdateStatus == UpdateStatus.Normal)
                {
                    return "";
                }

                if (UpdateStatusModel.UpdateExecStatusMain == UpdateExecStatus.Executing)
                {
                    if (UpdateStatusModel.LabelBlinkFlg == true)
                    {
                        return UpdateStateLabelExecuting;
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (UpdateStatusModel.UpdateExecStatusMain == UpdateExecStatus.Completed)
                {
                    return UpdateStateLabelCompleted;
                }
                else if (UpdateStatusModel.UpdateExecStatusMain == UpdateExecStatus.Failed)
                {
                    return UpdateStateLabelFailed;
                }
                return "";
            }
        }


        /// <summary>
        /// The font weight and foreground values are plain strings that depend only on that part's
        /// exec status: "bold" and "Red" while Executing, and "normal" and "Black" otherwise,
        /// including when UpdateStatusModel is null.
        /// </summary>
        public string StateLabelBootExecFontWeight
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "normal";
                }

                if (UpdateStatusModel.UpdateExecStatusBoot == UpdateExecStatus.Executing)
                {
                    return "bold";
                }
                return "normal";
            }
        }

        public string StateLabelWiFiExecFontWeight
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "normal";
                }

                if (UpdateStatusModel.UpdateExecStatusWiFi == UpdateExecStatus.Executing)
                {
                    return "bold";
                }
                return "normal";
            }
        }
        public string StateLabelFwExecFontWeight
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "normal";
                }

                if (UpdateStatusModel.UpdateExecStatusMain == UpdateExecStatus.Executing)
                {
                    return "bold";
                }
                return "normal";
            }
        }

        public string StateLabelBootExecForeground
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "Black";
                }

                if (UpdateStatusModel.UpdateExecStatusBoot == UpdateExecStatus.Executing)
                {
                    return "Red";
                }
                return "Black";
            }
        }

        public string StateLabelWiFiExecForeground
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "Black";
                }

                if (UpdateStatusModel.UpdateExecStatusWiFi == UpdateExecStatus.Executing)
                {
                    return "Red";
                }
                return "Black";
            }
        }
        public string StateLabelFwExecForeground
        {
            get
            {
                if (UpdateStatusModel == null)
                {
                    return "Black";
                }

                if (UpdateStatusModel.UpdateExecStatusMain == UpdateExecStatus.Executing)
                {
                    return "Red";
                }
                return "Black";
            }
        }

        public string UpdateStateButtonSoftwareVersion { get; set; }

        /// <summary>
        /// Within this class, only ModelEventHandler raises a change notice for this property.
        /// </summary>
        public string SoftwareVersion
        {
            get
            {
                return model.InstallerVersion;
            }
        }

        public bool IsCheckSoftwareVersionButton
        {
            get
            {
                // The version check button is hidden while model.IsSolnera_FlagRetention is set.
                if (model.IsSolnera_FlagRetention)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Opened by OnclickSoftwareVersion when the configured lookup or launch throws.
        /// </summary>
        private string URL_DEFAULT = "https://support.example/toolbox/en/download/index.html";

        /// <summary>
        /// The constructor takes the model's UpdateStatusModel but attaches no handler to it;
        /// UpdateStatusModelHandler is attached only when ModelEventHandler sees an
        /// "UpdateStatusModel" change.
        /// </summary>
        public UpdateStateTabViewModel(ALVERO010Model model,
                                        DialogViewModel dialogViewModel,
                                        ConnectStateModel connectStateModel)
                    : base(TabType.Update, model)
        {
            // viewmodel members assignment
            UpdateStatusModel = model.UpdateStatusModel;
            DialogViewModel = dialogViewModel;
            this.ConnectStateModel = connectStateModel;

            // add for language xaml
            this.LabelDictionary = new Dictionary<string, Action<string>>()
            {
                {"UpdateStateConnectingALVERO010", (string s) => this.UpdateStateConnectingALVERO010 = s },
                {"UpdateStateLabelSoftwareVersion", (string s) => this.UpdateStateLabelSoftwareVersion = s },
                {"UpdateStateInformation", (string s) => this.UpdateStateInformation = s },
                {"UpdateStateLabelLatest", (string s) => this.UpdateStateLabelLatest = s },
                {"UpdateStateLabelNotLatest", (string s) => this.UpdateStateLabelNotLatest = s },
                {"UpdateStateLabelFirmware", (string s) => this.UpdateStateLabelFirmware = s },
                {"UpdateStateLabelWiFiFirmware", (string s) => this.UpdateStateLabelWiFiFirmware = s },
                {"UpdateStateLabelBootLoader", (string s) => this.UpdateStateLabelBootLoader = s },
                {"UpdateStateCaution", (string s) => this.UpdateStateCaution = s },
                {"UpdateStateDone", (string s) => this.UpdateStateDone = s },
                {"UpdateStateFailed", (string s) => this.UpdateStateFailed = s },
                {"UpdateStateButtonExec", (string s) => this.UpdateStateButtonExec = s },
                {"UpdateStateLabelExecuting", (string s) => this.UpdateStateLabelExecuting = s },
                {"UpdateStateLabelCompleted", (string s) => this.UpdateStateLabelCompleted = s },
                {"UpdateStateLabelFailed", (string s) => this.UpdateStateLabelFailed = s },
                {"UpdateStateButtonSoftwareVersion", (string s) => this.UpdateStateButtonSoftwareVersion = s }
            };

            // Runs last, once every setter is in LabelDictionary, to bind the labels and refresh
            // the computed labels built from them; each key matches the name of the property its
            // setter writes.
            this.ReflectViewModelLabel();
        }

        /// <summary>
        /// Handler to receive Status change of UpdateStatusModel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateStatusModelHandler(object sender, PropertyChangedEventArgs e)
        {
            // Maps each model property name to the view properties computed from it. Names not
            // listed raise nothing, so a model property newly read by a getter must be added here.
            switch (e.PropertyName)
            {
                case "IsNeedUpdate":
                    OnPropertyChanged("IsNeedUpdate");
                    break;
                case "IsNeedUpdateLabel":
                    OnPropertyChanged("UpdateStateLabelUpdateState");
                    OnPropertyChanged("UpdateStateLabelStatus");
                    break;
                case "IsMainNeedUpdate":
                    OnPropertyChanged("IsFwVisible");
                    OnPropertyChanged("StateLabelFWBefore");
                    OnPropertyChanged("StateLabelFWAfter");
                    break;
                case "IsBootNeedUpdate":
                    OnPropertyChanged("IsBootVisible");
                    OnPropertyChanged("StateLabelBootBefore");
                    OnPropertyChanged("StateLabelBootAfter");
                    break;
                case "IsWiFiNeedUpdate":
                    OnPropertyChanged("IsWiFiFwVisible");
                    OnPropertyChanged("StateLabelWiFiFWBefore");
                    OnPropertyChanged("StateLabelWiFiFWAfter");
                    break;
                case "ProgressValue":
                    OnPropertyChanged("ProgressBarValue");
                    break;
                case "UpdateStatus":
                    OnPropertyChanged("IsCautionVisible");
                    OnPropertyChanged("IsProgressBarVisible");
                    OnPropertyChanged("UpdateStateLabelStatus");
                    OnPropertyChanged("IsCounterVisible");
                    OnPropertyChanged("UpdateStateLabelCounter");
                    // The exec labels, version texts and visibilities all test UpdateStatus or
                    // depend on it, so a status change raises the full set.
                    OnPropertyChanged_VersionUpVisible();
                    break;
                case "UpdateNumOfRunning":
                    OnPropertyChanged("UpdateStateLabelCounter");
                    break;
                case "UpdateExecStatusBoot":
                    OnPropertyChanged("StateLabelBootExec");
                    OnPropertyChanged("StateLabelBootExecFontWeight");
                    OnPropertyChanged("StateLabelBootExecForeground");
                    break;
                case "UpdateExecStatusWiFi":
                    OnPropertyChanged("StateLabelWiFiExec");
                    OnPropertyChanged("StateLabelWiFiExecFontWeight");
                    OnPropertyChanged("StateLabelWiFiExecForeground");
                    break;
                case "UpdateExecStatusMain":
                    OnPropertyChanged("StateLabelFwExec");
                    OnPropertyChanged("StateLabelFwExecFontWeight");
                    OnPropertyChanged("StateLabelFwExecForeground");
                    break;
                // Each toggle re-raises all three exec labels; only those whose part is Executing
                // change text, and that alternation is what blinks.
                case "LabelBlinkFlg":
                    OnPropertyChanged("StateLabelBootExec");
                    OnPropertyChanged("StateLabelWiFiExec");
                    OnPropertyChanged("StateLabelFwExec");
                    break;
                default:
                    //ダミー
                    break;
            }
        }

        /// <summary>
        /// PropertyChanged を発生させる関数
        /// バージョンアップに関係するプロパティ用
        /// </summary>
        private void OnPropertyChanged_VersionUpVisible()
        {
            OnPropertyChanged("IsNeedUpdate");
            OnPropertyChanged("IsBootVisible");
            OnPropertyChanged("IsFwVisible");
            OnPropertyChanged("IsWiFiFwVisible");
            OnPropertyChanged("StateLabelFWBefore");
            OnPropertyChanged("StateLabelFWAfter");
            OnPropertyChanged("StateLabelBootBefore");
            OnPropertyChanged("StateLabelBootAfter");
            OnPropertyChanged("StateLabelWiFiFWBefore");
            OnPropertyChanged("StateLabelWiFiFWAfter");
            OnPropertyChanged("UpdateStateLabelUpdateState");
            OnPropertyChanged("StateLabelFwExec");
            OnPropertyChanged("StateLabelFwExecFontWeight");
            OnPropertyChanged("StateLabelFwExecForeground");
            OnPropertyChanged("StateLabelWiFiExec");
            OnPropertyChanged("StateLabelWiFiExecFontWeight");
            OnPropertyChanged("StateLabelWiFiExecForeground");
            OnPropertyChanged("StateLabelBootExec");
            OnPropertyChanged("StateLabelBootExecFontWeight");
            OnPropertyChanged("StateLabelBootExecForeground");

        }

        /// <summary>
        /// Start receives a callback with the overall result, and the steps inside the delegate run
        /// when Start invokes it.
        /// </summary>
        public void UpdateStart()
        {
            ALVEROLogManager.WriteLogInfo("UpdateTab;  Start update");
            this.UpdateStatusModel.Start(
                delegate(bool isSuccess) {
                    if (isSuccess == true)
                    {
                        // IsConnect1stBoot is tested first, so it wins when both flags are set;
                        // drive-recorder-to-interface mode uses RebootEx(1), and other cases call
                        // E2promReset and reread the main firmware version instead of rebooting.
                        if (model.IsConnect1stBoot == true)
                        {
                            model.Reboot();
                        }
                        else if (model.IsMode_DriveRecorderToInterface == true)
                        {
                            model.RebootEx(1);
                        }
                        else
                        {
                            model.E2promReset();
                            this.UpdateStatusModel.Confirmation_MainCurrentVersion();
                        }
                        
                        this.DialogViewModel.OpenDialog("UpdateResult_Success");
                    }
                    else
                    {
                        // A failed run opens the restart-failed dialog when the model reports
                        // IsFailedToRebootAfterFwUpdate and otherwise the general failure dialog.
                        // It then disconnects, passing a caller name built by reflection from the
                        // type's full name, a dot and the method name.
                        if (model.UpdateStatusModel.IsFailedToRebootAfterFwUpdate)
                        {
                            this.DialogViewModel.OpenDialog("UpdateResult_Restart_Failed");
                        }
                        else
                        {
                            this.DialogViewModel.OpenDialog("UpdateResult_Failed");
                        }
                        model.Disconnect(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName + "." + System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                    // Runs for both outcomes: it queues a switch to the Home tab and sets all
                    // three exec statuses back to None, so the exec labels read empty, normal
                    // weight and black afterwards.
                    TaskManager.PushSyncExecTaskQueue(SyncExecTaskName.CHANGE_TAB, TabType.Home);
                    UpdateStatusModel.UpdateExecStatusBoot = UpdateExecStatus.None;
                    UpdateStatusModel.UpdateExecStatusMain = UpdateExecStatus.None;
                    UpdateStatusModel.UpdateExecStatusWiFi = UpdateExecStatus.None;

                    //◆◆ for connect prominent ◆◆
                    ConnectStateModel.IsVer_comb_jud = false;
                    // Both version combination flags are cleared first. They are set again only
                    // when Version_Combination_Table returns true, and then IsVer_comb_jud takes
                    // the result of Version_Comparison and the judgement becomes visible.
                    ConnectStateModel.IsVer_comb_jud_Visible = false;
                    if (ConnectStateModel.Version_Combination_Table() == true)
                    {
                        ConnectStateModel.IsVer_comb_jud = ConnectStateModel.Version_Comparison();
                        ConnectStateModel.IsVer_comb_jud_Visible = true;
                    }
                });
        }

        public void OnclickSoftwareVersion()
        {
            try
            {
                // The key is "URL_" followed by RegManager.Language, so a Language of en reads the
                // app setting URL_en. Any exception from the lookup or launch opens the default
                // page instead; an exception from that second launch is not caught.
                System.Diagnostics.Process.Start(System.Configuration.ConfigurationManager.AppSettings["URL_" + RegManager.Language]);
            }
            catch
            {
                System.Diagnostics.Process.Start(URL_DEFAULT);
            }
        }

        /// <summary>
        /// ListenerPropertyChanged attach the function
        /// Attach status change hander for UpdateStateModel property
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Only "UpdateStatusModel" changes are handled, and sender must be an ALVERO010Model.
            // A null new value keeps the current instance and its subscription.
            switch (e.PropertyName)
            {
                case "UpdateStatusModel":
                    ALVERO010Model m = (ALVERO010Model)sender;
                    if (m.UpdateStatusModel != null)
                    {
                        if (this.UpdateStatusModel != null)
                        {
                            // Detaching from the old instance before attaching to the new one
                            // keeps a single subscription, so each model change is handled once
                            // and a replaced instance no longer drives this view.
                            this.UpdateStatusModel.PropertyChanged -= new PropertyChangedEventHandler(UpdateStatusModelHandler);
                        }
                        this.UpdateStatusModel = m.UpdateStatusModel;
                        this.UpdateStatusModel.PropertyChanged += new PropertyChangedEventHandler(UpdateStatusModelHandler);
                        // Every computed value that reads UpdateStatusModel, plus TargetSerialNo
                        // and SoftwareVersion, is raised, because all of them may differ on the
                        // new instance.
                        OnPropertyChanged("IsNeedUpdate");
                        OnPropertyChanged("IsFwVisible");
                        OnPropertyChanged("IsBootVisible");
                        OnPropertyChanged("IsWiFiFwVisible");
                        OnPropertyChanged("StateLabelFWBefore");
                        OnPropertyChanged("StateLabelFWAfter");
                        OnPropertyChanged("StateLabelBootBefore");
                        OnPropertyChanged("StateLabelBootAfter");
                        OnPropertyChanged("StateLabelWiFiFWBefore");
                        OnPropertyChanged("StateLabelWiFiFWAfter");
                        OnPropertyChanged("ProgressBarValue");
                        OnPropertyChanged("IsProgressBarVisible");
                        OnPropertyChanged("IsCautionVisible");
                        OnPropertyChanged("UpdateStateLabelUpdateState");
                        OnPropertyChanged("TargetSerialNo");
                        OnPropertyChanged("IsCounterVisible");
                        OnPropertyChanged("UpdateStateLabelCounter");
                        OnPropertyChanged("SoftwareVersion");
                    }
                    break;
            }
        }

        /// <summary>
        /// Refresh by Language
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            // The computed labels whose text comes from localized strings are raised after
            // binding, since their names are not in LabelDictionary; UpdateStateLabelCounter uses
            // no localized text and is left out.
            LabelManager.BindLanguageViewModel(this);
            OnPropertyChanged("UpdateStateLabelUpdateState");
            OnPropertyChanged("UpdateStateLabelStatus");
            OnPropertyChanged("StateLabelFwExec");
            OnPropertyChanged("StateLabelWiFiExec");
            OnPropertyChanged("StateLabelBootExec");
        }

    }
}
