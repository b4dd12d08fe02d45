/*
 * Pins the PrintTask behaviour the window relies on: a changed Copies or Duplex value calls its
 * callback once and raises PropertyChanged, a repeated value does neither, the static
 * IsUpdatingBatch flag suppresses callbacks but not notifications, and SettingsSummary joins any
 * custom page settings with the duplex label.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using Xunit;

namespace 印刷まとめて君.Tests
{
    /// <summary>
    /// 一括編集と設定サマリーが頼る PrintTask の規則のテスト
    /// </summary>
    public class PrintTaskTests
    {
        [Fact]
        public void CopiesChange_CallsActionAndNotifies_SameValueCallsNothing()
        {
            var calls = new List<(PrintTask, int)>();
            var changed = new List<string?>();
            var task = new PrintTask { OnCopiesChangedAction = (t, copies) => calls.Add((t, copies)) };
            task.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            task.Copies = 3;
            // The second, identical assignment must add nothing to either list.
            task.Copies = 3;

            Assert.Equal(new[] { (task, 3) }, calls);
            Assert.Equal(new[] { nameof(PrintTask.Copies) }, changed);
        }

        [Fact]
        public void DuplexChange_CallsActionAndNotifies_SameValueCallsNothing()
        {
            var calls = new List<(PrintTask, Duplex)>();
            var changed = new List<string?>();
            var task = new PrintTask { OnDuplexChangedAction = (t, duplex) => calls.Add((t, duplex)) };
            task.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            task.Duplex = Duplex.Vertical;
            task.Duplex = Duplex.Vertical;

            Assert.Equal(new[] { (task, Duplex.Vertical) }, calls);
            // Duplex also notifies SettingsSummary since the summary text contains the duplex
            // label, while Copies notifies only itself.
            Assert.Equal(new[] { nameof(PrintTask.Duplex), nameof(PrintTask.SettingsSummary) }, changed);
        }

        [Fact]
        public void WhileUpdatingBatch_NotifiesButCallsNoAction()
        {
            int calls = 0;
            var changed = new List<string?>();
            var task = new PrintTask
            {
                OnCopiesChangedAction = (t, copies) => calls++,
                OnDuplexChangedAction = (t, duplex) => calls++
            };
            task.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The flag is static, so finally must lower it or later tests would run with callbacks
            // switched off.
            PrintTask.IsUpdatingBatch = true;
            try
            {
                task.Copies = 2;
                task.Duplex = Duplex.Simplex;
            }
            finally
            {
                PrintTask.IsUpdatingBatch = false;
            }

            Assert.Equal(0, calls);
            // Contains is used instead of an exact sequence, so extra notifications such as
            // SettingsSummary do not fail this test.
            Assert.Contains(nameof(PrintTask.Copies), changed);
            Assert.Contains(nameof(PrintTask.Duplex), changed);
        }

        [Fact]
        public void SettingsSummary_ShowsDuplexAloneOrWithPageSettings()
        {
            var task = new PrintTask { Duplex = Duplex.Simplex };
            Assert.Equal("片面", task.SettingsSummary);

            task.CustomPageSettings = new PageSettings
            {
                PaperSize = new PaperSize("A4", 827, 1169),
                PaperSource = new PaperSource { SourceName = "トレイ1" },
                Landscape = true
            };
            // The format is paper name / tray name, then (横) when Landscape is true, then / and
            // the duplex label.
            Assert.Equal("A4 / トレイ1 (横) / 片面", task.SettingsSummary);
        }
    }
}
