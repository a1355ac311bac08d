/*
 * Backs the main PTP-mode window as a thin layer over WiFiPTPModel: SSID, channel list, channel
 * index and password are read from and written to the model directly, with no copies kept here.
 * Changes the model reports for PTPSSID, SupportedChannelList and ChannelIndex are routed through
 * ModelEventHandler's table into change events for the matching view-model properties. Setting
 * Password reruns the length check behind IsEnablePasswordButton, and OK_Click returns the model's
 * Write result to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MineRel
{
    /// <summary>
    /// PTPモード用
    /// </summary>
    public class WiFiConnectPTPWindowViewModel : WindowViewModelBase
    {
        #region PROPERTY

        /// <summary>
        /// ラベル制御(Title)
        /// </summary>
        public String PTPTitle { get; set; }

        /// <summary>
        /// ラベル制御(SSID)
        /// </summary>
        public String PTPSSID { get; set; }

        /// <summary>
        /// ラベル制御(Password)
        /// </summary>
        public String PTPPW { get; set; }

        /// <summary>
        /// ラベル制御(オープンパスワードラベル)
        /// </summary>
        public String PTPOpenPW { get; set; }

        /// <summary>
        /// ラベル制御(Channel)
        /// </summary>
        public String PTPCH { get; set; }

        /// <summary>
        /// ラベル制御(OKボタンラベル)
        /// </summary>
        public String PTPOK { get; set; }

        /// <summary>
        /// ラベル制御(キャンセルボタンラベル)
        /// </summary>
        public String PTPCancel { get; set; }

        /// <summary>
        /// モデルコンテンツ「SSID」(←Modelで処理定義を実装済みの為、参照用プロパティのみ実装)
        /// </summary>
        public String StateLabelPTPSSID
        {
            get
            {
                return ((WiFiPTPModel)model).PTPSSID;
            }
            // The setter raises no event itself; a refresh comes only when the model reports
            // PTPSSID, which is forwarded as StateLabelPTPSSID.
            set
            {
                ((WiFiPTPModel)model).PTPSSID = value;
            }
        }

        /// <summary>
        /// モデルコンテンツ「対応チャネル番号リスト」
        /// </summary>
        public List<String> SupportedChannelList
        {
            get
            {
                return ((WiFiPTPModel)model).SupportedChannelList;
            }
        }

        /// <summary>
        /// モデルコンテンツ「SSID番号リストのインデックス」
        /// </summary>
        public Int32 ChannelIndex
        {
            get
            {
                return ((WiFiPTPModel)model).ChannelIndex;
            }
            // Like the SSID, a refresh depends on the model reporting ChannelIndex, which
            // OnChanged_ChannelIndex forwards.
            set
            {
                ((WiFiPTPModel)model).ChannelIndex = value;
            }
        }

        /// <summary>
        /// モデルコンテンツ「パスワード」
        /// </summary>
        public String Password
        {
            get
            {
                return ((WiFiPTPModel)model).Password;
            }
            set
            {
                // The check runs before the model is written, and only IsEnablePasswordButton
                // raises a change event here; Password itself does not.
                IsEnablePasswordButton = Password_Check(value);

                ((WiFiPTPModel)model).Password = value;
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
        /// モデルからのイベントに対応するイベントハンドラのテーブル
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        #endregion

        /// <summary>
        /// コンストラクタ。継承規約として、ModelBaseを渡す
        /// </summary>
        /// <param name="model">Model</param>
        public WiFiConnectPTPWindowViewModel(WiFiPTPModel model) : base(model)
        {
            /// ラベル管理クラスに生成したインスタンスにアクセスするデリゲートを作成
            this.LabelDictionary = new Dictionary<string, Action<String>>()
            {
                {"PTPTitle", 		    s  => this.PTPTitle = s},
                {"PTPSSID", 			s  => this.PTPSSID 	= s},
                {"PTPPW",               s  => this.PTPPW    = s},
                {"PTPOpenPW",           s  => this.PTPOpenPW= s},
                {"PTPCH", 		        s  => this.PTPCH 	= s},
                {"PTPOK", 			    s  => this.PTPOK 	= s},
                {"PTPCancel", 			s  => this.PTPCancel = s},
            };

            /// デリゲートを定義した上で、ReflectViewModelLabelメソッドを呼び出す
            ///
            this.ReflectViewModelLabel();

            /// モデルからのイベントで開始させたいイベントハンドラを登録します。
            /// モデルへの処理要求の結果を取得する為に必要。
            /// イベントハンドラの各引数は派生元の基底型をそのまま持たせておく事が後々の為。
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>
            {
                {"PTPSSID", OnChanged_StateLabelPTPSSID},
                {"SupportedChannelList", OnChanged_SupportedChannelList},
                {"ChannelIndex", OnChanged_ChannelIndex},
            };

        }

        /// <summary>
        /// ++++++++++++++++++++++++ モデルコンテンツのイベント ++++++++++++++++++++++++
        /// </summary>
        private void OnChanged_StateLabelPTPSSID(object sender, PropertyChangedEventArgs e)
        {
            // The model calls this value PTPSSID, so this handler turns it into the view model's
            // StateLabelPTPSSID.
            OnPropertyChanged("StateLabelPTPSSID");
        }
        private void OnChanged_SupportedChannelList(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("SupportedChannelList");
        }
        private void OnChanged_ChannelIndex(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("ChannelIndex");
        }

        /// <summary>
        /// --- パスワード入力禁止処理 ---
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        private Boolean Password_Check(String password)
        {
            // Trailing NUL characters are ignored in the count and both limits are inclusive, so a
            // password exactly PASSWORD_LENGTH_MAX long still enables the button.
            if( WiFiPTPModel.PASSWORD_LENGTH_MIN > password.TrimEnd('\0').Length || WiFiPTPModel.PASSWORD_LENGTH_MAX < password.TrimEnd('\0').Length)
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
        public Boolean OK_Click()
        {
            // Returns the model's Write result unchanged.
            return ((WiFiPTPModel)this.model).Write();
        }

        /// <summary>
        /// キャンセルボタン動作
        /// </summary>
        public void Cancel_Click()
        {

        }

        /// <summary>
        /// ラベル制御系
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            /// LabelManagerにビューモデルのプロパティを使う
            LabelManager.BindLanguageViewModel(this);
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
            try
            {
                // Names missing from the table are ignored, and any exception from a handler is
                // caught and dropped.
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
    }
}
