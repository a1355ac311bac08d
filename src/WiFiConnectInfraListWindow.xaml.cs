/*
 * Lists scanned access points and routes a chosen one to the matching credentials dialog, each
 * with a fresh view model over the list view model's shared WiFiInfraModel. The other-network
 * entry opens the manual network dialog, security modes 4, 5 and 6 open the enterprise dialog, and
 * any other mode opens the plain password dialog. Each dialog is modal and owned by this window.
 * When a dialog reports OK, this list closes too. Rescan and window closing are passed on to the
 * list view model.
 */
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using System.Management;

namespace MineRel
{
	public partial class WiFiConnectInfraListWindow : Window
	{
        /// <summary>
        /// Used to look up scan results by list position and to pass on rescan and closing.
        /// </summary>
        private WiFiConnectInfraListWindowViewModel listViewModel;

		public WiFiConnectInfraListWindow(WiFiConnectInfraListWindowViewModel viewModel)
		{
			listViewModel = viewModel;

			InitializeComponent();

			this.DataContext = viewModel;
		}

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            listViewModel.Window_Closing();
        }

        #region event handler

        //AccessPoint경 listBox에서 item이 선택 되었을 경우
        void AccessPointListSelect_Click(object sender, RoutedEventArgs e)
        {
            ListBox lbItem = this.FindName("AccessPointList") as ListBox;
            // SelectedIndex is -1 when nothing is selected, including right after the reset at the
            // end of this method, and indexing the scan results with it would throw.
            int index = lbItem.SelectedIndex;

            //ALVERO-165  AccessPoint list - scan한 후 refresh하지 않고 Item선택할 경우 프로그램 종료됨
            if (index < 0)
                return;

			// The list box position is used directly on AccessPointScanResult, so both must hold
			// the same items in the same order.
			var selectItem = listViewModel.AccessPointScanResult[index];

			// Compared by SSID against the AccessPointListOtherNetwork value, which marks the row
			// for a network entered by hand.
			if (selectItem.ScanSSID == listViewModel.AccessPointListOtherNetwork)//#7225
			{
				var otherNetWorkWindow = new WiFiConnectInfraOtherNetworkWindow(new WiFiConnectInfraOtherNetworkWindowViewModel(listViewModel.WiFiInfraModel)) { Owner = this };
				otherNetWorkWindow.ShowDialog();

				if (otherNetWorkWindow.Result == MessageBoxResult.OK)
				{
					Close();
				}
			}
			else if (selectItem.ScanSecurityMode == 5 
				|| selectItem.ScanSecurityMode == 4
				|| selectItem.ScanSecurityMode == 6)
            {
                // Modes 4, 5 and 6 go to the enterprise dialog, which also receives the mode; any
                // other mode opens the password dialog without it.
                ALVEROLogManager.WriteLogDebug("WiFiConnectInfraEnterpriseWindow;  Open >> " + selectItem.ScanSSID + ", " + selectItem.ScanCHLow + ", " + selectItem.ScanSecurityMode);

                //Open window
                WiFiConnectInfraEnterpriseWindow window = new WiFiConnectInfraEnterpriseWindow
                    (new WiFiConnectInfraEnterpriseWindowViewModel
                        (listViewModel.WiFiInfraModel, selectItem.ScanSSID, selectItem.ScanCHLow, selectItem.ScanSecurityMode));

                window.Owner = this;
                // Blocks until the dialog closes; its Result then decides whether this list closes
                // too.
                window.ShowDialog();

                if (window.Result == MessageBoxResult.OK)
                {
                    Close();
                }
            }
			else
			{
				ALVEROLogManager.WriteLogDebug("WiFiConnectInfraWindow;  Open >> " + selectItem.ScanSSID + ", " + selectItem.ScanCHLow + ", " + selectItem.ScanSecurityMode);

				//Open window
				WiFiConnectInfraPasswordWindow window 
					= new WiFiConnectInfraPasswordWindow(new WiFiConnectInfraPasswordWindowViewModel
						   (listViewModel.WiFiInfraModel, selectItem.ScanSSID, selectItem.ScanCHLow));

				window.Owner = this;
				window.ShowDialog();

				if (window.Result == MessageBoxResult.OK)
				{
					Close();
				}
			}
            //Reset selection
            lbItem.SelectedIndex = -1;
        }

        private void AccessPointListCancel_Click(object sender, RoutedEventArgs e)
        {
			// Closes the list without opening any credentials dialog.
			Close();
		}

        private void AccessPointListRescan_Click(object sender, RoutedEventArgs e)
        {
            // Only forwards; refreshing AccessPointScanResult is left to the view model.
            listViewModel.DoRescan();
        }
		#endregion
	}
}
