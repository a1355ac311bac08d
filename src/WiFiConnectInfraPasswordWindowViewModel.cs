/*
 * Backs the Wi-Fi infrastructure password dialog. The constructor binds the localized labels,
 * fills the read-only SSID and channel fields, and preloads the password. That password comes from
 * the model's current setting when the SSID matches, and otherwise from the model's history for
 * that SSID. The stored password is written only by the Password setter, which reruns the length
 * check behind IsEnablePasswordButton. SetInfraAuth copies SSID, channel and password into the
 * WiFiInfraModel with fixed WPA/WPA2 authentication and automatic DHCP, adds the entry to the
 * history, and then calls the model's own SetInfraAuth.
 */
using System;
using System.Collections.Generic;

namespace MineRel
{
    /// <summary>
    /// WiFiInfraWindowViewModel class.
    /// ViewModelとして、ViewModelBaseを継承する
    /// </summary>
    public class WiFiConnectInfraPasswordWindowViewModel : ViewModelBase
    {
        #region PROPERTY

        /// <summary>
        /// ラベル制御(Title)
        /// </summary>
        public String AccessPointAuthWindowTitle { get; set; }

        /// <summary>
        /// ラベル制御(SSID)
        /// </summary>
        public String AccessPointAuthSSID { get; set; }

        /// <summary>
        /// ラベル制御(Password)
        /// </summary>
        public String AccessPointAuthPW { get; set; }

        /// <summary>
        /// ラベル制御(オープンパスワードラベル)
        /// </summary>
        public String AccessPointAuthPWOpen { get; set; }

        /// <summary>
        /// ラベル制御(OKボタンラベル)
        /// </summary>
        public String AccessPointAuthOK { get; set; }

        /// <summary>
        /// ラベル制御(キャンセルボタンラベル)
        /// </summary>
        public String AccessPointAuthCancel { get; set; }

        /// <summary>
        /// SSIDテキストボックス(Edit不可能)
        /// </summary>
        public String StateLabelAuthSSID { get; set; }

        /// <summary>
        /// Channel番号テキストボックス(Edit不可能)
        /// </summary>
        public String StateLabelAuthChannel { get; set; }

