using System.Collections.Generic;
using System.Windows;

namespace MineRel
{
    /// <summary>
    /// Holds the message boxes of the loaded language file: every item whose Type names a
    /// MessageBoxButton ("OK", "OKCancel") becomes an entry under its Name.
    /// </summary>
    public class DialogModel : ModelBase
    {
        public Dictionary<string, DialogInformation> DialogDict { get; } = new Dictionary<string, DialogInformation>();

        public DialogModel()
        {
            ResetDialogDictionary();
        }

        public void ResetDialogDictionary()
        {
            DialogDict.Clear();
            foreach (ItemInfo item in LabelManager.XmlRoot.Contents.Item)
            {
                if (System.Enum.TryParse(item.Type, out MessageBoxButton button) && System.Enum.IsDefined(typeof(MessageBoxButton), button))
                {
                    DialogDict[item.Name] = new DialogInformation() { DialogMessage = item.Label, DialogType = button };
                }
            }
        }
    }
}
