/*
 * Loads UI label text from UTF-8 XML language definition files and serves it by key to view models
 * and other callers. The XmlRoot property deserializes a LabelsRoot on first read, trying the path
 * from RegManager.GetLanguagePath and then RegManager.GetLanguagePathDefault. It caches the result
 * until ReloadLanuage clears it, and GetLabel and BindLanguageViewModel search the cached item
 * list by name. The dynamic list methods scan a Language folder beside the executing assembly and
 * keep only files whose item names and type tags all match the static LabelAttributes table. The
 * sorted surviving paths are stored in Language_AllFilePath, which the label and timestamp lists
 * then read by the same index. LanguageNameList and LanguageLabelList instead take language names
 * and their labels from the application settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Xml.Xsl;
using System.Reflection;
using System.Configuration;

namespace MineRel
{
    /// <summary>
    /// 言語タグ用クラス
    /// </summary>
    public class LabelManager
    {
        /// <summary>
        /// プロパティとリソースとのマッピング
        /// </summary>
        private static Dictionary<string, string> LabelAttributes = new Dictionary<string, string>
        {
            {"ToolBoxWindowTitle",   "Window"},
            {"ToolBoxLanguageLabel", "TextBlock"},
            {"ToolBoxStatusInitializeLabel",                    "TextBlock"},
            {"ToolBoxStatusIdleLabel",                          "TextBlock"},
            {"ToolBoxStatusTryingToConnectLabel",               "TextBlock"},
            {"ToolBoxStatusCommunicableLabel",                  "TextBlock"},
            {"ToolBoxStatusTryingToCommunicateLabel",           "TextBlock"},
            {"ToolBoxStatusCommunicatingLabel",                 "TextBlock"},
            {"ToolBoxStatusDetectingLabel",                     "TextBlock"},
            {"ToolBoxStatusNotOperableLabel",                   "TextBlock"},
            {"ToolBoxStatusOtherAppCommunicatingLabel",         "TextBlock"},
            {"ToolBoxStatusExitLabel",                          "TextBlock"},
            {"ToolBoxWindowTitleUpperFactoryMode",  "Window"},
            {"ToolBoxWindowTitleUnderFactoryMode",  "Window"},

            {"AccessPointListWindowTitle",       "Window"},
            {"AccessPointListNow",               "TextBlock"},
            {"AccessPointListCancel",            "Button"},
            {"AccessPointListRescan",            "Button"},
            {"AccessPointListOtherNetwork",      "TextBlock"},
            {"AccessPointListNotSetting",        "TextBlock"},
            {"AccessPointListWaitLabel",        "TextBlock"},

            {"AccessPointAuthWindowTitle",  "Window"},
            {"AccessPointAuthSSID",         "TextBlock"},
            {"AccessPointAuthPW",           "TextBlock"},
            {"AccessPointAuthPWOpen",       "CheckBox"},
            {"AccessPointAuthOK",           "Button"},
            {"AccessPointAuthCancel",       "Button"},

            {"AccessPointEnterpriseTitle",              "Window"},
            {"AccessPointEnterpriseSSID",               "TextBloxk"},
            {"AccessPointEnterpriseID",                 "TextBloxk"},
            {"AccessPointEnterprisePW",                 "TextBloxk"},
            {"AccessPointEnterpriseAuthPWOpen",         "CheckBox"},
            {"AccessPointEnterpriseAuthOK",             "Button"},
            {"AccessPointEnterpriseAuthCancel",         "Button"},

            {"OtherNetworkTitle",           "Window"},
            {"OtherNetworkUseSetting",      "TextBlock"},
            {"OtherNetworkExistingNetwork", "TextBlock"},
            {"OtherNetworkSSID",            "TextBlock"},
            {"OtherNetworkAuth",            "TextBlock"},
            {"OtherNetworkEncryption",      "TextBlock"},
            {"OtherNetworkPW",              "TextBlock"},
            {"OtherNetworkPWOpen",          "CheckBox"},
            {"OtherNetworkAutoIPAddress",   "CheckBox"},
            {"OtherNetworkUseIPAddress",    "TextBlock"},
            {"OtherNetworkIPAddress",       "TextBlock"},
            {"OtherNetworkSubnetMask",      "TextBlock"},
            {"OtherNetworkOK",              "Button"},
            {"OtherNetworkCancel",          "Button"},
            {"OtherNetworkAuthParsonal",    "TextBlock"},
            {"OtherNetworkAuthEnterprise",  "TextBlock"},
            {"OtherNetworkID",              "TextBlock"},

            {"PTPTitle",            "Window"},
            {"PTPSSID",             "TextBlock"},
            {"PTPPW",               "TextBlock"},
            {"PTPOpenPW",           "CheckBox"},
            {"PTPCH",               "TextBlock"},
            {"PTPOK",               "Button"},
            {"PTPCancel",           "Button"},

            {"PTPWindowTitle",                          "Window"},
            {"PTPSettingLabel",                         "TextBlock"},
            {"PTPSSIDLabel",                            "TextBlock"},
            {"PTPChannelLabel",                         "TextBlock"},
            {"PTPPasswordLabel",                        "TextBlock"},
            {"PTPIsViewPasswordLabel",                  "CheckBox"},
            {"PTPAdvancedCheckBoxLabel",                "CheckBox"},
            {"PTPDHCPLabel",                            "CheckBox"},
            {"PTPIsAutoIPLabel",                        "CheckBox"},
            {"PTPIPAddressLabel",                       "TextBlock"},
            {"PTPSubNetMaskLabel",                      "TextBlock"},
            {"PTPWindowOKLabel",                        "Button"},
            {"PTPWindowCancelLabel",                    "Button"},

            {"GSensorTestTitle",    "Window"},
            {"GSensorTestMessage",  "TextBlock"},
            {"GSensorTestON",       "TextBlock"},
            {"GSensorTestOK",       "Button"},

            { "HomeTabName",                        "TabItem" },
            { "HomeLabelVersionCombination_Discrepancy", "TextBlock" },
            { "HomeLabelDetectInterface",           "TextBlock" },
            { "HomeLabelConnectingALVERO010",          "TextBlock" },
            { "HomeLabelConnectableALVERO010List",     "TextBlock" },
            { "HomeLabelPairedALVERO010List",          "TextBlock" },
            { "HomeLabelConnectInterfaceSelect",    "TextBlock" },
            { "HomeLabelConnectingStatus",          "TextBlock" },
            { "HomeLabelListCaption",               "TextBlock" },
            { "HomeButtonRetry",                    "TextBlock" },
            { "HomeSelectUSB",                      "TextBlock" },
            { "HomeSelectWiFi",                     "TextBlock" },
            { "HomeSelectBluetooth",                "TextBlock" },
            { "HomeDeviceStateUsing",               "ModelText" },
            { "HomeDeviceStateCommunicate",         "ModelText" },
            { "HomeLabelConnecting",                "TextBlock" },
            { "HomeLabelUsing",                     "TextBlock" },
            { "LabelReleaseButton",                 "ButtonLabel" },
            { "LabelCancelButton",                  "ButtonLabel" },
            { "LabelSelectButton",                  "ButtonLabel" },
            { "LabelIPAddress",                     "TextBlock" },
            { "LabelComPort",                       "TextBlock" },
            { "HomeLabel_Sub_VersionCombination_Discrepancy", "TextBlock" },

            {"CommunicationTabName",                        "TabItem"},
            {"CommunicationMessageDescription",             "TextBlock"},
            {"CommunicationMessageGroupTitle",              "TextBlock"},
            {"CommunicationRadioWiFiInfra",                 "RadioButton"},
            {"CommunicationMessageWiFiInfra",               "TextBlock"},
            {"CommunicationRadioWiFiPTP",                   "RadioButton"},
            {"CommunicationMessageWiFiPTP",                 "TextBlock"},
            {"CommunicationRadioBluetooth",                 "RadioButton"},
            {"CommunicationMessageBluetooth",               "TextBlock"},
            {"CommunicationMessageNotice",                  "TextBlock"},
            {"CommunicationLabelPort",                      "TextBlock"},
            {"CommunicationButtonWiFiInfraSetting",         "Button"},
            {"CommunicationButtonWiFiPTPSetting",           "Button"},
            {"CommunicationButtonSave",                     "Button"},
            {"CommunicationSelectWiFiRegionMessage",        "TextBlock"},

            { "RegionItem_Japan", "RegionLabel" },
            { "RegionItem_NorthAmerica", "RegionLabel" },
            { "RegionItem_Europe", "RegionLabel" },
            { "RegionItem_China", "RegionLabel" },

            {"BuzzerTabName",                       "TabItem"},
            {"AlertRadioOn",                        "RadioButton"},
            {"AlertRadioOff",                       "RadioButton"},
            {"AlertMessageDescription",             "TextBlock"},
            {"AlertMessageTimeToAlert",             "TextBlock"},
            {"AlertMessageBuzzerFrequency",         "TextBlock"},
            {"AlertMessageBuzzerPattern",           "TextBlock"},
            {"AlertSoundHigh",                      "TextBlock"},
            {"AlertSoundMiddle",                    "TextBlock"},
            {"AlertSoundLow",                       "TextBlock"},
            {"AlertContinue",                       "TextBlock"},
            {"AlertConstant",                       "TextBlock"},
            {"AlertIndefinite",                     "TextBlock"},
            {"AlertButtonTest",                     "Button"},
            {"AlertButtonSave",                     "Button"},
            {"WiFiAlertRadioOn",                    "RadioButton"},
            {"WiFiAlertRadioOff",                   "RadioButton"},
            {"WiFiAlertMessageDescription",         "TextBlock"},
            {"WiFiAlertMessageTimeToAlert",         "TextBlock"},
            {"WiFiAlertMessageBuzzerFrequency",     "TextBlock"},
            {"WiFiAlertMessageBuzzerPattern",       "TextBlock"},
            {"WiFiAlertSoundHigh",                  "TextBlock"},
            {"WiFiAlertSoundMiddle",                "TextBlock"},
            {"WiFiAlertSoundLow",                   "TextBlock"},
            {"WiFiAlertContinue",                   "TextBlock"},
            {"WiFiAlertConstant",                   "TextBlock"},
            {"WiFiAlertIndefinite",                 "TextBlock"},
            {"WiFiAlertButtonTest",                 "Button"},

            {"GSensorTabName",                      "TabItem"},
            {"GSensorOK",                           "Button"},
            {"GsensorLabelGsensorUseDescription",   "TextBlock"},
            {"GsensorLabelSettingsDescription",     "TextBlock"},
            {"GsensorLabelLoadsettingsDescription", "TextBlock"},
            {"GsensorLabelLoadedFilePath",          "TextBlock"},
            {"GsensorLabelLoadedFile",              "TextBlock"},
            {"GsensorButtonFileSelection",          "Button"},
            {"GsensorLabelGSensorWakeUpSensitiveDescriptionEasy",   "TextBlock"},
            {"GSensorLabelGSensorWakeUpSensitiveEasy",              "TextBlock"},
            {"GsensorRadioWakeUpSensitiveOFFEasy",                  "RadioButton"},
            {"GsensorRadioWakeUpSensitiveLowEasy",                  "RadioButton"},
            {"GsensorRadioWakeUpSensitiveMiddleEasy",               "RadioButton"},
            {"GsensorRadioWakeUpSensitiveHighEasy",                 "RadioButton"},
            {"GsensorLabelSensitivityCheckDescriptionEasy",         "TextBlock"},
            {"GsensorButtonSensitivityCheckEasy",                   "Button"},

            {"GSensorLabelGSensorWakeUpSensitive",                  "TextBlock"},
            {"GsensorLabelGSensorWakeUpSensitiveDescription",       "TextBlock"},
            {"GsensorLabelGSensorWakeUpSensitiveSettingPercent",    "TextBlock"},
            {"GsensorLabelGSensorWakeUpSensitiveSettingDescription","TextBlock"},
            {"GsensorLabelWakeUpHPFDescription",                    "TextBlock"},
            {"GsensorComboBoxWakeUpHPFOFF",                         "RegionLabel"},
            {"GsensorComboBoxWakeUpHPFLow",                         "RegionLabel"},
            {"GsensorComboBoxWakeUpHPFMiddle",                      "RegionLabel"},
            {"GsensorComboBoxWakeUpHPFHigh",                        "RegionLabel"},
            {"GsensorComboBoxWakeUpHPFMAX",                         "RegionLabel"},
            {"GsensorLabelSensitivityCheckDescription",             "TextBlock"},
            {"GsensorButtonSensitivityCheck",                       "Button"},

            {"GSensorLabelGSensorMeasurementSetting",               "TextBlock"},
            {"GsensorLabelMeasurementSettingDescription",           "TextBlock"},
            {"GsensorLabelMeasurementSettingNoiseDescription",      "TextBlock"},
            {"GsensorComboBoxMeasurementHPFOFF",                    "RegionLabel"},
            {"GsensorComboBoxMeasurementHPFLow",                    "RegionLabel"},
            {"GsensorComboBoxMeasurementHPFMiddle",                 "RegionLabel"},
            {"GsensorComboBoxMeasurementHPFHigh",                   "RegionLabel"},
            {"GsensorComboBoxMeasurementHPFMAX",                    "RegionLabel"},
            {"GsensorButtonSaveSetting",                            "Button"},
            {"GsensorButtonSaveSettingCancel",                      "Button"},
            {"GsensorLabelSaveSettingDescription",                  "TextBlock"},
            {"GsensorLabelSaveFileNameRule",                        "TextBlock"},

            {"GsensorSelectFilePathALVERO010",                         "TextBlock"},
            {"GsensorInifileDisplayFileNameNoFile",                 "TextBlock"},
            {"InifileSelectDialogAllFiles",                         "TextBlock"},
            {"InifileSelectDialogTitle",                            "WidnowTitle"},

            {"SDCardTabName",       "TabItem"},
            {"SDCardFormat",        "Button"},

            {"SDFormatConfirm",     "TextBlock"},
            {"SDFormatCaution",     "TextBlock"},
            {"SDFormatRunning",     "TextBlock"},
            {"SDFormatSuccess",     "TextBlock"},
            {"SDFormatFailed",      "TextBlock"},
            {"SDFormatFailedSDCheck",      "TextBlock"},
            {"SDFormatFailedTimeout",      "TextBlock"},
            

            {"DeviceInformationTabName", "TabItem"},
            {"InfoALVERO",                 "TextBlock"},
            {"InfoToolBox",             "TextBlock"},
            {"InfoSerial",              "TextBlock"},
            {"InfoFarmware",            "TextBlock"},
            {"InfoWiFiFarmware",        "TextBlock"},
            {"InfoBootLoader",          "TextBlock"},
            {"InfoWiFiMACAddress",      "TextBlock"},
            {"InfoEtherMACAddress",     "TextBlock"},
            {"InfoToolBoxVersion",      "TextBlock"},
            {"InfoInstallerVersion",    "TextBlock"},
            {"InfoDriverVersion_0404",  "TextBlock"},
            {"InfoDriverVersion_0500",  "TextBlock"},
            {"InfoHardwareDestination", "TextBlock"},
            {"InfoFWVersionTimeStamp",  "TextBlock"},
            {"InfoModelName_Green",     "TextBlock"},
            {"InfoModelName_Yellow",    "TextBlock"},
            {"InfoModelName_Pink",      "TextBlock"},
            {"InfoModelName_DarkGreen", "TextBlock"},
            {"InfoModelName_Blue",      "TextBlock"},
            {"InfoOneTimePassword",     "TextBlock"},
            {"InfoOneTimePasswordCopyButton",     "Button"},

            {"DeviceColorTabName",          "TabItem"},
            {"ColorMessageDescription",     "TextBlock"},
            {"ColorMessageGroupTitle",      "TextBlock"},
            {"ColorButtonSave",             "Button"},
            {"ColorLable_1",                "ColorLabel"},
            {"ColorLable_2",                "ColorLabel"},
            {"ColorLable_3",                "ColorLabel"},
            {"ColorLable_4",                "ColorLabel"},
            {"ColorLable_5",                "ColorLabel"},
            {"ColorLable_6",                "ColorLabel"},
            {"ColorLable_7",                "ColorLabel"},
            {"ColorLable_8",                "ColorLabel"},
            {"ColorLable_9",                "ColorLabel"},

            {"UpdateStateTabName",                      "TabItem"},
            {"UpdateStateConnectingALVERO010",             "TextBlock"},
            {"UpdateStateLabelSoftwareVersion",         "TextBlock"},
            {"UpdateStateInformation",                  "TextBlock"},
            {"UpdateStateLabelLatest",                  "TextBlock"},
            {"UpdateStateLabelNotLatest",               "TextBlock"},
            {"UpdateStateLabelFirmware",                "TextBlock"},
            {"UpdateStateLabelWiFiFirmware",            "TextBlock"},
            {"UpdateStateLabelBootLoader",              "TextBlock"},
            {"UpdateStateCaution",                      "TextBlock"},
            {"UpdateStateDone",                         "TextBlock"},
            {"UpdateStateFailed",                       "TextBlock"},
            {"UpdateStateButtonExec",                   "Button"},
            {"UpdateStateLabelExecuting",               "TextBlock"},
            {"UpdateStateLabelCompleted",               "TextBlock"},
            {"UpdateStateLabelFailed",                  "TextBlock"},
            {"UpdateStateButtonSoftwareVersion",        "Button"},

            {"DebugModeTabName",                            "TabItem"},
            {"DebugModeCheckboxIsEnable5GHz",               "CheckBox"},
            {"DebugModeLabelIsEnable5GHz",                  "TextBlock"},
            {"DebugModeCheckboxIsEnableDowngrade",          "CheckBox"},
            {"DebugModeCheckboxIsEnableWiFiPTPSetting",     "CheckBox"},
            {"DebugModeLabelIsEnableWiFiPTPSetting",        "TextBlock"},
            {"DebugModeCheckboxIsEnableDetailedUpdate",     "CheckBox"},
            {"DebugModeLabelIsEnableDetailedUpdate",        "TextBlock"},
            {"DebugModeLabelRTC",                           "TextBlock"},
            {"DebugModeButtonReadRTC",                      "Button"},
            {"DebugModeButtonWriteRTC",                     "Button"},
            {"DebugModeLabelChangeEEPROM",                  "TextBlock"},
            {"DebugModeLabelChangeEEPROMAddress",           "TextBlock"},
            {"DebugModeLabelChangeEEPROMValue",             "TextBlock"},
            {"DebugModeButtonChangeEEPROM",                 "Button"},
            {"DebugModeCheckboxAddPTPChannel",              "CheckBox"},
            {"DebugModeLabelAddPTPChannel",                 "TextBlock"},
            {"DebugModeCheckboxIsVisibleSDCardTab",         "CheckBox"},
            {"DebugModeLabelIsVisibleSDCardTab",            "TextBlock"},
            {"DebugModeCheckboxIsVisibleGSensorTab",        "CheckBox"},
            {"DebugModeLabelIsVisibleGSensorTab",           "TextBlock"},
            {"DebugModeButtonClose",                        "Button"},
            {"DebugModeCheckboxIsVisibleWiFiPower",         "CheckBox"},
            {"DebugModeLabelIsVisibleWiFiPower",            "TextBlock"},
            {"DebugModeLabeVerCombiEncrypt",                "TextBlock"},
            {"DebugModeLabeVerCombiEncryptExplanation",     "TextBlock"},
            {"DebugModeButtonVerCombiEncryptCreate",        "Button"},


            {"MaintenanceTabName",                          "TabItem"},
            {"MaintenanceTabLabelWarning",                  "TextBlock"},
            {"MaintenanceCheckboxIsEnableTimerLog",         "CheckBox"},
            {"MaintenanceLabelIsEnableTimerLog",            "TextBlock"},
            {"MaintenanceButtonSaveErrorReport",            "Button"},
            {"MaintenanceLabelSaveErrorReport",             "TextBlock"},
            {"MaintenanceButtonSaveE2PROM",                 "Button"},
            {"MaintenanceLabelSaveE2PROM",                  "TextBlock"},
            {"MaintenanceButtonInitializeE2PROM",           "Button"},
            {"MaintenanceLabelInitializeE2PROM",            "TextBlock"},
            {"MaintenanceButtonWriteE2PROM",                "Button"},
            {"MaintenanceLabelWriteE2PROM",                 "TextBlock"},
            {"MaintenanceLabelBackupDialogAllFiles",        "TextBlock"},
            {"MaintenanceLabelBackupDialogTitle",           "WidnowTitle"},
            {"MaintenanceCheckboxIsIsVisibleGSensorAdvancedSetting",    "CheckBox"},
            {"MaintenanceLabelIsVisibleGSensorAdvancedSetting",         "TextBlock"},

            // MessageBoxマネージャ用
            { "Save_Success",                         "OK" },
            { "Save_Failed",                          "OK" },
            { "UnsavedWarning",                       "OKCancel" },
            { "InputValidate_Error",                  "OK" },
            { "Change_Accesspoint_Infra",             "OK" },
            { "Change_Accesspoint_PTP",               "OK" },
            { "GSensorVBATWarning",                   "OK" },
            { "Alert_Disconnected",                   "OK" },
            { "Alert_Connect_Failed",                 "OK" },
            { "SDFormatWarning",                      "OKCancel" },
            { "SavaErrorReport_Success",              "OK" },
            { "SavaErrorReport_Failed",               "OK" },
            { "SavaEEPROMBackup_Success",             "OK" },
            { "SavaEEPROMBackup_Failed",              "OK" },
            { "E2PROMFormat_Warning",                 "OKCancel" },
            { "E2PROMFormat_Success",                 "OK" },
            { "E2PROMFormat_Failed",                  "OK" },
            { "UpdateResult_Success",                 "OK" },
            { "UpdateResult_Failed",                  "OK" },
            { "UpdateResult_Restart_Failed",          "OK" },
            { "GetRTCResult_Success",                 "OK" },
            { "GetRTCResult_Failed",                  "OK" },
            { "SetRTCResult_Success",                 "OK" },
            { "SetRTCResult_Failed",                  "OK" },
            { "NeedToUpdate",                         "OK" },
            { "WriteEEPROM_Success",                  "OK" },
            { "WriteEEPROM_Failed",                   "OK" },
            { "WriteEEPROM_Validate",                 "OK" },
            { "AboutVersion",                         "OK" },
            { "RegionChannelCaution",                 "OK" },
            { "ValidateForSaveSettingCaution",        "OK" },
            { "ValidateForSaveSetting_Region-Channel","OK" },
            { "FactoryMode_NoUpdate",                 "OK" },
            { "WindowMinimize_Warning",               "OKCancel" },
            { "InifileSelect_Success",                "OK" },
            { "InifileSelect_ValueFailed",            "OK" },
            { "InifileSave_Success",                  "OK" },
            { "InifileSave_Failed",                   "OK" },
            { "InifileUnsavedWarning",                "OKCancel" },
            { "InifileSelect_NameFailed",             "OK" },
            { "InifileSendToSDcard_Failed",           "OK" },
            { "ToolBoxCantMinimize",                  "OK" },
            { "DuplicatedWarning",                    "OK" },
            { "CannotEndTheConnection_Caution",       "OK" },
            { "CreateEncryptedXml_Failed",            "OK" }
        };

        /// <summary>
        /// 言語定義ファイルパス一覧
        /// </summary>
        private static string[] Language_AllFilePath;

        /// <summary>
        /// 言語定義ファイルクラスデータ
        /// </summary>
        private static LabelsRoot _XmlRoot { get; set; }

        /// <summary>
        /// 言語定義ファイルクラスデータ(単一インスタンス)
        /// </summary>
        public static LabelsRoot XmlRoot
        {
            // Loading is lazy: while the cache is empty, every read tries both paths again, so a
            // failed load is not remembered and is retried on the next access.
            get
            {
                // A non-null cache is returned unchanged; only ReloadLanuage or a direct call to
                // Load replaces it.
                if (_XmlRoot == null)
                {
                    // 現在の言語定義を読込みを試みる
                    if (Load(RegManager.GetLanguagePath()))
                    {
                        // Load has already stored the deserialized root through the private
                        // setter, so returning the field returns what was just read.
                        return _XmlRoot;
                    }

                    // 失敗なら標準のものを読み込みを試みる
                    if (Load(RegManager.GetLanguagePathDefault()))
                    {
                        // Reached only when the current language file could not be read or parsed;
                        // Load cleared the cache to null before this second attempt.
                        return _XmlRoot;
                    }

                    // 失敗しても「システムエラーです」の類も他言語で出せないので無理。
                    return null;
                }
                else
                {
                    // Every later read is a plain field read with no file access.
                    return _XmlRoot;
                }
            }
            // Only Load writes through this setter, storing either the parsed root or null after a
            // failure; ReloadLanuage clears the backing field directly.
            private set // setterは内輪だけにして一度しかロードさせない
            {
                _XmlRoot = value;
            }
        }

        /// <summary>
        /// Deserializes filePath as UTF-8 XML into a LabelsRoot, replaces the cached root with it
        /// and returns true. Any exception, such as a missing file, malformed XML or a null path,
        /// sets the cache to null and returns false. A failed call therefore also discards a
        /// language that was loaded earlier.
        /// </summary>
        public static bool Load(string filePath)
        {
            // Declared outside the try so the finally block can dispose a reader that was opened
            // before a later step failed.
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(filePath, Encoding.UTF8);
                // The serializer expects a root element named LabelsRoot, as set by the XmlRoot
                // attribute on that class; any other root makes Deserialize throw, and the catch
                // turns that into false.
                XmlSerializer xs = new XmlSerializer(typeof(LabelsRoot));
                XmlRoot = xs.Deserialize(sr) as LabelsRoot;
                // True only after the whole document has been deserialized and cached.
                return true;
            }
            catch (Exception e)
            {
                e.ToString();
                // Clearing the cache lets the XmlRoot getter move on to the default path, or retry
                // on its next read.
                XmlRoot = null;
                // The XmlRoot getter uses false to decide whether to try the next candidate path.
                return false;
            }
            finally
            {
                // The reader is null here only when the StreamReader constructor itself threw, for
                // example on a missing file; otherwise it is disposed on both success and failure.
                if (sr != null)
                {
                    sr.Dispose();
                }
            }
        }

        /// <summary>
        /// ViewModelを言語変更に対応させる
        /// </summary>
        /// <param name="viewModel"></param>
        public static void BindLanguageViewModel(ViewModelBase viewModel)
        {
            // ラベル用リスト取得
            if (viewModel == null)
            {
                // A null view model is ignored without touching XmlRoot, so no file load is
                // triggered.
                return;
            }
            // LabelDictionary maps each label key to a setter action on the view model; the loop
            // below calls that action with the text found for the key.
            Dictionary<string, Action<string>> labelDictionary = viewModel.LabelDictionary;

            // ラベルをセット
            foreach (string key in labelDictionary.Keys)
            {
                // Each key scans the loaded items linearly, so binding costs keys times items.
                // XmlRoot must resolve to a loaded definition; when both paths fail it is null,
                // and reading Contents throws.
                foreach (ItemInfo item in XmlRoot.Contents.Item)
                {
                    // Name is compared below with string.Equals, which is ordinal and
                    // case-sensitive; an item with a null Name makes that call throw.
                    string name = item.Name;
                    string value = item.Label;
    
                    // プロパティに紐づく名前と名称定義リストのNameが合致したら
                    if (name.Equals(key))
                    {
                        // ラベル値（Value と -> ViewModel#LabelDictionary に紐づく set 側から渡してすぐ終了
                        labelDictionary[key](value);
                        // Stops at the first item with this name, so if a file repeats a name the
                        // earliest entry wins. The property change below is raised for every key,
                        // matched or not, so an unmatched key keeps its previous text but still
                        // notifies.
                        break;
                    }
                }
                // プロパティを発火
                viewModel.NotifyOnPropertyChanged(key);
            }
        }

        /// <summary>
        /// ラベルを取得
        /// </summary>
        /// <param name="key"></param>
        public static string GetLabel(string key)
        {
            // Uses the same first-match linear scan as BindLanguageViewModel; with items A, B, A,
            // the first A's label is returned. Like that method, it needs XmlRoot to load
            // successfully.
            foreach (ItemInfo item in XmlRoot.Contents.Item)
            {
                string name = item.Name;
                string value = item.Label;
                // The comparison is ordinal and case-sensitive, so "hometabname" does not match an
                // item named "HomeTabName".
                if (name.Equals(key))
                {
                    return value;
                }
            }
            // Null means the key is absent from the loaded file, and callers must handle it.
            return null;
        }

        /// <summary>
        /// 言語名のリストを取得(静的)
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, string> LanguageNameList()
        {
            Dictionary<int, string> dic = new Dictionary<int, string>();
            // Without a Languages entry in the application settings, the list falls back to the
            // single entry 0 -> "USE".
            if (ConfigurationManager.AppSettings["Languages"] == null)
            {
                // This fallback name also becomes the only settings key that LanguageLabelList
                // looks up.
                dic.Add(0, "USE");
            }
            else
            {
                // カンマ区切りの文字列を分割して配列にセットする
                string[] sArray = ConfigurationManager.AppSettings["Languages"].Split(',');

                // The value is split on commas only, with no trimming. "ja,en" gives {0: "ja", 1:
                // "en"}, but "ja, en" gives " en" with a leading space, and that spaced name is
                // then used as a settings key by LanguageLabelList.
                for (int i = 0; i < sArray.Length; i++)
                {
                    // The key is the position in the comma list, so reordering the setting
                    // reorders the keys.
                    dic.Add(i, sArray[i]);
                }
            }
            return dic;
        }

        /// <summary>
        /// 言語名のリストを取得(静的)
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, string> LanguageNameList_Dynamic()
        {
            // Rebuilds Language_AllFilePath from disk on every call and returns the surviving
            // entries keyed by index. Key i here is also index i in the path array read by
            // LanguageLabelList_Dynamic and LanguageFile_LastWriteTime_Dynamic. The folder is the
            // executing assembly's parent directory plus Language; GetFiles throws if that folder
            // is missing, and nothing in this method catches that.
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // 最新ファイル一覧を取得する
            Language_AllFilePath = Directory.GetFiles(Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\Language\\", "*.xml");
            // GetFiles guarantees no order, so sorting by the default string comparer fixes the
            // order of the indices handed out below.
            Language_AllFilePath = Language_AllFilePath.OrderBy(x => x).ToArray();

            // A foreach over an array reads the array reference once, so reassigning
            // Language_AllFilePath inside the loop to drop a file does not disturb this iteration;
            // every originally found file is still visited.
            foreach (string filePath in Language_AllFilePath)
            {
                StreamReader sr = null;
                LabelsRoot xmlRoot = null;
                try
                {
                    // ファイル読込
                    sr = new StreamReader(filePath, Encoding.UTF8);
                    XmlSerializer xs = new XmlSerializer(typeof(LabelsRoot));
                    // A read or parse failure, or a null Contents when infoList is read just
                    // below, throws into the outer catch, which drops the file.
                    xmlRoot = xs.Deserialize(sr) as LabelsRoot;

                    // XMLの中身を検査：より正確に言うと変にバリデートするのはどうか・・・だけど下手に表示すると表示時にエラーでByeBye・・・なので事前にチェックしておいた方がいいと思う
                    // 紐づけられているリソース側の型と同じ型のタグの同じ名前の言語定義ファイルを読み込むならOK
                    List<ItemInfo> infoList = xmlRoot.Contents.Item;
                    // Starts as valid, and each failing check below clears it; an empty item list
                    // passes every check.
                    bool isVarid = true;

                    // Nullは通常有り得ない
                    if (xmlRoot.LanguageName == null)
                    {
                        // A file without a LanguageName element deserializes it as null and is
                        // disqualified.
                        isVarid = false;
                    }

                    // 一つのタグの文字数が特別に長いがとても怪しい
                    else if (xmlRoot.LanguageName.Length > 500)
                    {
                        // A LanguageName longer than 500 characters disqualifies the file; exactly
                        // 500 is accepted.
                        isVarid = false;
                    }
                    else
                    {
                        // This inner catch handles a name missing from LabelAttributes
                        // (KeyNotFoundException), a null Name (ArgumentNullException) or a null
                        // Item list. In each case the file is marked invalid rather than treated
                        // as a read failure, and both paths end in the same removal.
                        try
                        {
                            // 対応する定義が同じか判定する
                            foreach (ItemInfo item in infoList)
                            {
                                // 対応する定義が見つからない、 または LabelAttributes に登録されたリソースの型とその列挙に登録されたリソースの型が違うなら
                                if (LabelAttributes[item.Name] != item.Type)
                                {
                                    // The Type text must equal the LabelAttributes tag exactly.
                                    // For example, an item HomeTabName with Type TextBlock fails,
                                    // because the table expects TabItem for that name.
                                    isVarid = false;
                                    break;
                                }

                                // Nullは通常有り得ない
                                else if (item.Label == null)
                                {
                                    // A null Label, such as from an item without that element,
                                    // disqualifies the whole file, not just that item.
                                    isVarid = false;
                                    break;
                                }

                                // 一つのタグの文字数が特別に長いがとても怪しい
                                else if (item.Label.Length > 500)
                                {
                                    // The same 500-character limit as for LanguageName applies to
                                    // each label: 501 characters fail, 500 pass.
                                    isVarid = false;
                                    break;
                                }
                            }
                        }
                        catch // 無い定義が含まれていたらこのキャッチに行く
                        {
                            // Leaves the file marked invalid, and the removal below handles it
                            // like any other failed check.
                            isVarid = false;
                        }
                    }

                    // 無効なら候補から外す
                    if (!isVarid)
                    {
                        // Rebuilds the field without this path. Filtering by value removes every
                        // equal entry, which here is just this one, since GetFiles lists each path
                        // once.
                        Language_AllFilePath = Language_AllFilePath.Where(e => e != filePath).ToArray();
                    }
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    // A file that cannot be read or parsed is left out like an invalid one.
                    Language_AllFilePath = Language_AllFilePath.Where(e => e != filePath).ToArray();
                    // Leaving through continue still runs the finally block, so the reader is
                    // disposed.
                    continue;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Dispose();
                    }
                }
            }

            // Keys run from 0 to n-1 over the surviving files; en.xml and ja.xml give {0: "en", 1:
            // "ja"}.
            for (int i = 0; i < Language_AllFilePath.Length; i++)
            {
                // GetFileNameWithoutExtension drops the folder and only the last extension, so a
                // file named de.v2.xml would yield "de.v2".
                dic.Add(i, Path.GetFileNameWithoutExtension(Language_AllFilePath[i]));
            }
            return dic;
        }

        /// <summary>
        /// 言語ラベルのリストを取得(静的)
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, string> LanguageLabelList()
        {
            // Looks up each configured language name as its own application settings key. Names
            // with no such key are skipped, but the remaining entries keep their original indices:
            // names {0: ja, 1: fr, 2: en} with only ja and en configured give keys 0 and 2.
            Dictionary<int, string> dic = new Dictionary<int, string>();

            // LanguageNameList re-reads the Languages setting on each call, so this reflects the
            // current configuration.
            foreach(KeyValuePair<int, string> KVP in LabelManager.LanguageNameList())
            {
                // AppSettings returns null for an absent key, which is the condition for skipping
                // a name.
                if (ConfigurationManager.AppSettings[KVP.Value] != null)
                {
                    // The label text is the setting's value, stored under the same index as its
                    // name.
                    dic.Add(KVP.Key, ConfigurationManager.AppSettings[KVP.Value]);
                }
            }

            return dic;
        }

        /// <summary>
        /// 言語ラベルのリストを取得(静的)
        /// </summary>
        /// <returns></returns>
        public static List<string> LanguageLabelList_Dynamic()
        {
            // Returns each valid file's LanguageName in the same sorted order as the keys of
            // LanguageNameList_Dynamic.
            List<string> list = new List<string>();


            // Called only for its side effect of rescanning and filtering the folder into
            // Language_AllFilePath, which the loop below reads; its returned dictionary is
            // discarded.
            LanguageNameList_Dynamic();

            // Each surviving file is deserialized a second time here just to read its
            // LanguageName.
            foreach (string filePath in Language_AllFilePath)
            {
                StreamReader sr = null;
                try
                {
                    // ファイル読込
                    sr = new StreamReader(filePath, Encoding.UTF8);
                    XmlSerializer xs = new XmlSerializer(typeof(LabelsRoot));
                    LabelsRoot xmlRoot = xs.Deserialize(sr) as LabelsRoot;
                    list.Add(xmlRoot.LanguageName);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                    // A file that fails on this second read is skipped. The list can then hold
                    // fewer entries than Language_AllFilePath, and later positions shift by one.
                    continue;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Dispose();
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 言語定義ファイルの更新日時のリストを取得
        /// </summary>
        /// <returns></returns>
        public static List<string> LanguageFile_LastWriteTime_Dynamic()
        {
            // Uses whatever Language_AllFilePath holds from the last LanguageNameList_Dynamic call
            // and does not rescan; before any such call the field is null, and reading Length
            // throws.
            List<string> list = new List<string>();

            for (int i = 0; i < Language_AllFilePath.Length; i++)
            {
                // Local last-write times, formatted with the current culture's default DateTime
                // format; entry i belongs to file i of the path array.
                list.Add(File.GetLastWriteTime(Language_AllFilePath[i]).ToString());
            }
            return list;
        }

        /// <summary>
        /// Drops the cached definition so that the next XmlRoot read loads the language path again,
        /// picking up a changed language setting; nothing is read from disk here.
        /// </summary>
        public static bool ReloadLanuage()
        {
            // 言語を変更したら反映
            _XmlRoot = null;
            // Checked right after the assignment, so in single-threaded use the result is always
            // true.
            return _XmlRoot == null;
        }
    }

    /// <summary>
    /// 言語定義ファイルクラス
    /// </summary>
    [XmlRoot("LabelsRoot")]
    public class LabelsRoot
    {
        /// <summary>
        /// Maps the Contents child element; its Item list holds the entries, each with a name, a
        /// label and a type, that the lookups and the validation read.
        /// </summary>
        [XmlElement("Contents")]
        public ContentsInfo Contents { get; set; }

        /// <summary>
        /// Maps the LanguageName child element. LanguageLabelList_Dynamic collects it, and
        /// validation requires it to be present and at most 500 characters long.
        /// </summary>
        [XmlElement("LanguageName")]
        public string LanguageName { get; set; }
    }
}
