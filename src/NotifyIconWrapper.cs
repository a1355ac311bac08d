/*
 * Puts a tray icon with Reboot, About and Exit menu items on screen and keeps it in step with a
 * ConnectStateModel. The model constructor builds the controls, subscribes to the model's
 * PropertyChanged and then calls the handler three times with synthetic event names, so the icon
 * and both menu states are set before any real event arrives. The handler picks an OK or NG icon
 * for the current interface and mirrors the reboot and exit flags onto the menu items.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace MineRel
{
    public class NotifyIconWrapper : System.ComponentModel.Component
    {
        #region Properties

        /// <summary>
        /// Plain field behind the property; assigning a new model here does not move the
        /// PropertyChanged subscription made in the constructor.
        /// </summary>
        private ConnectStateModel _ConnectStateModel;
        public ConnectStateModel ConnectStateModel
        {
            get
            {
                return this._ConnectStateModel;
            }
            set
            {
                _ConnectStateModel = value;
            }
        }

        #endregion


        /// <summary>
        /// Six icons loaded from the resources when the wrapper is created, one OK and one NG per
        /// interface.
        /// </summary>
        private System.Drawing.Icon UsbOkIcon = Properties.Resources.USB_OK;
        private System.Drawing.Icon UsbNgIcon = Properties.Resources.USB_NG;
        private System.Drawing.Icon WiFiOkIcon = Properties.Resources.WiFi_OK;
        private System.Drawing.Icon WiFiNgIcon = Properties.Resources.WiFi_NG;
        private System.Drawing.Icon BTOkIcon = Properties.Resources.BT_OK;
        private System.Drawing.Icon BTNgIcon = Properties.Resources.BT_NG;

        public NotifyIconWrapper(ConnectStateModel connectStateModel)
        {
            // Must run first: the handler calls below touch notifyIcon1 and the menu items that it
            // creates.
            InitializeComponent();
            this.ConnectStateModel = connectStateModel;
            this.ConnectStateModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
            // Synthetic events that replace the designer's default icon and set both menu items'
            // enabled state from the model's current values.
            this.Model_PropertyChanged(connectStateModel, new PropertyChangedEventArgs("ConnectInterface"));
            this.Model_PropertyChanged(connectStateModel, new PropertyChangedEventArgs("IsEnableReboot"));
            this.Model_PropertyChanged(connectStateModel, new PropertyChangedEventArgs("IsEnableExit"));

        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Events from any sender other than a ConnectStateModel are ignored by all three
            // branches.
            if (sender is ConnectStateModel)
            {

                // The icon is recomputed when either the interface or the connected device
                // changes, since it depends on both.
                if (e.PropertyName.Equals("ConnectInterface") ||
                    e.PropertyName.Equals("ConnectedDevice"))
                {
                    switch(this.ConnectStateModel.ConnectInterface)
                    {
                        // An OK icon needs the connected device to be of the type matching the
                        // interface and to report IsConnect; a null or mismatched device gives the
                        // NG icon of that interface.
                        case ConnectInterface.USB:
                            if (this.ConnectStateModel.ConnectedDevice is DetectedDeviceUSB)
                            {
                                if (((DetectedDeviceUSB)this.ConnectStateModel.ConnectedDevice).IsConnect)
                                {
                                    this.notifyIcon1.Icon = UsbOkIcon;
                                }
                                else
                                {
                                    this.notifyIcon1.Icon = UsbNgIcon;
                                }
                            }
                            else
                            {
                                this.notifyIcon1.Icon = UsbNgIcon;
                            }

                            break;

                        case ConnectInterface.WIFI:

                            if (this.ConnectStateModel.ConnectedDevice is DetectedDeviceWiFi)
                            {
                                if (((DetectedDeviceWiFi)this.ConnectStateModel.ConnectedDevice).IsConnect)
                                {
                                    this.notifyIcon1.Icon = WiFiOkIcon;
                                }
                                else
                                {
                                    this.notifyIcon1.Icon = WiFiNgIcon;
                                }
                            }
                            else
                            {
                                this.notifyIcon1.Icon = WiFiNgIcon;
                            }
                            break;

                        case ConnectInterface.BLUETOOTH:

                            if (this.ConnectStateModel.ConnectedDevice is DetectedDeviceBT)
                            {
                                if (((DetectedDeviceBT)this.ConnectStateModel.ConnectedDevice).IsConnect)
                                {
                                    this.notifyIcon1.Icon = BTOkIcon;
                                }
                                else
                                {
                                    this.notifyIcon1.Icon = BTNgIcon;
                                }
                            }
                            else
                            {
                                this.notifyIcon1.Icon = BTNgIcon;
                            }
                            break;

                        // Any other interface value falls back to the USB NG icon.
                        default:
                            this.notifyIcon1.Icon = UsbNgIcon;
                            break;
                    }

                }
            }


            // The menu items mirror the model's flags; each event name matches at most one of
            // these checks or the icon branch above.
            if (sender is ConnectStateModel &&
                    e.PropertyName.Equals("IsEnableReboot"))
            {
                this.toolStripMenuItem_Reboot.Enabled = this.ConnectStateModel.IsEnableReboot;
            }

            if (sender is ConnectStateModel &&
                    e.PropertyName.Equals("IsEnableExit"))
            {
                this.toolStripMenuItem_Exit.Enabled = this.ConnectStateModel.IsEnableExit;
            }
        }

        /// <summary>
        /// Designer constructor: registers with the container and builds the controls, but leaves
        /// ConnectStateModel null and subscribes to nothing, so the icon keeps its designer
        /// default.
        /// </summary>
        public NotifyIconWrapper(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Exposes the tray icon so outside code can reach it, for example to handle its events.
        /// </summary>
        public NotifyIcon NotifyIcon => notifyIcon1;


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // notifyIcon1 and contextMenuStrip1 were created with this container, so disposing it
            // disposes them as well.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>

        public ToolStripMenuItem toolStripMenuItem_About;
        /// <summary>
        /// The menu items are public fields, and no Click handlers are attached in this class.
        /// </summary>
        public ToolStripMenuItem toolStripMenuItem_Exit;
        public ToolStripMenuItem toolStripMenuItem_Reboot;
        private IContainer components;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;

        /// <summary>
        /// Menu order is Reboot, About, Exit, which differs from the field order; the tray tooltip
        /// text and initial icon are fixed here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotifyIconWrapper));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem_About = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Reboot = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "ALVERO-010 ToolBox";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem_Reboot,
            this.toolStripMenuItem_About,
            this.toolStripMenuItem_Exit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(172, 70);
            // 
            // toolStripMenuItem_About
            // 
            this.toolStripMenuItem_About.Name = "toolStripMenuItem_About";
            this.toolStripMenuItem_About.Size = new System.Drawing.Size(171, 22);
            this.toolStripMenuItem_About.Text = "About";
            // 
            // toolStripMenuItem_Reboot
            // 
            this.toolStripMenuItem_Reboot.Name = "toolStripMenuItem_Reboot";
            this.toolStripMenuItem_Reboot.Size = new System.Drawing.Size(171, 22);
            this.toolStripMenuItem_Reboot.Text = "Reboot ToolBox";
            // 
            // toolStripMenuItem_Exit
            // 
            this.toolStripMenuItem_Exit.Name = "toolStripMenuItem_Exit";
            this.toolStripMenuItem_Exit.Size = new System.Drawing.Size(171, 22);
            this.toolStripMenuItem_Exit.Text = "Exit";
            this.contextMenuStrip1.ResumeLayout(false);

        }
        #endregion
    }
}
