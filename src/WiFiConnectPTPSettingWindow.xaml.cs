using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.CodeDom;
using System.ComponentModel;

namespace MineRel
{
    /// <summary>
    /// WiFiConnectPTPSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class WiFiConnectPTPSettingWindow : Window
    {
        /// <summary>
        /// Holds the view model passed to the constructor; the OK, Cancel and password handlers all
        /// read it, so it must not be null once the window is shown.
        /// </summary>
        private WiFiConnectPTPSettingWindowViewModel WindowViewModel { get; set; }

        /// <summary>
        /// WiFi接続(Method2:Infra0)設定ウィンドウコンストラクタ
        /// </summary>
        public WiFiConnectPTPSettingWindow(WiFiConnectPTPSettingWindowViewModel viewModel)
        {
            // ウィンドウコンテンツの初期化
            InitializeComponent();

            //ウィンドウに描画用のデータコンテキストをセット
            WindowViewModel = viewModel;
            // The data context is set before the password is copied so that the IsViewPassword
            // binding on the check box reads this same view model.
            DataContext = WindowViewModel;
            ((PasswordBox)FindName("WiFiPTP_PasswordBox")).Password = WindowViewModel.Password;

            // ウィンドウ描画開始
            this.Loaded += (o, e) =>
            {
                // Runs after layout so that the move applies to the window's final position,
                // shifting it 200 units down from where it was first placed.
                this.Dispatcher.Invoke(
                    new Action(() => { Top += 200; }), null);
            };
        }

        /// <summary>
        /// ウィンドウが閉じられるとき
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// 他のネットワークウィンドウ画面においてOKボタンが押されたとき
        /// </summary>
        private void OtherNetworkOK_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// テキストボックスに文字が入ったとき発生する関数
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // These values are read but never used, so key presses in these boxes do not change
            // the text or the view model.
            int count = ((TextBox)sender).SelectionLength;    // 選択範囲の文字数
            int s = ((TextBox)sender).SelectionStart;        // 選択範囲の入力開始位置
        }

        /// <summary>
        /// [OK]ボタンクリック処理
        /// </summary>
        private void PTPWindowOKButton_Click(object sender, RoutedEventArgs e)
        {
            // The view model is told first and the window closes after, so OK_Click still runs
            // while the window is open. A failed write keeps it open with the entered settings.
            if (WindowViewModel.OK_Click())
            {
                Close();
            }
        }

        /// <summary>
        /// [Cancel]ボタンクリック処理
        /// </summary>
        private void PTPWindowCancelButton_Click(object sender, RoutedEventArgs e)
        {
            WindowViewModel.Cancel_Click();
            Close();
        }

        /// <summary>
        /// Both the PasswordBox and WiFiPTP_TextBox raise this, so edits in either box reach
        /// Password, and through it the OK button state.
        /// </summary>
        private void WiFiPTP_PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (WindowViewModel.IsViewPassword)
            {
                WindowViewModel.Password = ((TextBox)FindName("WiFiPTP_TextBox")).Text;
            }
            else
            {
                WindowViewModel.Password = ((PasswordBox)FindName("WiFiPTP_PasswordBox")).Password;
            }
        }

        /// <summary>
        /// IsViewPassword is bound to this check box, so by the time Click fires it already holds
        /// the new state and the copy goes from the box that was shown to the one now in use.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (WindowViewModel.IsViewPassword)
            {
                ((TextBox)FindName("WiFiPTP_TextBox")).Text = ((PasswordBox)FindName("WiFiPTP_PasswordBox")).Password;
            }
            else
            {
                ((PasswordBox)FindName("WiFiPTP_PasswordBox")).Password = ((TextBox)FindName("WiFiPTP_TextBox")).Text;
            }
        }
    }
}
