/*
 * Loads a fixed set of wake-up, measurement and file-information values from one ini file when
 * constructed, keeps them in public fields, checks them against fixed ranges in Verify, and can
 * write them out to another ini path. The constructor reads every key once through the base class.
 * Later changes to the fields are not read back from disk, so Verify and OutputInifile see
 * whatever the fields hold at call time. Missing integer keys become -1 and missing strings become
 * empty, and both states fail Verify.
 */
using System;

namespace MineRel.Manager
{
    /// <summary>
    /// ALVERO-010専用のiniファイル管理クラス
    /// </summary>
    public class ALVERO010Inifile : Inifile
    {
        /// <summary>
        /// Section names; the key constants HPF and HPFFreq are reused under both WakeupSettings
        /// and MeasurementSettings, so the section decides which field a read or write touches.
        /// </summary>
        private const string WakeupSettings = "WakeupSettings";
        private const string MeasurementSettings = "MeasurementSettings";
        private const string FileInformation = "FileInformation";

        // WakeupSettingsの設定値項目名
        private const string HPF = "HPF";
        private const string HPFFreq = "HPFFreq";
        private const string Sensitivity = "Sensitivity";

        // MeasurementSettingsの設定値項目名
        private const string Resolution = "Resolution";
        private const string MeasurementFreq = "MeasurementFreq";

        // FileInformationの設定値項目名
        private const string InfoFileName = "FileName";
        private const string Version = "Version";

        /// <summary>iniファイル.WakeupSettingsのHPF</summary>
        public int WakeUpSettingsHPF;

        /// <summary>iniファイル.WakeupSettingsのHPF-フレーム値</summary>
        public int WakeUpSettingsHPFFreq;

        /// <summary>iniファイル.WakeupSettingsのSensitivity</summary>
        public int WakeUpSettingsSensitivity;

        /// <summary>iniファイル.MeasurementSettingsのResolution</summary>
        public int MeasurementSettingsResolution;

        /// <summary>iniファイル.MeasurementSettingsのHPF</summary>
        public int MeasurementSettingsHPF;

        /// <summary>iniファイル.MeasurementSettingsのHPF-フレーム値</summary>
        public int MeasurementSettingsHPFFreq;

        /// <summary>iniファイル.MeasurementSettingsのMeasurementFreq</summary>
        public int MeasurementSettingsMeasurementFreq;

        /// <summary>iniファイル.FileInformationのFileName</summary>
        public string FileInformationFileName;

        /// <summary>iniファイル.FileInformationのVersion</summary>
        public string FileInformationVersion;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ALVERO010Inifile(string iniFile) : base(iniFile)
        {
            // Each integer is read with a default of -1, which lies outside every range Verify
            // accepts, so a missing key makes Verify return false.
            WakeUpSettingsHPF = GetProfileInt(WakeupSettings, HPF, -1);
            WakeUpSettingsHPFFreq = GetProfileInt(WakeupSettings, HPFFreq, -1);
            WakeUpSettingsSensitivity = GetProfileInt(WakeupSettings, Sensitivity, -1);
            MeasurementSettingsResolution = GetProfileInt(MeasurementSettings, Resolution, -1);
            MeasurementSettingsHPF = GetProfileInt(MeasurementSettings, HPF, -1);
            MeasurementSettingsHPFFreq = GetProfileInt(MeasurementSettings, HPFFreq, -1);
            MeasurementSettingsMeasurementFreq = GetProfileInt(MeasurementSettings, MeasurementFreq, -1);
            // Strings default to empty, and Verify treats an empty file name or version as a file
            // that is not a target.
            FileInformationFileName = GetProfileString(FileInformation, InfoFileName, "");
            FileInformationVersion = GetProfileString(FileInformation, Version, "");
        }

