/*
 * Exposes one byte at a fixed offset through an E2PROMManager. Value reads and writes through Read
 * and Write, and OrigValue reads through BackupRead. IsChange compares the two, Reset copies
 * OrigValue into Value, and WriteBack asks the manager to store this single byte.
 */
using System;

namespace MineRel
{
    /// <summary>
    /// E2PROM Unit Byte
    /// </summary>
    public class E2PROMUnitByte
    {
        /// <summary>
        /// E2PROM Offset
        /// </summary>
        private uint offset;

        private E2PROMManager E2PROMManager { get; set; }

        public byte Value
        {
            get
            {
                byte ret = 0x00;
                E2PROMManager.Read(offset, ref ret);
                return ret;
            }
            set
            {
                E2PROMManager.Write(offset, value);
            }
        }

        public byte OrigValue
        {
            get
            {
                byte ret = 0x00;
                E2PROMManager.BackupRead(offset, ref ret);
                return ret;
            }
        }

        public bool IsChange()
        {
            // Each side is fetched anew from the manager on every call, so nothing is cached in
            // this object.
            return Value != OrigValue;
        }

        public void Reset()
        {
            Value = OrigValue;
        }

        public void WriteBack()
        {
            // The length 1 matches the single byte this unit covers.
            E2PROMManager.WriteBack(offset, 1);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public E2PROMUnitByte(E2PROMManager manager, uint _offset)
        {
            this.E2PROMManager = manager;
            offset = _offset;
        }
    }
}
