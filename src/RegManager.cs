/*
 * Stores per-user connection and display settings as values under one HKEY_CURRENT_USER key: IP
 * address, serial number, port, timeouts, priorities, language, trace log type and model number.
 * It also reads library and firmware paths, an installer version and two presence markers from
 * other keys. Each property opens its key, reads or writes one value and closes it. Errors are
 * logged through ALVEROLogManager and turn into a fallback value (empty, null, 0 or false) rather
 * than an exception. Initialize should run first: it creates the per-user key, which the setters
 * never create, and writes defaults for settings whose getters report 0 or empty. GetLanguagePath
 * turns the stored language name into an XML path beside the executing assembly, falling back to
 * GetLanguagePathDefault, which picks a name from app.config by UI culture and stores it.
 */
namespace MineRel
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Globalization;
    using System.Reflection;
    using System.Configuration;
    using Microsoft.Win32;

    /// <summary>
    /// Class for using Registory information
    /// </summary>
    public static class RegManager
    {
        /// <summary>
        /// Registor pass of key
        /// </summary>
        private static string REG_PATH_CURRENT_USER
        {
            // Every per-user getter and setter, Initialize, GetLanguagePath and DeleteTraceLogType
            // open this subkey of HKEY_CURRENT_USER. Only Initialize creates it, so a setter
            // called before the key exists only logs an error from its catch.
            get { return @"Software\VALDERIA CORPORATION\ALVERO-010"; }
        }

        /// <summary>
        /// Property of ALVERO-010.dll path in 32bit OS (SAE J2534-04)
        /// </summary>
        private static string REG_PATH_LOCAL_MACHINE_32_0404
        {
            // LibraryPath_0404 and FirmwarePath open this through the 32-bit view of
            // HKEY_LOCAL_MACHINE, so on 64-bit Windows the lookup lands in the redirected 32-bit
            // part of the hive.
            get { return @"SOFTWARE\PassThruSupport.04.04\VALDERIA CORPORATION - ALVERO-010"; }
        }

        /// <summary>
        /// Property of ALVERO-010.dll path in 32bit OS (SAE J2534-05)
        /// </summary>
        private static string REG_PATH_LOCAL_MACHINE_32_0500
        {
            // Only LibraryPath_0500 reads this key. Both keys hold a FunctionLibrary value, so the
            // two library properties can return different paths.
            get { return @"SOFTWARE\PassThruSupport.05.00\VALDERIA CORPORATION - ALVERO-010"; }
        }

        /// <summary>
        /// Property of the registory path of uninstaller information
        /// </summary>
        private static string REG_PATH_UNINSTALL
        {
            // The path already names the 32-bit node, so InstallerVersion opens it through
            // Registry.LocalMachine without choosing a registry view.
            get { return @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"; }
        }

        /// <summary>
        /// Property of the registory key "DisplayName"
        /// </summary>
        private static string REG_KEY_INSTALLER_NAME
        {
            get { return "DisplayName"; }
        }

        /// <summary>
        /// Property of the registory key "DisplayVersion"
        /// </summary>
        private static string REG_KEY_INSTALLER_VERSION
        {
            get { return "DisplayVersion"; }
        }

        /// <summary>
        /// Property of ALVERO-010_ToolBox Installer name
        /// </summary>
        private static string ALVERO010_INSTALLER_NAME
        {
            // InstallerVersion compares each uninstall entry's DisplayName with this text using
            // ordinal, case-sensitive equality, so a name that differs only in case or spacing is
            // not matched.
            get { return "ALVERO-010 DriverUtility"; }
        }

        /// <summary>
        /// Registor key name of Language selection
        /// </summary>
        private static string REG_KEY_LANGUAGE
        {
            get { return "Language"; }
        }

        /// <summary>
        /// Registor key name of Bluetooth mode port no
        /// </summary>
        private static string REG_KEY_BLUETOOTH_COMPORT
        {
            get { return "COMport"; }
        }

        /// <summary>
        /// Registry key name of CommTimeout
        /// </summary>
        private static string REG_KEY_TIMEOUT
        {
            get { return "CommTimeout"; }
        }

        /// <summary>
        /// Registor key name of Last time Serial No
        /// </summary>
        private static string REG_KEY_SERIAL_NO
        {
            get { return "SerialNo"; }
        }

        /// <summary>
        /// Registor key name of ALVERO-010.dll path
        /// </summary>
        private static string REG_KEY_ALVERO_DLL
        {
            get { return "FunctionLibrary"; }
        }

        /// <summary>
        /// Registor key name of Firmware path
        /// </summary>
        private static string REG_KEY_FW_PATH
        {
            get { return "FirmwarePass"; }
        }

        /// <summary>
        /// Registor key name of IP address
        /// </summary>
        private static string REG_KEY_IPADDRESS
        {
            get { return "IPAddress"; }
        }

        /// <summary>
        /// Registor key name of connect priority
        /// </summary>
        private static string REG_KEY_CONN_PRIORITY
        {
            get { return "ConnPri"; }
        }

        /// <summary>
        /// Registor key name of TraceLog type
        /// </summary>
        private static string REG_KEY_TRACELOGTYPE
        {
            get { return "TraceLogType"; }
        }

        /// <summary>
        /// Registor key name of port no
        /// </summary>
        private static string REG_KEY_PORT_NO
        {
            get { return "PortNo"; }
        }

        /// <summary>
        /// Default port no
        /// </summary>
        private static int REG_PORT_NO_DEFAULT
        {
            // Initialize writes this when PortNo reads 0, which covers an absent value, a value
            // not stored as a DWORD, and a missing key alike.
            get { return 60702; }
        }

        /// <summary>
        /// Registor key name of WiFi first priority
        /// </summary>
        private static string REG_KEY_WIFI_PRIORITY
        {
            get { return "WiFi_priority"; }
        }

        /// <summary>
        /// Default WiFi priority value
        /// </summary>
        private static string REG_WIFI_PRIORITY_DEFAULT
        {
            // Kept as text rather than a number because WiFiPriority reads and writes its value as
            // a string. Initialize writes it whenever that getter returns empty.
            get { return "0"; }
        }

        /// <summary>
        /// Registry key name of UDP_Retry
        /// </summary>
        private static string REG_KEY_UDP_RETRY
        {
            get { return "UDP_Retry"; }
        }

        /// <summary>
        /// Default value of REG_KEY_UDP_RETRY
        /// </summary>
        private static int REG_UDP_RETRY_DEFAULT
        {
            // Initialize writes 2 when UDP_Retry reads 0.
            get { return 2; }
        }

        /// <summary>
        /// Registry key name of UDP_Timeout
        /// </summary>
        private static string REG_KEY_UDP_TIMEOUT
        {
            get { return "UDP_Timeout"; }
        }

        /// <summary>
        /// Default value of REG_KEY_UDP_TIMEOUT
        /// </summary>
        private static int REG_UDP_TIMEOUT_DEFAULT
        {
            // Initialize writes 500 when UDP_Timeout reads 0.
            get { return 500; }
        }

        /// <summary>
        /// Registor key name of Bluetooth mode com port(Perf)
        /// </summary>
        private static string REG_PERF_BLUETOOTH_PC_COMPORT_KEY
        {
            get { return "BthModem"; }
        }

        /// <summary>
        /// Bluetooth PC com port prefix
        /// </summary>
        private static string REG_PREF_BLUETOOTH_COMPORT
        {
            get { return @"\\.\"; }
        }

        /// <summary>
        /// Ethrenet and WiFi connection timeout({0}ms)
        /// </summary>
        private static int REG_TIMEOUT
        {
            get { return 2000; }
        }

        /// <summary>
        /// AP scan timeout({0}ms)
        /// </summary>
        private static int REG_AP_SCAN_TIMEOUT
        {
            get { return 30000; }
        }

        /// <summary>
        /// Registor default value of Timeout
        /// </summary>
        private static int REG_TIMEOUT_DEFAULT
        {
            // Initialize writes 10000 when Timeout reads 0. The Timeout property documents its
            // unit as milliseconds, so this default is ten seconds.
            get { return 10000; }
        }

        /// <summary>
        /// Registor default value of connect priority
        /// </summary>
        private static int REG_KEY_CONN_PRIORITY_DEFAULT
        {
            // Initialize writes 1 when ConnPriority reads 0. Being non-zero, it passes the zero
            // check in the ConnPriority setter.
            get { return 1; }
        }

        /// <summary>
        /// Registor key name of Model_Number
        /// </summary>
        private static string REG_KEY_MODEL_NUMBER
        {
            get { return "Model_Number"; }
        }

        /// <summary>
        /// Registor default value of Language selection
        /// </summary>
        private static string DEFAULT_LANGUAGE
        {
            // GetLanguagePathDefault uses this when app.config has no Language_default entry,
            // giving the file Language\USE.xml next to the executing assembly.
            get { return "USE"; }
        }

        /// <summary>
        /// Property of the registry path of installed SSM4 information (SSM4 <= ver2)
        /// </summary>
        private static string REG_PATH_LOCAL_MACHINE_SSM4
        {
            // SSM4_Exist opens this through Registry.LocalMachine. The 32-bit node is named in the
            // path itself rather than chosen through a registry view.
            get { return @"SOFTWARE\WOW6432Node\VALDERIA CORPORATION\VELRENIA Select Monitor 4"; }
        }

        /// <summary>
        /// Property of the registory key "Destination"(SSM4 <= ver2)
        /// </summary>
        private static string REG_KEY_SSM4_DESTINATION
        {
            get { return "Destination"; }
        }

        /// <summary>
        /// Property of the registory path "For 'SOLNERA Development'"
        /// </summary>
        private static string REG_KEY_SOLNERA_FLAG
        {
            // Solnera_Flag opens this path under HKEY_CURRENT_USER and only checks that the key
            // exists; no value inside it is read.
            get { return @"SOFTWARE\Solnera Motors, Ltd.\Kawasaki Vehicle Communication System"; }
        }

        /// <summary>
        /// Property of ALVERO-010.dll path
        /// </summary>
        /// <returns>Path of ALVERO-010.dll</returns>
        public static string LibraryPath_0404
        {
            // Returns empty when the 04.04 key or its FunctionLibrary value is absent, or when
            // reading fails, so callers see empty for both "not present" and "unreadable".
            get
            {
                // Set result empty
                string result = "";

                // Make registor path
                string regPath = RegManager.REG_PATH_LOCAL_MACHINE_32_0404;
                // Both keys sit in using blocks, so they are disposed even when a read throws. The
                // catch then logs and the empty initial result is returned.
                try
                {
                    // Registry32 selects the 32-bit view whatever the bitness of this process, so
                    // 32-bit and 64-bit builds read the same key.
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        using (RegistryKey rk = hklm.OpenSubKey(regPath))
                        {
                            // OpenSubKey returns null for a missing key instead of throwing, so
                            // this branch is the ordinary absent case: it logs and leaves result
                            // empty.
                            if (null != rk)
                            {
                                // The default argument makes an absent FunctionLibrary value come
                                // back as empty. A value of a non-string type makes the string
                                // cast throw InvalidCastException, which the catch handles.
                                result = (string)rk.GetValue(RegManager.REG_KEY_ALVERO_DLL, "");
                            }
                            else
                            {
                                ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + "Unable to get path");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
        }

        /// <summary>
        /// Property of ALVERO-010.dll path
        /// </summary>
        /// <returns>Path of ALVERO-010.dll</returns>
        public static string LibraryPath_0500
        {
            // Follows the same steps as LibraryPath_0404 and differs only in reading the 05.00
            // key. An absent key, absent value or failed read gives empty.
            get
            {
                // Set result empty
                string result = "";

                // Make registor path
                string regPath = RegManager.REG_PATH_LOCAL_MACHINE_32_0500;
                try
                {
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        using (RegistryKey rk = hklm.OpenSubKey(regPath))
                        {
                            if (null != rk)
                            {
                                result = (string)rk.GetValue(RegManager.REG_KEY_ALVERO_DLL, "");
                            }
                            else
                            {
                                ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + "Unable to get path");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
        }

        /// <summary>
        /// Property of ALVERO-010.dll path FirmwarePath
        /// </summary>
        /// <returns>Path of ALVERO-010.dll FirmwarePath</returns>
        public static string FirmwarePath
        {
            get
            {
                // Set result empty
                string result = "";

                // Make registor path
                string regPath = RegManager.REG_PATH_LOCAL_MACHINE_32_0404;
                // Reads the FirmwarePass value from the 04.04 key through the 32-bit view. An
                // absent key or value gives an empty string.
                try
                {
                    using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    {
                        using (RegistryKey rk = hklm.OpenSubKey(regPath))
                        {
                            if (null != rk)
                            {
                                result = (string)rk.GetValue(RegManager.REG_KEY_FW_PATH, "");
                            }
                            else
                            {
                                ALVEROLogManager.WriteLogError("RegManger.LibraryPath(get);" + "  " + "Unable to get path");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.FirmwarePath(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.FirmwarePath(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
        }

        /// <summary>
        /// Property of ALVERO-010_ToolBox installer version
        /// </summary>
        /// <returns>Version of ALVERO-010_ToolBox installer</returns>
        public static string InstallerVersion
        {
            // Result stays empty unless an uninstall entry whose DisplayName equals the expected
            // installer name is found and its version parses.
            get
            {
                // Set result empty
                string result = "";

                // Every subkey under the uninstall path is visited. Any exception ends the whole
                // scan, for example a missing uninstall key, a subkey that cannot be opened, or a
                // non-string DisplayName. Whatever result held at that point is returned.
                try
                {
                    RegistryKey ukey = Registry.LocalMachine.OpenSubKey(RegManager.REG_PATH_UNINSTALL);
                    // Matching continues after a hit, so if several entries carry the same
                    // DisplayName, the last one enumerated decides the result.
                    foreach (string subKeyName in ukey.GetSubKeyNames())
                    {
                        RegistryKey skey = Registry.LocalMachine.OpenSubKey(RegManager.REG_PATH_UNINSTALL + "\\" + subKeyName);
                        string installerName = (string)skey.GetValue(RegManager.REG_KEY_INSTALLER_NAME, "");

                        if (installerName == RegManager.ALVERO010_INSTALLER_NAME)
                        {
                            string version = (string)skey.GetValue(RegManager.REG_KEY_INSTALLER_VERSION, "");
                            // Each dot-separated part is then parsed as an integer and joined
                            // back, dropping leading zeros so versions compare by number:
                            // "01.02.0030" becomes "1.2.30". A part such as "2a" or an empty part
                            // makes int.Parse throw, leaving result unchanged.
                            ALVEROLogManager.WriteLogDebug("RegManager;  Get software version, val = " + version);

                            // convert for compare with version
                            result = String.Join(".", version.Split('.').Select(int.Parse).ToArray());
                            ALVEROLogManager.WriteLogDebug("RegManager;  Convert software version to " + "'" + result + "'");
                        }
                        skey.Close();
                    }
                    ukey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.InstallerVersion(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.InstallerVersion(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
        }

        /// <summary>
        /// Property of IP address
        /// </summary>
        /// <returns>IP address for Ethernet or Wifi</returns>
        public static string IPAddress
        {
            get
            {
                // Set result empty
                string result = "";

                // Without a default argument, GetValue returns null when the key exists but has no
                // IPAddress value, so callers can receive null. Empty comes back only when the key
                // is missing and the null handle throws into the catch.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (string)rkey.GetValue(RegManager.REG_KEY_IPADDRESS);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.IPAddress(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.IPAddress(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            // Opens the key writable. If Initialize has not created it yet, OpenSubKey returns
            // null and the write only produces a log entry. A string is stored as REG_SZ, and a
            // null value makes SetValue throw, which is logged the same way.
            set
            {
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_IPADDRESS, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.IPAddress(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.IPAddress(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of SerialNo
        /// </summary>
        /// <returns>SerialNo for Ethernet connection</returns>
        public static string SerialNo
        {
            get
            {
                // Set result empty
                string result = "";

                // As with IPAddress, an absent SerialNo value returns null rather than empty,
                // while a missing key returns empty after an error log.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (string)rkey.GetValue(RegManager.REG_KEY_SERIAL_NO);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.SerialNo(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.SerialNo(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            // Stores the text exactly as given; no format or length check is made here.
            set
            {
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_SERIAL_NO, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.SerialNo(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.SerialNo(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of connect priority
        /// </summary>
        /// <returns>priority info. 1=Ethernet 2=Wifi</returns>
        public static int ConnPriority
        {
            get
            {
                // Set result empty
                int result = 0;

                // The stored value must be a DWORD: the unboxing cast throws for a string or QWORD
                // value. That failure is logged and yields 0, the same as an absent value.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (int)rkey.GetValue(RegManager.REG_KEY_CONN_PRIORITY, 0);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.ConnPriority(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.ConnPriority(get);" + "  " + ex.ToString());
                }

                // Return priority info
                return result;
            }
            set
            {
                try
                {
                    // Zero is dropped without writing, matching Initialize's use of 0 as "not
                    // set", so this setter cannot clear the priority. Any other value, negatives
                    // included, is written unchecked.
                    if (0 == value)
                    {
                        return;
                    }

                    // An int passed to SetValue is stored as a DWORD, which is the type the
                    // getter's unboxing cast expects.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_CONN_PRIORITY, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.ConnPriority(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.ConnPriority(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of COMport
        /// </summary>
        /// <returns>COMport for Bluetooth connection</returns>
        public static string COMport
        {
            get
            {
                // Set result empty
                string result = "";

                // An absent value returns empty through the default argument. A missing key also
                // returns empty, but through the catch after an error log.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (string)rkey.GetValue(RegManager.REG_KEY_BLUETOOTH_COMPORT, "");
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.COMport(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.COMport(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    // Stores the port text unchanged; its form is not checked here.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_BLUETOOTH_COMPORT, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.COMport(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.COMport(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of Language
        /// </summary>
        /// <returns>Language selection</returns>
        public static string Language
        {
            get
            {
                // Set result empty
                string result = "";

                // Returns the raw stored name, not a file path. GetLanguagePath reads the same
                // value and builds the path from it.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (string)rkey.GetValue(RegManager.REG_KEY_LANGUAGE, "");
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Language(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Language(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    // GetLanguagePathDefault calls this setter, so choosing a default language
                    // also persists it for later runs.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_LANGUAGE, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Language(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Language(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of Timeout
        /// </summary>
        /// <returns>Timeout info [ms]</returns>
        public static int Timeout
        {
            get
            {
                // Set result empty
                int result = 0;

                // Zero doubles as the "not set" marker that makes Initialize write 10000. A
                // non-DWORD value also reads as 0 and is overwritten the same way.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (int)rkey.GetValue(RegManager.REG_KEY_TIMEOUT, 0);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Timeout(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Timeout(get);" + "  " + ex.ToString());
                }

                // Return Timeout info
                return result;
            }
            set
            {
                try
                {
                    // Unlike ConnPriority, 0 is written here, but the next Initialize replaces it
                    // with the default.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_TIMEOUT, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Timeout(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Timeout(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of TraceLog typeo
        /// </summary>
        /// <returns>TraceLog typeo</returns>
        public static string TraceLogType
        {
            get
            {
                // Set result empty
                string result = "";

                // An absent value yields empty. After DeleteTraceLogType removes the value, this
                // getter returns empty again.
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (string)rkey.GetValue(RegManager.REG_KEY_TRACELOGTYPE, "");
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.TraceLogType(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.TraceLogType(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    // Stores the text unchanged; no set of allowed types is checked here.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_TRACELOGTYPE, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.TraceLogType(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.TraceLogType(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of Port No
        /// </summary>
        /// <returns>Port no</returns>
        public static int PortNo
        {
            get
            {
                // Set result empty
                int result = 0;

                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    // Returns 0 for an absent value, a value not stored as a DWORD, or a missing
                    // key. Initialize cannot tell these apart and overwrites all three with 60702.
                    result = (int)rkey.GetValue(RegManager.REG_KEY_PORT_NO, 0);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.PortNo(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.PortNo(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    // The port is written without a range check, so a value outside 0 to 65535 is
                    // stored as given.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_PORT_NO, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.PortNo(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.PortNo(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of WiFi first priority
        /// </summary>
        /// <returns>Wifi first priority enable</returns>
        public static string WiFiPriority
        {
            get
            {
                // Set result empty
                string result1 = "";
                string result2 = "";

                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    // The default "" stands in for an absent value. int.Parse then throws on that
                    // empty text, the failure is logged as an error, and empty is returned.
                    result1 = (string)rkey.GetValue(RegManager.REG_KEY_WIFI_PRIORITY, "");
                    rkey.Close();

                    // int.Parse accepts surrounding white space and a sign, so " 1" or "+0" pass
                    // the check below and are returned in their stored form, not normalised. A
                    // value such as "2" parses but fails the check, so result2 stays empty.
                    int val = int.Parse(result1);

                    // Only '0' or '1' was selected
                    if ((0 == val) || (1 == val))
                    {
                        // registry value only was set
                        result2 = result1;
                    }
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.WiFiPriority(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.WiFiPriority(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result2;
            }
            set
            {
                try
                {
                    // The value is stored as a string and is not checked against 0 or 1 here; only
                    // the getter's filter keeps other values out.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_WIFI_PRIORITY, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.WiFiPriority(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.WiFiPriority(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of UDP_Retry
        /// </summary>
        /// <returns>UDP Retry info</returns>
        public static int UDP_Retry
        {
            get
            {
                // Set result default value
                int result = 0;

                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    // A non-DWORD or absent value reads as 0, which Initialize treats as not set
                    // and replaces with 2.
                    result = (int)rkey.GetValue(RegManager.REG_KEY_UDP_RETRY, 0);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Retry(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Retry(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    // No lower or upper bound is applied to the retry count here.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_UDP_RETRY, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Retry(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Retry(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of REG_KEY_UDP_TIMEOUT
        /// </summary>
        /// <returns>UDP Timeout info</returns>
        public static int UDP_Timeout
        {
            get
            {
                // Set result default value
                int result = 0;

                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    // Works like UDP_Retry: 0 means "not set" to Initialize, which writes 500 in
                    // its place.
                    result = (int)rkey.GetValue(RegManager.REG_KEY_UDP_TIMEOUT, 0);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Timeout(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Timeout(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_UDP_TIMEOUT, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Timeout(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.UDP_Timeout(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Property of Model Number
        /// </summary>
        /// <returns>Model Number string</returns>
        public static string Model_Number
        {
            get
            {
                // Set result empty
                string result = "";

                try
                {
                    // No default is passed, so an absent value yields null, while a missing key
                    // yields empty after an error log. Initialize writes no default for this
                    // value.
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER);
                    result = (string)rkey.GetValue(RegManager.REG_KEY_MODEL_NUMBER);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Model_Number(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Model_Number(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
            set
            {
                try
                {
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                    rkey.SetValue(RegManager.REG_KEY_MODEL_NUMBER, value);
                    rkey.Close();
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Model_Number(set);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Model_Number(set);" + "  " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Reports whether the Destination value exists under the fixed HKEY_LOCAL_MACHINE path;
        /// what that value contains is not used.
        /// </summary>
        public static bool SSM4_Exist
        {
            get
            {
                bool result = false;
                try
                {
                    // A missing key leaves rkey null, so GetValue throws. The catch logs an error
                    // and the result stays false.
                    RegistryKey rkey = Registry.LocalMachine.OpenSubKey(RegManager.REG_PATH_LOCAL_MACHINE_SSM4);
                    string str = (string)rkey.GetValue(RegManager.REG_KEY_SSM4_DESTINATION);
                    rkey.Close();
                    // Any string counts, even an empty one. A value of another type throws on the
                    // cast and gives false.
                    if (null != str)
                    {
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.SSM4_Exist(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.SSM4_Exist(get);" + "  " + ex.ToString());
                }

                return result;
            }
        }

        /// <summary>
        /// Property to check "For Solnera Development System"
        /// </summary>
        /// <returns>Solnera development system exist flag</returns>
        public static bool Solnera_Flag
        {
            get
            {
                // Set result empty
                bool result = false;

                try
                {
                    // Read info flag
                    RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_KEY_SOLNERA_FLAG);
                    // The key's presence alone sets true. A null from OpenSubKey is the ordinary
                    // absent case and logs nothing.
                    if (null != rkey)
                    {
                        rkey.Close();
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Solnera_Flag(get);" + "  " + "Exception occored");
                    ALVEROLogManager.WriteLogError("RegManger.Solnera_Flag(get);" + "  " + ex.ToString());
                }

                // Return Registor information
                return result;
            }
        }

        /// <summary>
        /// Initialization of Registy
        /// </summary>
        public static void Initialize()
        {
            // Must run before any setter, since this is the only place the per-user key is
            // created.
            string regPath = RegManager.REG_PATH_CURRENT_USER;

            try
            {
                // Open registory subkey
                RegistryKey rk_subkey = Registry.CurrentUser.OpenSubKey(regPath);
                // CreateSubKey also creates any missing parent keys along the path, and opens the
                // key instead of failing if it already exists.
                if (null == rk_subkey)
                {
                    // Create registory subkey
                    rk_subkey = Registry.CurrentUser.CreateSubKey(regPath);
                }
                // Null here means creation failed as well. Defaults are skipped because every
                // following write would fail on the missing key.
                if (null == rk_subkey)
                {
                    ALVEROLogManager.WriteLogError("RegManger.Initialize;" + "  " + "Failed to Create <" + regPath + ">");
                    return;
                }
                // The handle is closed before the default checks because each property below opens
                // and closes its own.
                rk_subkey.Close();

                // Set Default Val
                if (0 == RegManager.PortNo)
                {
                    // Example: on first run the key is empty, PortNo reads 0, and 60702 is stored
                    // as a DWORD.
                    RegManager.PortNo = RegManager.REG_PORT_NO_DEFAULT;
                    ALVEROLogManager.WriteLogDebug("RegManger.Initialize;" + "  " + "PortNo >> " + RegManager.REG_PORT_NO_DEFAULT);
                }

                if (0 == RegManager.Timeout)
                {
                    RegManager.Timeout = RegManager.REG_TIMEOUT_DEFAULT;
                    ALVEROLogManager.WriteLogDebug("RegManger.Initialize;" + "  " + "Timeout >> " + RegManager.REG_TIMEOUT_DEFAULT);
                }

                // WiFiPriority is the only text setting given a default here. Its getter returns
                // empty for an absent value and for anything other than 0 or 1, so a stored "5" is
                // replaced with "0".
                if (0 == RegManager.WiFiPriority.Length)
                {
                    RegManager.WiFiPriority = RegManager.REG_WIFI_PRIORITY_DEFAULT;
                    ALVEROLogManager.WriteLogDebug("RegManger.Initialize;" + "  " + "WiFiPriority >> " + RegManager.REG_WIFI_PRIORITY_DEFAULT);
                }

                if (0 == RegManager.UDP_Retry)
                {
                    RegManager.UDP_Retry = RegManager.REG_UDP_RETRY_DEFAULT;
                    ALVEROLogManager.WriteLogDebug("RegManger.Initialize;" + "  " + "UDP_Retry >> " + RegManager.REG_UDP_RETRY_DEFAULT);
                }

                if (0 == RegManager.UDP_Timeout)
                {
                    RegManager.UDP_Timeout = RegManager.REG_UDP_TIMEOUT_DEFAULT;
                    ALVEROLogManager.WriteLogDebug("RegManger.Initialize;" + "  " + "UDP_Timeout >> " + RegManager.REG_UDP_TIMEOUT_DEFAULT);
                }

                // Checked last. A stored 0 can only come from outside this class, since the
                // ConnPriority setter refuses to write 0.
                if (0 == RegManager.ConnPriority)
                {
                    RegManager.ConnPriority = RegManager.REG_KEY_CONN_PRIORITY_DEFAULT;
                    ALVEROLogManager.WriteLogDebug("RegManger.Initialize;" + "  " + "ConnPriority >> " + RegManager.REG_KEY_CONN_PRIORITY_DEFAULT);
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions raised directly in this method, such as opening or
                // creating the key. The property calls above catch and log their own errors and
                // never reach this handler.
                ALVEROLogManager.WriteLogError("RegManger.Initialize;" + "  " + "Exception occored");
                ALVEROLogManager.WriteLogError("RegManger.Initialize;" + "  " + ex.ToString());
            }
        }

        /// <summary>
        /// Method to get DefaultLanguage file name
        /// </summary>
        /// <returns>Language file name for use</returns>
        public static string GetLanguagePath()
        {
            // The value is read directly rather than through the Language property, so a missing
            // key surfaces as NullReferenceException instead of an already-swallowed empty result.
            string regPath = RegManager.REG_PATH_CURRENT_USER;
            string regKey = RegManager.REG_KEY_LANGUAGE;

            string langPath = "";

            try
            {
                // A missing key makes rkey null and GetValue throw NullReferenceException. That is
                // caught below and handled like an empty value.
                RegistryKey rkey = Registry.CurrentUser.OpenSubKey(regPath);
                string val = (string)rkey.GetValue(regKey);
                rkey.Close();
                // Empty and absent values both fall back to the default. The default path also
                // stores the chosen name, so the next call takes the else branch.
                if (null == val || val.Equals(""))
                {
                    langPath = RegManager.GetLanguagePathDefault();
                }
                else
                {
                    // Example: with the assembly in C:\App and a stored value of "ABC", the result
                    // is C:\App\Language\ABC.xml. The file's existence is not checked here.
                    langPath = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\" + "Language" + "\\" + val + ".xml";
                }
            }
            catch (NullReferenceException)
            {
                langPath = RegManager.GetLanguagePathDefault();
            }
            catch (Exception ex)
            {
                // For any other exception langPath stays empty, and that empty path is what gets
                // logged and returned.
                ALVEROLogManager.WriteLogError("RegManger.GetLanguagePath;" + "  " + "Exception occored");
                ALVEROLogManager.WriteLogError("RegManger.GetLanguagePath;" + "  " + ex.ToString());
            }
            ALVEROLogManager.WriteLogInfo("Registory;  LanguagePath >> " + langPath);

            return langPath;
        }

        /// <summary>
        /// Property to get LanguagePath Default
        /// </summary>
        /// <returns>Language file name for use</returns>
        public static string GetLanguagePathDefault()
        {
            // Get Default information
            string currentUICulture = CultureInfo.CurrentUICulture.Name;

            // Write Debug Log
            ALVEROLogManager.WriteLogInfo("Registry;  CurrentUICulture >> " + currentUICulture);

            // Default Language is English
            string language = RegManager.DEFAULT_LANGUAGE;

            // Example: with UI culture "de-DE", Language_default "A" and Language_de-DE "B", the
            // result is "B". Without a Language_de-DE entry it is "A". Without Language_default
            // the culture entry is never consulted and USE remains. Configuration errors are
            // caught without logging, keeping the current name.
            try
            {
                // Check App.config`s DefaultLanguage setting
                if (ConfigurationManager.AppSettings["Language_default"] != null)
                {
                    // The configured default holds unless the UI culture has its own setting.
                    language = ConfigurationManager.AppSettings["Language_default"];
                    // The culture name is used exactly as CultureInfo reports it, e.g. "en-US", so
                    // an entry keyed by the bare language "Language_en" does not match.
                    string key = "Language_" + currentUICulture;
                    if (ConfigurationManager.AppSettings[key] != null)
                    {
                        language = ConfigurationManager.AppSettings[key];
                        // Write Debug Log
                        ALVEROLogManager.WriteLogInfo("Registry;  DefaultLanguage found >> " + language);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Regist for registory
            RegManager.Language = language;

            // The Language setter above only logs a failed write, so this path is returned whether
            // or not the name was stored. The path is built the same way as in GetLanguagePath.
            return Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\" + "Language" + "\\" + language + ".xml";
        }

        /// <summary>
        /// Delete the TraceLog type value from registry
        /// </summary>
        public static void DeleteTraceLogType()
        {
            try
            {
                // Needs a writable handle. If the key does not exist, OpenSubKey returns null and
                // the DeleteValue call throws into the catch.
                RegistryKey rkey = Registry.CurrentUser.OpenSubKey(RegManager.REG_PATH_CURRENT_USER, true);
                // Passing false means an absent TraceLogType value is not an error, so calling
                // this more than once is harmless.
                rkey.DeleteValue(RegManager.REG_KEY_TRACELOGTYPE, false);
                rkey.Close();
            }
            catch (Exception ex)
            {
                ALVEROLogManager.WriteLogError("RegManger.DeleteTraceLogType;" + "  " + "Exception occored");
                ALVEROLogManager.WriteLogError("RegManger.DeleteTraceLogType;" + "  " + ex.ToString());
            }
        }
    }
}
