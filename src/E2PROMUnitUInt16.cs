/*
 * Exposes a two-byte unsigned value at a fixed offset of an E2PROMManager. Value and OrigValue
 * fetch through Read and BackupRead on every access, and IsChange compares them. Reset copies
 * OrigValue into Value, and WriteBack sends the two bytes unconditionally, even when nothing
 * changed.
 */
using System;

namespace MineRel
{
    /// <summary>
    /// E2PROM Unit UInt16
    /// </summary>
    public class E2PROMUnitUInt16
    {
        /// <summary>
        /// E2PROM Offset
        /// </summary>
        private uint offset;

        private E2PROMManager E2PROMManager { get; set; }

        public ushort Value
        {
            get
            {
                ushort ret = 0x0000;
                E2PROMManager.Read(offset, ref ret);
                return ret;
            }
            set
            {
                E2PROMManager.Write(offset, value);
            }
        }

        public ushort OrigValue
        {
            get
            {
                ushort ret = 0x0000;
                E2PROMManager.BackupRead(offset, ref ret);
                return ret;
            }
        }

        public bool IsChange()
        {
            return Value != OrigValue;
        }

        public void Reset()
        {
            Value = OrigValue;
        }

        public void WriteBack()
        {
            // The length 2 matches the size of a ushort; a different length would send
            // neighbouring bytes or only part of this value.
            E2PROMManager.WriteBack(offset, 2);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public E2PROMUnitUInt16(E2PROMManager manager, uint _offset)
        {
            this.E2PROMManager = manager;
            offset = _offset;
        }
    }
}
