/*
 * Presents one scanned access point as display values. The SSID and security mode are read from
 * the wrapped model on every access. The four signal bars and the low and high band channel lists
 * are computed once, in the constructor, from the model's RSSI value and channel list. Only the
 * two band-visibility flags raise change notifications. Model change events are routed by property
 * name through a handler table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MineRel
{
    public class WiFiAccessPointItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Colour names for the signal bars; the band properties use the literals Gray and Black
        /// instead.
        /// </summary>
        const string POWER_OFF = "LightGray";
        const string POWER_ON = "Blue";
        /// <summary>
        /// Inclusive channel ranges for the two bands; a channel outside both, such as 14 or 200,
        /// is ignored by UpdateFrequency.
        /// </summary>
        const int CHANNEL_LOW_MIN = 1;
        const int CHANNEL_LOW_MAX = 13;
		const int CHANNEL_HIGH_MIN = 36;
        const int CHANNEL_HIGH_MAX = 165;

		public string ScanSSID { get { return (model as WiFiAccessPointModel).Ssid; } }
        
        private bool _ScanFrequencyHigh_Visible { get; set; }
        private bool _ScanFrequencyLow_Visible { get; set; }

        public bool ScanFrequencyHigh_Visible
        {
            get { return _ScanFrequencyHigh_Visible; }
            set
            {
                this._ScanFrequencyHigh_Visible = value;
                this.OnPropertyChanged("ScanFrequencyHigh_Visible");
            }
        }

        public bool ScanFrequencyLow_Visible
        {
            get { return _ScanFrequencyLow_Visible; }
            set
            {
                this._ScanFrequencyLow_Visible = value;
                this.OnPropertyChanged("ScanFrequencyLow_Visible");
            }
        }
        /// <summary>
        /// Each bar is set only by UpdatePowerLevel, and these setters raise no PropertyChanged.
        /// </summary>
        public string ScanWiFiPowerLevel_1 { get; set; } = POWER_OFF;
        public string ScanWiFiPowerLevel_2 { get; set; } = POWER_OFF;
        public string ScanWiFiPowerLevel_3 { get; set; } = POWER_OFF;
        public string ScanWiFiPowerLevel_4 { get; set; } = POWER_OFF;


        public int ScanSecurityMode { get { return (model as WiFiAccessPointModel).SecurityMode; } }

        public string ScanFrequencyLow { get; set; } = "";
        public string ScanFrequencyHigh { get; set; } = "";

		public string ScanCHLow { get; set; } = "";
        public string ScanCHHigh { get; set; } = "";

		private Dictionary<String, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>() ;

        public WiFiAccessPointItemViewModel(WiFiAccessPointModel model):base(model)
        {
			// Bars and bands are computed only here, from the model's values at construction time.
			UpdatePowerLevel();
			UpdateFrequency();
            
			ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>();
        }
        
        /// <summary>
        /// Maps RssiValue to lit bars. A value of 0 lights none, any value up to 60 lights all
        /// four, each further band of ten drops one bar, and a value above 90 lights none. For
        /// example, 75 takes the &lt;= 80 branch and lights bars 1 and 2. A negative value takes
        /// the &lt;= 60 branch.
        /// </summary>
        void UpdatePowerLevel()
        {
            if (  (model as WiFiAccessPointModel).RssiValue == 0 )
            {
                ScanWiFiPowerLevel_1 = POWER_OFF;
                ScanWiFiPowerLevel_2 = POWER_OFF;
                ScanWiFiPowerLevel_3 = POWER_OFF;
                ScanWiFiPowerLevel_4 = POWER_OFF;
            }
            else if( (model as WiFiAccessPointModel).RssiValue <= 60 )
            {
                ScanWiFiPowerLevel_1 = POWER_ON;
                ScanWiFiPowerLevel_2 = POWER_ON;
                ScanWiFiPowerLevel_3 = POWER_ON;
                ScanWiFiPowerLevel_4 = POWER_ON;
            }
            else if( (model as WiFiAccessPointModel).RssiValue <= 70 )
            {
                ScanWiFiPowerLevel_1 = POWER_ON;
                ScanWiFiPowerLevel_2 = POWER_ON;
                ScanWiFiPowerLevel_3 = POWER_ON;
                ScanWiFiPowerLevel_4 = POWER_OFF;
            }
            else if( (model as WiFiAccessPointModel).RssiValue <= 80 )
            {
                ScanWiFiPowerLevel_1 = POWER_ON;
                ScanWiFiPowerLevel_2 = POWER_ON;
                ScanWiFiPowerLevel_3 = POWER_OFF;
                ScanWiFiPowerLevel_4 = POWER_OFF;
            }
            else if( (model as WiFiAccessPointModel).RssiValue <= 90 )
            {
                ScanWiFiPowerLevel_1 = POWER_ON;
                ScanWiFiPowerLevel_2 = POWER_OFF;
                ScanWiFiPowerLevel_3 = POWER_OFF;
                ScanWiFiPowerLevel_4 = POWER_OFF;
            }
            else
            {
                ScanWiFiPowerLevel_1 = POWER_OFF;
                ScanWiFiPowerLevel_2 = POWER_OFF;
                ScanWiFiPowerLevel_3 = POWER_OFF;
                ScanWiFiPowerLevel_4 = POWER_OFF;
            }
        }


        /// <summary>
        /// Sorts each channel into the low or high band and joins each band's channels with commas:
        /// {1, 6, 36} gives ScanCHLow "1,6" and ScanCHHigh "36". The band colour also works as a
        /// marker. Gray means no channel has been seen yet, so the first channel replaces the text
        /// and later ones are appended. A band with at least one channel ends Black, while a band
        /// with none keeps its empty channel text.
        /// </summary>
        void UpdateFrequency()
        {
            ScanFrequencyHigh = "Gray";
            ScanFrequencyLow = "Gray";

            foreach ( int channel in (model as WiFiAccessPointModel).Channel )
            {
                if (CHANNEL_LOW_MIN <= channel && channel <= CHANNEL_LOW_MAX)
                {
                    if (ScanFrequencyLow.Equals("Gray"))
                    {
                        ScanCHLow = channel.ToString();
                    }
                    else
                    {
                        ScanCHLow = ScanCHLow + "," + channel.ToString();
                    }
                    ScanFrequencyLow = "Black";
				}
                else if (CHANNEL_HIGH_MIN <= channel && channel <=  CHANNEL_HIGH_MAX)
                {
                    if (ScanFrequencyHigh.Equals("Gray"))
                    {
                        ScanCHHigh = channel.ToString();
                    }
                    else
                    {
                        ScanCHHigh = ScanCHHigh + "," + channel.ToString();
                    }
                    ScanFrequencyHigh = "Black";
				}
            }
        }
        
        /// <summary>
        /// Dispatches a model change by property name to the matching entry in
        /// ModelEventHandlerTbl. Names without an entry are ignored, and any exception thrown by a
        /// handler is swallowed.
        /// </summary>
        protected override void ModelEventHandler(Object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }
            catch
            {
            }
        }

        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
        }
    }

}
