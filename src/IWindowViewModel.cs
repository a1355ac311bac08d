/*
 * View models implementing this expose a map from string keys to string-accepting actions.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MineRel
{
    public interface IWindowViewModel
    {
        /// <summary>文言格納用のMap</summary>
        Dictionary<string, Action<string>> LabelDictionary { get; }
    }
}
