/*
 * Gives byte-addressed access to the device's EEPROM image through a fixed list of page objects.
 * Every Read, BackupRead, Write and WriteBack finds the single page whose range holds the whole
 * request and hands the work to it. Typed overloads turn bytes, integers and ASCII strings into
 * byte buffers and back, using BitConverter's host byte order. All pages share the connection held
 * here, and Reconnect replaces it on each of them. Flush and IsDirty loop over every page, and the
 * maintenance methods at the end rewrite fields through Write and then call Flush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MineRel
{
    public class E2PROMManager
    {
        /// <summary>
        /// Pages are listed in ascending offset order and do not overlap, so FindPage finds at most
        /// one page that holds a given range.
        /// </summary>
        private List<E2PROMPage> Pages;
        private ALVEROConnectManager ConnectManager { get; set; }

        //*************************************************************
        //
        // Public Methods
        //
        //*************************************************************
        public E2PROMManager(ALVEROConnectManager connectManager)
        {
            ConnectManager = connectManager;

            // The program area 256..511 is split into ten pages that follow field groups: (256, 8)
            // holds the 2ND version and start, and (448, 4) holds the Wi-Fi version alone. Ranges
            // 128..255, 512..767 and 3072..3327 belong to no page, so any access there throws. The
            // last page ends at 3840 + 256 = 4096.
            Pages = new List<E2PROMPage>
            {
               new E2PROMPage(0,    128, 128,  true,  ConnectManager),
               new E2PROMPage(256,  8,   512,  false, ConnectManager),
               new E2PROMPage(264,  8,   520,  true,  ConnectManager),
               new E2PROMPage(272,  48,  528,  true,  ConnectManager),
               new E2PROMPage(320,  8,   576,  false, ConnectManager),
               new E2PROMPage(328,  8,   584,  true,  ConnectManager),
               new E2PROMPage(336,  112, 592,  true,  ConnectManager),
               new E2PROMPage(448,  4,   704,  false, ConnectManager),
               new E2PROMPage(452,  12,  708,  true,  ConnectManager),
               new E2PROMPage(464,  48,  720,  true,  ConnectManager),
               new E2PROMPage(768,  256, 4095, false, ConnectManager),
               new E2PROMPage(1024, 64,  4095, false, ConnectManager),
               new E2PROMPage(1088, 64,  4095, false, ConnectManager),
               new E2PROMPage(1152, 64,  4095, false, ConnectManager),
               new E2PROMPage(1216, 64,  4095, false, ConnectManager),
               new E2PROMPage(1280, 64,  4095, false, ConnectManager),
               new E2PROMPage(1344, 64,  4095, true,  ConnectManager),
               new E2PROMPage(1408, 128, 4095, true,  ConnectManager),
               new E2PROMPage(1536, 256, 4095, false, ConnectManager),
               new E2PROMPage(1792, 16,  4095, false, ConnectManager),
               new E2PROMPage(1808, 240, 4095, true,  ConnectManager),
               new E2PROMPage(2048, 256, 4095, true,  ConnectManager),
               new E2PROMPage(2304, 256, 4095, false, ConnectManager),
               new E2PROMPage(2560, 512, 4095, true,  ConnectManager),
               new E2PROMPage(3328, 256, 4095, true,  ConnectManager),
               new E2PROMPage(3584, 256, 4095, false, ConnectManager),
               new E2PROMPage(3840, 256, 4095, true,  ConnectManager),
            };
        }

        /// <summary>
        /// Swaps in a new connection, for this manager and every page, and checks it reaches the
        /// same unit by comparing the cached serial with a fresh read from the device. It returns
        /// false on mismatch, but the new connection stays in place either way.
        /// </summary>
        public bool Reconnect(ALVEROConnectManager connectManager)
        {
            try
            {
                byte[] serialOrg = new byte[E2PROMConstants.PRODUCT_SERIAL_SIZE];
                byte[] serialRead = new byte[E2PROMConstants.PRODUCT_SERIAL_SIZE];
                ConnectManager = connectManager;
                foreach (E2PROMPage page in Pages)
                {
                    page.Manager = connectManager;
                }
                // Both buffers are 16 bytes. The first read goes through the page object that
                // covers bytes 16..31, and the second goes straight to the connection's
                // DVIE2PROMRead.
                Read(E2PROMConstants.PRODUCT_SERIAL_OFFSET, E2PROMConstants.PRODUCT_SERIAL_SIZE, serialOrg);
                connectManager.DVIE2PROMRead(E2PROMConstants.PRODUCT_SERIAL_OFFSET, E2PROMConstants.PRODUCT_SERIAL_SIZE, serialRead);
                if (serialOrg.SequenceEqual(serialRead))
                    return true;
                else
                    return false;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void Read(UInt32 offset, UInt32 size, byte[] buffer)
        {
            // A range that crosses a page boundary throws IndexOutOfRangeException. For example,
            // offset 500 with size 16 ends at 516, past the page 464..511.
            FindPage(offset, size).Read(offset, size, buffer);
        }

        public void Read(UInt32 offset, ref byte data)
        {
            byte[] buffer = new byte[1];

            Read(offset, 1, buffer);

            data = buffer[0];
        }

        public void Read(UInt32 offset, ref UInt16 data)
        {
            byte[] buffer = new byte[2];

            Read(offset, 2, buffer);

            // Host byte order: on little-endian hosts the bytes 34 12 give 0x1234.
            data = BitConverter.ToUInt16(buffer, 0);
        }

        public void Read(UInt32 offset, ref UInt32 data)
        {
            byte[] buffer = new byte[4];

            Read(offset, 4, buffer);

            data = BitConverter.ToUInt32(buffer, 0);
        }

        public void Read(UInt32 offset, UInt32 size, ref string data)
        {
            byte[] buffer = new byte[size];
            
            Read(offset, size, buffer);

            // Erased 0xFF bytes are set to zero first, so an erased field reads as an empty
            // string; for example, 41 42 FF FF gives "AB".
            for (int i = 0; i < size; i++)
            {
                if (buffer[i] == 255)   // FF -> 00
                {
                    buffer[i] = 0;
                }
            }
            string tmpString = Encoding.ASCII.GetString(buffer);
            // Text stops at the first NUL: 41 00 42 gives "A". With no NUL, the string has size
            // characters, and ASCII decoding turns bytes above 0x7F into '?'.
            int     byteIndex = tmpString.IndexOf('\0');
            if (byteIndex >= 0)
            {
                data = tmpString.Substring(0, byteIndex);
            }
            else
            {
                data = tmpString;
            }
        }

        public void BackupRead(UInt32 offset, UInt32 size, byte[] buffer)
        {
            // Same page lookup and range rule as Read, but it calls the page's BackupRead.
            FindPage(offset, size).BackupRead(offset, size, buffer);
        }

        public void BackupRead(UInt32 offset, ref byte data)
        {
            byte[] buffer = new byte[1];

            BackupRead(offset, 1, buffer);

            data = buffer[0];
        }

        public void BackupRead(UInt32 offset, ref UInt16 data)
        {
            byte[] buffer = new byte[2];

            BackupRead(offset, 2, buffer);

            data = BitConverter.ToUInt16(buffer, 0);
        }

        public void BackupRead(UInt32 offset, ref UInt32 data)
        {
            byte[] buffer = new byte[4];

            BackupRead(offset, 4, buffer);

            data = BitConverter.ToUInt32(buffer, 0);
        }

        public void BackupRead(UInt32 offset, UInt32 size, ref string data)
        {
            // The conversion to text is the same as in the string Read: 0xFF becomes zero and the
            // text is cut at the first NUL.
            byte[] buffer = new byte[size];
            
            BackupRead(offset, size, buffer);

            for (int i = 0; i < size; i++)
            {
                if (buffer[i] == 255)   // FF -> 00
                {
                    buffer[i] = 0;
                }
            }
            string tmpString = Encoding.ASCII.GetString(buffer);
            int byteIndex = tmpString.IndexOf('\0');
            if (byteIndex >= 0)
            {
                data = tmpString.Substring(0, byteIndex);
            }
            else
            {
                data = tmpString;
            }
        }

        public void Write(UInt32 offset, UInt32 size, byte[] buffer)
        {
            // Same page lookup and range rule as Read; the page's Write decides what happens to
            // the bytes.
            FindPage(offset, size).Write(offset, size, buffer);
        }

        public void Write(UInt32 offset, byte data)
        {
            byte[] buffer = new byte[1];

            buffer[0] = data;

            Write(offset, 1, buffer);
        }

        public void Write(UInt32 offset, UInt16 data)
        {
            // Produces two bytes in host order, e.g. 0x1234 gives 34 12 on little-endian hosts;
            // the UInt32 overload produces four.
            byte[] buffer = BitConverter.GetBytes(data);

            Write(offset, (UInt32)buffer.Length, buffer);
        }

        public void Write(UInt32 offset, UInt32 data)
        {
            byte[] buffer = BitConverter.GetBytes(data);

            Write(offset, (UInt32)buffer.Length, buffer);
        }

        public void Write(UInt32 offset, UInt32 size, string data)
        {
            // recode data;
            byte[] buffer = new byte[size];
            // The text is fitted to exactly size bytes: "ABC" with size 5 gives 41 42 43 00 00,
            // and text longer than size is cut off, leaving no NUL.
            byte[] encoded = Encoding.ASCII.GetBytes(data);
            for (int i = 0; i < size; i++)
            {
                if (encoded.Length > i)
                    buffer[i] = encoded[i];
                else
                    buffer[i] = 0;
            }

            Write(offset, (UInt32)buffer.Length, buffer);
        }

        public void Flush()
        {
            // Pages flush in list order, and an exception from one page stops the loop, so later
            // pages are not flushed.
            foreach (E2PROMPage page in Pages)
            {
                page.Flush();
            }
        }

        public bool IsDirty
        {
            get
            {
                foreach (E2PROMPage page in Pages)
                {
                    if (page.Dirty)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Marks each page Empty and reads it again over its whole range. The catch is outside the
        /// loop, so a failure leaves the remaining pages as they were and is not reported.
        /// </summary>
        public void Reset()
        {
            try
            {
                foreach (E2PROMPage page in Pages)
                {
                    byte[] buffer = new byte[page.Size];
                    page.Empty = true;
                    page.Read(page.Offset, page.Size, buffer);
                }
            }
            catch
            {
            }
        }

        public void WriteBack(UInt32 offset, UInt32 size)
        {
            // Delegates to the page that holds the range, under the same range rule as Read.
            FindPage(offset, size).WriteBack(offset, size);
        }

        public E2PROMUnitByte FactoryByte(UInt32 offset)
        {
            // Each factory passes this manager and the offset, plus a size for strings and byte
            // arrays, to the matching unit class.
            return new E2PROMUnitByte(this, offset);
        }

        public E2PROMUnitUInt16 FactoryUInt16(UInt32 offset)
        {
            return new E2PROMUnitUInt16(this, offset);
        }

        public E2PROMUnitUInt32 FactoryUInt32(UInt32 offset)
        {
            return new E2PROMUnitUInt32(this, offset);
        }

        public E2PROMUnitString FactoryString(UInt32 offset, UInt32 size)
        {
            return new E2PROMUnitString(this, offset, size);
        }

        public E2PROMUnitByteArray FactoryByteArray(UInt32 offset, UInt32 size)
        {
            return new E2PROMUnitByteArray(this, offset, size);
        }

        //*************************************************************
        //
        // Private Methods
        //
        //*************************************************************
        private E2PROMPage FindPage(UInt32 offset, UInt32 size)
        {
            foreach (E2PROMPage page in Pages)
            {
                // Containment test: the page must start at or before offset and end at or after
                // offset + size. Offset 16 with size 16 matches page (0, 128) because 0 <= 16 and
                // 128 >= 32.
                if (page.Offset <= offset && page.Offset + page.Size >= offset + size)
                {
                    return page;
                }
            }

            throw new IndexOutOfRangeException();
        }

        public byte[] GetAllData()
        {
            // The image is 4096 bytes, matching the end of the last page; bytes that no page or
            // clone page covers stay zero.
            byte[] buffer = new byte[4096];

            try
            {
                foreach (E2PROMPage page in Pages)
                {
                    byte[] tmpBuf = new byte[page.Size];
                    page.Read(page.Offset, page.Size, tmpBuf);
                    // Each page's bytes are copied to the same offset in the image, so the image
                    // keeps EEPROM addresses.
                    Array.Copy(tmpBuf, 0, buffer, page.Offset, page.Size);

                    if(page.ClonePage != null)
                    {
                        byte[] cloneTmp = new byte[page.ClonePage.Size];
                        page.ClonePage.Read(page.ClonePage.Offset, page.ClonePage.Size, cloneTmp);
                        // The clone data is placed at the clone's own offset.
                        Array.Copy(cloneTmp, 0, buffer, page.ClonePage.Offset, page.ClonePage.Size);
                    }
                }
            }
            catch(Exception e)
            {
                // On an exception the loop stops, the error is logged at Debug level, and the
                // partly filled buffer is still returned.
                ALVEROLogManager.WriteLogDebug("EEPROMManager;  Exception occured. >> " + e.ToString());
            }

            return buffer;
        }

        public void FwVer_RewriteTo_FF()
        {
            byte[] secondVer = new byte[4];
            byte[] wifiVer = new byte[4];
            byte[] mainVer = new byte[4];

            // Each of the three version fields is handled the same way. If some but not all of its
            // bytes are 0xFF, all four are set to 0xFF and written. For example, 01 FF 02 03
            // becomes FF FF FF FF, while 01 02 03 04 and an already all-FF field are left
            // unwritten.
            Read(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, E2PROMConstants.PROGRAM_2ND_VERSION_SIZE, secondVer);
            if (secondVer[0] == 0xff || secondVer[1] == 0xff || secondVer[2] == 0xff || secondVer[3] == 0xff)
            {
                if (!(secondVer[0] == 0xff && secondVer[1] == 0xff && secondVer[2] == 0xff && secondVer[3] == 0xff))
                {
                    secondVer[0] = 0xff;
                    secondVer[1] = 0xff;
                    secondVer[2] = 0xff;
                    secondVer[3] = 0xff;
                    Write(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, E2PROMConstants.PROGRAM_2ND_VERSION_SIZE, secondVer);
                }
            }
            Read(E2PROMConstants.PROGRAM_WIFI_VERSION_OFFSET, E2PROMConstants.PROGRAM_WIFI_VERSION_SIZE, wifiVer);
            if (wifiVer[0] == 0xff || wifiVer[1] == 0xff || wifiVer[2] == 0xff || wifiVer[3] == 0xff)
            {
                if (!(wifiVer[0] == 0xff && wifiVer[1] == 0xff && wifiVer[2] == 0xff && wifiVer[3] == 0xff))
                {
                    wifiVer[0] = 0xff;
                    wifiVer[1] = 0xff;
                    wifiVer[2] = 0xff;
                    wifiVer[3] = 0xff;
                    Write(E2PROMConstants.PROGRAM_WIFI_VERSION_OFFSET, E2PROMConstants.PROGRAM_WIFI_VERSION_SIZE, wifiVer);
                }
            }
            Read(E2PROMConstants.PROGRAM_MAIN_VERSION_OFFSET, E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE, mainVer);
            if (mainVer[0] == 0xff || mainVer[1] == 0xff || mainVer[2] == 0xff || mainVer[3] == 0xff)
            {
                if (!(mainVer[0] == 0xff && mainVer[1] == 0xff && mainVer[2] == 0xff && mainVer[3] == 0xff))
                {
                    mainVer[0] = 0xff;
                    mainVer[1] = 0xff;
                    mainVer[2] = 0xff;
                    mainVer[3] = 0xff;
                    Write(E2PROMConstants.PROGRAM_MAIN_VERSION_OFFSET, E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE, mainVer);
                }
            }

            // Flush runs when any version is all 0xFF after that step, including one that was
            // already all 0xFF and so was not written in this call.
            if ((secondVer[0] == 0xff && secondVer[1] == 0xff && secondVer[2] == 0xff && secondVer[3] == 0xff) ||
                (wifiVer[0] == 0xff && wifiVer[1] == 0xff && wifiVer[2] == 0xff && wifiVer[3] == 0xff) ||
                (mainVer[0] == 0xff && mainVer[1] == 0xff && mainVer[2] == 0xff && mainVer[3] == 0xff))
            {
                Flush();
            }
        }

        /// <summary>
        /// Unconditionally sets the four 2ND version bytes (256..259) to 0xFF and flushes straight
        /// away.
        /// </summary>
        public void EEPROM_2ndBoot_Ver_RewriteTo_FF()
        {
            byte[] secondVer = new byte[4];

            Read(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, E2PROMConstants.PROGRAM_2ND_VERSION_SIZE, secondVer);

            secondVer[0] = 0xff;
            secondVer[1] = 0xff;
            secondVer[2] = 0xff;
            secondVer[3] = 0xff;

            Write(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, E2PROMConstants.PROGRAM_2ND_VERSION_SIZE, secondVer);

            Flush();

            return;
        }

        /// <summary>
        /// Unconditionally sets the four 2ND start bytes (260..263) to 0xFF and flushes straight
        /// away.
        /// </summary>
        public void EEPROM_2ndBoot_Address_RewriteTo_FF()
        {
            byte[] secondStart = new byte[4];

            Read(E2PROMConstants.PROGRAM_2ND_START_OFFSET, E2PROMConstants.PROGRAM_2ND_START_SIZE, secondStart);

            secondStart[0] = 0xff;
            secondStart[1] = 0xff;
            secondStart[2] = 0xff;
            secondStart[3] = 0xff;

            Write(E2PROMConstants.PROGRAM_2ND_START_OFFSET, E2PROMConstants.PROGRAM_2ND_START_SIZE, secondStart);

            Flush();

            return;
        }

        //**********************************************************
        // Internal
        //**********************************************************
        public void SSID_Rewriting()
        {
            ALVEROLogManager.WriteLogDebug("SSID_Rewriting;  start");

            string wifi_ssid = "";
            string product_serial = "";
            // Both fields are read as strings, so erased 0xFF bytes come back empty and the text
            // is cut at the first NUL before splitting.
            Read(E2PROMConstants.WIFI_P2P_SSID_OFFSET,   E2PROMConstants.WIFI_P2P_SSID_SIZE,   ref wifi_ssid);
            Read(E2PROMConstants.PRODUCT_SERIAL_OFFSET,  E2PROMConstants.PRODUCT_SERIAL_SIZE , ref product_serial);
            char[] delimiters = new char[] { '-', '_' };
            // Splitting drops empty pieces. For example, SSID "AB-12_XY-34" gives AB, 12, XY, 34,
            // and serial "S1-0099" gives S1, 0099.
            var splited1 = wifi_ssid.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            var splited2 = product_serial.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            // An erased field, or one without a hyphen or underscore, leaves the SSID as it is.
            if (splited1.Length < 2 || splited2.Length < 2)
            {
                return;
            }
            // Keeps the first two SSID pieces and the first two serial pieces, so the example
            // gives "AB-12_S1-0099". Write pads or cuts the result to 33 bytes.
            string result = splited1[0] + "-" + splited1[1] + "_" + splited2[0] + "-" + splited2[1];
            Write(E2PROMConstants.WIFI_P2P_SSID_OFFSET, E2PROMConstants.WIFI_P2P_SSID_SIZE, result);
            Flush();

            return;
        }
    }
}
