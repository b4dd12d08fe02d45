/*
 * Holds one file's print settings; a new item starts selected, with one copy and Duplex.Default,
 * and PaperName and SourceName null.
 */
using System.Drawing.Printing;

namespace 印刷まとめて君
{
    public class PresetItem
    {
        public bool IsSelected { get; set; } = true;
        public string FilePath { get; set; } = string.Empty;
        public string PaperName { get; set; }
        public string SourceName { get; set; }
        public bool Landscape { get; set; }
        public bool HasCustomSettings { get; set; }

        // 部数 (デフォルト: 1)
        public int Copies { get; set; } = 1;

        // 両面印刷を示す列挙値 (初期は Default とする)
        public Duplex Duplex { get; set; } = Duplex.Default;
    }
}
