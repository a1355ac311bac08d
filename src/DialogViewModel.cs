/*
 * Shows message boxes that are looked up by name in the DialogModel dictionary, on the owner
 * window's dispatcher thread. Every OpenDialog overload funnels into the four-argument version,
 * which fills in the message placeholders, shows the box synchronously, logs the result and passes
 * it to an optional callback. IsShowDialog stays true while this is in progress.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MineRel
{
    public class DialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Receives the button the user pressed, and runs on the owner window's UI thread inside
        /// the dispatcher call.
        /// </summary>
        public delegate void ResultCallback(MessageBoxResult result);

        #region Properties

        bool _IsShowDialog { get; set; } = false;
        public bool IsShowDialog
        {
            get { return _IsShowDialog; }
            set { _IsShowDialog = value; OnPropertyChanged(nameof(IsShowDialog)); }
        }

        System.Windows.Window OwnerWindow { get; set; } = null;

        string CommonTitle { get; set; } = "";

        readonly object locker = new object();

        #endregion
        public DialogViewModel(DialogModel model,string commonTitle,Window window) : base(model)
        {
            this.OwnerWindow = window;
            this.CommonTitle = commonTitle;
        }

        private Dictionary<string, DialogInformation> DialogInformations()
        {
            return ((DialogModel)this.model).DialogDict;
        }

        /// <summary>
        /// Overloads without a title use the CommonTitle given to the constructor; two string
        /// arguments mean title then name, so OpenDialog("X") and OpenDialog("T", "X") pick
        /// different titles.
        /// </summary>
        public void OpenDialog(string name)
        {
            OpenDialog(this.CommonTitle, name, null, null);
        }
        public void OpenDialog(string name,ResultCallback callback)
        {
            OpenDialog(this.CommonTitle, name, null, callback);
        }
        public void OpenDialog(string title,string name)
        {
            OpenDialog(title, name, null, null);
        }
        public void OpenDialog(string title, string name, ResultCallback callback)
        {
            OpenDialog(title, name, null, callback);
        }
        public void OpenDialog(string title, string name, string[] param)
        {
            OpenDialog(title, name, param, null);
        }
        public void OpenDialog(string name, string[] param,ResultCallback callback)
        {
            OpenDialog(this.CommonTitle, name, param, callback);
        }
        public void OpenDialog(string name,string[] param)
        {
            OpenDialog(this.CommonTitle, name, param, null);
        }
        public void OpenDialog(string title,string name,string[] param,ResultCallback callback)
        {
            ALVEROLogManager.WriteLogInfo("ToolBox;  OpenDialog >> " + name);

            IsShowDialog = true;

            Dictionary<string, DialogInformation> infoDict = DialogInformations();
            // An unknown name shows nothing, clears IsShowDialog again and never calls the
            // callback.
            if (infoDict.ContainsKey(name) == true)
            {
                infoDict.TryGetValue(name,out DialogInformation dialogModel);

                string message = dialogModel.DialogMessage;

                // Placeholders are filled only when parameters are given; with a null or empty
                // array the stored message is shown verbatim, braces included.
                if (param != null && param.Length != 0)
                {
                    message = string.Format(dialogModel.DialogMessage,param);
                }


                // Dispatcher.Invoke is synchronous, so a caller on a worker thread is blocked
                // until the user closes the box and the callback has returned.
                this.OwnerWindow.Dispatcher.Invoke(new Action(() =>
                {
                    var result = MessageBox.Show(this.OwnerWindow, message, title, dialogModel.DialogType);

                    ALVEROLogManager.WriteLogInfo("ToolBox;  DialogResult >> " + result.ToString());
                    callback?.Invoke(result);

                    // Cleared only after the callback has run.
                    IsShowDialog = false;

                }));
            }
            else
            {
                IsShowDialog = false;
            }
        }

        public void ResetDialogLabel()
        {
            ((DialogModel)this.model).ResetDialogDictionary();
        }

        public override void ReflectViewModelLabel()
        {
            var informations = DialogInformations();

        }

    }
}
