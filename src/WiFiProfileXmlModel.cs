/*
 * Loads the Windows WLAN profile XML files into objects. The small classes mirror the profile
 * schema (name, SSID, authentication and encryption) for XmlSerializer, and WiFiProfileLoad walks
 * each interface subfolder of the system profile folder, deserializing every .xml file found there
 * into the static WiFiProfilesRoot list.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace MineRel
{
    public class AuthEncryptionInfo
    {
        [XmlElement("authentication")]
        public string Authentication { get; set; }

        [XmlElement("encryption")]
        public string Encryption { get; set; }
    }

    public class MSMInfo
    {
        [XmlElement("security")]
        public SecurityInfo SecurityInfo { get; set; }
    }

    public class SecurityInfo
    {
        [XmlElement("authEncryption")]
        public AuthEncryptionInfo AuthEncryptionInfo { get; set; }
    }

    public class SSIDConfigInfo
    {
        [XmlElement("SSID")]
        public SSIDInfo SSIDInfo { get; set; }
    }

    public class SSIDInfo
    {
        [XmlElement("hex")]
        public string Hex { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The root name and namespace must match the file's root element, or Deserialize throws and
    /// the per-file catch skips that file.
    /// </summary>
    [XmlRoot("WLANProfile", Namespace = "http://www.microsoft.com/networking/WLAN/profile/v1", IsNullable = true)]
    public class WiFiProfilesRoot
    {
        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("SSIDConfig")]
        public SSIDConfigInfo SSIDConfigInfo { get; set; }

        [XmlElement("MSM")]
        public MSMInfo MSMInfo { get; set; }
    }


    public class WiFiProfileXmlModel
    {
        private static string WIFI_PROFILE_FOLDER_PATH { get; } = @"C:\ProgramData\Microsoft\Wlansvc\Profiles\Interfaces\";

        public static List<WiFiProfilesRoot> WiFiProfilesRoot { get; set; }

        /// <summary>
        /// Returns true even when some or all files failed to parse, since per-file errors are
        /// swallowed; it returns false, with the list set to null, only when enumerating the
        /// folders throws, for example when the folder is missing or access is denied.
        /// </summary>
        public static bool WiFiProfileLoad()
        {
            StreamReader sr = null;
            // The list is replaced on every call, so earlier results are dropped even if this load
            // fails.
            WiFiProfilesRoot = new List<WiFiProfilesRoot>();

            try
            {
                string[] profileNameDirectories = Directory.GetDirectories(WIFI_PROFILE_FOLDER_PATH, "*", SearchOption.TopDirectoryOnly);

                foreach (string profileNameDir in profileNameDirectories)
                {
                    string[] profileNameFile = Directory.GetFiles(profileNameDir, "*.xml", SearchOption.TopDirectoryOnly);

                    foreach (string profile in profileNameFile)
                    {
                        try
                        {
                            sr = new StreamReader(profile, Encoding.UTF8);

                            XmlSerializer xs = new XmlSerializer(typeof(WiFiProfilesRoot));

                            XmlReaderSettings settings = new XmlReaderSettings();
                            // With DTDs prohibited, a profile carrying a DOCTYPE throws and is
                            // skipped, and the null resolver keeps the reader from fetching
                            // external resources.
                            settings.DtdProcessing = DtdProcessing.Prohibit;
                            settings.XmlResolver = null;
                            XmlReader reader = XmlReader.Create(sr, settings);

                            WiFiProfilesRoot.Add(xs.Deserialize(reader) as WiFiProfilesRoot);
                        }
                        catch {}
                        finally
                        {
                            // Each file is closed once read, so no handle stays open.
                            if (sr != null)
                            {
                                sr.Close();
                                sr = null;
                            }
                        }
                    }
                }

                return true;
            }
            catch
            {
                // Callers must handle a null list after a false return, not just an empty one.
                WiFiProfilesRoot = null;

                return false;
            }
            finally
            {
                if (sr != null)
                {
                    sr = null;
                }
            }
        }

    }
}
