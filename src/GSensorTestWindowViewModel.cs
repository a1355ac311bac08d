/*
 * Backs the G-sensor test window: four label strings filled through LabelDictionary, plus two
 * colors that follow the model's IsClick flag. Model change events are routed through a table
 * keyed by property name, and an IsClick change re-notifies both color properties so the view
 * rereads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MineRel
{
    public class GSensorTestWindowViewModel : WindowViewModelBase
    {
        #region Property
        public string GSensorTestTitle {get; set; }
        public string GSensorTestMessage { get; set; }

        public string GSensorTestON { get; set; }
        public string GSensorTestOK { get; set; }

        public GSensorTestModel GSensorModel { get; set; }

        private Dictionary<string, PropertyChangedEventHandler> ModelEventHandlerTbl { get; set; } = new Dictionary<string, PropertyChangedEventHandler>();

        #endregion

        public GSensorTestWindowViewModel(GSensorTestModel model) : base(model)
        {
            GSensorModel = model;

            // Maps each label name to a setter and is built before ReflectViewModelLabel is
            // called, so the table exists when labels are bound; the setters raise no change
            // notification.
            this.LabelDictionary = new Dictionary<string, Action<string>>
            {
                { nameof(GSensorTestTitle), (s) => GSensorTestTitle = s },
                { nameof(GSensorTestMessage), (s) => GSensorTestMessage = s },
                { nameof(GSensorTestON), (s) => GSensorTestON = s },
                { nameof(GSensorTestOK), (s) => GSensorTestOK = s },
            };
            ReflectViewModelLabel();

            // Only IsClick has a handler; events for any other model property are ignored.
            this.ModelEventHandlerTbl = new Dictionary<string, PropertyChangedEventHandler>
            {
                { nameof(GSensorModel.IsClick), OnChanged_GSensorClick }
            };
        }

        private void OnChanged_GSensorClick(object s, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(GSensorTestRectangleColor));
            OnPropertyChanged(nameof(GSensorTestONColor));
        }

        /// <summary>
        /// Colors by IsClick: false gives White for both the rectangle and the ON text, and true
        /// gives a Red rectangle with Black text.
        /// </summary>
        public string GSensorTestRectangleColor
        {
            get
            {
                if(this.GSensorModel.IsClick == false)
                {
                    return "White";
                }
                else
                {
                    return "Red";
                }
            }
        }

        public string GSensorTestONColor
        {
            get
            {
                if (this.GSensorModel.IsClick == false)
                {
                    return "White";
                }
                else
                {
                    return "Black";
                }
            }
        }

        public override void ReflectViewModelLabel()
        {
            LabelManager.BindLanguageViewModel(this);
        }

        protected override void ModelEventHandler(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // A null or unmatched property name is dropped; ContainsKey throws on null, and
                // the catch below absorbs that along with any exception from the handler.
                if (this.ModelEventHandlerTbl.ContainsKey(e.PropertyName))
                {
                    ModelEventHandlerTbl[e.PropertyName].Invoke(sender, e);
                }
            }
            catch
            {
                //nop
            }
        }
    }
}
