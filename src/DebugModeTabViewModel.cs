/*
 * Exposes a debug tab whose bool properties mostly forward checkbox states straight to the
 * ALVERO010 model of the ToolBoxModel, so they hold no state of their own except the downgrade
 * flag. When the tab is selected, OnSelectedDebugTab reloads the update file info and rebuilds
 * three version lists, each headed by "none". While downgrade mode is on,
 * OnChanged_SlectFirmVersion maps the selected positions back onto the update model's chosen
 * files. The RTC and EEPROM actions check or parse input, call the device model, and report the
 * outcome through DialogViewModel dialogs chosen by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace MineRel
{
    public class DebugModeTabViewModel : TabViewModelBase
    {
        #region
        /* Members */
        private bool _IsEnableDowngradeCheckBoxIsChecked { get; set; }

        #endregion //Members

        #region
        /* Properties */
        public string DebugModeCheckboxIsEnable5GHz { get; set; }
        public string DebugModeLabelIsEnable5GHz { get; set; }

        public string DebugModeCheckboxIsEnableDowngrade { get; set; }

        public string DebugModeCheckboxIsEnableWiFiPTPSetting { get; set; }
        public string DebugModeLabelIsEnableWiFiPTPSetting { get; set; }

        public string DebugModeCheckboxIsEnableDetailedUpdate { get; set; }
        public string DebugModeLabelIsEnableDetailedUpdate { get; set; }
        public string DebugModeLabelRTC { get; set; }
        public string DebugModeButtonReadRTC { get; set; }
        public string DebugModeButtonWriteRTC { get; set; }

        public string DebugModeLabelChangeEEPROM { get; set; }
        public string DebugModeLabelChangeEEPROMAddress { get; set; }
        public string DebugModeLabelChangeEEPROMValue { get; set; }
        public string DebugModeButtonChangeEEPROM { get; set; }

        public string DebugModeCheckboxAddPTPChannel { get; set; }
        public string DebugModeLabelAddPTPChannel { get; set; }

        public string DebugModeCheckboxIsVisibleSDCardTab { get; set; }
        public string DebugModeLabelIsVisibleSDCardTab { get; set; }

        public string DebugModeCheckboxIsVisibleGSensorTab { get; set; }
        public string DebugModeLabelIsVisibleGSensorTab { get; set; }

        public string DebugModeButtonClose { get; set; }

        public string DebugModeCheckboxIsVisibleWiFiPower { get; set; }
        public string DebugModeLabelIsVisibleWiFiPower { get; set; }

        public string DebugModeLabeVerCombiEncrypt { get; set; }
        public string DebugModeLabeVerCombiEncryptExplanation { get; set; }
        public string DebugModeButtonVerCombiEncryptCreate { get; set; }


        /// <summary>
        /// Unlike the other checkbox properties, this one keeps its own backing value instead of
        /// reading the model, so its getter reports what was last set here rather than
        /// IsEnableForceUpdate.
        /// </summary>
        public bool IsEnableDowngradeCheckBoxIsChecked
        {
            get
            {
                return this._IsEnableDowngradeCheckBoxIsChecked;
            }
            set
            {
                // A repeated false is ignored; a repeated true runs again, so ForceUpdateCheck
                // re-applies the forced files to the UpdateStatusModel of a new connection.
                if (value != this._IsEnableDowngradeCheckBoxIsChecked || value)
                {
                    // The field is set before OnChanged_SlectFirmVersion runs because that method
                    // returns at once unless this property already reads true.
                    this._IsEnableDowngradeCheckBoxIsChecked = value;
                    (this.model as ToolBoxModel).ALVERO010.UpdateStatusModel.IsEnableForceUpdate = value;
                    // When on, the versions chosen in the three combos are pushed into the update
                    // model; when off, the file info is read again and refreshed without applying
                    // the combo selections.
                    if (value)
                    {
                        this.OnChanged_SlectFirmVersion();
                    }
                    else
                    {
                        (this.model as ToolBoxModel).ALVERO010.UpdateStatusModel.GetUpdateFileInfo();
                        (this.model as ToolBoxModel).ALVERO010.UpdateStatusModel.RefleshUpdateFileInfo();
                    }
                    this.OnPropertyChanged("IsEnableDowngradeCheckBoxIsChecked");
                }
            }
        }

        /// <summary>
        /// Pass-through to the model; the notification fires only when set through here, so
        /// OnSelectedDebugTab raises it again to make the binding re-read values changed elsewhere.
        /// </summary>
        public bool IsEnable5GHzCheckBoxIsChecked
        {
            get { return (this.model as ToolBoxModel).ALVERO010.IsEnable5GHz; }
            set { (this.model as ToolBoxModel).ALVERO010.IsEnable5GHz = value; OnPropertyChanged("IsEnable5GHzCheckBoxIsChecked"); }
        }

        /// <summary>
        /// This pass-through also refreshes when the model itself changes, through the handler
        /// subscribed in the constructor.
        /// </summary>
        public bool IsEnableAll24GChannelCheckBoxIsChecked
        {
            get { return (this.model as ToolBoxModel).ALVERO010.IsEnableAllWiFiCannnel24G; }
            set { (this.model as ToolBoxModel).ALVERO010.IsEnableAllWiFiCannnel24G = value; OnPropertyChanged("IsEnableAll24GChannelCheckBoxIsChecked"); }
        }

        public bool IsEnableWiFiPTPSettingCheckBoxIsChecked
        {
            get { return (this.model as ToolBoxModel).ALVERO010.IsEnableChangeWiFiPTPSetting; }
            set { (this.model as ToolBoxModel).ALVERO010.IsEnableChangeWiFiPTPSetting = value; OnPropertyChanged("IsEnableWiFiPTPSettingCheckBoxIsChecked"); }
        }

        public bool IsEnableDetailedUpdateCheckBoxIsChecked
        {
            get { return (this.model as ToolBoxModel).ALVERO010.IsEnableDetailedUpdate; }
            set { (this.model as ToolBoxModel).ALVERO010.IsEnableDetailedUpdate = value; OnPropertyChanged("IsEnableDetailedUpdateCheckBoxIsChecked"); }
        }
        /// <summary>
        /// Unlike its neighbours, this reads and writes ConnectState instead of ALVERO010.
        /// </summary>
        public bool IsVisibleWiFiPowerIsChecked
        {
            get { return (this.model as ToolBoxModel).ConnectState.IsVisibleWiFiPower; }
            set { (this.model as ToolBoxModel).ConnectState.IsVisibleWiFiPower = value; OnPropertyChanged("IsVisibleWiFiPowerIsChecked"); }
        }


        /// <summary>
        /// Rebuilt by OnSelectedDebugTab with "none" at position 0 and the file versions after it,
        /// so combo position k names the file at k-1 in the matching update file list.
        /// </summary>
        public List<string> DebugModeItemSourceFirm { get; set; }
        public List<string> DebugModeItemSourceBoot { get; set; }
        public List<string> DebugModeItemSourceWiFi { get; set; }
        /// <summary>
        /// Plain auto-properties with no notification; OnChanged_SlectFirmVersion reads them only
        /// when called, so the view must set them before invoking it.
        /// </summary>
        public int DebugModeSelectedIndexFirm { get; set; }
        public int DebugModeSelectedIndexBoot { get; set; }
        public int DebugModeSelectedIndexWiFi { get; set; }

        /// <summary>
        /// Hex text typed by the user, parsed only when ExecWriteEEPROM runs.
        /// </summary>
        public string DebugModeWriteEEPROMAddress { get; set; }
        public string DebugModeWriteEEPROMValue { get; set; }

        public DialogViewModel DialogViewModel { get; set; }

        #endregion //Properties

        #region
        /* Constructor */
        public DebugModeTabViewModel(ToolBoxModel model,DialogViewModel dialogViewModel)
            : base(TabType.Debug, model)
        {
            this.DialogViewModel = dialogViewModel;

            // Each key is a label id and each action stores the localized text in the property of
            // the same name; the dictionary is filled before ReflectViewModelLabel runs at the end
            // of the constructor.
            this.LabelDictionary = new Dictionary<string, Action<string>>()
            {
                {"DebugModeCheckboxIsEnable5GHz", new Action<string>((s)=>{DebugModeCheckboxIsEnable5GHz = s;})},
                {"DebugModeLabelIsEnable5GHz", new Action<string>((s)=>{DebugModeLabelIsEnable5GHz = s;})},
            
                { "DebugModeCheckboxIsEnableDowngrade" , new Action<string>((s)=>{DebugModeCheckboxIsEnableDowngrade = s;})},

                {"DebugModeCheckboxIsEnableWiFiPTPSetting", new Action<string>((s) => { DebugModeCheckboxIsEnableWiFiPTPSetting = s; }) },
                {"DebugModeLabelIsEnableWiFiPTPSetting", new Action<string>((s) => { DebugModeLabelIsEnableWiFiPTPSetting = s; }) },
                 
                {"DebugModeCheckboxIsEnableDetailedUpdate", new Action<string>((s)=>{DebugModeCheckboxIsEnableDetailedUpdate= s;})},
                {"DebugModeLabelIsEnableDetailedUpdate", new Action<string>((s)=>{DebugModeLabelIsEnableDetailedUpdate= s;})},
            
                {"DebugModeLabelRTC", new Action<string>((s)=>{DebugModeLabelRTC = s;})},
                {"DebugModeButtonReadRTC", new Action<string>((s)=>{DebugModeButtonReadRTC = s;})},
                {"DebugModeButtonWriteRTC", new Action<string>((s)=>{DebugModeButtonWriteRTC = s;})},

                {"DebugModeLabelChangeEEPROM", new Action<string>((s)=>{DebugModeLabelChangeEEPROM = s;})},
                {"DebugModeLabelChangeEEPROMAddress", new Action<string>((s)=>{DebugModeLabelChangeEEPROMAddress = s;})},
                {"DebugModeLabelChangeEEPROMValue", new Action<string>((s)=>{DebugModeLabelChangeEEPROMValue = s;})},
                {"DebugModeButtonChangeEEPROM", new Action<string>((s)=>{DebugModeButtonChangeEEPROM = s;})},

                {"DebugModeCheckboxAddPTPChannel" , new Action<string>((s)=>{DebugModeCheckboxAddPTPChannel = s;})},
                {"DebugModeLabelAddPTPChannel" , new Action<string>((s)=>{DebugModeLabelAddPTPChannel = s;})},

                {"DebugModeCheckboxIsVisibleSDCardTab", new Action<string>((s)=>{DebugModeCheckboxIsVisibleSDCardTab= s;})},
                {"DebugModeLabelIsVisibleSDCardTab", new Action<string>((s)=>{DebugModeLabelIsVisibleSDCardTab= s;})},

                {"DebugModeCheckboxIsVisibleGSensorTab", new Action<string>((s)=>{DebugModeCheckboxIsVisibleGSensorTab= s;})},
                {"DebugModeLabelIsVisibleGSensorTab", new Action<string>((s)=>{DebugModeLabelIsVisibleGSensorTab= s;})},

                {"DebugModeButtonClose", new Action<string>((s)=>{DebugModeButtonClose= s;})},

                {"DebugModeCheckboxIsVisibleWiFiPower", new Action<string>((s)=>{DebugModeCheckboxIsVisibleWiFiPower = s;})},
                {"DebugModeLabelIsVisibleWiFiPower", new Action<string>((s)=>{DebugModeLabelIsVisibleWiFiPower = s;})},

                {"DebugModeLabeVerCombiEncrypt", new Action<string>((s)=>{DebugModeLabeVerCombiEncrypt = s;})},
                {"DebugModeLabeVerCombiEncryptExplanation", new Action<string>((s)=>{DebugModeLabeVerCombiEncryptExplanation = s;})},
                {"DebugModeButtonVerCombiEncryptCreate", new Action<string>((s)=>{DebugModeButtonVerCombiEncryptCreate= s;})},
            };


            // The wrapper properties only notify when set through this class; this subscription
            // lets the 2.4 GHz channel checkbox follow changes made on the model directly.
            model.ALVERO010.PropertyChanged += OnPropertyChanged_IsEnableAllWiFiChannel24G;

            this.ReflectViewModelLabel();
        }
        private void OnPropertyChanged_IsEnableAllWiFiChannel24G(object s, PropertyChangedEventArgs e)
        {
            // The compared name keeps the model's spelling "Cannnel"; it must match the model
            // property name exactly or the checkbox stops refreshing.
            if (e.PropertyName.Equals("IsEnableAllWiFiCannnel24G"))
            {
                OnPropertyChanged("IsEnableAll24GChannelCheckBoxIsChecked");
            }

        }

        /// <summary>
        /// Returns the model's WriteBack result unchanged and shows no dialog, unlike
        /// ExecWriteEEPROM.
        /// </summary>
        public bool OnClick_WriteEEPROMButton()
        {
            return (this.model as ToolBoxModel).ALVERO010.WriteBack();            
        }

        /// <summary>
        /// True only while the device state is CONNECTED; with no setter or notification of its
        /// own, OnSelectedDebugTab raises the change so the binding re-evaluates it.
        /// </summary>
        public bool IsEnable5GHzCheckBox
        {
            get
            {
                return ((this.model as ToolBoxModel).ALVERO010.State == ALVERO010Model.STATE.CONNECTED);
            }
        }

        public void OnSelectedDebugTab()
        {
            ToolBoxModel _model = this.model as ToolBoxModel;

            // With no update model there is nothing to list, so the previous item sources stay as
            // they are and the 5 GHz notifications below are skipped too.
            if (_model.ALVERO010.UpdateStatusModel == null)
            {
                return;
            }

            #region バージョン降格モードチェックボックス
            // The file info is read and refreshed before the lists are taken, so they show the
            // current set of update files.
            _model.ALVERO010.UpdateStatusModel.GetUpdateFileInfo();
            _model.ALVERO010.UpdateStatusModel.RefleshUpdateFileInfo();

            List<UpdateFile> _MainFiles = UpdateStatusModel.MainUpdateFiles;
            // A new list is built each time and announced below; these are plain auto-properties,
            // so the view sees the change only through those notifications.
            DebugModeItemSourceFirm = new List<string>();
            DebugModeItemSourceFirm.Add("none");

            // A null file list leaves just "none", so that combo offers no version to pick.
            if (_MainFiles != null)
            {
                for (int i = 0; i < _MainFiles.Count; i++)
                {
                    DebugModeItemSourceFirm.Add(_MainFiles[i].VersionStr);
                }
            }



            List<UpdateFile> _BootFiles = UpdateStatusModel.BootUpdateFiles;
            DebugModeItemSourceBoot = new List<string>();
            DebugModeItemSourceBoot.Add("none");

            if (_BootFiles != null)
            {
                for (int i = 0; i < _BootFiles.Count; i++)
                {
                    DebugModeItemSourceBoot.Add(_BootFiles[i].VersionStr);
                }
            }


            List<UpdateFile> _WiFiFiles = UpdateStatusModel.WiFiUpdateFiles;
            DebugModeItemSourceWiFi = new List<string>();
            DebugModeItemSourceWiFi.Add("none");

            if (_WiFiFiles != null)
            {
                for (int i = 0; i < _WiFiFiles.Count; i++)
                {
                    DebugModeItemSourceWiFi.Add(_WiFiFiles[i].VersionStr);
                }

            }

            OnPropertyChanged("DebugModeItemSourceFirm");
            OnPropertyChanged("DebugModeItemSourceBoot");
            OnPropertyChanged("DebugModeItemSourceWiFi");

            this.OnPropertyChanged("IsEnable5GHzCheckBox");
            this.OnPropertyChanged("IsEnable5GHzCheckBoxIsChecked");

            #endregion

        }

        /// <summary>
        /// Maps each combo position to a file: 0 selects nothing, a position past the end of the
        /// list also selects nothing, and any other position k takes element k-1, matching the
        /// "none" offset in the item sources. For example, with versions shown as none, 1.2, 1.1,
        /// position 2 picks the file for 1.1. A null list leaves that file choice untouched.
        /// </summary>
        public void OnChanged_SlectFirmVersion()
        {
            // Without downgrade mode the combo selections are ignored; the downgrade setter calls
            // this method again once the checkbox turns on.
            if (!this.IsEnableDowngradeCheckBoxIsChecked)
            {
                return;
            }

            #region ファームウェアアップデートファイルの選択

            List<UpdateFile> _MainFiles = UpdateStatusModel.MainUpdateFiles;
            if (_MainFiles != null)
            {

                if (this.DebugModeSelectedIndexFirm == 0)
                {
                    UpdateStatusModel.MainUpdateFile = null;
                }
                else if (_MainFiles.Count < this.DebugModeSelectedIndexFirm)
                {
                    UpdateStatusModel.MainUpdateFile = null;

                }
                else
                {
                    UpdateStatusModel.MainUpdateFile = _MainFiles[this.DebugModeSelectedIndexFirm - 1];
                }
            }

            List<UpdateFile> _BootFiles = UpdateStatusModel.BootUpdateFiles;
            if (_BootFiles != null)
            {

                if (this.DebugModeSelectedIndexBoot == 0)
                {
                    UpdateStatusModel.BootUpdateFile = null;
                }
                else if (_BootFiles.Count < this.DebugModeSelectedIndexBoot)
                {
                    UpdateStatusModel.BootUpdateFile = null;

                }
                else
                {
                    UpdateStatusModel.BootUpdateFile = _BootFiles[this.DebugModeSelectedIndexBoot - 1];

                }
            }

            List<UpdateFile> _WiFiFiles = UpdateStatusModel.WiFiUpdateFiles;
            if (_WiFiFiles != null)
            {
                if (this.DebugModeSelectedIndexWiFi == 0)
                {
                    UpdateStatusModel.WiFiUpdateFile = null;
                }
                else if (_WiFiFiles.Count < this.DebugModeSelectedIndexWiFi)
                {
                    UpdateStatusModel.WiFiUpdateFile = null;

                }
                else
                {
                    UpdateStatusModel.WiFiUpdateFile = _WiFiFiles[this.DebugModeSelectedIndexWiFi - 1];
                }
            }

            (this.model as ToolBoxModel).ALVERO010.UpdateStatusModel.RefleshUpdateFileInfo();

            #endregion
        }

        /// <summary>
        /// Applies the current language's labels through LabelManager; the constructor calls this
        /// once after filling LabelDictionary.
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);


        }

        public bool IsVisibleSDCardTabIsChecked
        {
            get { return (this.model as ToolBoxModel).ALVERO010.IsVisibleSDCardTab; }
            set { (this.model as ToolBoxModel).ALVERO010.IsVisibleSDCardTab = value; OnPropertyChanged("IsVisibleSDCardTabIsChecked"); }
        }

        public bool IsVisibleGSensorTabIsChecked
        {
            get { return (this.model as ToolBoxModel).ALVERO010.IsVisibleGSensorTab; }
            set { (this.model as ToolBoxModel).ALVERO010.IsVisibleGSensorTab = value; OnPropertyChanged("IsVisibleGSensorTabIsChecked"); }
        }

        public void ExecReadRTC()
        {
            // An idle device is reported as a read failure without asking the device for its
            // clock.
            if ((this.model as ToolBoxModel).ALVERO010.State == ALVERO010Model.STATE.IDLE)
            {
                this.DialogViewModel.OpenDialog("GetRTCResult_Failed");
                return;
            }
            string RTC = (this.model as ToolBoxModel).ALVERO010.GetDeviceRTC();
            // An empty string from GetDeviceRTC counts as a failed read; any other text is passed
            // as the argument of the success dialog, titled with the ToolBoxWindowTitle label.
            if (RTC.Equals(""))
            {

                this.DialogViewModel.OpenDialog("GetRTCResult_Failed");

            }
            else
            {
                this.DialogViewModel.OpenDialog(LabelManager.GetLabel("ToolBoxWindowTitle") , "GetRTCResult_Success",new string[]{RTC} );
            }
        }

        /// <summary>
        /// Same IDLE guard as ExecReadRTC; SetDeviceRTC takes no value from this view model, and
        /// its bool result picks the success or failure dialog.
        /// </summary>
        public void ExecWriteRTC()
        {
            if ((this.model as ToolBoxModel).ALVERO010.State == ALVERO010Model.STATE.IDLE)
            {
                this.DialogViewModel.OpenDialog("SetRTCResult_Failed");
                return;
            }
            bool ret = (this.model as ToolBoxModel).ALVERO010.SetDeviceRTC();
            if (ret)
            {
                this.DialogViewModel.OpenDialog("SetRTCResult_Success");
            }
            else
            {
                this.DialogViewModel.OpenDialog("SetRTCResult_Failed");

            }


        }


        /// <summary>
        /// Validates both inputs before anything reaches the device: the address must parse as hex
        /// into a uint, and the value must be a non-empty hex string of even length, read two
        /// characters per byte. For example, address "1F" and value "0A1B" give address 31 and the
        /// bytes 0x0A, 0x1B. Any parse failure shows WriteEEPROM_Validate and no device write is
        /// attempted.
        /// </summary>
        public void ExecWriteEEPROM()
        {
            bool writable = false;

            uint address = 0;
            if(uint.TryParse(this.DebugModeWriteEEPROMAddress , System.Globalization.NumberStyles.HexNumber , null , out address ))
            { 
                // The check Length % 2 != 1 rejects odd lengths, so every byte has exactly two hex
                // digits.
                if (this.DebugModeWriteEEPROMValue != null && this.DebugModeWriteEEPROMValue.Length > 0 && this.DebugModeWriteEEPROMValue.Length % 2 != 1)
                {
                    bool bValid = true;
                    byte[] _value = new byte[DebugModeWriteEEPROMValue.Length/2];
                    int j = 0;
                    for (int i = 0; i < DebugModeWriteEEPROMValue.Length; i += 2)
                    {
                        uint b = 0;
                        // Two hex digits are at most FF, so the cast to byte keeps every bit.
                        if(uint.TryParse(DebugModeWriteEEPROMValue.Substring(i, 2), System.Globalization.NumberStyles.HexNumber, null, out b))
                        {
                            _value[j] = (byte)b;
                            j++;
                        }
                        else
                        {
                            // One bad pair stops the loop and discards the whole value.
                            bValid = false;
                            break;
                        }

                    }
                    // The address and bytes are stored on the model first, because
                    // DebugWriteEEPROM is called with no arguments and only after this.
                    if (bValid)
                    {
                        (this.model as ToolBoxModel).ALVERO010.EEPROMDebugWriteAddress = address;
                        (this.model as ToolBoxModel).ALVERO010.EEPROMDebugWriteValue = _value;
                        writable = true;
                    }
                }
            }


            if(writable)
            {
                if ( (this.model as ToolBoxModel).ALVERO010.DebugWriteEEPROM())
                {
                    this.DialogViewModel.OpenDialog("WriteEEPROM_Success");
                }
                else
                {
                    this.DialogViewModel.OpenDialog("WriteEEPROM_Failed");
                }
            }
            else
            {
                this.DialogViewModel.OpenDialog("WriteEEPROM_Validate");
            }
            
        }
        #endregion //Constructor
    }
}
