/*
 * Base class for view models that wrap a model: it subscribes to the model's change events and
 * lets derived classes raise PropertyChanged for their own bindable properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MineRel
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ModelBase model;

        public abstract void ReflectViewModelLabel();

        public ViewModelBase(ModelBase sourceModel)
        {
            this.model = sourceModel;
            if (model != null)
            {
                // ModelEventHandler is virtual, so this subscription reaches a derived override; a
                // null model gets no subscription.
                model.PropertyChanged += ModelEventHandler;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public void NotifyOnPropertyChanged(string info)
        {
            OnPropertyChanged(info);
        }

        /// <summary>
        /// Maps a label name to a setter for the property with that name.
        /// </summary>
        public Dictionary<string, Action<string> > LabelDictionary { get; set; }

        protected virtual void ModelEventHandler(Object sender, PropertyChangedEventArgs e)
        {

        }
    }
}
