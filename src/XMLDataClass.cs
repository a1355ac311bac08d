/*
 * Defines the classes that XmlSerializer maps XML onto. A ContentsInfo holds the ItemInfo entries,
 * and each entry's Name, Label, Type and Option are read from child elements as strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MineRel
{
    /// <summary>
    /// Because Item uses XmlElement, each Item element sits directly under the root element with no
    /// wrapping list element.
    /// </summary>
    public class ContentsInfo
    {
        /// <summary>
        /// 各項目情報
        /// </summary>
        [XmlElement("Item")]
        public List<ItemInfo> Item { get; set; }
    }

    public class ItemInfo
    {
        /// <summary>
        /// 項目名称
        /// </summary>
        [XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// ラベル
        /// </summary>
        [XmlElement("Label")]
        public string Label { get; set; }

        /// <summary>
        /// コントロールタイプ
        /// </summary>
        [XmlElement("Type")]
        public string Type { get; set; }

        /// <summary>
        /// タイプオプション情報
        /// </summary>
        [XmlElement("Option")]
        public string Option { get; set; }
    }
}
