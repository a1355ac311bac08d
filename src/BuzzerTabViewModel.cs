/*
 * Binds two alert blocks, a buzzer alert and a Wi-Fi alert, to an ALVERO010Model, with every
 * bindable property reading or writing the model directly. The combo-box index properties convert
 * between selection indexes and the model's enums. Model changes arrive through ModelEventHandler,
 * which looks up the property name in a table built in the constructor and re-raises the view-side
 * names that depend on it. ReflectViewModelLabel rebuilds the localized combo texts and restores
 * the combo selections around that rebuild. The test buttons start a background task that marks
 * the window non-operable, drives the device buzzer, waits, and returns the window to idle.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using MineRel.Properties;
using System.Windows;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.IO.Ports;
using System.Management;
using System.Windows.Forms;
using NLog;

namespace MineRel
{
    /// <summary>
    /// View model for the buzzer tab. It covers two independent alert blocks: the buzzer alert and
    /// the Wi-Fi alert. Each block has an on/off radio pair, a time-to-alert value, a frequency
    /// combo and a pattern combo. Every value is read from and written to the ALVERO010Model, so
    /// the model is the single source of truth.
    /// </summary>
    public class BuzzerTabViewModel : TabViewModelBase
    {
        #region Dependency Property - Label
        //--------------------------------
        // Label(Alert)
        //--------------------------------
        private string AlertSoundHigh { get; set; }
        /// <summary>
        /// The private Alert* texts here and just above are set through LabelDictionary and are
        /// read only by ReflectViewModelLabel, which turns them into the buzzer combo items; the
        /// view binds none of them directly.
        /// </summary>
        private string AlertSoundMiddle { get; set; }
        private string AlertSoundLow { get; set; }
        private string AlertContinue { get; set; }
        private string AlertConstant { get; set; }
        private string AlertIndefinite { get; set; }

        //--------------------------------
        // Label(WiFiAlert)
        //--------------------------------
        private string WiFiAlertSoundHigh { get; set; }
        /// <summary>
        /// These private Wi-Fi texts play the same role for the Wi-Fi combo items.
        /// </summary>
        private string WiFiAlertSoundMiddle { get; set; }
        private string WiFiAlertSoundLow { get; set; }
        private string WiFiAlertContinue { get; set; }
        private string WiFiAlertConstant { get; set; }
        private string WiFiAlertIndefinite { get; set; }

        /// <summary>
        /// Maps a model property name to the handler that re-raises the view-model properties
        /// depending on it. It starts as an empty table and is replaced at the end of the
        /// constructor, so any model event handled before then finds no entry and is ignored.
        /// </summary>
        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        /// <summary>
        /// These public label texts are bound by the view and set by key name through
        /// LabelDictionary.
        /// </summary>
        public string AlertRadioOn { get; set; }
        public string AlertRadioOff { get; set; }
        public string AlertMessageDescription { get; set; }
        public string AlertMessageTimeToAlert { get; set; }
        public string AlertMessageBuzzerFrequency { get; set; }
        public string AlertMessageBuzzerPattern { get; set; }
        public string AlertButtonTest { get; set; }
        public string AlertButtonSave { get; set; }
        public string WiFiAlertRadioOn { get; set; }
        public string WiFiAlertRadioOff { get; set; }
        public string WiFiAlertMessageDescription { get; set; }
        public string WiFiAlertMessageTimeToAlert { get; set; }
        public string WiFiAlertMessageBuzzerFrequency { get; set; }
        public string WiFiAlertMessageBuzzerPattern { get; set; }
        public string WiFiAlertButtonTest { get; set; }
        #endregion

        #region throw
        /// Property for Alert
        public bool IsSelectBuzzerOn
        {
            get { return ((ALVERO010Model)model).IsBuzzerOn; }
            set
            {
                // ChangeSelectBuzzerState writes the model only when the value differs, so the On
                // and Off setters can both run for one radio click without a second write.
                ChangeSelectBuzzerState(value);
                IsInputChanged = true;
            }
        }
        public bool IsSelectBuzzerOff 
        {
            get { return ! ((ALVERO010Model)model).IsBuzzerOn; }
            set
            {
                // The value is inverted here: clearing Off (false) turns the buzzer on, and
                // setting Off (true) turns it off.
                ChangeSelectBuzzerState(! value);
                IsInputChanged = true;
            }
        }
        public string ForegroundCaptionBuzzerOn
        {
            // Returns colour names as strings, dimming the caption of whichever radio is not
            // selected.
            get { return IsSelectBuzzerOn ? "Black" : "Gray"; }
        }
        public string ForegroundCaptionBuzzerOff 
        {
            get { return IsSelectBuzzerOff ? "Black" : "Gray"; }
        }
        /// <summary>
        /// The test button and the three inputs below all follow the On state, so turning the
        /// buzzer off disables the whole block; OnChanged_IsBuzzerOn re-raises each of them.
        /// </summary>
        public bool IsBuzzerTestButtonEnable
        {
            get { return IsSelectBuzzerOn; }
        }
        public bool IsInputBuzzerTimeToAlertEnable 
        {
            get { return IsSelectBuzzerOn; }
        }
        public bool IsSelectBuzzerFrequencyEnable
        {
            get { return IsSelectBuzzerOn; }
        }
        public bool IsSelectBuzzerTimeSoundingEnable
        {
            get { return IsSelectBuzzerOn; }
        }
        /// <summary>
        /// The getter returns the base value, while the setter ignores the assigned value and only
        /// raises the IsInputChanged notification, so assigning true or false here does not change
        /// what the getter returns.
        /// </summary>
        public new bool IsInputChanged 
        {
            get {
                return base.IsInputChanged;
            }
            set {
                OnPropertyChanged("IsInputChanged");
            }
        }

        /// <summary>
        /// Keeps the last index the view wrote. Only a negative value is ever read back from it;
        /// for zero or above, the getter reads the model instead.
        /// </summary>
        private int _BuzzerFrequencyIndex { get; set; }
        public int BuzzerFrequencyIndex
        {
            get
            {
                // A negative index means no selection (-1) and is never written to the model, so
                // the getter returns it from the backing field to keep the combo empty.
                if (_BuzzerFrequencyIndex < 0)
                {
                    return this._BuzzerFrequencyIndex;
                }
                // The enum value is used directly as the combo index, so the High, Middle, Low
                // order that ReflectViewModelLabel puts at items 0 to 2 must match
                // BuzzerFrequencyLevel's numeric values.
                return (int)((ALVERO010Model)model).ALVERO010BuzzerFrequencyLevel;
            }
            set
            {
                var v = value;
                // Example: choosing item 2 stores (BuzzerFrequencyLevel)2 in the model and 2 in
                // the backing field, and the getter then reads the model. A -1 from a cleared
                // selection leaves the model's level untouched but is remembered.
                if (value >= 0)
                {
                    ((ALVERO010Model)model).ALVERO010BuzzerFrequencyLevel = (BuzzerFrequencyLevel)v;
                }
                _BuzzerFrequencyIndex = v;
                OnPropertyChanged("BuzzerFrequencyIndex");
                IsInputChanged = true;
            }
        }

        public int BuzzerPatternIndex
        {
            get
            {
                // Combo index 0 stands for Continuous, and the intermitted kinds are returned as
                // their own numeric value, so those values must equal the positions of their
                // labels in BuzzerPatternItemsSource.
                if (((ALVERO010Model)model).ALVERO010BuzzerPattern == BuzzerPattern.InvalidPattern)
                {
                    return -1; // BuzzerPattern는 반드시 결정되는 값이지만 만일을 대비
                }
                else if (((ALVERO010Model)model).ALVERO010BuzzerPattern == BuzzerPattern.Continuous)
                {
                    return 0;
                }

                return (int)((ALVERO010Model)model).ALVERO010BuzzerPatternIntermittedKind;
            }
            // Example: index 0 sets Continuous and leaves the stored intermitted kind as it was.
            // Index 2 sets Intermitted with kind (BuzzerPatternIntermittedKind)2. Index -1 stores
            // InvalidPattern, which the getter maps back to -1.
            set
            {
                if (value < 0) // Continuous 이외는 없기에 생각할 필요가 없음
                {
                    ((ALVERO010Model)model).ALVERO010BuzzerPattern = BuzzerPattern.InvalidPattern;
                }
                else if (value == 0)
                {
                    ((ALVERO010Model)model).ALVERO010BuzzerPattern = BuzzerPattern.Continuous;
                }
                else
                {
                    ((ALVERO010Model)model).ALVERO010BuzzerPattern = BuzzerPattern.Intermitted;
                    ((ALVERO010Model)model).ALVERO010BuzzerPatternIntermittedKind = (BuzzerPatternIntermittedKind)value;
                }
                OnPropertyChanged("BuzzerPatternIndex");
                IsInputChanged = true;
            }
        }

        public int? TimeToAlert
        {
            // The value passes straight through to the model; a cleared input (null) gives the
            // default of 1.
            get { return ((ALVERO010Model)model).ALVERO010TimeToAlert; }
            set
            {
                // Only a non-null value flags IsInputChanged; a null rewrites the model without
                // flagging it.
                if(value == null)
                {
                    ((ALVERO010Model)model).ALVERO010TimeToAlert = 1;
                } else
                {
                    ((ALVERO010Model)model).ALVERO010TimeToAlert = value;
                    IsInputChanged = true;
                }
                // The notification is raised in both branches, so a cleared box is redrawn with
                // the value the model now holds.
                OnPropertyChanged("TimeToAlert");
            }
        }

        // Property for WiFi_Alert
        public bool IsAlertWiFi_Visible
        {
            // This value is read-only; the model decides the Wi-Fi block's visibility, and
            // OnChanged_IsWiFiBuzzerVisible refreshes it.
            get { return ((ALVERO010Model)model).IsWiFiBuzzerVisible; }
        }
        /// <summary>
        /// The Wi-Fi properties from here down repeat the buzzer logic above against the model's
        /// Wi-Fi members, with the same radio pairing and index mappings.
        /// </summary>
        public bool IsSelectWiFiBuzzerOn
        {
            get { return ((ALVERO010Model)model).IsWiFiBuzzerOn; }
            set
            {
                ChangeSelectWiFiBuzzerState(value);
                IsInputChanged = true;
            }
        }
        public bool IsSelectWiFiBuzzerOff
        {
            get { return !((ALVERO010Model)model).IsWiFiBuzzerOn; }
            set
            {
                // Inverted as in IsSelectBuzzerOff: setting Off to true turns the Wi-Fi buzzer
                // off.
                ChangeSelectWiFiBuzzerState(!value);
                IsInputChanged = true;
            }
        }
        public string ForegroundCaption_WiFi_BuzzerOn
        {
            get { return IsSelectWiFiBuzzerOn ? "Black" : "Gray"; }
        }
        public string ForegroundCaption_WiFi_BuzzerOff
        {
            get { return IsSelectWiFiBuzzerOff ? "Black" : "Gray"; }
        }
        /// <summary>
        /// The Wi-Fi test button and inputs follow the Wi-Fi On state and are re-raised by
        /// OnChanged_IsWiFiBuzzerOn.
        /// </summary>
        public bool IsWiFiBuzzerTestButtonEnable
        {
            get { return IsSelectWiFiBuzzerOn; }
        }
        public bool IsInput_WiFi_BuzzerTimeToAlertEnable
        {
            get { return IsSelectWiFiBuzzerOn; }
        }
        public bool IsSelect_WiFi_BuzzerFrequencyEnable
        {
            get { return IsSelectWiFiBuzzerOn; }
        }
        public bool IsSelect_WiFi_BuzzerTimeSoundingEnable
        {
            get { return IsSelectWiFiBuzzerOn; }
        }
        /// <summary>
        /// Follows the same rule as _BuzzerFrequencyIndex: only a negative value is read back from
        /// it.
        /// </summary>
        private int _WiFi_BuzzerFrequencyIndex { get; set; }
        public int WiFi_BuzzerFrequencyIndex
        {
            get
            {
                if (_WiFi_BuzzerFrequencyIndex < 0)
                {
                    return this._WiFi_BuzzerFrequencyIndex;
                }
                return (int)((ALVERO010Model)model).ALVERO010_WiFi_BuzzerFrequencyLevel;
            }
            set
            {
                var v = value;
                if (value >= 0)
                {
                    ((ALVERO010Model)model).ALVERO010_WiFi_BuzzerFrequencyLevel = (BuzzerFrequencyLevel)v;
                }
                _WiFi_BuzzerFrequencyIndex = v;
                OnPropertyChanged("WiFi_BuzzerFrequencyIndex");
                IsInputChanged = true;
            }
        }

        public int WiFi_BuzzerPatternIndex
        {
            get
            {
                if (((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern == BuzzerPattern.InvalidPattern)
                {
                    return -1; // BuzzerPattern는 반드시 결정되는 값이지만 만일을 대비
                }
                else if (((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern == BuzzerPattern.Continuous)
                {
                    return 0;
                }

                return (int)((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPatternIntermittedKind;
            }
            // Uses the same mapping as BuzzerPatternIndex: 0 is Continuous, above 0 is Intermitted
            // with that kind, and below 0 is InvalidPattern.
            set
            {
                if (value < 0) // Continuous 이외는 없기에 생각할 필요가 없음
                {
                    ((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern = BuzzerPattern.InvalidPattern;
                }
                else if (value == 0)
                {
                    ((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern = BuzzerPattern.Continuous;
                }
                else
                {
                    ((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern = BuzzerPattern.Intermitted;
                    ((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPatternIntermittedKind = (BuzzerPatternIntermittedKind)value;
                }
                OnPropertyChanged("WiFi_BuzzerPatternIndex");
                IsInputChanged = true;
            }
        }

        public int? WiFi_TimeToAlert
        {
            get { return ((ALVERO010Model)model).ALVERO010_WiFi_TimeToAlert; }
            set
            {
                // As with TimeToAlert, a null resets the model value to 1 without flagging
                // IsInputChanged.
                if (value == null)
                {
                    ((ALVERO010Model)model).ALVERO010_WiFi_TimeToAlert = 1;
                }
                else
                {
                    ((ALVERO010Model)model).ALVERO010_WiFi_TimeToAlert = value;
                    IsInputChanged = true;
                }
                OnPropertyChanged("WiFi_TimeToAlert");
            }
        }

        /// <summary>
        /// Three entries exist from the start so ReflectViewModelLabel can overwrite items 0 to 2
        /// by index. Replacing items in place keeps the same collection instance bound to each
        /// combo.
        /// </summary>
        public ObservableCollection<string> BuzzerFrequencyItemsSource { get; set; } = new ObservableCollection<string>() { "","","" };
        public ObservableCollection<string> BuzzerPatternItemsSource { get; set; } = new ObservableCollection<string>() { "", "", "" };
        public ObservableCollection<string> WiFi_BuzzerFrequencyItemsSource { get; set; } = new ObservableCollection<string>() { "", "", "" };
        public ObservableCollection<string> WiFi_BuzzerPatternItemsSource { get; set; } = new ObservableCollection<string>() { "", "", "" };
        #endregion

        #region Reference for Effect Change of model
        /// <summary>
        /// LabelDictionary is filled before ReflectViewModelLabel runs, so the first label pass and
        /// the combo text build can happen during construction.
        /// </summary>
        public BuzzerTabViewModel(ALVERO010Model model) : base(TabType.Buzzer, model)
        {
            // Each key is a label name, and each value is a setter that stores the localized text
            // in the property of the same name.
            LabelDictionary = new Dictionary<string, Action<string>>()
            {
                {"AlertRadioOn", (string s) => this.AlertRadioOn = s},
                {"AlertRadioOff", (string s) => this.AlertRadioOff = s},
                {"AlertMessageDescription", (string s) => this.AlertMessageDescription = s},
                {"AlertMessageTimeToAlert", (string s) => this.AlertMessageTimeToAlert = s},
                {"AlertMessageBuzzerFrequency", (string s) => this.AlertMessageBuzzerFrequency = s},
                {"AlertMessageBuzzerPattern", (string s) => this.AlertMessageBuzzerPattern = s},
                {"AlertButtonTest", (string s) => this.AlertButtonTest = s},
                {"AlertButtonSave", (string s) => this.AlertButtonSave = s},
                {"AlertSoundHigh", (string s) => this.AlertSoundHigh = s},
                {"AlertSoundMiddle", (string s) => this.AlertSoundMiddle = s},
                {"AlertSoundLow", (string s) => this.AlertSoundLow = s},
                {"AlertContinue", (string s) => this.AlertContinue = s},
                {"AlertConstant", (string s) => this.AlertConstant = s},
                {"AlertIndefinite", (string s) => this.AlertIndefinite = s},
                {"WiFiAlertRadioOn", (string s) => this.WiFiAlertRadioOn = s},
                {"WiFiAlertRadioOff", (string s) => this.WiFiAlertRadioOff = s},
                {"WiFiAlertMessageDescription", (string s) => this.WiFiAlertMessageDescription = s},
                {"WiFiAlertMessageTimeToAlert", (string s) => this.WiFiAlertMessageTimeToAlert = s},
                {"WiFiAlertMessageBuzzerFrequency", (string s) => this.WiFiAlertMessageBuzzerFrequency = s},
                {"WiFiAlertMessageBuzzerPattern", (string s) => this.WiFiAlertMessageBuzzerPattern = s},
                {"WiFiAlertButtonTest", (string s) => this.WiFiAlertButtonTest = s},
                {"WiFiAlertSoundHigh", (string s) => this.WiFiAlertSoundHigh = s},
                {"WiFiAlertSoundMiddle", (string s) => this.WiFiAlertSoundMiddle = s},
                {"WiFiAlertSoundLow", (string s) => this.WiFiAlertSoundLow = s},
                {"WiFiAlertContinue", (string s) => this.WiFiAlertContinue = s},
                {"WiFiAlertConstant", (string s) => this.WiFiAlertConstant = s},
                {"WiFiAlertIndefinite", (string s) => this.WiFiAlertIndefinite = s},
            };

            // Runs once here to fill the labels and combo items. It also writes the current
            // frequency and pattern indexes back to the model through their setters.
            ReflectViewModelLabel();

            #region A function that change this model properties when the value of the model changes
            // Built after ReflectViewModelLabel, so that call's model writes do not go through
            // these handlers. Each key must match PropertyChangedEventArgs.PropertyName exactly,
            // because ModelEventHandler ignores names it cannot find.
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                {
                    "IsBuzzerOn",
                    new PropertyChangedEventHandler(OnChanged_IsBuzzerOn)
                },
                {
                    "ALVERO010BuzzerFrequencyLevel",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010BuzzerFrequencyLevel)
                },
                {
                    "ALVERO010BuzzerPattern",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010BuzzerPattern)
                },
                {
                    "ALVERO010BuzzerPatternIntermittedKind",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010BuzzerPatternIntermittedKind)
                },
                {
                    "ALVERO010TimeToAlert",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010TimeToAlert)
                },
                {
                    "IsWiFiBuzzerVisible",
                    new PropertyChangedEventHandler(OnChanged_IsWiFiBuzzerVisible)
                },
                {
                    "IsWiFiBuzzerOn",
                    new PropertyChangedEventHandler(OnChanged_IsWiFiBuzzerOn)
                },
                {
                    "ALVERO010_WiFi_BuzzerFrequencyLevel",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010_WiFi_BuzzerFrequencyLevel)
                },
                {
                    "ALVERO010_WiFi_BuzzerPattern",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010_WiFi_BuzzerPattern)
                },
                {
                    "ALVERO010_WiFi_BuzzerPatternIntermittedKind",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010_WiFi_BuzzerPatternIntermittedKind)
                },
                {
                    "ALVERO010_WiFi_TimeToAlert",
                    new PropertyChangedEventHandler(OnChanged_ALVERO010_WiFi_TimeToAlert)
                },
            };
            #endregion
        }

        /// <summary>
        /// Only the radio that the new state selects is notified. The captions, enable flags and
        /// TimeToAlert depend on the same flag and are re-raised every time.
        /// </summary>
        private void OnChanged_IsBuzzerOn(object s, PropertyChangedEventArgs e)
        {
            if(((ALVERO010Model)model).IsBuzzerOn)
            {
                this.OnPropertyChanged("IsSelectBuzzerOn");
            } else
            {
                this.OnPropertyChanged("IsSelectBuzzerOff");
            }
            this.OnPropertyChanged("ForegroundCaptionBuzzerOn");
            this.OnPropertyChanged("ForegroundCaptionBuzzerOff");
            this.OnPropertyChanged("IsBuzzerTestButtonEnable");
            this.OnPropertyChanged("IsInputBuzzerTimeToAlertEnable");
            this.OnPropertyChanged("IsSelectBuzzerFrequencyEnable");
            this.OnPropertyChanged("IsSelectBuzzerTimeSoundingEnable");
            this.OnPropertyChanged("TimeToAlert");
        }

        /// <summary>
        /// The backing field is left alone, so if it holds a negative value the getter keeps
        /// returning that value after this notification.
        /// </summary>
        private void OnChanged_ALVERO010BuzzerFrequencyLevel(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("BuzzerFrequencyIndex");
        }

        /// <summary>
        /// Both the pattern and the intermitted kind feed BuzzerPatternIndex, so a change to either
        /// one re-raises it.
        /// </summary>
        private void OnChanged_ALVERO010BuzzerPattern(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("BuzzerPatternIndex");
        }

        private void OnChanged_ALVERO010BuzzerPatternIntermittedKind(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("BuzzerPatternIndex");
        }

        private void OnChanged_ALVERO010TimeToAlert(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("TimeToAlert");
        }

        private void OnChanged_IsWiFiBuzzerVisible(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("IsAlertWiFi_Visible");
        }

        /// <summary>
        /// Raises the Wi-Fi property names in the same pattern as OnChanged_IsBuzzerOn.
        /// </summary>
        private void OnChanged_IsWiFiBuzzerOn(object s, PropertyChangedEventArgs e)
        {
            if(((ALVERO010Model)model).IsWiFiBuzzerOn)
            {
                this.OnPropertyChanged("IsSelectWiFiBuzzerOn");
            } else
            {
                this.OnPropertyChanged("IsSelectWiFiBuzzerOff");
            }
            this.OnPropertyChanged("ForegroundCaption_WiFi_BuzzerOn");
            this.OnPropertyChanged("ForegroundCaption_WiFi_BuzzerOff");
            this.OnPropertyChanged("IsWiFiBuzzerTestButtonEnable");
            this.OnPropertyChanged("IsInput_WiFi_BuzzerTimeToAlertEnable");
            this.OnPropertyChanged("IsSelect_WiFi_BuzzerFrequencyEnable");
            this.OnPropertyChanged("IsSelect_WiFi_BuzzerTimeSoundingEnable");
            this.OnPropertyChanged("WiFi_TimeToAlert");
        }

        /// <summary>
        /// As with the buzzer block, a negative _WiFi_BuzzerFrequencyIndex still wins over the
        /// model value after this notification.
        /// </summary>
        private void OnChanged_ALVERO010_WiFi_BuzzerFrequencyLevel(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("WiFi_BuzzerFrequencyIndex");
        }

        private void OnChanged_ALVERO010_WiFi_BuzzerPattern(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("WiFi_BuzzerPatternIndex");
        }

        private void OnChanged_ALVERO010_WiFi_BuzzerPatternIntermittedKind(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("WiFi_BuzzerPatternIndex");
        }

        private void OnChanged_ALVERO010_WiFi_TimeToAlert(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("WiFi_TimeToAlert");
        }
        #endregion

        #region Datail method
        /// <summary>
        /// Skipping the write when the value already matches means the On and Off setters, which
        /// both call this for one radio click, change the model at most once.
        /// </summary>
        public void ChangeSelectBuzzerState(bool isBuzzerOn)
        {
            if (((ALVERO010Model)model).IsBuzzerOn != isBuzzerOn)
            {
                ((ALVERO010Model)model).IsBuzzerOn = isBuzzerOn;
            }
        }

        /// <summary>
        /// Example: 800 gives "800Hz", 1000 gives "1kHz" and 2400 gives "2.4kHz". The kHz figure is
        /// formatted with the current culture, so its decimal separator can be a comma.
        /// </summary>
        public string GetHzLabel(int hz)
        {
            if (hz < 1000)
            {
                return hz + "Hz";
            }

            return ((double)hz / 1000) + "kHz";
        }

        /// <summary>
        /// Runs on a background task so the waits do not block the UI thread. The window state is
        /// pushed to NotOperable before sounding and back to Idle after the closing call.
        /// </summary>
        public void OnClickBuzzerTest()
        {
			Task.Factory.StartNew(() =>
			{
                TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 1);
                ALVEROConnectManager manager = ALVEROConnectManager.GetALVEROConnectManager();

                // The pattern table is indexed by the intermitted kind even when the pattern is
                // Continuous. Element 0 of the entry is the sounding time and element 1 is the
                // silence.
                var silence = ((ALVERO010Model)model).BuzzerPatternDict[((ALVERO010Model)model).ALVERO010BuzzerPatternIntermittedKind][1];
                var sounding = ((ALVERO010Model)model).BuzzerPatternDict[((ALVERO010Model)model).ALVERO010BuzzerPatternIntermittedKind][0];
                var frequency = ((ALVERO010Model)model).BuzzerFrequencyLevelDict[((ALVERO010Model)model).ALVERO010BuzzerFrequencyLevel];

                ALVEROLogManager.WriteLogInfo(string.Format("BuzzerTab;  Buzzer test by sounding = {0}, silence = {1}," +
                    " frequency = {2}, pattern = {3}", sounding, silence, frequency, ((ALVERO010Model)model).ALVERO010BuzzerPattern.ToString()));

                if (((ALVERO010Model)model).ALVERO010BuzzerPattern == BuzzerPattern.Continuous)
                {
                    manager.BuzzerTest(1, 0, (UInt32)sounding, (UInt32)silence, (UInt32)frequency);
                    // A continuous pattern sounds for a fixed 3000 ms, whatever the pattern timing
                    // values are.
                    Thread.Sleep(3000);
                }
                else // ALVERO010_Intermitted
                {
                    manager.BuzzerTest(1, 1, (UInt32)sounding, (UInt32)silence, (UInt32)frequency);
                    // Waits three sound-and-silence cycles in milliseconds; for example, sounding
                    // 200 and silence 300 give a 1500 ms wait.
                    Thread.Sleep(3 * (sounding + silence));
                }

                // Closes the test with a first argument of 0, passing the same timing and
                // frequency values, after whichever wait applied.
                manager.BuzzerTest(0, 1, (UInt32)sounding, (UInt32)silence, (UInt32)frequency);
                // Idle is pushed only after the closing call, so the window stays non-operable for
                // the whole test.
                TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Idle, 1, true);
            });
        }

        /// <summary>
        /// Follows the same write-on-change rule as ChangeSelectBuzzerState, for the Wi-Fi flag.
        /// </summary>
        public void ChangeSelectWiFiBuzzerState(bool isWiFiBuzzerOn) {
            if(((ALVERO010Model)model).IsWiFiBuzzerOn != isWiFiBuzzerOn)
            {
                ((ALVERO010Model)model).IsWiFiBuzzerOn = isWiFiBuzzerOn;
            }
        }

        /// <summary>
        /// Does the same as OnClickBuzzerTest, but reads the Wi-Fi pattern and frequency tables and
        /// the Wi-Fi pattern and level.
        /// </summary>
        public void OnClick_WiFi_BuzzerTest()
        {
            Task.Factory.StartNew(() =>
            {
                TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 1);
                ALVEROConnectManager manager = ALVEROConnectManager.GetALVEROConnectManager();

                var silence = ((ALVERO010Model)model).WiFi_BuzzerPatternDict[((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPatternIntermittedKind][1];
                var sounding = ((ALVERO010Model)model).WiFi_BuzzerPatternDict[((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPatternIntermittedKind][0];
                var frequency = ((ALVERO010Model)model).WiFi_BuzzerFrequencyLevelDict[((ALVERO010Model)model).ALVERO010_WiFi_BuzzerFrequencyLevel];

                ALVEROLogManager.WriteLogInfo(string.Format("BuzzerTab;  WiFi_Buzzer test by sounding = {0}, silence = {1}," +
                    " frequency = {2}, pattern = {3}", sounding, silence, frequency, ((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern.ToString()));

                if (((ALVERO010Model)model).ALVERO010_WiFi_BuzzerPattern == BuzzerPattern.Continuous)
                {
                    manager.BuzzerTest(1, 0, (UInt32)sounding, (UInt32)silence, (UInt32)frequency);
                    Thread.Sleep(3000);
                }
                else // ALVERO010_Intermitted
                {
                    manager.BuzzerTest(1, 1, (UInt32)sounding, (UInt32)silence, (UInt32)frequency);
                    Thread.Sleep(3 * (sounding + silence));
                }

                manager.BuzzerTest(0, 1, (UInt32)sounding, (UInt32)silence, (UInt32)frequency);
                TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Idle, 1, true);
            });
        }
		#endregion
	

		#region LabelManager
		/// <summary>
		/// The indexes are read first, then the labels are bound and the items overwritten, and
		/// only then are the saved indexes written back. Overwriting a selected item can make a
		/// bound ComboBox drop its selection and push -1 through the index setter, which for the
		/// pattern would store InvalidPattern; writing the saved values back undoes that.
		/// </summary>
		public override void ReflectViewModelLabel()
        {
            /// ComboBox 변경문제해결을 위해 보관
            int savedFrequencyIndex = BuzzerFrequencyIndex;
            int savedPatternIndex = BuzzerPatternIndex;

            // The combo texts below read the private label fields, so the label binding has to run
            // before them.
            LabelManager.BindLanguageViewModel(this);

            /// ComboBox(Frequency)의 ItemsSource 준비
            int HzHigh = ((ALVERO010Model)model).BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.High];
            int HzMiddle = ((ALVERO010Model)model).BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle];
            int HzLow = ((ALVERO010Model)model).BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Low];

            /// ComboBox(Frequency)의 ItemsSource의 갱신
            BuzzerFrequencyItemsSource[0] = AlertSoundHigh + " (" + GetHzLabel(HzHigh) + ") ";
            BuzzerFrequencyItemsSource[1] = AlertSoundMiddle + " (" + GetHzLabel(HzMiddle) + ") ";
            BuzzerFrequencyItemsSource[2] = AlertSoundLow + " (" + GetHzLabel(HzLow) + ") ";

            BuzzerPatternItemsSource[0] = AlertContinue;
            BuzzerPatternItemsSource[1] = AlertConstant;
            BuzzerPatternItemsSource[2] = AlertIndefinite;

            // Raised even though the collection instance is unchanged; the ObservableCollection
            // has already reported each replaced item.
            OnPropertyChanged("BuzzerFrequencyItemsSource");
            OnPropertyChanged("BuzzerPatternItemsSource");

            // Written back through the setters, which store the values in the model again and
            // raise IsInputChanged.
            BuzzerFrequencyIndex = savedFrequencyIndex;
            BuzzerPatternIndex = savedPatternIndex;


            /// ComboBox 변경문제해결을 위해 보관
            savedFrequencyIndex = WiFi_BuzzerFrequencyIndex;
            savedPatternIndex = WiFi_BuzzerPatternIndex;

            /// ComboBox(Frequency)의 ItemsSource 준비
            HzHigh = ((ALVERO010Model)model).WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.High];
            HzMiddle = ((ALVERO010Model)model).WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Middle];
            HzLow = ((ALVERO010Model)model).WiFi_BuzzerFrequencyLevelDict[BuzzerFrequencyLevel.Low];

            /// ComboBox(Frequency)의 ItemsSource의 갱신
            WiFi_BuzzerFrequencyItemsSource[0] = WiFiAlertSoundHigh + " (" + GetHzLabel(HzHigh) + ") ";
            WiFi_BuzzerFrequencyItemsSource[1] = WiFiAlertSoundMiddle + " (" + GetHzLabel(HzMiddle) + ") ";
            WiFi_BuzzerFrequencyItemsSource[2] = WiFiAlertSoundLow + " (" + GetHzLabel(HzLow) + ") ";

            WiFi_BuzzerPatternItemsSource[0] = WiFiAlertContinue;
            WiFi_BuzzerPatternItemsSource[1] = WiFiAlertConstant;
            WiFi_BuzzerPatternItemsSource[2] = WiFiAlertIndefinite;

            OnPropertyChanged("WiFi_BuzzerFrequencyItemsSource");
            OnPropertyChanged("WiFi_BuzzerPatternItemsSource");

            WiFi_BuzzerFrequencyIndex = savedFrequencyIndex;
            WiFi_BuzzerPatternIndex = savedPatternIndex;

            // Assigned last, so it follows the restore writes above, which also assign the flag.
            this.IsInputChanged = false;
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Dispatches by property name through ModelEventHandlerTbl and ignores names that have no
        /// entry. Any exception from a handler is caught and discarded, so it never reaches the
        /// code that raised the model's change event.
        /// </summary>
        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if(ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            } catch (Exception)
            {

            }
        }
        #endregion
    }
}
