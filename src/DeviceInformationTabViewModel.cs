/*
 * Serves a device information tab: it holds label texts loaded from language data and read-only
 * display strings built from an ALVERO010Model. The constructor first fills a map from label names
 * to setters, applies the labels through ReflectViewModelLabel, and then fills a table from model
 * property names to change handlers. When the model reports a change, ModelEventHandler looks up
 * the handler by property name, and that handler raises PropertyChanged for the StateLabel
 * properties that depend on it, which recompute when read. Two of those properties mix label text
 * with model data, so a label reload refreshes them as well.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace MineRel
{
    /// <summary>
    /// デバイスインフォタブViewModel
    /// </summary>
    public class DeviceInformationTabViewModel : TabViewModelBase
    {
        /// <summary>
        /// Hides the base member with a typed view, casting on each access, so the getters can read
        /// the device properties directly; the constructor only accepts an ALVERO010Model to hand
        /// to the base.
        /// </summary>
        private new ALVERO010Model model => (ALVERO010Model)base.model;

        #region 変数定義

        /// <summary>ALVERO-010 S/N(Serial No)</summary>
        public string InfoALVERO { get; set; }
        /// <summary>ToolBox S/N(Serial No)</summary>
        public string InfoToolBox { get; set; }
        /// <summary>S/N(Serial No)</summary>
        public string InfoSerial { get; set; }
        /// <summary>ファームウェアバージョン</summary>
        public string InfoFarmware { get; set; }
        /// <summary>WiFiファームウェアバージョン</summary>
        public string InfoWiFiFarmware { get; set; }
        /// <summary>ブートローダバージョン</summary>
        public string InfoBootLoader { get; set; }
        /// <summary>WiFi MACアドレス</summary>
        public string InfoWiFiMACAddress { get; set; }
        /// <summary>Ether MACアドレス</summary>
        public string InfoEtherMACAddress { get; set; }
        /// <summary>ToolBoxバージョン</summary>
        public string InfoToolBoxVersion { get; set; }
        /// <summary>Installerバージョン</summary>
        public string InfoInstallerVersion { get; set; }
        /// <summary>ドライババージョン 0404</summary>
        public string InfoDriverVersion_0404 { get; set; }
        /// <summary>ドライババージョン 0500</summary>
        public string InfoDriverVersion_0500 { get; set; }
        /// <summary>ツール種別 Green</summary>
        public string InfoModelName_Green { get; set; }
        /// <summary>ツール種別 Yellow</summary>
        public string InfoModelName_Yellow { get; set; }
        /// <summary>ツール種別 Pink</summary>
        public string InfoModelName_Pink { get; set; }
        /// <summary>ツール種別 DarkGreen</summary>
        public string InfoModelName_DarkGreen { get; set; }
        /// <summary>ツール種別 Blue</summary>
        public string InfoModelName_Blue { get; set; }
        /// <summary>FW生成日時</summary>
        public string InfoFWVersionTimeStamp { get; set; }

        #endregion


        #region 公開プロパティ(StateLabel)

        /// <summary>
        /// デバイスシリアル
        /// </summary>
        public string StateLabelInfoSerial
        {
            get
            {
                // Only the empty string maps to "-"; any other value, including null, is returned
                // as it is.
                if (model.ALVERO010Serial == "")
                {
                    return "-";
                }

                return model.ALVERO010Serial;
            }
        }
        /// <summary>
        /// ツール種別
        /// </summary>
        public string StateLabelModelName
        {
            get
            {
                if (model.ALVERO010Serial == "")
                {
                    return "-";
                }

                // Requires a serial of at least four characters, since a shorter non-empty serial
                // makes Substring throw out of this getter; the display name itself is one of the
                // InfoModelName_* label texts, not model data.
                string checkMask = model.ALVERO010Serial.Substring(0, 4);
                Regex reg;

                // The prefixes are tested in order and the first match wins; no two of them
                // overlap, so for example a mask of "4210" fails "^3", "^00" and "^01" and then
                // matches "^42", giving the DarkGreen label.
                reg = new Regex("^3");
                if (reg.IsMatch(checkMask))
                {
                    return this.InfoModelName_Green;
                }

                reg = new Regex("^00");
                if (reg.IsMatch(checkMask))
                {
                    return this.InfoModelName_Yellow;
                }

                reg = new Regex("^01");
                if (reg.IsMatch(checkMask))
                {
                    return this.InfoModelName_Pink;
                }

                reg = new Regex("^42");
                if (reg.IsMatch(checkMask))
                {
                    return this.InfoModelName_DarkGreen;
                }

                // A leading 7 shares the DarkGreen label with the "42" prefix, so two serial
                // families show the same tool type.
                reg = new Regex("^7");
                if (reg.IsMatch(checkMask))
                {
                    return this.InfoModelName_DarkGreen;
                }

                // "41" is tested after "42", but since neither is a prefix of the other the result
                // is the same either way; "4105" gives the Blue label.
                reg = new Regex("^41");
                if (reg.IsMatch(checkMask))
                {
                    return this.InfoModelName_Blue;
                }

                // An unmatched serial such as "0299" yields an empty string rather than the "-"
                // used for a missing serial.
                return "";
            }
        }
        /// <summary>
        /// ファームウェアバージョン
        /// </summary>
        public string StateLabelInfoFWVersion
        {
            get
            {
                // Unlike the serial label, no "-" substitution is made here, so an empty model
                // value shows as blank.
                return model.ALVERO010FWVersion;
            }
        }
        /// <summary>
        /// ファームウェアバージョン(更新日時付)
        /// </summary>
        public string StateLabelInfoFWVersionTimeStamp
        {
            get
            {
                try
                {
                    // Keeps only the first 16 characters of the model's timestamp after the label
                    // prefix; a 19-character value is cut to 16, while a value shorter than 16
                    // characters or null makes Substring throw.
                    return "( " + this.InfoFWVersionTimeStamp + model.ALVERO010FWVersionTimeStamp.Substring(0, 16) + " )";
                }
                catch
                {
                    // Any exception from the line above lands here, so a short or missing
                    // timestamp shows the label followed by "-".
                    return "( " + this.InfoFWVersionTimeStamp + "- )";
                }
            }
        }
        /// <summary>
        /// WiFiファームウェアバージョン
        /// </summary>
        public string StateLabelInfoWiFiFWVersion
        {
            get
            {
                return model.ALVERO010WiFiFWVersion;
            }
        }
        /// <summary>
        /// ブートローダーバージョン
        /// </summary>
        public string StateLabelInfoBootVersion
        {
            get
            {
                return model.ALVERO010BootVersion;
            }
        }
        /// <summary>
        /// WiFi MACアドレス
        /// </summary>
        public string StateLabelInfoWiFiMACAddress
        {
            get
            {
                return model.ALVERO010WiFiMACAddress;
            }
        }
        /// <summary>
        /// Ether MACアドレス
        /// </summary>
        public string StateLabelInfoEtherMACAddress
        {
            get
            {
                return model.ALVERO010EtherMACAddress;
            }
        }
        /// <summary>
        /// ToolBoxバージョン
        /// </summary>
        public string StateLabelInfoToolBoxVersion
        {
            get
            {
                // ToolBoxVersion, InstallerVersion and both driver versions have no entry in the
                // change table, so their labels are only reread when the view reads them on
                // binding, not on model change.
                return model.ToolBoxVersion;
            }
        }
        /// <summary>
        /// Installerバージョン
        /// </summary>
        public string StateLabelInfoInstallerVersion
        {
            get
            {
                return model.InstallerVersion;
            }
        }
        /// <summary>
        /// ドライババージョン0404
        /// </summary>
        public string StateLabelInfoDriverVersion_0404
        {
            get
            {
                return model.DriverVersion_0404;
            }
        }
        /// <summary>
        /// ドライババージョン0500
        /// </summary>
        public string StateLabelInfoDriverVersion_0500
        {
            get
            {
                return model.DriverVersion_0500;
            }
        }
        /// <summary>
        /// モデルナンバー
        /// </summary>
        public string StateLabelInfoModelNumber
        {
            get
            {
                // Only the empty string gets the "-" form; a null model number takes the else
                // branch and concatenates as nothing, giving "( M/N =  )".
                if (model.ALVERO010ModelNumber == "")
                {
                    return "( M/N = - )";
                }
                else
                {
                    return "( M/N = " + model.ALVERO010ModelNumber + " )";
                }
            }
        }

        #endregion


        #region メソッド(コンストラクタ)
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="model"></param>
        public DeviceInformationTabViewModel(ALVERO010Model model)
            : base(TabType.Info, model)
        {
            // Each key is a label name and each action stores the matching text into one Info*
            // property; the map is filled before the ReflectViewModelLabel call below so it exists
            // when labels are bound.
            this.LabelDictionary = new Dictionary<string, Action<string>>()
            {
                { "InfoALVERO", s => this.InfoALVERO = s },
                { "InfoToolBox", s => this.InfoToolBox = s },
                { "InfoSerial", s => this.InfoSerial = s },
                { "InfoFarmware", s => this.InfoFarmware = s },
                { "InfoWiFiFarmware", s => this.InfoWiFiFarmware = s },
                { "InfoBootLoader", s => this.InfoBootLoader = s },
                { "InfoWiFiMACAddress", s => this.InfoWiFiMACAddress = s },
                { "InfoEtherMACAddress", s => this.InfoEtherMACAddress = s },
                { "InfoToolBoxVersion", s => this.InfoToolBoxVersion= s },
                { "InfoInstallerVersion", s => this.InfoInstallerVersion = s },
                { "InfoDriverVersion_0404", s => this.InfoDriverVersion_0404 = s },
                { "InfoDriverVersion_0500", s => this.InfoDriverVersion_0500 = s },
                { "InfoFWVersionTimeStamp", s => this.InfoFWVersionTimeStamp = s },
                { "InfoModelName_Green", s => this.InfoModelName_Green = s },
                { "InfoModelName_Yellow", s => this.InfoModelName_Yellow = s },
                { "InfoModelName_Pink", s => this.InfoModelName_Pink = s },
                { "InfoModelName_DarkGreen", s => this.InfoModelName_DarkGreen = s },
                { "InfoModelName_Blue", s => this.InfoModelName_Blue = s },
            };

            // Runs after the label map is set so the model-name and timestamp labels can be
            // recomputed with the loaded texts.
            this.ReflectViewModelLabel();

            // イベントハンドラ関連付け
            this.ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>
            {
                { "ALVERO010Serial", OnChanged_ALVERO010Serial },
                { "ALVERO010BootVersion", OnChanged_ALVERO010BootVersion },
                { "ALVERO010EtherMACAddress", OnChanged_ALVERO010EtherMACAddress },
                { "ALVERO010FWVersion", OnChanged_ALVERO010FWVersion },
                { "ALVERO010WiFiFWVersion", OnChanged_ALVERO010WiFiFWVersion },
                { "ALVERO010WiFiMACAddress", OnChanged_ALVERO010WiFiMACAddress },
                { "ALVERO010ModelNumber", OnChanged_ALVERO010ModelNumber },
            };
        }

        #endregion


        #region Model関連プロパティ変更イベントハンドラ

        /// <summary>
        /// OnChanged_ALVERO010Serial
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010Serial(object sender, PropertyChangedEventArgs e)
        {
            // The tool type is derived from the serial's prefix, so a serial change must also
            // refresh the model-name label.
            this.OnPropertyChanged("StateLabelInfoSerial");// デバイスシリアル
            this.OnPropertyChanged("StateLabelModelName");// ツール種別
        }

        /// <summary>
        /// OnChanged_ALVERO010BootVersion
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010BootVersion(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("StateLabelInfoBootVersion");// ブートローダーバージョン
        }

        /// <summary>
        /// OnChanged_ALVERO010EtherMACAddress
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010EtherMACAddress(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("StateLabelInfoEtherMACAddress");// Ether MACアドレス
        }

        /// <summary>
        /// OnChanged_ALVERO010FWVersion
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010FWVersion(object sender, PropertyChangedEventArgs e)
        {
            // The timestamp label is refreshed here as well, even though it reads a separate model
            // property. The model raises no handled notification for ALVERO010FWVersionTimeStamp, so
            // it only updates along with the version or a label reload.
            this.OnPropertyChanged("StateLabelInfoFWVersion");// ファームウェアバージョン
            this.OnPropertyChanged("StateLabelInfoFWVersionTimeStamp");// ファームウェアバージョン(更新日時付)
        }

        /// <summary>
        /// OnChanged_ALVERO010WiFiFWVersion
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010WiFiFWVersion(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("StateLabelInfoWiFiFWVersion");// WiFiファームウェアバージョン
        }

        /// <summary>
        /// OnChanged_ALVERO010WiFiMACAddress
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010WiFiMACAddress(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("StateLabelInfoWiFiMACAddress");// WiFi MACアドレス
        }

        /// <summary>
        /// OnChanged_ALVERO010ModelNumber
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void OnChanged_ALVERO010ModelNumber(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("StateLabelInfoModelNumber");// モデルナンバー
        }

        #endregion


        #region メソッド(言語ファイル再読み込み)

        /// <summary>
        /// 言語ファイルを再読み込みし、表示に反映させる
        /// </summary>
        public override void ReflectViewModelLabel()
        {
            // The model-name and timestamp labels embed label text, so after rebinding they are
            // re-raised; the other StateLabel getters read only model data and need no refresh
            // here.
            LabelManager.BindLanguageViewModel(this);
            this.OnPropertyChanged("StateLabelInfoFWVersionTimeStamp");
            this.OnPropertyChanged("StateLabelModelName");
        }

        #endregion


        #region メソッド(PropertyChangedイベントハンドラ)

        /// <summary>
        /// PropertyChangedイベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Each model notification is routed by its property name; names not in the table are
            // ignored.
            try
            {
                // A null PropertyName makes ContainsKey throw, which the empty catch below
                // absorbs, as it does any exception raised by a handler or its listeners, so
                // nothing propagates back to the model.
                if (this.ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    // The handler receives the original sender and arguments, though the handlers
                    // shown ignore both and only raise view-model notifications.
                    this.ModelEventHandlerTbl[e.PropertyName].Invoke(sender, e);
                }

            }
            catch
            {
            }
        }

        #endregion


        #region ディクショナリ(PropertyChangedイベント)

        /// <summary>Model変更時のイベントディクショナリ</summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        #endregion

    }
}
