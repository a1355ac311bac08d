/*
 * Decides which of three device programs (boot, wireless module, main firmware) need updating,
 * then writes them to the connected device one after another and reports progress and status
 * through property-change notifications. The constructor fills static per-type file lists shared
 * by every instance through GetUpdateFileInfo, then RefleshUpdateFileInfo reads the installed
 * versions from EEPROM and sizes a progress budget for each stage. Start runs the stages on a
 * background task in the order Boot, WiFi, Main, and runs a later stage only when every earlier
 * attempted stage succeeded. UpdateExecute handles one file: mode switching, flash erase, block
 * transfer, the completion wait and the reboot check, counting progress steps that add up to the
 * stage budget when the stage succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MineRel
{
    /// <summary>
    /// アップデートステータスのモデルクラスです。
    /// </summary>
    public class UpdateStatusModel : ModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="e2prom">E2PROMManagerクラスのインスタンス</param>
        /// <param name="connectManager">ALVEROConnectManagerクラスのインスタンス</param>
        public UpdateStatusModel(E2PROMManager e2prom, ALVEROConnectManager connectManager, ALVERO010Model alvero010Model)
        {
            // The three collaborators are stored before anything else because GetUpdateFileInfo
            // and RefleshUpdateFileInfo both read through them.
            this.E2PROMManager = e2prom;
            this.ALVEROConnectManager = connectManager;
            this.ALVERO010Model = alvero010Model;

            // The file lists are static, so a rescan happens only on first use or when the
            // hardware destination differs from the one stored at the last scan. Short-circuit
            // evaluation means TargetDestination is compared only once the lists exist, and
            // GetUpdateFileInfo sets TargetDestination before it assigns the lists.
            // BitConverter.ToInt16 compares only the first two bytes of each destination array.
            if ((UpdateStatusModel.MainUpdateFiles == null)
                || (UpdateStatusModel.BootUpdateFiles == null)
                || (UpdateStatusModel.WiFiUpdateFiles == null)
                || (BitConverter.ToInt16(UpdateStatusModel.TargetDestination, 0) != BitConverter.ToInt16(alvero010Model.HardwareDestination, 0)))
            {
                GetUpdateFileInfo();
            }
            // Runs on every construction, even when no rescan happened, so installed versions and
            // progress budgets always reflect the current EEPROM contents.
            RefleshUpdateFileInfo();
        }

        /// <summary>
        /// 送信データサイズ
        /// </summary>
        private const int SEND_DATA_SIZE = 4096;

        /// <summary>
        /// FIRM完了待ち時間
        /// 15回はFirmの起動を見て回らないので 10 + 5
        /// </summary>
        private const int MAIN_COMP_WAIT_COUNT = 15;

        /// <summary>
        /// BOOT完了待ち時間
        /// </summary>
        private const int BOOT_COMP_WAIT_COUNT = 15;

        /// <summary>
        /// WIFI完了待ち時間
        /// </summary>
        private const int WIFI_COMP_WAIT_COUNT = 40;

        /// <summary>
        /// 1stに遷移するためのWait時間
        /// </summary>
        private const int JUMP_TO_BOOT_WAIT_COUNT = 10;
        /// <summary>
        /// Sleep interval in milliseconds, used as the unit for every poll in this class: the
        /// finish wait, the reboot wait, the jump-to-boot wait and the pause between stages.
        /// </summary>
        private const int JUMP_TO_BOOT_WAIT_TIME = 1000;

        /// <summary>
        /// デバイス接続マネージャクラスのインスタンスを保持するプロパティ
        /// </summary>
        private ALVEROConnectManager ALVEROConnectManager
        {
            get;
            set;
        }

        /// <summary>
        /// E2Promマネージャークラスのインスタンスを保持するプロパティ
        /// </summary>
        private E2PROMManager E2PROMManager
        {
            get;
            set;
        }

        /// <summary>
        /// Static, so every instance sees the same scan results. Each list holds only files whose
        /// IsMatchDestination is true, sorted with UpdateFileCompare.
        /// </summary>
        public static List<UpdateFile> MainUpdateFiles { get; private set; }
        public static List<UpdateFile> WiFiUpdateFiles { get; private set; }
        public static List<UpdateFile> BootUpdateFiles { get; private set; }
        /// <summary>
        /// The file chosen for each type is the last element of its sorted list, or null when that
        /// list is empty. A null file makes the matching IsXNeedUpdate property return false.
        /// </summary>
        public static UpdateFile MainUpdateFile { get; set; }
        public static UpdateFile BootUpdateFile { get; set; }
        public static UpdateFile WiFiUpdateFile { get; set; }
        /// <summary>
        /// Destination bytes copied from the hardware at the last scan. The constructor compares
        /// against them to decide whether the lists must be rebuilt.
        /// </summary>
        private static byte[] TargetDestination { get; set; }
        private ALVERO010Model ALVERO010Model { get; set; }

        /// <summary>
        /// アップデートステータスのプロパティ
        /// </summary>
        private UpdateStatus _UpdateStatus;

        /// <summary>
        /// アップデート実行中であるかどうかを管理するフラグ
        /// </summary>
        private bool _IsUpdating = false;

        /// <summary>
        /// アップデート実行中の場合に、現在実行中の注視の数  
        /// </summary>
        private int _UpdateNumOfRunning = 0;

        /// <summary>
        /// Bootの実行ステータス
        /// </summary>
        private UpdateExecStatus _UpdateExecStatusBoot = UpdateExecStatus.None;

        /// <summary>
        /// WiFiの実行ステータス
        /// </summary>
        private UpdateExecStatus _UpdateExecStatusWiFi = UpdateExecStatus.None;

        /// <summary>
        /// Mainの実行ステータス
        /// </summary>
        private UpdateExecStatus _UpdateExecStatusMain = UpdateExecStatus.None;

        /// <summary> Main プログレスバー用 カウンタ </summary>
        private int MainProgressCount { get; set; }

        /// <summary> Boot プログレスバー用 カウンタ </summary>
        private int BootProgressCount { get; set; }

        /// <summary> WiFi プログレスバー用 カウンタ </summary>
        private int WiFiProgressCount { get; set; }

        /// <summary>
        /// プログレスバー用カウンタ
        /// </summary>
        private int _ProgressCount = 0;
        private int ProgressCount
        {
            get
            {
                return _ProgressCount;
            }
            set
            {
                _ProgressCount = value;
                // Integer percent of the current stage's budget. Example: 5 steps of a 20-step
                // total gives 100 * 5 / 20 = 25. TotalProgressCount starts at 1, so the division
                // is defined before Start assigns a stage total. Only ProgressValue is notified,
                // because the raw count is private.
                this.ProgressValue = 100 * _ProgressCount / this.TotalProgressCount;
                OnPropertyChanged("ProgressValue");
            }
        }

        /// <summary>
        /// プログレスバー用全体値
        /// </summary>
        public int TotalProgressCount { get; private set; } = 1;


        /// <summary>
        /// アップデートステータスのプロパティ
        /// </summary>
        public UpdateStatus UpdateStatus
        {
            get
            {
                return _UpdateStatus;
            }
            set
            {
                _UpdateStatus = value;
                OnPropertyChanged("UpdateStatus");
            }
        }

        /// <summary>
        /// メインプログラムの現在のバージョンのバイト配列を保持する変数です。
        /// </summary>
        private byte[] _MainCurrentVersion { get; set; } = new byte[4];
        public string MainCurrentVersion
        {
            get
            {
                if (this._MainCurrentVersion[0] == 255
                    && this._MainCurrentVersion[1] == 255
                    && this._MainCurrentVersion[2] == 255)
                {
                    return "-";
                }
                return string.Join(".", this._MainCurrentVersion);
            }
        }

        /// <summary>
        /// ブートプログラムの現在のバージョンのバイト配列を保持する変数です。
        /// </summary>
        private byte[] _BootCurrentVersion { get; set; } = new byte[4];
        public string BootCurrentVersion
        {
            get
            {
                if (this._BootCurrentVersion[0] == 255
                    && this._BootCurrentVersion[1] == 255
                    && this._BootCurrentVersion[2] == 255)
                {
                    return "-";
                }
                return string.Join(".", this._BootCurrentVersion);
            }
        }

        /// <summary>
        /// 無線モジュールの現在のバージョンのバイト配列を保持する変数です。
        /// </summary>
        private byte[] _WiFiCurrentVersion { get; set; } = new byte[4];
        public string WiFiCurrentVersion
        {
            get
            {
                if (this._WiFiCurrentVersion[0] == 255
                    && this._WiFiCurrentVersion[1] == 255
                    && this._WiFiCurrentVersion[2] == 255)
                {
                    return "-";
                }
                return string.Join(".", this._WiFiCurrentVersion);
            }
        }

        /// <summary>
        /// Mainプログラムをアップデートする必要があるかどうかを判定する読み取りプロパティです。
        /// </summary>
        public bool IsMainNeedUpdate
        {
            get
            {
                // Checks run in this order: no selected file gives false; IsEnableForceUpdate
                // gives true; factory-state firmware skips the version comparison; otherwise the
                // result of UpdateFile.Compare must be negative. On integrated hardware each path
                // that is not forced also needs the file's first version byte above 0x01.
                if (UpdateStatusModel.MainUpdateFile != null)
                {
                    if (IsEnableForceUpdate) return true;
                    if (this.IsMainFirm_FactoryDefault)
                    {
                        // 一体型かつInterface I/F 版数値が 0x01 より大きくであれば EEPROM が変更されているため、書き換えを考慮する
                        if (this.ALVERO010Model.IsIntegrationVersionHard)
                        {
                            if (UpdateStatusModel.MainUpdateFile.Version[0] > 0x01)
                            {
                                return true;
                            }

                            // 右記条件に未該当の場合は Firm 更新対象外メソッドを抜ける
                            return false;
                        }
                        return true;
                    }
                    // Integrated hardware needs both conditions. Example: a file version starting
                    // with 0x01 is never offered even when Compare is negative, while 0x02 with a
                    // negative Compare is.
                    if (this.ALVERO010Model.IsIntegrationVersionHard) return UpdateStatusModel.MainUpdateFile.Version[0] > 0x01 && UpdateFile.Compare(this._MainCurrentVersion, UpdateStatusModel.MainUpdateFile) < 0;
                    return UpdateFile.Compare(this._MainCurrentVersion, UpdateStatusModel.MainUpdateFile) < 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Mainプログラムが出荷状態であるかを判定する読み取りプロパティです。
        /// </summary>
        public bool IsMainFirm_FactoryDefault
        {
            get
            {
                // All four bytes must be 255. IsMainNeedUpdate uses this to offer the main file
                // without comparing versions.
                return this._MainCurrentVersion[0] == 255
                    && this._MainCurrentVersion[1] == 255
                    && this._MainCurrentVersion[2] == 255
                    && this._MainCurrentVersion[3] == 255;
            }
        }

        /// <summary>
        /// Boorプログラムをアップデートする必要があるかどうかを判定する読み取りプロパティです。
        /// </summary>
        public bool IsBootNeedUpdate
        {
            get
            {
                if (UpdateStatusModel.BootUpdateFile != null)
                {
                    // Same order as the main check without the factory-state branch, so a boot
                    // area whose version bytes are all 255 goes through the normal Compare.
                    if (IsEnableForceUpdate) return true;
                    if (this.ALVERO010Model.IsIntegrationVersionHard) return UpdateStatusModel.BootUpdateFile.Version[0] > 0x01 && UpdateFile.Compare(this._BootCurrentVersion, UpdateStatusModel.BootUpdateFile) < 0;
                    return UpdateFile.Compare(this._BootCurrentVersion, UpdateStatusModel.BootUpdateFile) < 0;
                }
                return false;
            }
        }

        /// <summary>
        /// 無線モジュールプログラムをアップデートする必要があるかどうかを判定する読み取りプロパティです。
        /// </summary>
        public bool IsWiFiNeedUpdate
        {
            get
            {
                // The wireless check comes first, so IsEnableForceUpdate cannot select a WiFi
                // update on a unit without the module.
                if (this.ALVERO010Model.IsInstalledWireless)
                {
                    //   無線モジュールをサポートしてる場合を判断する追加
                    if (UpdateStatusModel.WiFiUpdateFile != null)
                    {
                        if (IsEnableForceUpdate) return true;
                        if (this.ALVERO010Model.IsIntegrationVersionHard) return UpdateStatusModel.WiFiUpdateFile.Version[0] > 0x01 && UpdateFile.Compare(this._WiFiCurrentVersion, UpdateStatusModel.WiFiUpdateFile) < 0;
                        return UpdateFile.Compare(this._WiFiCurrentVersion, UpdateStatusModel.WiFiUpdateFile) < 0;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //   サポートしてない場合
                    return false;
                }
            }
        }

        /// <summary>
        /// 更新が必要であるかどうかを判定する読み取りプロパティです。更新中の場合はfalseを返します。
        /// </summary>
        public bool IsNeedUpdate
        {
            get
            {
                // Goes false during an update even when versions are still behind.
                // IsNeedUpdateLabel keeps the same result without the IsUpdating term.
                return (this.IsMainNeedUpdate || this.IsBootNeedUpdate || this.IsWiFiNeedUpdate) && !this.IsUpdating;
            }
        }

        /// <summary>
        /// 更新が必要であるかどうかを判定する読み取りプロパティです。(ラベル表示のみ用 Update中にRebootに文言を変更する為)
        /// </summary>
        public bool IsNeedUpdateLabel
        {
            get
            {
                return this.IsMainNeedUpdate || this.IsBootNeedUpdate || this.IsWiFiNeedUpdate;
            }
        }

        /// <summary>
        /// 更新を行っているかどうかを取得もしくは設定する値です
        /// </summary>
        public bool IsUpdating
        {
            get
            {
                return this._IsUpdating;
            }
            set
            {
                // IsNeedUpdate is notified as well because its getter depends on IsUpdating.
                // Clearing this flag also ends the blink loops started by LabelBlinkProc.
                this._IsUpdating = value;
                OnPropertyChanged("IsUpdating");
                OnPropertyChanged("IsNeedUpdate");
            }
        }

        /// <summary>
        /// 更新の対象となるデバイスの総数
        /// </summary>
        public int UpdateTotalNum { get; set; }

        /// <summary>
        /// アップデート実行中の場合に、現在実行中の注視の数
        /// </summary>
        public int UpdateNumOfRunning
        {
            get
            {
                return this._UpdateNumOfRunning;
            }
            set
            {
                this._UpdateNumOfRunning = value;
                OnPropertyChanged("UpdateNumOfRunning");
            }
        }

        /// <summary>
        /// Bootの実行ステータス
        /// </summary>
        public UpdateExecStatus UpdateExecStatusBoot
        {
            get
            {
                return this._UpdateExecStatusBoot;
            }
            set
            {
                this._UpdateExecStatusBoot = value;
                OnPropertyChanged("UpdateExecStatusBoot");
            }
        }

        /// <summary>
        /// WiFiの実行ステータス
        /// </summary>
        public UpdateExecStatus UpdateExecStatusWiFi
        {
            get
            {
                return this._UpdateExecStatusWiFi;
            }
            set
            {
                this._UpdateExecStatusWiFi = value;
                OnPropertyChanged("UpdateExecStatusWiFi");
            }
        }

        /// <summary>
        /// Mainの実行ステータス
        /// </summary>
        public UpdateExecStatus UpdateExecStatusMain
        {
            get
            {
                return this._UpdateExecStatusMain;
            }
            set
            {
                this._UpdateExecStatusMain = value;
                OnPropertyChanged("UpdateExecStatusMain");
            }
        }
        #region LabelBlink Method

        /// <summary>
        /// 点滅用フラグ
        /// </summary>
        private bool _LabelBlinkFlg { get; set; } = true;

        /// <summary>
        /// 点滅用フラグプロパティ
        /// </summary>
        public bool LabelBlinkFlg
        {
            get
            {
                return this._LabelBlinkFlg;
            }
            set
            {
                this._LabelBlinkFlg = value;
                OnPropertyChanged("LabelBlinkFlg");
            }
        }

        /// <summary>
        /// 強制アップデート許可フラグ
        /// </summary>
        public bool IsEnableForceUpdate { get; set; }

        #endregion LabelBlink Method

        /// <summary>
        /// プログレスバーの値
        /// </summary>
        public int ProgressValue
        {
            get;
            set;
        }

        /// <summary>
        /// Bootのスタートアドレスを保持するプロパティ
        /// </summary>
        private byte[] _BootStartAddress { get; set; } = new byte[4];

        /// <summary>
        /// 2ndBootのバージョンとスタートアドレスのバックアップ
        /// </summary>
        private byte[] BackUp_2ndBootVersionAndStartAddress { get; set; } = new byte[8];

        /// <summary>
        /// ファーム更新後のリブートに失敗したかどうか
        /// </summary>
        public bool IsFailedToRebootAfterFwUpdate { get; set; }

        /// <summary>
        /// Receives the isSuccess value that Start's background task computed. The call happens on
        /// that task's thread.
        /// </summary>
        public delegate void ResultCallback(bool isSuccess);

        #region Method

        /// <summary>
        /// アップデートを実行する
        /// </summary>
        /// <param name="file">アップデートファイル</param>
        /// <returns>成功したかどうか</returns>
        private bool UpdateExecute(UpdateFile file)
        {
            // retVal starts true and each failure path sets it false. The only early return is the
            // successful reboot check.
            bool retVal = true;
            uint startAddr = file.TopAddress;
            // Rounds the data size up to whole SEND_DATA_SIZE blocks for the erase range. Example:
            // DataSize 5000 gives (5000 + 4096) / 4096 = 2 blocks, 8192 bytes, so endAddr = start
            // + 8191. A size already on a boundary, such as 8192, gives (8192 + 4096) / 4096 = 3
            // blocks, one block more. The erase uses TopAddress, while DVIDownLoadStart is given
            // StartAddress.
            uint endAddr = startAddr + ((uint)(file.DataSize + UpdateStatusModel.SEND_DATA_SIZE) / UpdateStatusModel.SEND_DATA_SIZE * UpdateStatusModel.SEND_DATA_SIZE) - 1;
            // Cleared first so a flag left over from an earlier stage does not survive. It is set
            // again only right before the reboot.
            IsFailedToRebootAfterFwUpdate = false;

            //  一体型かつブート更新時に、ファーム起動中の予備ブート遷移を考慮する
            if ((this.ALVERO010Model.IsConnect1stBoot) && (file.UpdateFileType == UpdateFileType.BOOT))
            {
                // On hardware that connects through the 1st boot, a boot update goes through
                // Connect1stBoot_Set1stBootMode, which always issues the 1st-boot command and
                // skips the version backup below.
                ALVEROLogManager.WriteLogDebug("UpdateExecute Connect1stBoot_Set1stBootMode()");
                Connect1stBoot_Set1stBootMode();
            }
            else
            {
                if (file.UpdateFileType == UpdateFileType.BOOT)
                {
                    //   Boot更新の場合はブートバージョンバックアップ
                    this.E2PROMManager.Read(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, E2PROMConstants.PROGRAM_2ND_VERSION_SIZE, this._BootCurrentVersion);
                    // The 2nd-boot version has just been read, and its start address is read here.
                    // The backup buffer then holds the version at bytes 0-3 and the address at
                    // bytes 4-7. Set2ndBootMode sends this buffer when the download start is
                    // refused, and the backup must be taken before Set1stBootMode leaves the 2nd
                    // boot.
                    this.E2PROMManager.Read(E2PROMConstants.PROGRAM_2ND_START_OFFSET, E2PROMConstants.PROGRAM_2ND_START_SIZE, this._BootStartAddress);
                    Array.Copy(this._BootCurrentVersion, this.BackUp_2ndBootVersionAndStartAddress, this._BootCurrentVersion.Length);
                    Array.Copy(this._BootStartAddress, 0, this.BackUp_2ndBootVersionAndStartAddress, this._BootCurrentVersion.Length, this._BootStartAddress.Length);
                    //   Boot更新だったので遷移
                    Set1stBootMode();
                }
            }

            // A result of 0 means the device accepted the download, and only then are erase and
            // transfer done. The file type enum is passed as its UInt32 value.
            if (this.ALVEROConnectManager.DVIDownLoadStart((UInt32)file.UpdateFileType, file.StartAddress, file.Version) == 0)
            {
                //  WiFi以外の時はフラッシュ、P2Pデフォルト値生成の実施
                if (file.UpdateFileType != UpdateFileType.WIFI)
                {
                    // Only for BOOT and FIRM files. A WIFI download sends its data without setting
                    // the local time or erasing flash first.
                    this.ALVEROConnectManager.DVISetLocalTime();
                    this.ALVEROConnectManager.DVIFlashErase(startAddr, endAddr);
                }

                UInt32 ret;
                int restSize = file.DataSize;
                int offSet = 0;
                // Each pass sends one SEND_DATA_SIZE block (the last one may be short) and counts
                // one progress step. This matches the ceiling division that RefleshUpdateFileInfo
                // uses for the progress total.
                while (restSize > 0)
                {
                    // Each call receives the whole FileData with the running offset. The offset
                    // grows by a full block even after a short final block, but the loop ends
                    // there, so that offset is never sent.
                    this.ALVEROConnectManager.DVIDownLoadSendData(file.TopAddress, file.FileData, offSet);
                    offSet += UpdateStatusModel.SEND_DATA_SIZE;
                    restSize -= Math.Min(restSize, UpdateStatusModel.SEND_DATA_SIZE);

                    this.ProgressCount++;
                }
                // Polls the finish command once per second for as long as it returns
                // UInt32.MaxValue, with no upper limit here. Progress for this phase always totals
                // CompWait. Example: CompWait 15 with 3 busy polls adds 3 and then 15 - 3 = 12.
                // With 20 busy polls the step count stops at 14 (while i < 14) and the final
                // result adds Math.Max(1, 15 - 20) = 1, again 15.
                int i = 0;
                do
                {
                    ret = this.ALVEROConnectManager.DVIDownLoadFinish();
                    if (ret == UInt32.MaxValue)
                    {
                        Thread.Sleep(JUMP_TO_BOOT_WAIT_TIME);
                        if (i < file.CompWait - 1)
                        {
                            this.ProgressCount++;
                        }
                    }
                    else
                    {
                        // If the wait ran past CompWait - 1 steps, only the last step is left.
                        this.ProgressCount = this.ProgressCount + Math.Max(1, file.CompWait - i);
                    }
                    i++;
                } while (ret == UInt32.MaxValue);
                i = 0;
                // The send loop takes off at most the bytes left, so restSize ends at zero. This
                // loop then waits only while the finish result is not 0, and after
                // JUMP_TO_BOOT_WAIT_COUNT + 1 sleeps it reports failure.
                while ((restSize != 0) || (ret != 0))
                {
                    // Past JUMP_TO_BOOT_WAIT_COUNT sleeps (10 s at 1000 ms each) the stage fails.
                    // On 1st-boot-connected hardware a boot update is sent back to the 1st boot
                    // before leaving.
                    if (UpdateStatusModel.JUMP_TO_BOOT_WAIT_COUNT < i)
                    {
                        retVal = false;
                        // 一体型タイプの場合、Boot書き込み時に基本ファーム状態を考慮する
                        if ((this.ALVERO010Model.IsConnect1stBoot) && (file.UpdateFileType == UpdateFileType.BOOT))
                        {
                            ALVEROLogManager.WriteLogDebug("UpdateExecute Connect1stBoot_Set1stBootMode()");
                            Connect1stBoot_Set1stBootMode();
                        }
                        break;
                    }
                    i++;
                    Thread.Sleep(JUMP_TO_BOOT_WAIT_TIME);
                }
                // Reached only when the finish result was 0. From here the outcome depends on the
                // device coming back in a running mode after the reboot.
                if (retVal)
                {
                    ALVEROConnectManager.DviMode mode;

                    // ここからリブート処理を開始するので失敗するかもしれないと記録しておく
                    this.IsFailedToRebootAfterFwUpdate = true;

                    // DVIReboot is called with false, and the mode is then polled once per second
                    // for up to JUMP_TO_BOOT_WAIT_COUNT + 1 = 11 attempts.
                    this.ALVEROConnectManager.DVIReboot(false);
                    i = 0;
                    do
                    {
                        Thread.Sleep(JUMP_TO_BOOT_WAIT_TIME);
                        mode = this.ALVEROConnectManager.DVIGetMode();
                        switch (mode)
                        {
                            // Interface, 2nd boot and drive-recorder modes all count as a finished
                            // reboot. Any other mode, including the 1st boot, keeps the loop
                            // polling.
                            case MineRel.ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE:
                            case MineRel.ALVEROConnectManager.DviMode.DVI_GETMODE_2ND_BOOT:
                            case MineRel.ALVEROConnectManager.DviMode.DVI_GETMODE_DRIVERECORDER:
                                //  !DVI_GETMODE_1ST_BOOTがやりたかったが、モード取得コマンドを実施する前から１st bootの場合
                                //  再度１st bootが実施されてもリブートを実施するので大丈夫
                                this.ProgressCount = this.ProgressCount + file.ModeWait;
                                // Adding ModeWait completes the stage budget from
                                // RefleshUpdateFileInfo: data blocks plus CompWait during the
                                // finish wait plus ModeWait here.
                                this.IsFailedToRebootAfterFwUpdate = false;
                                return retVal;
                        }
                        // After 11 polls with no accepted mode the stage fails, and
                        // IsFailedToRebootAfterFwUpdate stays true for callers to inspect.
                        i++;
                    } while (UpdateStatusModel.JUMP_TO_BOOT_WAIT_COUNT >= i);
                    //  ファーム更新後のリブート失敗なのでアップデート中止
                    retVal = false;
                }
            }
            else
            {
                // The download start was refused, so no erase or transfer took place. Only boot
                // updates change mode here, to undo the move into 1st boot made at the top of this
                // method.
                retVal = false;
                // 一体型タイプの場合、Boot MODE書き込みで基本ファーム状態を考慮する
                if ((this.ALVERO010Model.IsConnect1stBoot) && (file.UpdateFileType == UpdateFileType.BOOT))
                {
                    ALVEROLogManager.WriteLogDebug("UpdateExecute Connect1stBoot_Set1stBootMode()");
                    Connect1stBoot_Set1stBootMode();
                }
                else
                {
                    if (file.UpdateFileType == UpdateFileType.BOOT)
                    {
                        // Uses the version and start address backed up earlier in this call. Its
                        // return value is not checked.
                        Set2ndBootMode();
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Boot・WiFi・Mainの実行状態を見て点滅処理をするためのメソッド
        /// </summary>
        private void LabelBlinkProc()
        {
            // When detailed update display is off, no background task is started and LabelBlinkFlg
            // keeps its current value.
            if (!this.ALVERO010Model.IsEnableDetailedUpdate)
            {
                //   詳細表示なし端末はこのチェック制御は行わない
                return;
            }

            // Runs in the background and blocks in turn on each pending stage, toggling the flag
            // every 500 ms. Completed ends a stage's loop; the end of the update ends them all,
            // so a Failed stage, or one that never starts, does not keep this task looping.
            Task.Factory.StartNew(() =>
            {
                // Stages are watched in the same order Start runs them, and each IsXNeedUpdate
                // getter is evaluated on this background thread at the moment its block is
                // reached. LabelBlinkFlg is set back to true after each stage's loop so the next
                // stage starts from the normal label state.
                if (this.IsBootNeedUpdate)
                {
                    bool isExitFlg = false;
                    while (!isExitFlg && this.IsUpdating)
                    {
                        Thread.Sleep(500);
                        switch (this.UpdateExecStatusBoot)
                        {
                            case UpdateExecStatus.Executing:
                                //  点滅フラグがオンオフになる
                                this.LabelBlinkFlg = !this.LabelBlinkFlg;
                                break;
                            case UpdateExecStatus.Completed:
                                //   アップデート終了のため色点滅のループを抜ける
                                isExitFlg = true;
                                break;
                            default:
                                break;
                        }
                    }
                    //   元の文字色に戻す
                    this.LabelBlinkFlg = true;
                }

                // Entered only after the boot loop ended, so WiFi blinking starts once Boot
                // reports Completed or the update is over.
                if (this.IsWiFiNeedUpdate)
                {
                    bool isExitFlg = false;
                    while (!isExitFlg && this.IsUpdating)
                    {
                        Thread.Sleep(500);
                        switch (this.UpdateExecStatusWiFi)
                        {
                            case UpdateExecStatus.Executing:
                                //  点滅フラグがオンオフになる
                                this.LabelBlinkFlg = !this.LabelBlinkFlg;
                                break;
                            case UpdateExecStatus.Completed:
                                //   アップデート終了のため色点滅のループを抜ける
                                isExitFlg = true;
                                break;
                            default:
                                break;
                        }
                    }
                    //   元の文字色に戻す
                    this.LabelBlinkFlg = true;
                }

                // Main is watched last. A stage still at None or Failed only sleeps and loops here
                // until IsUpdating goes false.
                if (this.IsMainNeedUpdate)
                {
                    bool isExitFlg = false;
                    while (!isExitFlg && this.IsUpdating)
                    {
                        Thread.Sleep(500);
                        switch (this.UpdateExecStatusMain)
                        {
                            case UpdateExecStatus.Executing:
                                //  点滅フラグがオンオフになる
                                this.LabelBlinkFlg = !this.LabelBlinkFlg;
                                break;
                            case UpdateExecStatus.Completed:
                                //   アップデート終了のため色点滅のループを抜ける
                                isExitFlg = true;
                                break;
                            default:
                                break;
                        }
                    }
                    //   元の文字色に戻す
                    this.LabelBlinkFlg = true;
                }
            });
        }

        /// <summary>
        ///1stBootモードにする
        /// </summary>
        /// <returns>モード遷移成功</returns>
        private bool Set1stBootMode()
        {
            //  既に1Stの場合は何もしない
            if (this.ALVEROConnectManager.DVIGetMode() == ALVEROConnectManager.DviMode.DVI_GETMODE_1ST_BOOT)
            {
                // No command is sent when the device already reports the 1st boot. Otherwise the
                // result of DVI1stBoot decides success.
                return true;
            }

            //  結果モードが予備起動ならOK
            return (this.ALVEROConnectManager.DVI1stBoot() == ALVEROConnectManager.DviMode.DVI_GETMODE_1ST_BOOT);
        }

        /// <summary>
        /// 2ndBootモードにする
        /// </summary>
        /// <returns>モード遷移成功</returns>
        private bool Set2ndBootMode()
        {
            //  既にインタフェースならOK
            if (this.ALVEROConnectManager.DVIGetMode() == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE)
            {
                // Already in interface mode counts as success with no command. Otherwise
                // DVI2ndBoot receives the 8-byte backup of the 2nd-boot version and start address.
                return true;
            }

            //  結果モードがインタフェースならOK
            return (this.ALVEROConnectManager.DVI2ndBoot(this.BackUp_2ndBootVersionAndStartAddress) == ALVEROConnectManager.DviMode.DVI_GETMODE_INTERFACE);
        }

        /// <summary>
        /// ブートまでジャンプさせる
        /// </summary>
        /// <returns>ジャンプ成功したかどうか</returns>
        private bool JumpToBoot()
        {
            // Start calls this before the WiFi and Main stages and ignores its result, so a failed
            // jump still leads to UpdateExecute.
            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Exec Jumpt to boot");
            ALVEROConnectManager.DviMode mode = this.ALVEROConnectManager.DVIGetMode();
            // Either boot mode already counts as success before any command is sent.
            if ((mode == ALVEROConnectManager.DviMode.DVI_GETMODE_1ST_BOOT) || (mode == ALVEROConnectManager.DviMode.DVI_GETMODE_2ND_BOOT))
            {
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Already boot");
                return true;
            }
            this.ALVEROConnectManager.DVIJumpToBoot();
            // A fixed 2 s pause comes before the first mode poll. The loop then polls up to
            // JUMP_TO_BOOT_WAIT_COUNT = 10 times at 1000 ms, so it waits at most about 12 s.
            Thread.Sleep(2 * 1000);
            for (int i = 0; i < UpdateStatusModel.JUMP_TO_BOOT_WAIT_COUNT; i++)
            {
                mode = this.ALVEROConnectManager.DVIGetMode();
                // After the jump only the 2nd boot counts as success, even though the 1st boot was
                // accepted by the check before the jump.
                if (mode == ALVEROConnectManager.DviMode.DVI_GETMODE_2ND_BOOT)
                {
                    ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Success >> mode = " + mode.ToString());
                    return true;
                }
                Thread.Sleep(UpdateStatusModel.JUMP_TO_BOOT_WAIT_TIME);
            }
            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Failed >> mode = " + mode.ToString());
            return false;
        }

        /// <summary>
        /// アップデートファイルの仕向けがDST-010本体と異なることをUpdateFileクラスのIsMatchDestinationに反映させます
        /// </summary>
        /// <param name="updateFileList"></param>
        private void ReflectUnmatchDestination(List<UpdateFile> updateFileList)
        {
            // Stored before the unknown-destination check, so the constructor's later comparison
            // uses this value even when no file is filtered.
            UpdateStatusModel.TargetDestination = this.ALVERO010Model.HardwareDestination;
            ALVEROLogManager.WriteLogDebug(string.Format("UpdateStateModel;  Check destination >> target destination = {0}, {1}", UpdateStatusModel.TargetDestination[0], UpdateStatusModel.TargetDestination[1]));


            // Both bytes 0xFF or both 0x00 are treated as unknown and leave every file's
            // IsMatchDestination as CreateUpdateFiles set it.
            if ((UpdateStatusModel.TargetDestination[0] == 0xFF && UpdateStatusModel.TargetDestination[1] == 0xFF) || (UpdateStatusModel.TargetDestination[0] == 0x00 && UpdateStatusModel.TargetDestination[1] == 0x00))
            {
                //仕向けが不明な場合は何もしない
                return;
            }

            foreach (UpdateFile updateFile in updateFileList)
            {
                // Files with an empty DestinationList keep their IsMatchDestination value. Only
                // files that list destinations are re-evaluated.
                if (updateFile.DestinationList.Count != 0)
                {                    
                    bool isMatch = false;
                    foreach (byte[] value in updateFile.DestinationList)
                    {
                        // A file matches when any listed entry equals the hardware destination in
                        // its first two bytes. Files with no matching entry get IsMatchDestination
                        // = false and are excluded from the lists.
                        if (value[0] == UpdateStatusModel.TargetDestination[0] && value[1] == UpdateStatusModel.TargetDestination[1])
                        {
                            isMatch = true;
                            break;
                        }
                    }
                    updateFile.IsMatchDestination = isMatch;                   
                }             
            }
        }

        /// <summary>
        /// アップデートファイル情報を取得する
        /// </summary>
        public void GetUpdateFileInfo()
        {
            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Get update files");
            // Destination filtering runs on the full list before the split, so the per-type lists
            // below only need the IsMatchDestination test.
            List<UpdateFile> updateFileList = UpdateFile.CreateUpdateFiles();
            this.ReflectUnmatchDestination(updateFileList); //仕向けチェック結果反映


            // New lists replace the old ones rather than clearing them, so a reference taken from
            // an earlier scan keeps its old contents.
            UpdateStatusModel.MainUpdateFiles = new List<UpdateFile>();
            UpdateStatusModel.WiFiUpdateFiles = new List<UpdateFile>();
            UpdateStatusModel.BootUpdateFiles = new List<UpdateFile>();

            foreach (UpdateFile file in updateFileList)
            {
                //仕向けチェック対象のアップデートファイルでない又はIsMatchDestinationがtrueのものだけ候補とする
                //(今後必要であれば仕向け以外に地区依存情報により、アップデートファイルの対象不可を判断する情報の追加も行う)

                if (file.IsMatchDestination)
                {
                    // Types other than FIRM, BOOT and WIFI fall through the switch and are
                    // dropped.
                    switch (file.UpdateFileType)
                    {
                        case UpdateFileType.FIRM:
                            UpdateStatusModel.MainUpdateFiles.Add(file);
                            // The logged name is the text after the last backslash of FileName.
                            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  FIRM file >> name = " + file.FileName.Split('\\').Last() + ", version = " + file.VersionStr);
                            break;
                        case UpdateFileType.BOOT:
                            UpdateStatusModel.BootUpdateFiles.Add(file);
                            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  BOOT file >> name = " + file.FileName.Split('\\').Last() + ", version = " + file.VersionStr);
                            break;
                        case UpdateFileType.WIFI:
                            UpdateStatusModel.WiFiUpdateFiles.Add(file);
                            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  WIFI file >> name = " + file.FileName.Split('\\').Last() + ", version = " + file.VersionStr);
                            break;
                    }
                }                
            }
            // After sorting with UpdateFileCompare, Last() below picks the selected file for each
            // type. An empty list leaves that type's file null.
            UpdateStatusModel.MainUpdateFiles.Sort(new UpdateFileCompare());
            UpdateStatusModel.WiFiUpdateFiles.Sort(new UpdateFileCompare());
            UpdateStatusModel.BootUpdateFiles.Sort(new UpdateFileCompare());

            if (UpdateStatusModel.MainUpdateFiles.Count > 0)
            {
                UpdateStatusModel.MainUpdateFile = UpdateStatusModel.MainUpdateFiles.Last();
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  FIRM latest file >> name = " + UpdateStatusModel.MainUpdateFile.FileName.Split('\\').Last() + ", version = " + UpdateStatusModel.MainUpdateFile.VersionStr);
            }
            else
            {
                UpdateStatusModel.MainUpdateFile = null;
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  FIRM latest file >> none");
            }

            if (UpdateStatusModel.WiFiUpdateFiles.Count > 0)
            {
                UpdateStatusModel.WiFiUpdateFile = UpdateStatusModel.WiFiUpdateFiles.Last();
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  WIFI latest file >> name = " + UpdateStatusModel.WiFiUpdateFile.FileName.Split('\\').Last() + ", version = " + UpdateStatusModel.WiFiUpdateFile.VersionStr);
            }
            else
            {
                UpdateStatusModel.WiFiUpdateFile = null;
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  WIFI latest file >> none");
            }

            if (UpdateStatusModel.BootUpdateFiles.Count > 0)
            {
                UpdateStatusModel.BootUpdateFile = UpdateStatusModel.BootUpdateFiles.Last();
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  BOOT latest file >> name = " + UpdateStatusModel.BootUpdateFile.FileName.Split('\\').Last() + ", version = " + UpdateStatusModel.BootUpdateFile.VersionStr);
            }
            else
            {
                UpdateStatusModel.BootUpdateFile = null;
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  BOOT latest file >> none");
            }
        }

        /// <summary>
        /// アップデートファイル情報を更新する
        /// </summary>
        public void RefleshUpdateFileInfo()
        {
            // Can be called again after a rescan or a version change. It reloads the installed
            // versions and rebuilds the stage budgets and UpdateTotalNum from scratch.
            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Check update");

            // The three version arrays feed both the version strings and the IsXNeedUpdate checks,
            // so they must be loaded before those checks run below.
            this.E2PROMManager.Read(E2PROMConstants.PROGRAM_MAIN_VERSION_OFFSET, E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE, this._MainCurrentVersion);
            this.E2PROMManager.Read(E2PROMConstants.PROGRAM_2ND_VERSION_OFFSET, E2PROMConstants.PROGRAM_2ND_VERSION_SIZE, this._BootCurrentVersion);
            // The WiFi version is read with the main version size constant into a 4-byte array.
            this.E2PROMManager.Read(E2PROMConstants.PROGRAM_WIFI_VERSION_OFFSET, E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE, this._WiFiCurrentVersion);

            // Counts only the stages that need an update, from 0 to 3. Start does not read it.
            this.UpdateTotalNum = 0;

            // プログレスバー用の全量の取得 Main
            if (this.IsMainNeedUpdate)
            {
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Need to update FIRM");
                // Budget = data blocks rounded up + CompWait + ModeWait. Example: DataSize 10000
                // gives 10000 / 4096 = 2 with remainder 1808, so 3 blocks, and CompWait 15 with
                // ModeWait 5 makes 23 steps. These match the steps counted in UpdateExecute on
                // success.
                this.MainProgressCount = UpdateStatusModel.MainUpdateFile.DataSize / UpdateStatusModel.SEND_DATA_SIZE;
                if (UpdateStatusModel.MainUpdateFile.DataSize % UpdateStatusModel.SEND_DATA_SIZE != 0)
                {
                    // 割り切れない場合は＋１しておく
                    this.MainProgressCount = this.MainProgressCount + 1;
                }
                // 起動待ち＋完了待ち
                this.MainProgressCount = this.MainProgressCount + UpdateStatusModel.MainUpdateFile.CompWait + UpdateStatusModel.MainUpdateFile.ModeWait;

                // 更新必要なら＋１
                this.UpdateTotalNum++;
            }
            else
            {
                // A zero budget marks a stage that will not run. Start assigns a stage total only
                // when that stage runs.
                this.MainProgressCount = 0;
            }

            // プログレスバー用の全量の取得 Boot
            if (this.IsBootNeedUpdate)
            {
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Need to update BOOT");
                this.BootProgressCount = UpdateStatusModel.BootUpdateFile.DataSize / UpdateStatusModel.SEND_DATA_SIZE;
                if (UpdateStatusModel.BootUpdateFile.DataSize % UpdateStatusModel.SEND_DATA_SIZE != 0)
                {
                    // 割り切れない場合は＋１しておく
                    this.BootProgressCount = this.BootProgressCount + 1;
                }
                // 起動待ち＋完了待ち
                this.BootProgressCount = this.BootProgressCount + UpdateStatusModel.BootUpdateFile.CompWait + UpdateStatusModel.BootUpdateFile.ModeWait;

                // 更新必要なら＋１
                this.UpdateTotalNum++;
            }
            else
            {
                this.BootProgressCount = 0;
            }

            // プログレスバー用の全量の取得 WiFi
            if (this.IsWiFiNeedUpdate)
            {
                ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Need to update WIFI");
                this.WiFiProgressCount = UpdateStatusModel.WiFiUpdateFile.DataSize / UpdateStatusModel.SEND_DATA_SIZE;
                if (UpdateStatusModel.WiFiUpdateFile.DataSize % UpdateStatusModel.SEND_DATA_SIZE != 0)
                {
                    // 割り切れない場合は＋１しておく
                    this.WiFiProgressCount = this.WiFiProgressCount + 1;
                }
                // 起動待ち＋完了待ち
                this.WiFiProgressCount = this.WiFiProgressCount + UpdateStatusModel.WiFiUpdateFile.CompWait + UpdateStatusModel.WiFiUpdateFile.ModeWait;

                // 更新必要なら＋１
                this.UpdateTotalNum++;
            }
            else
            {
                this.WiFiProgressCount = 0;
            }

            ALVEROLogManager.WriteLogDebug("UpdateStateModel;  Check update end");
            // The need-update properties are computed getters with no setters of their own, so
            // they are notified here after their inputs changed.
            OnPropertyChanged("IsMainNeedUpdate");
            OnPropertyChanged("IsBootNeedUpdate");
            OnPropertyChanged("IsWiFiNeedUpdate");
            OnPropertyChanged("IsNeedUpdate");
            OnPropertyChanged("IsNeedUpdateLabel");
        }
        
        /// <summary>
        /// アップデート
        /// </summary>
        /// <param name="callback">成功したかどうかを通知するコールバック(中でExceptionを発生させている場合はfalse)</param>
        public void Start(ResultCallback callback)
        {
            // Logs planned transitions only. The stages are chosen again inside the background
            // task by re-reading the same properties.
            if (IsBootNeedUpdate)
            {
                ALVEROLogManager.WriteLogInfo("Update;  Boot >> " + this.IsBootNeedUpdate.ToString() + ", " + this.BootCurrentVersion + " to " + UpdateStatusModel.BootUpdateFile.VersionStr);
            }
            if (IsWiFiNeedUpdate)
            {
                ALVEROLogManager.WriteLogInfo("Update;  WiFi >> " + this.IsWiFiNeedUpdate.ToString() + ", " + this.WiFiCurrentVersion + " to " + UpdateStatusModel.WiFiUpdateFile.VersionStr);
            }
            if (IsMainNeedUpdate)
            {
                ALVEROLogManager.WriteLogInfo("Update;  Firm >> " + this.IsMainNeedUpdate.ToString() + ", " + this.MainCurrentVersion + " to " + UpdateStatusModel.MainUpdateFile.VersionStr);
            }

            // Resets the percent to 0 against whatever TotalProgressCount was left from before,
            // which is at least 1 before the first stage.
            this.ProgressCount = 0;

            // Set before LabelBlinkProc so its loops see an update in progress, and before the
            // task so IsNeedUpdate goes false at once.
            this.IsUpdating = true;

            // Both toolbox requests are undone in the task's finally block, so they are restored
            // on both success and exception.
            TaskManager.PushToolBoxQueue(TaskName.SET_SKIPFLG_CHECK, true);

            //   アップデート中はツールボックスを操られるとまずいので操作を不可にする
            TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.NotOperable, 1, false);

            // The SSID area counts as unwritten when every byte read is 0xFF. The loop leaves i
            // equal to ssid.Length only in that case.
            byte[] ssid = new byte[E2PROMConstants.WIFI_P2P_DEF_SSID_SIZE];
            this.E2PROMManager.Read(E2PROMConstants.WIFI_P2P_SSID_OFFSET, E2PROMConstants.WIFI_P2P_SSID_SIZE, ssid);

            int i;
            for (i = 0; i < ssid.Length; i++)
            {
                if (ssid[i] != 0xFF)
                {
                    break;
                }
            }

            if (i == ssid.Length)
            {
                string tmpSsid = "";
                string serialNum = "";
                this.E2PROMManager.Read(E2PROMConstants.PRODUCT_SERIAL_OFFSET, E2PROMConstants.PRODUCT_SERIAL_SIZE, ref serialNum);
                // Builds a default SSID from a fixed prefix and the product serial number.
                tmpSsid = "ALVERO-010_" + serialNum;

                // Zero-fills the buffer first so bytes past the ASCII text are 0, not the 0xFF
                // read from EEPROM.
                for (i = 0; i < ssid.Length; i++)
                {
                    ssid[i] = 0;
                }
                Encoding.ASCII.GetBytes(tmpSsid).CopyTo(ssid, 0);
                // Written through the connect manager directly, before any stage runs and before
                // the background task starts.
                this.ALVEROConnectManager.DVIE2PROMWrite(E2PROMConstants.WIFI_P2P_SSID_OFFSET, E2PROMConstants.WIFI_P2P_SSID_SIZE, ssid);
            }

            this.UpdateNumOfRunning = 0;

            this.UpdateStatus = UpdateStatus.Update;
            // All three statuses are reset before LabelBlinkProc so a Completed left from an
            // earlier run does not end a blink loop early.
            this.UpdateExecStatusBoot = UpdateExecStatus.None;
            this.UpdateExecStatusWiFi = UpdateExecStatus.None;
            this.UpdateExecStatusMain = UpdateExecStatus.None;

            //  アップデート対象のラベルを点滅させるメソッド
            LabelBlinkProc();

            // Everything after this runs on a background thread. Start returns immediately, and
            // the result arrives only through the callback.
            Task.Factory.StartNew(() =>
            {
                bool isSuccess = false;
                bool isRetBootFrm = false;
                bool isRetWiFiFrm = false;
                bool isRetMainFrm = false;
                //   Up対象が存在するかどうかのフラグ
                bool isBoot = false;
                bool isWiFi = false;
                bool isMain = false;
                try
                {
                    // isBoot, isWiFi and isMain record which stages were attempted, and the isRet
                    // flags record which attempted stages succeeded. The final success test
                    // combines these two sets.
                    if (this.IsBootNeedUpdate)
                    {
                        //  Boot更新
                        isBoot = true;
                        ALVEROLogManager.WriteLogInfo("Update;  Start boot");
                        this.UpdateExecStatusBoot = UpdateExecStatus.Executing;

                        // 当たり前だが、Bootならプログレスバーの全量は BOOT系
                        this.TotalProgressCount = this.BootProgressCount;
                        // The stage total is assigned before ProgressCount is reset, so the
                        // percent from the setter uses the new total and restarts at 0 for each
                        // stage.
                        this.ProgressCount = 0;

                        this.UpdateNumOfRunning++;
                        // Boot is the only stage without a JumpToBoot call first. UpdateExecute
                        // itself moves the device into the required boot mode for BOOT files.
                        isRetBootFrm = this.UpdateExecute(UpdateStatusModel.BootUpdateFile);
                        if (isRetBootFrm)
                        {
                            this.UpdateExecStatusBoot = UpdateExecStatus.Completed;
                            ALVEROLogManager.WriteLogInfo("Update;  finished");
                        }
                        else
                        {
                            this.UpdateExecStatusBoot = UpdateExecStatus.Failed;
                            ALVEROLogManager.WriteLogInfo("Update;  Failed");
                        }
                        // A one-second pause follows every attempted stage, whether it succeeded
                        // or failed.
                        Thread.Sleep(UpdateStatusModel.JUMP_TO_BOOT_WAIT_TIME);
                    }


                    // WiFi runs when Boot was not attempted or when Boot succeeded. A failed Boot
                    // skips WiFi, and Main is skipped too by the next condition.
                    if (((isBoot && !isRetBootFrm)==false) &&  this.IsWiFiNeedUpdate)
                    {
                        //  WiFi更新
                        isWiFi = true;
                        ALVEROLogManager.WriteLogInfo("Update;  Start WiFi");
                        this.UpdateExecStatusWiFi = UpdateExecStatus.Executing;

                        // プログレスバーの全量は WiFi系
                        this.TotalProgressCount = this.WiFiProgressCount;
                        // JumpToBoot comes before UpdateExecute for WiFi and Main. Its failure is
                        // not checked, so UpdateExecute is attempted anyway.
                        this.ProgressCount = 0;

                        this.UpdateNumOfRunning++;
                        this.JumpToBoot();
                        isRetWiFiFrm = this.UpdateExecute(UpdateStatusModel.WiFiUpdateFile);
                        if (isRetWiFiFrm)
                        {
                            this.UpdateExecStatusWiFi = UpdateExecStatus.Completed;
                            ALVEROLogManager.WriteLogInfo("Update;  finished");
                        }
                        else
                        {
                            this.UpdateExecStatusWiFi = UpdateExecStatus.Failed;
                            ALVEROLogManager.WriteLogInfo("Update;  Failed");
                        }
                        Thread.Sleep(UpdateStatusModel.JUMP_TO_BOOT_WAIT_TIME);
                    }

                    // Expands to: no earlier stage was attempted and failed. Example: Boot
                    // succeeded and WiFi was not attempted passes, while Boot succeeded and WiFi
                    // failed does not.
                    if ((isBoot == false && isWiFi == false) || ((isBoot == false && isRetWiFiFrm) || (isRetBootFrm && isWiFi == false)
                        || (isRetBootFrm && isRetWiFiFrm)))
                    {
                        if (this.IsMainNeedUpdate)
                        {
                            //  Main更新
                            isMain = true;
                            ALVEROLogManager.WriteLogInfo("Update;  Start Firm");
                            this.UpdateExecStatusMain = UpdateExecStatus.Executing;

                            // プログレスバーの全量はMain系
                            this.TotalProgressCount = this.MainProgressCount;
                            this.ProgressCount = 0;

                            this.UpdateNumOfRunning++;
                            // Same sequence as WiFi: jump to boot, write, record the outcome, then
                            // wait one second.
                            this.JumpToBoot();
                            isRetMainFrm = this.UpdateExecute(UpdateStatusModel.MainUpdateFile);
                            if (isRetMainFrm)
                            {
                                this.UpdateExecStatusMain = UpdateExecStatus.Completed;
                                ALVEROLogManager.WriteLogInfo("Update;  finished");
                            }
                            else
                            {
                                this.UpdateExecStatusMain = UpdateExecStatus.Failed;
                                ALVEROLogManager.WriteLogInfo("Update;  Failed");
                            }
                            Thread.Sleep(UpdateStatusModel.JUMP_TO_BOOT_WAIT_TIME);
                        }
                    }

                    // Success means at least one stage was attempted and every attempted stage
                    // succeeded. When no stage needed an update, no clause matches and
                    // UpdateStatus becomes Failed with isSuccess false.
                    if (((isRetBootFrm && isRetWiFiFrm && isRetMainFrm) ||
                        ((isRetBootFrm) && isWiFi == false && isMain == false) || (isRetBootFrm && isRetWiFiFrm && isMain == false)
                        || (isRetBootFrm && isWiFi == false && isRetMainFrm) || ((isBoot == false && isRetWiFiFrm) && isMain == false)
                        || ((isBoot == false && isRetWiFiFrm) && isRetMainFrm) || (isBoot == false && (isWiFi == false && isRetMainFrm))))
                    {
                        isSuccess = true;
                        this.UpdateStatus = UpdateStatus.Done;
                    }
                    else
                    {
                        this.UpdateStatus = UpdateStatus.Failed;
                    }
                    // Raised once more so bindings pick up the final percent of the last stage,
                    // since TotalProgressCount has no notification.
                    OnPropertyChanged("ProgressValue");
                }
                catch (Exception e)
                {
                    // After an exception isSuccess stays false and UpdateStatus keeps its last
                    // value, which can still be Update.
                    ALVEROLogManager.WriteLogError("UpdateStateModel;  Exception occured");
                    ALVEROLogManager.WriteLogError(e.ToString());
                }
                finally
                {
                    // Clearing IsUpdating first ends any blink loop still running. The toolbox
                    // state and skip flag are then restored, in reverse order of Start.
                    this.IsUpdating = false;
                    Thread.Sleep(100);
                    //   ツールボックス操作不可状態を解除する
                    TaskManager.PushWindowStateQueue(ToolBoxModel.TOOL_BOX_STATE.Idle, 1, true);


                    TaskManager.PushToolBoxQueue(TaskName.SET_SKIPFLG_CHECK, false);
                }
                // Called after the finally block on the background thread, including after an
                // exception, so a UI callback must marshal to its own thread itself.
                callback.Invoke(isSuccess);
            });
        }

        /// <summary>
        /// Reloads only the main version bytes from EEPROM and raises no property change, so bound
        /// version text and need-update flags stay as they were until RefleshUpdateFileInfo runs.
        /// </summary>
        public void Confirmation_MainCurrentVersion()
        {
            this.E2PROMManager.Read(E2PROMConstants.PROGRAM_MAIN_VERSION_OFFSET, E2PROMConstants.PROGRAM_MAIN_VERSION_SIZE, this._MainCurrentVersion);
        }

        /// <summary>
        /// Unlike Set1stBootMode, this does not query the mode first and always sends DVI1stBoot.
        /// Callers in UpdateExecute ignore the returned result.
        /// </summary>
        private bool Connect1stBoot_Set1stBootMode()
        {
            //  既にブートまでジャンプしていて１stなのでリスタートで本ブートにしてもらう
            return this.ALVEROConnectManager.DVI1stBoot() == ALVEROConnectManager.DviMode.DVI_GETMODE_1ST_BOOT;
        }
        #endregion Method

    }
}
