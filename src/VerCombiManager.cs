using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace MineRel
{
    /// <summary>
    /// Writes and reads the version-combination list (driver and firmware version pairs) as XML.
    /// </summary>
    public static class VerCombiManager
    {
        public static void VerCombiWrite(List<VersionCombinationModel.VersionCombiData> list, string path)
        {
            using (StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8))
            {
                new XmlSerializer(typeof(List<VersionCombinationModel.VersionCombiData>)).Serialize(sw, list);
            }
        }

        /// <summary>
        /// False, with the list left as it was, when the file is missing or unreadable.
        /// </summary>
        public static bool VerCombiLoad(ref List<VersionCombinationModel.VersionCombiData> list, string path)
        {
            try
            {
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    list = (List<VersionCombinationModel.VersionCombiData>)new XmlSerializer(typeof(List<VersionCombinationModel.VersionCombiData>)).Deserialize(sr);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
