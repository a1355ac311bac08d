using System.Collections.Generic;
using System.Xml.Serialization;

namespace MineRel
{
    /// <summary>
    /// InfraHistoryItem
    /// </summary>
    public class InfraHistoryItem
    {
        /// <summary>
        /// SSID
        /// </summary>
        [XmlElement("SSID")]
        public string SSID { get; set; }

        /// <summary>
        /// Key
        /// </summary>
        [XmlElement("KEY")]
        public string KEY { get; set; }
    }

    /// <summary>
    /// InfraHistoryRoot
    /// </summary>
    [XmlRoot("InfraHistory")]
    public class InfraHistoryRoot
    {
        /// <summary>
        /// InfraHistoryItemList
        /// </summary>
        [XmlElement("item")]
        public List<InfraHistoryItem> InfraHistoryItem { get; set; }
    }
}
