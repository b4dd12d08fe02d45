/*
 * Represents one bindable print job: a file path, selection flag, order, copy count, duplex mode
 * and optional page settings, each raising property-change notifications. The Copies and Duplex
 * setters act only on a real change, then pass the new value to optional callbacks unless the
 * static IsUpdatingBatch flag is set, so code that sets the flag can change many tasks without
 * triggering those callbacks. SettingsSummary is derived, so setters that affect it notify it too.
 * CustomPageSettings is excluded from JSON serialization.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Drawing.Printing;

namespace 印刷まとめて君
{
    public class PrintTask : INotifyPropertyChanged
    {
        private bool _isSelected = true;
        private int _order;
        private string _filePath = string.Empty;
        private int _copies = 1;
        private Duplex _duplex = Duplex.Default;
        private PageSettings? _customPageSettings;

        /// <summary>
        /// Static, so it is shared by every PrintTask; while it is true, Copies and Duplex changes
        /// still notify bindings but skip the callbacks.
        /// </summary>
        public static bool IsUpdatingBatch { get; set; } = false;
        /// <summary>
        /// Invoked with this task and the new copy count after a real change.
        /// </summary>
        public Action<PrintTask, int>? OnCopiesChangedAction { get; set; }
        public Action<PrintTask, Duplex>? OnDuplexChangedAction { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public int Order
        {
            get { return _order; }
            set { _order = value; OnPropertyChanged(nameof(Order)); }
        }

        public string FilePath
        {
            get { return _filePath; }
            // FileName is derived from FilePath, so both notifications are raised.
            set { _filePath = value; OnPropertyChanged(nameof(FilePath)); OnPropertyChanged(nameof(FileName)); }
        }

        /// <summary>
        /// Returns only the last path segment, e.g. "C:\docs\a.pdf" gives "a.pdf"; an empty or null
        /// path gives "".
        /// </summary>
        public string FileName => string.IsNullOrEmpty(FilePath) ? "" : System.IO.Path.GetFileName(FilePath);

        /// <summary>
        /// このタスクの印刷部数
        /// </summary>
        public int Copies
        {
            get { return _copies; }
            set 
            { 
                // Assigning the current value raises no event and no callback.
                if (_copies != value) {
                    _copies = value; 
                    OnPropertyChanged(nameof(Copies));
                    // The callback is skipped while a batch update is in progress.
                    if (!IsUpdatingBatch) OnCopiesChangedAction?.Invoke(this, _copies);
                }
            }
        }

        /// <summary>
        /// このタスクの両面印刷設定
        /// </summary>
        public Duplex Duplex
        {
            get { return _duplex; }
            set 
            { 
                if (_duplex != value) {
                    _duplex = value; 
                    OnPropertyChanged(nameof(Duplex));
                    // SettingsSummary includes the duplex label, so it is re-notified.
                    OnPropertyChanged(nameof(SettingsSummary));
                    if (!IsUpdatingBatch) OnDuplexChangedAction?.Invoke(this, _duplex);
                }
            }
        }

        /// <summary>
        /// 独自のページ設定（用紙、トレイなど）
        /// </summary>
        [JsonIgnore]
        public PageSettings? CustomPageSettings
        {
            get { return _customPageSettings; }
            set 
            { 
                // There is no equality check here, so every assignment, even of the same object,
                // raises both notifications.
                _customPageSettings = value; 
                OnPropertyChanged(nameof(CustomPageSettings));
                OnPropertyChanged(nameof(SettingsSummary));
            }
        }

        /// <summary>
        /// 表示用の設定サマリー文字列
        /// </summary>
        public string SettingsSummary
        {
            get
            {
                // Any Duplex value other than the three listed, including Default, shows the
                // standard label.
                var basic = Duplex switch {
                    Duplex.Vertical => "両面(長辺)",
                    Duplex.Horizontal => "両面(短辺)",
                    Duplex.Simplex => "片面",
                    _ => "標準"
                };
                // Without custom page settings only the duplex label is shown.
                if (CustomPageSettings == null) return basic;
                
                // A missing paper size or source falls back to the automatic label; e.g. paper
                // "A4", no source, portrait, Simplex gives "A4 / 自動 (縦) / 片面".
                var size = CustomPageSettings.PaperSize?.PaperName ?? "自動";
                var tray = CustomPageSettings.PaperSource?.SourceName ?? "自動";
                var orient = CustomPageSettings.Landscape ? "横" : "縦";
                return $"{size} / {tray} ({orient}) / {basic}";
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
