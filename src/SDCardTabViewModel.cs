/*
 * Drives the SD-card format panel from an ALVERO010Model. StartSDCardFormat switches the panel to
 * its running look and asks the model to format. Model notifications for IsSDCardFormat then bring
 * the panel in line with the model's SDCardFormatState. OnChanged_IsSDCardFormat maps each state
 * to a status text, a message text, progress-bar visibility and start-button enablement, choosing
 * among localised texts that LabelManager fills through LabelDictionary. ResetSDCardFormatState
 * returns the model to Idle, and ReflectViewModelLabel reapplies the current state after the
 * labels are loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MineRel
{
    public class SDCardTabViewModel: TabViewModelBase
    {
        #region Label

        //SDカードフォーマットUC
        public string SDCardFormat { get; set; }        //SDカードフォーマット
        public string SDFormatConfirm { get; set; }     //標準のラベル
        public string SDFormatRunning { get; set; }     //フォーマット中のラベル
        public string SDFormatSuccess { get; set; }     //フォーマット成功のラベル
        public string SDFormatFailed { get; set; }      //フォーマット失敗のラベル
        public string SDFormatCaution { get; set; }     //本ツール非使用の警告メッセージ
        public string SDFormatFailedSDCheck { get; set; }       //業務用フォーマットソフトの使用を促すアラートのメッセージ（DST用SDをフォーマットできなかった場合）
        public string SDFormatFailedTimeout { get; set; }       //タイムアウト時のメッセージ
        /// <summary>
        /// Plain auto-property that never notifies; each method here that changes it raises its
        /// PropertyChanged explicitly.
        /// </summary>
        public bool IsProgressBarVisible { get; set; }      //実行中のプログレスバー表示

        /// <summary>
        /// Enablement of the start button. Unlike the label properties, its setter raises its own
        /// notification.
        /// </summary>
        public bool IsEnableStartSDCardFormat
        {
            get
            {
                return _IsEnableStartSDCardFormat;
            }
            set
            {
                _IsEnableStartSDCardFormat = value;
                OnPropertyChanged("IsEnableStartSDCardFormat");
            }
        }

        //SDカードステート
        //Result
        public string StateLabelFormatStatus { get; set; }
        public string StateLabelFormatMessage { get; set; }


        #endregion Set Utility Label

        #region Property

        private bool _IsEnableStartSDCardFormat { get; set; } = true;    //SDカードフォーマットボタンの有効状態

        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        #endregion Property


        #region Constructor


        /// <summary>
        /// SDCardタブのインスタンスを初期化
        /// </summary>
        /// <param name="model"></param>
        public SDCardTabViewModel(ALVERO010Model model): base(TabType.SDCard, model)
        {
            // StateLabelFormatStatus and StateLabelFormatMessage are listed too, but
            // ReflectViewModelLabel overwrites them right after binding with texts picked by the
            // format state.
            LabelDictionary = new Dictionary<string, Action<string>>
            {
                { "SDCardFormat", (s) => SDCardFormat = s },
                { "SDFormatConfirm", (s) => SDFormatConfirm = s },
                { "SDFormatRunning", (s) => SDFormatRunning = s },
                { "SDFormatSuccess", (s) => SDFormatSuccess = s },
                { "SDFormatFailed", (s) => SDFormatFailed = s },
                { "SDFormatCaution", (s) => SDFormatCaution = s },
                { "SDFormatFailedSDCheck", (s) => SDFormatFailedSDCheck = s },
                { "SDFormatFailedTimeout", (s) => SDFormatFailedTimeout = s },
                { "StateLabelFormatStatus", (s) => StateLabelFormatStatus = s },
                { "StateLabelFormatMessage", (s) => StateLabelFormatMessage = s },
            };

            ReflectViewModelLabel();    //Object->Label

            // Only IsSDCardFormat is handled; a change to any other model property leaves the
            // panel as it is.
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                { "IsSDCardFormat",OnChanged_IsSDCardFormat }
            };
        }


        /// <summary>
        /// SDカードフォーマット時のイベントハンドラ
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        public void OnChanged_IsSDCardFormat(object s, PropertyChangedEventArgs e)
        {
            // Each state sets all four outputs. Timeout and Success leave the start button
            // disabled, while Failed enables it again. For example, Timeout shows SDFormatFailed
            // with SDFormatFailedTimeout and no progress bar. An unlisted state falls back to the
            // Idle look. Neither parameter is read, so null arguments are accepted.
            switch (((ALVERO010Model)model).SDCardFormatState)
            {
                case FormatState.Idle:
                    StateLabelFormatStatus = SDFormatConfirm;
                    StateLabelFormatMessage = SDFormatCaution;
                    IsProgressBarVisible = false;
                    IsEnableStartSDCardFormat = true;
                    break;
                case FormatState.Success:
                    StateLabelFormatStatus = SDFormatSuccess;
                    StateLabelFormatMessage = "";
                    IsProgressBarVisible = false;
                    IsEnableStartSDCardFormat = false;
                    break;
                case FormatState.Formatting:
                    StateLabelFormatStatus = SDFormatRunning;
                    StateLabelFormatMessage = SDFormatCaution;
                    IsProgressBarVisible = true;
                    IsEnableStartSDCardFormat = false;
                    break;
                case FormatState.Timeout:
                    StateLabelFormatStatus = SDFormatFailed;
                    StateLabelFormatMessage = SDFormatFailedTimeout;
                    IsProgressBarVisible = false;
                    IsEnableStartSDCardFormat = false;
                    break;
                case FormatState.Failed:
                    StateLabelFormatStatus = SDFormatFailed;
                    StateLabelFormatMessage = SDFormatFailedSDCheck;
                    IsProgressBarVisible = false;
                    IsEnableStartSDCardFormat = true;
                    break;
                default:
                    StateLabelFormatStatus = SDFormatConfirm;
                    StateLabelFormatMessage = SDFormatCaution;
                    IsProgressBarVisible = false;
                    IsEnableStartSDCardFormat = true;
                    break;
            }
            // The label and progress-bar properties do not notify on their own, so these calls
            // make the view show the new values.
            OnPropertyChanged("StateLabelFormatStatus");
            OnPropertyChanged("StateLabelFormatMessage");
            OnPropertyChanged("IsProgressBarVisible");
        }

        /// <summary>
        /// SDカードフォーマットを実行
        /// </summary>
        public void StartSDCardFormat(int timeout)
        {
            // Shows the running state straight away, without waiting for a model notification. The
            // timeout is passed to SDCardFormatStart unchanged.
            IsEnableStartSDCardFormat = false;
            IsProgressBarVisible = true;
            StateLabelFormatStatus = SDFormatRunning;
            StateLabelFormatMessage = SDFormatCaution;
            ((ALVERO010Model)model).IsSDCardFormat = true;
            ((ALVERO010Model)model).SDCardFormatStart(timeout);

            OnPropertyChanged("StateLabelFormatStatus");
            OnPropertyChanged("StateLabelFormatMessage");
            OnPropertyChanged("IsProgressBarVisible");

        }

        /// <summary>
        /// SDカードフォーマットのステータスを元に戻す
        /// </summary>
        public void ResetSDCardFormatState()
        {
            // The state is set before IsSDCardFormat is cleared. If the model notifies that flag
            // change, the handler therefore reads Idle and shows the confirmation look.
            ALVEROLogManager.WriteLogDebug("SDCardTabViewModel;  Reset SDCardFormatState") ;
            ((ALVERO010Model)model).SDCardFormatState = FormatState.Idle;
            ((ALVERO010Model)model).IsSDCardFormat = false;
        }


        #endregion Constructor

        #region Method


        /// <summary>
        /// Labelの値参照を更新
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
            // Also runs from the constructor, so the first panel texts come from the model's
            // current state. It must follow BindLanguageViewModel so that the state texts are
            // already loaded.
            OnChanged_IsSDCardFormat(null, null);   //SDCardフォーマットステートのラベルを反映
        }

        /// <summary>
        /// モデルからのイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the home tab, this discards an exception from a handler without logging it.
            try
            {
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch { }
        }

        #endregion Method
    }
}
