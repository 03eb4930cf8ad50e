/*
 * Builds the Memory and Disk Health pages as WPF element trees, plus a clickable action chip and a
 * per-process RAM table. The page builders read cached performance data from shared fields
 * (_perfSnap, _perfProcesses, _perfDrives) and collect fresh data when a cache is empty. Only the
 * disk view writes its fresh result back to the cache. The memory view's fallback results are used
 * for that build only. The disk page's Refresh button collects drive data on a worker thread,
 * stores it on the UI thread, then navigates to "DiskHealth" so the page is rebuilt from the new
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Win32;
using System.Diagnostics.Eventing.Reader;
using System.Security.Cryptography;
using WF = System.Windows.Forms;
using Drawing = System.Drawing;
using Management = System.Management;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasPlatform.AtlasApp
    {
        private UIElement BuildMemoryView()
        {
            // A fresh snapshot from the fallback is not written back to _perfSnap, so every build
            // collects again while the cache is still null.
            var snapshot = _perfSnap ?? CollectPerformanceSnapshot();
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            var panel = new StackPanel { Margin = new Thickness(28, 24, 28, 28) };
            scroll.Content = panel;
            panel.Children.Add(new TextBlock { Text = T("Memory", "Memory"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 4) });
            panel.Children.Add(new TextBlock { Text = T("RAM usage now lives inside Guardian", "การใช้ RAM ถูกรวมไว้ใน Guardian แล้ว"), FontSize = 13, Foreground = TxSub(), Margin = new Thickness(0, 0, 0, 18) });

            // Free RAM is clamped at zero, so a used figure above the total shows 0 free rather
            // than a negative size. Example: 16384 MB total and 12288 MB used gives 4096 MB free.
            long ramFreeMb = Math.Max(0L, snapshot.RamTotalMB - snapshot.RamUsedMB);
            var metrics = new WrapPanel();
            // The same percent and free-MB pair is passed to RamColor for the tiles, the card
            // border and the verdict title, so all of them show one consistent color for the
            // current state.
            metrics.Children.Add(AtlasMetricTile("RAM Used", snapshot.RamUsedPercent + "%", RamColor(snapshot.RamUsedPercent, ramFreeMb), Sz(snapshot.RamUsedMB)));
            metrics.Children.Add(AtlasMetricTile(T("Free", "เหลือใช้ได้"), Sz(ramFreeMb), RamColor(snapshot.RamUsedPercent, ramFreeMb), T("of ", "จาก ") + Sz(snapshot.RamTotalMB)));
            panel.Children.Add(metrics);

            var card = new Border { Background = _isDark ? BD("#0B1220") : BD("#F8FAFC"), BorderBrush = BD(RamColor(snapshot.RamUsedPercent, ramFreeMb)), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(16, 13, 16, 13), Margin = new Thickness(0, 4, 0, 18) };
            var cardStack = new StackPanel();
            cardStack.Children.Add(new TextBlock { Text = RamVerdictTitle(snapshot.RamUsedPercent, ramFreeMb), FontSize = 15, FontWeight = FontWeights.Bold, Foreground = BD(RamColor(snapshot.RamUsedPercent, ramFreeMb)), TextWrapping = TextWrapping.Wrap });
            cardStack.Children.Add(new TextBlock { Text = RamVerdictBody(snapshot.RamUsedPercent, ramFreeMb), FontSize = 12.5, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, LineHeight = 20, Margin = new Thickness(0, 4, 0, 0) });
            card.Child = cardStack;
            panel.Children.Add(card);

            panel.Children.Add(AtlasSectionTitle(T("WHAT IS USING IT", "อะไรใช้แรมอยู่")));
            panel.Children.Add(new TextBlock { Text = T("Same program opened several times is grouped into one row.", "โปรแกรมเดียวกันที่เปิดหลายหน้าต่าง รวมเป็นบรรทัดเดียว"), FontSize = 11.5, Foreground = TxMuted(), Margin = new Thickness(0, 0, 0, 10) });
            // The cached process list is used when it has entries; otherwise a fresh list is
            // collected for this build only and not stored. Total RAM is passed along with the
            // list.
            panel.Children.Add(BuildGroupedMemoryTable(_perfProcesses.Count == 0 ? CollectProcesses() : _perfProcesses, snapshot.RamTotalMB));

            return scroll;
        }

        private UIElement BuildDiskHealthView()
        {
            // Unlike the memory view, this fallback result is kept in _perfDrives, so later builds
            // reuse it. If collection returns an empty list, the next build tries again.
            if (_perfDrives.Count == 0) _perfDrives = CollectDriveHealth();
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            var panel = new StackPanel { Margin = new Thickness(28, 24, 28, 28) };
            scroll.Content = panel;
            panel.Children.Add(new TextBlock { Text = T("Disk Health", "Disk Health"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 4) });
            panel.Children.Add(new TextBlock { Text = T("S.M.A.R.T. status and capacity for all drives", "สถานะ SMART และความจุของทุกไดรฟ์"), FontSize = 13, Foreground = TxSub(), Margin = new Thickness(0, 0, 0, 18) });

            panel.Children.Add(AtlasSectionTitle(T("DRIVES", "DRIVES")));
            // Becomes true once the loop renders a card. It stays false when no drive qualifies or
            // when enumeration throws before the first card, and both cases lead to the
            // placeholder below. A throw after some cards keeps them and appends the error text as
            // well.
            bool any = false;
            try
            {
                // Only ready fixed and network drives are listed. The IsReady check comes first
                // because reading size properties of a drive that is not ready throws an
                // IOException.
                foreach (var d in DriveInfo.GetDrives().Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network)))
                {
                    any = true;
                    // pct is the free share and usedPct is its complement, clamped to 0–100 so the
                    // bar never runs outside its track. Example: 50 GB free of 200 GB gives pct 25
                    // and usedPct 75.
                    double pct = (double)d.AvailableFreeSpace / d.TotalSize * 100;
                    double usedPct = Math.Max(0, Math.Min(100, 100 - pct));
                    // Integer division by 2^20 and 2^30 truncates. A drive holding 931.5 GB of
                    // bytes shows a total of 931 GB.
                    long freeMB = d.AvailableFreeSpace / 1048576;
                    long totalGB = d.TotalSize / 1073741824;
                    // Thresholds apply to free space: under 10% is red, under 20% is amber, and
                    // anything else is green. Example: 15% free is amber, and exactly 20% is
                    // green.
                    string pctColor = pct < 10 ? "#ef4444" : pct < 20 ? "#f59e0b" : "#22c55e";
                    // A root name such as "C:\" is shown as "C:", and the volume label is appended
                    // only when it is non-empty.
                    string driveTitle = "Drive " + d.Name.TrimEnd('\\');
                    if (!string.IsNullOrEmpty(d.VolumeLabel)) driveTitle += "  (" + d.VolumeLabel + ")";

                    var driveCard = new Border { Background = BgCard(), BorderBrush = B("#1e3a5f"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(16, 14, 16, 14), Margin = new Thickness(0, 0, 0, 8) };
                    var driveStack = new StackPanel();
                    var driveHeader = new Grid { Margin = new Thickness(0, 0, 0, 8) };
                    driveHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    driveHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    driveHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    var driveIcon = AtlasIcon("\uE958", "#94a3b8", 14);
                    driveIcon.Margin = new Thickness(0, 0, 8, 0);
                    driveHeader.Children.Add(driveIcon);
                    var driveName = new TextBlock { Text = driveTitle, Foreground = TxMain(), FontSize = 14, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
                    Grid.SetColumn(driveName, 1);
                    driveHeader.Children.Add(driveName);
                    var freePct = new TextBlock { Text = pct.ToString("F0") + "% " + T("free", "ว่าง"), Foreground = B(pctColor), FontSize = 13, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                    Grid.SetColumn(freePct, 2);
                    driveHeader.Children.Add(freePct);
                    driveStack.Children.Add(driveHeader);

                    var barBg = new Border { Background = B("#1e3a5f"), Height = 8, CornerRadius = new CornerRadius(4) };
                    var barFg = new Border { Background = B(pctColor), Height = 8, CornerRadius = new CornerRadius(4), HorizontalAlignment = HorizontalAlignment.Left };
                    // Width is set on SizeChanged because ActualWidth is 0 until layout has run.
                    // The handler also recomputes the fill when the window is resized. usedPct is
                    // declared inside the loop, so each handler captures its own drive's value.
                    barBg.SizeChanged += (_, __) => barFg.Width = barBg.ActualWidth * usedPct / 100;
                    barBg.Child = barFg;
                    driveStack.Children.Add(barBg);
                    driveStack.Children.Add(new TextBlock { Text = T("Free: ", "ว่าง: ") + Sz(freeMB) + "  ·  " + T("Total: ", "รวม: ") + totalGB + " GB", Foreground = TxSub(), FontSize = 11, Margin = new Thickness(0, 6, 0, 0) });
                    driveCard.Child = driveStack;
                    panel.Children.Add(driveCard);
                }
            }
            catch
            {
                // Any exception while enumerating drives or reading their properties lands here.
                // Cards added before the failure stay on the page.
                panel.Children.Add(new TextBlock { Text = T("Could not read drives", "ไม่สามารถอ่านข้อมูล Drive ได้"), Foreground = TxSub(), FontSize = 13, Margin = new Thickness(0, 0, 0, 10) });
            }
            if (!any)
            {
                panel.Children.Add(new Border { Background = B("#1a2535"), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 12), Child = new TextBlock { Text = T("No ready drives detected.", "ยังไม่พบ Drive ที่พร้อมใช้งาน"), Foreground = TxSub(), FontSize = 12 } });
            }

            panel.Children.Add(AtlasSectionTitle(T("SMART STATUS", "SMART STATUS")));
            // The synchronous collection at the top of the method has already run, so an empty
            // list here means collection produced nothing. The page shows a message instead of
            // rows.
            if (_perfDrives.Count == 0)
            {
                var loading = new Border { Background = B("#1a2535"), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 8) };
                loading.Child = new TextBlock { Text = T("S.M.A.R.T. data is loading in the background. Refresh to scan again.", "กำลังโหลดข้อมูล SMART ในพื้นหลัง กดรีเฟรชเพื่อตรวจอีกครั้ง"), Foreground = TxSub(), FontSize = 12, TextWrapping = TextWrapping.Wrap };
                panel.Children.Add(loading);
            }
            else
            {
                foreach (var drv in _perfDrives)
                {
                    // The row color depends only on SmartPassed. SmartStatus is shown in the badge
                    // as returned, prefixed with a check mark or an exclamation mark.
                    string sc = drv.SmartPassed ? "#22c55e" : "#ef4444";
                    var row = new Border { Background = BgCard(), BorderBrush = Ba(sc, 85), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 6) };
                    var rg = new Grid();
                    rg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    rg.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    var ml = new StackPanel();
                    ml.Children.Add(new TextBlock { Text = drv.Model, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap });
                    ml.Children.Add(new TextBlock { Text = drv.InterfaceType + "  ·  " + drv.SizeGB + " GB", FontSize = 10, Foreground = TxSub(), Margin = new Thickness(0, 3, 0, 0) });
                    rg.Children.Add(ml);
                    var badge = new Border { Background = Ba(sc, 32), BorderBrush = Ba(sc, 85), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(6), Padding = new Thickness(10, 4, 10, 4), VerticalAlignment = VerticalAlignment.Center };
                    badge.Child = new TextBlock { Text = (drv.SmartPassed ? "✓ " : "! ") + drv.SmartStatus, Foreground = B(sc), FontSize = 12, FontWeight = FontWeights.Bold };
                    Grid.SetColumn(badge, 1);
                    rg.Children.Add(badge);
                    row.Child = rg;
                    panel.Children.Add(row);
                }
            }

            var refresh = AtlasBtn(T("Refresh Disk Health", "รีเฟรช Disk Health"), "#1e3a5f", "#f1f5f9");
            refresh.Margin = new Thickness(0, 8, 0, 0);
            // The button is disabled for the duration of a scan so clicks cannot start overlapping
            // scans. CollectDriveHealth runs on the thread pool to keep the UI responsive. Its
            // result is applied through Dispatcher.BeginInvoke because both the shared field and
            // the controls belong to the UI thread.
            refresh.Click += delegate
            {
                refresh.IsEnabled = false;
                SetBottomStatus(T("Scanning drive data...", "กำลังตรวจข้อมูล Drive..."));
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    var drives = CollectDriveHealth();
                    // The list and timestamp are stored before NavigateTo so the rebuilt page
                    // reads the new drives. The rebuild also replaces this button with a new
                    // enabled instance.
                    Dispatcher.BeginInvoke(new Action(() => { _perfDrives = drives; _lastDriveCollect = DateTime.Now; refresh.IsEnabled = true; SetBottomStatus(T("Drive data updated", "อัปเดตข้อมูล Drive แล้ว")); NavigateTo("DiskHealth"); }));
                });
            };
            panel.Children.Add(refresh);
            return scroll;
        }

        /// <summary>
        /// Produces a tinted, hand-cursor chip that runs act on left-button release. A null act is
        /// ignored, so the chip can also be display-only.
        /// </summary>
        private Border MonitorAction(string icon, string label, string color, Action act)
        {
            var border = new Border { Background = Ba(color, 32), BorderBrush = Ba(color, 85), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(14, 9, 14, 9), Margin = new Thickness(0, 0, 10, 8), Cursor = System.Windows.Input.Cursors.Hand };
            var stack = new StackPanel { Orientation = Orientation.Horizontal };
            var icn = AtlasIcon(icon, color, 15);
            icn.Margin = new Thickness(0, 0, 8, 0);
            stack.Children.Add(icn);
            stack.Children.Add(new TextBlock { Text = label, Foreground = B(color), FontSize = 12, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center });
            border.Child = stack;
            border.MouseLeftButtonUp += (_, __) => { if (act != null) act(); };
            return border;
        }

        private UIElement BuildGuardianProcessTable(List<ProcessInfo> procs)
        {
            // A null or empty list yields a placeholder card instead of a header with no rows.
            if (procs == null || procs.Count == 0)
            {
                var empty = AtlasCard(10);
                var es = new StackPanel();
                es.Children.Add(new TextBlock { Text = T("No process data yet", "ยังไม่มีข้อมูล Process"), Foreground = TxSub(), FontSize = 13 });
                empty.Child = es;
                return empty;
            }
            var panel = new StackPanel();
            var headerGrid = new Grid { Margin = new Thickness(0, 0, 0, 4) };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The fixed 100 and 60 widths repeat in each row grid below, which keeps the RAM and
            // PID columns aligned with the header.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.Children.Add(new TextBlock { Text = T("Process", "โปรแกรม"), FontSize = 11, FontWeight = FontWeights.Bold, Foreground = TxMuted() });
            var hm = new TextBlock { Text = "RAM (MB)", FontSize = 11, FontWeight = FontWeights.Bold, Foreground = TxMuted(), HorizontalAlignment = HorizontalAlignment.Right };
            var hp = new TextBlock { Text = "PID", FontSize = 11, FontWeight = FontWeights.Bold, Foreground = TxMuted(), HorizontalAlignment = HorizontalAlignment.Right };
            Grid.SetColumn(hm, 1); Grid.SetColumn(hp, 2);
            headerGrid.Children.Add(hm); headerGrid.Children.Add(hp);
            panel.Children.Add(headerGrid);
            // Bars are scaled against procs[0], so the list is expected to be sorted by MemMB in
            // descending order. Math.Max(1, …) keeps the divisor non-zero when the top entry
            // reports 0 MB. Example: top 2000 MB and a row of 500 MB gives a bar at 25%.
            long maxMem = procs.Count > 0 ? Math.Max(1, procs[0].MemMB) : 1;
            foreach (var p in procs)
            {
                var row = new Border { Background = BgCard(), BorderBrush = B("#1e3a5f"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(12, 8, 12, 8), Margin = new Thickness(0, 0, 0, 3) };
                var rg = new Grid();
                rg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                rg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
                rg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                var left = new StackPanel();
                left.Children.Add(new TextBlock { Text = p.Name, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap });
                double pct = maxMem > 0 ? (double)p.MemMB / maxMem : 0;
                // The color uses absolute megabytes rather than the relative bar length. Above
                // 1500 is red, above 500 is amber, and anything else is green. Exactly 1500 MB is
                // amber.
                string bc = p.MemMB > 1500 ? "#ef4444" : p.MemMB > 500 ? "#f59e0b" : "#22c55e";
                var barBg = new Border { Background = B("#1e3a5f"), Height = 4, CornerRadius = new CornerRadius(2), Margin = new Thickness(0, 4, 0, 0) };
                var barFg = new Border { Background = B(bc), Height = 4, CornerRadius = new CornerRadius(2), HorizontalAlignment = HorizontalAlignment.Left };
                // This uses the same deferred-width pattern as the disk bars, but pct here is a
                // fraction from 0 to 1, not a percentage.
                barBg.SizeChanged += (_, __) => barFg.Width = barBg.ActualWidth * pct;
                barBg.Child = barFg;
                left.Children.Add(barBg);
                rg.Children.Add(left);
                var memT = new TextBlock { Text = p.MemMB.ToString("N0"), FontSize = 12, FontWeight = FontWeights.Bold, Foreground = B(bc), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                var pidT = new TextBlock { Text = p.Pid.ToString(), FontSize = 11, Foreground = TxMuted(), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(memT, 1); Grid.SetColumn(pidT, 2);
                rg.Children.Add(memT); rg.Children.Add(pidT);
                row.Child = rg;
                panel.Children.Add(row);
            }
            return panel;
        }
    }
}
