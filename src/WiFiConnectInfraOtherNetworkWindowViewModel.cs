/*
 * Backs a dialog for joining a network by SSID with personal or enterprise authentication. The
 * SSID can be typed or picked from stored profiles, and IP settings are either automatic or given
 * by address and mask. The constructor binds labels, builds the profile and authentication lists,
 * and loads current values from the model. Every credential or SSID setter recomputes
 * IsEnableOtherNerworkOKButton. Mode and show-password changes re-raise the derived visibility
 * properties. OK_Click validates both addresses, writes all settings to the model and commits them
 * through the personal or enterprise path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MineRel
{
    public class WiFiConnectInfraOtherNetworkWindowViewModel : ViewModelBase
    {
        public string OtherNetworkTitle { get; set; }
        public string OtherNetworkUseSetting { get; set; }
        public string OtherNetworkExistingNetwork { get; set; }
        public string OtherNetworkSSID { get; set; }
        public string OtherNetworkAuth { get; set; }
        public string OtherNetworkEncryption { get; set; }
        public string OtherNetworkPW { get; set; }
        public string OtherNetworkPWOpen { get; set; }
        public string OtherNetworkAutoIPAddress { get; set; }
        public string OtherNetworkUseIPAddress { get; set; }
        public string OtherNetworkIPAddress { get; set; }
        public string OtherNetworkSubnetMask { get; set; }
        public string OtherNetworkOK { get; set; }
        public string OtherNetworkCancel { get; set; }
        public string OtherNetworkAuthParsonal { get; set; }
        public string OtherNetworkAuthEnterprise { get; set; }
        public string OtherNetworkID { get; set; }

        /// <summary>
        /// Null when there is no profile root or reading the profiles threw; otherwise it begins
        /// with an empty entry.
        /// </summary>
        public List<string> ExistingNetworkItemsSource { get; set; }

        private int _AuthenticationIndex { get; set; }
        public int AuthenticationIndex
        {
            get { return _AuthenticationIndex; }
            set
            {
                // Acts only on a change. Index 0 means personal mode and any other index means
                // enterprise mode. OK is then rechecked against the credentials of the new mode.
                // The constructor's assignment of 0 therefore changes nothing, because the field
                // already starts at 0.
                if (_AuthenticationIndex != value)
                {
                    _AuthenticationIndex = value;
                    IsEnterpriseMode = (value != 0);
                    // OK follows the credentials of the mode now chosen.
                    this.IsEnableOtherNerworkOKButton = OKButton_Check(SSIDInput);
                }
            }
        }

        public List<string> AuthenticationItemsSource { get; set; }

        public int EncryptionIndex { get; set; }

        public List<string> EncryptionItemsSource { get; set; }

        private bool _AutoIPAddressIsChecked { get; set; } = true;

        public bool AutoIPAddressIsChecked
        {
            get { return _AutoIPAddressIsChecked; }

            set
            {
                _AutoIPAddressIsChecked = value;
                // Manual address entry is enabled exactly when automatic addressing is off.
                // Notifications are raised for the two enable flags but not for this property
                // itself.
                IPAddressInputEnabled = !AutoIPAddressIsChecked;
                SubnetMaskInputEnabled = !AutoIPAddressIsChecked;
                OnPropertyChanged("IPAddressInputEnabled");
                OnPropertyChanged("SubnetMaskInputEnabled");
            }
        }

        public bool IPAddressInputEnabled { get; set; }

        public bool SubnetMaskInputEnabled { get; set; }

        private string _SSIDInput { get; set; }
        public string SSIDInput
        {
            get { return _SSIDInput; }
            set
            {
                _SSIDInput = value;
                // OKButton_Check runs before the change notification, so the button state already
                // reflects the new SSID.
                this.IsEnableOtherNerworkOKButton = OKButton_Check(value);
                this.OnPropertyChanged("SSIDInput");
            }
        }

        private string _OtherNetworkEnterpriseInputID { get; set; } = "";

        public string OtherNetworkEnterpriseInputID
        {
            get { return _OtherNetworkEnterpriseInputID; }
            set
            {
                _OtherNetworkEnterpriseInputID = value;
                // Enables OK from this ID and the last enterprise password check only; the SSID is
                // not consulted here.
                this.IsEnableOtherNerworkOKButton = (UserID_Check(value) && IsPasswordCheckOK);
                this.OnPropertyChanged("OtherNetworkEnterpriseInputID");
            }
        }

        private string _OtherNetworkEnterpriseInputPassword { get; set; } = "";

        public string OtherNetworkEnterpriseInputPassword
        {
            get { return _OtherNetworkEnterpriseInputPassword; }
            set
            {
                _OtherNetworkEnterpriseInputPassword = value;
                // Mirrors the ID setter, pairing this password's check with the stored ID check
                // result.
                this.IsEnableOtherNerworkOKButton = (Password_Check(value) && IsIDCheckOK);
                this.OnPropertyChanged("OtherNetworkEnterpriseInputPassword");
            }
        }

        public bool IsVisibleOtherNerworkInputUserID
        {
            get { return (IsEnterpriseMode); }
        }

        private bool _IsEnterpriseMode { get; set; }
        public bool IsEnterpriseMode
        {
            get { return _IsEnterpriseMode; }
            set
            {
                // Raises changes for every getter derived from this flag, so the matching ID and
                // password inputs are shown.
                _IsEnterpriseMode = value;
                this.OnPropertyChanged("IsEnterpriseMode");
                this.OnPropertyChanged("IsVisibleOtherNerworkInputUserID");
                this.OnPropertyChanged("IsVisibleEnterpriseInputMaskedPassword");
                this.OnPropertyChanged("IsVisibleEnterpriseInputUnMaskedPassword");
                this.OnPropertyChanged("IsVisiblePersonalInputMaskedPassword");
                this.OnPropertyChanged("IsVisiblePersonalInputUnMaskedPassword");
            }
        }

        public string IPAddress { get; set; }

        public string SubNetMask { get; set; }

        private string _Password { get; set; }
        public string Password
        {
            get { return _Password; }

            set
            {
                _Password = value;
                // Sets OK from the password check alone, using enterprise or personal limits
                // according to the current mode.
                this.IsEnableOtherNerworkOKButton = Password_Check(value);
                this.OnPropertyChanged("Password");
            }
        }

        private bool _IsEnableOtherNerworkOKButton { get; set; }
        public bool IsEnableOtherNerworkOKButton
        {
            get { return _IsEnableOtherNerworkOKButton; }

            set
            {
                this._IsEnableOtherNerworkOKButton = value;
                this.OnPropertyChanged("IsEnableOtherNerworkOKButton");
            }
        }

        private int _SelectIndexExistingNetwork { get; set; }

        public int SelectIndexExistingNetwork
        {
            get { return _SelectIndexExistingNetwork; }
            set
            {
                // An index past the end of the list is stored without touching the inputs.
                // Otherwise the entry's name becomes the SSID and the current mode's credentials
                // are cleared. Index 0, the empty entry, sets the SSID to "" and so disables OK
                // through the SSID check.
                if (value < ExistingNetworkItemsSource.Count)
                {
                    SSIDInput = ExistingNetworkItemsSource[value];
                    if (IsEnterpriseMode)
                    {
                        OtherNetworkEnterpriseInputID = "";
                        OtherNetworkEnterpriseInputPassword = "";
                    }
                    else
                    {
                        this.Password = "";
                    }
                }
                _SelectIndexExistingNetwork = value;
                this.OnPropertyChanged("SelectIndexExistingNetwork");
            }
        }

        bool _IsShowPassword { get; set; }
        /// <summary>
        /// Starts false here, so enterprise OK needs a checked password.
        /// </summary>
        private bool IsPasswordCheckOK { get; set; } = false;
        private bool IsIDCheckOK { get; set; }

        public bool IsVisibleEnterpriseInputMaskedPassword
        {
            get { return (IsEnterpriseMode && !IsShowPassword); }
        }

        public bool IsVisibleEnterpriseInputUnMaskedPassword
        {
            get { return (IsEnterpriseMode && IsShowPassword); }
        }

        public bool IsVisiblePersonalInputMaskedPassword
        {
            get { return (!IsEnterpriseMode && !IsShowPassword); }
        }

        public bool IsVisiblePersonalInputUnMaskedPassword
        {
            get { return (!IsEnterpriseMode && IsShowPassword); }
        }

        public bool IsShowPassword
        {
            get { return _IsShowPassword; }
            set
            {
                // Switching to show clears the current mode's password first. That runs its
                // setter, so OK is recomputed. Switching back to hidden keeps the text.
                if (_IsShowPassword != value)
                {
                    if (value == true)
                    {
                        if (IsEnterpriseMode)
                        {
                            OtherNetworkEnterpriseInputPassword = "";
                        }
                        else
                        {
                            Password = "";
                        }
                    }

                    _IsShowPassword = value;
                    OnPropertyChanged("IsShowPassword");
                    OnPropertyChanged("IsVisibleEnterpriseInputMaskedPassword");
                    OnPropertyChanged("IsVisibleEnterpriseInputUnMaskedPassword");
                    OnPropertyChanged("IsVisiblePersonalInputMaskedPassword");
                    OnPropertyChanged("IsVisiblePersonalInputUnMaskedPassword");
                }
            }
        }

        public WiFiConnectInfraOtherNetworkWindowViewModel(WiFiInfraModel model) : base(model)
        {
            this.LabelDictionary = new Dictionary<String, Action<String>>(){
                { "OtherNetworkTitle", (s) => this.OtherNetworkTitle = s },
                { "OtherNetworkUseSetting", (s) => this.OtherNetworkUseSetting = s },
                { "OtherNetworkExistingNetwork", (s) => this.OtherNetworkExistingNetwork = s },
                { "OtherNetworkSSID", (s) => this.OtherNetworkSSID = s },
                { "OtherNetworkAuth", (s) => this.OtherNetworkAuth = s },
                { "OtherNetworkEncryption", (s) => this.OtherNetworkEncryption = s },
                { "OtherNetworkPW", (s) => this.OtherNetworkPW = s },
                { "OtherNetworkPWOpen", (s) => this.OtherNetworkPWOpen = s },
                { "OtherNetworkAutoIPAddress", (s) => this.OtherNetworkAutoIPAddress = s },
                { "OtherNetworkUseIPAddress", (s) => this.OtherNetworkUseIPAddress = s },
                { "OtherNetworkIPAddress", (s) => this.OtherNetworkIPAddress = s },
                { "OtherNetworkSubnetMask", (s) => this.OtherNetworkSubnetMask = s },
                { "OtherNetworkOK", (s) => this.OtherNetworkOK = s },
                { "OtherNetworkCancel", (s) => this.OtherNetworkCancel = s },
                { "OtherNetworkAuthParsonal", (s) => this.OtherNetworkAuthParsonal = s },
                { "OtherNetworkAuthEnterprise", (s) => this.OtherNetworkAuthEnterprise = s },
                { "OtherNetworkID", (s) => this.OtherNetworkID = s },
            };

            // The authentication list below is built from label properties, so it takes whatever
            // values they hold after this call.
            ReflectViewModelLabel();

            ExistingNetworkItemsSource = new List<string>();
            try
            {
                if (WiFiProfileXmlModel.WiFiProfilesRoot == null)
                {
                    ExistingNetworkItemsSource = null;
                }
                else
                {
                    // Selecting this leading empty entry empties SSIDInput.
                    ExistingNetworkItemsSource.Add("");
                    foreach (WiFiProfilesRoot root in WiFiProfileXmlModel.WiFiProfilesRoot)
                    {
                        // Profiles whose name contains the checked text are skipped. With
                        // enterprise mode enabled, every other profile is listed; otherwise only
                        // profiles whose authentication string contains "PSK" are listed.
                        if (!root.Name.Contains("ALVERO-010"))
                        {
                            if (WiFiInfraModel.IsEnableEnterpriseMode)
                            {
                                ExistingNetworkItemsSource.Add(root.Name);
                            }
                            else
                            {
                                if (root.MSMInfo.SecurityInfo.AuthEncryptionInfo.Authentication.Contains("PSK"))
                                {
                                    ExistingNetworkItemsSource.Add(root.Name);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                ExistingNetworkItemsSource = null;
            }

            // Offers the enterprise choice only when enterprise mode is enabled; index 0 is always
            // the personal entry.
            if (WiFiInfraModel.IsEnableEnterpriseMode)
            {
                AuthenticationItemsSource = new List<string> {
                    OtherNetworkAuthParsonal,
                    OtherNetworkAuthEnterprise
                };
            }
            else
            {
                AuthenticationItemsSource = new List<string>() {
                    OtherNetworkAuthParsonal
                };
            }

            this.SSIDInput = model.SettingSSID;
            // Password is assigned after the SSID, so the OK state left by the constructor comes
            // from the personal password check.
            this.Password = model.Password;
            this.AuthenticationIndex = 0;

            this.IPAddress = string.Join<byte>(".", model.IPAddress);
            this.SubNetMask = string.Join<byte>(".", model.SubNetMask);
            this.EncryptionIndex = -1;
            // AutoIP 0x01 ticks the box; any other value unticks it and enables the manual address
            // inputs.
            this.AutoIPAddressIsChecked = (model.AutoIP == 0x01 ? true : false);
        }

        /// <summary>
        /// The enterprise branch records its result in IsPasswordCheckOK; the personal branch
        /// applies the personal limits and records nothing.
        /// </summary>
        private bool Password_Check(string password)
        {
            if (IsEnterpriseMode)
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
            else
            {
                return (WiFiInfraModel.PERSONAL_PASSWORD_LENGTH_MIN <= password.TrimEnd('\0').Length && password.TrimEnd('\0').Length <= WiFiInfraModel.PERSONAL_PASSWORD_LENGTH_MAX);
            }
        }

        private bool SSID_Check(string ssid)
        {
            // Only emptiness is checked, so an SSID of spaces passes.
            return (ssid.Length != 0);
        }

        /// <summary>
        /// OK needs the SSID and the credentials of the current mode.
        /// </summary>
        private bool OKButton_Check(string ssid)
        {
            // Enterprise mode relies on the stored flags from the last ID and password checks.
            // Personal mode rechecks the current Password, treating null as "".
            return SSID_Check(ssid) && (IsEnterpriseMode ? (IsIDCheckOK && IsPasswordCheckOK) : Password_Check(Password ?? ""));
        }

        private bool UserID_Check(string id)
        {
            // Same trimmed, inclusive length rule as the enterprise password, recorded in
            // IsIDCheckOK.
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

        /// <summary>
        /// Writes authentication, IP mode, SSID and addresses to the model, then commits either the
        /// enterprise or the personal settings. Index 0 gives authentication 8 and index 1 gives 6.
        /// Returns false, with nothing written, for an address that is not four dotted numbers of
        /// 0 to 255, and false when the credentials cannot be encrypted.
        /// </summary>
        public bool OK_Click()
        {
            byte[] ip = new byte[4];
            foreach (string address in new[] { this.IPAddress, this.SubNetMask })
            {
                string[] parts = address.Split('.');
                if (parts.Length != 4 || !parts.All(s => byte.TryParse(s, out byte b)))
                {
                    return false;
                }
            }

            // Any other index leaves the model's Authentication unchanged.
            if (AuthenticationIndex == 0)
            {
                (model as WiFiInfraModel).Authentication = 8;
            }
            else if (AuthenticationIndex == 1)
            {
                (model as WiFiInfraModel).Authentication = 6;
            }

            (model as WiFiInfraModel).AutoIP = (byte)(AutoIPAddressIsChecked ? 1 : 0);
            (model as WiFiInfraModel).SettingSSID = SSIDInput;     // store SSID
            // byte.Parse cannot fail here, because the same strings passed validation above.
            int i = 0;
            foreach (String s in this.IPAddress.Split('.'))                     // update ipaddress
            {
                ip[i] = byte.Parse(s);
                i++;
            }

            (model as WiFiInfraModel).IPAddress = ip;
            i = 0;
            foreach (String s in this.SubNetMask.Split('.')) // update SubNetMask
            {
                ip[i] = byte.Parse(s);
                i++;
            }

            (model as WiFiInfraModel).SubNetMask = ip;

            // Failures in this branch return false after the authentication, IP mode, SSID and
            // addresses have already been written to the model.
            if (IsEnterpriseMode)
            {
                byte[] iv = EncryptManager.CreateIV();
                if (iv == null) { return false; }
                byte[] pw;
                byte[] id;
                string password = OtherNetworkEnterpriseInputPassword;
                // A NUL terminator is appended before encoding unless one is already present, so
                // "user" becomes "user\0" and encodes to 5 UTF-8 bytes.
                if (!password.EndsWith("\0"))
                {
                    password += "\0";
                }
               string userId = OtherNetworkEnterpriseInputID;
                if (!userId.EndsWith("\0"))
                {
                    userId += "\0";
                }
                // Both credentials are encrypted under the single IV that is stored in EAP_IV.
                id = EncryptManager.EncryptByteArray(System.Text.Encoding.UTF8.GetBytes(userId), iv);
                pw = EncryptManager.EncryptByteArray(System.Text.Encoding.UTF8.GetBytes(password), iv);

                if (id == null) { return false; }
                (model as WiFiInfraModel).EAP_ID = id;
                // A null encrypted password is replaced by a zero-filled buffer of
                // WIFI_INFRA_EP_PW_SIZE bytes.
                if (pw == null)
                {
                    var emptyPassword = new byte[E2PROMConstants.WIFI_INFRA_EP_PW_SIZE];
                    for (uint i1 = 0; i1 < E2PROMConstants.WIFI_INFRA_EP_PW_SIZE; i1++)
                    {
                        emptyPassword[i1] = 0;
                    }
                    (model as WiFiInfraModel).EAP_Password = emptyPassword;
                }
                else
                {
                    (model as WiFiInfraModel).EAP_Password = pw;
                }
                (model as WiFiInfraModel).EAP_IV = iv;
                (model as WiFiInfraModel).SetInfraEnterpriseAuth();
            }
            else
            {
                (model as WiFiInfraModel).Password = Password;       // update password
                (model as WiFiInfraModel).SetInfraHistory();
                (model as WiFiInfraModel).SetInfraAuth();
            }
            // Reached only after the chosen branch's commit calls have returned.
            return true;
        }

        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
        }
    }
}
