/*
 * Checks that PresetManager writes a preset to a JSON file and reads it back with every field
 * intact, and that loading a file that does not exist returns null rather than throwing.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using Xunit;

namespace 印刷まとめて君.Tests
{
    /// <summary>
    /// プリセットの保存・読み込みのテスト
    /// </summary>
    public class PresetManagerTests
    {
        [Fact]
        public void SaveThenLoad_ReturnsEqualPreset()
        {
            // The two items differ in every field, and the second keeps paper and tray names even
            // though HasCustomSettings is false, so the test shows nothing is dropped or defaulted
            // on the way back.
            var preset = new PresetData { SelectedPrinter = "Printer A" };
            preset.Items.Add(new PresetItem
            {
                IsSelected = true, FilePath = @"C:\docs\a.pdf", Copies = 2, Duplex = Duplex.Vertical,
                HasCustomSettings = true, PaperName = "A4", SourceName = "トレイ1", Landscape = true
            });
            preset.Items.Add(new PresetItem
            {
                IsSelected = false, FilePath = @"C:\docs\b.pdf", Copies = 5, Duplex = Duplex.Simplex,
                HasCustomSettings = false, PaperName = "B5", SourceName = "手差し", Landscape = false
            });
            // A fresh GUID name in the temp folder keeps runs from sharing a file, and finally
            // deletes it even when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                PresetManager.SaveToFile(preset, path);
                var loaded = PresetManager.LoadFromFile(path);

                Assert.NotNull(loaded);
                Assert.Equal(preset.SelectedPrinter, loaded.SelectedPrinter);
                Assert.Equal(preset.Items.Count, loaded.Items.Count);
                for (int i = 0; i < preset.Items.Count; i++)
                {
                    var expected = preset.Items[i];
                    var actual = loaded.Items[i];
                    // Comparing a tuple of all eight fields reports the whole item on a mismatch,
                    // and the index loop also checks that item order survives.
                    Assert.Equal(
                        (expected.IsSelected, expected.FilePath, expected.Copies, expected.Duplex, expected.HasCustomSettings, expected.PaperName, expected.SourceName, expected.Landscape),
                        (actual.IsSelected, actual.FilePath, actual.Copies, actual.Duplex, actual.HasCustomSettings, actual.PaperName, actual.SourceName, actual.Landscape));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadFromFile_MissingFile_ReturnsNull()
        {
            // A new GUID path will not exist, so this pins the null result that
            // LoadPresetButton_Click reports as an unreadable preset.
            Assert.Null(PresetManager.LoadFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")));
        }
    }
}
