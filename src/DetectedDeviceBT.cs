using System.Management;
namespace MineRel
{
    class DetectedDeviceBT : DetectedDeviceBase
    {
        /// <summary>
        /// Starts empty so the model constructor, which assigns no port, leaves COMport a
        /// non-null value.
        /// </summary>
        private string _COMport = "";
        public DetectedDeviceBT(string dbname, string port)
            : base(dbname)
        {
            COMport = port;
        }

        public DetectedDeviceBT(string dbname)
            : base(dbname)
        {
            COMport = "";
        }

        public DetectedDeviceBT(ALVERO010Model model)
            : base(model.ALVERO010Serial)
        {
            ColorInformation c = model.DeviceColor;
            Color = new byte[3] { c.R, c.G, c.B };
        }


        public string COMport
        {
            set { _COMport = value; OnPropertyChanged("COMport"); }
            get { return _COMport; }
        }

        public byte[] Color
        {
            set;
            get;
        }

        #region override 
        /// <summary>
        /// Uses only the serial number, as Equals ignores the port.
        /// </summary>
        public override int GetHashCode()
        {
            return (SerialNo.GetHashCode());
        }
        #endregion
    }
}
