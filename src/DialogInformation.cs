/*
 * Holds a dialog's message text and the MessageBox button set it should show.
 */
using System;
using System.Windows;

namespace MineRel
{
    public class DialogInformation
    {
        public String DialogMessage { get; set; }
        public MessageBoxButton DialogType { get; set; }
    }
}
