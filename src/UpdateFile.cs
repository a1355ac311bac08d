/*
 * Loads one firmware update .bin into memory. The constructor reads a 256-byte header and then the
 * data after it, and the first two header bytes select the type. Version, wait times and a
 * destination list are filled from fixed header offsets. Data size and addresses are decoded
 * little-endian from the header on each read. CreateUpdateFiles makes one object per loadable .bin
 * in the firmware folder and skips files that fail. Compare and UpdateFileCompare order versions
 * byte by byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace MineRel
{
    public class UpdateFile
    {
        /// <summary>
        /// 更新データのタイプ<p/>
        /// bootの場合はMiDaS.binのことを指す
        /// </summary>
        public UpdateFileType UpdateFileType { get; private set; }

        /// <summary>
        /// バージョン文字列
        /// バージョンが[FF FF FF FF]の場合は"-"とする
        /// </summary>
        public string VersionStr
        {
            get
            {
                // FF FF FF FF means no version is set. Otherwise each byte prints in decimal, so
                // 01 02 00 0A gives 1.2.0.10.
                if (Version.All(b => b == 0xff))
                {
                    return "-";
                }

                return string.Join(".", Version);
            }
        }

        public string FileName { get; private set; }

        /// <summary>
        /// Read from RegManager on each access, so CreateUpdateFiles uses the current setting.
        /// </summary>
        public static String FirmwarePath { get { return RegManager.FirmwarePath; } }

        /// <summary>
        /// 更新ファイルが持つデータのサイズ
        /// </summary>
        int _DataSize;
        public int DataSize
        {
            get
            {
                int ret = 0;

                // Computed from header bytes 8 to 11, least significant first: 00 10 00 00 gives
                // 0x1000, which is 4096. Only a nonzero result is cached; a zero size is
                // recomputed on each call.
                if (_DataSize == 0)
                {
                    ret += HeaderData[OFFSET_DATA_SIZE + 3] * 0x100_0000;
                    ret += HeaderData[OFFSET_DATA_SIZE + 2] * 0x1_0000;
                    ret += HeaderData[OFFSET_DATA_SIZE + 1] * 0x100;
                    ret += HeaderData[OFFSET_DATA_SIZE + 0];

                    _DataSize = ret;
                }
                return _DataSize;
            }
        }

        #region オフセット
        public const UInt16 FILE_TYPE_MAIN  = 0x1000;
        const UInt16 FILE_TYPE_SUB = 0x1001;
        public const UInt16 FILE_TYPE_WIFI  = 0x1002;
        const UInt16 FILE_TYPE_EMG = 0x2000;
        const UInt16 FILE_TYPE_RAM = 0x3000;
        public const UInt16 FILE_TYPE_2ND = 0x4000;

        const uint OFFSET_VERSION = 4;
        const int OFFSET_DATA_SIZE = 8;
        const int OFFSET_PROGRAM_TOP_ADDR = 12;
        const int OFFSET_PROGRAM_START_ADDR = 16;
        const int OFFSET_PROGRAM_ENCRYPTION_STR = 32;
        const int OFFSET_PROGRAM_DESTINATION_SIZE = 40;
        const int OFFSET_PROGRAM_DESTINATION_START = 44;
        /// <summary>
        /// The header fills the first 256 bytes, and the file data follows it.
        /// </summary>
        const int OFFSET_UPDATE_DATA_BLOCK = 256;
        #endregion

        public uint TopAddress
        {
            get
            {
                uint addr = 0;
                // Builds the value from byte 15 down to byte 12, so the field is little-endian:
                // bytes 00 00 01 08 at offsets 12 to 15 give 0x08010000.
                for (int i = 0; i < 4; i++)
                {
                    addr *= 0x100;
                    addr += HeaderData[OFFSET_PROGRAM_TOP_ADDR + (3 - i)];
                }

                return addr;
            }
        }

        /// <summary>
        /// Decoded the same way as TopAddress, from offsets 16 to 19.
        /// </summary>
        public uint StartAddress
        {
            get
            {
                uint addr = 0;
                for (int i = 0; i < 4; i++)
                {
                    addr *= 0x100;
                    addr += HeaderData[OFFSET_PROGRAM_START_ADDR + (3 - i)];
                }

                return addr;
            }
        }

        /// <summary>
        /// Filled from header bytes 4 to 7 by the constructor.
        /// </summary>
        public byte[] Version { get; set; } = new byte[4];

        public byte[] FileData { get; }
        public byte[] HeaderData { get; }

        public Int32 CompWait { get; set; }
        public Int32 ModeWait { get; set; }
        public List<byte[]> DestinationList { get; private set; } = new List<byte[]>();
        public Boolean IsMatchDestination { get; set; } = true;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filename"></param>
        /// <exception cref="System.IO.FileFormatException"></exception>
        public UpdateFile(String filename)
        {
            // The file is opened for reading only and is closed in finally on every path.
            FileStream fs = null;
            FileName = filename;
            try
            {
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
                HeaderData = new byte[OFFSET_UPDATE_DATA_BLOCK];
                FileData = new byte[fs.Length];

                // ヘッダデータ
                fs.Read(HeaderData, 0, OFFSET_UPDATE_DATA_BLOCK);

                // データ
                fs.Read(FileData, 0, (int)fs.Length - OFFSET_UPDATE_DATA_BLOCK);

                // The first two header bytes select the type; on a little-endian host, bytes 00 10
                // read as 0x1000, which is FIRM.
                ushort fileType = BitConverter.ToUInt16(HeaderData, 0);


                // Only the MAIN, WIFI and 2ND types are accepted; any other type throws, so no
                // object is made for it.
                switch (fileType)
                {               
                    case FILE_TYPE_MAIN:
                        UpdateFileType = UpdateFileType.FIRM;
                        CompWait = 3;
                        ModeWait = 3;
                        break;

                    case FILE_TYPE_WIFI:
                        UpdateFileType = UpdateFileType.WIFI;
                        CompWait = 40;
                        ModeWait = 3;
                        break;


                    case FILE_TYPE_2ND:
                        UpdateFileType = UpdateFileType.BOOT;
                        CompWait = 3;
                        ModeWait = 3;
                        break;

                    default:
                        throw new System.IO.FileFormatException(string.Format("Invalid update file type {0}", fileType.ToString("X4")));
                }

                // バージョンデータ
                Array.Copy(HeaderData, OFFSET_VERSION, Version, 0, Version.Length);

                // 送信先データ
                {
                    byte[] dest_count = new byte[4];
                    Array.Copy(HeaderData, OFFSET_PROGRAM_DESTINATION_SIZE, dest_count, 0, dest_count.Length);

                    // The count comes from bytes 40 to 43, and each destination is two bytes,
                    // starting at byte 44.
                    int destinationCount = BitConverter.ToInt32(dest_count, 0);

                    DestinationList = new List<byte[]>();
                    for (int i = 0; i < destinationCount; i++)
                    {
                        // Caps the list at 64 entries. Entry 63 sits at bytes 170 and 171, which
                        // keeps every read inside the 256-byte header. A zero or negative count
                        // leaves the list empty.
                        if (64 <= i) break;

                        byte[] dest = new byte[2];
                        Array.Copy(HeaderData, OFFSET_PROGRAM_DESTINATION_START + i * 2, dest, 0, dest.Length);

                        DestinationList.Add(dest);
                    }
                }
            }
            catch (System.IO.FileFormatException fex)
            {
                throw fex;
            }
            catch (Exception)
            {
                // A locked, unreadable or short file propagates too, so no partly filled object
                // is made.
                throw;
            }
            finally
            {
                if (fs != null) fs.Close();
            }
        }
        
        /// <summary>
        /// firmフォルダ内にあるBin(FIRM, WIFI, BOOT)ファイルからUpdateFileのリストを作成する。
        /// </summary>
        /// <returns></returns>
        public static List<UpdateFile> CreateUpdateFiles()
        {
            List<UpdateFile> resUpdateFileList = new List<UpdateFile>();
            try
            {
                // A missing or unreadable folder is swallowed by the outer catch and gives an
                // empty list. A bad file is skipped by the inner catch, so the rest still load.
                foreach (String f in Directory.EnumerateFiles(FirmwarePath))
                {
                    try
                    {
                        //拡張子.binのファイルのオブジェクトをresUpdateFileListに追加する
                        if (f.EndsWith(".bin"))
                        {
                            // Reached only for names ending in lowercase .bin, since the suffix
                            // test is case-sensitive.
                            UpdateFile file = new UpdateFile(f);
                            resUpdateFileList.Add(file);
                        }
                    }
                    catch
                    {
                        // 無視
                    }
                }
            }
            catch
            {
                // 無視
            }

            return resUpdateFileList;

        }

        /// <summary>
        /// byte配列とUpdateFileの比較
        /// </summary>
        /// <param name="lh"></param>
        /// <param name="rh"></param>
        /// <returns></returns>
        public static int Compare(byte[] lh, UpdateFile rh)
        {
            // バージョンを指定しない場合
            if(lh[0] == 0xff && lh[1] == 0xff && lh[2] == 0xff && lh[3] == 0xff)
            {
                // An unspecified version in lh ranks below every file, whatever that file's
                // version is.
                return -1;
            }

            // Compares the four bytes from first to last, and the first difference decides. lh 01
            // 02 00 00 against 01 03 00 00 gives -1 at the second byte. lh must hold at least four
            // bytes.
            for (int i = 0; i < 4; i++)
            {
                if (lh[i] < rh.Version[i]) return -1;
                if (lh[i] > rh.Version[i]) return 1;
            }

            return 0;
        }
    }
}
