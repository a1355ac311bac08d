/*
 * Serves as a shared base for view models of detected devices, holding text labels, enable flags,
 * visibility flags, a device brush, an image path and a signal-strength value for the view to bind
 * to. Each bindable value pairs a protected backing auto-property with a public property whose
 * setter stores the value and raises a change notification for that name. Setting RSSI is the one
 * step that fans out: it recomputes four bar fill colors and four stroke colors, then notifies
 * them together with the formatted RSSIValue text.
 */
using System.Windows.Media;

namespace MineRel
{
    /// <summary>
    /// Abstract, so only derived device view models are created; the constructor hands the model
    /// straight to ViewModelBase.
    /// </summary>
    public abstract class DetectedDeviceViewModelBase : ViewModelBase
    {

        #region Property

        /// <summary>
        /// Derived classes may write the protected backing members directly, which skips the
        /// notification the public setter raises; the public setters notify on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        protected string _LabelConnectState { get; set; } = "";
        public string LabelConnectState
        {
            get
            {
                return _LabelConnectState;
            }
            set
            {
                _LabelConnectState = value;
                OnPropertyChanged(nameof(LabelConnectState));
            }
        }

        protected string _LabelSerial { get; set; } = "";
        public string LabelSerial
        {
            get
            {
                return _LabelSerial;
            }
            set
            {
                _LabelSerial = value;
                OnPropertyChanged(nameof(LabelSerial));
            }
        }

        protected string _LabelAddress { get; set; } = "";
        public string LabelAddress
        {
            get
            {
                return _LabelAddress;
            }
            set
            {
                _LabelAddress = value;
                OnPropertyChanged(nameof(LabelAddress));
            }
        }


        protected string _LabelHostName { get; set; } = "";
        public string LabelHostName
        {
            get
            {
                return _LabelHostName;
            }
            set
            {
                _LabelHostName = value;
                OnPropertyChanged(nameof(LabelHostName));
            }
        }


        /// <summary>
        /// Both enable flags start true, while the visibility flags further down start false.
        /// </summary>
        protected bool _IsEnableSerial { get; set; } = true;
        public bool IsEnableSerial
        {
            get
            {
                return _IsEnableSerial;
            }
            set
            {
                _IsEnableSerial = value;
                OnPropertyChanged(nameof(IsEnableSerial));
            }
        }

        protected bool _IsEnableAddress { get; set; } = true;
        public bool IsEnableAddress
        {
            get
            {
                return _IsEnableAddress;
            }
            set
            {
                _IsEnableAddress = value;
                OnPropertyChanged(nameof(IsEnableAddress));
            }
        }

        /// <summary>
        /// Holds signal strength as a positive magnitude: RSSIValue adds the minus sign, so 75 is
        /// shown as -75dBm.
        /// </summary>
        protected int _RSSI { get; set; }

        /// <summary>
        /// Thresholds for the four signal bars; a bar turns on when the stored RSSI is at or below
        /// its threshold, so smaller magnitudes light more bars.
        /// </summary>
        protected readonly int MIN_LV1 = 90;

        protected readonly int MIN_LV2 = 80;

        protected readonly int MIN_LV3 = 70;

        protected readonly int MIN_LV4 = 60;

        /// <summary>
        /// Colors are kept as color name strings rather than brushes.
        /// </summary>
        protected const string FILL_COLOR_OFF = "LightGray";
        protected const string FILL_COLOR_ON = "Black";
        protected const string STROKE_COLOR_OFF = "DarkGray";
        protected const string STROKE_COLOR_ON = "Black";

        /// <summary>
        /// These eight properties have plain setters that raise nothing; the RSSI setter assigns
        /// them and raises their notifications.
        /// </summary>
        public string FillColor_Lv1 { get; set; } = FILL_COLOR_OFF;
        public string FillColor_Lv2 { get; set; } = FILL_COLOR_OFF;
        public string FillColor_Lv3 { get; set; } = FILL_COLOR_OFF;
        public string FillColor_Lv4 { get; set; } = FILL_COLOR_OFF;

        public string StrokeColor_Lv1 { get; set; } = STROKE_COLOR_OFF;
        public string StrokeColor_Lv2 { get; set; } = STROKE_COLOR_OFF;
        public string StrokeColor_Lv3 { get; set; } = STROKE_COLOR_OFF;
        public string StrokeColor_Lv4 { get; set; } = STROKE_COLOR_OFF;

