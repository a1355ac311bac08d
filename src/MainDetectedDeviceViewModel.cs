/*
 * Turns one detected device model into display state for a device panel: panel and border brushes,
 * progress bar, release and cancel buttons, address labels and device color. The constructor first
 * registers setters for six localized strings in LabelDictionary and passes itself to LabelManager
 * through ReflectViewModelLabel. It then runs ReflectDetectedDevice once to fill the display
 * properties. ReflectDetectedDevice first applies shared rules from the model's IsConnect flag,
 * then adjusts them by concrete type: DetectedDeviceWiFi, DetectedDeviceBT or DetectedDeviceUSB.
 * Most display setters raise OnPropertyChanged, so each assignment reaches bound controls at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MineRel
{
    //======================================================================//
    //	検知デバイス情報ViewModelクラス(メイン用)		                        //
    //======================================================================//
	public class MainDetectedDeviceViewModel : DetectedDeviceViewModelBase
	{
        //*****************************************************************//
        //  プロパティ               										   //
        //*****************************************************************//
        //-----------------//
        //  ラベル表示文字列//
        //-----------------//
        public string LabelIPAddress { get; set; }
        /// <summary>
        /// LabelIPAddress, LabelComPort and the two button captions are plain auto-properties that
        /// raise no change notification. They are assigned only through the LabelDictionary setters
        /// registered in the constructor.
        /// </summary>
        public string LabelComPort   { get; set; }

        public string LabelReleaseButton { get; set; }
        public string LabelCancelButton { get; set; }


        /// <summary>
        /// Kept private rather than bound. ReflectDetectedDevice copies HomeDeviceStateCommunicate
        /// into LabelConnectState when a DetectedDeviceWiFi reports IsCommunicate.
        /// </summary>
        private string HomeDeviceStateCommunicate { get; set; }
        private string HomeDeviceStateUsing { get; set; }

        //-------------//
        //  表示更新用 //
        //-------------//
        public bool ProgressBarVisible
        {
            get { return _ProgressBarVisible; }
            // Each display setter stores the value and then raises OnPropertyChanged with the
            // property name as a literal string, so renaming a property means changing this string
            // too, or bindings stop updating.
            set { _ProgressBarVisible = value; OnPropertyChanged("ProgressBarVisible"); }
        }
        private bool _ProgressBarVisible { get; set; }

        public bool IsEnabledReleaseButton
        {
            get { return _IsEnabledReleaseButton; }
            set { _IsEnabledReleaseButton = value; OnPropertyChanged("IsEnabledReleaseButton"); }
        }
        private bool _IsEnabledReleaseButton { get; set; }

        public bool ReleaseButtonVisible
        {
            get { return _ReleaseButtonVisible; }
            set { _ReleaseButtonVisible = value; OnPropertyChanged("ReleaseButtonVisible"); }
        }
        private bool _ReleaseButtonVisible { get; set; }

        public bool IsEnabledCancelButton
        {
            get { return _IsEnabledCancelButton; }
            set { _IsEnabledCancelButton = value; OnPropertyChanged("IsEnabledCancelButton"); }
        }
        private bool _IsEnabledCancelButton { get; set; }

        public bool CancelButtonVisible
        {
            get { return _CancelButtonVisible; }
            set { _CancelButtonVisible= value; OnPropertyChanged("CancelButtonVisible"); }
        }
        private bool _CancelButtonVisible { get; set; }

        public SolidColorBrush PanelColor
        {
            get { return _PanelColor; }
            set { _PanelColor = value; OnPropertyChanged("PanelColor"); }
        }
        /// <summary>
        /// _PanelColor and _PanelBorderColor are protected, so a derived class that writes them
        /// directly skips the change notification the public setters raise.
        /// </summary>
        protected SolidColorBrush _PanelColor { get; set; }

        public SolidColorBrush PanelBorderColor
        {
            get { return _PanelBorderColor; }
            set { _PanelBorderColor = value; OnPropertyChanged("PanelBorderColor"); }
        }
        protected SolidColorBrush _PanelBorderColor { get; set; }

        public bool LabelIPAddressVisible
        {
            get { return _LabelIPAddressVisible; }
            set { _LabelIPAddressVisible = value; OnPropertyChanged("LabelIPAddressVisible"); }
        }
        private bool _LabelIPAddressVisible { get; set; }

        public bool LabelComPortVisible
        {
            get { return _LabelComPortVisible; }
            set { _LabelComPortVisible = value; OnPropertyChanged("LabelComPortVisible"); }
        }
        private bool _LabelComPortVisible { get; set; }


        /// <summary>
        /// Each instance builds its own three brushes, and ReflectDetectedDevice assigns these same
        /// brush objects to PanelColor and PanelBorderColor.
        /// </summary>
        private readonly SolidColorBrush PANEL_COLOR_CONNECT = new SolidColorBrush(new Color() { A = 255, R = 204, G = 255, B = 204 });        // Background="#ffccffcc"
        private readonly SolidColorBrush PANEL_COLOR_DISCONNECT = new SolidColorBrush(new Color() { A = 255, R = 169, G = 169, B = 169 });     // Background="#ffa9a9a9"
        private readonly SolidColorBrush PANEL_BORDER_COLOR = new SolidColorBrush(new Color() { A = 255, R = 0, G = 176, B = 80 });      //	BorderBrush="#ff00b050"

        //*****************************************************************//
        //  コンストラクタ                                                 //
        //*****************************************************************//
        public MainDetectedDeviceViewModel(ModelBase model, bool IsVisibleWiFiPower) : base(model)
        {
			//言語切り替え時コールバック文字列登録
            LabelDictionary = new System.Collections.Generic.Dictionary<string, Action<string>>
            {
                { "HomeDeviceStateCommunicate", (string s) => { HomeDeviceStateCommunicate = s; } },
                { "HomeDeviceStateUsing", (string s) => { HomeDeviceStateUsing = s; } },
                { "LabelReleaseButton", (string s) => { LabelReleaseButton = s; } },
                { "LabelCancelButton", (string s) => { LabelCancelButton = s; } },
                { "LabelIPAddress", (string s) => { LabelIPAddress = s; } },
                { "LabelComPort", (string s) => { LabelComPort = s; } },
            };


            //言語切り替え時、本クラスLabelDictionary通知
            ReflectViewModelLabel();

            //言語切り替え時、対象UIElement文字列通知
            ReflectDetectedDevice(IsVisibleWiFiPower);
        }

        //*****************************************************************//
        //  検知デバイス（表示に関連するパラメータを更新する)      		    //
        //*****************************************************************//
        private void ReflectDetectedDevice(bool IsVisibleWiFiPower)
        {
			// A direct cast: a null model passes through as null and takes the early-return path,
			// while a non-null model of another type throws InvalidCastException.
			DetectedDeviceBase _targetModel = (DetectedDeviceBase)this.model;
			if (_targetModel == null)
			{
                //-----------//
                //  シリアル //
                //-----------//
				ProgressBarVisible = false;
				// With no model, the panel gets the disconnect color and every detail label and
				// indicator is hidden or blanked. PanelBorderColor and the release and cancel
				// buttons are not touched on this path.
				PanelColor = PANEL_COLOR_DISCONNECT;
				WiFiPowerVisible = false;
				WiFiPowerValueVisible = false;
				ColorVisible = false;
				DeviceImageVisible = false;
				LabelSerial = "";
				LabelAddress = "";
				LabelHostName = "";
				LabelConnectState = "";
                LabelIPAddressVisible = false;
                LabelComPortVisible = false;

				return;
			}

            //-----------//
            //  シリアル //
            //-----------//
			this.LabelSerial = _targetModel.SerialNo;

            //-----------------------------//
            //  背景色と関連するパラメータ //
            //-----------------------------//
            if (_targetModel.IsConnect)
            {
			    // Shared rule for every device type when connected: no progress bar, connect color
			    // and border, release shown and cancel hidden. The type branches below may
			    // override parts of this.
			    ProgressBarVisible = false;
			    PanelColor = PANEL_COLOR_CONNECT;
                PanelBorderColor = PANEL_BORDER_COLOR;
                ReleaseButtonVisible = true;
                CancelButtonVisible = false;
			}
            else
            {
                // Disconnected: the progress bar and cancel button are shown instead of release.
                // PanelBorderColor is not set here, so it keeps whatever value it already had.
                ProgressBarVisible = true;
			    PanelColor = PANEL_COLOR_DISCONNECT;
                ReleaseButtonVisible = false;
                CancelButtonVisible = true;

            }

            //---------------------------//
            //  ワイヤレス関連パラメータ //
            //---------------------------//
			DetectedDeviceWiFi _targetDetectedDeviceWiFi = _targetModel as DetectedDeviceWiFi;
			if (_targetDetectedDeviceWiFi != null)
			{
				// Both signal indicators follow the constructor's IsVisibleWiFiPower flag.
				// DeviceImageVisible is not set for this type.
				WiFiPowerVisible = IsVisibleWiFiPower;
				WiFiPowerValueVisible = IsVisibleWiFiPower;
				this.RSSI = _targetDetectedDeviceWiFi.RSSI;

                //-------------//
                //  機器の色   //
                //-------------//
				ColorVisible = true;
                byte[] _Color = _targetDetectedDeviceWiFi.Color;
                // A missing array or one with fewer than three bytes falls back to grey
                // 169,169,169. Otherwise only the first three bytes are read, as R, G, B, so {255,
                // 0, 0, 7} gives opaque red.
                if ((_Color == null)  || (_Color.Length < 3))
                {
                    this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = 169, G = 169, B = 169});
                }
                else
                {
				    this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = _Color[0], G = _Color[1], B = _Color[2] });
                }

                //---------------------------//
                //  検知デバイス情報の表示   //
                //---------------------------//
				this.LabelAddress = (_targetDetectedDeviceWiFi.IPAddress == null) ? "" : _targetDetectedDeviceWiFi.IPAddress.ToString();
           
                // The progress bar and panel color are set again from IsConnect, read here through
                // the DetectedDeviceWiFi reference.
                if (_targetDetectedDeviceWiFi.IsConnect)
                {
                    ProgressBarVisible = false;
                }
                else
                {
                    ProgressBarVisible = true;
                }

                //---------------------//
                //  背景色と関連する   //
                //  パラメータの更新   //
                //---------------------//

                if (_targetDetectedDeviceWiFi.IsConnect)
                {
                    PanelColor = PANEL_COLOR_CONNECT;
                }
                else
                {
                    PanelColor = PANEL_COLOR_DISCONNECT;
                }


                // LabelConnectState copies the localized text only while IsCommunicate is true.
                // This method is private and runs only from the constructor, so a later change to
                // HomeDeviceStateCommunicate does not reach LabelConnectState.
                if (_targetDetectedDeviceWiFi.IsCommunicate)
                {
                    LabelConnectState = this.HomeDeviceStateCommunicate;
                }
                else
                {
                    LabelConnectState = "";
                }

				this.LabelHostName = _targetDetectedDeviceWiFi.HostName;

                //--------------//
                //  ボタン制御   //
                //--------------//
				this.IsEnabledReleaseButton = true;
				// Both buttons are enabled for DetectedDeviceWiFi and DetectedDeviceBT and
				// disabled for DetectedDeviceUSB. Which of them is visible still comes from the
				// IsConnect block above.
				this.IsEnabledCancelButton = true;

                //--------------------------------------------//
                //  検知デバイス情報ラベル表示/非表示設定   //
                //--------------------------------------------//
                LabelIPAddressVisible = true;
                // Only the IP label is shown for this type. LabelAddress holds the IPAddress text,
                // or an empty string when IPAddress is null.
                LabelComPortVisible = false;
			}
            else
            {

                //-------------------------//
                //  ブルートゥース関連     //
                //-------------------------//
                DetectedDeviceBT _targetDetectedDeviceBT = _targetModel as DetectedDeviceBT;
                if (_targetDetectedDeviceBT != null)
                {
                    //----------//
                    //  表示   //
                    //----------//
                    WiFiPowerVisible = false;
                    WiFiPowerValueVisible = false;
                    // The progress bar is the inverse of IsConnect, the same result as the shared
                    // rule above.
                    ProgressBarVisible = !_targetDetectedDeviceBT.IsConnect;

                    ColorVisible = true;
                    byte[] _Color = _targetDetectedDeviceBT.Color;
                    if ((_Color == null) || (_Color.Length < 3))
                    {
                        this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = 169, G = 169, B = 169 });
                    }
                    else
                    {
                        this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = _Color[0], G = _Color[1], B = _Color[2] });
                    }

                    PanelColor = (_targetDetectedDeviceBT.IsConnect) ? PANEL_COLOR_CONNECT : PANEL_COLOR_DISCONNECT;
                    PanelBorderColor = PANEL_BORDER_COLOR;
                    LabelConnectState = "";
                    DeviceImageVisible = true;
                    // DeviceImageVisible and DeviceImagePath are set only for DetectedDeviceBT and
                    // DetectedDeviceUSB.
                    DeviceImagePath = "Resources/BLUETOOTH_ICON.png";


                    //--------------//
                    //  ボタン制御   //
                    //--------------//
                    this.IsEnabledReleaseButton = true;
                    this.IsEnabledCancelButton = true;

                    //--------------------------------------------//
                    //  検知デバイス情報ラベル表示/非表示設定   //
                    //--------------------------------------------//
                    this.LabelAddress = _targetDetectedDeviceBT.COMport;
                    // For DetectedDeviceBT, LabelAddress carries the COMport text, and the COM
                    // port label is shown instead of the IP label.
                    LabelIPAddressVisible = false;
                    LabelComPortVisible = true;
                }
                else
                {

                    //-------------------------//
                    //  ＵＳＢ関連             //
                    //-------------------------//
                    DetectedDeviceUSB _targetDetectedDeviceUSB = _targetModel as DetectedDeviceUSB;
                    // A model that is none of the three handled types gets only LabelSerial and
                    // the IsConnect rules above.
                    if (_targetDetectedDeviceUSB != null)
                    {
                        //----------//
                        //  表示   //
                        //----------//
                        WiFiPowerVisible = false;
                        WiFiPowerValueVisible = false;
                        // DetectedDeviceUSB is always shown as connected: no progress bar and the
                        // connect color whatever IsConnect holds. ReleaseButtonVisible and
                        // CancelButtonVisible still keep the values set from IsConnect above.
                        ProgressBarVisible = false;
                        PanelColor = PANEL_COLOR_CONNECT;
                        PanelBorderColor = PANEL_BORDER_COLOR;
                        ColorVisible = true;
                        byte[] _Color = _targetDetectedDeviceUSB.Color;
                        if ((_Color == null) || (_Color.Length < 3))
                        {
                            this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = 169, G = 169, B = 169 });
                        }
                        else
                        {
                            this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = _Color[0], G = _Color[1], B = _Color[2] });
                        }
                        LabelConnectState = "";
                        DeviceImageVisible = true;
                        DeviceImagePath = "Resources/USB_ICON.png";


                        //--------------//
                        //  ボタン制御   //
                        //--------------//
                        this.IsEnabledReleaseButton = false;
                        // Both buttons stay visible or hidden as set above, but cannot be pressed
                        // for this type.
                        this.IsEnabledCancelButton = false;

                        //--------------------------------------------//
                        //  検知デバイス情報ラベル表示/非表示設定   //
                        //--------------------------------------------//
                        LabelIPAddressVisible = false;
                        // Neither address label is shown, and LabelAddress is not assigned in this
                        // branch.
                        LabelComPortVisible = false;
                    }
                }
            }
        }

        //*****************************************************************//
        //  言語切替                                                       //
        //*****************************************************************//
        public override void ReflectViewModelLabel()
        {
            // Passes this instance to LabelManager. The constructor calls it after filling
            // LabelDictionary, and those dictionary entries are the only assignments of the label
            // strings in this class.
            LabelManager.BindLanguageViewModel(this);
        }
    }
}
