/*
 * Holds one detected device's serial number and connection flags, raising a property change on
 * every set. Equality compares the serial number, IsConnect and IsCommunicate, while the hash uses
 * only the serial, so equal devices hash alike.
 */
using System;

namespace MineRel
{
    public class DetectedDeviceBase : ModelBase
    {
        #region
        /* Member */
        private bool _IsCommunicate { get; set; }
        private bool _IsConnect { get; set; }
        private bool _IsDetected { get; set; }
        private bool _IsMainDevice { get; set; }
        private string _SerialNo { get; set; } = "";

        #endregion

        #region
        /* Properties */

        public bool IsCommunicate { get { return _IsCommunicate; } set { _IsCommunicate = value; OnPropertyChanged("IsCommunicate"); } }
        public bool IsConnect { get { return _IsConnect; } set { _IsConnect = value; OnPropertyChanged("IsConnect"); } }

        public String SerialNo { get { return _SerialNo; } set { _SerialNo = value; OnPropertyChanged("SerialNo"); } }

        #endregion
        #region
        /* contructors */
        public DetectedDeviceBase(string serialNo) 
            :base()
        {
            // Assignments go through the properties, so listeners get change notifications even
            // for the initial values.
            this.SerialNo = serialNo;
            this.IsConnect = false;
        }

        #endregion

        public bool IsDetected { get { return _IsDetected; } set { _IsDetected = value; OnPropertyChanged("IsDetected"); } }
        public bool IsMainDevice
        {
            get { return _IsMainDevice; }
            set { _IsMainDevice = value; OnPropertyChanged("IsMainDevice"); }
        }


        /// <summary>
        /// IsDetected and IsMainDevice are not compared, so two instances differing only in those
        /// flags are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            DetectedDeviceBase _obj = (DetectedDeviceBase)obj;
            if (!this.SerialNo.Equals(_obj.SerialNo))
            {
                return false;
            }
            if (this.IsConnect != _obj.IsConnect)
            {
                return false;
            }
            if (this.IsCommunicate != _obj.IsCommunicate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashing the serial alone agrees with Equals, since equal instances must share the serial
        /// number.
        /// </summary>
        public override int GetHashCode()
        {
            return SerialNo.GetHashCode();
        }
    }
}
