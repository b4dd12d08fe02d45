using System.IO;
using System.Text.Json; // System.Text.Json (.NET Core 3.0 or later)

namespace 印刷まとめて君
{
    /// <summary>
    /// プリセットのJSON保存・読み込みを担当する静的クラス
    /// </summary>
    public static class PresetManager
    {
        /// <summary>
        /// プリセットをJSONファイルに保存
        /// </summary>
        /// <param name="preset">保存するPresetData</param>
        /// <param name="filePath">保存先JSONパス</param>
        public static void SaveToFile(PresetData preset, string filePath)
        {
            // JSON のオプション (Indent=trueで書きやすい形式に)
            var jsonOptions = new JsonSerializerOptions
            {
                WriteIndented = true
            };

            // PresetData をシリアライズ
            string jsonString = JsonSerializer.Serialize(preset, jsonOptions);
            // ファイルに書き出し
            File.WriteAllText(filePath, jsonString);
        }

        /// <summary>
        /// JSONファイルからプリセットを読み込む
        /// </summary>
        /// <param name="filePath">プリセットのJSONファイルパス</param>
        /// <returns>PresetData インスタンス (ファイルがない時は null)</returns>
        public static PresetData? LoadFromFile(string filePath)
        {
            // A missing file yields null rather than an exception, so callers must check the
            // result before using it; an unreadable or malformed file still throws.
            if (!File.Exists(filePath))
            {
                // ファイルがない時は null を返す
                return null;
            }

            // ファイルを読み取る
            string jsonString = File.ReadAllText(filePath);

            // JSON からデシリアライズ
            PresetData? preset = JsonSerializer.Deserialize<PresetData>(jsonString);

            // Deserialize can also return null when the file holds the JSON literal null, and a
            // JSON object without an Items key keeps the empty list from the initializer.
            return preset;
        }
    }

    /// <summary>
    /// プリント作業リスト上の1つのタスク項目を表すモデル
    /// </summary>
    public class PrintTaskItem
    {
        /// <summary>
        /// 並び順 (昇順で印刷)
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// 用紙サイズ名 (例: "A4", "B5", "Letter")
        /// </summary>
        public string PaperSize { get; set; }

        /// <summary>
        /// 部数
        /// </summary>
        public int Copies { get; set; }

        /// <summary>
        /// 印刷対象PDFのファイルパス
        /// </summary>
        public string FilePath { get; set; }
    }

    /// <summary>
    /// 印刷プリセットを表すモデル (JSONなどで保存・復元する用)
    /// </summary>
    public class PrintPreset
    {
        /// <summary>
        /// プリセット名 (ユーザ入力)
        /// </summary>
        public string PresetName { get; set; }

        /// <summary>
        /// ターゲットとなるプリンタ名
        /// </summary>
        public string TargetPrinterName { get; set; }

        /// <summary>
        /// プリント一覧 (PDF名、用紙サイズ、部数、並び順など)
        /// </summary>
        public System.Collections.Generic.List<PrintTaskItem> Tasks { get; set; }
            = new System.Collections.Generic.List<PrintTaskItem>();
    }
}
