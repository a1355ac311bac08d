/*
 * Asks for the password of a scanned access point and keeps it in the view model; OK calls
 * SetInfraAuth and closes. Because PasswordBox.Password cannot be data-bound, the box is seeded
 * from the view model. After that it is kept in step both ways by the PasswordChanged handler and
 * the PropertyChanged subscription. Result tells the list window whether to close as well.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.ComponentModel;

namespace MineRel
{
    public partial class WiFiConnectInfraPasswordWindow : Window
    {
        private WiFiConnectInfraPasswordWindowViewModel ViewModel { get; set; }
        public MessageBoxResult Result { get; private set; }

        public WiFiConnectInfraPasswordWindow(WiFiConnectInfraPasswordWindowViewModel viewModel)
        {
            ViewModel = viewModel;

            InitializeComponent();

            this.DataContext = viewModel;

            (this.FindName("AccessPointAuthInputPW") as PasswordBox).Password = ViewModel.Password;

            // Receives every view model property change; OnChanged_Password acts only on Password.
            ViewModel.PropertyChanged += OnChanged_Password;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        #region event handler

        private void AccessPointAuthOK_Click(object sender, RoutedEventArgs e)
        {
            // OK is recorded and SetInfraAuth called with no check of the input here; the list
            // window closes once it sees OK.
            Result = MessageBoxResult.OK;

            //Somthing input properly
            ViewModel.SetInfraAuth();

            Close();
        }

        private void AccessPointAuthCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel is set after Close; any value other than OK leaves the list window open.
            Close();

            Result = MessageBoxResult.Cancel;
        }

        //Infra AP Auth password setting window
        private void AccessPointAuthInputPW_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Skipped while the password is shown, so updates pushed into the box by
            // OnChanged_Password are not echoed back.
            if (!ViewModel.IsShowPassword)
            {
                ViewModel.Password = (this.FindName("AccessPointAuthInputPW") as PasswordBox).Password;
            }
        }

        /// <summary>
        /// Viewmodel의 Passwrod 변경시
        /// AccessPointAuthInputPW.Password 해당 PasswordBox의 Password와 연결되도록 한다.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        void OnChanged_Password(object s, PropertyChangedEventArgs e)
        {
            // Comparing first stops the loop with PasswordChanged: once the box matches the view
            // model, nothing more is set.
            if (e.PropertyName.Equals("Password") && (this.FindName("AccessPointAuthInputPW") as PasswordBox).Password != ViewModel.Password)
            {
                (this.FindName("AccessPointAuthInputPW") as PasswordBox).Password = ViewModel.Password;
            }
        }
        #endregion
    }
}
