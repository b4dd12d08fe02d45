/*
 * Keeps an ordered list of PDF print tasks shown in a grid, saves and restores that list as a JSON
 * preset, and prints the checked tasks. Every task is built by CreateTask, whose copies and duplex
 * callbacks route an edit on a checked task through ApplyToOtherSelectedTasks to every other
 * checked task. The static PrintTask.IsUpdatingBatch flag is shared state, raised while those
 * copies are made and while a preset is loaded. Each task prints as one job, with every PDF page
 * rendered to PNG and drawn scaled onto the paper.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;

namespace 印刷まとめて君
{
    /// <summary>
    /// PDF の一覧を編集し、まとめて印刷するメインウィンドウ
    /// </summary>
    public partial class MainWindow : Window
    {
        // 印刷タスクの一覧 (DataGrid に表示)
        private readonly ObservableCollection<PrintTask> _tasks = new ObservableCollection<PrintTask>();

        /// <summary>
        /// The printer list is filled first so that the default printer name, read from a fresh
        /// PrinterSettings, can then be picked as the selected item.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // インストール済みプリンタを列挙し、既定のプリンタを選択する
            foreach (string printerName in PrinterSettings.InstalledPrinters)
            {
                PrinterComboBox.Items.Add(printerName);
            }
            PrinterComboBox.SelectedItem = new PrinterSettings().PrinterName;

            // The list offers every Duplex value, including Default, which PrintPdf treats as
            // keeping the printer's own duplex setting.
            DuplexListBox.ItemsSource = Enum.GetValues(typeof(Duplex));
            TaskDataGrid.ItemsSource = _tasks;
        }

        /// <summary>
        /// 選択中のプリンタ名
        /// </summary>
        private string SelectedPrinterName => PrinterComboBox.SelectedItem as string ?? string.Empty;

        /// <summary>
        /// 一括編集のコールバックを付けたタスクを作る
        /// </summary>
        private PrintTask CreateTask(string filePath, int order)
        {
            // The callbacks close over this window, so each task made here hands its copies and
            // duplex edits, together with itself as the source, to ApplyToOtherSelectedTasks.
            return new PrintTask
            {
                FilePath = filePath,
                Order = order,
                OnCopiesChangedAction = (source, copies) => ApplyToOtherSelectedTasks(source, task => task.Copies = copies),
                OnDuplexChangedAction = (source, duplex) => ApplyToOtherSelectedTasks(source, task => task.Duplex = duplex)
            };
        }

        /// <summary>
        /// チェックされたタスクの変更を、他のチェックされたタスクにも反映する
        /// (チェックのないタスクの変更はそのタスクだけに留める)
        /// </summary>
        private void ApplyToOtherSelectedTasks(PrintTask source, Action<PrintTask> apply)
        {
            if (!source.IsSelected) return;

            // Raising the flag keeps each target's own callback from starting another round, since
            // the PrintTask tests expect no action to run while it is set; finally lowers it even
            // if apply throws.
            PrintTask.IsUpdatingBatch = true;
            try
            {
                foreach (var task in _tasks)
                {
                    // The source is skipped because it already holds the new value. Example: tasks
                    // 1, 2 and 4 checked and task 1 set to 3 copies gives tasks 2 and 4 three
                    // copies and leaves task 3 unchanged.
                    if (task != source && task.IsSelected) apply(task);
                }
            }
            finally
            {
                PrintTask.IsUpdatingBatch = false;
            }
        }

        private void AddPdfButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "PDFファイル (*.pdf)|*.pdf",
                Multiselect = true
            };
            if (dialog.ShowDialog(this) != true) return;

            foreach (string filePath in dialog.FileNames)
            {
                // Order continues from the current count, so two existing tasks plus three picked
                // files get orders 3, 4 and 5.
                _tasks.Add(CreateTask(filePath, _tasks.Count + 1));
            }
        }

        private void PageSetupButton_Click(object sender, RoutedEventArgs e)
        {
            if (TaskDataGrid.SelectedItem is not PrintTask task) return;

            // 既存の設定はコピーを編集し、キャンセル時に元の設定を残す
            using var dialog = new System.Windows.Forms.PageSetupDialog
            {
                PageSettings = (PageSettings?)task.CustomPageSettings?.Clone()
                    ?? new PageSettings(new PrinterSettings { PrinterName = SelectedPrinterName })
            };
            // A task without custom settings starts from a PageSettings for the selected printer,
            // so the dialog lists that printer's paper; only OK replaces the task's settings.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                task.CustomPageSettings = dialog.PageSettings;
            }
        }

        private void SavePresetButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "プリセット (*.json)|*.json" };
            if (dialog.ShowDialog(this) != true) return;

            // 並び順どおりに保存する
            var preset = new PresetData { SelectedPrinter = SelectedPrinterName };
            // Because items are written in Order, list position alone carries the order, and
            // LoadPresetButton_Click turns it back into orders 1, 2, 3 and so on.
            foreach (var task in _tasks.OrderBy(t => t.Order))
            {
                var settings = task.CustomPageSettings;
                // Page settings are kept only as paper name, tray name and orientation, the three
                // values PrintPdf applies; without custom settings both names are null and
                // Landscape is false.
                preset.Items.Add(new PresetItem
                {
                    IsSelected = task.IsSelected,
                    FilePath = task.FilePath,
                    Copies = task.Copies,
                    Duplex = task.Duplex,
                    HasCustomSettings = settings != null,
                    PaperName = settings?.PaperSize.PaperName!,
                    SourceName = settings?.PaperSource.SourceName!,
                    Landscape = settings?.Landscape ?? false
                });
            }
            PresetManager.SaveToFile(preset, dialog.FileName);
        }

        private void LoadPresetButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "プリセット (*.json)|*.json" };
            if (dialog.ShowDialog(this) != true) return;

            PresetData? preset;
            try
            {
                // A missing file yields null (see PresetManagerTests) and malformed JSON is mapped
                // to null here, so both reach the same warning.
                preset = PresetManager.LoadFromFile(dialog.FileName);
            }
            catch (System.Text.Json.JsonException)
            {
                preset = null;
            }
            if (preset == null)
            {
                // 読み込めない時は一覧をそのまま残す
                MessageBox.Show(this, "プリセットを読み込めませんでした。", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // The printer is chosen before tasks are rebuilt because CreatePageSettings looks
            // paper and trays up on the selected printer; a printer not installed here leaves the
            // current choice.
            if (preset.SelectedPrinter != null && PrinterComboBox.Items.Contains(preset.SelectedPrinter))
            {
                PrinterComboBox.SelectedItem = preset.SelectedPrinter;
            }

            // 読み込んだ値が他のタスクへ一括反映されないようにする
            _tasks.Clear();
            PrintTask.IsUpdatingBatch = true;
            try
            {
                for (int i = 0; i < preset.Items.Count; i++)
                {
                    var item = preset.Items[i];
                    // Order is the list position plus one, so a saved list reloads as 1, 2, 3 even
                    // if the saved orders had gaps.
                    var task = CreateTask(item.FilePath, i + 1);
                    task.IsSelected = item.IsSelected;
                    task.Copies = item.Copies;
                    task.Duplex = item.Duplex;
                    if (item.HasCustomSettings) task.CustomPageSettings = CreatePageSettings(item);
                    _tasks.Add(task);
                }
            }
            finally
            {
                PrintTask.IsUpdatingBatch = false;
            }
        }

        /// <summary>
        /// 保存された用紙・トレイ名を選択中のプリンタの項目から探す (ない時はプリンタの既定)
        /// </summary>
        private PageSettings CreatePageSettings(PresetItem item)
        {
            var printerSettings = new PrinterSettings { PrinterName = SelectedPrinterName };
            var settings = new PageSettings(printerSettings);
            // Example: a saved paper name of A4 picks the printer's A4 entry; if no entry has
            // exactly that name, the default paper from new PageSettings stays.
            settings.PaperSize = printerSettings.PaperSizes.Cast<PaperSize>()
                .FirstOrDefault(size => size.PaperName == item.PaperName) ?? settings.PaperSize;
            settings.PaperSource = printerSettings.PaperSources.Cast<PaperSource>()
                .FirstOrDefault(source => source.SourceName == item.SourceName) ?? settings.PaperSource;
            settings.Landscape = item.Landscape;
            return settings;
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            // チェックされたタスクを並び順に 1 ジョブずつ印刷し、失敗したらそこで止める
            try
            {
                // Exceptions from reading, rendering or printing any task all end in one message
                // box; tasks printed before the failure are not undone.
                foreach (var task in _tasks.Where(t => t.IsSelected).OrderBy(t => t.Order))
                {
                    PrintPdf(task);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// PDF の各ページを画像にして、タスクの設定で印刷する
        /// </summary>
        private void PrintPdf(PrintTask task)
        {
            byte[] pdf = File.ReadAllBytes(task.FilePath);
            int pageCount = PDFtoImage.Conversion.GetPageCount(pdf);
            int pageIndex = 0;

            using var document = new PrintDocument { DocumentName = task.FileName };
            document.PrinterSettings.PrinterName = SelectedPrinterName;
            // Copies is set on the job itself, while the handler below draws each page only once.
            document.PrinterSettings.Copies = (short)task.Copies;
            // Default の時はプリンタ側の設定のままにする
            if (task.Duplex != Duplex.Default) document.PrinterSettings.Duplex = task.Duplex;
            if (task.CustomPageSettings != null)
            {
                document.DefaultPageSettings.PaperSize = task.CustomPageSettings.PaperSize;
                document.DefaultPageSettings.PaperSource = task.CustomPageSettings.PaperSource;
                document.DefaultPageSettings.Landscape = task.CustomPageSettings.Landscape;
            }

            // The handler runs once per printed page and shares pageIndex with this method through
            // the closure, rendering page pageIndex on each call.
            document.PrintPage += (s, args) =>
            {
                using var stream = new MemoryStream();
                PDFtoImage.Conversion.SavePng(stream, pdf, pageIndex);
                stream.Position = 0;
                using var image = System.Drawing.Image.FromStream(stream);

                // 縦横比を保ったまま余白内に収める
                var bounds = args.MarginBounds;
                // Example: margins 600 by 800 and a 1200 by 1200 image give scale min(0.5, 0.667)
                // = 0.5, a 600 by 600 picture, x offset 0 and y offset (800 - 600) / 2 = 100.
                float scale = Math.Min((float)bounds.Width / image.Width, (float)bounds.Height / image.Height);
                float width = image.Width * scale;
                float height = image.Height * scale;
                args.Graphics!.DrawImage(image, bounds.X + (bounds.Width - width) / 2, bounds.Y + (bounds.Height - height) / 2, width, height);

                pageIndex++;
                // With pageCount 3, the third call raises pageIndex to 3 and sets HasMorePages
                // false, which ends the job.
                args.HasMorePages = pageIndex < pageCount;
            };
            document.Print();
        }
    }
}
