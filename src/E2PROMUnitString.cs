/*
 * Exposes a text field of fixed byte size at an offset of an E2PROMManager. Value and OrigValue
 * start from an empty string and let the manager's Read or BackupRead fill it by reference.
 * IsChange compares them with ordinal string equality. Reset always writes OrigValue back into
 * Value, while WriteBack sends the full size bytes only when the two differ.
 */
using System;

namespace MineRel
{
    /// <summary>
    /// E2PROM Unit String
    /// </summary>
    public class E2PROMUnitString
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

        public string Value
        {
            get
            {
                string ret = "";
                E2PROMManager.Read(offset, size, ref ret);
                return ret;
            }
            set
            {
                // The field size is passed along with the string, so the manager receives the
                // field width and not the string's length.
                E2PROMManager.Write(offset, size, value);
            }
        }

        public string OrigValue
        {
            get
            {
                string ret = "";
                E2PROMManager.BackupRead(offset, size, ref ret);
                return ret;
            }
        }

        public bool IsChange()
        {
            // String.Equals is ordinal and case-sensitive, so any difference in letter case counts
            // as a change.
            return !Value.Equals(OrigValue);
        }

        public void Reset()
        {
            Value = OrigValue;
        }

        public void WriteBack()
        {
            if(IsChange())
            {
                E2PROMManager.WriteBack(offset, size);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public E2PROMUnitString(E2PROMManager manager, uint _offset, uint _size)
        {
            this.E2PROMManager = manager;
            offset = _offset;
            size = _size;
        }
    }
}
