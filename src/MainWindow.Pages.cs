/*
 * Builds the content of Guardian's pages in WPF code: storage, the storage timeline, the Downloads
 * list, security, notifications, settings, startup programs, apps and a list of every tool. Each
 * builder gets a ScrollViewer and an inner StackPanel from PageShell, fills the panel with metric
 * tiles, section titles and PageRow cards, and returns the ScrollViewer. Storage and security use
 * the last SystemHealth reading, or a sample reading before the first check. The timeline reads
 * the disk history file, and the Downloads page lists the folder each time it is built. Switches
 * on the Settings page read and write their state through AtlasAI's Recall and Remember. Buttons
 * hand off to NavigateTo, SetBottomStatus or the launchers for other ATLAS tools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        // ── Storage Center ──────────────────────────────────────────────
        UIElement BuildDiskView()
        {
            // Before the first check _health is null, so a sample reading is used and IsSample
            // switches the page to a waiting note.
            var h = _health ?? SampleHealth();
            StackPanel panel;
            var scroll = PageShell(T("Storage Center", "พื้นที่จัดเก็บ"), T("What fills drive C: and where space can be freed", "อะไรใช้พื้นที่ไดรฟ์ C: และคืนพื้นที่ได้จากตรงไหน"), out panel);
            if (h.IsSample)
                panel.Children.Add(PageNote(T("Guardian is still checking this PC — the numbers appear after the first check.", "Guardian กำลังตรวจเครื่องอยู่ ตัวเลขจะขึ้นหลังตรวจรอบแรกเสร็จ")));
            else
            {
                // Colour tier for free space: under 10% is red, under 20% amber, otherwise green;
                // 15% free gives amber.
                string clr = h.DiskFreePercent < 10 ? "#ef4444" : h.DiskFreePercent < 20 ? "#f59e0b" : "#22c55e";
                var metrics = new WrapPanel();
                metrics.Children.Add(AtlasMetricTile(T("Free on C:", "ว่างบน C:"), Sz(h.DiskFreeMB), clr, h.DiskFreePercent.ToString("F0") + T("% free", "% ว่าง")));
                metrics.Children.Add(AtlasMetricTile(T("Drive size", "ความจุไดรฟ์"), Sz(h.DiskTotalMB), "#38bdf8", T("Used ", "ใช้ไป ") + Sz(h.DiskTotalMB - h.DiskFreeMB)));
                panel.Children.Add(metrics);
                var bar = new Grid { Height = 8, Margin = new Thickness(0, 2, 0, 4) };
                // The bar shows the used share, so 23.6% free fills round(76.4) = 76.
                FillHubBar(bar, (int)Math.Round(100 - h.DiskFreePercent), clr);
                panel.Children.Add(bar);

                panel.Children.Add(AtlasSectionTitle(T("WHAT TAKES ROOM", "อะไรใช้พื้นที่")));
                // The detail line names only files older than 30 days, while the value on the
                // right is the size of the whole folder; a folder over 5000 gets the amber value
                // colour.
                panel.Children.Add(PageRow("\uE896", "#D97706", T("Downloads folder", "โฟลเดอร์ Downloads"),
                    h.OldDownloadsCount > 0 ? h.OldDownloadsCount + T(" files older than 30 days use ", " ไฟล์ที่เก่ากว่า 30 วันใช้พื้นที่ ") + Sz(h.OldDownloadsMB)
                                            : T("No files older than 30 days", "ไม่มีไฟล์ที่เก่ากว่า 30 วัน"),
                    RowValue(Sz(h.DownloadsMB), h.DownloadsMB > 5000 ? "#f59e0b" : "#64748b")));
                // A bin larger than 1024 shows its value in amber.
                panel.Children.Add(PageRow("\uE74D", "#64748b", T("Recycle Bin", "ถังรีไซเคิล"),
                    h.RecycleBinMB > 0 ? T("Deleted files still take room until the bin is emptied", "ไฟล์ที่ลบแล้วยังกินพื้นที่อยู่จนกว่าจะล้างถัง")
                                       : T("Empty", "ว่างเปล่า"),
                    RowValue(Sz(h.RecycleBinMB), h.RecycleBinMB > 1024 ? "#f59e0b" : "#64748b")));
            }

            // The action buttons are added even for sample readings, so this part of the page is
            // always usable.
            panel.Children.Add(AtlasSectionTitle(T("FREE UP SPACE", "คืนพื้นที่")));
            var actions = new WrapPanel();
            actions.Children.Add(MonitorAction("\uE896", T("Download Watcher", "ดูไฟล์ดาวน์โหลด"), "#D97706", () => NavigateTo("Downloads")));
            actions.Children.Add(MonitorAction("\uE81C", T("Storage Timeline", "ประวัติพื้นที่"), "#38bdf8", () => NavigateTo("Timeline")));
            actions.Children.Add(MonitorAction("\uE74D", "ATLAS Clear", "#10B981", () =>
            {
                SetBottomStatus(T("Opening ATLAS Clear…", "กำลังเปิด ATLAS Clear…"));
                LaunchAtlasTool("DriveClearPro.exe");
            }));
            panel.Children.Add(actions);
            return scroll;
        }

        // ── Storage Timeline ────────────────────────────────────────────
        UIElement BuildStorageTimelineView()
        {
            StackPanel panel;
            var scroll = PageShell(T("Storage Timeline", "ประวัติพื้นที่"), T("Free space on drive C:, one mark a day", "พื้นที่ว่างของไดรฟ์ C: บันทึกวันละครั้ง"), out panel);
            // Rows come back oldest first, one per recorded day, as date, free, total, downloads.
            var rows = ReadHistoryFile(DiskHistoryFile);
            // Only the newest 30 marks are kept; taking the tail works because the file is oldest
            // first.
            if (rows.Count > 30) rows = rows.GetRange(rows.Count - 30, 30);
            if (rows.Count == 0)
            {
                panel.Children.Add(PageNote(T("Recording starts today. Guardian writes one mark a day after each check.", "เริ่มบันทึกตั้งแต่วันนี้ Guardian จะบันทึกวันละหนึ่งจุดหลังการตรวจแต่ละครั้ง")));
                return scroll;
            }

            // growth of used space between the oldest and newest mark shown
            DateTime first, last;
            // The non-short-circuit & makes both parses run, so first and last are both assigned
            // before the subtraction below; dated is true only if both dates parse.
            bool dated = DateTime.TryParseExact(rows[0][0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out first)
                       & DateTime.TryParseExact(rows[rows.Count - 1][0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out last);
            // Whole days between the oldest and newest mark shown; the cast truncates, and a
            // single row gives 0.
            int days = dated ? (int)(last - first).TotalDays : 0;
            string growth, growthClr = "#22c55e";
            if (days < 1)
                growth = T("How fast space fills up shows from the second day of records.", "ความเร็วที่พื้นที่ถูกใช้จะแสดงตั้งแต่วันที่สองของการบันทึก");
            else
            {
                // Used space is total (column 2) minus free (column 1).
                double usedFirst = RecallDoubleFromPart(rows[0], 2, 0) - RecallDoubleFromPart(rows[0], 1, 0);
                double usedLast = RecallDoubleFromPart(rows[rows.Count - 1], 2, 0) - RecallDoubleFromPart(rows[rows.Count - 1], 1, 0);
                // Average change per day: used 100000 at first and 103000 at last over 10 days
                // gives 300 a day.
                double perDay = (usedLast - usedFirst) / days;
                // Changes under 50 a day in either direction count as steady.
                if (Math.Abs(perDay) < 50)
                    growth = T("Used space has stayed about the same over the last ", "พื้นที่ที่ใช้แทบไม่เปลี่ยนในช่วง ") + days + T(" days.", " วันที่ผ่านมา");
                else if (perDay > 0)
                {
                    growth = T("Used space grows about ", "พื้นที่ที่ใช้เพิ่มขึ้นประมาณ ") + Sz((long)perDay) + T(" a day over the last ", " ต่อวัน ในช่วง ") + days + T(" days.", " วันที่ผ่านมา");
                    // Growth above 1024 a day is red; 300 a day, as in the example above, is
                    // amber.
                    growthClr = perDay > 1024 ? "#ef4444" : "#f59e0b";
                }
                else
                    growth = T("Used space went down about ", "พื้นที่ที่ใช้ลดลงประมาณ ") + Sz((long)-perDay) + T(" a day over the last ", " ต่อวัน ในช่วง ") + days + T(" days.", " วันที่ผ่านมา");
            }
            var summary = AtlasCard(14);
            summary.Child = new TextBlock { Text = growth, FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = BD(growthClr), TextWrapping = TextWrapping.Wrap };
            panel.Children.Add(summary);

            panel.Children.Add(AtlasSectionTitle(T("FREE SPACE BY DAY", "พื้นที่ว่างรายวัน")));
            panel.Children.Add(new TextBlock { Text = T("Newest first. The last column is the change in free space since the day before.", "วันล่าสุดอยู่บนสุด คอลัมน์สุดท้ายคือพื้นที่ว่างที่เปลี่ยนไปจากวันก่อนหน้า"), FontSize = 11.5, Foreground = TxMuted(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            var card = AtlasCard(14);
            var list = new StackPanel();
            // Walks the rows backwards so the newest day is listed first.
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                long free = (long)RecallDoubleFromPart(rows[i], 1, 0), total = (long)RecallDoubleFromPart(rows[i], 2, 0);
                // Integer percent that truncates, so 9 of 100 free shows 9%; a total of 0 shows 0%
                // rather than dividing by zero.
                int pct = total > 0 ? (int)(free * 100 / total) : 0;
                string clr = pct < 10 ? "#ef4444" : pct < 20 ? "#f59e0b" : "#22c55e";
                string delta = "", deltaClr = "#64748b";
                // The oldest row shown has no earlier row inside the list, so its change column
                // stays blank.
                if (i > 0)
                {
                    // rows[i - 1] is the day before; a positive d means free space went up. Free
                    // 51200 against 50200 the day before gives d = 1000, shown as "+" plus its
                    // size in green.
                    long d = free - (long)RecallDoubleFromPart(rows[i - 1], 1, free);
                    delta = d == 0 ? "±0" : (d > 0 ? "+" : "-") + Sz(Math.Abs(d));
                    if (d != 0) deltaClr = d > 0 ? "#22c55e" : "#f59e0b";
                }

                var row = new Grid { Margin = new Thickness(0, 0, 0, 7) };
                // Column widths: a fixed date column, the bar taking the remaining width, the
                // free-space text, and the change.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(96) });
                row.ColumnDefinitions.Add(new ColumnDefinition());
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
                row.Children.Add(new TextBlock { Text = rows[i][0], FontSize = 11.5, Foreground = TxSub(), VerticalAlignment = VerticalAlignment.Center });
                var bar = new Grid { Height = 8, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 12, 0) };
                FillHubBar(bar, pct, clr);
                Grid.SetColumn(bar, 1);
                row.Children.Add(bar);
                var freeTb = new TextBlock { Text = Sz(free) + T(" free (", " ว่าง (") + pct + "%)", FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(freeTb, 2);
                row.Children.Add(freeTb);
                var deltaTb = new TextBlock { Text = delta, FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = BD(deltaClr), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(deltaTb, 3);
                row.Children.Add(deltaTb);
                list.Children.Add(row);
            }
            card.Child = list;
            panel.Children.Add(card);
            return scroll;
        }

        // ── Download Watcher ────────────────────────────────────────────
        UIElement BuildDownloadsView()
        {
            StackPanel panel;
            var scroll = PageShell(T("Download Watcher", "ดาวน์โหลด"), T("Files in your Downloads folder, the ones left for over 30 days first", "ไฟล์ในโฟลเดอร์ Downloads เรียงไฟล์ที่ค้างเกิน 30 วันไว้ก่อน"), out panel);
            // The folder is built as UserProfile\Downloads.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            // Local time minus 30 days; files last written before this count as old.
            var cutoff = DateTime.Now.AddDays(-30);
            var files = new List<FileInfo>();
            try
            {
                // Only files directly in Downloads are listed; subfolders are not entered.
                foreach (string f in Directory.EnumerateFiles(dir, "*", SearchOption.TopDirectoryOnly))
                {
                    // reading Length here skips files that vanish or cannot be read
                    try { var fi = new FileInfo(f); if (fi.Length >= 0) files.Add(fi); } catch { }
                }
            }
            catch { }
            // false sorts before true, so files older than the cutoff come first, and within each
            // group the largest files come first.
            files = files.OrderBy(f => f.LastWriteTime >= cutoff).ThenByDescending(f => f.Length).ToList();
            var old = files.Where(f => f.LastWriteTime < cutoff).ToList();

            var metrics = new WrapPanel();
            // FormatBytes is given byte counts from FileInfo.Length, while Sz elsewhere is given
            // the MB values from SystemHealth.
            metrics.Children.Add(AtlasMetricTile(T("All files", "ไฟล์ทั้งหมด"), files.Count.ToString("N0"), "#38bdf8", FormatBytes(files.Sum(f => f.Length))));
            metrics.Children.Add(AtlasMetricTile(T("Older than 30 days", "เก่ากว่า 30 วัน"), old.Count.ToString("N0"), old.Count > 0 ? "#f59e0b" : "#22c55e", FormatBytes(old.Sum(f => f.Length))));
            panel.Children.Add(metrics);
            var openBtn = AtlasBtn(T("Open Downloads folder", "เปิดโฟลเดอร์ Downloads"), "#1e3a5f", "#f1f5f9");
            openBtn.Margin = new Thickness(0, 0, 0, 4);
            // The path is wrapped in quotes so a folder path containing spaces reaches explorer as
            // one argument.
            openBtn.Click += (s, e) => { try { Process.Start("explorer.exe", "\"" + dir + "\""); } catch { } };
            panel.Children.Add(openBtn);

            if (files.Count == 0)
            {
                panel.Children.Add(PageNote(T("Nothing at the top of Downloads — there is nothing to review here.", "ไม่มีไฟล์ในโฟลเดอร์ Downloads — ตรงนี้ไม่มีอะไรต้องดู")));
                return scroll;
            }
            // Starts as null so the first file always gets a heading; because the list is sorted
            // old-then-recent, each heading appears at most once.
            bool? lastOld = null;
            // At most 200 rows are built; the note at the end reports how many files there are in
            // total.
            foreach (var f in files.Take(200))
            {
                bool isOld = f.LastWriteTime < cutoff;
                if (lastOld != isOld)
                {
                    panel.Children.Add(AtlasSectionTitle(isOld ? T("LEFT FOR OVER 30 DAYS", "ค้างไว้เกิน 30 วัน") : T("RECENT", "ล่าสุด")));
                    lastOld = isOld;
                }
                // Truncated whole days, so a file written 20 hours ago is "today".
                int age = (int)(DateTime.Now - f.LastWriteTime).TotalDays;
                // Copies the path and name into locals that the click handler below captures for
                // this row.
                string path = f.FullName, name = f.Name;
                var move = AtlasBtn(T("Move to Recycle Bin", "ย้ายไปถังรีไซเคิล"), "#1e3a5f", "#f1f5f9");
                move.Margin = new Thickness(12, 0, 0, 0);
                move.VerticalAlignment = VerticalAlignment.Center;
                move.Click += (s, e) =>
                {
                    string err;
                    bool ok = MoveFileToRecycleBin(path, out err);
                    // Goes back to the Downloads page after the move, so the page is shown again,
                    // and then reports the outcome.
                    NavigateTo("Downloads");
                    SetBottomStatus(ok ? T("Moved to Recycle Bin: ", "ย้ายไปถังรีไซเคิลแล้ว: ") + name
                                       : T("Could not move ", "ย้าย ") + name + T(": ", " ไม่สำเร็จ: ") + err);
                };
                panel.Children.Add(PageRow("\uE8A5", isOld ? "#f59e0b" : "#64748b", name,
                    FormatBytes(f.Length) + "  ·  " + (age < 1 ? T("today", "วันนี้") : age + T(" days ago", " วันที่แล้ว")), move));
            }
            if (files.Count > 200)
                panel.Children.Add(PageNote(T("Showing 200 of ", "แสดง 200 จาก ") + files.Count.ToString("N0") + T(" files.", " ไฟล์")));
            return scroll;
        }

        // ── Security Center ─────────────────────────────────────────────
        UIElement BuildSecurityView()
        {
            var h = _health ?? SampleHealth();
            StackPanel panel;
            var scroll = PageShell(T("Security Center", "ความปลอดภัย"), T("Protection and privacy of this PC, and what to do about each", "การป้องกันและความเป็นส่วนตัวของเครื่องนี้ พร้อมสิ่งที่ควรทำ"), out panel);
            if (h.IsSample)
                panel.Children.Add(PageNote(T("Guardian is still checking this PC — results appear after the first check.", "Guardian กำลังตรวจเครื่องอยู่ ผลจะขึ้นหลังตรวจรอบแรกเสร็จ")));
            else
            {
                var metrics = new WrapPanel();
                // Score tiles use the same tier colour and tier name helpers as the rows below.
                metrics.Children.Add(AtlasMetricTile(T("Security", "ความปลอดภัย"), h.SecurityScore + "/100", HealthTierColor(h.SecurityScore), HealthTierName(h.SecurityScore)));
                metrics.Children.Add(AtlasMetricTile(T("Privacy", "ความเป็นส่วนตัว"), h.PrivacyScore + "/100", HealthTierColor(h.PrivacyScore), HealthTierName(h.PrivacyScore)));
                panel.Children.Add(metrics);

                panel.Children.Add(AtlasSectionTitle(T("WHAT TO DO", "สิ่งที่ควรทำ")));
                panel.Children.Add(PageRow("\uE72E", h.DefenderActive ? "#22c55e" : "#ef4444", T("Windows Defender real-time protection", "การป้องกันแบบเรียลไทม์ของ Windows Defender"),
                    h.DefenderActive ? T("On — files are checked as they open. Nothing to do.", "เปิดอยู่ — ไฟล์ถูกตรวจทุกครั้งที่เปิด ไม่ต้องทำอะไร")
                                     : T("Off — open Windows Security › Virus & threat protection and turn real-time protection on.", "ปิดอยู่ — เปิด Windows Security › การป้องกันไวรัสและภัยคุกคาม แล้วเปิดการป้องกันแบบเรียลไทม์"),
                    RowValue(h.DefenderActive ? T("On", "เปิด") : T("Off", "ปิด"), h.DefenderActive ? "#22c55e" : "#ef4444")));
                panel.Children.Add(PageRow("\uE895", h.UpdatesPending ? "#f59e0b" : "#22c55e", "Windows Update",
                    h.UpdatesPending ? T("Windows has no record of a successful update install — open Windows Update and install what is waiting.", "Windows ไม่มีบันทึกว่าติดตั้งอัปเดตสำเร็จ — เปิด Windows Update แล้วติดตั้งอัปเดตที่รออยู่")
                                     : T("No pending update found. Nothing to do.", "ไม่พบอัปเดตค้าง ไม่ต้องทำอะไร"),
                    RowValue(h.UpdatesPending ? T("Pending", "ค้างอยู่") : "OK", h.UpdatesPending ? "#f59e0b" : "#22c55e")));
                // Anything below a full 100 privacy score shows the settings to turn off.
                panel.Children.Add(PageRow("\uEBE8", HealthTierColor(h.PrivacyScore), T("Privacy", "ความเป็นส่วนตัว"),
                    h.PrivacyScore >= 100 ? T("Advertising ID and activity tracking are off. Nothing to do.", "Advertising ID และการติดตามกิจกรรมปิดอยู่ ไม่ต้องทำอะไร")
                                          : T("In Settings › Privacy, turn off the advertising ID, app launch tracking and optional diagnostic data.", "ไปที่ การตั้งค่า › ความเป็นส่วนตัว แล้วปิด Advertising ID, การติดตามการเปิดแอป และข้อมูลวินิจฉัยเพิ่มเติม"),
                    RowValue(h.PrivacyScore + "/100", HealthTierColor(h.PrivacyScore))));
            }

            panel.Children.Add(AtlasSectionTitle(T("OPEN IN WINDOWS", "เปิดใน Windows")));
            var actions = new WrapPanel();
            // Opened through their Windows URI schemes; if the launch throws, nothing happens.
            actions.Children.Add(MonitorAction("\uE72E", "Windows Security", "#22c55e", () => { try { Process.Start("windowsdefender:"); } catch { } }));
            actions.Children.Add(MonitorAction("\uE895", "Windows Update", "#38bdf8", () => { try { Process.Start("ms-settings:windowsupdate"); } catch { } }));
            panel.Children.Add(actions);
            return scroll;
        }

        // ── Notifications ───────────────────────────────────────────────
        UIElement BuildNotificationsView()
        {
            StackPanel panel;
            var scroll = PageShell(T("Notifications", "การแจ้งเตือน"), T("What Guardian noticed, newest first", "สิ่งที่ Guardian สังเกตเห็น เรียงจากล่าสุด"), out panel);
            // Works on a copy of the alert history, so this build uses a fixed snapshot.
            var alerts = new List<AlertItem>(_alertHistory);
            // Drops any message that matches an alert with the same title and time, so one event
            // is not listed twice.
            var notifs = _notifs.Where(n => !alerts.Any(a => a.Title == n.Title && a.Time == n.When)).ToList();
            if (alerts.Count == 0 && notifs.Count == 0)
            {
                panel.Children.Add(PageNote(T("All quiet — nothing needs your attention right now.", "ทุกอย่างเงียบสงบ — ตอนนี้ยังไม่มีอะไรต้องดูแล")));
                return scroll;
            }
            if (alerts.Count > 0) panel.Children.Add(AtlasSectionTitle(T("GUARDIAN ALERTS", "การแจ้งเตือนจาก Guardian")));
            foreach (var a in alerts)
                panel.Children.Add(PageRow(a.Icon, a.Color, a.Title, a.Body, RowValue(a.Time, "#64748b")));
            if (notifs.Count > 0) panel.Children.Add(AtlasSectionTitle(T("MESSAGES", "ข้อความ")));
            foreach (var n in notifs)
            {
                // Security messages are red with a shield icon and Disk messages are amber; every
                // other category gets the blue default.
                string clr = n.Category == "Security" ? "#ef4444" : n.Category == "Disk" ? "#f59e0b" : "#38bdf8";
                panel.Children.Add(PageRow(n.Category == "Security" ? "\uE72E" : n.Category == "Disk" ? "\uE958" : "\uE7F7", clr, n.Title, n.Message, RowValue(n.TimeAgo, "#64748b")));
            }
            return scroll;
        }

        // ── Settings ────────────────────────────────────────────────────
        UIElement BuildSettingsView()
        {
            StackPanel panel;
            var scroll = PageShell(T("Settings", "ตั้งค่า"), T("Choose what Guardian tells you and how it starts", "เลือกว่าจะให้ Guardian แจ้งเรื่องอะไร และเริ่มทำงานอย่างไร"), out panel);
            panel.Children.Add(AtlasSectionTitle(T("ALERTS", "การแจ้งเตือน")));
            // Each switch passes its storage key and its default; all alert switches start on
            // until the user turns them off.
            panel.Children.Add(SettingSwitch("\uE958", "alertDisk", true, T("Low disk space", "พื้นที่ดิสก์เหลือน้อย"), T("When drive C: is almost full", "เมื่อไดรฟ์ C: ใกล้เต็ม"), null));
            panel.Children.Add(SettingSwitch("\uE8B7", "alertBackup", true, T("Backup reminders", "เตือนให้ Backup"), T("When there has been no backup for over 7 days", "เมื่อไม่ได้ Backup เกิน 7 วัน"), null));
            panel.Children.Add(SettingSwitch("\uE950", "alertRam", true, T("High memory use", "แรมถูกใช้สูง"), T("When RAM is almost full", "เมื่อแรมถูกใช้จนเกือบเต็ม"), null));
            panel.Children.Add(SettingSwitch("\uE896", "alertDownloads", true, T("Large Downloads folder", "โฟลเดอร์ Downloads ใหญ่"), T("When Downloads grows past the limit", "เมื่อ Downloads ใหญ่เกินเกณฑ์"), null));
            panel.Children.Add(SettingSwitch("\uE72E", "alertSecurity", true, T("Security", "ความปลอดภัย"), T("When Windows Defender real-time protection is off", "เมื่อการป้องกันแบบเรียลไทม์ของ Windows Defender ปิดอยู่"), null));
            panel.Children.Add(SettingSwitch("\uE7E8", "alertStartup", true, T("New startup programs", "โปรแกรมเปิดพร้อมเครื่องเพิ่มขึ้น"), T("When a program adds itself to Windows startup", "เมื่อมีโปรแกรมตั้งตัวเองให้เปิดพร้อม Windows"), null));

            panel.Children.Add(AtlasSectionTitle(T("STARTUP", "การเริ่มทำงาน")));
            // The only switch here with a change callback: ApplyStartupRegistry runs after each
            // toggle, once the new value is stored.
            panel.Children.Add(SettingSwitch("\uE7E8", "runAtStartup", true, T("Start Guardian with Windows", "เปิด Guardian พร้อม Windows"), T("Guardian keeps watching from the tray", "Guardian จะเฝ้าดูเครื่องอยู่ในถาดระบบ"), ApplyStartupRegistry));
            panel.Children.Add(SettingSwitch("\uE80F", "guardianHomeOnStartup", true, T("Guardian Home at startup", "แสดง Guardian Home เมื่อเปิดเครื่อง"), T("Once a day, a short look at how the PC is doing", "วันละครั้ง สรุปสั้น ๆ ว่าเครื่องเป็นอย่างไร"), null));
            panel.Children.Add(SettingSwitch("\uE89E", "dailyBriefOnStartup", true, T("Daily Brief at startup", "Daily Brief เมื่อเปิดเครื่อง"), T("Open the day's brief on the first start of the day", "เปิดสรุปประจำวันเมื่อเปิดเครื่องครั้งแรกของวัน"), null));

            panel.Children.Add(AtlasSectionTitle(T("CLOUD & PRIVACY", "คลาวด์และความเป็นส่วนตัว")));
            panel.Children.Add(SettingSwitch("\uE753", "cloudUpdates", true, "Guardian Care Cloud", T("Check for new versions and updated alert limits", "ตรวจหาเวอร์ชันใหม่และเกณฑ์การแจ้งเตือนล่าสุด"), null));
            // This switch defaults to off, so it is on only when "true" has been stored.
            panel.Children.Add(SettingSwitch("\uE9D9", "anonymousDiagnostics", false, T("Send anonymous diagnostics", "ส่งข้อมูลวินิจฉัยแบบไม่ระบุตัวตน"), T("Once a day: health score, disk and RAM use — no files or personal data", "วันละครั้ง: คะแนนสุขภาพ การใช้ดิสก์และแรม — ไม่มีไฟล์หรือข้อมูลส่วนตัว"), null));

            panel.Children.Add(AtlasSectionTitle(T("UPDATES", "อัปเดต")));
            var update = AtlasBtn(T("Check for updates", "ตรวจหาอัปเดต"), "#1e3a5f", "#f1f5f9");
            update.VerticalAlignment = VerticalAlignment.Center;
            // The cloud check is started without being awaited, so the click handler returns at
            // once.
            update.Click += (s, e) => { SetBottomStatus(T("Checking for updates…", "กำลังตรวจหาอัปเดต…")); CheckGuardianCareCloudAsync(true); };
            // With no update available the detail text is empty, and PageRow then leaves out the
            // detail line.
            panel.Children.Add(PageRow("\uE895", "#38bdf8", "ATLAS Guardian™ " + AppVer,
                _cloudInfo.UpdateAvailable ? T("Version ", "มีเวอร์ชัน ") + _cloudInfo.LatestVersion + T(" is available", " ให้อัปเดตแล้ว") : "", update));
            return scroll;
        }

        // ── Startup programs ────────────────────────────────────────────
        UIElement BuildStartupView()
        {
            StackPanel panel;
            var scroll = PageShell(T("Startup Programs", "โปรแกรมที่เปิดพร้อมเครื่อง"), T("Programs Windows opens by itself at sign-in — fewer means a faster start", "โปรแกรมที่ Windows เปิดเองตอนเข้าระบบ ยิ่งน้อยเครื่องยิ่งพร้อมเร็ว"), out panel);
            var entries = new List<string[]>();
            // Index 0 is the current user's hive and index 1 is the machine-wide hive; the loop
            // uses the index to label each entry.
            RegistryKey[] hives = { Registry.CurrentUser, Registry.LocalMachine };
            for (int i = 0; i < hives.Length; i++)
            {
                try
                {
                    using (var k = hives[i].OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                        if (k != null)
                            foreach (string name in k.GetValueNames())
                                entries.Add(new[] { name.Length > 0 ? name : T("(Default)", "(ค่าเริ่มต้น)"), Convert.ToString(k.GetValue(name)), i == 0 ? T("This user", "ผู้ใช้นี้") : T("All users", "ทุกผู้ใช้") });
                }
                catch { }
            }
            // More than ten Run entries turns the count amber.
            panel.Children.Add(new WrapPanel { Children = { AtlasMetricTile(T("Start with Windows", "เปิดพร้อม Windows"), entries.Count.ToString(), entries.Count > 10 ? "#f59e0b" : "#22c55e", T("Run keys", "จากรีจิสทรี Run")) } });
            var open = AtlasBtn(T("Open ATLAS Startup™", "เปิด ATLAS Startup™"), "#7c3aed", "#ffffff");
            open.Margin = new Thickness(0, 0, 0, 4);
            open.Click += (s, e) => LaunchAtlas("AtlasStartup.exe");
            panel.Children.Add(open);

            panel.Children.Add(AtlasSectionTitle(T("PROGRAMS", "รายการโปรแกรม")));
            if (entries.Count == 0)
                panel.Children.Add(PageNote(T("No programs start with Windows from the Run keys.", "ไม่มีโปรแกรมที่ตั้งให้เปิดพร้อม Windows")));
            foreach (var entry in entries)
                panel.Children.Add(PageRow("\uE7E8", "#a78bfa", entry[0], entry[1], RowValue(entry[2], "#64748b")));
            return scroll;
        }

        // ── Apps: Guardian Core™ and companion apps ─────────────────────
        UIElement BuildAppsView()
        {
            StackPanel panel;
            var scroll = PageShell(T("Apps", "แอป"), T("ATLAS apps that work together with Guardian", "แอป ATLAS ที่ทำงานร่วมกับ Guardian"), out panel);
            panel.Children.Add(AtlasSectionTitle(T("CONNECTED TO GUARDIAN CORE™", "เชื่อมต่อกับ Guardian Core™")));
            var core = AtlasCard(14);
            // A new panel is stored in the field on every build before the refresh call, which
            // takes no argument and so reaches the panel through the field.
            _connectedAppsPanel = new StackPanel();
            RefreshConnectedAppsPanel();
            core.Child = _connectedAppsPanel;
            panel.Children.Add(core);

            panel.Children.Add(AtlasSectionTitle(T("COMPANION APPS", "แอปคู่หู")));
            // Same pattern for the companion apps panel.
            _pluginsPanel = new StackPanel();
            RefreshPluginsPanel();
            panel.Children.Add(_pluginsPanel);
            return scroll;
        }

        // ── All tools ───────────────────────────────────────────────────
        UIElement BuildAllToolsView()
        {
            StackPanel panel;
            var scroll = PageShell(T("All Tools", "เครื่องมือทั้งหมด"), T("Every page of Guardian in one place", "ทุกหน้าของ Guardian รวมไว้ที่เดียว"), out panel);
            string[] palette = { "#38bdf8", "#a78bfa", "#22c55e", "#f59e0b", "#f97316" };
            WrapPanel tiles = null;
            int section = 0;
            // Each nav definition is read as id, icon, then English and Thai text; an id starting
            // with "|" marks a section heading, not a page.
            foreach (var d in GetNavDefs())
            {
                if (d[0].StartsWith("|"))
                {
                    panel.Children.Add(AtlasSectionTitle(T(d[2], d[3])));
                    tiles = new WrapPanel();
                    panel.Children.Add(tiles);
                    // Each section heading starts a new tile group and moves on the palette colour
                    // for the tiles that follow.
                    section++;
                    continue;
                }
                // Entries that come before any heading still get a tile group, coloured with the
                // first palette entry.
                if (tiles == null) { tiles = new WrapPanel(); panel.Children.Add(tiles); }
                // Copied into a local so each tile's click handler navigates to its own page.
                string id = d[0];
                // An empty icon falls back to a default glyph; colours cycle every five sections,
                // so section 6 uses palette[1].
                tiles.Children.Add(MonitorAction(d[1].Length > 0 ? d[1] : "\uE81C", T(d[2], d[3]), palette[section % palette.Length], () => NavigateTo(id)));
            }
            return scroll;
        }

        // ── shared bits of the pages above ──────────────────────────────
        ScrollViewer PageShell(string title, string subtitle, out StackPanel panel)
        {
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            // The caller fills this inner panel through the out parameter; the returned
            // ScrollViewer is what the page shows.
            panel = new StackPanel { Margin = new Thickness(28, 24, 28, 28) };
            scroll.Content = panel;
            panel.Children.Add(new TextBlock { Text = title, FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 4) });
            panel.Children.Add(new TextBlock { Text = subtitle, FontSize = 13, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 18) });
            return scroll;
        }

        TextBlock PageNote(string text)
        {
            return new TextBlock { Text = text, FontSize = 12.5, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 12) };
        }

        TextBlock RowValue(string text, string hex)
        {
            return new TextBlock { Text = text, FontSize = 12.5, FontWeight = FontWeights.Bold, Foreground = BD(hex), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };
        }

        // card row: icon, title and detail, optional value or button on the right
        Border PageRow(string icon, string hex, string title, string detail, UIElement right)
        {
            // Three columns: the icon at its own width, the text taking the rest, and the optional
            // right-hand element at its own width.
            var row = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 6) };
            var g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var ic = AtlasIcon(icon, hex, 16);
            ic.Margin = new Thickness(0, 0, 12, 0);
            g.Children.Add(ic);
            var text = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            text.Children.Add(new TextBlock { Text = title, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap });
            // An empty or null detail leaves only the title in the text column.
            if (!string.IsNullOrEmpty(detail))
                text.Children.Add(new TextBlock { Text = detail, FontSize = 11.5, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
            Grid.SetColumn(text, 1);
            g.Children.Add(text);
            // A null right-hand element leaves the third column empty.
            if (right != null)
            {
                Grid.SetColumn(right, 2);
                g.Children.Add(right);
            }
            row.Child = g;
            return row;
        }

        // on/off switch stored in AtlasAI memory as "true"/"false"
        Border SettingSwitch(string icon, string key, bool defaultOn, string label, string note, Action changed)
        {
            // With defaultOn, anything other than a stored "false", including nothing stored,
            // counts as on; without it, only a stored "true" counts as on.
            bool on = defaultOn ? AtlasAI.Recall(key) != "false" : AtlasAI.Recall(key) == "true";
            var knob = new Border { Width = 16, Height = 16, CornerRadius = new CornerRadius(8), Background = BD("#ffffff"), Margin = new Thickness(3, 0, 3, 0) };
            var track = new Border { Width = 40, Height = 22, CornerRadius = new CornerRadius(11), Child = knob, Cursor = Cursors.Hand, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };
            // Recolours the track and moves the knob right for on, left for off; the off colour
            // depends on the current theme.
            Action paint = () =>
            {
                track.Background = BD(on ? "#22c55e" : _isDark ? "#334155" : "#CBD5E1");
                knob.HorizontalAlignment = on ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            };
            // Paints the starting state once before any click.
            paint();
            track.MouseLeftButtonUp += (s, e) =>
            {
                // The captured local on holds the switch state for the row's lifetime. Each click
                // flips it, stores it, repaints, and only then calls the change callback.
                on = !on;
                AtlasAI.Remember(key, on ? "true" : "false");
                paint();
                if (changed != null) changed();
                SetBottomStatus(T("Saved: ", "บันทึกแล้ว: ") + label + " — " + (on ? T("on", "เปิด") : T("off", "ปิด")));
            };
            return PageRow(icon, "#38bdf8", label, note, track);
        }
    }
}
