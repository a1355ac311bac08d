using System;
using System.Collections.Generic;

namespace MineRel
{
    /// <summary>
    /// E2PROM Page
    /// </summary>
    class E2PROMPage
    {
        /// <summary>
        /// E2PROM Page Offset
        /// </summary>
        public uint Offset { get; set; }

        /// <summary>
        /// E2PROM Page Size
        /// </summary>
        public uint Size { get; set; }

        /// <summary>
        /// E2PROM Clone Page
        /// </summary>
        public E2PROMPage ClonePage { get; set; }

        /// <summary>
        /// E2PROM Cache Data
        /// </summary>
        private byte[] dataCache;

        /// <summary>
        /// E2PROM Backup Data
        /// </summary>
        private byte[] dataBackup;

        /// <summary>
        /// E2PROM Dirty Flag
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// E2PROM ReadOnly Flag
        /// </summary>
        public bool ReadOnly { get; }

        /// <summary>
        /// E2PROM Empty Flag
        /// </summary>
        public bool Empty { get; set; } = true;

        private ALVEROConnectManager _Manager;
        /// <summary>
        /// Set Connect Manager, for this page and its clone
        /// </summary>
        public ALVEROConnectManager Manager
        {
            get { return _Manager; }
            set
            {
                _Manager = value;
                if (ClonePage != null)
                {
                    ClonePage.Manager = value;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public E2PROMPage(uint offset, uint size, uint copyPage, bool readOnly, ALVEROConnectManager manager)
        {
            Offset = offset;
            Size = size;
            dataCache = new byte[size];
            dataBackup = new byte[size];
            Dirty = false;
            Empty = true;
            this.Manager = manager;
            ClonePage = null;
            ReadOnly = readOnly;

            // 0xFFF means no clone; clones are built with 0xFFF, so they never get a clone of
            // their own.
            if (copyPage != 0xFFF)
            {
                CreateClone(copyPage);
            }
        }

        /// <summary>
        /// Create E2PROM Clone
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public E2PROMPage CreateClone(uint offset)
        {
            // The clone shares this page's size, ReadOnly flag and manager.
            ClonePage = new E2PROMPage(offset, Size, 0xFFF, ReadOnly, Manager);
            return ClonePage;
        }

        /// <summary>
        /// Load E2PROM
        /// </summary>
        private void LoadE2PROM()
        {
            // The device is read only while Empty; dataBackup holds the device contents as last
            // read or written, and the cache restarts from it.
            if (Empty)
            {
                // Read E2PROM
                if (Manager.DVIE2PROMRead(Offset, Size, dataBackup) != 0)
                {
                    // Empty stays true on failure, so the next access tries the read again.
                    throw new Exception(string.Format("Fail DVIE2PROMRead({0},{1})", "0x" + Offset.ToString("x4"), Size));
                }
            }
            dataBackup.CopyTo(dataCache, 0);
            Dirty = false;
            Empty = false;
        }

        /// <summary>
        /// Read E2PROM
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="buffer"></param>
        public void Read(uint offset, uint size, byte[] buffer)
        {
            // E2PROM Empty Check
            if (Empty)
            {
                // offset to offset+size must lie inside the page: with Offset 0x100 and Size 0x40,
                // reading 4 bytes at 0x110 copies cache bytes 0x10 to 0x13.
                try
                {
                    LoadE2PROM();
                }
                catch(Exception ex)
                {
                    ALVEROLogManager.WriteLogError("EEPROMPage.Read;  Exception occured");
                    ALVEROLogManager.WriteLogError("EEPROMPage.Read;  " + ex.ToString());
                    // A failed load reaches the caller, so no zero buffer passes for device data.
                    throw;
                }
            }

            // E2PROM Offset Set
            uint relativeOffset = offset - Offset;

            // Synchronous data copy 
            Array.Copy(dataCache, relativeOffset, buffer, 0, size);
        }

        /// <summary>
        /// Read E2PROM
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="buffer"></param>
        public void BackupRead(uint offset, uint size, byte[] buffer)
        {
            // E2PROM Empty Check
            if (Empty)
            {
                // Returns the device-side copy, which OrigValue and IsChange compare against.
                try
                {
                    LoadE2PROM();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("EEPROMPage.Read;  Exception occured");
                    ALVEROLogManager.WriteLogError("EEPROMPage.Read;  " + ex.ToString());
                    throw;
                }
            }

            // E2PROM Offset Set
            uint relativeOffset = offset - Offset;

            // Synchronous data copy 
            Array.Copy(dataBackup, relativeOffset, buffer, 0, size);
        }

        /// <summary>
        /// Write E2PROM
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="buffer"></param>
        public void Write(uint offset, uint size, byte[] buffer)
        {
            // E2PROM Empty Check
            if (Empty)
            {
                try
                {
                    LoadE2PROM();
                }
                catch(Exception ex)
                {
                    ALVEROLogManager.WriteLogError("EEPROMPage.Read;  Exception occured");
                    ALVEROLogManager.WriteLogError("EEPROMPage.Read;  " + ex.ToString());
                    // A failed load reaches the caller, so the write is not taken as stored.
                    throw;
                }
            }

            // E2PROM Offset Set
            uint relativeOffset = offset - Offset;

            // Synchronous data copy 
            Array.Copy(buffer, 0, dataCache, relativeOffset, size);
            // Dirty is recomputed over the whole page, so writing the original bytes back clears
            // it.
            Dirty = false;
            for (uint i = 0; i < Size; i++)
            {
                // Compare Cache Backup
                if (dataCache[i] != dataBackup[i])
                {
                    Dirty = true;
                    break;
                }
            }

            // The clone gets the same bytes at the same relative place: page 0x200, clone 0x100,
            // write at 0x210 goes to 0x110; uint wrap-around in the subtraction still gives the
            // right address.
            try
            {
                // Clone Page Check
                if (ClonePage != null)
                {
                    // Clone Page Set
                    uint cloneOffset = ClonePage.Offset - Offset + offset;

                    // Write Clone Page
                    ClonePage.Write(cloneOffset, size, buffer);
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Flush E2PROM Cache
        /// </summary>
        public void Flush()
        {
            // Dirty Check
            if (Dirty == true)
            {
                // Read Only Flag Check
                if (ReadOnly == false)
                {
                    // Write E2PROM
                    if (Manager.DVIE2PROMWrite(Offset, Size, dataCache) != 0)
                    {
                        // The exception leaves Dirty and the cache as they are, so a later Flush
                        // can retry.
                        throw new Exception(string.Format("Fail DVIE2PROMWrite({0},{1})", Offset, Size));
                    }
                    // The clone is flushed only after this page's write succeeded; if it throws,
                    // this page stays Dirty.
                    if (ClonePage != null)
                    {
                        ClonePage.Flush();
                    }

                    // cache data set to backup
                    dataCache.CopyTo(dataBackup, 0);

                    // Flush Clear
                    Dirty = false;
                }
            }
        }

        /// <summary>
        /// Set Page Data &amp;
        /// Write E2PROM
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        public void WriteBack(uint offset, uint size)
        {
            // Read Only Flag Check
            if (ReadOnly == false)
            {
                // Get Write Data
                byte[] buffer = new byte[size];
                // Only the given range is sent, not the whole page. Its backup bytes are updated
                // once the device took them, so OrigValue then reports the new bytes.
                Array.Copy(dataCache, (offset - Offset), buffer, 0, size);

                // Write E2PROM
                if (Manager.DVIE2PROMWrite(offset, size, buffer) != 0)
                {
                    // Backup and Dirty stay as they are, so the range still counts as unsaved.
                    throw new Exception(string.Format("Fail DVIE2PROMWrite({0},{1})", offset, size));
                }

                // Write Data to Page
                Array.Copy(dataCache, (offset - Offset), dataBackup, (offset - Offset), size);

                // Flush Clear
                Dirty = false;

                // Other ranges of the page may still differ from the backup, so Dirty is rechecked
                // over the whole page.
                for (uint i = 0; i < Size; i++)
                {
                    // Compare Cache Backup
                    if (dataCache[i] != dataBackup[i])
                    {
                        Dirty = true;
                        break;
                    }
                }

                // Restoration clone page
                if (ClonePage != null)
                {
                    // Clone Page Set
                    uint cloneOffset = ClonePage.Offset - Offset + offset;

                    // Clone Page Writeback
                    ClonePage.WriteBack(cloneOffset, size);
                }
            }
        }
    }
}
