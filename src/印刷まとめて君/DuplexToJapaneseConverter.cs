/*
 * Converts a Duplex enum value into a Japanese label for one-way WPF binding. Convert picks a
 * fixed label for each named member and otherwise falls back to ToString, while ConvertBack always
 * throws.
 */
using System;
using System.Windows.Data;

namespace 印刷まとめて君
{
    // プリンタの Duplex enum を日本語化するコンバータ
    public class DuplexToJapaneseConverter : System.Windows.Data.IValueConverter
    {
        // ListBox の各項目 (Duplex) を日本語表示文字列に変換する

        public object Convert(
            object value,
            System.Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is System.Drawing.Printing.Duplex duplex)
            {
                switch (duplex)
                {
                    case System.Drawing.Printing.Duplex.Default:
                        // printer default
                        return "標準 (プリンタ設定)";
                    case System.Drawing.Printing.Duplex.Simplex:
                        return "片面";
                    case System.Drawing.Printing.Duplex.Vertical:
                        return "両面 (長辺とじ)";
                    case System.Drawing.Printing.Duplex.Horizontal:
                        return "両面 (短辺とじ)";
                    default:
                        // An undefined numeric value, such as (Duplex)7, falls through to here and
                        // displays as "7".
                        return duplex.ToString();
                }
            }
            // Values that are not Duplex show their own text, and null becomes an empty string, so
            // the target never receives null.
            return value?.ToString() ?? "";
        }

        public object ConvertBack(
            object value,
            System.Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // 表示専用のため逆変換はサポートしない
            throw new System.NotSupportedException();
        }
    }
}
