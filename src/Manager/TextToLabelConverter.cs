/*
 * One-way WPF binding converter that doubles every underscore so label text shows underscores
 * literally instead of marking an access key.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MineRel.Manager
{
    /// <summary>
    /// 「_」をアクセスキーと判定さないように、複数個に文字列置換を行うためのクラス。
    /// </summary>
    public class TextToLabelConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string s = value as string;
            // Non-string values, null included, leave the target unchanged via Binding.DoNothing.
            if (s == null)
                return Binding.DoNothing;
            // For example a_b becomes a__b.
            return s.Replace("_", "__"); 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
