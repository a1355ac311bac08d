/*
 * Base for models that notify bindings of property changes. OnPropertyChanged hands the event to
 * the application's UI dispatcher with a blocking Invoke, so background threads can set bound
 * properties. Exceptions are logged and not rethrown.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MineRel
{
    /// <summary>
    /// 変更通知機能を持ったデータクラスへの適用を前提としたモデルクラス
    /// </summary>
    public class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 変更通知を送る
        /// </summary>
        /// <param name="info">プロパティ名</param>
        protected void OnPropertyChanged(string info)
        {
            // With no subscribers, nothing is dispatched.
            if (PropertyChanged != null)
            {
                try
                {
                    // マルチスレッドでの処理となっているので、UIスレッドで実行させるために下記Invoke文を追加
                    System.Windows.Application.Current.Dispatcher.Invoke(PropertyChanged, this, new PropertyChangedEventArgs(info));
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("Exception occured at OnPropertyChanged(\"" + info + "\")");
                    ALVEROLogManager.WriteLogError(ex.ToString());
                }
            }
        }
    }
}
