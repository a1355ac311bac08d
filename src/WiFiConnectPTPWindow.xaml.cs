/*
 * Lets the user enter a password for a PTP connection using two controls: a masked PasswordBox,
 * PTPInputPW, and a plain TextBox, PTPInputPWUnCoverered. The PTPOpenPW checkbox picks which one
 * is visible. Switching the checkbox copies the text across so both controls hold the same value.
 * Password edits and the OK click read from whichever control is visible and write into the view
 * model's Password. OK closes the window only when the view model accepts the settings, while
 * Cancel always closes it.
 */
using System.Windows;
using System.Management;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.CodeDom;
using System.ComponentModel;

namespace MineRel
{
    /// <summary>
    /// WiFiConnectPTPWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WiFiConnectPTPWindow : Window
    {
        /// <summary>
        /// Holds the same object as DataContext, so the handlers can write to it directly.
        /// </summary>
        private WiFiConnectPTPWindowViewModel WiFiConnectPTPWindowViewModel { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WiFiConnectPTPWindow(WiFiConnectPTPWindowViewModel model)
        {
            // ウィンドウコンテンツの初期化
            InitializeComponent();

            // ウィンドウに描画用のデータコンテキストをセットする
            DataContext = model;

            // メンバ変数をセットする
            WiFiConnectPTPWindowViewModel = model;

            // IsChecked is a nullable bool, and comparing it with true treats an indeterminate
            // state the same as unchecked.
            if (((CheckBox)FindName("PTPOpenPW")).IsChecked == true)
            {
                TextBox tb = FindName("PTPInputPWUnCoverered") as TextBox;
                tb.Text = WiFiConnectPTPWindowViewModel.Password;
                ((PasswordBox)FindName("PTPInputPW")).Visibility = Visibility.Hidden;
                tb.Visibility = Visibility.Visible;
            }
            else
            {
                PasswordBox pwb = FindName("PTPInputPW") as PasswordBox;
                pwb.Password = WiFiConnectPTPWindowViewModel.Password;
                ((TextBox)FindName("PTPInputPWUnCoverered")).Visibility = Visibility.Hidden;
                pwb.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// ウィンドウが閉じられるとき
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Copies the masked text into the plain box before showing it, so the visible text matches
        /// what was typed.
        /// </summary>
        private void PTPOpenPW_Checked(object sender, RoutedEventArgs e)
        {
            ((TextBox)FindName("PTPInputPWUnCoverered")).Text = ((PasswordBox)FindName("PTPInputPW")).Password;
            ((PasswordBox)FindName("PTPInputPW")).Visibility = Visibility.Hidden;
            ((TextBox)FindName("PTPInputPWUnCoverered")).Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies back the other way, so edits made while the text was shown carry over into the
        /// masked box.
        /// </summary>
        private void PTPOpenPW_Unchecked(object sender, RoutedEventArgs e)
        {
            ((PasswordBox)FindName("PTPInputPW")).Password = ((TextBox)FindName("PTPInputPWUnCoverered")).Text;
            ((PasswordBox)FindName("PTPInputPW")).Visibility = Visibility.Visible;
            ((TextBox)FindName("PTPInputPWUnCoverered")).Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// [OK]ボタンクリック処理
        /// ボタンが押されたタイミングでパスワードを確定させる。
        /// </summary>
        private void PTPOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the visible control is read, because the hidden one may hold stale text.
            if (((CheckBox)FindName("PTPOpenPW")).IsChecked == true)
            {
                TextBox tb = FindName("PTPInputPWUnCoverered") as TextBox;
                WiFiConnectPTPWindowViewModel.Password = tb.Text;
            }
            else
            {
                PasswordBox pwb = FindName("PTPInputPW") as PasswordBox;
                WiFiConnectPTPWindowViewModel.Password = pwb.Password;
            }

            // A failed write keeps the window open with the entered settings.
            if (WiFiConnectPTPWindowViewModel.OK_Click())
            {
                Close();
            }
        }

        /// <summary>
        /// [Cancel]ボタンクリック処理
        /// </summary>
        private void PTPCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel_Click runs before the window closes, and the window closes whatever that call
            // does.
            WiFiConnectPTPWindowViewModel.Cancel_Click();
            Close();
        }

        /// <summary>
        /// Reads the control the checkbox makes visible rather than the sender, so Password always
        /// follows what the user sees.
        /// </summary>
        private void PTPInputPW_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)FindName("PTPOpenPW")).IsChecked == true)
            {
                TextBox tb = FindName("PTPInputPWUnCoverered") as TextBox;
                WiFiConnectPTPWindowViewModel.Password = tb.Text;
            }
            else
            {
                PasswordBox pwb = FindName("PTPInputPW") as PasswordBox;
                WiFiConnectPTPWindowViewModel.Password = pwb.Password;
            }
        }
    }
}
