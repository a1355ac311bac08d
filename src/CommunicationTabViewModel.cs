/*
 * Presents a communication settings tab by exposing a shared settings model as bindable properties
 * for connection kind, Wi-Fi region, 5 GHz support and per-connection details. Most getters read
 * the model live and most setters write straight into it, so the model is the single source of
 * state. Model property-change events come in through ModelEventHandler, which looks up the
 * property name in ModelEventHandlerTbl and raises notifications for every view property derived
 * from it. The constructor must fill the region item list, the label setters and the handler table
 * before it calls ReflectViewModelLabel, which binds the label strings and reapplies the region
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace MineRel
{
    /// <summary>
    /// Communicationタブのバインド用クラスです。
    /// </summary>
    public class CommunicationTabViewModel : TabViewModelBase
    {
        // Communicationタブ　画面表示用文言
        public string CommunicationSelectWiFiRegionMessage { get; set; }
        /// <summary>
        /// These caption strings are assigned through the setter actions that the constructor
        /// registers in LabelDictionary under the same key names.
        /// </summary>
        public string CommunicationMessageDescription { get; set; }
        public string CommunicationMessageGroupTitle { get; set; }
        public string CommunicationRadioWiFiInfra { get; set; }
        public string CommunicationRadioWiFiPTP { get; set; }
        public string CommunicationRadioBluetooth { get; set; }
        public string CommunicationMessageWiFiInfra { get; set; }
        public string CommunicationMessageWiFiPTP { get; set; }
        public string CommunicationMessageBluetooth { get; set; }
        public string CommunicationMessageNotice { get; set; }
        public string CommunicationButtonWiFiInfraSetting { get; set; }
        public string CommunicationButtonWiFiPTPSetting { get; set; }
        public string CommunicationButtonSave { get; set; }
        /// <summary>
        /// The four RegionItem_* properties have no entry in LabelDictionary; the region keys write
        /// into WiFiRegionComboBoxItemsSource slots instead, so these properties keep their default
        /// values.
        /// </summary>
        public string RegionItem_Japan { get; set; }
        public string RegionItem_NorthAmerica { get; set; }
        public string RegionItem_Europe { get; set; }
        public string RegionItem_China { get; set; }
        public string CommunicationLabelPort { get; set; }

        /// <summary>
        /// 接続方法選択ラジオボタンが切り替わったことを示すフラグ
        /// </summary>
        public bool IsChangedSelectConnectKind { get; set; }

        /// <summary>
        /// ダイアログビューに対するアクセスクラスのバインド。
        /// </summary>
        public DialogViewModel DialogViewModel { get; set; }

        /// <summary>
        /// WiFiリージョン選択コンボボックスの現在 <br />
        /// 0..FCC, 1..ETSI, 2..Japan, 3..China
        /// </summary>
        private int _WiFiRegionComboBoxSelectedIndex { get; set; }
        /// <summary>
        /// Index into the region combo box, mapped to the model's region kind with an offset of
        /// one: index 0 stands for kind 1, index 3 for kind 4.
        /// </summary>
        public int WiFiRegionComboBoxSelectedIndex
        {
            get
            {
                // A negative backing value, such as -1 from a cleared selection, is returned as
                // is. Otherwise the model decides, so a stored 0 with a model kind of 3 reads back
                // as 2.
                return _WiFiRegionComboBoxSelectedIndex < 0 ? _WiFiRegionComboBoxSelectedIndex : (int)((ALVERO010Model)model).ALVERO010WiFiRegionKind - 1;
            }
            set
            {
                // The backing value is kept even when negative, so the getter can report "no
                // selection" without touching the model.
                _WiFiRegionComboBoxSelectedIndex = value;

                // Only a non-negative index is written to the model. For example, index 2 stores
                // kind 3, and the getter then yields 3 - 1 = 2.
                if (value >= 0)
                {
                    // WiFiリージョン
                    ((ALVERO010Model)model).ALVERO010WiFiRegionKind = (WiFiRegionKind)(value + 1);

                    // Index 0 gives kind 1, the case that the summary above lists as FCC.
                    if ((value + 1) == 1)
                    {
                        // The channel is compared as text, so only the exact strings "12" and "13"
                        // open the caution dialog. DialogViewModel must already be assigned when
                        // this runs.
                        if (((ALVERO010Model)model).ChannelWiFiPTP == "12" ||
                            ((ALVERO010Model)model).ChannelWiFiPTP == "13")
                        {
                            // チャネルが 12chまたは13chのままFCCが選択されたのでロックチャネルに変更する旨の案内ダイアログを表示する
                            // Display a dialog informing that the lock channel will be changed because FCC was selected while the channel is 12ch or 13ch.
                            this.DialogViewModel.OpenDialog("RegionChannelCaution");
                        }
                    }
                }
                // Marks the input as changed whether or not the index was valid.
                IsInputChanged = true;
            }
        }

        /// <summary>
        /// WiFiリージョン選択コンボボックスのアイテム
        /// </summary>
        public ObservableCollection<string> WiFiRegionComboBoxItemsSource { get; set; }

        /// <summary>
        /// WiFiインフラモード　5Ghz対応チェックボックスのチェック済フラグ
        /// </summary>
        public bool IsCheckedWiFi5GSupport
        {
            get
            {
                // There is no local copy; the checkbox state lives entirely in the model.
                return ((ALVERO010Model)model).IsWiFi5GSupport;
            }
            set
            {
                ((ALVERO010Model)model).IsWiFi5GSupport = value;
            }
        }

        /// <summary>
        /// 現在選択されているDST010接続方法
        /// </summary>
        public bool IsSelectConnectWiFiInfra
        {
            get
            {
                return ((ALVERO010Model)model).ALVERO010ConnectKind == ConnectKind.WiFiInfra;
            }
            set
            {
                // Only a transition to true is acted on, so the unchecking that a radio group
                // sends is ignored. The switch is also refused while the SSID or the IP text is
                // "-", which keeps the model on its previous kind.
                if (value && SSIDWiFiInfraValue.Equals("-") == false && IPAddressWiFiInfraValue.Equals("-") == false)
                {
                    ChangeSelectConnectKind(ConnectKind.WiFiInfra);
                    IsInputChanged = true;
                }
            }
        }
        public bool IsSelectConnectWiFiPTP
        {
            get
            {
                return ((ALVERO010Model)model).ALVERO010ConnectKind == ConnectKind.WiFiPTP;
            }
            set
            {
                // Same gate as the infrastructure option, using the PTP SSID and IP values.
                if (value && SSIDWiFiPTPValue.Equals("-") == false && IPAddressWiFiPTPValue.Equals("-") == false)
                {
                    ChangeSelectConnectKind(ConnectKind.WiFiPTP);
                    IsInputChanged = true;
                }
            }
        }
        public bool IsSelectConnectBluetooth
        {
            get
            {
                return ((ALVERO010Model)model).ALVERO010ConnectKind == ConnectKind.Bluetooth;
            }
            set
            {
                // Bluetooth has no "-" check; any request to select it is passed on to
                // ChangeSelectConnectKind.
                if (value)
                {
                    ChangeSelectConnectKind(ConnectKind.Bluetooth);
                    IsInputChanged = true;
                }
            }
        }

        /// <summary>
        /// 接続ラジオボタン 有効化フラグ （無効時はによるラジオボタン選択変更反映抑止機構あり）
        /// </summary>
        public bool IsEnableSelectConnectWiFiInfra
        {
            get
            {
                // A "-" placeholder in either field disables the option regardless of the model
                // flag. The same test guards the IsSelectConnectWiFiInfra setter.
                if (SSIDWiFiInfraValue.Equals("-") || IPAddressWiFiInfraValue.Equals("-"))
                {
                    return false;
                }

                // With both fields present, the model's IsSetConnectWiFiInfra flag decides.
                return ((ALVERO010Model)model).IsSetConnectWiFiInfra;
            }
        }

        public bool IsEnableSetupWiFiInfra
        {
            get
            {
                // The infrastructure setup button is enabled exactly when the model's USB mode
                // flag is true.
                return ((ALVERO010Model)model).ALVERO010UsbMode;
            }
        }

        public bool IsEnableSelectConnectWiFiPTP
        {
            get
            {
                if (SSIDWiFiPTPValue.Equals("-") || IPAddressWiFiPTPValue.Equals("-"))
                {
                    return false;
                }

                return ((ALVERO010Model)model).IsSetConnectWiFiPTP;
            }
        }

        public bool IsEnableSelectConnectBluetooth
        {
            get
            {
                return ((ALVERO010Model)model).IsSetConnectBluetooth;
            }
        }
        /// <summary>
        /// 接続ラジオボタン 有効化フラグの文字色
        /// </summary>
        public string ForegroundCaptionConnectWiFiInfra
        {
            get
            {
                // Caption colour follows the enable state; the values are colour names that WPF
                // can convert from text.
                return IsEnableSelectConnectWiFiInfra ? "Black" : "Gray";
            }
        }
        public string ForegroundCaptionConnectWiFiPTP
        {
            get
            {
                return IsEnableSelectConnectWiFiPTP ? "Black" : "Gray";
            }
        }
        public string ForegroundCaptionConnectBluetooth
        {
            get
            {
                return IsEnableSelectConnectBluetooth ? "Black" : "Gray";
            }
        }

        /// <summary>
        /// 接続ラジオボタン WiFiインフラ SSIDのヘッダ文字列
        /// </summary>
        private const string LABEL_HEADER_SSID = "SSID：";
        public string SSIDWiFiInfraLabel
        {
            get
            {
                return LABEL_HEADER_SSID;
            }
        }

        /// <summary>
        /// 接続ラジオボタン WiFiインフラ SSIDの値
        /// </summary>
        public string SSIDWiFiInfraValue
        {
            get
            {
                return ((ALVERO010Model)model).SSIDWiFiInfra;
            }
        }
        /// <summary>
        /// 接続ラジオボタン WiFiPTP SSIDの値
        /// </summary>
        public string SSIDWiFiPTPValue
        {
            get
            {
                return ((ALVERO010Model)model).SSIDWiFiPTP;
            }
        }
        /// <summary>
        /// 接続ラジオボタン WiFiインフラ IPAdressのヘッダ文字列
        /// </summary>
        private const string LABEL_HEADER_IPADRESS = "IP Address：";
        public string IPAddressWiFiInfraLabel
        {
            get
            {
                return LABEL_HEADER_IPADRESS;
            }
        }
        /// <summary>
        /// 接続ラジオボタン WiFiインフラ IPAdressの値
        /// </summary>
        public string IPAddressWiFiInfraValue
        {
            get
            {
                // With DHCP set to AUTO, the literal "AUTO" is shown instead of the stored
                // address. That text is not "-", so it passes the enable and selection checks.
                if (((ALVERO010Model)model).IsCheckedAutoIPAdressWiFiInfra == E2PROMConstants.WIFI_INFRA_DHCP.AUTO)
                {
                    return "AUTO";
                }
                // Otherwise the stored address is passed through unchanged, including a "-"
                // placeholder.
                return ((ALVERO010Model)model).IPAdressWiFiInfra;
            }
        }

        /// <summary>
        /// 接続ラジオボタン WiFiPTP chのヘッダ文字列
        /// </summary>
        private const string LABEL_HEADER_CHANNEL = "CH：";
        public string ChannelWiFiPTPLabel
        {
            get
            {
                return LABEL_HEADER_CHANNEL;
            }
        }

        /// <summary>
        /// 接続ラジオボタン WiFiPTP chの値
        /// </summary>
        public string ChannelWiFiPTPValue
        {
            get
            {
                return ((ALVERO010Model)model).ChannelWiFiPTP;
            }
        }

        /// <summary>
        /// 接続ラジオボタン WiFiPTP IPアドレスのヘッダ文字列
        /// </summary>
        public string IPAddressWiFiPTPLabel
        {
            get
            {
                return LABEL_HEADER_IPADRESS;
            }
        }

        /// <summary>
        /// 接続ラジオボタン WiFiPTP IPアドレスの値
        /// </summary>
        public string IPAddressWiFiPTPValue
        {
            get
            {
                return ((ALVERO010Model)model).IPAddressWiFiPTP;
            }
        }

        /// <summary>
        /// 接続ラジオボタン Bluetooth ポート番号の値
        /// </summary>
        public string ComPortNumberBTValue
        {
            get
            {
                // Returns the model's COM port text unchanged.
                return ((ALVERO010Model)model).ComPorNumberBluetooth;
            }
        }
        /// <summary>
        /// Autoモード　各設定変更ボタンの有効判定
        /// </summary>
        public bool IsEnableChangeWiFiPTPSetting
        {
            get 
            {
                // Passes the model flag straight through; it is refreshed by the lambda registered
                // in ModelEventHandlerTbl.
                return ((ALVERO010Model)model).IsEnableChangeWiFiPTPSetting;
            }
        }

        /// <summary>
        /// View の入力変化フラグ
        /// </summary>
        public new bool IsInputChanged
        {
            get
            {
                // The value always comes from the base class; this property hides the base
                // property only to change what its setter does.
                return base.IsInputChanged;
            }
            set
            {
                // The setter raises a change notification and nothing else, so the assigned true
                // or false does not change what the getter returns.
                OnPropertyChanged("IsInputChanged");
            }
        }

        /// <summary>
        /// Model側の変更イベントハンドラのテーブル
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();


        /// <summary>
        /// インスタンス初期化処理
        /// </summary>
        /// <param name="model">バインド元のユーザー設定モデル</param>
        /// <param name="dialogViewModel">ダイアログビューに対するアクセスクラスのバインド。</param>
        public CommunicationTabViewModel(ALVERO010Model model, DialogViewModel dialogViewModel)
            : base(TabType.Connection, model)
        {
            // 初期化
            WiFiRegionComboBoxItemsSource = new ObservableCollection<string>() { "", "", "", "" };

            // Assigned before ReflectViewModelLabel runs, because reapplying the region index can
            // open the caution dialog.
            this.DialogViewModel = dialogViewModel;

            // The item list is created above with four empty slots before this table, since the
            // region setters write by index in the order North America, Europe, Japan, China.
            LabelDictionary = new Dictionary<string, Action<string>>()
            {
                { "CommunicationSelectWiFiRegionMessage", (s) => this.CommunicationSelectWiFiRegionMessage = s },
                { "CommunicationMessageDescription", (s) => this.CommunicationMessageDescription = s },
                { "CommunicationMessageGroupTitle", (s) => this.CommunicationMessageGroupTitle = s },
                { "CommunicationRadioWiFiInfra", (s) => this.CommunicationRadioWiFiInfra = s },
                { "CommunicationRadioWiFiPTP", (s) => this.CommunicationRadioWiFiPTP = s },
                { "CommunicationRadioBluetooth", (s) => this.CommunicationRadioBluetooth = s },
                { "CommunicationMessageWiFiInfra", (s) => this.CommunicationMessageWiFiInfra = s },
                { "CommunicationMessageWiFiPTP", (s) => this.CommunicationMessageWiFiPTP = s },
                { "CommunicationMessageBluetooth", (s) => this.CommunicationMessageBluetooth = s },
                { "CommunicationMessageNotice", (s) => this.CommunicationMessageNotice = s },
                { "CommunicationButtonWiFiInfraSetting", (s) => this.CommunicationButtonWiFiInfraSetting = s },
                { "CommunicationButtonWiFiPTPSetting", (s) => this.CommunicationButtonWiFiPTPSetting = s },
                { "CommunicationButtonSave", (s) => this.CommunicationButtonSave = s },
                { "RegionItem_NorthAmerica", (s) => this.WiFiRegionComboBoxItemsSource[0] = s },
                { "RegionItem_Europe", (s) => this.WiFiRegionComboBoxItemsSource[1] = s },
                { "RegionItem_Japan", (s) => this.WiFiRegionComboBoxItemsSource[2] = s },
                { "RegionItem_China", (s) => this.WiFiRegionComboBoxItemsSource[3] = s },
                { "CommunicationLabelPort", (s) => this.CommunicationLabelPort = s },
            };

            // Model側でのプロパティ変更時にイベントハンドラから復帰できなくともシステムとして問題になるケースはイベントハンドラ機構の対象としない。
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                { "ALVERO010ConnectKind", OnChanged_ConnectKind },
                { "ALVERO010WiFiRegionKind", OnChanged_ALVERO010WiFiRegionKind },
                { "IsWiFi5GSupport", OnChanged_IsWiFi5GSupport },
                { "IsSetConnectWiFiInfra", OnChanged_IsSetConnectWiFiInfra },
                { "IsSetConnectWiFiPTP", OnChanged_IsSetConnectWiFiPTP },
                { "IsSetConnectBluetooth", OnChanged_IsSetConnectBluetooth },
                { "ALVERO010UsbMode", OnChanged_IsEnableSetupWiFiInfra },
                { "IsEnableChangeWiFiPTPSetting", (sender, e) => OnPropertyChanged(nameof(IsEnableChangeWiFiPTPSetting)) },
            };
            
            // Runs last, after both tables exist, so label binding and the region reapply find
            // everything in place.
            ReflectViewModelLabel();
        }


        /// <summary>
        /// Model側のConnectKindプロパティの変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChanged_ConnectKind(object sender, PropertyChangedEventArgs e)
        {
            // A change of connection kind can flip all three radio buttons at once, so every
            // selection, enable, caption and value property is re-announced.
            OnPropertyChanged(nameof(IsSelectConnectWiFiInfra));
            OnPropertyChanged(nameof(IsSelectConnectWiFiPTP));
            OnPropertyChanged(nameof(IsSelectConnectBluetooth));
            OnPropertyChanged(nameof(ForegroundCaptionConnectWiFiInfra));
            OnPropertyChanged(nameof(ForegroundCaptionConnectWiFiPTP));
            OnPropertyChanged(nameof(ForegroundCaptionConnectBluetooth));
            OnPropertyChanged(nameof(IsEnableSelectConnectWiFiInfra));
            OnPropertyChanged(nameof(IsEnableSelectConnectWiFiPTP));
            OnPropertyChanged(nameof(SSIDWiFiInfraValue));
            OnPropertyChanged(nameof(ChannelWiFiPTPValue));
            OnPropertyChanged(nameof(IPAddressWiFiInfraValue));
            OnPropertyChanged(nameof(IPAddressWiFiPTPValue));
            OnPropertyChanged(nameof(ComPortNumberBTValue));
            // Re-announcing IsInputChanged lets the view re-read the flag from the base class.
            OnPropertyChanged(nameof(IsInputChanged));
            OnPropertyChanged(nameof(SSIDWiFiPTPValue));
        }

        /// <summary>
        /// Model側のDST010WiFiRegionKindプロパティの変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChanged_ALVERO010WiFiRegionKind(object sender, PropertyChangedEventArgs e)
        {
            // The combo box re-reads its index, which the getter derives from the new model kind.
            OnPropertyChanged(nameof(WiFiRegionComboBoxSelectedIndex));
        }

        /// <summary>
        /// Model側のIsWiFi5GSupportプロパティの変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChanged_IsWiFi5GSupport(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsCheckedWiFi5GSupport));
        }

        /// <summary>
        /// Model側のIsSetConnectWiFiInfraプロパティの変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChanged_IsSetConnectWiFiInfra(object sender, PropertyChangedEventArgs e)
        {
            // The infrastructure enable flag feeds the enable state, the selection and the caption
            // colour, so all of these are refreshed together with the displayed SSID and IP.
            OnPropertyChanged(nameof(IsEnableSelectConnectWiFiInfra));
            OnPropertyChanged(nameof(IsSelectConnectWiFiInfra));
            OnPropertyChanged(nameof(ForegroundCaptionConnectWiFiInfra));
            OnPropertyChanged(nameof(SSIDWiFiInfraValue));
            OnPropertyChanged(nameof(IPAddressWiFiInfraValue));
            OnPropertyChanged(nameof(IsInputChanged));
        }
        private void OnChanged_IsEnableSetupWiFiInfra(object sender, PropertyChangedEventArgs e)
        {
            // Mapped from the model's ALVERO010UsbMode property in ModelEventHandlerTbl, because
            // the setup button's enable state is derived from it.
            OnPropertyChanged(nameof(IsEnableSetupWiFiInfra));
        }

        /// <summary>
        /// Model側のIsSetConnectWiFiPTPプロパティの変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChanged_IsSetConnectWiFiPTP(object sender, PropertyChangedEventArgs e)
        {
            // Refreshes everything that depends on PTP availability, including the channel and
            // SSID text.
            OnPropertyChanged(nameof(IsEnableSelectConnectWiFiPTP));
            OnPropertyChanged(nameof(IsSelectConnectWiFiPTP));
            OnPropertyChanged(nameof(ForegroundCaptionConnectWiFiPTP));
            OnPropertyChanged(nameof(IPAddressWiFiPTPValue));
            OnPropertyChanged(nameof(ChannelWiFiPTPValue));
            OnPropertyChanged(nameof(SSIDWiFiPTPValue));
            OnPropertyChanged(nameof(IsInputChanged));
        }
        /// <summary>
        /// Model側のIsSetConnectBluetoothプロパティの変更イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChanged_IsSetConnectBluetooth(object sender, PropertyChangedEventArgs e)
        {
            // The Bluetooth counterpart of the two handlers above; its only value text is the COM
            // port.
            OnPropertyChanged(nameof(IsEnableSelectConnectBluetooth));
            OnPropertyChanged(nameof(IsSelectConnectBluetooth));
            OnPropertyChanged(nameof(ForegroundCaptionConnectBluetooth));
            OnPropertyChanged(nameof(ComPortNumberBTValue));
            OnPropertyChanged(nameof(IsInputChanged));
        }

        /// <summary>
        /// 選択されている接続方法を切り替えます。
        /// </summary>
        /// <param name="kind">切替先の接続方法</param>
        public void ChangeSelectConnectKind(ConnectKind kind)
        {
            // Selecting the kind that is already active does nothing, so no log entry is written
            // and IsChangedSelectConnectKind is not raised.
            if (((ALVERO010Model)model).ALVERO010ConnectKind != kind)
            {
                // The log entry is written before the model is updated.
                ALVEROLogManager.WriteLogInfo("CommunicationTab;  Change select connect kind >> " + kind.ToString());

                ((ALVERO010Model)model).ALVERO010ConnectKind = kind;

                // 選択接続方法切替フラグを上げる
                IsChangedSelectConnectKind = true;
            }
        }

        /// <summary>
        ///  文言・画像・Enable状態をViewModelにバインドし、Viewを更新します。
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            // ラジオボタンの見せかけの再選択しかければあるかもしれないので、一時格納
            int preIndex = WiFiRegionComboBoxSelectedIndex;

            // ラベル画面を再作成して描画に反映する
            LabelManager.BindLanguageViewModel(this);
            // The list is changed by index, which does not replace the property itself, so the
            // notification is raised explicitly.
            OnPropertyChanged(nameof(WiFiRegionComboBoxItemsSource));
            // Bluetoothラジオボタンのポート番号はラベルと合わせて変更しているのであとでOnPropertyちゃんする。
            OnPropertyChanged(nameof(ComPortNumberBTValue));

            // 再選択
            WiFiRegionComboBoxSelectedIndex = preIndex;
            // Clears the input-changed state after the reapply above, which had set it through the
            // region setter. Like every assignment to this property, it only raises the
            // notification.
            IsInputChanged = false;
        }

        /// <summary>
        /// Routes a model property change to the handler registered for that property name.
        /// </summary>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Property names with no entry in the table are ignored.
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    // Any exception thrown by a handler is caught and discarded here, so it does
                    // not propagate back to the code that changed the model.
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch
            {
            }
        }

    }
}
