/*
 * Groups a list of preset items with an optional selected printer value.
 */
using System.Collections.Generic;

namespace 印刷まとめて君
{
    public class PresetData
    {
        public List<PresetItem> Items { get; set; } = new List<PresetItem>();
        public string? SelectedPrinter { get; set; }
    }
}
