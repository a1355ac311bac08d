/*
 * Collects an enterprise user ID and password for one chosen SSID and channel, then writes them to
 * the infrastructure model. The constructor fills the label table, stores the SSID, channel and
 * security mode, and binds labels. The ID and password setters each check length limits and
 * recompute whether OK is enabled from both checks. SetInfraEnterpriseAuth encrypts the
 * credentials under a fresh IV, fills the model's fields and commits them through the model.
 */
using System;
using System.Collections.Generic;

namespace MineRel
{
    public class WiFiConnectInfraEnterpriseWindowViewModel : ViewModelBase
    {
        private string _EnterpriseInputID { get; set; }
        private string _EnterpriseInputPassword { get; set; }

        private bool _IsEnableOKButton { get; set; }
        /// <summary>
        /// Starts true while the ID flag starts false, so a valid ID alone enables OK until a
        /// password is entered and checked.
        /// </summary>
        private bool IsPasswordCheckOK { get; set; } = true;
        private bool IsIDCheckOK { get; set; }

        private int ApSecurityMode { get; set; }

        public string AccessPointEnterpriseTitle { get; set; } // Enterprise user authentication
        public string AccessPointEnterpriseSSID { get; set; }  // SSID
        public string AccessPointEnterpriseID { get; set; }    // User ID
        public string AccessPointEnterprisePW { get; set; }    // Password
        public string AccessPointEnterpriseAuthPWOpen { get; set; } // Show
        public string AccessPointEnterpriseAuthOK { get; set; } // OK
        public string AccessPointEnterpriseAuthCancel { get; set; } // Cancel

        public string StateLabelEnterpriseAuthSSID { get; set; } // SSID set by ALVERO-010
        public string StateLabelEnterpriseAuthChannel { get; set; } // Channel number set by ALVERO-010

        public string EnterpriseInputID
        {
            get { return _EnterpriseInputID; }

            set
            {
                this._EnterpriseInputID = value;
                // Combines this value's check with the stored result of the other field's last
                // check; ID_Check also updates IsIDCheckOK as a side effect.
                this.IsEnableOKButton = (ID_Check(value) && IsPasswordCheckOK);
            }
        }
        public string EnterpriseInputPassword
        {
            get { return _EnterpriseInputPassword; }

            set
            {
                this._EnterpriseInputPassword = value;
                this.IsEnableOKButton = (Password_Check(value) && IsIDCheckOK);
            }
        }

        public bool IsEnableOKButton
        {
            get { return _IsEnableOKButton; }

            set
            {
                this._IsEnableOKButton = value;
                this.OnPropertyChanged("IsEnableOKButton");
            }
        }

        public WiFiConnectInfraEnterpriseWindowViewModel (WiFiInfraModel model, string ssid, string channel, int security) : base(model)
        {
            // Each key is the name of the label property its setter assigns.
            this.LabelDictionary = new Dictionary<String, Action<String>>(){
                { "AccessPointEnterpriseTitle", (s) => this.AccessPointEnterpriseTitle = s },
                { "AccessPointEnterpriseSSID", (s) => this.AccessPointEnterpriseSSID = s },
                { "AccessPointEnterpriseID", (s) => this.AccessPointEnterpriseID = s },
                { "AccessPointEnterprisePW", (s) => this.AccessPointEnterprisePW = s },
                { "AccessPointEnterpriseAuthPWOpen", (s) => this.AccessPointEnterpriseAuthPWOpen = s },
                { "AccessPointEnterpriseAuthOK", (s) => this.AccessPointEnterpriseAuthOK = s },
                { "AccessPointEnterpriseAuthCancel", (s) => this.AccessPointEnterpriseAuthCancel = s },
            };

            // Runs only after LabelDictionary has been assigned.
            ReflectViewModelLabel();

            this.StateLabelEnterpriseAuthSSID = ssid;
            this.StateLabelEnterpriseAuthChannel = channel;
            this.ApSecurityMode = security;
       }

        private bool ID_Check(string id)
        {
            // Trailing NUL characters are trimmed before measuring, so "abc\0\0" counts as 3; both
            // limits are inclusive.
            if (WiFiInfraModel.ENTERPRISE_ID_LENGTH_MIN <= id.TrimEnd('\0').Length && id.TrimEnd('\0').Length <= WiFiInfraModel.ENTERPRISE_ID_LENGTH_MAX)
            {
                IsIDCheckOK = true;
                return true;
            }
            else
            {
                IsIDCheckOK = false;
                return false;
            }
        }

        private bool Password_Check(string password)
        {
            if (WiFiInfraModel.ENTERPRISE_PASSWORD_LENGTH_MIN <= password.TrimEnd('\0').Length && password.TrimEnd('\0').Length <= WiFiInfraModel.ENTERPRISE_PASSWORD_LENGTH_MAX)
            {
                IsPasswordCheckOK = true;
                return true;
            }
            else
            {
                IsPasswordCheckOK = false;
                return false;
            }
        }

        public void SetInfraEnterpriseAuth()
        {
            // One IV serves both the ID and the password and is stored in EAP_IV; if no IV is
            // produced, the method returns with the model untouched.
            var iv = EncryptManager.CreateIV();
            if (iv == null) return;

            var id = EncryptManager.EncryptByteArray(System.Text.Encoding.UTF8.GetBytes(EnterpriseInputID), iv);

            // A null password skips encryption and leads to the zero-filled buffer below.
            byte[] pw = null;
            if ( EnterpriseInputPassword != null )
            {
                pw = EncryptManager.EncryptByteArray(System.Text.Encoding.UTF8.GetBytes(EnterpriseInputPassword), iv);
            }

            // Checked after both encryptions but before any write, so a failed ID encryption
            // leaves the model unchanged.
            if (id == null) return;

            (model as WiFiInfraModel).EAP_ID = id;
            if (pw == null)
            {
                // Stands in for the password with a zero-filled buffer of WIFI_INFRA_EP_PW_SIZE
                // bytes.
                var emptyPassword = new byte[ E2PROMConstants.WIFI_INFRA_EP_PW_SIZE ];
                for (uint i = 0; i < E2PROMConstants.WIFI_INFRA_EP_PW_SIZE; i++)
                {
                    emptyPassword[i] = 0;
                }
                (model as WiFiInfraModel).EAP_Password = emptyPassword;
            }
            else
            {
                (model as WiFiInfraModel).EAP_Password = pw;
            }
            (model as WiFiInfraModel).EAP_IV = iv;

            (model as WiFiInfraModel).SettingSSID = StateLabelEnterpriseAuthSSID;
            (model as WiFiInfraModel).SettingChannel = StateLabelEnterpriseAuthChannel;

            // Security mode 4 maps to Authentication 5, and any other value maps to 6. AutoIP is
            // set to 1 in both cases, and the model commit runs last, after every field is set.
            if (this.ApSecurityMode == 4)
            {
                (model as WiFiInfraModel).Authentication = 5;
            }
            else
            {
                (model as WiFiInfraModel).Authentication = 6;
            }
            (model as WiFiInfraModel).AutoIP = 1;

            (model as WiFiInfraModel).SetInfraEnterpriseAuth();
        }

        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
        }
    }

}
