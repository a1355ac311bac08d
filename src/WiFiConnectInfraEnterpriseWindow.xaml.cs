/*
 * Collects an enterprise access point's sign-in ID and password for the view model, and OK then
 * calls SetInfraEnterpriseAuth and closes. The password is typed either in a covered PasswordBox
 * or in a plain TextBox, depending on the show-password checkbox. The two toggle handlers copy the
 * text between those boxes so switching loses nothing. Both values reach the view model with a NUL
 * character appended. Result tells the list window that opened this dialog whether to close as
 * well.
 */
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.ComponentModel;

namespace MineRel
{
	public partial class WiFiConnectInfraEnterpriseWindow : Window
	{
		#region Property

		/// <summary>
		/// Kept so the handlers write into the same view model that is set as DataContext.
		/// </summary>
		private WiFiConnectInfraEnterpriseWindowViewModel ViewModel { get; set; }
		/// <summary>
		/// Stays at its default None until OK or Cancel sets it; the list window only tests for OK.
		/// </summary>
		public MessageBoxResult Result { get; private set; }

		#endregion

		public WiFiConnectInfraEnterpriseWindow(WiFiConnectInfraEnterpriseWindowViewModel model)
		{
			ViewModel = model;

			InitializeComponent();

			this.DataContext = model;
			// Starts with the password covered, so the PasswordChanged handler reads the
			// PasswordBox until the box is ticked.
			CheckBox chk = this.FindName("AccessPointEnterpriseAuthPWOpen") as CheckBox;
			chk.IsChecked = false;
		}

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }


		#region event hadler

		//Enterprise AP Auth ID setting window
		public void AccessPointEnterpriseAuthInputID_IDChanged(object sender, RoutedEventArgs e)
		{
            TextBox tbId = this.FindName("AccessPointEnterpriseAuthInputID") as TextBox;
            // Rebuilt from the whole text on each call and NUL-terminated: typing "user" stores
            // "user" followed by a NUL, five characters in all.
            ViewModel.EnterpriseInputID = tbId.Text + "\x0";

		}

		//Enterprise AP Auth password setting window
		public void AccessPointEnterpriseAuthInputPW_PasswordChanged(object sender, RoutedEventArgs e)
		{
            CheckBox isShowPw = this.FindName("AccessPointEnterpriseAuthPWOpen") as CheckBox;
            
            // The checkbox picks the box the user is typing in; the hidden one is only refreshed
            // when the checkbox toggles, so reading it would give an older value.
            if (isShowPw.IsChecked == true)
            {
                TextBox tbPw = this.FindName("AccessPointEnterpriseAuthInputPWUnCovered") as TextBox;
                ViewModel.EnterpriseInputPassword = tbPw.Text + "\x0";
            }
            else
            {
                PasswordBox pbPw = this.FindName("AccessPointEnterpriseAuthInputPW") as PasswordBox;
                ViewModel.EnterpriseInputPassword = pbPw.Password + "\x0";
            }
		}

		public void AccessPointEnterpriseAuthPWOpen_Checked(object sender, RoutedEventArgs e)
		{
            TextBox tb = this.FindName("AccessPointEnterpriseAuthInputPWUnCovered") as TextBox;
            PasswordBox pb = this.FindName("AccessPointEnterpriseAuthInputPW") as PasswordBox;
			// Shows the typed password, so unchecking copies it back unchanged.
			tb.Text = pb.Password;

			tb.Visibility = Visibility.Visible;	// UnCovered TextBox
			pb.Visibility = Visibility.Hidden;	//Covered TexBox
		}

		public void AccessPointEnterpriseAuthPWOpen_Unchecked(object sender, RoutedEventArgs e)
		{
            TextBox tb = this.FindName("AccessPointEnterpriseAuthInputPWUnCovered") as TextBox;
            PasswordBox pb = this.FindName("AccessPointEnterpriseAuthInputPW") as PasswordBox;
            // Copies edits made in the visible TextBox back before the PasswordBox is shown again.
            pb.Password = tb.Text;
			pb.Visibility = Visibility.Visible;	//Covered TexBox
			tb.Visibility = Visibility.Hidden;	// UnCovered TextBox
		}


        public void AccessPointEnterpriseAuthOK_Click(object sender, RoutedEventArgs e)
		{
			// Result is set before SetInfraEnterpriseAuth and Close, so the caller reads OK once
			// ShowDialog returns.
			Result = MessageBoxResult.OK;

			//Somthing input properly
			ViewModel.SetInfraEnterpriseAuth();

			Close();
		}

        public void AccessPointEnterpriseAuthCancel_Click(object sender, RoutedEventArgs e)
		{
			Close();

			// Cancel is recorded after Close; the list window treats anything but OK as a reason
			// to stay open.
			Result = MessageBoxResult.Cancel;
		}

		#endregion
	}
}
