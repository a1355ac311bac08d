using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace MineRel
{
    /// <summary>
    /// Keeps the infrastructure networks the user connected to, with their keys, in an XML file
    /// beside the program.
    /// </summary>
    public static class InfraHistoryManager
    {
        private static readonly string HISTORY_FILE_PATH = Directory.GetParent(Assembly.GetExecutingAssembly().Location) + "\\InfraHistory.xml";

        /// <summary>
        /// Read from the file on each access; null when there is no readable history.
        /// </summary>
        public static InfraHistoryRoot InfraHistoryRoot
        {
            get
            {
                try
                {
                    using (StreamReader sr = new StreamReader(HISTORY_FILE_PATH, Encoding.UTF8))
                    {
                        InfraHistoryRoot root = new XmlSerializer(typeof(InfraHistoryRoot)).Deserialize(sr) as InfraHistoryRoot;
                        if (root != null && root.InfraHistoryItem == null)
                        {
                            root.InfraHistoryItem = new List<InfraHistoryItem>();
                        }
                        return root;
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Adds the SSID, or gives a known SSID the new key.
        /// </summary>
        public static void InfraHistroyWrite(string ssid, string key)
        {
            InfraHistoryRoot root = InfraHistoryRoot ?? new InfraHistoryRoot() { InfraHistoryItem = new List<InfraHistoryItem>() };
            InfraHistoryItem item = root.InfraHistoryItem.Find(x => x.SSID == ssid);
            if (item == null)
            {
                item = new InfraHistoryItem() { SSID = ssid };
                root.InfraHistoryItem.Add(item);
            }
            item.KEY = key ?? "";

            try
            {
                using (StreamWriter sw = new StreamWriter(HISTORY_FILE_PATH, false, Encoding.UTF8))
                {
                    new XmlSerializer(typeof(InfraHistoryRoot)).Serialize(sw, root);
                }
            }
            catch (System.Exception ex)
            {
                ALVEROLogManager.WriteLogError("InfraHistoryManager.InfraHistroyWrite();  Exception occured >> " + ex.ToString());
            }
        }
    }
}
