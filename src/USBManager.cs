using System;
using System.Management;
using System.Threading;
using System.Collections.Concurrent;

namespace MineRel
{
    public static class USBManager
    {
        /// <summary>
        /// ALVERO_010の接続状態が変わったことを知らせるキュー
        /// </summary>
        static ConcurrentQueue<int> device_change;

        /// <summary>
        /// ALVERO_010の接続状態
        /// </summary>
        static bool ALVERO010_Founded;

        /// <summary>
        /// The initial token forces the first FindALVERO_010 call to run a real WMI search instead
        /// of returning the cached false.
        /// </summary>
        static USBManager()
        {
            // ALVERO_010の接続状態が変わったことを知らせるキュー
            device_change = new ConcurrentQueue<int>();

            // ALVERO_010の接続状態
            ALVERO010_Founded = false;

            // 初めて実行するときはデバイスリストも更新する
            device_change.Enqueue(1);
        }

        /// <summary>
        /// ALVERO_010のデバイス(StandardUSB Serial Emulator USB Driver)とOSの認識をして、ALVERO_010の通信が出来るかを調べる
        /// </summary>
        /// <returns></returns>
        public static Boolean FindALVERO_010()
        {
            int change;
            // With no pending token the cached state is returned without querying WMI. Each
            // CheckALVERO_010 call allows one fresh search.
            if (device_change.TryDequeue(out change))
            {
                Boolean IsFound = FindUSBDevice("ALVERO-010 USB Driver");
                if (IsFound)
                {
                    // An unchanged result is checked again after 500 ms so that a transient state
                    // change is not missed.
                    if (IsFound == ALVERO010_Founded)
                    {
                        System.Threading.Thread.Sleep(500);
                        IsFound = FindUSBDevice("ALVERO-010 USB Driver");
                    }
                }
                else
                {
                    // SYMファイルを2つ用意したうちの別のドライバ
                    IsFound = FindUSBDevice("ALVERO-010 USB Driver 2");

                    if (IsFound == ALVERO010_Founded)
                    {
                        System.Threading.Thread.Sleep(500);
                        IsFound = FindUSBDevice("ALVERO-010 USB Driver 2");
                    }
                }

                // A "not found" matching the previous "not found" is retried once against the
                // first driver name only.
                if ((IsFound) == false && IsFound == ALVERO010_Founded)//裏でデータ通信したまま、ふたが閉じたとき、数回に1回windowsが誤検出するので、適当なsleepで回避.
                {
                    System.Threading.Thread.Sleep(500);
                    IsFound = FindUSBDevice("ALVERO-010 USB Driver");
                }

                ALVERO010_Founded = IsFound;
            }
            return ALVERO010_Founded;
        }

        /// <summary>
        /// ALVERO_010の接続状態を変更する
        /// </summary>
        public static void CheckALVERO_010()
        {
            device_change.Enqueue(1);
        }

        private static Boolean FindUSBDevice(string devName)
        {
            Boolean isFound = false;
            // Backslashes and single quotes are escaped so that the name stays inside the WQL
            // string literal.
            string escapedName = devName.Replace("\\", "\\\\").Replace("'", "\\'");
            using (ManagementObjectSearcher s = new ManagementObjectSearcher
                  (@"Select * From Win32_PnPEntity where Caption='" + escapedName + "'"))
            {
                // USB デバイス一覧取得
                ManagementObjectCollection moc = s.Get();
                foreach (ManagementObject mo in moc)
                {
                    // An exact caption comparison after the WQL filter.
                    if (devName.Equals((string)mo.GetPropertyValue("Caption")))
                    {
                        isFound = true;
                        break;
                    }
                }
                moc.Dispose();
            }
            return isFound;
        }
    }
}
