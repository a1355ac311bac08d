/*
 * Turns one detected device model into display state for a selectable entry: serial, address and
 * host labels, signal and color indicators, and whether the entry can be selected. The constructor
 * registers setters for three localized strings in LabelDictionary, passes itself to LabelManager
 * through ReflectViewModelLabel, then runs ReflectDetectedDevice once. ReflectDetectedDevice
 * chooses its rules by the model's concrete type, DetectedDeviceWiFi, DetectedDeviceBT or
 * DetectedDeviceUSB. GetDeviceModel hands the same model back to callers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace MineRel
{
    //======================================================================//
    //	検知デバイス情報ViewModelクラス(サブ用)		                        //
    //======================================================================//
	public class SubDetectedDeviceViewModel : DetectedDeviceViewModelBase
	{
        //*****************************************************************//
        //  プロパティ               										   //
        //*****************************************************************//
        public bool IsEnableSelect { get; set; }

        //-----------------//
        //  ラベル表示文字列//
        //-----------------//
        private string HomeDeviceStateUsing { get; set; }
        /// <summary>
        /// Read only by ReflectDetectedDevice. That method runs once from the constructor, so a
        /// later language switch does not refresh Label_Sub_VersionCombination_Discrepancy or
        /// LabelConnectState.
        /// </summary>
        private string HomeLabel_Sub_VersionCombination_Discrepancy { get; set; }

        /// <summary>
        /// IsEnableSelect and LabelSelectButton are plain auto-properties with no change
        /// notification. IsEnableSelect starts false and stays false unless a branch of
        /// ReflectDetectedDevice sets it, as in the null-model and DetectedDeviceUSB cases.
        /// </summary>
        public string LabelSelectButton { get; set; }

        //*****************************************************************//
        //  コンストラクタ                                                 //
        //*****************************************************************//
        public SubDetectedDeviceViewModel(ModelBase model, bool IsVisibleWiFiPower) : base(model)
        {
			//言語切り替え時コールバック文字列登録
            LabelDictionary = new System.Collections.Generic.Dictionary<string, Action<string>>
            {
                { "HomeDeviceStateUsing", (string s) => { HomeDeviceStateUsing = s; } },
                { "LabelSelectButton", (string s) => { LabelSelectButton = s; } },
                { "HomeLabel_Sub_VersionCombination_Discrepancy", (string s) => { HomeLabel_Sub_VersionCombination_Discrepancy = s; } },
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
			// A null model takes the early-return path; a non-null model of another type makes
			// this cast throw InvalidCastException.
			DetectedDeviceBase _targetModel = (DetectedDeviceBase)this.model;
			if (_targetModel == null)
			{
                //-----------//
                //  シリアル //
                //-----------//
				WiFiPowerVisible = false;
				WiFiPowerValueVisible = false;
				ColorVisible = false;
				LabelSerial = "";
				LabelAddress = "";
				LabelHostName = "";
				LabelConnectState = "";
                // With no model, serial and address are re-enabled and the discrepancy text is
                // cleared, while IsEnableSelect is left false.
                IsEnableSerial = true;
                IsEnableAddress = true;
                Label_Sub_VersionCombination_Discrepancy = "";

				return;
			}

            //-----------//
            //  シリアル //
            //-----------//
			this.LabelSerial = _targetModel.SerialNo;

            //---------------------------//
            //  ワイヤレス関連パラメータ //
            //---------------------------//
			DetectedDeviceWiFi _targetDetectedDeviceWiFi = _targetModel as DetectedDeviceWiFi;
			if (_targetDetectedDeviceWiFi != null)
			{
				// Unlike MainDetectedDeviceViewModel, the power indicator is always shown for
				// DetectedDeviceWiFi; only the numeric value follows IsVisibleWiFiPower.
				WiFiPowerVisible = true;
				WiFiPowerValueVisible = IsVisibleWiFiPower;
				this.RSSI = _targetDetectedDeviceWiFi.RSSI;

                //-------------//
                //  機器の色   //
                //-------------//
				ColorVisible = true;
                byte[] _Color = _targetDetectedDeviceWiFi.Color;
                if ((_Color == null) || (_Color.Length < 3))
                {
                    // Fallback here is white, not grey. Otherwise only the first three bytes are
                    // used, as R, G, B.
                    this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = 255, G = 255, B = 255 });
                }
                else
                {
				    this.DeviceColor = new SolidColorBrush(new Color() { A = 255, R = _Color[0], G = _Color[1], B = _Color[2] });
                }

                //---------------------------//
                //  検知デバイス情報の表示   //
                //---------------------------//
				this.LabelAddress = "IP Address : " + ((_targetDetectedDeviceWiFi.IPAddress == null) ? "" : _targetDetectedDeviceWiFi.IPAddress.ToString());

                bool _IsConnect = _targetDetectedDeviceWiFi.IsConnect;

				// LabelAddress above carries a fixed English prefix, so a null IPAddress yields
				// just "IP Address : ".
				this.LabelHostName = _targetDetectedDeviceWiFi.HostName;

                //---------------------//
                //  背景色と関連する   //
                //  パラメータの更新   //
                //---------------------//
                if (_targetDetectedDeviceWiFi.IsUsed)
                {
                    // A device already in use cannot be selected and shows the localized
                    // HomeDeviceStateUsing text.
                    LabelConnectState = this.HomeDeviceStateUsing;
                    IsEnableSelect = false;
                }
                else
                {
                    IsEnableSelect = true;
                    LabelConnectState = "";
                    // The version check applies only when a comparison table exists. With
                    // IsVersion_Comparison_Table true and IsVersion_Comparison false, serial,
                    // address and selection are disabled and the discrepancy text is shown. A
                    // matching version or no table keeps selection enabled.
                    if (_targetDetectedDeviceWiFi.IsVersion_Comparison_Table == true)
                    {
                        if (_targetDetectedDeviceWiFi.IsVersion_Comparison == false)
                        {
                            IsEnableSerial = false;
                            IsEnableAddress = false;
                            IsEnableSelect = false;
                            Label_Sub_VersionCombination_Discrepancy = this.HomeLabel_Sub_VersionCombination_Discrepancy;
                        }
                    }
                }
			}
            else
            {
                //-------------------------//
                //  ブルートゥース関連     //
                //-------------------------//
                DetectedDeviceBT _targetDetectedDeviceBT = _targetModel as DetectedDeviceBT;
                if (_targetDetectedDeviceBT != null)
                {
                    WiFiPowerVisible = false;
                    WiFiPowerValueVisible = false;
                    ColorVisible = false;
                    LabelConnectState = "";
                    // DetectedDeviceBT entries are always selectable and show no color or
                    // connection text.
                    IsEnableSelect = true;
                }
                else
                {
                    DetectedDeviceUSB _targetDetectedDeviceUSB = _targetModel as DetectedDeviceUSB;
                    if (_targetDetectedDeviceUSB != null)
                    {
                        WiFiPowerVisible = false;
                        WiFiPowerValueVisible = false;
                        ColorVisible = false;
                        // IsEnableSelect is not set here, so DetectedDeviceUSB entries stay
                        // unselectable.
                        LabelConnectState = "";
                    }
                }
            }
        }

        //*****************************************************************//
        //  検知デバイス情報(ModelBase参照型)を返却	                       //
        //*****************************************************************//
        public DetectedDeviceBase GetDeviceModel()
        {

            // as yields null rather than throwing. The constructor's direct cast has already
            // rejected any non-null model of another type.
            return model as DetectedDeviceBase;
        }

        //*****************************************************************//
        //  言語切替                                                       //
        //*****************************************************************//
        public override void ReflectViewModelLabel()
        {
            // Passes this instance to LabelManager. The constructor calls it once LabelDictionary
            // is filled.
            LabelManager.BindLanguageViewModel(this);
        }
    }
}
