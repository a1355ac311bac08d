/*
 * Presents the home tab of the connection screen by turning a ConnectStateModel's state into
 * bindable labels, selector enablement, a main connected device and a list of the other detected
 * devices. Model property-change notifications arrive through ModelEventHandler. It looks the
 * property name up in ModelEventHandlerTbl and runs the matching OnChanged_ method, which raises
 * PropertyChanged for the view-model properties derived from that model value. The constructor
 * fills LabelDictionary before ReflectViewModelLabel, so LabelManager can write the localised text
 * into the label properties. Connecting to a chosen device runs on a background task, and a
 * failure or a needed update is reported through the parent window's DialogViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace MineRel
{
    public class HomeTabViewModel : TabViewModelBase
    {
        #region Label

        /// <summary>
        /// Localised label strings written through LabelDictionary. These setters raise no
        /// PropertyChanged, so a value written after binding reaches the view only when some other
        /// notification makes it read the property again.
        /// </summary>
        public string HomeLabelVersionCombination_Discrepancy { get; set; }
        public string HomeLabelDetectInterface { get; set; }
        public string HomeLabelConnectingALVERO010 { get; set; }
        public string HomeLabelConnectableALVERO010List { get; set; }
        public string HomeLabelPairedALVERO010List { get; set; }
        public string HomeLabelConnectInterfaceSelect { get; set; }
        public string HomeLabelConnectingStatus { get; set; }
        public string HomeLabelListCaption { get; set; }
        public string HomeButtonRetry { get; set; }
        public string HomeLabelConnecting { get; set; }
        public string HomeLabelUsing { get; set; }
        public string HomeSelectUSB { get; set; }
        public string HomeSelectWiFi { get; set; }
        public string HomeSelectBluetooth { get; set; }

        /// <summary>
        /// Enabling also picks the text colour of the matching selector: Black when true, Gray when
        /// false. The colour properties are plain auto-properties that never notify, so this setter
        /// raises their change as well.
        /// </summary>
        public bool IsEnableSelectUSB
        {
            get
            {
                return _IsEnableSelectUSB;
            }
            set
            {
                _IsEnableSelectUSB = value;
                this.HomeForegroundSelectUSB = value ? "Black" : "Gray";
                OnPropertyChanged("IsEnableSelectUSB");
                OnPropertyChanged("HomeForegroundSelectUSB");
            }
        }
        /// <summary>
        /// Same pattern as IsEnableSelectUSB, for the Wi-Fi selector and its colour.
        /// </summary>
        public bool IsEnableSelectWiFi
        {
            get
            {
                return _IsEnableSelectWiFi;
            }
            set
            {
                _IsEnableSelectWiFi = value;
                this.HomeForegroundSelectWiFi = value ? "Black" : "Gray";
                OnPropertyChanged("IsEnableSelectWiFi");
                OnPropertyChanged("HomeForegroundSelectWiFi");
            }
        }
        /// <summary>
        /// Same pattern as IsEnableSelectUSB, for the Bluetooth selector and its colour.
        /// </summary>
        public bool IsEnableSelectBluetooth
        {
            get
            {
                return _IsEnableSelectBluetooth;
            }
            set
            {
                _IsEnableSelectBluetooth = value;
                this.HomeForegroundSelectBluetooth = value ? "Black" : "Gray";
                OnPropertyChanged("IsEnableSelectBluetooth");
                OnPropertyChanged("HomeForegroundSelectBluetooth");
            }
        }

        #endregion Label

        #region Property

        /// <summary>
        /// Backing values for the enable properties. All of them start true, so every selector is
        /// enabled until OnChanged_ConnectInterface first sets them.
        /// </summary>
        private bool _IsEnableSelectUSB { get; set; } = true;   //USB通信切替ボタン
        private bool _IsEnableSelectWiFi { get; set; } = true;  //WiFi通信切替ボタン
        private bool _IsEnableSelectBluetooth { get; set; } = true; //Bluetooth通信切替ボタン
        private bool _IsEnableSelectSubPanel { get; set; } = true;  //WiFi接続DSTリストボタン
        private bool _IsEnableSelectConnectInterface { get; set; } = true;  //接続方法ボタン
        private bool _IsEnableDetectAgain { get; set; } = true; // 再検索ボタン

        private int TRYCONNECT_TIMEOUT { get; } = 10*1000;  //接続完了待機タイムアウト時間（ms)

        /// <summary>
        /// Maps a model property name to the handler that refreshes the dependent view-model
        /// properties. The constructor replaces this empty table.
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        /// <summary>
        /// UCで使用するカラー
        /// </summary>
        public string HomeForegroundSelectUSB { get; set; } = "Black";
        public string HomeForegroundSelectWiFi { get; set; } = "Black";
        public string HomeForegroundSelectBluetooth { get; set; } = "Black";

        /// <summary>
        /// 接続方法のインデックス
        /// </summary>
        public int ConnectInterfaceIndex
        {
            // Exposes the model's ConnectInterface enum as its integer value for an index-based
            // selector. The setter casts the index straight back to the enum, so the index must
            // match a defined enum value to mean anything.
            get { return (int)((ConnectStateModel)model).ConnectInterface; }
            set
            {
                ((ConnectStateModel)model).ConnectInterface = (ConnectInterface)value;
                OnPropertyChanged("ConnectInterfaceIndex");
            }
        }
        /// <summary>
        /// 接続装置情報
        /// </summary>
        private MainDetectedDeviceViewModel _MainDevice { get; set; } = null;
        public MainDetectedDeviceViewModel MainDevice
        {
            // A null backing field gets a placeholder that is kept, so state set on it, such as
            // IsEnabledCancelButton, lasts until a real device is assigned.
            get
            {
                if (_MainDevice == null)
                {
                    _MainDevice = new MainDetectedDeviceViewModel(null,false);
                }
                return _MainDevice;
            }
            set
            {
                _MainDevice = value;
                OnPropertyChanged("MainDevice");
            }
        }

        /// <summary>
        /// 非接続装置情報リスト
        /// </summary>
        private List<SubDetectedDeviceViewModel> _SubDeviceList { get; set; } = new List<SubDetectedDeviceViewModel>();
        public List<SubDetectedDeviceViewModel> SubDeviceList
        {
            get
            {
                // Built anew on every read from the model's DetectedDeviceList, keeping only
                // devices that are detected and are not the main device. Each entry captures the
                // current IsVisibleWiFiPower. For example, three detected devices, one of them the
                // main device, give two entries. A null model list gives an empty list.
                _SubDeviceList = new List<SubDetectedDeviceViewModel>();
                var deviceList = ((ConnectStateModel)model).DetectedDeviceList;
                if (deviceList != null)
                {
                    foreach (var device in deviceList)
                    {
                        if (device.IsDetected && !device.IsMainDevice)
                        {
                            _SubDeviceList.Add(new SubDetectedDeviceViewModel(device,((ConnectStateModel)model).IsVisibleWiFiPower));
                        }
                    }
                }
                return _SubDeviceList;
            }
            set
            {
                _SubDeviceList = value;
                OnPropertyChanged("HomeLabelVisibleSubDeviceDetecting");
                OnPropertyChanged("SubDeviceList");
            }
        }

        /// <summary>
        /// 非接続DST010選択部の有効状態
        /// </summary>
        public bool IsEnableSelectSubPanel
        {
            get
            {
                return _IsEnableSelectSubPanel;
            }
            set
            {
                _IsEnableSelectSubPanel = value;
                OnPropertyChanged("IsEnableSelectSubPanel");
            }
        }
        /// <summary>
        /// 接続方法選択部の有効状態
        /// </summary>
        public bool IsEnableSelectConnectInterface
        {
            get
            {
                return _IsEnableSelectConnectInterface;
            }
            set
            {
                _IsEnableSelectConnectInterface = value;
                OnPropertyChanged("IsEnableSelectConnectInterface");
            }
        }

        /// <summary>
        /// 再検索部の有効状態
        /// </summary>
        public bool IsEnableDetectAgain
        {
            get
            {
                return _IsEnableDetectAgain;
            }
            set
            {
                _IsEnableDetectAgain = value;
                OnPropertyChanged("IsEnableDetectAgain");
            }
        }

        /// <summary>
        /// DSTを検索中の表示可視
        /// </summary>
        public bool HomeLabelSubDecieDetecting { get { return ((ConnectStateModel)model).IsDetecting; } }

        /// <summary>
        /// 非接続DSTリストの可視
        /// </summary>
        public bool HomeLabelVisibleSubDeviceDetecting
        {
            // Shows the sub-device list only when it has at least one entry and detection has
            // finished. For example, two entries while IsDetecting is true keep it hidden. Each
            // read rebuilds SubDeviceList.
            get { return 0 < SubDeviceList.Count && !((ConnectStateModel)model).IsDetecting; }
        }
        /// <summary>
        /// 接続可能装置ラベルの可視
        /// </summary>
        public bool HomeLabelConnectableALVERO010ListVisible { get { return !(this.ConnectInterfaceIndex == (int)ConnectInterface.BLUETOOTH); } }
        /// <summary>
        /// ペアリング装置ラベルの可視
        /// </summary>
        public bool HomeLabelPairedALVERO010ListVisible { get { return (this.ConnectInterfaceIndex == (int)ConnectInterface.BLUETOOTH); } }

        /// <summary>
        /// 組合せ相違判定結果
        /// </summary>
        public bool IsVer_comb_jud_Visible { get { return (((ConnectStateModel)model).IsVer_comb_jud_Visible && !((ConnectStateModel)model).IsVer_comb_jud); } }

        #endregion

        #region Constructor


        /// <summary>
        /// Must be a MainWindowViewModel, because SetSubToMain and the auto-connect handler cast it
        /// to reach its DialogViewModel.
        /// </summary>
        private ViewModelBase ParentViewModel { get; set; }

        /// <summary>
        /// オブジェクト初期化
        /// </summary>
        /// <param name="model"></param>
        public HomeTabViewModel(ConnectStateModel model,ViewModelBase parentViewModel) : base(TabType.Home,model)
        {
            this.ParentViewModel = parentViewModel;
            // Each key is a label identifier that LabelManager resolves, and each action writes
            // the text into one label property. The table must be filled before
            // ReflectViewModelLabel runs.
            LabelDictionary = new Dictionary<string, Action<string>>
            {
                { "HomeLabelVersionCombination_Discrepancy", (s) => HomeLabelVersionCombination_Discrepancy = s },
                { "HomeLabelDetectInterface", (s) => HomeLabelDetectInterface = s },
                { "HomeLabelConnectingALVERO010", (s) => HomeLabelConnectingALVERO010 = s },    
                { "HomeLabelConnectableALVERO010List", (s) => HomeLabelConnectableALVERO010List = s },
                { "HomeLabelPairedALVERO010List", (s) => HomeLabelPairedALVERO010List = s },
                { "HomeLabelConnectInterfaceSelect", (s) => HomeLabelConnectInterfaceSelect = s },
                { "HomeLabelConnectingStatus", (s) => HomeLabelConnectingStatus = s },
                { "HomeButtonRetry", (s) => HomeButtonRetry = s },
                { "HomeLabelListCaption", (s) => HomeLabelListCaption = s },
                { "HomeLabelConnecting", (s) => HomeLabelConnecting = s },
                { "HomeLabelUsing", (s) => HomeLabelUsing = s },
                { "HomeSelectUSB", (s) => HomeSelectUSB = s },
                { "HomeSelectWiFi", (s) => HomeSelectWiFi = s },
                { "HomeSelectBluetooth",(s) => HomeSelectBluetooth = s },
            };
            // Runs before ModelEventHandlerTbl is filled. It creates the placeholder MainDevice
            // and reads the model's device list to build SubDeviceList.
            ReflectViewModelLabel();    //Object->Label

            // Keys are model property names; both DetectedDeviceList and IsVisibleWiFiPower
            // rebuild the sub list, and IsVisibleWiFiPower the main device too, because each
            // device view model captures the Wi-Fi power flag when created.
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                { "ConnectedDevice",OnChanged_ConnectedDevice },
                { "IsDetecting",OnChanged_IsDetecting },
                { "ConnectInterface",OnChanged_ConnectInterface },
                { "DetectedDeviceList",OnChanged_DetectedDeviceList },
                { "IsVisibleWiFiPower",(s, e) => { OnChanged_ConnectedDevice(s, e); OnChanged_DetectedDeviceList(s, e); } },
                { "IsAutoConnectedWiFi_Start",OnChanged_AutoConnectedWiFi_Start },
                { "IsAutoConnectedWiFi_Success",OnChanged_AutoConnectedWiFi_Success },
                { "IsVer_comb_jud_Visible",OnChanged_IsVer_comb_jud_Visible },
                { "IsVer_comb_jud",OnChanged_IsVer_comb_jud },
            };
        }

        private void OnChanged_ConnectedDevice(object s, PropertyChangedEventArgs e)
        {
            // Replaces the placeholder or the earlier device with a new view model for the model's
            // ConnectedDevice and the current Wi-Fi power flag. Any IsEnabledCancelButton value
            // set on the earlier instance stays with that instance.
            this.MainDevice = new MainDetectedDeviceViewModel(((ConnectStateModel)model).ConnectedDevice, ((ConnectStateModel)model).IsVisibleWiFiPower);
        }
        private void OnChanged_IsDetecting(object s, PropertyChangedEventArgs e)
        {
            // Both the list visibility and the detecting indicator read IsDetecting, so both are
            // raised together.
            OnPropertyChanged("HomeLabelVisibleSubDeviceDetecting");
            OnPropertyChanged("HomeLabelSubDecieDetecting");
        }
        private void OnChanged_ConnectInterface(object s, PropertyChangedEventArgs e)
        {
            //インターフェース
            switch (((ConnectStateModel)model).ConnectInterface)
            {
                case ConnectInterface.USB:
                    this.IsEnableSelectUSB = true;
                    this.IsEnableSelectWiFi = false;
                    this.IsEnableSelectBluetooth = false;
                    break;
                case ConnectInterface.WIFI:
                    this.IsEnableSelectUSB = false;
                    this.IsEnableSelectWiFi = true;
                    this.IsEnableSelectBluetooth = true;
                    break;
                case ConnectInterface.BLUETOOTH:
                    this.IsEnableSelectUSB = false;
                    this.IsEnableSelectWiFi = true;
                    this.IsEnableSelectBluetooth = true;
                    break;
            }

            // Raised in every case, so the selector index and both list captions follow the model:
            // Bluetooth shows the paired-device caption, and any other interface shows the
            // connectable-device caption.
            OnPropertyChanged("ConnectInterfaceIndex");
            OnPropertyChanged("HomeLabelConnectableALVERO010ListVisible");
            OnPropertyChanged("HomeLabelPairedALVERO010ListVisible");
        }
        private void OnChanged_DetectedDeviceList(object s, PropertyChangedEventArgs e)
        {
            // Makes bindings read SubDeviceList again, which rebuilds it from the new model list.
            OnPropertyChanged("SubDeviceList");
            OnPropertyChanged("IsEnableSelectSubPanel");
        }
        /// <summary>
        /// Returns at once; the connection attempt, logging and dialogs run on a task. The boolean
        /// from SetConnectDevice picks the branch. On success, the update dialog opens only if the
        /// model reports IsNeedUpdate. On failure, the alert opens only if the main device's cancel
        /// button is enabled.
        /// </summary>
        public void SetSubToMain(DetectedDeviceBase selectedDevice)
        {
            Task.Factory.StartNew(() =>
            {
                // selectedDevice must be non-null, since its SerialNo is read before the
                // connection starts.
                ALVEROLogManager.WriteLogInfo($"HomeTab;  Connect  to {selectedDevice.SerialNo} by {((ConnectStateModel)model).ConnectInterface.ToString()}");
                if (((ConnectStateModel)model).SetConnectDevice(selectedDevice))
                {
                    ALVEROLogManager.WriteLogInfo($"HomeTab;  Success to connect");
                    if (((ConnectStateModel)model).IsNeedUpdate)
                    {
                        ((MainWindowViewModel)ParentViewModel).DialogViewModel.OpenDialog("NeedToUpdate");
                    }
                }
                else
                {
                    ALVEROLogManager.WriteLogInfo($"HomeTab;  Failed to connect");
                    if (MainDevice.IsEnabledCancelButton)
                    {
                        ((MainWindowViewModel)ParentViewModel).DialogViewModel.OpenDialog("Alert_Connect_Failed");
                    }
                }
            });
        }
        private void OnChanged_AutoConnectedWiFi_Start(object s, PropertyChangedEventArgs e)
        {
            // Only the start of an auto-connect enables the cancel button; a false value leaves
            // the button as it is.
            if (((ConnectStateModel)model).IsAutoConnectedWiFi_Start)
            {
                // Before any connected device is assigned this sets the flag on the kept
                // placeholder.
                this.MainDevice.IsEnabledCancelButton = true;
            }
        }
        private void OnChanged_AutoConnectedWiFi_Success(object s, PropertyChangedEventArgs e)
        {
            //自動接続できなかった場合、Cancelボタンが押されていたらアラート表示
            if (((ConnectStateModel)model).IsAutoConnectedWiFi_Success)
            {
                // Mirrors the success branch of SetSubToMain: the update dialog opens only when
                // the model reports IsNeedUpdate.
                ALVEROLogManager.WriteLogInfo($"AutoConnectedWiFi;  Success to connect");
                if (((ConnectStateModel)model).IsNeedUpdate)
                {
                    ((MainWindowViewModel)ParentViewModel).DialogViewModel.OpenDialog("NeedToUpdate");
                }
            }
            else
            {
                ALVEROLogManager.WriteLogInfo($"AutoConnectedWiFi;  Failed to connect");
                if (MainDevice.IsEnabledCancelButton)
                {
                    ((MainWindowViewModel)ParentViewModel).DialogViewModel.OpenDialog("Alert_Connect_Failed");
                }
            }
        }

        private void OnChanged_IsVer_comb_jud_Visible(object s, PropertyChangedEventArgs e)
        {
            // Visible only when the model asks for the check result to be shown and that result is
            // false. Both model inputs raise this one derived property.
            OnPropertyChanged("IsVer_comb_jud_Visible");
        }
        private void OnChanged_IsVer_comb_jud(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("IsVer_comb_jud_Visible");
        }

        #endregion Constructor

        #region Method

        public override void ReflectViewModelLabel()
        {
            // Fills the label properties through LabelDictionary, then passes the call on to the
            // main device and to each sub-device view model built for this loop.
            LabelManager.BindLanguageViewModel(this);
            if (MainDevice != null) MainDevice.ReflectViewModelLabel();
            foreach (var device in SubDeviceList)
            {
                device.ReflectViewModelLabel();
            }
            // SubDeviceList is rebuilt on every read, so this notification makes bindings fetch a
            // fresh list.
            OnPropertyChanged("SubDeviceList");
        }

        /// <summary>
        /// モデルからのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Property names without an entry are ignored, and any exception from a handler is
                // logged, not passed on, so model notifications never propagate errors.
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogError("HomeTab;  " + ex.ToString());
            }
        }

        #endregion Method
    }
}