        /// <summary>
        /// パスワード(テキストボックス)
        /// </summary>
        public String Password
        {
            get
            {
                return _Password;
            }
            set
            {
                // The check runs on the incoming value before it is stored, so when
                // IsEnablePasswordButton raises its change, _Password still holds the old text;
                // Password's own event follows after the store.
                IsEnablePasswordButton = Password_Check(value);
                _Password = value;

                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// パスワードがオープンの時にIsEnableプロパティを実装して、パスワード入力禁止
        /// </summary>
        private bool _IsEnablePasswordButton { get; set; }
        public bool IsEnablePasswordButton
        {
            get
            {
                return this._IsEnablePasswordButton;
            }
            set
            {
                _IsEnablePasswordButton = value;
                OnPropertyChanged("IsEnablePasswordButton");
            }
        }

        /// <summary>
        /// パスワード表示プロパティ
        /// パスワード表示ボタン押下
        /// </summary>
        private bool _IsShowPassword { get; set; }
        public bool IsShowPassword
        {
            get
            {
                return _IsShowPassword;
            }
            set
            {
                // Only an actual change does anything, so assigning the same value again neither
                // clears the password nor raises events.
                if(_IsShowPassword != value)
                {
                    if (value == true)
                    {
                        // Turning the toggle on empties the entry through the Password setter,
                        // which also reruns Password_Check; an empty string counts as length 0
                        // against PERSONAL_PASSWORD_LENGTH_MIN.
                        Password = "";
                    }

                    _IsShowPassword = value;
                    OnPropertyChanged("IsShowPassword");

                    // Both of these are computed from IsShowPassword and have no setters, so their
                    // change events must be raised here for bindings on them to refresh.
                    OnPropertyChanged("IsShowMaskedPassword");
                    OnPropertyChanged("IsShowUnMaskedPassword");
                }
            }
        }
        /// <summary>
        /// パスワード表示プロパティ(記号として表記)
        /// </summary>
        public bool IsShowMaskedPassword
        {
            get
            {
                return !IsShowPassword;
            }
        }
        /// <summary>
        /// パスワード表示プロパティ(文字として表記)
        /// </summary>
        public bool IsShowUnMaskedPassword
        {
            get
            {
                return IsShowPassword;
            }
        }

        /// <summary>
        /// Backing store for Password; only the Password setter writes it, so every stored value
        /// has gone through Password_Check.
        /// </summary>
        private String _Password { get; set; }

        #endregion

        /// <summary>
        /// コンストラクタ。継承規約として、ModelBaseを渡す
        /// </summary>
        /// <param name="model">Model</param>
        public WiFiConnectInfraPasswordWindowViewModel(WiFiInfraModel model, String ssid, String channel) : base(model)
        {
            /// ラベル管理クラスに生成したインスタンスにアクセスするデリゲートを作成
            this.LabelDictionary = new Dictionary<string, Action<String>>()
            {
                {"AccessPointAuthWindowTitle", 		s => this.AccessPointAuthWindowTitle 	= s},
                {"AccessPointAuthSSID", 			s => this.AccessPointAuthSSID 			= s},
                {"AccessPointAuthPW", 			    s => this.AccessPointAuthPW 			= s},
                {"AccessPointAuthPWOpen", 		    s => this.AccessPointAuthPWOpen 	    = s},
                {"AccessPointAuthOK", 			    s => this.AccessPointAuthOK 			= s},
                {"AccessPointAuthCancel", 			s => this.AccessPointAuthCancel			= s},
            };

            /// デリゲートを定義した上で、ReflectViewModelLabelメソッドを呼び出す
            ///
            this.ReflectViewModelLabel();

            /// ★★ロジック処理をここに記述します★★
            // 渡されたSSIDが、現在設定中のSSID
            if(model.SettingSSID.Equals(ssid))
            {
                // The requested SSID is the one already configured, so the model's current
                // password is reused rather than a history entry.
                Password = model.Password;
            }
            else
            {
                // Any other SSID takes whatever the model's history lookup returns, and that value
                // is length-checked exactly like typed input.
                Password = model.GetInfraHistory(ssid);
            }
            // SSID and channel are only displayed here; SetInfraAuth later copies these same
            // strings into the model.
            StateLabelAuthSSID = ssid;
            StateLabelAuthChannel = channel;
        }

        /// <summary>
        /// --- パスワード入力禁止処理 ---
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private Boolean Password_Check(String password)
        {
            // Trailing NUL characters are dropped before counting, so padded text is judged by its
            // real length: abcdefgh followed by two \0 counts as 8. Both bounds are inclusive, and
            // the password must be a non-null string because TrimEnd is called on it directly.
            if( WiFiInfraModel.PERSONAL_PASSWORD_LENGTH_MIN > password.TrimEnd('\0').Length || WiFiInfraModel.PERSONAL_PASSWORD_LENGTH_MAX < password.TrimEnd('\0').Length)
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

        /// <summary>
        /// OKボタン動作
        /// </summary>
        public void SetInfraAuth()
        {
            /// 暗号化設定値
            ((WiFiInfraModel)this.model).SettingSSID  = StateLabelAuthSSID;
            ((WiFiInfraModel)this.model).SettingChannel = StateLabelAuthChannel;
            ((WiFiInfraModel)this.model).Password = Password;
            ((WiFiInfraModel)this.model).Authentication = (byte)E2PROMConstants.WIFI_INFRA_AUTH.WPA_WPA2;
            ((WiFiInfraModel)this.model).AutoIP = (byte)E2PROMConstants.WIFI_INFRA_DHCP.AUTO;
            /// インフラ履歴に入れる
            ((WiFiInfraModel)this.model).SetInfraHistory();
            /// 出力
                ((WiFiInfraModel)this.model).SetInfraAuth();
        }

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
