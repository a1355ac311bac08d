/*
 * Wraps the Win32 private-profile functions. One ini file path, fixed at construction, can be read
 * as integers or strings, while writes go to whichever path the caller names. Every read goes to
 * the file through the API on each call; nothing is cached in this class.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

using System.Windows;

namespace MineRel.Manager
{
    public class Inifile
    {
        //iniファイルの読み込み
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern uint GetPrivateProfileInt(
           string lpAppName,
           string lpKeyName,
           int lpDefault,
           string lpFileName);

        //iniファイルの読み込み（string型で返す）
        [DllImport("kernel32.dll")]
        public static extern uint GetPrivateProfileString(
           string lpAppName,
           string lpKeyName,
           string lpDefault,
           System.Text.StringBuilder lpReturnedString,
           uint nSize,
           string lpFileName);

        //iniファイルの書き込み
        [DllImport("kernel32.dll")]
        private static extern int WritePrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            string lpFileName);

        /// <summary>
        /// iniファイルの名前を返します。
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The path is kept as given and is used only by the two read methods.
        /// </summary>
        public Inifile(string _fileName)
        {
            FileName = _fileName;
        }

        /// <summary>
        /// iniファイルの値を読み込みます。<br/>
        /// [例]GetProfileInt("setting", "soundOnly", 0)<br/>
        /// </summary>
        /// <param name="section">セクション名 [設定のセクション]</param>
        /// <param name="key">キー名 [サウンドのみで再生]</param>
        /// <param name="defValue">キーの値が見つからなかった場合の代替値</param>
        /// <returns>キーの値</returns>
        public int GetProfileInt(string section, string key, int defValue)
        {
            // The API returns an unsigned value; the cast turns a default of -1, returned as
            // 4294967295, back into -1.
            return (int)GetPrivateProfileInt(section, key, defValue, this.FileName);
        }

        /// <summary>
        /// iniファイルの値を読み込みます。<br/>
        /// [例]GetProfileString("setting", "soundOnly", "0")<br/>
        /// </summary>
        /// <param name="section">セクション名 [設定のセクション]</param>
        /// <param name="key">キー名 [サウンドのみで再生]</param>
        /// <param name="defValue">キーの値が見つからなかった場合の代替値</param>
        /// <returns>キーの値</returns>
        public string GetProfileString(string section, string key, string defValue)
        {
            // A 1024-character buffer caps the result, so longer values come back cut short, and a
            // missing key yields defValue.
            StringBuilder sb = new StringBuilder(1024);
            GetPrivateProfileString(section, key, defValue, sb, Convert.ToUInt32(sb.Capacity), this.FileName);
            return sb.ToString();
        }

        /// <summary>
        /// iniファイルに値を書き込みます。<br/>
        /// [例]WriteProfileString("setting", "soundOnly", "1", iniFName)<br/>
        /// </summary>
        /// <param name="section">セクション名 [設定のセクション]</param>
        /// <param name="key">キー名 [サウンドのみで再生]</param>
        /// <param name="value">値</param>
        public void WriteProfileString(string section, string key, string value, string saveFileName)
        {
            // Writes to saveFileName rather than FileName, so values loaded from one file can be
            // saved under another path.
            WritePrivateProfileString(section, key, value, saveFileName);
        }
    }
}
