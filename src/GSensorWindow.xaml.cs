/*
 * Shows a motion-sensor test dialog bound to the given view model. The OK button only closes the
 * window, and every close path runs Window_Closing, which stops the sensor model. GetErr reads the
 * model's error flag and can still be called after the window has closed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MineRel
{
    /// <summary>
    ///  GSensorWindow.xaml
    /// </summary>
    public partial class GSensorWindow : Window
    {
        GSensorTestWindowViewModel viewModel;

        public GSensorWindow(GSensorTestWindowViewModel model)
        {
            viewModel = model;

            InitializeComponent();
            this.DataContext = model;
        }

        private void MotionSensorOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public bool GetErr()
        {
            return viewModel.GSensorModel.GetErrorFlg();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // This runs for every close, including the title-bar button, not just for OK, so the
            // sensor is always stopped.
            viewModel.GSensorModel.Stop();
        }
    }
}
