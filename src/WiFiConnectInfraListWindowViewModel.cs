/*
 * Turns the access points found by a WiFiInfraModel into a bindable list and drives the window's
 * wait cursor, blinking wait label and button enablement. Model property changes reach
 * ModelEventHandler, which looks up the property name in a table and calls the matching handler.
 * The constructor fills the label texts through LabelDictionary, sets the SSID label and starts
 * the model's label blinking. Each scan result rebuilds the whole item list and ends it with an
 * "other network" entry. DoRescan and Window_Closing pass straight through to the model's Rescan
 * and Stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace MineRel
{
    public class WiFiConnectInfraListWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Starts as an empty list, so the view sees no items until the first scan result replaces
        /// it.
        /// </summary>
        private List<WiFiAccessPointItemViewModel> _AccessPointScanResult { get; set; } = new List<WiFiAccessPointItemViewModel>();       // 親セットする際のワークエリア
        private string _AccessPointListWaitLabel { get; set; }
        private string _StateLabelSettingSSID { get; set; } = "";
        private string AccessPointListNotSetting { get; set; }
        /// <summary>
        /// Starts as the wait cursor because a scan is expected to be running when the window
        /// opens; OnChanged_RunState switches it later.
        /// </summary>
        private Cursor _InfraListCursor { get; set; } = Cursors.Wait;
        /// <summary>
        /// Starts visible, and the first scan result or a stopped run state hides it.
        /// </summary>
        private bool _AccessPointListWaitLabel_Visible { get; set; } = true;	// 検索中ラベル表示制御
        private bool _IsEnableAccessPointListButton { get; set; }
        /// <summary>
        /// The initializer leaves this empty, so a model event that arrives before the constructor
        /// fills the table matches no key and is ignored.
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        /// <summary>
        /// 検索結果親セット
        /// </summary>
        public List<WiFiAccessPointItemViewModel> AccessPointScanResult
        {
            get { return _AccessPointScanResult; }
            set
            {
                // The view is notified only when the list is replaced as a whole, because adding
                // to an existing List raises no change event.
                _AccessPointScanResult = value;
                OnPropertyChanged("AccessPointScanResult");
            }
        }
        public string StateLabelSettingSSID
        {
            get
            {
                // An empty SSID shows the AccessPointListNotSetting label text instead. The setter
                // raises no change notification, so a later assignment is not pushed to the view.
                if (_StateLabelSettingSSID.Length == 0)
                {
                    return AccessPointListNotSetting;
                }
                else
                {
                    return _StateLabelSettingSSID;
                }
            }
            set
            {
                _StateLabelSettingSSID = value;
            }
        }
        //  WiFiInfraのデータモデルへの参照を保持するための変数
        public WiFiInfraModel WiFiInfraModel { get; set; }

        public string AccessPointListWindowTitle { get; set; }
        public string AccessPointListNow { get; set; }
        public string AccessPointListOtherNetwork { get; set; }
        public string AccessPointListCancel { get; set; }
        public string AccessPointListRescan { get; set; }
        public Cursor InfraListCursor
        {
            get
            {
                return _InfraListCursor;
            }

            set
            {
                _InfraListCursor = value;
                OnPropertyChanged("InfraListCursor");
            }
        }
        public string AccessPointListWaitLabel
        {
            get
            {
                // While LabelBlinkFlag is false the label reads as empty. Each flag change
                // re-raises this property, so the text appears and disappears as the flag toggles.
                if (WiFiInfraModel.LabelBlinkFlag == false)
                {
                    return "";
                }
                else
                {
                    return _AccessPointListWaitLabel;
                }
            }
            set
            {
                // LabelDictionary also writes through this setter, so loading the label text
                // notifies the view.
                _AccessPointListWaitLabel = value;
                OnPropertyChanged("AccessPointListWaitLabel");
            }
        }
        public bool AccessPointListWaitLabel_Visible
        {
            get
            {
                return _AccessPointListWaitLabel_Visible;
            }
            set
            {
                _AccessPointListWaitLabel_Visible = value;
                OnPropertyChanged("AccessPointListWaitLabel_Visible");
            }
        }
        public bool IsEnableAccessPointListButton
        {
            get
            {
                return _IsEnableAccessPointListButton;
            }
            set
            {
                _IsEnableAccessPointListButton = value;
                OnPropertyChanged("IsEnableAccessPointListButton");
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="model"></param>
        public WiFiConnectInfraListWindowViewModel(WiFiInfraModel model) :
                                                     base(model)
        {
            // データモデルへの参照セット
            WiFiInfraModel = model;

            // ラベル階層の登録
            LabelDictionary = new Dictionary<string, Action<string>> {
                    {"AccessPointListNotSetting" , (s) => AccessPointListNotSetting = s},
                    {"AccessPointListWindowTitle" , (s) => AccessPointListWindowTitle = s},
                    {"AccessPointListNow" , (s) => AccessPointListNow = s},
                    {"AccessPointListOtherNetwork" , (s) => AccessPointListOtherNetwork = s},
                    {"AccessPointListCancel" , (s) => AccessPointListCancel = s},
                    {"AccessPointListRescan" , (s) => AccessPointListRescan = s},
                    {"AccessPointListWaitLabel" , (s) => AccessPointListWaitLabel = s},
            };
            // This runs after LabelDictionary is assigned. The SSID is set next, because its empty
            // case falls back to AccessPointListNotSetting, which is one of the label entries.
            ReflectViewModelLabel();
            StateLabelSettingSSID = WiFiInfraModel.SettingSSID;

            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler> {
                {"DetectedAccessPointList", OnChanged_DetecedAccessPointList},
                {"RunState", OnChanged_RunState},
                {"LabelBlinkFlag", OnChanged_LabelBlinkFlag},
            };
            // Starts the model's blink routine, and its LabelBlinkFlag changes reach
            // OnChanged_LabelBlinkFlag through the table above.
            WiFiInfraModel.LabelBlinkProc();
        }

        /// <summary>
        /// 検出したアクセスポイントが更新されたとき
        /// </summary>
        private void OnChanged_DetecedAccessPointList(object sender, PropertyChangedEventArgs e)
        {
            List<WiFiAccessPointItemViewModel> itemList = new List<WiFiAccessPointItemViewModel>();
            // Every detected access point is wrapped in a new item view model, so items from an
            // earlier scan are never reused.
            foreach (WiFiAccessPointModel accessPoint in WiFiInfraModel.DetectedAccessPointList)
            {
                WiFiAccessPointItemViewModel scanCHName = new WiFiAccessPointItemViewModel(accessPoint);
                scanCHName.ScanFrequencyHigh_Visible = WiFiInfraModel.ALVERO010Model.IsWiFi5GSupport;
                scanCHName.ScanFrequencyLow_Visible = true;
                // When the region is NORTH_AMERICA, items whose low channel string is "12" or "13"
                // are left out. For example, an access point on "13" is dropped there but kept in
                // any other region.
                if ((WiFiInfraModel.ALVERO010Model.ALVERO010WiFiRegionKind == WiFiRegionKind.NORTH_AMERICA) 
                    && ((scanCHName.ScanCHLow == "12")|| (scanCHName.ScanCHLow == "13")))
                {
                }
                else
                {
                    itemList.Add(scanCHName);
                }                
            }

            // StealthERACE対応　アクセスポイント再検索後の画面表示 その他のネットワーク候補を追加
            WiFiAccessPointItemViewModel AcsPointItem = new WiFiAccessPointItemViewModel(new WiFiAccessPointModel() { Ssid = this.AccessPointListOtherNetwork });
            AcsPointItem.ScanFrequencyHigh_Visible = WiFiInfraModel.ALVERO010Model.IsWiFi5GSupport;
            AcsPointItem.ScanFrequencyLow_Visible = false;
            itemList.Add(AcsPointItem);

            // Assigning a new list raises AccessPointScanResult so the view refreshes, and then
            // the searching label is hidden.
            AccessPointScanResult = itemList;
            AccessPointListWaitLabel_Visible = false;
        }

        /// <summary>
        /// 実行状態が更新されたとき
        /// </summary>
        private void OnChanged_RunState(object sender, PropertyChangedEventArgs e)
        {
            // While the model is running, the wait cursor and the checking label are shown and the
            // buttons are disabled. When it stops, all three revert.
            if (WiFiInfraModel.RunState)
            {
                InfraListCursor = Cursors.Wait;				// カーソル:砂時計
                AccessPointListWaitLabel_Visible = true;	// チェック中のラベル:Visible
                IsEnableAccessPointListButton = false;		// ボタン:グレー

            }
            else
            {
                // A null cursor lets WPF fall back to the default arrow.
                InfraListCursor = null;						// カーソル:矢印
                AccessPointListWaitLabel_Visible = false;	// チェック中のラベル:Hidden
                IsEnableAccessPointListButton = true;		// ボタン:押せるように
            }
        }
        private void OnChanged_LabelBlinkFlag(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("AccessPointListWaitLabel");
        }

        public void DoRescan()
        {
            //リスキャン
            WiFiInfraModel.Rescan();
        }

        public void Window_Closing()
        {
            WiFiInfraModel.Stop();
        }

        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
        }

        /// <summary>
        /// Property names that are not in the table are ignored, and any exception thrown by a
        /// handler is swallowed, so a failing update never reaches the caller.
        /// </summary>
        override protected void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if(ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch
            {	// ここに来ることがある
                /* do nothing */
            }
        }
    }
}
