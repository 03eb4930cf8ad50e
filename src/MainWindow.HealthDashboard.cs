/*
 * Builds the health dashboard parts of the main window from a SystemHealth snapshot and stored
 * history rows: three summary cards (weekly report, achievements, usual usage) and a hub refresh
 * that fills five metric slots. RefreshHubDashboard drives the per-metric helpers. For each index
 * it asks HubMetVal for the value text, HubMetSub for the caption and HubMetPct for a 0–100 "good"
 * level, which FillHubBar draws. Indexes 0 to 4 stand for disk, backup, security, CPU and RAM, so
 * these three helpers and the bar colour array must keep the same order. Live CPU and RAM come
 * from the _perfSnap field when it is set, and otherwise from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.IO.Compression;
using System.Linq;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Averages up to the last seven history rows, reading column 1 as a health score, column 2
        /// as RAM percent and column 3 as downloads in MB. A cell that does not parse is replaced
        /// by the current snapshot's value rather than dropped, so it pulls the average toward
        /// today. With no history, every figure is the current value and the download change is
        /// zero.
        /// </summary>
        private UIElement BuildWeeklyReportCard(SystemHealth h)
        {
            List<string[]> hist = ReadHealthHistory();
            // GetRange keeps the last seven rows, which are the newest if rows are stored oldest
            // first. With seven or fewer rows, the whole list is used.
            List<string[]> last7 = hist.Count > 7 ? hist.GetRange(hist.Count - 7, 7) : hist;
            double avgScore = last7.Count > 0 ? last7.Select(x => { double v; return double.TryParse(x[1], out v) ? v : h.HealthScore; }).Average() : h.HealthScore;
            double avgRam = last7.Count > 0 ? last7.Select(x => { double v; return double.TryParse(x[2], out v) ? v : h.RamUsedPercent; }).Average() : h.RamUsedPercent;
            // The download change compares only the first and last kept rows. For example, 1200 MB
            // and then 1450 MB gives +250.
            double firstDl = last7.Count > 0 ? RecallDoubleFromPart(last7[0], 3, h.DownloadsMB) : h.DownloadsMB;
            double lastDl = last7.Count > 0 ? RecallDoubleFromPart(last7[last7.Count - 1], 3, h.DownloadsMB) : h.DownloadsMB;
            double dlDelta = lastDl - firstDl;
            Border card = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(16), Margin = new Thickness(0, 0, 10, 0), Effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black } };
            StackPanel sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = T("Weekly Report", "Weekly Report"), FontSize = 14, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 8) });
            // The colour has three tiers: 80 and up, 60 to 79, and below 60. The text rounds while
            // the tier uses the raw value, so 79.6 shows "80" in the middle colour.
            sp.Children.Add(new TextBlock { Text = T("Health average ", "Health เฉลี่ย ") + avgScore.ToString("F0") + "/100", FontSize = 12, Foreground = B(avgScore >= 80 ? "#22c55e" : avgScore >= 60 ? "#f59e0b" : "#ef4444"), FontWeight = FontWeights.SemiBold });
            sp.Children.Add(new TextBlock { Text = T("RAM average ", "RAM เฉลี่ย ") + avgRam.ToString("F0") + "%", FontSize = 11, Foreground = TxSub(), Margin = new Thickness(0, 4, 0, 0) });
            // A change under 100 MB in either direction counts as stable. The cast to long happens
            // before multiplying, so 250.7 MB becomes 250 × 1024 × 1024 bytes for FormatBytes.
            string dlText = Math.Abs(dlDelta) < 100 ? T("Downloads stayed stable", "Downloads ค่อนข้างคงที่")
                : dlDelta > 0 ? T("Downloads grew ", "Downloads เพิ่มขึ้น ") + FormatBytes((long)dlDelta * 1024 * 1024)
                : T("Downloads reduced ", "Downloads ลดลง ") + FormatBytes((long)Math.Abs(dlDelta) * 1024 * 1024);
            sp.Children.Add(new TextBlock { Text = dlText, FontSize = 11, Foreground = TxSub(), Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap });
            sp.Children.Add(new TextBlock { Text = last7.Count + T(" day(s) tracked", " วันที่มีข้อมูล"), FontSize = 10, Foreground = TxMuted(), Margin = new Thickness(0, 8, 0, 0) });
            card.Child = sp;
            return card;
        }

        /// <summary>
        /// Returns parts[index] parsed as a double. It returns fallback when the array is null, too
        /// short, or the cell does not parse, and the catch also absorbs anything thrown while
        /// checking.
        /// </summary>
        private double RecallDoubleFromPart(string[] parts, int index, double fallback)
        {
            try { double v; if (parts != null && parts.Length > index && double.TryParse(parts[index], out v)) return v; } catch { }
            return fallback;
        }

        /// <summary>
        /// Healthy days counts every history row scoring 80 or more, not only consecutive or recent
        /// ones, so the seven-day badge can come from scattered days. Each badge is a triple of
        /// icon glyph, label and colour. The fallback badge is added only when none of the four
        /// conditions hold.
        /// </summary>
        private UIElement BuildAchievementsCard(SystemHealth h)
        {
            List<string[]> hist = ReadHealthHistory();
            int healthyDays = 0;
            foreach (var row in hist) { double v; if (double.TryParse(row[1], out v) && v >= 80) healthyDays++; }
            List<string[]> badges = new List<string[]>();
            if (h.DefenderActive) badges.Add(new[] { "\uE72E", T("Security Ready", "Security Ready"), "#22c55e" });
            // A negative DaysSinceBackup is excluded here; HubMetVal shows a negative value as
            // never backed up.
            if (h.DaysSinceBackup >= 0 && h.DaysSinceBackup <= 7) badges.Add(new[] { "\uE8B7", T("Backup Protected", "Backup Protected"), "#2563EB" });
            if (h.OldDownloadsMB < 500) badges.Add(new[] { "\uE896", T("Tidy Downloads", "Tidy Downloads"), "#D97706" });
            if (healthyDays >= 7) badges.Add(new[] { "\uE73E", T("Healthy PC 7 Days", "Healthy PC 7 Days"), "#22c55e" });
            if (badges.Count == 0) badges.Add(new[] { "\uE70D", T("First Care Day", "First Care Day"), "#64748b" });
            Border card = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(16), Margin = new Thickness(0, 0, 0, 0), Effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black } };
            StackPanel sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = T("Achievements", "Achievements"), FontSize = 14, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 8) });
            // At most four badges can be added, so Take(4) currently lets every badge through.
            foreach (var b in badges.Take(4))
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 7) };
                row.Children.Add(AtlasIcon(b[0], b[2], 14));
                row.Children.Add(new TextBlock { Text = b[1], FontSize = 12, Foreground = TxSub(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                sp.Children.Add(row);
            }
            sp.Children.Add(new TextBlock { Text = T("Light motivation, never pressure.", "ให้กำลังใจเบา ๆ ไม่กดดัน"), FontSize = 10, Foreground = TxMuted(), Margin = new Thickness(0, 4, 0, 0) });
            card.Child = sp;
            return card;
        }

        /// <summary>
        /// Shows remembered averages through RecallDouble under three keys, each falling back to
        /// the current snapshot value. Downloads are divided by 1024 and shown as GB with one
        /// decimal, so 3584 MB shows as 3.5 GB.
        /// </summary>
        private UIElement BuildAiMemoryCard(SystemHealth h)
        {
            Border card = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(16), Margin = new Thickness(0, 0, 0, 0), Effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black } };
            StackPanel sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = T("AI Memory", "AI Memory"), FontSize = 14, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 8) });
            sp.Children.Add(new TextBlock { Text = T("Usual RAM: ", "RAM ปกติ: ") + RecallDouble("avgRamUsedPercent", h.RamUsedPercent).ToString("F0") + "%", FontSize = 11, Foreground = TxSub() });
            sp.Children.Add(new TextBlock { Text = T("Usual CPU: ", "CPU ปกติ: ") + RecallDouble("avgCpuUsagePercent", h.CpuUsagePercent).ToString("F0") + "%", FontSize = 11, Foreground = TxSub(), Margin = new Thickness(0, 4, 0, 0) });
            sp.Children.Add(new TextBlock { Text = T("Usual Downloads: ", "Downloads ปกติ: ") + (RecallDouble("avgDownloadsMB", h.DownloadsMB) / 1024.0).ToString("F1") + " GB", FontSize = 11, Foreground = TxSub(), Margin = new Thickness(0, 4, 0, 0) });
            sp.Children.Add(new TextBlock { Text = T("Guardian learns quietly on this device.", "Guardian เรียนรู้เงียบ ๆ จากเครื่องนี้"), FontSize = 10, Foreground = TxMuted(), Margin = new Thickness(0, 8, 0, 0), TextWrapping = TextWrapping.Wrap });
            card.Child = sp;
            return card;
        }

        /// <summary>
        /// A sample snapshot shows a dash for every metric. For backup, 0 days shows today, a
        /// positive count shows days ago, and a negative count shows never. Any index above 3 falls
        /// through to RAM.
        /// </summary>
        private string HubMetVal(SystemHealth h, int i, int liveCpu, int liveRam)
        {
            if (h.IsSample) return "—";
            switch (i)
            {
                case 0: return (h.DiskFreeMB / 1024) + " GB";
                case 1: return h.DaysSinceBackup >= 0 ? (h.DaysSinceBackup == 0 ? T("Today", "วันนี้") : h.DaysSinceBackup + T("d ago", " วันที่แล้ว")) : T("Never", "ไม่เคย");
                case 2: return h.SecurityScore + "%";
                case 3: return liveCpu + "%";
                default: return liveRam + "%";
            }
        }

        /// <summary>
        /// Captions do not check IsSample, so they still appear for sample data. The disk caption
        /// includes the total only when DiskTotalMB is positive.
        /// </summary>
        private string HubMetSub(SystemHealth h, int i)
        {
            switch (i)
            {
                case 0: return h.DiskTotalMB > 0 ? T("Free of ", "ว่างจาก ") + (h.DiskTotalMB / 1024) + " GB" : T("Free space", "พื้นที่ว่าง");
                case 1: return T("Data Protection", "การปกป้องข้อมูล");
                case 2: return h.DefenderActive ? T("Protected", "ป้องกันอยู่") : T("Check", "ตรวจสอบ");
                case 3: return T("CPU Usage", "การใช้ CPU");
                default: return T("RAM Used", "RAM ที่ใช้");
            }
        }

        // ระดับ "ดี" 0-100 ของแต่ละมิติ (ใช้ทำแถบ) — RAM/CPU กลับทาง (ใช้เยอะ = แถบเหลือน้อย)
        private int HubMetPct(SystemHealth h, int i, int liveCpu, int liveRam)
        {
            // Sample data gives 0, which FillHubBar draws as an empty track. Disk is clamped here,
            // while the backup and security scores pass through unchanged and FillHubBar clamps
            // them. CPU and RAM are inverted, so 35% CPU gives 65.
            if (h.IsSample) return 0;
            switch (i)
            {
                case 0: return (int)Math.Max(0, Math.Min(100, h.DiskFreePercent));
                case 1: return h.BackupScore;
                case 2: return h.SecurityScore;
                case 3: return Math.Max(0, 100 - liveCpu);
                default: return Math.Max(0, 100 - liveRam);
            }
        }

        // ทำแถบ: พื้นเทา + แท่งสี ตามระดับ "ดี"
        private void FillHubBar(Grid barOuter, int pct, string color)
        {
            if (barOuter == null) return;
            // Clamping keeps both star widths non-negative. For example, 65 gives columns of 65*
            // and 35*, so the fill covers 65% of the width.
            pct = Math.Max(0, Math.Min(100, pct));
            // Clearing first lets each refresh reuse the same grid without stacking old tracks and
            // fills on top of each other.
            barOuter.Children.Clear();
            barOuter.Children.Add(new Border { Background = BD(_isDark ? "#1e293b" : "#E7ECF4"), CornerRadius = new CornerRadius(3) });
            // At zero or below, only the grey track is added and no fill grid is built.
            if (pct <= 0) return;
            Grid inner = new Grid();
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(pct, GridUnitType.Star) });
            inner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100 - pct, GridUnitType.Star) });
            Border fill = new Border { Background = BD(color), CornerRadius = new CornerRadius(3) };
            Grid.SetColumn(fill, 0);
            inner.Children.Add(fill);
            barOuter.Children.Add(inner);
        }

        // สุขภาพคอม: คะแนน/ระดับ + ค่า/คำอธิบาย/แถบ ของแต่ละมิติ
        private void RefreshHubDashboard(SystemHealth h)
        {
            // A null snapshot leaves the display unchanged, and the catch discards any failure so
            // a refresh never throws to the caller.
            if (h == null) return;
            try
            {
                // The score, tier text and ring colour are updated even when the metric text array
                // is absent; the early return below only skips the per-metric rows.
                string tierColor = HealthTierColor(h.DigitalScore);
                if (_hubScoreTb != null) _hubScoreTb.Text = "" + h.DigitalScore;
                if (_hubTierTb != null) { _hubTierTb.Text = HealthTierName(h.DigitalScore); _hubTierTb.Foreground = BD(tierColor); }
                if (_hubRing != null) _hubRing.BorderBrush = BD(tierColor);
                if (_hubMetVal == null) return;
                // _perfSnap is read once into a local, so the CPU and RAM values come from the
                // same snapshot.
                SystemSnapshot sp = _perfSnap;
                int liveCpu = (sp != null) ? sp.CpuPercent : h.CpuUsagePercent;
                int liveRam = (sp != null) ? sp.RamUsedPercent : (int)h.RamUsedPercent;
                // สีแถบของแต่ละมิติ
                string[] barColors = { "#3B82F6", "#10B981", "#EF4444", "#F59E0B", "#8B5CF6" };
                // The loop is bounded by the value array and the five colours. _hubMetSub and
                // _hubMetBar are indexed with the same i, so they are expected to have at least as
                // many entries.
                for (int i = 0; i < _hubMetVal.Length && i < barColors.Length; i++)
                {
                    if (_hubMetVal[i] != null) _hubMetVal[i].Text = HubMetVal(h, i, liveCpu, liveRam);
                    if (_hubMetSub[i] != null) _hubMetSub[i].Text = HubMetSub(h, i);
                    FillHubBar(_hubMetBar[i], HubMetPct(h, i, liveCpu, liveRam), barColors[i]);
                }
            }
            catch { }
        }
    }
}
