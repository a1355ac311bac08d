/*
 * Wraps a native device library behind one process-wide manager, which the rest of the program
 * gets through GetALVEROConnectManager. The manager holds a DVILibrary whose constructor binds
 * each native export to a delegate. The public methods build byte buffers or marshalled structs,
 * call the matching DVILibrary wrapper and return the raw uint status, which callers compare
 * against the DVI_* constants. Every DVILibrary wrapper except SetLocalTime holds a static
 * semaphore around its native call, so native calls run one at a time across threads and library
 * instances. The reboot helpers poll DVIGetMode once a second until the wanted mode appears.
 * Dispose disconnects, releases the library and clears the singleton, so the next request builds a
 * fresh manager.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace MineRel
{
    /// <summary>
    /// The constructor is private, so instances come only from GetALVEROConnectManager, which keeps
    /// the single live instance in a static field.
    /// </summary>
    public class ALVEROConnectManager : IDisposable
    {
        /// <summary>
        /// 再起動待機回数
        /// </summary>
        private const int REBOOT_WAIT_COUNT = 3;

        /// <summary>
        /// 再起動リトライ回数
        /// </summary>
        private const int REBOOT_RETRY_COUNT = 1;

        /// <summary>
        /// 通常
        /// </summary>
        public const uint DVI_NORMAL = 0x00000000;

        /// <summary>
        /// リトライ
        /// </summary>
        public const uint DVI_RETRY = 0xFFFFFFFF;

        /// <summary>
        /// 引数不正
        /// </summary>
        public const uint DVI_ERROR_ARG = 0x44000002;

        /// <summary>
        /// DEVICE_ID 設定済み
        /// </summary>
        public const uint DVI_ERROR_DEVICE_CONFIGURED = 0x83000004;

        /// <summary>
        /// 接続エラー
        /// </summary>
        public const uint DVI_ERROR_CONNECT = 0x42000001;

        /// <summary>
        /// 送信エラー
        /// </summary>
        public const uint DVI_ERROR_SEND = 0x42000002;

        /// <summary>
        /// 切断失敗
        /// </summary>
        public const uint DVI_ERROR_DISCONNECT = 0x42000006;

        /// <summary>
        /// 送受信タイムアウト
        /// </summary>
        public const uint DVI_ERROR_TIMEOUT = 0x42000008;

        /// <summary>
        /// 引数ポインタ(NULL)
        /// </summary>
        public const uint DVI_ERROR_ARGUMENT_NULL = 0x44000001;

        /// <summary>
        /// メモリ獲得失敗
        /// </summary>
        public const uint DVI_ERROR_OUT_OF_MEMORY = 0x44000002;

        /// <summary>
        /// One of the scan status codes that DVIWLQueryScanResult passes through from the native
        /// scan query; AccessPointScanResult matches it by value.
        /// </summary>
        public const uint DVI_ERROR_SCAN_RESULT_INVALID = 0x4102000A;

        /// <summary>
        /// 無線モジュールのエラー
        /// </summary>
        public const uint DVI_ERROR_WIRELESS_MODULE = 0x4102000B;

        /// <summary>
        /// 異なる無線モジュールの動作モード
        /// </summary>
        public const uint DVI_ERROR_INVALID_MODE = 0x4102000C;

        /// <summary>
        /// SD正常
        /// </summary>
        public const uint DVI_DSTFS_NOERROR = 0x00000000;

        /// <summary>
        /// フォーマット中
        /// </summary>
        public const uint DVI_DSTFS_FORMATTING = 0x00000003;
        
        /// <summary>
        /// SD正常 SDライトプロテクト検出
        /// </summary>
        public const uint DVI_DSTFS_NOERROR_SDWP_DETECTED = 0x00000004;
        
        /// <summary>
        /// SD挿入無し
        /// </summary>
        public const uint DVI_DSTFS_ERROR_DEVICE_NOT_FOUND = 0x00000006;
        
        /// <summary>
        /// フォーマットエラー
        /// </summary>
        public const uint DVI_DSTFS_ERROR_FORMAT = 0x00000009;

        /// <summary>
        /// 現在の DVIDSTサーバーがインストールしているPathのRegistryのPath
        /// </summary>
        public string REG_PATH { get { return  @"Software\PassThruSupport.04.04\VALDERIA CORPORATION - ALVERO-010" ; } }
        /// <summary>
        /// Same key as REG_PATH but under WOW6432Node, the registry view that 64-bit Windows gives
        /// to 32-bit programs; REG_KEY names the value read under either key.
        /// </summary>
        public string REG_PATH64 { get { return @"Software\WOW6432Node\PassThruSupport.04.04\VALDERIA CORPORATION - ALVERO-010"; } }
        
        /// <summary>
        /// 現在の DVIDSTサーバーがインストールしているPathのRegistryのKeyValue
        /// </summary>
        public string REG_KEY { get { return  "FunctionLibrary" ; } }

        /// <summary>
        /// DVIライブラリ
        /// </summary>
        DVILibrary _DviLibrary { get; set; }
        /// <summary>
        /// DVIライブラリ
        /// </summary>
        DVILibrary DviLibrary
        {
            // When the backing field is null, as it is after Dispose, each read builds a new
            // DVILibrary from RegManager.LibraryPath_0404 and returns it without storing it, so
            // the next read builds another one.
            get
            {
                if (_DviLibrary == null)
                {
                    ALVEROLogManager.WriteLogDebug("ConnectManager;  DVILibrary is null, create new Library");
                    return new DVILibrary(RegManager.LibraryPath_0404);
                }
                return _DviLibrary; 
            }
            // The constructor sets the library through this setter; Dispose bypasses it and clears
            // the backing field directly.
            set { _DviLibrary = value; }
        }


        /// <summary>
        /// True from the moment GetALVEROConnectManager stores an instance until Dispose clears the
        /// static field in its finally block.
        /// </summary>
        public static bool IsLoaded
        {
            get { return theALVEROConnectManager != null; }
        }
        /// <summary>
        /// Holds the one shared manager; Dispose sets it back to null, which is how callers are
        /// made to get a new manager.
        /// </summary>
        static ALVEROConnectManager theALVEROConnectManager = null;
        /// <summary>
        /// Starts true, so the forced release runs on the first GetALVEROConnectManager call in the
        /// process; it is set to false there and never reset.
        /// </summary>
        static bool IsFirstLoad { get; set; } = true;
        /// <summary>
        /// On the first call this creates an instance, which loads the library, then disposes it at
        /// once. Disposing disconnects the device, releases the library and nulls the static field.
        /// The null check below then builds the instance that is actually returned. Later calls
        /// return the stored instance, or a new one after any Dispose.
        /// </summary>
        public static ALVEROConnectManager GetALVEROConnectManager()
        {
            if(IsFirstLoad)
            {
                if (theALVEROConnectManager == null)
                {
                    theALVEROConnectManager = new ALVEROConnectManager();
                }

                //   ツール最初起動時に強制的にリリース
                theALVEROConnectManager.Dispose();
                // The flag is cleared after Dispose has already nulled the instance, so the forced
                // release happens only once even though the code below creates a manager again.
                IsFirstLoad = false;
            }


            // Reached on every call; right after the first-load release, or after any later
            // Dispose, the field is null and a manager with a newly loaded library is made.
            if (theALVEROConnectManager == null)
            {
                theALVEROConnectManager = new ALVEROConnectManager();
            }
            return theALVEROConnectManager;
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private ALVEROConnectManager()
        {
            ALVEROLogManager.WriteLogDebug("ConnectManager;  LoadLibrary");
            // The library is loaded eagerly, so a manager always starts with a non-null backing
            // field, and that field stays set until Dispose clears it.
            DviLibrary = new DVILibrary(RegManager.LibraryPath_0404);
        }
 
        /// <summary>
        /// Disposeメソッド
        /// </summary>
        public void Dispose()
        {
            // The finally block always clears both the library and the static instance, even when
            // Disconnect or the library Dispose throws. The next GetALVEROConnectManager call then
            // builds a new manager.
            try
            {
                // Disconnect must run before the library is released because it calls into that
                // library. It reads the DviLibrary property, so if the field is already null a
                // library is loaded just for this call.
                DVIDisconnect();
                ALVEROLogManager.WriteLogDebug("ConnectManager;  Dispose");
                // This tests the backing field rather than the property, because reading the
                // property while the field is null would load a new library only to dispose it.
                if (_DviLibrary != null)
                {
                    DviLibrary.Dispose();
                }
                else
                {
                    ALVEROLogManager.WriteLogDebug("ConnectManager.Dispose();  DVILibrary is null");
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from disconnecting or releasing are logged and swallowed, so Dispose
                // never throws to its caller.
                ALVEROLogManager.WriteLogError("ConnectManager.Dispose();  Exception occured. >> " + ex.ToString());
            }
            finally
            {
                _DviLibrary = null;
                theALVEROConnectManager = null;
            }
        }
        
        /// <summary>
        /// Passes the DeviceID enum value as the native interface id and null for the port number;
        /// the trace log in FixInterface formats that null as an empty string.
        /// </summary>
        public uint DVIFixInterface(DeviceID deviceID)
        {
            return DviLibrary.FixInterface((uint)deviceID, null);
        }
        /// <summary>
        /// Maps the raw native mode code to DviMode. The four recognised codes 0x0002, 0x0003,
        /// 0x0022 and 0x0042 equal the enum values of the same names. Any other value is logged in
        /// hex and becomes DVI_GETMODE_ERROR.
        /// </summary>
        public DviMode DVIGetMode()
        {
            uint retValue = DviLibrary.GetMode();
            switch (retValue)
            {
                case 0x0002:
                    ALVEROLogManager.WriteLogDebug("ConnectManager;  GetMode >> DRIVERECORDER");
                    return DviMode.DVI_GETMODE_DRIVERECORDER;
                case 0x0003:
                    ALVEROLogManager.WriteLogDebug("ConnectManager;  GetMode >> INTERFACE");
                    return DviMode.DVI_GETMODE_INTERFACE;
                case 0x0022:
                    ALVEROLogManager.WriteLogDebug("ConnectManager;  GetMode >> 1ST BOOT");
                    return DviMode.DVI_GETMODE_1ST_BOOT;
                case 0x0042:
                    ALVEROLogManager.WriteLogDebug("ConnectManager;  GetMode >> 2ND BOOT");
                    return DviMode.DVI_GETMODE_2ND_BOOT;
                default:
                    ALVEROLogManager.WriteLogDebug("ConnectManager;  GetMode >> " + retValue.ToString("x") + " "); 
                    return DviMode.DVI_GETMODE_ERROR;

            }
        }
        /// <summary>
        /// Returns the native status unchanged; Dispose calls this and does not look at the result.
        /// </summary>
        public uint DVIDisconnect()
        {
            ALVEROLogManager.WriteLogDebug("ConnectManager;  Disconnect");

  
            return DviLibrary.Disconnect();

        }
        /// <summary>
        /// The size goes to the native call as given, with no check here against the length of
        /// a_pbyWriteData.
        /// </summary>
        public uint DVIE2PROMWrite(uint a_dwAddress, uint a_dwWriteSize, byte[] a_pbyWriteData)
        {
            return DviLibrary.E2PROMWrite(a_dwAddress, a_dwWriteSize, a_pbyWriteData);
        }
    
        /// <summary>
        /// The native call fills a_pbyReadData in place through the [In, Out] delegate parameter,
        /// so the caller allocates the array with at least a_dwReadSize bytes.
        /// </summary>
        public uint DVIE2PROMRead(uint a_dwAddress, uint a_dwReadSize, byte[] a_pbyReadData)
        {
            return DviLibrary.E2PROMRead(a_dwAddress, a_dwReadSize, a_pbyReadData);
        }
      
        /// <summary>
        /// With wait, this polls DVIGetMode up to REBOOT_WAIT_COUNT times, one second apart. It
        /// returns the first DVI_GETMODE_INTERFACE, or otherwise the mode read on the last poll.
        /// For example, if all three polls see 0x0002, the result is DVI_GETMODE_DRIVERECORDER
        /// after about 3 s. The native reboot status is returned in neither branch.
        /// </summary>
        public DviMode DVIReboot(bool wait=false)
        {
            if (wait)
            {
                int i = 0;
                DviLibrary.Reboot();
                DviMode retVal = DviMode.DVI_GETMODE_ERROR;
                // The loop keeps retVal from the latest poll, so a device that answers with an
                // unknown code on the third poll gives DVI_GETMODE_ERROR even if an earlier poll
                // saw another mode.
                for (; i < REBOOT_WAIT_COUNT; i++)
                {
                    System.Threading.Thread.Sleep(1000);
                    retVal = DVIGetMode();
                    if (retVal == DviMode.DVI_GETMODE_INTERFACE)
                    {
                        break;
                    }
                }
                return retVal;
            }
            else
            {
                // The DVI_GETMODE_ERROR returned here is not a failure result; it is returned
                // whatever the reboot does, so callers learn the new mode only by calling
                // DVIGetMode later.
                DviLibrary.Reboot();
                return DviMode.DVI_GETMODE_ERROR;     //   再起動に時間がかかるので再起動には戻り値なし
            }
        }

        /// <summary>
        /// 第一ブート
        /// </summary>
        /// <returns></returns>
        public DviMode DVI1stBoot()
        {
            // Writes the same fixed 8-byte pattern to EEPROM addresses 0x100 and 0x200, then
            // reboots. It then polls once a second for DVI_GETMODE_1ST_BOOT and returns the last
            // mode read if that mode never appears.
            int i = 0;

            DVIE2PROMWrite(0x00000100, 8, new byte[] { 0x5A, 0xA5, 0xA5, 0x5A, 0x5A, 0xA5, 0xA5, 0x9D });
            DVIE2PROMWrite(0x00000200, 8, new byte[] { 0x5A, 0xA5, 0xA5, 0x5A, 0x5A, 0xA5, 0xA5, 0x9D });

            DviLibrary.Reboot();
            DviMode retVal = DviMode.DVI_GETMODE_ERROR;
            // REBOOT_WAIT_COUNT * 4 gives 12 polls, so this method blocks the calling thread for
            // about 12 s at most when the boot mode does not show up.
            for (; i < REBOOT_WAIT_COUNT * 4; i++)
            {
                System.Threading.Thread.Sleep(1000);
                retVal = DVIGetMode();
                if (retVal == DviMode.DVI_GETMODE_1ST_BOOT)
                {
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// 第２ブート
        /// </summary>
        /// <param name="BootVersionAndStartAddress"></param>
        /// <returns></returns>
        public DviMode DVI2ndBoot(byte[] BootVersionAndStartAddress)
        {
            // The caller's bytes are written with a fixed size of 8 to both 0x100 and 0x200, the
            // same two addresses DVI1stBoot uses. The device is then rebooted and polled up to 12
            // times for DVI_GETMODE_INTERFACE rather than a boot mode.
            int i = 0;
            DVIE2PROMWrite(0x00000100, 8, BootVersionAndStartAddress);
            DVIE2PROMWrite(0x00000200, 8, BootVersionAndStartAddress);
            DviLibrary.Reboot();
            DviMode retVal = DviMode.DVI_GETMODE_ERROR;
            for (; i < REBOOT_WAIT_COUNT * 4; i++)
            {
                System.Threading.Thread.Sleep(1000);
                retVal = DVIGetMode();
                if (retVal == DviMode.DVI_GETMODE_INTERFACE)
                {
                    break;
                }
            }
            return retVal;
        }
        /// <summary>
        /// Passes dmode straight to the native call and, like DVIReboot without wait, returns
        /// DVI_GETMODE_ERROR whatever the native status is.
        /// </summary>
        public DviMode DVIRebootEx(uint dmode)
        {
            DviLibrary.RebootEx(dmode);
            return DviMode.DVI_GETMODE_ERROR;     //   再起動に時間がかかるので再起動には戻り値なし
        }
        public uint DVIWLChangeMode(ChangeMode mode)
        {
            // The table is indexed by the ChangeMode value: MODE_SCAN (0) sends 3, MODE_INFRA (1)
            // sends 1, MODE_P2P (2) sends 2, MODE_BT (3) sends 4 and MODE_OTHER (4) sends 0. A
            // value cast from outside 0..4 throws IndexOutOfRangeException.
            byte[] modeValues = new byte[] { 3, 1, 2, 4, 0 };
            return DviLibrary.ChangeMode(modeValues[(int)mode]);
        }
        /// <summary>
        /// Appends to the caller's list instead of returning one, so items already in the list
        /// stay. When the native status is not DVI_NORMAL, nothing is added.
        /// </summary>
        public uint DVIWLQueryScanResult(List<WiFiAccessPointModel> scanResultList)
        {
            ALVEROLogManager.WriteLogDebug("WiFiAccessPointScan;  Start");
            // The delegate takes an array, so the single scan struct is wrapped in a one-element
            // array marshalled [In, Out] to get its filled fields back.
            QueryScanModel[] model = new QueryScanModel[ 1];
            // The nested arrays are sized to their SizeConst values (12 entries, 36-byte SSID,
            // 6-byte MAC). byApNum goes in as 12, and the native side can write back the number of
            // access points actually found.
            model[0].aApInfo = new DVIWL_APINFO[12];
            model[0].byApNum = 12;

            // Struct array fields default to null, so each entry's SSID and MAC buffers are
            // allocated here before the call.
            for (int i = 0; i < 12; i++)
            {
                model[0].aApInfo[i].abySsid = new byte[36];
                model[0].aApInfo[i].abyMac = new byte[6];
            }

            uint retValue = DviLibrary.QueryScanResult(model);
            if (retValue == ALVEROConnectManager.DVI_NORMAL)
            {
                // The loop reads the count returned in byApNum, so with 5 access points reported
                // only entries 0 to 4 are read.
                for (int i = 0; i < model[0].byApNum; ++i)
                {
                    DVIWL_APINFO apInfo = model[0].aApInfo[i];

                    //   SSID
                    WiFiAccessPointModel apModel = new WiFiAccessPointModel();
                    // All 36 SSID bytes are decoded as ASCII and trailing NUL characters are
                    // trimmed; for example the bytes of "ab" followed by 34 zeros give "ab".
                    apModel.Ssid = Encoding.ASCII.GetString(apInfo.abySsid).TrimEnd((char)0x00);

                    // Copies the six MAC bytes one at a time into the Mac array that the model
                    // already holds.
                    for (int j = 0; j < 6; ++j)
                    {
                        apModel.Mac[j] = apInfo.abyMac[j];
                    }
                    // Channel on the model is a collection, so the single scanned channel is added
                    // to it rather than assigned.
                    apModel.Channel.Add(apInfo.byChannel);
                    apModel.SecurityMode = apInfo.bySecurityMode;
                    apModel.RssiValue = apInfo.byRssiValue;
                    apModel.NetworkType = apInfo.byNetworkType;

                    //   Enterprise非対応ツールだとEnterpriseのAPは表示しない
                    if ((apModel.SecurityMode == 0x05 || apModel.SecurityMode == 0x04 || apModel.SecurityMode == 0x06) && (WiFiInfraModel.IsEnableEnterpriseMode == false))
                    {
                        continue;
                    }
                    scanResultList.Add(apModel);
                    ALVEROLogManager.WriteLogDebug("WiFiAccessPointScan;  Result(" + (i + 1) + "/" + model[0].byApNum + ") ssid = " + apModel.Ssid + ", channel = " + apInfo.byChannel + ", security = " + apInfo.bySecurityMode + ", rssival = " + apInfo.byRssiValue + ", networktype = " + apInfo.byNetworkType);

                }
            }

            ALVEROLogManager.WriteLogDebug("WiFiAccessPointScan;  End");

            // Returns the native status even when entries were filtered out, so DVI_NORMAL can
            // come with an empty list.
            return retValue;
        }
        /// <summary>
        /// 書き込み時はフラッシュをイレースする必要がある
        /// </summary>
        /// <param name="startAddr"></param>
        /// <param name="endAddr"></param>
        /// <returns></returns>
        public uint DVIFlashErase(uint startAddr, uint endAddr)
        {
            // Both addresses go to the native call unchanged; no range or order check is made
            // here.
            return DviLibrary.FlashErase(startAddr, endAddr);
        }
        public uint DVIDownLoadStart(uint programType, uint startAddr, byte[] version)
        {
            // Exactly the first 4 bytes of version are copied into the fixed-size field, so a
            // shorter array throws ArgumentException and any extra bytes are ignored.
            DVILibrary.DownLoadInfoModel downLoadInfoModel = new DVILibrary.DownLoadInfoModel();
            downLoadInfoModel.dwProgramType = programType;
            downLoadInfoModel.dwStartAddr = startAddr;
            downLoadInfoModel.abyVersion = new byte[4];
            Array.Copy(version, downLoadInfoModel.abyVersion, 4);
            ALVEROLogManager.WriteLogDebug(string.Format("DVI Call;  DownLoadStart : programType[{0}], startAddr[0x{1}], version[{2}]",
                    downLoadInfoModel.dwProgramType, downLoadInfoModel.dwStartAddr, BitConverter.ToString(downLoadInfoModel.abyVersion)));
            // The struct is boxed, and DownLoad marshals it into unmanaged memory because the sub
            // id is START.
            return DviLibrary.DownLoad(DVILibrary.DOWNLOAD_ID.DVI_DOWNLOAD_ID_START, downLoadInfoModel);
        }
        /// <summary>
        /// Sends one 4096-byte block starting at offset, addressed to startAddr + offset. When
        /// fewer than 4096 bytes remain, the rest of the block stays zero. For example, with a
        /// 10000-byte image and offset 8192, 1808 bytes are copied, 2288 zero bytes follow, and the
        /// address is startAddr + 8192.
        /// </summary>
        public uint DVIDownLoadSendData(uint startAddr, byte[] data, int offset)
        {
            DVILibrary.DownLoadDataModel downLoadDataModel = new DVILibrary.DownLoadDataModel();
            downLoadDataModel.dwStartAddr = (uint)(startAddr + offset);
            downLoadDataModel.byData = new byte[4096];
            // Checking the remaining length keeps Array.Copy from reading past the end of data on
            // the last block.
            if (data.Length - offset < 4096)
            {
                Array.Copy(data, offset, downLoadDataModel.byData, 0, data.Length - offset);
            }
            else
            {
                Array.Copy(data, offset, downLoadDataModel.byData, 0, 4096);
            }
            // The logged size is always 4096, the length of the buffer, not the number of bytes
            // copied from data.
            ALVEROLogManager.WriteLogDebug(string.Format("DVI Call;  DownLoadSendData : startAddr[0x{0}], size[{1}], offset[{2}]", downLoadDataModel.dwStartAddr, downLoadDataModel.byData.Length, offset));
            return DviLibrary.DownLoad(DVILibrary.DOWNLOAD_ID.DVI_DOWNLOAD_ID_SEND_FLASH_DATA, downLoadDataModel);
        }
        public uint DVIDownLoadFinish()
        {
            ALVEROLogManager.WriteLogDebug(string.Format("DVI Call;  DownLoadFinish"));   
            // FINISH carries no input struct; DownLoad passes IntPtr.Zero for it and allocates
            // nothing.
            return DviLibrary.DownLoad(DVILibrary.DOWNLOAD_ID.DVI_DOWNLOAD_ID_FINISH, IntPtr.Zero);
        }
        public uint DVIJumpToBoot()
        {
            return DviLibrary.JumpToBoot();
        }

        /// <summary>
        /// Sends the PC's current local time; DVILibrary.SetLocalTime fills the structure from one
        /// reading of the clock.
        /// </summary>
        public uint DVISetLocalTime()
        {
            return DviLibrary.SetLocalTime();
        }

        /// <summary>
        /// pdwStatus is passed by ref so the native call can write the status back into the
        /// caller's variable.
        /// </summary>
        public uint DVIGetSdCardStatus(uint dwStatusId, ref uint pdwStatus)
        {
            return DviLibrary.GetSdCardStatus(dwStatusId, ref pdwStatus);
        }

        /// <summary>
        /// ALVERO/SDファイル取得
        /// </summary>
        /// <param name="SDFileName">SDファイルパス "/" 区切り（パスワード付きSDにアクセスするには、ファイルパスの先頭に、パスワードを付加して下さい。[フォーマット]"【パスワード】-" "パスワードは最大4桁。数値。"）</param>
        /// <param name="PCFileName">PCファイルパス "\" 区切り</param>
        /// <returns>成功 / 失敗</returns>
        public bool GtsGetFile(string SDFileName, string PCFileName)
        {
            // The SD path is encoded as UTF-16 little-endian without a byte-order mark, and the PC
            // path as Shift_JIS. Each gets an appended NUL, which becomes two zero bytes in UTF-16
            // and one in Shift_JIS, so the native side receives terminated strings.
            UnicodeEncoding enc = new UnicodeEncoding(false, false);
            byte[] PCFileName_byte = Encoding.GetEncoding("Shift_JIS").GetBytes(PCFileName + "\0");
            byte[] SDFileName_byte = enc.GetBytes(SDFileName + "\0");

            // Returns true when the native status is anything other than DVI_NORMAL, so true marks
            // a failed transfer and false a successful one.
            return DviLibrary.GetFile(SDFileName_byte, PCFileName_byte) != DVI_NORMAL;
        }

        /// <summary>
        /// ALVERO/SDファイル格納
        /// </summary>
        /// <param name="PCFileName">PCファイルパス "\" 区切り</param>
        /// <param name="SDFileName">SDファイルパス "/" 区切り（パスワード付きSDにアクセスするには、ファイルパスの先頭に、パスワードを付加して下さい。[フォーマット]"【パスワード】-" "パスワードは最大4桁。数値。"）</param>
        /// <returns>成功 / 失敗</returns>
        public bool GtsPutFile(string PCFileName, string SDFileName)
        {
            // Builds the two paths with the same encodings as GtsGetFile; only the order of the
            // arguments to the native call differs.
            UnicodeEncoding enc = new UnicodeEncoding(false, false);
            byte[] PCFileName_byte = Encoding.GetEncoding("Shift_JIS").GetBytes(PCFileName + "\0");
            byte[] SDFileName_byte = enc.GetBytes(SDFileName + "\0");
            // As in GtsGetFile, true means the native status was not DVI_NORMAL.
            return DviLibrary.PutFile(PCFileName_byte, SDFileName_byte) != DVI_NORMAL;
        }

        /// <summary>
        /// Calls device control function 1 with a fixed 20-byte input and a 24-byte output buffer.
        /// rtc is filled only when it has at least 6 elements; a shorter array is left untouched
        /// while the status is still returned.
        /// </summary>
        public uint GetRTC(ref uint[] rtc)
        {
            uint result = 0;
            byte[] pbInput = new byte[20] { 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01, 0x01 };
            byte[] pbOutput = new byte[6 * 4];//   年・月・日・時・分・秒
            uint outputSize = 6 * 4;
            // The DeviceControl return value is not kept; the method returns the value the native
            // side writes into result.
            DviLibrary.DeviceControl(1, ref result, pbInput, ref pbOutput, ref outputSize);
            if (rtc.Length >= 6)
            {
                for (int i = 0; i < 6; ++i)
                {
                    // Each value is read with BitConverter in machine byte order, at offsets 0, 4,
                    // 8, 12, 16 and 20.
                    rtc[i] = BitConverter.ToUInt32(pbOutput, i * 4);
                }
            }
            return result;
        }
        /// <summary>
        /// Packs the five arguments as 32-bit values at offsets 0, 4, 8, 12 and 16 of a 20-byte
        /// input, in machine byte order, and calls device control function 3.
        /// </summary>
        public uint BuzzerTest(uint start, uint type, uint onTime, uint offTime, uint freq)
        {
            uint result = 0;
            byte[] pbInput = new byte[20];//   残り・繰り返し・ON・OFF・周波数あり
            var b1 = BitConverter.GetBytes(start);
            b1.CopyTo(pbInput, 0);

            var b2 = BitConverter.GetBytes(type);
            b2.CopyTo(pbInput, 4);

            var b3 = BitConverter.GetBytes(onTime);
            b3.CopyTo(pbInput, 8);

            var b4 = BitConverter.GetBytes(offTime);
            b4.CopyTo(pbInput, 12);

            var b5 = BitConverter.GetBytes(freq);
            b5.CopyTo(pbInput, 16);

            byte[] pbOutput = new byte[1];//   戻り値を受け取るサイズ指定が必須
            // With outputSize 0, DeviceControl allocates a zero-byte native output buffer, then
            // copies back as many bytes as the native side reports into this one-byte array.
            uint outputSize = 0;
            DviLibrary.DeviceControl(3, ref result, pbInput, ref pbOutput, ref outputSize);
            return result;
        }
        /// <summary>
        /// Puts sensitivity in the first word and 0 in the second word of a zeroed 20-byte input,
        /// then calls function 4 with an empty output buffer.
        /// </summary>
        public uint GSensorTestSTART(uint sensitivity)
        {
            uint result = 0;
            byte[] pbInput = new byte[20] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            var b1 = BitConverter.GetBytes(sensitivity);
            b1.CopyTo(pbInput, 0);
            // The literal 0 is an int, so GetBytes yields 4 bytes, matching the 4-byte slot at
            // offset 4.
            var b2 = BitConverter.GetBytes(0);
            b2.CopyTo(pbInput, 4);


            byte[] pbOutput = new byte[0];
            uint outputSize = 0;
            DviLibrary.DeviceControl(4, ref result, pbInput, ref pbOutput, ref outputSize);
            return result;
        }
        /// <summary>
        /// Calls function 5 with a 28-byte output. The first 32-bit word goes to click and the next
        /// six to sensor[0] through sensor[5], so sensor needs at least 6 elements or an
        /// IndexOutOfRangeException is thrown after the native call.
        /// </summary>
        public uint GSensorTestREAD(ref uint click, ref uint[] sensor)
        {
            uint result = 0;
            byte[] pbInput = new byte[20] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            byte[] pbOutput = new byte[28] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            uint outputSize = 28;
            DviLibrary.DeviceControl(5, ref result, pbInput, ref pbOutput, ref outputSize);
            click = BitConverter.ToUInt32(pbOutput, 0);
            sensor[0] = BitConverter.ToUInt32(pbOutput, 4);
            sensor[1] = BitConverter.ToUInt32(pbOutput, 8);
            sensor[2] = BitConverter.ToUInt32(pbOutput, 12);
            sensor[3] = BitConverter.ToUInt32(pbOutput, 16);
            sensor[4] = BitConverter.ToUInt32(pbOutput, 20);
            sensor[5] = BitConverter.ToUInt32(pbOutput, 24);
            return result;
        }
        /// <summary>
        /// Calls function 6 with a zeroed 20-byte input and an empty output buffer, and returns the
        /// value written into result.
        /// </summary>
        public uint GSensorTestSTOP()
        {
            uint result = 0;
            byte[] pbInput = new byte[20] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            byte[] pbOutput = new byte[0];
            uint outputSize = 0;
            DviLibrary.DeviceControl(6, ref result, pbInput, ref pbOutput, ref outputSize);
            return result;
        }
        /// <summary>
        /// StartSDFormat and GetSDFormatStatus both call function 2 and differ only in the first
        /// input word: 1 here and 2 in GetSDFormatStatus. Each returns the value the native side
        /// writes into result.
        /// </summary>
        public uint StartSDFormat()
        {
            uint result = 0;
            uint outputSize = 0;
            byte[] param = new byte[20];
            byte[] output = new byte[0];

            var p1 = BitConverter.GetBytes(1);
            p1.CopyTo(param, 0);
           
            DviLibrary.DeviceControl(2, ref result, param, ref output, ref outputSize);
            return result;
        }

        public uint GetSDFormatStatus()
        {
            uint result = 0;
            uint outputSize = 0;
            byte[] param = new byte[20];
            byte[] output = new byte[0];

            var p1 = BitConverter.GetBytes(2);
            p1.CopyTo(param, 0);

            DviLibrary.DeviceControl(2, ref result, param, ref output, ref outputSize);
            return result;
        }

        /// <summary>
        /// アクセスポイントスキャン結果の取得
        /// </summary>
        /// <returns>スキャン結果のリスト</returns>
        public List<WiFiAccessPointModel> AccessPointScanResult()
        {
            // Returns the list filled by DVIWLQueryScanResult. The status code is not handed to
            // the caller, so any status other than DVI_NORMAL shows up only as an empty list.
            List<WiFiAccessPointModel> ApScanResultList = new List<WiFiAccessPointModel>();

            uint Ret = DVIWLQueryScanResult(ApScanResultList);

            if (Ret != ALVEROConnectManager.DVI_NORMAL)
            {
                switch (Ret)
                {
                    case ALVEROConnectManager.DVI_ERROR_SCAN_RESULT_INVALID:
                        break;

                    case ALVEROConnectManager.DVI_ERROR_WIRELESS_MODULE:
                        break;

                    case ALVEROConnectManager.DVI_ERROR_INVALID_MODE:
                        break;

                    case ALVEROConnectManager.DVI_ERROR_CONNECT:
                        break;

                    case ALVEROConnectManager.DVI_ERROR_SEND:
                        break;

                    case ALVEROConnectManager.DVI_ERROR_DISCONNECT:
                        break;

                    case ALVEROConnectManager.DVI_ERROR_TIMEOUT:
                        break;

                    default:
                        break;
                }
            }
            return ApScanResultList;
        }

        /// <summary>
        /// J2534互換関数ライブラリ（通信I/Fライブラリ）
        /// </summary>
        internal class DVILibrary : UnmanagedLink
        {
            /// <summary>
            /// The semaphore is static, so its single permit is shared by every DVILibrary
            /// instance, including the extra ones the DviLibrary property can create. It lets only
            /// one native call run at a time across threads.
            /// </summary>
            private static System.Threading.SemaphoreSlim sem = new System.Threading.SemaphoreSlim(1, 1);
            /// <summary>
            /// Sub ids for the native download call. DownLoad marshals a struct only for START and
            /// SEND_FLASH_DATA, and sends IntPtr.Zero for the other two.
            /// </summary>
            internal enum DOWNLOAD_ID
            {
                DVI_DOWNLOAD_ID_START = 0x00000000,
                DVI_DOWNLOAD_ID_SEND_FLASH_DATA = 0x00000001,
                DVI_DOWNLOAD_ID_FINISH = 0x00000002,
                DVI_DOWNLOAD_ID_SEND_RAM_DATA = 0x00000003
            };
            /// <summary>
            /// StructureToPtr lays this out as two 32-bit words followed by the fixed 4-byte
            /// version array; DVIDownLoadStart always supplies a 4-byte array.
            /// </summary>
            public struct DownLoadInfoModel
            {
                public uint dwProgramType;
                public uint dwStartAddr;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
                public byte[] abyVersion;
            };
            /// <summary>
            /// One address word followed by a fixed 4096-byte block; DVIDownLoadSendData always
            /// supplies a 4096-byte array, so Marshal.SizeOf gives 4 + 4096 bytes.
            /// </summary>
            public struct DownLoadDataModel
            {
                public uint dwStartAddr;
                [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
                public byte[] byData;
            };
            #region //   Delegate
            /// <summary>
            /// Each private delegate type mirrors one native export. The constructor binds a field
            /// of that type through MethodGen, and the wrapper methods below call only these
            /// fields.
            /// </summary>
            private delegate uint DVIFixInterface(uint a_dwCommIfId, StringBuilder a_pchPortNo);
            private DVIFixInterface _FixInterface;
            private delegate uint DVIGetMode();
            private DVIGetMode _GetMode;
            private delegate uint DVIDisconnect();
            private DVIDisconnect _Disconnect;
            private delegate uint DVIE2PROMWrite(
                uint a_dwAddress,
                uint a_dwWriteSize,
                [In, Out] Byte[] a_pbyWriteData
            );
            private DVIE2PROMWrite _E2PROMWrite;
            private delegate uint DVIE2PROMRead(
                uint a_dwAddress,
                uint a_dwReadSize,
                [In, Out] Byte[] a_pbyReadData
            );
            private DVIE2PROMRead _E2PROMRead;
            private delegate uint DVIReboot();
            private DVIReboot _Reboot;
            private delegate uint DVIRebootEx(uint a_dwMode);
            private DVIRebootEx _RebootEx;
            private delegate uint DVIWLChangeMode(Byte a_byMode);
            private DVIWLChangeMode _ChangeMode;
            private delegate uint DVIWLQueryScanResult(
                [In, Out] QueryScanModel[] a_pScanResult
            );
            private DVIWLQueryScanResult _QueryScanResult;
            private delegate uint DVIFlashErase(
                uint a_dwStartAddr,
                uint a_dwEndAddr
            );
            private DVIFlashErase _FlashErase;
            private delegate uint DVIDownLoad(
                uint a_dwSubId,
                IntPtr a_pvInput
            );
            private DVIDownLoad _DownLoad;
            private delegate uint DVIJumpToBoot();
            private DVIJumpToBoot _JumpToBoot;
            /// <summary>
            /// Takes raw pointers and sizes because DeviceControl marshals its byte arrays by hand;
            /// resultSize is by ref so the native side can report how many output bytes it wrote.
            /// </summary>
            private delegate uint DVIDeviceControl(
                uint func_id,
                ref uint a_result,
                IntPtr pInput,
                uint in_size,
                IntPtr pOutput,
                ref uint resultSize
            );
            private DVIDeviceControl _DeviceControl;
            /// <summary>
            /// The struct is passed by reference, so the native side gets a pointer to the eight
            /// 16-bit fields.
            /// </summary>
            private delegate uint DVISetLocalTime(
                ref uint a_Result,
                ref DVI_SYSTEMTIME a_systime
            );

            private DVISetLocalTime _SetLocalTime;
            private delegate uint DVIGetSdCardStatus(uint dwStatusId, ref uint pdwStatus);
            private DVIGetSdCardStatus _GetSdCardStatus;
            /// <summary>
            /// File names travel as byte arrays that are already encoded, so no string marshalling
            /// or character set choice is involved.
            /// </summary>
            private delegate uint GtsGetFile(
              Byte[] SDFileName_byte,
              Byte[] PCFileName_byte
              );
            private GtsGetFile _GetFile;
            private delegate uint GtsPutFile(
              Byte[] PCFileName_byte,
              Byte[] SDFileName_byte
              );
            private GtsPutFile _PutFile;
            #endregion


            /// <summary>
            /// The library path goes to the UnmanagedLink base, and every delegate field is bound
            /// here, so each wrapper can be called as soon as construction finishes. Each export
            /// name must match the native file exactly.
            /// </summary>
            public DVILibrary(string dviPath) : base(dviPath)
            {
                #region //   Create Delegate
                _FixInterface = (DVIFixInterface)MethodGen(typeof(DVIFixInterface), "DVIFixInterface");
                _GetMode = (DVIGetMode)MethodGen(typeof(DVIGetMode), "DVIGetMode");
                _Disconnect = (DVIDisconnect)MethodGen(typeof(DVIDisconnect), "DVIDisconnect");
                _E2PROMWrite = (DVIE2PROMWrite)MethodGen(typeof(DVIE2PROMWrite), "DVIE2PROMWrite");
                _E2PROMRead = (DVIE2PROMRead)MethodGen(typeof(DVIE2PROMRead), "DVIE2PROMRead");
                _Reboot = (DVIReboot)MethodGen(typeof(DVIReboot), "DVIReboot");
                _RebootEx = (DVIRebootEx)MethodGen(typeof(DVIRebootEx), "DVIRebootEx");
                _ChangeMode = (DVIWLChangeMode)MethodGen(typeof(DVIWLChangeMode), "DVIWLChangeMode");
                _QueryScanResult = (DVIWLQueryScanResult)MethodGen(typeof(DVIWLQueryScanResult), "DVIWLQueryScanResult");
                _FlashErase = (DVIFlashErase)MethodGen(typeof(DVIFlashErase), "DVIFlashErase");
                _DownLoad = (DVIDownLoad)MethodGen(typeof(DVIDownLoad), "DVIDownLoad");
                // The names with a leading underscore and an @N suffix are stdcall-decorated
                // forms, where N is the byte size of the arguments. JumpToBoot has none (0), the
                // six 4-byte arguments of DeviceControl give 24 on 32-bit, and the two array
                // pointers of the file calls give 8.
                _JumpToBoot = (DVIJumpToBoot)MethodGen(typeof(DVIJumpToBoot), "_DVIJumpToBoot@0");
                _DeviceControl = (DVIDeviceControl)MethodGen(typeof(DVIDeviceControl), "_DVIDeviceContrl@24");
                _SetLocalTime = (DVISetLocalTime)MethodGen(typeof(DVISetLocalTime), "DVISetLocalTime");
                _GetSdCardStatus = (DVIGetSdCardStatus)MethodGen(typeof(DVIGetSdCardStatus), "DVIGetSdCardStatus");
                _GetFile = (GtsGetFile)MethodGen(typeof(GtsGetFile), "_GtsGetFile@8");
                _PutFile = (GtsPutFile)MethodGen(typeof(GtsPutFile), "_GtsPutFile@8");
                #endregion
            }

            /// <summary>
            /// Same pattern as every wrapper here: log the arguments, hold the semaphore only
            /// around the native call, then log the status and return it unchanged.
            /// </summary>
            public uint FixInterface(uint a_dwCommIfId, StringBuilder a_pchPortNo)
            {
                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  FixInterface Send argument : CommIfId[0x{0}], PortNo[{1}]", a_dwCommIfId.ToString("X8"), a_pchPortNo));
                sem.Wait();
                uint retValue = _FixInterface(a_dwCommIfId, a_pchPortNo);
                sem.Release();

                ALVEROLogManager.WriteLogTrace("J2534;  FixInterface return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint GetMode()
            {
                ALVEROLogManager.WriteLogTrace("J2534;  GetMode");
                sem.Wait();
                uint retValue = _GetMode();
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  GetMode return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint Disconnect()
            {
                ALVEROLogManager.WriteLogTrace("J2534;  Disconnect");
                sem.Wait();
                uint retValue = _Disconnect();
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  Disconnect return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint E2PROMWrite(uint a_dwAddress, uint a_dwWriteSize, [In, Out] Byte[] a_pbyWriteData)
            {
                ALVEROLogManager.WriteLogTrace("J2534;  E2PROMWrite Send argument : address[0x" + a_dwAddress.ToString("X8") + "], size[0x" + a_dwWriteSize.ToString("X8") + "]");
                sem.Wait();
                uint retValue = _E2PROMWrite(a_dwAddress, a_dwWriteSize, a_pbyWriteData);
                sem.Release();
                // The buffer is logged after the call because the array is marshalled [In, Out]
                // and the native side can change it.
                ALVEROLogManager.WriteLogTrace("J2534;  E2PROMWrite Receive argument binary : " + BitConverter.ToString(a_pbyWriteData));
                ALVEROLogManager.WriteLogTrace("J2534;  E2PROMWrite return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint E2PROMRead(uint a_dwAddress, uint a_dwReadSize, [In, Out] Byte[] a_pbyReadData)
            {
                ALVEROLogManager.WriteLogTrace("J2534;  E2PROMRead Send argument : address[0x" + a_dwAddress.ToString("X8") + "], size[0x" + a_dwReadSize.ToString("X8") + "]");
                sem.Wait();
                uint retValue = _E2PROMRead(a_dwAddress, a_dwReadSize, a_pbyReadData);
                sem.Release();
                // Logging after the call shows the bytes the native side put into the caller's
                // buffer.
                ALVEROLogManager.WriteLogTrace("J2534;  E2PROMRead Receive argument binary : " + BitConverter.ToString(a_pbyReadData));
                ALVEROLogManager.WriteLogTrace("J2534;  E2PROMRead return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint Reboot()
            {
                ALVEROLogManager.WriteLogTrace("J2534;  Reboot");
                sem.Wait();
                uint retValue = _Reboot();
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  Reboot return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint RebootEx(uint a_dwMode)
            {
                ALVEROLogManager.WriteLogTrace("J2534;  RebootEx Send argument : [0x" + a_dwMode.ToString("X8") + "]");
                sem.Wait();
                uint retValue = _RebootEx(a_dwMode);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  RebootEx return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint ChangeMode(Byte a_byMode)
            {
                ALVEROLogManager.WriteLogTrace("J2534;  ChangeMode Send argument : [0x" + a_byMode.ToString("X8") + "]");
                sem.Wait();
                uint retValue = _ChangeMode(a_byMode);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  ChangeMode return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint QueryScanResult(
                [In, Out] QueryScanModel[] a_pScanResult
            )
            {
                // The SSID buffers are logged both before and after the native call, each time
                // using the current byApNum, so the second loop uses the count the native side
                // returned.
                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  QueryScanResult Send argument : ApNum[{0}]", a_pScanResult[0].byApNum));

                for (int i = 0; i < a_pScanResult[0].byApNum; ++i)
                {
                    ALVEROLogManager.WriteLogTrace(string.Format("J2534;  QueryScanResult Send argument : ApInfo {0} {1}", i, BitConverter.ToString(a_pScanResult[0].aApInfo[i].abySsid)));
                }


                sem.Wait();
                uint retValue = _QueryScanResult(a_pScanResult);
                sem.Release();
                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  QueryScanResult Receive argument : ApNum[{0}]", a_pScanResult[0].byApNum));
                for (int i = 0; i < a_pScanResult[0].byApNum; ++i)
                {
                    ALVEROLogManager.WriteLogTrace(string.Format("J2534;  QueryScanResult Receive argument : ApInfo {0} {1}", i, BitConverter.ToString(a_pScanResult[0].aApInfo[i].abySsid)));
                }
                ALVEROLogManager.WriteLogTrace("J2534;  QueryScanResult return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint FlashErase(
                uint a_dwStartAddr,
                uint a_dwEndAddr
                 )
            {
                ALVEROLogManager.WriteLogTrace("J2534;  FlashErase Send argument : StartAddr[0x" + a_dwStartAddr.ToString("X8") + "], EndAddr[0x" + a_dwEndAddr.ToString("X8") + "]");

                sem.Wait();
                uint retValue = _FlashErase(a_dwStartAddr, a_dwEndAddr);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  FlashErase return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }


            public uint GetSdCardStatus(uint dwStatusId, ref uint pdwStatus)
            {
                // pdwStatus is logged before and after the call so the trace shows both the value
                // sent and the value written back.
                ALVEROLogManager.WriteLogTrace("J2534;  GetSdCardStatus Send argument : StatusId[0x" + dwStatusId.ToString("X8") + "], Status[0x" + pdwStatus.ToString("X8") + "]");

                sem.Wait();
                uint retValue = _GetSdCardStatus(dwStatusId, ref pdwStatus);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  GetSdCardStatus Receive argument : Status[0x" + pdwStatus.ToString("X8") + "]");
                ALVEROLogManager.WriteLogTrace("J2534;  GetSdCardStatus return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint GetFile(
                Byte[] SDFileName_byte,
                Byte[] PCFileName_byte)
            {
                //  logには文字列のunicodeを出力しているので実際利用するのとは違う
                ALVEROLogManager.WriteLogTrace("J2534;  GetFile Send argument binary : SDFileName " + BitConverter.ToString(SDFileName_byte) + ", PCFileName " + BitConverter.ToString(PCFileName_byte));
                sem.Wait();
                uint retValue = _GetFile(SDFileName_byte, PCFileName_byte);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  GetFile return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            public uint PutFile(Byte[] PCFileName_byte,
                Byte[] SDFileName_byte)
            {
                //  logには文字列のunicodeを出力しているので実際利用するのとは違う
                ALVEROLogManager.WriteLogTrace("J2534;  PutFile Send argument binary : PCFileName " + BitConverter.ToString(SDFileName_byte) + ", SDFileName " + BitConverter.ToString(PCFileName_byte));
                sem.Wait();
                uint retValue = _PutFile(PCFileName_byte, SDFileName_byte);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  PutFile return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            /// <summary>
            /// For START and SEND_FLASH_DATA, the boxed struct is copied into CoTaskMem sized by
            /// Marshal.SizeOf. Every other sub id sends IntPtr.Zero and allocates nothing.
            /// </summary>
            public uint DownLoad(
                DOWNLOAD_ID a_dwSubId,
                object a_pvInput
            )
            {
                IntPtr p = IntPtr.Zero;
                if (a_dwSubId == DOWNLOAD_ID.DVI_DOWNLOAD_ID_START)
                {
                    p = Marshal.AllocCoTaskMem(Marshal.SizeOf(a_pvInput));
                    Marshal.StructureToPtr((DownLoadInfoModel)a_pvInput, p, false);
                }
                else if (a_dwSubId == DOWNLOAD_ID.DVI_DOWNLOAD_ID_SEND_FLASH_DATA)
                {
                    p = Marshal.AllocCoTaskMem(Marshal.SizeOf(a_pvInput));
                    Marshal.StructureToPtr((DownLoadDataModel)a_pvInput, p, false);
                }
                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  Download Send argument : subid[0x{0:X8}], inputptr[0x{1:X8}]", (int)a_dwSubId, p));
                sem.Wait();
                uint retValue = _DownLoad((uint)a_dwSubId, p);
                sem.Release();
                // After the call the buffer is read back into a_pvInput and then freed. Memory is
                // freed only on these two branches, the same ones that allocated it.
                if (a_dwSubId == DOWNLOAD_ID.DVI_DOWNLOAD_ID_START)
                {
                    a_pvInput = (DownLoadInfoModel)Marshal.PtrToStructure(p, a_pvInput.GetType());
                    Marshal.FreeCoTaskMem(p);
                }
                else if (a_dwSubId == DOWNLOAD_ID.DVI_DOWNLOAD_ID_SEND_FLASH_DATA)
                {
                    a_pvInput = (DownLoadDataModel)Marshal.PtrToStructure(p, a_pvInput.GetType());
                    Marshal.FreeCoTaskMem(p);
                }
                // Environment.TickCount is logged so the time between successive download calls
                // can be read from the trace.
                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  Download return value : [0x{0:X8}], TickCount[{1}]", retValue, Environment.TickCount));
                return retValue;
            }
            public uint JumpToBoot()
            {
                ALVEROLogManager.WriteLogTrace("J2534;  JumpToBoot");
                sem.Wait();
                uint retValue = _JumpToBoot();
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  JumpToBoot return value : [0x" + retValue.ToString("X8") + "]");
                return retValue;
            }

            /// <summary>
            /// Copies pbInput into a new unmanaged buffer and allocates outputSize bytes for the
            /// output. After the call it copies back as many bytes as the native side reports in
            /// outputSize, so pbOutput must already be at least that long. Both buffers are freed
            /// after the copy.
            /// </summary>
            public uint DeviceControl(
                uint func_id,
                ref uint result,
                byte[] pbInput,
                ref byte[] pbOutput,
                ref uint outputSize
            )
            {
                IntPtr ptrIn = Marshal.AllocCoTaskMem(pbInput.Length);
                Marshal.Copy(pbInput, 0, ptrIn, pbInput.Length);
                IntPtr ptrOut = Marshal.AllocCoTaskMem((int)outputSize);

                ALVEROLogManager.WriteLogTrace("J2534;  DeviceControl Send argument : func_id[0x" + func_id.ToString("X8") + "]");

                sem.Wait();
                // The input size passed is always pbInput.Length, which is 20 bytes for every
                // caller in this class.
                uint retValue = _DeviceControl(func_id, ref result, ptrIn, (uint)pbInput.Length, ptrOut, ref outputSize);
                sem.Release();
                ALVEROLogManager.WriteLogTrace("J2534;  DeviceControl Receive argument : result[0x" + result.ToString("X8") + "], pInput[0x" + ptrIn.ToString("X8") + "], pbInput.Length[0x" + pbInput.Length.ToString("X8") + "], pOutput[0x" + ptrOut.ToString("X8") + "], outputSize[0x" + outputSize.ToString("X8") + "]");
                ALVEROLogManager.WriteLogTrace("J2534;  DeviceControl return value : [0x" + retValue.ToString("X8") + "]");

                // The copy uses outputSize as updated by the native call, not the size allocated;
                // for example, GetRTC allocates 24 bytes and reads back 24 when the device writes
                // all six words.
                Marshal.Copy(ptrOut, pbOutput, 0, (int)outputSize);
                Marshal.FreeCoTaskMem(ptrIn);
                Marshal.FreeCoTaskMem(ptrOut);
                return retValue;
            }
            /// <summary>
            /// This call does not take the semaphore, unlike the other native calls. All fields
            /// come from one reading of DateTime.Now.
            /// </summary>
            public uint SetLocalTime()
            {
                uint Result = 0;
                DVI_SYSTEMTIME systime;
                DateTime now = DateTime.Now;
                systime.wYear = (ushort)now.Year;
                systime.wMonth = (ushort)now.Month;
                // DayOfWeek casts Sunday to 0 through Saturday to 6, the same numbering the Win32
                // SYSTEMTIME layout uses.
                systime.wDayOfWeek = (ushort)now.DayOfWeek;
                systime.wDay = (ushort)now.Day;
                systime.wHour = (ushort)now.Hour;
                systime.wMinute = (ushort)now.Minute;
                systime.wSecond = (ushort)now.Second;
                systime.wMilliSeconds = (ushort)now.Millisecond;

                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  SetLocalTime Send argument : Result[{0}], systemTime[{1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}]",
                    Result, systime.wYear, systime.wMonth, systime.wDayOfWeek,
                    systime.wDay, systime.wHour, systime.wMinute, systime.wSecond, systime.wMilliSeconds));

                // Result is passed by ref and logged again afterwards, but the method returns only
                // the native status.
                uint retValue = _SetLocalTime(ref Result, ref systime);

                ALVEROLogManager.WriteLogTrace(string.Format("J2534;  SetLocalTime Receive argument : Result[{0}], systemTime[{1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}]",
                    Result, systime.wYear, systime.wMonth, systime.wDayOfWeek,
                    systime.wDay, systime.wHour, systime.wMinute, systime.wSecond, systime.wMilliSeconds));
                ALVEROLogManager.WriteLogTrace("J2534;  SetLocalTime return value : [0x" + retValue.ToString("X8") + "]");

                return retValue;
            }

        }
        /// <summary>
        /// Eight 16-bit fields in the order of the Win32 SYSTEMTIME structure. Sequential layout
        /// keeps that order in memory, and it is the order the native call reads through the
        /// reference.
        /// </summary>
        internal struct DVI_SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliSeconds;
        }
        /// <summary>
        /// アクセスポイント情報モデル
        /// </summary>
        public class DVIApInfo
        {
            /// <summary>
            /// SSID
            /// </summary>
            public string Ssid;
            /// <summary>
            /// チャネル
            /// </summary>
            public int Channel;
            /// <summary>
            /// Allocated with six slots at construction, one for each MAC byte.
            /// </summary>
            public int[] Mac = new int[6];
            /// <summary>
            /// セキュリティモード
            /// </summary>
            public int SecurityMode;
            /// <summary>
            /// 電波強度
            /// </summary>
            public int RssiValue;
            /// <summary>
            /// ネットワークタイプ
            /// </summary>
            public int NetworkType;


        }

        /// <summary>
        /// アクセスポイント情報
        /// </summary>
        internal struct DVIWL_APINFO
        {
            /// <summary>
            /// アクセスポイントのSSID
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
            public byte[] abySsid;
            /// <summary>
            /// アクセスポイントのMAC
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] abyMac;
            /// <summary>
            /// アクセスポイントのチャネル
            /// </summary>
            public byte byChannel;
            /// <summary>
            /// アクセスポイントのセキュリティモード
            /// </summary>
            public byte bySecurityMode;
            /// <summary>
            /// アクセスポイントの電波強度
            /// </summary>
            public byte byRssiValue;
            /// <summary>
            /// アクセスポイントのネットワークタイプ
            /// </summary>
            public byte byNetworkType;
        }

        /// <summary>
        /// スキャン情報モデル
        /// </summary>
        internal struct QueryScanModel
        {
            /// <summary>
            /// アクセスポイント情報
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public DVIWL_APINFO[] aApInfo;
            /// <summary>
            /// アクセスポイント数
            /// </summary>
            public byte byApNum;
        }

        /// <summary>
        /// ALVERO-010ID
        /// </summary>
        public enum DeviceID
        {
            /// <summary>
            /// リセット
            /// </summary>
            DVI_DEVICE_ID_RESET = 0x00000000,
            /// <summary>
            /// USB I/F
            /// </summary>
            DVI_DEVICE_ID_USB = 0x00000001,
            /// <summary>
            /// RS-232C I/F
            /// </summary>
            DVI_DEVICE_ID_SERIAL = 0x00000002,
            /// <summary>
            /// 無線LAN I/F
            /// </summary>
            DVI_DEVICE_ID_WIFI = 0x00000003,
            /// <summary>
            /// Bluetooth I/F
            /// </summary>
            DVI_DEVICE_ID_BLUETOOTH = 0x00000004
        }

        /// <summary>
        /// ALVERO-010モード
        /// </summary>
        public enum DviMode
        {
            /// <summary>
            /// 通常（ドライブレコーダ）モード
            /// </summary>
            DVI_GETMODE_DRIVERECORDER = 0x0002,
            /// <summary>
            /// インタフェースモード
            /// </summary>
            DVI_GETMODE_INTERFACE = 0x0003,
            /// <summary>
            /// 第一ブートモード
            /// </summary>
            DVI_GETMODE_1ST_BOOT = 0x0022,
            /// <summary>
            /// 第二ブートモード
            /// </summary>
            DVI_GETMODE_2ND_BOOT = 0x0042,
            /// <summary>
            /// エラー
            /// </summary>
            DVI_GETMODE_ERROR = 0xFF
        }

        /// <summary>
        /// 無線モジュール動作モード
        /// </summary>
        public enum ChangeMode
        {
            /// <summary>
            /// SCAN
            /// </summary>
            MODE_SCAN = 0,
            /// <summary>
            /// INFRA
            /// </summary>
            MODE_INFRA,
            /// <summary>
            /// P2P
            /// </summary>
            MODE_P2P,
            /// <summary>
            /// BT
            /// </summary>
            MODE_BT,
            /// <summary>
            /// OTHER
            /// </summary>
            MODE_OTHER
        }
    }
}
