/*
 * Drives the PTP detail-settings window over a shared WiFiPTPModel: channel, password, DHCP mode,
 * IP address and subnet mask edits are written into the model as they happen, and OK_Click only
 * asks the model to Write. The constructor sets the advanced-section flag and binds the localized
 * labels. Initialize then loads the address fields from the model and compares them with the
 * configured defaults to choose IsCheckedAutoIP. That flag refills all eight octet properties,
 * from the configuration (or the E2PROMConstants fallback) when false and from the model when
 * true. Each octet setter clamps its value and pushes the byte back into the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Configuration;

namespace MineRel
{
    /// <summary>
    /// PTP詳細設定Window用
    /// </summary>
    public class WiFiConnectPTPSettingWindowViewModel : WindowViewModelBase
    {
        #region PROPERTY

        /// <summary>
        /// ラベル制御(Title)
        /// </summary>
        public String PTPWindowTitle { get; set; }

        /// <summary>
        /// ラベル制御(PTP設定)
        /// </summary>
        public String PTPSettingLabel { get; set; }

        /// <summary>
        /// ラベル制御(SSID)
        /// </summary>
        public String PTPSSIDLabel { get; set; }

        /// <summary>
        /// ラベル制御(Channel)
        /// </summary>
        public String PTPChannelLabel { get; set; }

        /// <summary>
        /// ラベル制御(Password)
        /// </summary>
        public String PTPPasswordLabel { get; set; }

        /// <summary>
        /// ラベル制御(パスワード表示)
        /// </summary>
        public String PTPIsViewPasswordLabel { get; set; }

        /// <summary>
        /// ラベル制御(AutoIP)
        /// </summary>
        public String PTPIsAutoIPLabel { get; set; }

        /// <summary>
        /// ラベル制御(IPAdress)
        /// </summary>
        public String PTPIPAddressLabel { get; set; }

        /// <summary>
        /// ラベル制御(OKボタンラベル)
        /// </summary>
        public String PTPWindowOKLabel { get; set; }

        /// <summary>
        /// ラベル制御(キャンセルボタンラベル)
        /// </summary>
        public String PTPWindowCancelLabel { get; set; }

        /// <summary>
        /// ラベル制御(DHCPラベル)
        /// </summary>
        public String PTPDHCPLabel { get; set; }

        /// <summary>
        /// ラベル制御(SubNetMaskラベル)
        /// </summary>
        public String PTPSubNetMaskLabel { get; set; }

        /// <summary>
        /// ラベル制御(詳細設定チェックボックスラベル)
        /// </summary>
        public String PTPAdvancedCheckBoxLabel { get; set; }

        /// <summary>
        /// IPグループのテキストカラー設定プロパティ
        /// </summary>
        public String TextColor_IPArea
        {
            get
            {
                // False means the fields hold the default address and cannot be edited, so they
                // are drawn in gray; the colors are returned as plain color-name strings.
                if (IsCheckedAutoIP == false)
                {
                    return "Gray";
                }
                else
                {
                    return "Black";
                }
            }
        }

        /// <summary>
        /// IPグループのIsEnable情報取得プロパティ
        /// IsEnable:true → IsReadOnly:false  入力可能
        /// IsEnable:false → IsReadOnly:true  入力不可能
        /// </summary>
        public Boolean IsEnableInputIP
        {
            get
            {
                // Mirrors IsCheckedAutoIP, so editing is allowed only while the model's own
                // address is shown; the IsCheckedAutoIP setter raises the change for this
                // property.
                return IsCheckedAutoIP;
            }
        }

        /// <summary>
        /// 変数を用いてインデックス番号を取得
        /// </summary>
        public int SelectedIndexChannel
        {
            get
            {
                // The selected index lives in the model, so the view model keeps no copy of its
                // own.
                return ((WiFiPTPModel)model).ChannelIndex;
            }
            set
            {
                // An index outside the item list, such as -1 when nothing is selected, skips the
                // channel update but is still stored as ChannelIndex in the model.
                if (value >= 0 && value < ComboBoxItemSource_Channel.Count)
                {
                    /// 文字列の/で分割した最初の値を入れる。Chの文字列を切り捨てる。
                    String[] channelParts = ComboBoxItemSource_Channel[value].Split(' ');
                    // An item such as "11 Ch" yields 11. If the first space-separated token is not
                    // a number, Int32.Parse throws before ChannelIndex is written, so neither
                    // Channel nor ChannelIndex changes.
                    Channel = Int32.Parse(channelParts[0]);
                }

                ((WiFiPTPModel)model).ChannelIndex = value;
                // Channel raises its own event inside its setter, so after a valid selection both
                // the index and the channel bindings are refreshed.
                OnPropertyChanged("SelectedIndexChannel");
            }
        }

        /// <summary>
        /// SSIDコンボボックスのSelectedItemプロパティ
        /// </summary>
        public String SSID
        {
            get
            {
                // Display only: the SSID is read from the model, has no setter, and this view
                // model never raises a change event for it.
                return ((WiFiPTPModel)model).PTPSSID;
            }
        }

        /// <summary>
        /// Channekコンボボックスのセレクトアイテムに表示する値
        /// </summary>
        public Int32 Channel
        {
            get
            {
                return ((WiFiPTPModel)model).Channel;
            }
            set
            {
                /// 選択項目変更時
                ((WiFiPTPModel)model).Channel = value;

                OnPropertyChanged("Channel");
            }
        }

        /// <summary>
        /// Channelコンボボックス用のプロパティ変数
        /// </summary>
        public List<String> ComboBoxItemSource_Channel
        {
            get
            {
                // The list comes straight from the model; SelectedIndexChannel indexes into this
                // same list when parsing the channel number.
                return ((WiFiPTPModel)model).SupportedChannelList;
            }
        }

        /// <summary>
        /// パスワード
        /// </summary>
        public String Password
        {
            /// パスワード情報をいた時は、EditプロパティとIsEnableプロパティを実装して、パスワード入力禁止
            get
            {
                // Reading the password also recomputes the OK button state, as setting it does.
                IsEnableOKButton = Password_Check(((WiFiPTPModel)model).Password);

                // Because every read raises IsEnableOKButton's change event, the button state
                // follows the model's password even if the model was changed elsewhere.
                return ((WiFiPTPModel)model).Password;
            }
            set
            {
                ((WiFiPTPModel)model).Password = value;
                // The model is written first and the check then runs on the same value;
                // Password_Check needs a non-null string.
                IsEnableOKButton = Password_Check(value);

                OnPropertyChanged("Password");
            }
        }
        /// <summary>
        /// パスワードを表示するかどうかを判定するプロパティ
        /// </summary>
        private Boolean _IsViewPassword { get; set; }
        public Boolean IsViewPassword
        {
            get
            {
                return _IsViewPassword;
            }
            set
            {
                // There is no equality check, so each assignment raises both events, the second
                // for IsNotViewPassword, which is the inverse of this field.
                _IsViewPassword = value;

                OnPropertyChanged("IsViewPassword");
                OnPropertyChanged("IsNotViewPassword");
            }
        }
        /// <summary>
        /// パスワードを表示するかどうかを判定するプロパティ
        /// </summary>
        public Boolean IsNotViewPassword
        {
            get
            {
                return !_IsViewPassword;
            }
            set
            {
                // This property shares its field with IsViewPassword, so both changes are raised.
                _IsViewPassword = !value;

                OnPropertyChanged("IsNotViewPassword");
                OnPropertyChanged("IsViewPassword");
            }
        }

        /// <summary>
        /// DHCP/マニュアルを判定するプロパティ 
        /// </summary>
        private Boolean _IsCheckedDHCP { get; set; } = true;            // デフォルトはDHCP
        public Boolean IsCheckedDHCP
        {
            get
            {
                // Read back from the model on every access; only AUTO counts as checked, and any
                // other DHCP value shows as unchecked.
                return ((WiFiPTPModel)model).DHCP == E2PROMConstants.WIFI_INFRA_DHCP.AUTO;
            }
            set
            {
                // true maps to AUTO and false to MANUAL, so this property only ever writes one of
                // these two values into the model.
                if (value == true)
                {
                    ((WiFiPTPModel)model).DHCP = E2PROMConstants.WIFI_INFRA_DHCP.AUTO;
                }
                else
                {
                    ((WiFiPTPModel)model).DHCP = E2PROMConstants.WIFI_INFRA_DHCP.MANUAL;
                }

                OnPropertyChanged("IsCheckedDHCP");
            }
        }
        /// <summary>
        /// Auto/MANUALを判定するプロパティ
        /// </summary>
        private Boolean _IsCheckedAutoIP { get; set; }
        public Boolean IsCheckedAutoIP
        {
            get
            {
                return _IsCheckedAutoIP;
            }
            // No equality check: setting the same value again reloads all eight octets and
            // re-raises the change events.
            set
            {
                // 変数の初期化
                _IsCheckedAutoIP = value;

                // 通常の宣言文だと面倒+途中でModel側のsetが入ったりするため書かなかった
                // Manual時にデフォルトのIPアドレスをセットする処理
                if (_IsCheckedAutoIP == false)
                {
                    // コンフィグ情報を取得
                    try
                    {
                        // The default address is read from the application settings as a dotted
                        // four-part string, and each part goes through Convert.ToInt32 and then
                        // the octet setter, which clamps it and writes it into the model.
                        String configKey1 = "WiFiPTP_IPAddress_Default";
                        // A missing key makes the AppSettings indexer return null so Split throws;
                        // fewer than four parts throws on the missing index; a non-numeric part
                        // throws in Convert.ToInt32. Any of these falls into the catch below.
                        String[] ConfigKey1Value = (System.Configuration.ConfigurationManager.AppSettings[configKey1]).Split('.');
                        IPAddress_0 = Convert.ToInt32(ConfigKey1Value[0]);
                        IPAddress_1 = Convert.ToInt32(ConfigKey1Value[1]);
                        IPAddress_2 = Convert.ToInt32(ConfigKey1Value[2]);
                        IPAddress_3 = Convert.ToInt32(ConfigKey1Value[3]);

                        // The subnet mask default follows the same format and the same failure
                        // rules as the address key above.
                        String configKey2 = "WiFiPTP_SubNetMask_Default";
                        String[] ConfigKey2Value = (System.Configuration.ConfigurationManager.AppSettings[configKey2]).Split('.');
                        SubNetMask_0 = Convert.ToInt32(ConfigKey2Value[0]);
                        SubNetMask_1 = Convert.ToInt32(ConfigKey2Value[1]);
                        SubNetMask_2 = Convert.ToInt32(ConfigKey2Value[2]);
                        SubNetMask_3 = Convert.ToInt32(ConfigKey2Value[3]);
                    }
                    catch
                    {
                        // The catch assigns all eight octets again, overwriting any the try block
                        // had already set before it failed, so the fields never end up half from
                        // the configuration and half from the constants.
                        IPAddress_0 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_0;
                        IPAddress_1 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_1;
                        IPAddress_2 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_2;
                        IPAddress_3 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_3;
                        SubNetMask_0 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_0;
                        SubNetMask_1 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_1;
                        SubNetMask_2 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_2;
                        SubNetMask_3 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_3;
                    }
                }
                else
                {
                    // Here the octets are reloaded from the model's own arrays; each setter then
                    // writes the same byte back into the model at its index.
                    IPAddress_0 = ((WiFiPTPModel)model).IPAdress[0];
                    IPAddress_1 = ((WiFiPTPModel)model).IPAdress[1];
                    IPAddress_2 = ((WiFiPTPModel)model).IPAdress[2];
                    IPAddress_3 = ((WiFiPTPModel)model).IPAdress[3];

                    SubNetMask_0 = ((WiFiPTPModel)model).SubNetMask[0];
                    SubNetMask_1 = ((WiFiPTPModel)model).SubNetMask[1];
                    SubNetMask_2 = ((WiFiPTPModel)model).SubNetMask[2];
                    SubNetMask_3 = ((WiFiPTPModel)model).SubNetMask[3];
                }

                // IPアドレスのByte[]情報にデータを入れる
                ((WiFiPTPModel)model).IPAdress = _IPAddress;
                ((WiFiPTPModel)model).SubNetMask = _SubNetMask;

                // TextColor_IPArea and IsEnableInputIP are computed from this flag and have no
                // setters, so their events are raised here.
                OnPropertyChanged("IsCheckedAutoIP");
                OnPropertyChanged("TextColor_IPArea");
                OnPropertyChanged("IsEnableInputIP");
            }
        }
        /// <summary>
        /// IPAdress_0プロパティ
        /// </summary>
        private int _IPAddress_0 { get; set; }
        public Int32 IPAddress_0
        {
            get
            {
                return _IPAddress_0;
            }
            set
            {
                // Only the upper bound is clamped: 300 becomes 255 in both the int field and the
                // byte array. A negative value is not clamped; in the default unchecked context -1
                // stays -1 in _IPAddress_0 while the cast stores 255 in the byte.
                if( value > 255 )
                {
                    _IPAddress_0 = 255;
                    _IPAddress[0] = 255;
                }
                else
                {
                    _IPAddress_0 = value;
                    _IPAddress[0] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).IPAdress[0] = _IPAddress[0];

                // Raised after the model is updated, and the getter returns the clamped field, so
                // an entry of 300 reads back as 255.
                OnPropertyChanged("IPAddress_0");
            }
        }
        /// <summary>
        /// IPAdress_1プロパティ
        /// </summary>
        private int _IPAddress_1 { get; set; }
        public Int32 IPAddress_1
        {
            get
            {
                return _IPAddress_1;
            }
            set
            {
                // Same upper clamp as IPAddress_0, applied to the second octet and to index 1 of
                // the model's IPAdress.
                if (value > 255)
                {
                    _IPAddress_1 = 255;
                    _IPAddress[1] = 255;
                }
                else
                {
                    _IPAddress_1 = value;
                    _IPAddress[1] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).IPAdress[1] = _IPAddress[1];

                OnPropertyChanged("IPAddress_1");
            }
        }
        /// <summary>
        /// IPAdress_2プロパティ
        /// </summary>
        private int _IPAddress_2 { get; set; }
        public Int32 IPAddress_2
        {
            get
            {
                return _IPAddress_2;
            }
            set
            {
                // Same upper clamp as IPAddress_0, applied to the third octet and to index 2 of
                // the model's IPAdress.
                if (value > 255)
                {
                    _IPAddress_2 = 255;
                    _IPAddress[2] = 255;
                }
                else
                {
                    _IPAddress_2 = value;
                    _IPAddress[2] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).IPAdress[2] = _IPAddress[2];

                OnPropertyChanged("IPAddress_2");
            }
        }
        /// <summary>
        /// IPAdress_3プロパティ
        /// </summary>
        private int _IPAddress_3 { get; set; }
        public Int32 IPAddress_3
        {
            get
            {
                return _IPAddress_3;
            }
            set
            {
                // Same upper clamp as IPAddress_0, applied to the fourth octet and to index 3 of
                // the model's IPAdress.
                if (value > 255)
                {
                    _IPAddress_3 = 255;
                    _IPAddress[3] = 255;
                }
                else
                {
                    _IPAddress_3 = value;
                    _IPAddress[3] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).IPAdress[3] = _IPAddress[3];

                OnPropertyChanged("IPAddress_3");
            }
        }

        /// <summary>
        /// SubNetMask_0プロパティ
        /// </summary>
        private int _SubNetMask_0 { get; set; }
        public Int32 SubNetMask_0
        {
            get
            {
                return _SubNetMask_0;
            }
            set
            {
                // The mask octets use the same rule as the address: 256 becomes 255, and the byte
                // goes into the model's SubNetMask at index 0.
                if (value > 255)
                {
                    _SubNetMask_0 = 255;
                    _SubNetMask[0] = 255;
                }
                else
                {
                    _SubNetMask_0 = value;
                    _SubNetMask[0] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).SubNetMask[0] = _SubNetMask[0];

                OnPropertyChanged("SubNetMask_0");
            }
        }
        /// <summary>
        /// SubNetMask_1プロパティ
        /// </summary>
        private int _SubNetMask_1 { get; set; }
        public Int32 SubNetMask_1
        {
            get
            {
                return _SubNetMask_1;
            }
            set
            {
                // Same clamp for the second mask octet, written to SubNetMask index 1.
                if (value > 255)
                {
                    _SubNetMask_1 = 255;
                    _SubNetMask[1] = 255;
                }
                else
                {
                    _SubNetMask_1 = value;
                    _SubNetMask[1] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).SubNetMask[1] = _SubNetMask[1];

                OnPropertyChanged("SubNetMask_1");
            }
        }
        /// <summary>
        /// SubNetMask_2プロパティ
        /// </summary>
        private int _SubNetMask_2 { get; set; }
        public Int32 SubNetMask_2
        {
            get
            {
                return _SubNetMask_2;
            }
            set
            {
                // Same clamp for the third mask octet, written to SubNetMask index 2.
                if (value > 255)
                {
                    _SubNetMask_2 = 255;
                    _SubNetMask[2] = 255;
                }
                else
                {
                    _SubNetMask_2 = value;
                    _SubNetMask[2] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).SubNetMask[2] = _SubNetMask[2];

                OnPropertyChanged("SubNetMask_2");
            }
        }
        /// <summary>
        /// SubNetMask_3プロパティ
        /// </summary>
        private int _SubNetMask_3 { get; set; }
        public Int32 SubNetMask_3
        {
            get
            {
                return _SubNetMask_3;
            }
            set
            {
                // Same clamp for the fourth mask octet, written to SubNetMask index 3.
                if (value > 255)
                {
                    _SubNetMask_3 = 255;
                    _SubNetMask[3] = 255;
                }
                else
                {
                    _SubNetMask_3 = value;
                    _SubNetMask[3] = (Byte)value;
                }

                /// Modelのプロパティに情報をブロードキャストする
                ((WiFiPTPModel)model).SubNetMask[3] = _SubNetMask[3];
                
                OnPropertyChanged("SubNetMask_3");
            }
        }

        /// <summary>
        /// OKボタン活性/非活性プロパティ
        /// </summary>
        private Boolean _IsEnableOKButton { get; set; }
        public Boolean IsEnableOKButton
        {
            get
            {
                return _IsEnableOKButton;
            }
            set
            {
                // No equality check, so every Password read or write raises this event even when
                // the state is unchanged.
                _IsEnableOKButton = value;

                OnPropertyChanged("IsEnableOKButton");
            }
        }

        /// <summary>
        /// 詳細設定チェックボックスプロパティ
        /// </summary>
        private Boolean _IsCheckedAdvanced { get; set; }
        public Boolean IsCheckedAdvanced
        {
            get
            {
                return _IsCheckedAdvanced;
            }
            set
            {
                // The visibility and height properties below all derive from this flag, and they
                // are notified only when it actually changes.
                if (value != _IsCheckedAdvanced)
                {
                    _IsCheckedAdvanced = value;

                    OnPropertyChanged("IsCheckedAdvanced");
                    OnPropertyChanged("PTPIsShowAdvanced");
                    OnPropertyChanged("PTPWindowMainHeight");
                    OnPropertyChanged("PTPWindowTopGridHeight");
                    OnPropertyChanged("PTPWindowTopRectangleHeight");
                }
            }
        }
        public Boolean PTPIsShowAdvanced
        {
            get
            {
                /// 詳細設定チェックボックスにチェックしていた場合に、詳細設定グループを表示
                return IsCheckedAdvanced;
            }
        }
        public Int32 PTPWindowMainHeight
        {
            get
            {
                /// 詳細設定チェックボックスにチェックしていた場合に、高さを400
                if(IsCheckedAdvanced == true)
                {
                    // The advanced group adds 120 to every height: window 400 versus 280, top grid
                    // 320 versus 200, and rectangle 300 versus 180.
                    return 400;
                }
                /// 詳細設定チェックボックスにチェックがない場合は、高さを280
                return 280;
            }
            set
            {
                /// 空実装
            }
        }
        public Int32 PTPWindowTopGridHeight
        {
            get
            {
                /// 詳細設定チェックボックスにチェックしていた場合に、高さを320
                if (IsCheckedAdvanced == true)
                {
                    return 320;
                }
                /// 詳細設定チェックボックスにチェックがない場合は、高さを200
                return 200;
            }
        }
        public Int32 PTPWindowTopRectangleHeight
        {
            get
            {
                /// 詳細設定チェックボックスにチェックしていた場合に、高さを300
                if (IsCheckedAdvanced == true)
                {
                    return 300;
                }
                /// 詳細設定チェックボックスにチェックがない場合は、高さを180
                return 180;
            }
        }

        /// <summary>
        /// IPアドレスデータ
        /// </summary>
        private Byte[] _IPAddress { get; set; } = new Byte[4];
        /// <summary>
        /// サブネットマスクデータ
        /// </summary>
        private Byte[] _SubNetMask { get; set; } = new Byte[4];

        /// <summary>
        /// モデルからのイベントに対応するイベントハンドラのテーブル
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        #endregion

        /// <summary>
        /// コンストラクタ。継承規約として、ModelBaseを渡す
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="isShowAdvanced">詳細設定の表示有無</param>
        public WiFiConnectPTPSettingWindowViewModel(WiFiPTPModel model, Boolean isShowAdvanced) : base(model)
        {
            /// 詳細設定チェックボックス
            IsCheckedAdvanced = isShowAdvanced;

            /// ラベル管理クラスに生成したインスタンスにアクセスするデリゲートを作成
            this.LabelDictionary = new Dictionary<string, Action<String>>()
            {
                {"PTPWindowTitle", 		    s  => this.PTPWindowTitle 		= s},
                {"PTPSettingLabel", 		s  => this.PTPSettingLabel 		= s},
                {"PTPSSIDLabel",            s  => this.PTPSSIDLabel         = s},
                {"PTPChannelLabel",         s  => this.PTPChannelLabel      = s},
                {"PTPPasswordLabel",        s  => this.PTPPasswordLabel     = s},
                {"PTPIsViewPasswordLabel",	s  => this.PTPIsViewPasswordLabel = s},
                {"PTPIsAutoIPLabel",	    s  => this.PTPIsAutoIPLabel 	= s},
                {"PTPIPAddressLabel", 	    s  => this.PTPIPAddressLabel 	= s},
                {"PTPWindowOKLabel", 		s  => this.PTPWindowOKLabel 	= s},
                {"PTPWindowCancelLabel", 	s  => this.PTPWindowCancelLabel = s},
                {"PTPDHCPLabel",	        s  => this.PTPDHCPLabel         = s},
                {"PTPSubNetMaskLabel",	    s  => this.PTPSubNetMaskLabel   = s},
                {"PTPAdvancedCheckBoxLabel",s  => this.PTPAdvancedCheckBoxLabel = s },
            };

            /// デリゲートを定義した上で、ReflectViewModelLabelメソッドを呼び出す
            ///
            this.ReflectViewModelLabel();

            /// モデルからのイベントで開始させたいイベントハンドラを登録します。
            /// モデルへの処理要求の結果を取得する為に必要。
            /// イベントハンドラの各引数は派生元の基底型をそのまま持たせておく事が後々の為。
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>
            {
            };

            /// 一部のプロパティは初期化処理をする
            Initialize();
        }

        /// <summary>
        /// ビューで表示されるプロパティの初期化メソッド
        /// </summary>
        private void Initialize()
        {
            // Backing fields are set directly instead of through the setters, so loading the
            // model's address raises no events and writes nothing back to the model.
            _IPAddress_0 = ((WiFiPTPModel)model).IPAdress[0];
            _IPAddress_1 = ((WiFiPTPModel)model).IPAdress[1];
            _IPAddress_2 = ((WiFiPTPModel)model).IPAdress[2];
            _IPAddress_3 = ((WiFiPTPModel)model).IPAdress[3];
            // _IPAddress becomes the array the model's IPAdress getter returns, so later octet
            // setters write into that array.
            _IPAddress = ((WiFiPTPModel)model).IPAdress;
            _SubNetMask_0 = ((WiFiPTPModel)model).SubNetMask[0];
            _SubNetMask_1 = ((WiFiPTPModel)model).SubNetMask[1];
            _SubNetMask_2 = ((WiFiPTPModel)model).SubNetMask[2];
            _SubNetMask_3 = ((WiFiPTPModel)model).SubNetMask[3];
            // The subnet mask array is taken from the model the same way, for the mask setters to
            // write into.
            _SubNetMask = ((WiFiPTPModel)model).SubNetMask; ;

            // ラジオボタンの選択情報を決定
            int IPAdr_0 = 0, IPAdr_1 = 0, IPAdr_2 = 0, IPAdr_3 = 0;
            // These locals start at 0 and hold the configured defaults, used only for the
            // comparison below.
            int SubNet_0 = 0, SubNet_1 = 0, SubNet_2 = 0, SubNet_3 = 0;

            // Same parsing and fallback as in the IsCheckedAutoIP setter, but into locals, so
            // nothing is written to the model at this step.
            try
            {
                // defaultのIPアドレスを取得する
                String IPAddressString = "WiFiPTP_IPAddress_Default";
                String[] IPAddressStringArray = (System.Configuration.ConfigurationManager.AppSettings[IPAddressString]).Split('.');
                IPAdr_0 = Convert.ToInt32(IPAddressStringArray[0]);
                IPAdr_1 = Convert.ToInt32(IPAddressStringArray[1]);
                IPAdr_2 = Convert.ToInt32(IPAddressStringArray[2]);
                IPAdr_3 = Convert.ToInt32(IPAddressStringArray[3]);

                String SubNetMaskString = "WiFiPTP_SubNetMask_Default";
                String[] SubNetMaskStringArray = (System.Configuration.ConfigurationManager.AppSettings[SubNetMaskString]).Split('.');
                SubNet_0 = Convert.ToInt32(SubNetMaskStringArray[0]);
                SubNet_1 = Convert.ToInt32(SubNetMaskStringArray[1]);
                SubNet_2 = Convert.ToInt32(SubNetMaskStringArray[2]);
                SubNet_3 = Convert.ToInt32(SubNetMaskStringArray[3]);
            }
            catch
            {
                // On any parse failure all eight locals are replaced from E2PROMConstants, again
                // so the defaults never mix both sources.
                IPAdr_0 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_0;
                IPAdr_1 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_1;
                IPAdr_2 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_2;
                IPAdr_3 = E2PROMConstants.WIFI_PTP_IPADDRESS_DEFAULT_3;
                SubNet_0 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_0;
                SubNet_1 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_1;
                SubNet_2 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_2;
                SubNet_3 = E2PROMConstants.WIFI_PTP_SUBNETMASK_DEFAULT_3;
            }

            // defaultのときのみ AUTO にする
            if((IPAddress_0 == IPAdr_0) && (IPAddress_1 == IPAdr_1) && (IPAddress_2 == IPAdr_2) && (IPAddress_3 == IPAdr_3) 
                && (SubNetMask_0 == SubNet_0) && (SubNetMask_1 == SubNet_1) && (SubNetMask_2 == SubNet_2) && (SubNetMask_3 == SubNet_3))
            {
                // All eight values equal the defaults, so the flag becomes false; its setter
                // reloads those same defaults and leaves the IP area gray and read-only.
                IsCheckedAutoIP = false;
            }
            else
            {
                // Any differing octet, for example only the last one of the address, keeps the
                // model's address: the flag becomes true, the setter reloads the octets from the
                // model, and the fields become editable.
                IsCheckedAutoIP = true;
            }
        }

        /// <summary>
        /// OKボタン動作
        /// </summary>
        public Boolean OK_Click()
        {
            // The property setters have already pushed every edit into the model, so OK only
            // triggers Write and returns its result for the caller to act on.
            return ((WiFiPTPModel)this.model).Write();
        }

        /// <summary>
        /// キャンセルボタン動作
        /// </summary>
        public void Cancel_Click()
        {

        }

        /// <summary>
        /// パスワード入力禁止処理
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public Boolean Password_Check(String password)
        {
            // Trailing NUL characters are ignored in the count, and both PASSWORD_LENGTH_MIN and
            // PASSWORD_LENGTH_MAX are inclusive bounds.
            if (WiFiPTPModel.PASSWORD_LENGTH_MIN > password.TrimEnd('\0').Length || WiFiPTPModel.PASSWORD_LENGTH_MAX < password.TrimEnd('\0').Length)
            {
                /// OKボタン押下不可
                return false;
            }
            else
            {
                /// OKボタン押下可能
                return true;
            }
        }

        #region Pattern with Model event

        /// <summary>
        /// モデルから通知する時に戻り値付きで待つ必要がなく
        /// タイミングがまちまちになる場合に利用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Any exception thrown by a handler is caught and discarded here, so it does not leave
            // this method.
            try
            {
                // Handlers are looked up by the model's property name and names with no entry are
                // ignored; the constructor registers no entries in this class, so no handler is
                // called.
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch
            {
            }
        }
        #endregion Pattern with Model event

        /// <summary>
        /// ラベル制御系
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            /// LabelManagerにビューモデルのプロパティを使う
            LabelManager.BindLanguageViewModel(this);
        }
    }
}