        /// <summary>
        /// 接続確認を行い、リリース所定のファイルなのか確認結果を返す
        /// </summary>
        /// <param name="state">ALVERO010Modelのステータス</param>
        /// <returns>接続確認結果</returns>
        /// 取得できなかった場合は-1になっているため、検査に引っかからない値を設定しています。
        /// 失敗した際、どの処理でエラーになっているか明記するため、if文は分けている。
        public bool Verify(ALVERO010Model.STATE state)
        {
            // Starts true and is only ever cleared; every check runs even after one fails, and any
            // single failure makes the whole result false.
            bool result = true;

            // 接続されていたらiniファイルの検査をする
            if (state == ALVERO010Model.STATE.CONNECTED)
            {
                // 値が0か1じゃなかったら不正なiniファイル
                if (WakeUpSettingsHPF != 0 && WakeUpSettingsHPF != 1)
                {
                    // HPF must be exactly 0 or 1; the -1 default and any other number fail.
                    result = false;
                }

                // 値がRangeから外れていたら不正なiniファイル
                if (WakeUpSettingsHPFFreq < 0 || WakeUpSettingsHPFFreq > 3)
                {
                    // Accepted HPFFreq range is 0 to 3 inclusive; for example 3 passes, while 4 or
                    // the -1 default fails.
                    result = false;
                }

                // 値がRangeから外れていたら不正なiniファイル
                if (WakeUpSettingsSensitivity < 0 || WakeUpSettingsSensitivity > 100)
                {
                    // Sensitivity accepts 0 to 100 inclusive.
                    result = false;
                }

                // 値がRangeから外れていたら不正なiniファイル
                if (MeasurementSettingsResolution < 0 || MeasurementSettingsResolution > 2)
                {
                    // Resolution accepts only 0, 1 or 2.
                    result = false;
                }

                // 値が0か1じゃなかったら不正なiniファイル
                if (MeasurementSettingsHPF != 0 && MeasurementSettingsHPF != 1)
                {
                    // Same 0-or-1 rule as the wake-up HPF, applied to the MeasurementSettings copy
                    // of the key.
                    result = false;
                }

                // 値がRangeから外れていたら不正なiniファイル
                if (MeasurementSettingsHPFFreq < 0 || MeasurementSettingsHPFFreq > 3)
                {
                    result = false;
                }

                // 値がRangeから外れていたら不正なiniファイル
                if (MeasurementSettingsMeasurementFreq < 0 || MeasurementSettingsMeasurementFreq > 9)
                {
                    // MeasurementFreq accepts the whole range 0 to 9 inclusive.
                    result = false;
                }

                // 値が空欄やデフォルトのままの場合、「対象外ファイル」と判定する
                if (FileInformationFileName == "")
                {
                    // Compared with the empty default, so a key present with an empty value fails
                    // the same way as a missing key.
                    result = false;
                }

                // 値が空欄やデフォルトのままの場合、「対象外ファイル」と判定する
                if (FileInformationVersion == "")
                {
                    result = false;
                }
            }
            else
            {
                // Any state other than CONNECTED fails without looking at the fields.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// iniファイル内に出力する
        /// </summary>
        /// <param name="InifileSaveFilePath">出力先のパス</param>
        public void OutputInifile(string InifileSaveFilePath)
        {

            // 書き込まれるのはDST-010側の仕様に合わせている
            WriteProfileString(WakeupSettings, HPF, this.WakeUpSettingsHPF.ToString(), InifileSaveFilePath);
            // Values go to the path passed in, not to FileName, so the loaded file stays unchanged
            // unless the two paths match; integers are written as decimal text.
            WriteProfileString(WakeupSettings, HPFFreq, this.WakeUpSettingsHPFFreq.ToString(), InifileSaveFilePath);
            WriteProfileString(WakeupSettings, Sensitivity, this.WakeUpSettingsSensitivity.ToString(), InifileSaveFilePath);
            WriteProfileString(MeasurementSettings, Resolution, this.MeasurementSettingsResolution.ToString(), InifileSaveFilePath);
            WriteProfileString(MeasurementSettings, HPF, this.MeasurementSettingsHPF.ToString(), InifileSaveFilePath);
            WriteProfileString(MeasurementSettings, HPFFreq, this.MeasurementSettingsHPFFreq.ToString(), InifileSaveFilePath);
            WriteProfileString(MeasurementSettings, MeasurementFreq, this.MeasurementSettingsMeasurementFreq.ToString(), InifileSaveFilePath);
            // String fields are written exactly as held, including an empty string when the key
            // was missing at load.
            WriteProfileString(FileInformation, InfoFileName, FileInformationFileName, InifileSaveFilePath);
            WriteProfileString(FileInformation, Version, FileInformationVersion, InifileSaveFilePath);
        }
    }
}
