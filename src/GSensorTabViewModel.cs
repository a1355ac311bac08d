using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace MineRel
{
    ///----------------------------------------------------------------
    /// <summary>
    /// GSensorTabのViewModelクラス
    /// </summary>
    ///----------------------------------------------------------------
    public partial class GSensorTabViewModel : TabViewModelBase
    {
        /// <summary>
        /// Hides the base model with a typed view so this class can reach ALVERO010Model members;
        /// the cast runs on every access and succeeds because the constructor hands the base an
        /// ALVERO010Model.
        /// </summary>
        private new ALVERO010Model model => (ALVERO010Model)base.model;

        ///----------------------------------------------------------------
        /// <summary>
        /// GsensorWakeUpSensitiveフィルタリング状態を示す列挙型
        /// </summary>
        ///----------------------------------------------------------------
        public enum GsensorRadioWakeUpSensitive
        {
            /// <summary>
            /// These numbers are compared directly with model.GSensorSensitive by the four radio
            /// properties; OFF is 0, which is also what GSensorSensitiveInput stores for null or
            /// negative input, so clearing the box selects the OFF radio.
            /// </summary>
            OFF = 0, //フィルタリング　無し
            /// <summary>
            /// A sensitivity that matches none of these values, such as 87 typed into
            /// GSensorSensitiveInput, leaves all four radios unchecked because each getter needs an
            /// exact match.
            /// </summary>
            Low = 85,//フィルタリング　低
            Middle = 90,//フィルタリング　中
            High = 95,//フィルタリング　高
        };

        //------------------------------------------------
        //コンボボックスの選択Indexのプライベート
        private int _WakeUpHPFComboBoxSelectedIndex { get; set; }

        //------------------------------------------------
        //コンボボックスの選択Indexのプライベート
        private int _MeasurementHPFComboBoxSelectedIndex { get; set; }

        //------------------------------------------------
        //GSensorタブ用のPCファイル参照ダイアログ
        public System.Windows.Forms.OpenFileDialog OpenDialog { get; set; }

        //------------------------------------------------
        //GSensorタブ用iniファイル参照ダイアログ全てのファイル文言
        public string InifileSelectDialogAllFiles { get; set; }

        //------------------------------------------------
        //GSensorタブ用iniファイル参照ダイアログタイトル文言
        public string InifileSelectDialogTitle { get; set; }

        //------------------------------------------------
        //GSensorタブ用のPCファイル名保存ダイアログ
        public System.Windows.Forms.SaveFileDialog SaveDialog { get; set; }
        
        //------------------------------------------------
        //各Viewで使用するダイアログのViewModel
        public DialogViewModel DialogViewModel { get; set; }

        //------------------------------------------------
        //適用ボタンの有効無効の真偽値
        public bool IsReflectSetting { get; set; }

        /// <summary>
        /// GSensor　
        /// </summary>
        public string GSensorOK { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelGsensorUse//▼GSensorの使用について
        /// </summary>
        public string GsensorLabelGsensorUseDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelSettings//▼設定
        /// </summary>
        public string GsensorLabelSettingsDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelLoadsettings//GSensor設定を読み込む
        /// </summary>
        public string GsensorLabelLoadsettingsDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelLoadedFilePath//読み込んだファイル名
        /// </summary>
        public string GsensorLabelLoadedFilePath { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelLoadedFile//読み込んだファイルパス
        /// </summary>
        public string GsensorLabelLoadedFile { get; set; } //画面表示文言

        /// <summary>
        /// GsensorButtonFileSelection//その他
        /// </summary>
        public string GsensorButtonFileSelection { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelGSensorWakeUpSensitiveDescriptionEasy//GSensorの感度について
        /// </summary>
        public string GsensorLabelGSensorWakeUpSensitiveDescriptionEasy { get; set; } //画面表示文言

        /// <summary>
        /// GSensorLabelGSensorWakeUpSensitiveEasy//▼GSensor感度
        /// </summary>
        public string GSensorLabelGSensorWakeUpSensitiveEasy { get; set; } //画面表示文言

        /// <summary>
        /// GsensorRadioWakeUpSensitiveOFFEasy//フィルタリング無し
        /// </summary>
        public string GsensorRadioWakeUpSensitiveOFFEasy { get; set; } //画面表示文言

        /// <summary>
        /// GsensorRadioWakeUpSensitiveLowEasy//低
        /// </summary>
        public string GsensorRadioWakeUpSensitiveLowEasy { get; set; } //画面表示文言

        /// <summary>
        /// GsensorRadioWakeUpSensitiveMiddleEasy//中
        /// </summary>
        public string GsensorRadioWakeUpSensitiveMiddleEasy { get; set; } //画面表示文言

        /// <summary>
        /// GsensorRadioWakeUpSensitiveHighEasy//高
        /// </summary>
        public string GsensorRadioWakeUpSensitiveHighEasy { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelSensitivityCheckDescriptionEasy//GSensor感度は簡易ヘルプの説明用ボタンして分かり易く表記
        /// 　（リレーによるカチッと言う音を認識している。フィルタリングが無いと、ノイズなどの影響で省電力から外れて、情報共有頻度が上昇することがある）
        /// </summary>
        public string GsensorLabelSensitivityCheckDescriptionEasy { get; set; } //画面表示文言

        /// <summary>
        /// GsensorButtonSensitivityCheckEasy//感度の確認する
        /// </summary>
        public string GsensorButtonSensitivityCheckEasy { get; set; } //画面表示文言

        /// <summary>
        /// GSensorLabelGSensorWakeUpSensitive//▼GSensor ウェイクアップ感度
        /// </summary>
        public string GSensorLabelGSensorWakeUpSensitive { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelGSensorWakeUpSensitiveDescription// 0～100 スライダー右端で±2Gに換算されます
        /// </summary>
        public string GsensorLabelGSensorWakeUpSensitiveDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelGSensorWakeUpSensitiveSettingPercent//設定
        /// </summary>
        public string GsensorLabelGSensorWakeUpSensitiveSettingPercent { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelGSensorWakeUpSensitiveSettingDescription//フィルタリング無し
        /// </summary>
        public string GsensorLabelGSensorWakeUpSensitiveSettingDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelWakeUpHPFDescription// 通常は常時起動でLPFでの使用ですが、HPF機能もあります
        /// </summary>
        public string GsensorLabelWakeUpHPFDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxWakeUpHPFOFF//OFF
        /// </summary>
        public string GsensorComboBoxWakeUpHPFOFF { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxWakeUpHPFLow//1mg
        /// </summary>
        public string GsensorComboBoxWakeUpHPFLow { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxWakeUpHPFMiddle//5mg（推奨）
        /// </summary>
        public string GsensorComboBoxWakeUpHPFMiddle { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxWakeUpHPFHigh//10mg
        /// </summary>
        public string GsensorComboBoxWakeUpHPFHigh { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxWakeUpHPFMAX//50mg
        /// </summary>
        public string GsensorComboBoxWakeUpHPFMAX { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelSensitivityCheckDescription//GSensor感度の確認には
        /// </summary>
        public string GsensorLabelSensitivityCheckDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorButtonSensitivityCheck//感度の確認をする
        /// </summary>
        public string GsensorButtonSensitivityCheck { get; set; } //画面表示文言

        /// <summary>
        /// GSensorLabelGSensorMeasurementSetting//▼GSensor 測定設定
        /// </summary>
        public string GSensorLabelGSensorMeasurementSetting { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelMeasurementSettingDescription//通常は常時起動</br>HPFは取付状態によってオフセットが乗る場合に使います
        /// </summary>
        public string GsensorLabelMeasurementSettingDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelMeasurementSettingNoiseDescription//ノイズ除去フィルター設定（デジタルHPF）
        /// </summary>
        public string GsensorLabelMeasurementSettingNoiseDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxMeasurementHPFOFF//OFF
        /// </summary>
        public string GsensorComboBoxMeasurementHPFOFF { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxMeasurementHPFLow//60分
        /// </summary>
        public string GsensorComboBoxMeasurementHPFLow { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxMeasurementHPFMiddle//20分
        /// </summary>
        public string GsensorComboBoxMeasurementHPFMiddle { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxMeasurementHPFHigh//5分（推奨）
        /// </summary>
        public string GsensorComboBoxMeasurementHPFHigh { get; set; } //画面表示文言

        /// <summary>
        /// GsensorComboBoxMeasurementHPFMAX//3分
        /// </summary>
        public string GsensorComboBoxMeasurementHPFMAX { get; set; } //画面表示文言

        /// <summary>
        /// GsensorButtonSaveSetting//設定を保存する
        /// </summary>
        public string GsensorButtonSaveSetting { get; set; } //画面表示文言

        /// <summary>
        /// GsensorButtonSaveSettingCancel//保存をやめる
        /// </summary>
        public string GsensorButtonSaveSettingCancel { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelSaveSettingDescription//保存すると、
        /// </summary>
        public string GsensorLabelSaveSettingDescription { get; set; } //画面表示文言

        /// <summary>
        /// GsensorLabelSaveFileNameRule//ファイル名の決まりについてはこちら
        /// </summary>
        public string GsensorLabelSaveFileNameRule { get; set; } //画面表示文言

        /// <summary>
        /// GsensorSelectFilePathALVERO010 //ALVERO010　保存先１
        /// </summary>
        public string GsensorSelectFilePathALVERO010 { get; set; } //画面表示文言

        /// <summary>
        /// GsensorInifileDisplayFileNameNoFile //未保存あるいは、不正なファイル
        /// </summary>
        public string GsensorInifileDisplayFileNameNoFile { get; set; } //画面表示文言


        //------------------------------------------------
        //モデルのプロパティを簡略に記載
        //◯◯表示用ファイル名
        public string InifileDisplayFileName
        {
            // Re-read whenever OnChanged_DisplayFileName or ReflectViewModelLabel raises a change
            // for InifileDisplayFileName.
            get
            {
                // Only an exactly empty name triggers the placeholder; a null DisplayFileName is
                // not equal to "" and is returned as null by the else branch.
                if (model.DisplayFileName == "")
                {
                    // The placeholder is localized text from LabelDictionary, so a language switch
                    // changes it; ReflectViewModelLabel re-notifies this property for that reason.
                    return GsensorInifileDisplayFileNameNoFile;
                }
                else
                {
                    // Within this class only OnClick_InifileSaveButton sets DisplayFileName;
                    // PCFileOpen sets just the directory, so after a load this shows whatever name
                    // the model already held.
                    return model.DisplayFileName;
                }
            }
        }

        //------------------------------------------------
        //モデルのプロパティを簡略に記載
        //◯◯表示用ファイルパス
        public string SelectFilePath
        {
            // Same pattern as InifileDisplayFileName, driven by model.DisplayFilePath and notified
            // through OnChanged_DisplayFilePath.
            get
            {
                if (model.DisplayFilePath == "")
                {
                    // Localized default text shown until a load or save has stored a directory in
                    // model.DisplayFilePath.
                    return GsensorSelectFilePathALVERO010;
                }
                else
                {
                    // Holds only the directory part, taken with Path.GetDirectoryName after a
                    // successful load or save.
                    return model.DisplayFilePath;
                }
            }
        }

        //------------------------------------------------
        //コンボボックスのインデックスを返す変数
        public int WakeUpHPFComboBoxSelectedIndex
        {
            // The index is normally derived from the model rather than from the backing field, so
            // the combo follows model changes made anywhere.
            get
            {
                // A negative stored index, such as the selector's -1 for no selection, is echoed
                // back unchanged instead of being recomputed from the model.
                if (_WakeUpHPFComboBoxSelectedIndex < 0)
                {
                    return _WakeUpHPFComboBoxSelectedIndex;
                }
                else
                {
                    // Starts at 0, so when HPF is on but the level is none of the four listed
                    // cases, the combo shows the first entry.
                    int index = 0;
                    // HPF off always maps to index 0, whatever level the model still holds.
                    if (model.IsGSensorWekeUpHPFOn == true)
                    {
                        // Example: HPF on with level High gives index 3, the fourth entry of
                        // WakeUpHPFComboItemSource, which LabelDictionary fills from the key
                        // GsensorComboBoxWakeUpHPFHigh.
                        switch (model.GSensorWakeUpHPFFrequencyState)
                        {

                            case GSensorWakeUpHPFFrequencyLevel.MAX: index = 4; break;

                            case GSensorWakeUpHPFFrequencyLevel.High: index = 3; break;

                            case GSensorWakeUpHPFFrequencyLevel.Middle: index = 2; break;

                            case GSensorWakeUpHPFFrequencyLevel.Low: index = 1; break;
                        }
                    }
                    else
                    {
                        index = 0;
                    }
                    return index;
                }
            }

            // Inverse of the getter: 0 turns HPF off, and 1 to 4 turn it on and pick Low, Middle,
            // High or MAX in that order.
            set
            {
                // Stored first so that a negative value written here is what the getter returns
                // next.
                _WakeUpHPFComboBoxSelectedIndex = value;

                if (value == 0)
                {
                    // Turning HPF off leaves the model's frequency level untouched, so choosing a
                    // level again later restores it.
                    ChangeSelectGSensorWekeUpHPFState(false);
                }
                else if (value > 0)
                {
                    // The on flag is set before the level; both calls write only when the model
                    // value actually differs.
                    ChangeSelectGSensorWekeUpHPFState(true);

                    // A value above 4 turns HPF on without changing the level; a negative value
                    // skips both branches and changes neither flag nor level.
                    switch (value)
                    {
                        case 1: ChangeSelectGSensorWekeUpHPFFrequencyState(GSensorWakeUpHPFFrequencyLevel.Low); break;

                        case 2: ChangeSelectGSensorWekeUpHPFFrequencyState(GSensorWakeUpHPFFrequencyLevel.Middle); break;

                        case 3: ChangeSelectGSensorWekeUpHPFFrequencyState(GSensorWakeUpHPFFrequencyLevel.High); break;

                        case 4: ChangeSelectGSensorWekeUpHPFFrequencyState(GSensorWakeUpHPFFrequencyLevel.MAX); break;
                    }
                }
                // Called for every write, including negative or unchanged indexes, so any combo
                // interaction marks the settings as changed.
                model.SettingValueChange();
            }
        }

        //------------------------------------------------
        //コンボボックスのインデックスを返す変数
        public int MeasurementHPFComboBoxSelectedIndex
        {
            // Same mapping as WakeUpHPFComboBoxSelectedIndex, read from the measurement HPF flag
            // and level; a negative backing value is passed through.
            get
            {
                if (_MeasurementHPFComboBoxSelectedIndex < 0)
                {
                    return _MeasurementHPFComboBoxSelectedIndex;
                }
                else
                {
                    // Example: measurement HPF on with level Middle gives 2, the entry filled from
                    // GsensorComboBoxMeasurementHPFMiddle; HPF off gives 0.
                    int index = 0;
                    if (model.IsGSensorMeasurementHPFOn == true)
                    {
                        switch (model.GSensorMeasurementHPFFrequencyState)
                        {

                            case GSensorMeasurementHPFFrequencyLevel.MAX: index = 4; break;

                            case GSensorMeasurementHPFFrequencyLevel.High: index = 3; break;

                            case GSensorMeasurementHPFFrequencyLevel.Middle: index = 2; break;

                            case GSensorMeasurementHPFFrequencyLevel.Low: index = 1; break;
                        }
                    }
                    else
                    {
                        index = 0;
                    }
                    return index;
                }
            }

            // Index 0 turns measurement HPF off; indexes 1 to 4 turn it on and select Low, Middle,
            // High or MAX.
            set
            {
                _MeasurementHPFComboBoxSelectedIndex = value;

                if (value == 0)
                {
                    ChangeSelectGSensorMeasurementHPFState(false);
                }
                else if (value > 0)
                {
                    // Flag before level, mirroring the wake-up setter; each Change method logs and
                    // writes only when the value differs.
                    ChangeSelectGSensorMeasurementHPFState(true);

                    switch (value)
                    {
                        case 1: ChangeSelectGSensorMeasurementHPFFrequencyState(GSensorMeasurementHPFFrequencyLevel.Low); break;

                        case 2: ChangeSelectGSensorMeasurementHPFFrequencyState(GSensorMeasurementHPFFrequencyLevel.Middle); break;

                        case 3: ChangeSelectGSensorMeasurementHPFFrequencyState(GSensorMeasurementHPFFrequencyLevel.High); break;

                        case 4: ChangeSelectGSensorMeasurementHPFFrequencyState(GSensorMeasurementHPFFrequencyLevel.MAX); break;
                    }
                }
                // Runs even when value is negative or unchanged.
                model.SettingValueChange();
            }
        }

        //------------------------------------------------
        //振動検知感度初めに機能制限のために表示するラジオボタン
        public bool IsSelectGsensorRadioWakeUpSensitiveOFFEasy
        {
            // True only when the stored sensitivity equals exactly 0.
            get
            {
                if (model.GSensorSensitive == (int)GsensorRadioWakeUpSensitive.OFF)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // A false write is ignored, so when the radio group unchecks the previously selected
            // button, the value the newly checked button just wrote is not reset.
            set
            {
                if (true == value)
                {
                    // Sets the model value directly; the radios are refreshed only when the model
                    // reports GSensorSensitive and OnChanged_GSensorSensitive re-raises all four.
                    model.GSensorSensitive = (int)GsensorRadioWakeUpSensitive.OFF;                    
                    
                    model.SettingValueChange();
                }
            }
        }

        //------------------------------------------------
        //振動検知感度に機能制限のために表示するラジオボタン
        public bool IsSelectGsensorRadioWakeUpSensitiveLowEasy
        {
            // True only when the stored sensitivity equals exactly 85.
            get
            {
                if (model.GSensorSensitive == (int)GsensorRadioWakeUpSensitive.Low)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // As with the OFF radio, only a true write changes the model.
                if (true == value)
                {
                    model.GSensorSensitive = (int)GsensorRadioWakeUpSensitive.Low;                    
                    
                    model.SettingValueChange();
                }
            }
        }

        //------------------------------------------------
        //振動検知感度に機能制限のために表示するラジオボタン
        public bool IsSelectGsensorRadioWakeUpSensitiveMiddleEasy
        {
            // True only when the stored sensitivity equals exactly 90.
            get
            {
                if (model.GSensorSensitive == (int)GsensorRadioWakeUpSensitive.Middle)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Writes 90 and marks the settings as changed; false is ignored.
                if (true == value)
                {
                    model.GSensorSensitive = (int)GsensorRadioWakeUpSensitive.Middle;                    
                    
                    model.SettingValueChange();
                }
            }
        }

        //------------------------------------------------
        //振動検知感度に機能制限のために表示するラジオボタン
        public bool IsSelectGsensorRadioWakeUpSensitiveHighEasy
        {
            // True only when the stored sensitivity equals exactly 95.
            get
            {
                if (model.GSensorSensitive == (int)GsensorRadioWakeUpSensitive.High)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Writes 95 and marks the settings as changed; false is ignored.
                if (true == value)
                {
                    model.GSensorSensitive = (int)GsensorRadioWakeUpSensitive.High;                    
                    
                    model.SettingValueChange();
                }
            }
        }

        //------------------------------------------------
        //コンボボックスのリスト
        public ObservableCollection<string> WakeUpHPFComboItemSource { get; set; }

        //------------------------------------------------
        //コンボボックスのリスト
        public ObservableCollection<string> MeasurementHPFComboItemSource { get; set; }

        //------------------------------------------------
        //モデルのイベントテーブル
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        //------------------------------------------------
        //シンプルモード有効の真偽値
        private bool _IsGsensorSimpleSetting_Enabled { get; set; } = true;

        //------------------------------------------------
        //シンプルモードの明るさを数値で返す変数
        private double _GsensorSimpleSetting_Opacity { get; set; } = 1;

        //------------------------------------------------
        //適用ボタンの有効無効の真偽値
        private bool _IsReflectSetting_Enabled { get; set; } = true;

        //------------------------------------------------
        //コンストラクタ
        public GSensorTabViewModel(ALVERO010Model model, DialogViewModel dialogViewModel) : base(TabType.GSensor, model)
        {
            //各Viewで使用するダイアログのViewModelの作成
            this.DialogViewModel = dialogViewModel;

            //コンボボックスのリストの初期値を5つ登録
            WakeUpHPFComboItemSource = new ObservableCollection<string>
            {
                "", "", "", "", "",
            };

            //コンボボックスのリストの初期値を5つ登録
            MeasurementHPFComboItemSource = new ObservableCollection<string>
            {
                "", "", "", "", "",
            };



            //------------------------------------------------
            //テーブルに登録する
            LabelDictionary = new Dictionary<string, Action<string>>()
            {

                {"GSensorOK",s => { GSensorOK = s;}},
                {"GsensorLabelGsensorUseDescription",s => { GsensorLabelGsensorUseDescription = s;}},
                {"GsensorLabelSettingsDescription",s => { GsensorLabelSettingsDescription = s;}},
                {"GsensorLabelLoadsettingsDescription",s => { GsensorLabelLoadsettingsDescription = s;}},
                {"GsensorLabelLoadedFilePath",s => { GsensorLabelLoadedFilePath = s;}},
                {"GsensorLabelLoadedFile",s => { GsensorLabelLoadedFile = s;}},
                {"GsensorButtonFileSelection",s => { GsensorButtonFileSelection = s;}},
                {"GsensorLabelGSensorWakeUpSensitiveDescriptionEasy",s => { GsensorLabelGSensorWakeUpSensitiveDescriptionEasy = s;}},
                {"GSensorLabelGSensorWakeUpSensitiveEasy",s => { GSensorLabelGSensorWakeUpSensitiveEasy = s;}},
                {"GsensorRadioWakeUpSensitiveOFFEasy",s => { GsensorRadioWakeUpSensitiveOFFEasy = s;}},
                {"GsensorRadioWakeUpSensitiveLowEasy",s => { GsensorRadioWakeUpSensitiveLowEasy = s;}},
                {"GsensorRadioWakeUpSensitiveMiddleEasy",s => { GsensorRadioWakeUpSensitiveMiddleEasy = s;}},
                {"GsensorRadioWakeUpSensitiveHighEasy",s => { GsensorRadioWakeUpSensitiveHighEasy = s;}},
                {"GsensorLabelSensitivityCheckDescriptionEasy",s => { GsensorLabelSensitivityCheckDescriptionEasy = s;}},
                {"GsensorButtonSensitivityCheckEasy",s => { GsensorButtonSensitivityCheckEasy = s;}},
                {"GSensorLabelGSensorWakeUpSensitive",s => { GSensorLabelGSensorWakeUpSensitive = s;}},
                {"GsensorLabelGSensorWakeUpSensitiveDescription",s => { GsensorLabelGSensorWakeUpSensitiveDescription = s;}},
                {"GsensorLabelGSensorWakeUpSensitiveSettingPercent",s => { GsensorLabelGSensorWakeUpSensitiveSettingPercent = s;}},
                {"GsensorLabelGSensorWakeUpSensitiveSettingDescription",s => { GsensorLabelGSensorWakeUpSensitiveSettingDescription = s;}},
                {"GsensorLabelWakeUpHPFDescription",s => { GsensorLabelWakeUpHPFDescription = s;}},
                {"GsensorComboBoxWakeUpHPFOFF",s => { WakeUpHPFComboItemSource[0] = s;}},
                {"GsensorComboBoxWakeUpHPFLow",s => { WakeUpHPFComboItemSource[1] = s;}},
                {"GsensorComboBoxWakeUpHPFMiddle",s => { WakeUpHPFComboItemSource[2] = s;}},
                {"GsensorComboBoxWakeUpHPFHigh",s => { WakeUpHPFComboItemSource[3] = s;}},
                {"GsensorComboBoxWakeUpHPFMAX",s => { WakeUpHPFComboItemSource[4] = s;}},
                {"GsensorLabelSensitivityCheckDescription",s => { GsensorLabelSensitivityCheckDescription = s;}},
                {"GsensorButtonSensitivityCheck",s => { GsensorButtonSensitivityCheck = s;}},
                {"GSensorLabelGSensorMeasurementSetting",s => { GSensorLabelGSensorMeasurementSetting = s;}},
                {"GsensorLabelMeasurementSettingDescription",s => { GsensorLabelMeasurementSettingDescription = s;}},
                {"GsensorLabelMeasurementSettingNoiseDescription",s => { GsensorLabelMeasurementSettingNoiseDescription = s;}},
                {"GsensorComboBoxMeasurementHPFOFF",s => { MeasurementHPFComboItemSource[0] = s;}},
                {"GsensorComboBoxMeasurementHPFLow",s => { MeasurementHPFComboItemSource[1] = s;}},
                {"GsensorComboBoxMeasurementHPFMiddle",s => { MeasurementHPFComboItemSource[2] = s;}},
                {"GsensorComboBoxMeasurementHPFHigh",s => { MeasurementHPFComboItemSource[3] = s;}},
                {"GsensorComboBoxMeasurementHPFMAX",s => { MeasurementHPFComboItemSource[4] = s;}},
                {"GsensorButtonSaveSetting",s => { GsensorButtonSaveSetting = s;}},
                {"GsensorButtonSaveSettingCancel",s => { GsensorButtonSaveSettingCancel = s;}},
                {"GsensorLabelSaveSettingDescription",s => { GsensorLabelSaveSettingDescription = s;}},
                {"GsensorLabelSaveFileNameRule",s => { GsensorLabelSaveFileNameRule = s;}},
                {"GsensorSelectFilePathALVERO010",s => { GsensorSelectFilePathALVERO010 = s;}},
                {"GsensorInifileDisplayFileNameNoFile",s => { GsensorInifileDisplayFileNameNoFile = s;}},
                {"InifileSelectDialogAllFiles",s => { InifileSelectDialogAllFiles = s;}},
                {"InifileSelectDialogTitle",s => { InifileSelectDialogTitle = s;}},

        };

            //------------------------------------------------
            //可変テキストラベルを反映させる
            ReflectViewModelLabel();

            //------------------------------------------------
            //設定のプロパティに変更があれば、表示を変える
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>
            {
                {"GSensorSensitive", OnChanged_GSensorSensitive},
                {"IsGSensorWekeUpHPFOn", OnChanged_WakeUpHPFComboBox},
                {"GSensorWakeUpHPFFrequencyState", OnChanged_WakeUpHPFComboBox},
                {"IsGSensorMeasurementHPFOn", OnChanged_MeasurementHPFComboBox},
                {"GSensorMeasurementHPFFrequencyState", OnChanged_MeasurementHPFComboBox},
                {"IsGSensorAdvancedSetting_state", OnChanged_IsGSensorAdvancedSetting_state},//200113
                {"IsReflectSetting_state", OnChanged_IsReflectSetting_state},
                {"DisplayFileName", OnChanged_DisplayFileName},
                {"DisplayFilePath", OnChanged_DisplayFilePath},
            };
        }

        //------------------------------------------------
        //モデルのプロパティ変更時の処理
        //OnPropertyChangedで変更通知
        void OnChanged_GSensorSensitive(object sender, PropertyChangedEventArgs e)
        {
            // A single sensitivity change can uncheck one radio and check another, so the numeric
            // input and all four radio flags are re-raised together.
            OnPropertyChanged("GSensorSensitiveInput");
            OnPropertyChanged("IsSelectGsensorRadioWakeUpSensitiveOFFEasy");
            OnPropertyChanged("IsSelectGsensorRadioWakeUpSensitiveLowEasy");
            OnPropertyChanged("IsSelectGsensorRadioWakeUpSensitiveMiddleEasy");
            OnPropertyChanged("IsSelectGsensorRadioWakeUpSensitiveHighEasy");
        }

        //------------------------------------------------
        //モデルのプロパティ変更時の処理
        //OnPropertyChangedで変更通知
        void OnChanged_WakeUpHPFComboBox(object sender, PropertyChangedEventArgs e)
        {
            // Registered for both IsGSensorWekeUpHPFOn and GSensorWakeUpHPFFrequencyState, because
            // the getter depends on both.
            OnPropertyChanged("WakeUpHPFComboBoxSelectedIndex");
        }

        //------------------------------------------------
        //モデルのプロパティ変更時の処理
        //OnPropertyChangedで変更通知
        void OnChanged_MeasurementHPFComboBox(object sender, PropertyChangedEventArgs e)
        {
            // Registered for both IsGSensorMeasurementHPFOn and
            // GSensorMeasurementHPFFrequencyState.
            OnPropertyChanged("MeasurementHPFComboBoxSelectedIndex");
        }

        //------------------------------------------------
        //モデルのプロパティ変更時の処理
        //OnPropertyChangedで変更通知
        void OnChanged_DisplayFileName(object sender, PropertyChangedEventArgs e)
        {
            // The view re-reads InifileDisplayFileName, which applies the empty-name placeholder
            // rule again.
            OnPropertyChanged("InifileDisplayFileName");
        }

        //------------------------------------------------
        //モデルのプロパティ変更時の処理
        //OnPropertyChangedで変更通知
        void OnChanged_DisplayFilePath(object sender, PropertyChangedEventArgs e)
        {
            // The view re-reads SelectFilePath, which applies the empty-path placeholder rule
            // again.
            OnPropertyChanged("SelectFilePath");
        }

        //------------------------------------------------
        //GSensor　振動検知感度の表示用
        public int? GSensorSensitiveInput
        {
            // The int is converted to int?, so the getter never returns null, even after the user
            // has cleared the field.
            get { return model.GSensorSensitive; }

            set
            {
                // Input is clamped to 0 to 100: null or -5 becomes 0 and 150 becomes 100.
                if (value == null || value < 0)
                    model.GSensorSensitive = 0;
                else if (value > 100)
                    model.GSensorSensitive = 100;
                else if (value >= 0 && 100 >= value)
                    model.GSensorSensitive = value.Value;
                
                // Marks the settings as changed even when the clamped value equals the stored one.
                model.SettingValueChange();
            }
        }

        //------------------------------------------------
        //GSensor　「ウェイクアップHPF」にチェックが入った時の処理
        public void ChangeSelectGSensorWekeUpHPFState(bool IsGSensorWekeUpHPFOn)
        {
            // Writing only on a real change keeps the log free of repeated entries when the same
            // combo item is picked again.
            if (model.IsGSensorWekeUpHPFOn != IsGSensorWekeUpHPFOn)
            {
                // The log line records the new flag as True or False after the arrow.
                ALVEROLogManager.WriteLogInfo("GSensorTab;  Change select GSensor WekeUp HPF On >> " + IsGSensorWekeUpHPFOn.ToString());
                model.IsGSensorWekeUpHPFOn = IsGSensorWekeUpHPFOn;
            }
        }

        //------------------------------------------------
        //GSensor　「測定HPF」にチェックが入った時の処理
        public void ChangeSelectGSensorMeasurementHPFState(bool IsGSensorMeasurementHPFOn)
        {
            // Same guard as the wake-up flag: log and write only when the measurement flag
            // changes.
            if (model.IsGSensorMeasurementHPFOn != IsGSensorMeasurementHPFOn)
            {
                ALVEROLogManager.WriteLogInfo("GSensorTab;  Change select GSensor Measurement HPF On >> " + IsGSensorMeasurementHPFOn.ToString());
                model.IsGSensorMeasurementHPFOn = IsGSensorMeasurementHPFOn;
            }
        }

        //------------------------------------------------
        //GSensor　「MAX」「High」「Middle」「Low」の時の処理
        public void ChangeSelectGSensorWekeUpHPFFrequencyState(GSensorWakeUpHPFFrequencyLevel frequency)
        {
            // The level is compared and written after the on flag has been set by the combo
            // setter.
            if (model.GSensorWakeUpHPFFrequencyState != frequency)
            {
                // The enum name, such as Low or MAX, is written to the log.
                ALVEROLogManager.WriteLogInfo("GSensorTab;  Change select GSensor WekeUp HPF Frequency >> " + frequency.ToString());
                model.GSensorWakeUpHPFFrequencyState = frequency;
            }
        }

        //------------------------------------------------
        //GSensor　「MAX」「High」「Middle」「Low」の時の処理
        public void ChangeSelectGSensorMeasurementHPFFrequencyState(GSensorMeasurementHPFFrequencyLevel frequency)
        {
            // Measurement level counterpart; unchanged levels produce no log and no write.
            if (model.GSensorMeasurementHPFFrequencyState != frequency)
            {
                ALVEROLogManager.WriteLogInfo("GSensorTab;  Change select GSensor Measurement HPF Frequency >> " + frequency.ToString());
                model.GSensorMeasurementHPFFrequencyState = frequency;
            }
        }

        //200110改修　言語切り替え反映処理
        /// <summary>
        /// 可変テキストラベルを反映させる
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            //ビューから操作された数値を取得
            int inputwakeUp = WakeUpHPFComboBoxSelectedIndex;
            // Both indexes are read before LabelManager.BindLanguageViewModel rewrites the label
            // texts, so the selection in effect can be reapplied afterwards.
            int inputMeasurement = MeasurementHPFComboBoxSelectedIndex;

            //地震検知用コンボボックスの文言を書き換える
            LabelManager.BindLanguageViewModel(this);
            // The combo lists stay the same instances with their items changed in place, so the
            // list properties are notified explicitly.
            OnPropertyChanged("WakeUpHPFComboItemSource");

            //計測用コンボボックスの文言を書き換える
            OnPropertyChanged("MeasurementHPFComboItemSource");

            //未保存の数字を代入し直し
            WakeUpHPFComboBoxSelectedIndex = inputwakeUp;
            // Goes through the setters, which call the Change methods and
            // model.SettingValueChange; because the constructor calls this method, building the
            // view model also runs these calls.
            MeasurementHPFComboBoxSelectedIndex = inputMeasurement;
            // The index setters raise no notification themselves, so both are raised here.
            OnPropertyChanged("WakeUpHPFComboBoxSelectedIndex");
            OnPropertyChanged("MeasurementHPFComboBoxSelectedIndex");

            //その他の文言を書き換える
            OnPropertyChanged("SelectFilePath");
            // Both placeholders are localized, so the path and file name displays are refreshed
            // after the labels change.
            OnPropertyChanged("InifileDisplayFileName");
        }

        //------------------------------------------------
        //各種プロパティ値変更時のイベントハンドラ
        //ここから枝分かれ
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Any exception thrown by lookup or by a handler is caught and dropped here, so it
            // never reaches the model's notifier.
            try
            {
                // Property names without an entry in ModelEventHandlerTbl are ignored; a null
                // PropertyName makes ContainsKey throw, and the catch absorbs it.
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    // One handler per name; the wake-up and measurement handlers are each shared
                    // by two names.
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch
            {

            }
        }

        //200113　プロパティ
        //詳細設定の表示状態を返すプロパティ
        public bool IsGsensorAdvancedSetting_Visible
        {
            // Mirrors model.IsGSensorAdvancedSetting_state with no stored copy.
            get
            {
                return model.IsGSensorAdvancedSetting_state;                
            }
        }

        //200113　プロパティ
        //詳細設定中はシンプルモードが無効になるプロパティ
        public bool IsGsensorSimpleSetting_Enabled
        {
            get
            {
                // The backing field is recomputed on every read, so it always equals the opposite
                // of the advanced flag: advanced mode disables the simple controls.
                if (true == model.IsGSensorAdvancedSetting_state)
                {
                    //無効状態にするとき
                    _IsGsensorSimpleSetting_Enabled = false;
                }
                else
                {
                    //有効状態にするとき
                    _IsGsensorSimpleSetting_Enabled = true;
                }
                // Returns the value just computed; the field keeps no separate state between
                // reads.
                return _IsGsensorSimpleSetting_Enabled; 
            }
        }

        //200117改修　プロパティ
        //GsensorSimpleSettingのUI暗めを作る用
        public double GsensorSimpleSetting_Opacity
        {
            get
            {
                // Example: advanced mode on gives 0.5, which dims the simple controls; off gives
                // 1, fully opaque.
                if (true == model.IsGSensorAdvancedSetting_state)
                {
                    //不透明度を下げる場合
                    _GsensorSimpleSetting_Opacity = 0.5;
                }
                else
                {
                    //不透明度を上げる場合
                    _GsensorSimpleSetting_Opacity = 1;   
                }
                // Recomputed on each read, just like IsGsensorSimpleSetting_Enabled.
                return _GsensorSimpleSetting_Opacity;
            }
        }
        //200113改修
        //各種プロパティ値変更時のイベントハンドラ
        void OnChanged_IsGSensorAdvancedSetting_state(object sender, PropertyChangedEventArgs e)
        {
            // All three getters depend on IsGSensorAdvancedSetting_state, so one model change
            // raises all three.
            OnPropertyChanged("IsGsensorAdvancedSetting_Visible");
            OnPropertyChanged("IsGsensorSimpleSetting_Enabled");
            //200117追加　シンプルモードの不透明さを更新させる文言
            OnPropertyChanged("GsensorSimpleSetting_Opacity");
        }

        //200113追加　プロパティ
        //適用ボタンの有効無効プロパティ
        public bool IsReflectSetting_Enabled
        {
            get
            {
                // The apply button follows model.IsReflectSetting_state, which this class sets to
                // true after a successful load or save.
                if (true == model.IsReflectSetting_state)
                {
                    _IsReflectSetting_Enabled = true;
                }
                else
                {
                    _IsReflectSetting_Enabled = false;
                }
                // Recomputed on each read; the field holds no state of its own.
                return _IsReflectSetting_Enabled;
            }
        }
        //200113追加
        //各種プロパティ値変更時のイベントハンドラ
        void OnChanged_IsReflectSetting_state(object sender, PropertyChangedEventArgs e)
        {
            // Raised when the model reports IsReflectSetting_state.
            OnPropertyChanged("IsReflectSetting_Enabled");
        }

        //200203追加
        //Iniファイル選択ボタンイベントハンドラ
        public void OnClick_InifileSelectButton()
        {
            // Unsaved changes must be confirmed before a file load can replace them.
            if (model.IsSettingValueChange == true)
            {
                // Shows the InifileUnsavedWarning dialog with two "\n\n" arguments and passes a
                // callback that receives the user's choice.
                this.DialogViewModel.OpenDialog("InifileUnsavedWarning", new string[]
                {
                    "\n\n",
                    "\n\n"
                }, 
                result =>
                {
                    // Only MessageBoxResult.OK continues to the load; any other result leaves the
                    // model unchanged.
                    if (result ==MessageBoxResult.OK)
                    {
                        PCFileOpen();
                    }
                });
            }
            else
            {
                // Without unsaved changes the file dialog opens directly.
                PCFileOpen();
            }
        }

        //------------------------------------------------
        //Iniファイル参照ボタンイベントハンドラ
        public void PCFileOpen()
        {
            //最後に保存した場所を初期値とする
            string getdir = model.GetGsensorSettingDirectory();
            // A new dialog is created on each call and replaces the one stored in OpenDialog.
            this.OpenDialog = new System.Windows.Forms.OpenFileDialog();

            //文言も入れておく
            this.OpenDialog.InitialDirectory = getdir;
            // Example: if InifileSelectDialogAllFiles is "All Files", the filter becomes "ini
            // Files(*.ini)|*.ini|All Files|*.*".
            this.OpenDialog.Filter = "ini Files(*.ini)|*.ini" + "|" + this.InifileSelectDialogAllFiles + "|*.*";
            // The title comes from localized text, so it follows the current language.
            this.OpenDialog.Title = this.InifileSelectDialogTitle;

            //ダイアログのボタン選択が「OK」以外だった場合
            if (System.Windows.Forms.DialogResult.OK != this.OpenDialog.ShowDialog())
            {
                // Cancelling returns before any model state has been touched.
                return;//ダイアログ自体を処理終了
            }

            //一時的な保存場所に現在のモデルのデータを作る。
            var tempinifilestate = model.InifileState;
            // State and path are saved so that both failure branches can put them back.
            var tempSelectFilePath = model.InifileSelectFilePath;

            //モデルのIniファイル状態を読み込みでけんさする設定に切り替え　その時、検査したいファイル名を設定
            model.InifileState = ALVERO010Model.INIFILE_STATE.READ;

            // The model is switched to READ and given the chosen path before ReflectInifileData
            // runs.
            model.InifileSelectFilePath = OpenDialog.FileName;

            //モデルに取得先のパス情報を引き渡しが終わったら、iniファイルの中身を読み込んで、
            //ファイルチェックを行う。
            model.ReflectInifileData();

            // Two checks in order: the file name first, then inifileInfo.Verify with
            // STATE.CONNECTED; each failure has its own dialog.
            if (model.InifileNameCheck() == true)
            {
                // Only when both checks pass does the model take the loaded file as current: the
                // directory is shown, the apply button is enabled, and the unsaved flag is
                // cleared.
                if (model.inifileInfo.Verify(ALVERO010Model.STATE.CONNECTED) == true)
                {
                    //ファイル名状態をもとに戻す
                    model.IsGsensorNoFilePathName_state = false;

                    //表示用にファイルパスからディレクトリ部分を取り出す
                    model.DisplayFilePath = System.IO.Path.GetDirectoryName(model.InifileSelectFilePath);

                    //各タブがビューと繋がっていることを確認させてから動作させる
                    model.IsReflectReady = true;

                    //iniファイル選択が完了したダイアログを表示。
                    this.DialogViewModel.OpenDialog("InifileSelect_Success");

                    //適用ボタンを有効化する変数を更新
                    model.IsReflectSetting_state = true;

                    //未保存の変更なしの状態に戻す
                    model.IsSettingValueChange = false;
                }
                else
                {
                    //iniファイルの処理を中断したときに、保存ダイアログの変数を元に戻す
                    model.InifileState = tempinifilestate;
                    // Puts back the state and select path captured before the read.
                    model.InifileSelectFilePath = tempSelectFilePath;

                    //iniファイル選択が不完了だったダイアログを表示。
                    this.DialogViewModel.OpenDialog("InifileSelect_ValueFailed");

                    //読み込み結果を成功に戻す
                    model.InifileResult = ALVERO010Model.INIFILE_READ_STATE.SUCCESS;
                }
            }
            else
            {
                //iniファイルの処理を中断したときに、保存ダイアログの変数を元に戻す
                model.InifileState = tempinifilestate;
                // The name-check failure restores the same two values but, unlike the Verify
                // failure branch, does not reset InifileResult.
                model.InifileSelectFilePath = tempSelectFilePath;

                //iniファイル選択が不完了だったダイアログを表示。
                this.DialogViewModel.OpenDialog("InifileSelect_NameFailed");
            }
        }

        //------------------------------------------------
        //Iniファイル保存ボタンイベントハンドラ
        public void OnClick_InifileSaveButton()
        {
            // Outside advanced mode, the HPF settings are reset to defaults before saving, so a
            // simple-mode save carries the default HPF values.
            if (model.IsGSensorAdvancedSetting_state == false)
            {
                // This reset happens before the save dialog opens, so it still applies when the
                // user then cancels.
                model.GsensorHPFReturnToDefault();
            }

            //最後に保存した場所を初期値とする
            string getdir = model.GetGsensorSettingDirectory();

            //日時をファイル名に込めたiniファイル名を初期値とする
            string fileextention = "ini";
            // The "yyMMddHHmmss" format yields twelve digits, so the proposed name is those digits
            // followed by "_gsensor.ini".
            string filename = System.DateTime.Now.ToString("yyMMddHHmmss") + "_gsensor."
                                    + fileextention;
            // A new SaveFileDialog is created on each click and stored in SaveDialog.
            this.SaveDialog
                = new System.Windows.Forms.SaveFileDialog();
            // The proposed name is only a default; the user can change it in the dialog.
            SaveDialog.FileName = filename;
            // Starts in the directory the model reports as the last G-sensor settings location.
            SaveDialog.InitialDirectory = getdir;
            // Same two-entry filter as the load dialog, with the localized all-files label.
            SaveDialog.Filter = "ini Files(*.ini)|*.ini" + "|" + this.InifileSelectDialogAllFiles + "|*.*";
            // The same localized title is shared with the load dialog.
            SaveDialog.Title = this.InifileSelectDialogTitle;

            //ダイアログのボタン選択が「OK」以外だった場合
            if (System.Windows.Forms.DialogResult.OK != this.SaveDialog.ShowDialog())
            {
                // Returns before any ini state change; only the HPF reset above has already run.
                return;//ダイアログ自体を処理終了
            }

            //一時的な保存場所に現在のモデルのデータを作る。
            var tempinifilestate = model.InifileState;
            // Snapshot used by both failure branches to undo the switch to WRITE.
            var tempSaveFilePath = model.InifileSaveFilePath;

            //モデルのIniファイル状態を書き込みでけんさする設定に切り替え　その時、検査したいファイル名を設定
            model.InifileState = ALVERO010Model.INIFILE_STATE.WRITE;

            // The path is set before CreateInifileData, and the checks below then validate the
            // result.
            model.InifileSaveFilePath = SaveDialog.FileName;

            //モデルに保存先のパス情報を引き渡しが終わったら、新規にiniファイルを作成して、ファイルチェックを行う。
            model.CreateInifileData();

            // Name check first, then Verify with STATE.CONNECTED; both failures show the same
            // InifileSave_Failed dialog.
            if (model.InifileNameCheck() == true)
            {
                // On success both the directory and the file name are displayed, but unlike a
                // load, IsSettingValueChange is left as it was.
                if (model.inifileInfo.Verify(ALVERO010Model.STATE.CONNECTED) == true)
                {
                    //ファイル名状態をもとに戻す
                    model.IsGsensorNoFilePathName_state = false;

                    //表示用にファイルパスからディレクトリ部分とファイル名を取り出す
                    model.DisplayFilePath = System.IO.Path.GetDirectoryName(model.InifileSaveFilePath);
                    // Only the file name part is shown, for example "…_gsensor.ini" without its
                    // directory.
                    model.DisplayFileName = System.IO.Path.GetFileName(model.InifileSaveFilePath);

                    //各タブがビューと繋がっていることを確認させてから動作させる
                    model.IsReflectReady = true;

                    //iniファイル保存が完了したダイアログを表示。
                    this.DialogViewModel.OpenDialog("InifileSave_Success");

                    //適用ボタンを有効化する変数を更新
                    model.IsReflectSetting_state = true;
                }
                else
                {
                    //iniファイルの処理を中断したときに、保存ダイアログの変数を元に戻す
                    model.InifileState = tempinifilestate;
                    // Puts back the state and save path captured before the write.
                    model.InifileSaveFilePath = tempSaveFilePath;

                    //iniファイル保存が不完了だったダイアログを表示。
                    this.DialogViewModel.OpenDialog("InifileSave_Failed");
                }
            }
            else
            {
                //iniファイルの処理を中断したときに、保存ダイアログの変数を元に戻す
                model.InifileState = tempinifilestate;
                // Same restore as the Verify failure branch.
                model.InifileSaveFilePath = tempSaveFilePath;

                //iniファイル保存が不完了だったダイアログを表示。
                this.DialogViewModel.OpenDialog("InifileSave_Failed");
            }
        }
    }
}
