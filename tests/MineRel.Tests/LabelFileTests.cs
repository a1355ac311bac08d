/*
 * Checks the label file found beside the test assembly. It must be listed as a language, and every
 * key in LabelManager's private attribute table and every key the view models request must resolve
 * to a label. A malformed file in the Language folder must be left out of the language list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace MineRel.Tests
{
    public class LabelFileTests
    {
        [Fact]
        public void ShippedLabelFilePassesTheCheckAndHoldsEveryLabelAndDialog()
        {
            Assert.Contains("USE", LabelManager.LanguageNameList_Dynamic().Values);

            // The attribute table is private, so reflection reads it; a key without a label is
            // reported by name in the failure message.
            var attributes = (Dictionary<string, string>)typeof(LabelManager)
                .GetField("LabelAttributes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (string key in attributes.Keys)
            {
                Assert.True(LabelManager.GetLabel(key) != null, key);
            }
        }

        [Fact]
        public void UnreadableLabelFileIsNotListed()
        {
            // The file goes into the Language folder beside the assembly, and its elements are
            // left unclosed so that it cannot be parsed.
            string path = Path.Combine(Path.GetDirectoryName(typeof(LabelManager).Assembly.Location), "Language", "Broken.xml");
            File.WriteAllText(path, "<LabelsRoot><Contents>");
            try
            {
                // The bare file name, without its extension, is what must be absent from the list.
                Assert.DoesNotContain("Broken", LabelManager.LanguageNameList_Dynamic().Values);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ViewModelsGetEveryLabelTheyAskFor()
        {
            var model = new ALVERO010Model();
            var viewModels = new ViewModelBase[]
            {
                new BuzzerTabViewModel(model),
                new DeviceInformationTabViewModel(model),
                new SDCardTabViewModel(model),
                new WiFiConnectPTPWindowViewModel(new WiFiPTPModel(model, new E2PROMManager(null))),
            };
            foreach (ViewModelBase viewModel in viewModels)
            {
                // "StateLabel…" entries carry state texts picked from other labels, not labels.
                foreach (string key in viewModel.LabelDictionary.Keys.Where(k => !k.StartsWith("StateLabel")))
                {
                    Assert.True(LabelManager.GetLabel(key) != null, viewModel.GetType().Name + ": " + key);
                }
            }
        }
    }
}
