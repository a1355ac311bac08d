/*
 * Shows the device colours from the model's ColorInformationDict as combo items and keeps the
 * selected index tied to the model's DeviceColor. The index is derived by matching colour names
 * rather than read from storage, and setting it writes the chosen entry back to the model and
 * flags the input as changed. ReflectViewModelLabel rebuilds the items after relabelling and puts
 * the previous selection back. Model change events are routed through a name-keyed handler table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace MineRel
{
    public class DeviceColorTabViewModel : TabViewModelBase
    {
        #region
        /* Member */
        private int _SelectColorIndex;

        #endregion

        #region 
        /* Properties */
        public string ColorMessageDescription { get; set; }
        public string ColorMessageGroupTitle { get; set; }
        public string ColorButtonSave { get; set; }
        /// <summary>
        /// The getter returns a stored negative value as is; otherwise it ignores the stored value
        /// and searches ColorInformations for the entry whose Name equals DeviceColor.Name,
        /// returning its key, or 0 when nothing matches or data is missing. For example, with keys
        /// 0 "White" and 1 "Black" and a device colour named "Black", it returns 1.
        /// </summary>
        public int SelectColorIndex
        {
            get
            {
                int nSelectIndex = 0;

                if (this._SelectColorIndex < 0 )
                {
                    return this._SelectColorIndex;
                }

                if (this.ColorInformations != null && (this.model as ALVERO010Model).DeviceColor !=null)
                {
                    foreach (KeyValuePair<int, ColorInformation> colorInfo in this.ColorInformations)
                    {
                         
                        if (colorInfo.Value.Name.Equals((this.model as ALVERO010Model).DeviceColor.Name))
                        {
                            nSelectIndex = colorInfo.Key;
                        }

                    }
                }


                return nSelectIndex;
            }
            set
            {
                this._SelectColorIndex = value;
                // A negative value only records the no-selection state; a non-negative one is used
                // as a dictionary key, so it must be one of the keys of ColorInformations.
                if (value >= 0)
                {
                    (this.model as ALVERO010Model).DeviceColor = this.ColorInformations[value];

                    ALVEROLogManager.WriteLogInfo("ColorTab;  Change select color >> " + this.ColorInformations[value].Label);
                }

                this.IsInputChanged = true;
            }
        }

        public Dictionary<int, ColorInformation> ColorInformations
        {
            get
            {
                return (this.model as ALVERO010Model).ColorInformationDict;
            }
        }


        public ObservableCollection<System.Windows.Controls.ComboBoxItem> ColorComboItemSource { get; set; }

        /// <summary>
        /// Hides the base property; the setter only raises the change notification, and the value
        /// is read from the base class.
        /// </summary>
        public new bool IsInputChanged
        {
            get
            {
                return base.IsInputChanged;
            }
            set
            {
                this.OnPropertyChanged("IsInputChanged");

            }
        }


        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        #endregion

        public DeviceColorTabViewModel(ALVERO010Model model) :
            base(TabType.Color, model)
        {
            this.LabelDictionary = new Dictionary<string, Action<string>>()
            {
                { "ColorMessageDescription", new Action<string>((s)=>{ ColorMessageDescription = s;})},
                { "ColorMessageGroupTitle", new Action<string>((s)=>{ ColorMessageGroupTitle = s;})},
                { "ColorButtonSave" , new Action<string>((s)=>{ColorButtonSave = s;})},
            };

            this.ReflectViewModelLabel();



            // Only DeviceColor changes are handled; ModelEventHandler looks names up here and
            // ignores the rest.
            ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>()
            {
                {"DeviceColor",new PropertyChangedEventHandler(OnChanged_DeviceColor)}
            };

        }

        private void OnChanged_DeviceColor(object s, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("SelectColorIndex");
        }



        private void InitializeColorCombo()
        {

            this.ColorComboItemSource = new ObservableCollection<System.Windows.Controls.ComboBoxItem>();

            // Items are added in dictionary order while SelectColorIndex uses the combo index as a
            // key, so the two line up when the keys run 0, 1, 2 in enumeration order.
            foreach (KeyValuePair<int, ColorInformation> kvp in this.ColorInformations)
            {
                ColorInformation C = kvp.Value;
                System.Windows.Media.SolidColorBrush Color = new System.Windows.Media.SolidColorBrush()
                {
                    Color = new System.Windows.Media.Color()
                    {
                        R = C.R,
                        G = C.G,
                        B = C.B,
                        A = 255
                    }
                };

                System.Windows.Controls.ComboBoxItem item = new System.Windows.Controls.ComboBoxItem();

                System.Windows.Controls.StackPanel stack = new System.Windows.Controls.StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal
                };

                System.Windows.Controls.Border border = new System.Windows.Controls.Border()
                {
                    Background = Color,
                    Width = 48,
                    Height = 18
                };
                // The text width is 316 minus the 48-wide swatch minus 20, giving 248, and the
                // left margin of 10 separates it from the swatch.
                System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock()
                {
                    Text = C.Label,
                    Width = 316 - border.Width - 20,
                    Margin = new System.Windows.Thickness(10, 0, 0, 0)
                };

                stack.Children.Add(border);
                stack.Children.Add(text);
                item.Content = stack;

                this.ColorComboItemSource.Add(item);
            }

            this.OnPropertyChanged("ColorComboItemSource");

        }

        public override void ReflectViewModelLabel()
        {
            // The first call has no items yet, so labels are bound and the combo is built without
            // restoring a selection.
            if(this.ColorComboItemSource == null)
            {
                LabelManager.BindLanguageViewModel(this);
                this.InitializeColorCombo();
            }
            else
            {
                // The index is read before the item collection is replaced and written back
                // afterwards, so the selection survives the rebuild.
                int nSelectIndex = this.SelectColorIndex;
                LabelManager.BindLanguageViewModel(this);
                this.InitializeColorCombo();
                this.SelectColorIndex = nSelectIndex;
            }

            // Cleared last because restoring the index above sets IsInputChanged, and a relabel
            // should not count as user input.
            this.IsInputChanged = false;
        }

        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Any exception thrown by a handler is caught and discarded here.
            try
            {
                if (ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    this.ModelEventHandlerTbl[e.PropertyName](sender, e);
                }
            }catch{
            }

        }


    }
}
