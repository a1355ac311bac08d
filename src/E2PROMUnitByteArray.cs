/*
 * Exposes a fixed-length byte range of an E2PROMManager at a given offset and size. Value and
 * OrigValue each allocate a new array of size bytes, filled by the manager's Read and BackupRead.
 * IsChange compares them element by element. Reset and WriteBack act only when they differ, so an
 * unchanged range causes no manager call beyond the two reads.
 */
using System;
using System.Linq;

namespace MineRel
{
    /// <summary>
    /// E2PROM Unit Byte Array
    /// </summary>
    public class E2PROMUnitByteArray
    {
        /// <summary>
        /// E2PROM Offset
        /// </summary>
        private readonly uint offset;

        /// <summary>
        /// E2PROM Size
        /// </summary>
        private readonly uint size;

        private E2PROMManager E2PROMManager { get; set; }

        public byte[] Value
        {
            get
            {
                byte[] ret = new byte[size];
                E2PROMManager.Read(offset, size, ret);
                return ret;
            }
            set
            {
                // The byte count comes from value.Length, not from size, so the array passed in
                // decides how many bytes are written from offset.
                E2PROMManager.Write(offset, (uint)value.Length, value);
            }
        }

        public byte[] OrigValue
        {
            get
            {
                byte[] ret = new byte[size];
                E2PROMManager.BackupRead(offset, size, ret);
                return ret;
            }
        }

        public bool IsChange()
        {
            // SequenceEqual compares length and each byte in order, so arrays of different length
            // count as changed.
            return !Value.SequenceEqual<byte>(OrigValue);
        }

        public void Reset()
        {
            if(IsChange())
            {
                Value = OrigValue;
            }
        }

        public void WriteBack()
        {
            if(IsChange())
            {
                // The stored size, not a caller length, is sent, so the whole range goes out as
                // one write.
                E2PROMManager.WriteBack(offset, size);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public E2PROMUnitByteArray(E2PROMManager manager, uint _offset, uint _size)
        {
            this.E2PROMManager = manager;
            offset = _offset;
            size = _size;
        }
    }
}
