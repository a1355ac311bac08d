/*
 * Lets the user describe a network by hand, with IP address and subnet mask fields that take only
 * digits and dots, plus a normal and an enterprise password. PasswordBox.Password cannot be
 * data-bound, so each password is synced both ways in code. The PasswordChanged handlers push
 * typed text into the view model while the password is hidden. The PropertyChanged handlers push
 * view model changes back into the boxes. OK keeps the window open unless the view model's
 * OK_Click accepts the input.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MineRel
{
	public partial class WiFiConnectInfraOtherNetworkWindow : Window
	{
		#region Property

		public WiFiConnectInfraOtherNetworkWindowViewModel ViewModel { get; set; }
		/// <summary>
		/// The list window closes itself only when this is OK.
		/// </summary>
		public MessageBoxResult Result { get; private set; }

		#endregion

		public WiFiConnectInfraOtherNetworkWindow(WiFiConnectInfraOtherNetworkWindowViewModel viewModel)
		{
			ViewModel = viewModel;

			InitializeComponent();

			this.DataContext = viewModel;

            (this.FindName("OtherNetworkInputPW") as PasswordBox).Password = ViewModel.Password;

			// Both handlers receive every property change of the view model and filter by property
			// name.
			ViewModel.PropertyChanged += OnChanged_Password;
			ViewModel.PropertyChanged += OnChanged_EnterprisePassword;
		}

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

		private void OtherNetworkIPAddressInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Typing '7' or '.' matches and passes through; typing 'a' does not, so Handled is set
			// and the character never reaches the box.
			e.Handled = !new Regex("[0-9.]").IsMatch(e.Text);
		}

		private void OtherNetworkSubnetMaskInput_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Same digit-and-dot filter as the IP address field.
			e.Handled = !new Regex("[0-9.]").IsMatch(e.Text);
		}

		private void OtherNetworkOK_Click(object sender, RoutedEventArgs e)
		{
			// The view model applies the settings before Result is set to OK and the window
			// closes. Settings it cannot apply keep the window open.
			if (!ViewModel.OK_Click())
			{
				return;
			}

			Result = MessageBoxResult.OK;
			Close();
		}

		private void OtherNetworkCancel_Click(object sender, RoutedEventArgs e)
		{
			// Cancel is recorded before closing; the list window treats it like any result other
			// than OK and stays open.
			Result = MessageBoxResult.Cancel;
			Close();
		}

        private void OtherNetworkInputPW_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // While the password is shown, changes arrive from the view model through
            // OnChanged_Password, and this guard keeps that update from being written back again.
            if (!ViewModel.IsShowPassword)
            {
                ViewModel.Password = (this.FindName("OtherNetworkInputPW") as PasswordBox).Password;
            }
        }

        private void OtherNetworkEnterpriseInputPW_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsShowPassword)
            {
                // Same guard as the normal password: only a hidden password is taken from the
                // PasswordBox.
                ViewModel.OtherNetworkEnterpriseInputPassword = (this.FindName("OtherNetworkEnterpriseInputPW") as PasswordBox).Password;
            }
        }

		/// <summary>
		/// Viewmodel의 Passwrod 변경시
        /// OtherNetworkInputPW.Password 해당 PasswordBox의 Password와 연결되도록 한다.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		void OnChanged_Password(object s, PropertyChangedEventArgs e)
		{
            // Comparing first ends the loop. Setting Password raises PasswordChanged, which writes
            // the same value to the view model. If that raises PropertyChanged again, the box
            // already matches and nothing is set.
            if (e.PropertyName.Equals("Password") && (this.FindName("OtherNetworkInputPW") as PasswordBox).Password != ViewModel.Password)
			{
				(this.FindName("OtherNetworkInputPW") as PasswordBox).Password = ViewModel.Password;
			}
		}

		/// <summary>
		/// Viewmodel의 OtherNetworkEnterpriseInputPassword 변경시
		/// OtherNetworkEnterpriseInputPW.Password 해당 PasswordBox의 Password와 연결되도록 한다.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="e"></param>
		void OnChanged_EnterprisePassword(object s, PropertyChangedEventArgs e)
		{
			// The same comparison ends the loop for the enterprise password box.
			if (e.PropertyName.Equals("OtherNetworkEnterpriseInputPassword") && (this.FindName("OtherNetworkEnterpriseInputPW") as PasswordBox).Password != ViewModel.OtherNetworkEnterpriseInputPassword)
			{
                (this.FindName("OtherNetworkEnterpriseInputPW") as PasswordBox).Password = ViewModel.OtherNetworkEnterpriseInputPassword;
			}
		}
	}
}