        public int RSSI
        {
            get
            {
                return _RSSI;
            }
            set
            {
                _RSSI = value;
                // Worked example: RSSI 75 turns Lv1 on (90 >= 75) and Lv2 on (80 >= 75) and leaves
                // Lv3 and Lv4 off; 60 or lower lights all four, and anything above 90 lights none.
                FillColor_Lv1 = MIN_LV1 >= value ? FILL_COLOR_ON : FILL_COLOR_OFF;
                FillColor_Lv2 = MIN_LV2 >= value ? FILL_COLOR_ON : FILL_COLOR_OFF;
                FillColor_Lv3 = MIN_LV3 >= value ? FILL_COLOR_ON : FILL_COLOR_OFF;
                FillColor_Lv4 = MIN_LV4 >= value ? FILL_COLOR_ON : FILL_COLOR_OFF;

                StrokeColor_Lv1 = MIN_LV1 >= value ? STROKE_COLOR_ON : STROKE_COLOR_OFF;
                StrokeColor_Lv2 = MIN_LV2 >= value ? STROKE_COLOR_ON : STROKE_COLOR_OFF;
                StrokeColor_Lv3 = MIN_LV3 >= value ? STROKE_COLOR_ON : STROKE_COLOR_OFF;
                StrokeColor_Lv4 = MIN_LV4 >= value ? STROKE_COLOR_ON : STROKE_COLOR_OFF;

                // The notifications are raised only after every color is assigned, so a listener
                // reading any of them sees the full new set.
                OnPropertyChanged(nameof(FillColor_Lv1));
                OnPropertyChanged(nameof(FillColor_Lv2));
                OnPropertyChanged(nameof(FillColor_Lv3));
                OnPropertyChanged(nameof(FillColor_Lv4));

                OnPropertyChanged(nameof(StrokeColor_Lv1));
                OnPropertyChanged(nameof(StrokeColor_Lv2));
                OnPropertyChanged(nameof(StrokeColor_Lv3));
                OnPropertyChanged(nameof(StrokeColor_Lv4));
                // RSSIValue has no setter and is computed from RSSI, so it must be notified here
                // or the shown text would go stale.
                OnPropertyChanged(nameof(RSSIValue));
            }
        }

        /// <summary>
        /// Built on each read; for example RSSI 62 becomes -62dBm, and a zero value reads -0dBm.
        /// </summary>
        public string RSSIValue
        {
            get
            {
                return ("-" + RSSI + "dBm");
            }
        }

        /// <summary>
        /// Starts null, since no default brush is assigned.
        /// </summary>
        protected SolidColorBrush _DeviceColor { get; set; }
        public SolidColorBrush DeviceColor
        {
            get
            {
                return _DeviceColor;
            }
            set
            {
                _DeviceColor = value;
                OnPropertyChanged(nameof(DeviceColor));
            }
        }
        protected string _DeviceImagePath { get; set; } = "";
        public string DeviceImagePath
        {
            get
            {
                return _DeviceImagePath;
            }
            set
            {
                _DeviceImagePath = value;
                OnPropertyChanged(nameof(DeviceImagePath));
            }
        }
        protected bool _WiFiPowerVisible { get; set; }
        public bool WiFiPowerVisible
        {
            get
            {
                return _WiFiPowerVisible;
            }
            set
            {
                _WiFiPowerVisible = value;
                OnPropertyChanged(nameof(WiFiPowerVisible));
            }
        }

        protected bool _WiFiPowerValueVisible { get; set; }
        public bool WiFiPowerValueVisible
        {
            get

            {
                return _WiFiPowerValueVisible;
            }
            set
            {
                _WiFiPowerValueVisible = value;
                OnPropertyChanged(nameof(WiFiPowerValueVisible));
            }
        }

        protected bool _ColorVisible { get; set; }

        public bool ColorVisible
        {
            get
            {
                return _ColorVisible;
            }
            set
            {
                _ColorVisible = value;
                OnPropertyChanged(nameof(ColorVisible));
            }
        }

        /// <summary>
        /// The setter can refuse a true value depending on the model's type, so reading it back
        /// after assigning true may return false.
        /// </summary>
        protected bool _DeviceImageVisible { get; set; }
        public bool DeviceImageVisible
        {
            get
            {
                return _DeviceImageVisible;
            }
            set
            {
                if (value)
                {
                    // For a model of type DetectedDeviceBT or DetectedDeviceUSB the image stays
                    // hidden, and any other model type shows it; false is stored as given for
                    // every model.
                    if (this.model is DetectedDeviceBT ||
                            this.model is DetectedDeviceUSB)
                    {
                        _DeviceImageVisible = false;
                    }
                    else
                    {
                        _DeviceImageVisible = true;
                    }
                }
                else
                {
                    _DeviceImageVisible = value;
                }
                
                OnPropertyChanged(nameof(DeviceImageVisible));
            }
        }

        protected string _Label_Sub_VersionCombination_Discrepancy { get; set; } = "";
        public string Label_Sub_VersionCombination_Discrepancy
        {
            get
            {
                return _Label_Sub_VersionCombination_Discrepancy;
            }
            set
            {
                _Label_Sub_VersionCombination_Discrepancy = value;
                OnPropertyChanged(nameof(Label_Sub_VersionCombination_Discrepancy));
            }
        }


        #endregion
        /// <summary>
        /// Adds nothing to the base construction; all backing values keep the defaults from their
        /// initializers.
        /// </summary>
        public DetectedDeviceViewModelBase(ModelBase model) : base(model)
        {

        }
    }
}
