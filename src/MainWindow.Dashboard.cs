/*
 * Builds the main window's dashboard as one scrollable column of sections from a single health
 * snapshot: a greeting and device row, a hero score card, five dimension cards, a metrics tile
 * panel, a cleanup recommendation card, quick-action buttons and a Guardian Core card.
 * BuildDashboardView creates every element fresh on each call, with DimCard and FillMetrics
 * producing the repeated pieces. Several elements are also stored in window fields
 * (_dashUpdatedAt, _dashScore, _dashScoreLabel, _dashMetrics, _connectedAppsPanel). Each build
 * reassigns those fields, so they always refer to the most recently built view rather than an
 * earlier one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Returns a new element tree each time and reads the health data only once, at build time.
        /// Values shown here do not change unless the view is rebuilt or the stored field elements
        /// are updated.
        /// </summary>
        private UIElement BuildDashboardView()
        {
            // When no health data has been stored in _health, the dashboard still renders, using
            // the result of SampleHealth() for every score and metric below.
            var health = _health ?? SampleHealth();
            var scroll = new ScrollViewer
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            var panel = new StackPanel { Margin = new Thickness(28, 24, 28, 28) };
            // The scroll viewer is the element returned, so every section added to this stack
            // panel scrolls vertically together once the content is taller than the window.
            scroll.Content = panel;

            // ══════════════════════════════════════════
            // GREETING + STATUS ROW
            // ══════════════════════════════════════════
            int hour = DateTime.Now.Hour;
            // The greeting is chosen from the local clock hour at build time. Hours 0–11 give
            // morning, 12–17 give afternoon, and 18–23 give evening, so at 17:59 the text is
            // afternoon and at 18:00 it is evening.
            string greeting = hour < 12 ? T("Good Morning ☀️", "สวัสดีตอนเช้า ☀️")
                            : hour < 18 ? T("Good Afternoon 🌤️", "สวัสดีตอนบ่าย 🌤️")
                            : T("Good Evening 🌙", "สวัสดีตอนเย็น 🌙");

            // A star column holds the greeting text and takes the remaining width. The auto column
            // sizes to the device badge and keeps it against the right edge.
            var greetRow = new Grid { Margin = new Thickness(0, 0, 0, 20) };
            greetRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            greetRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var greetLeft = new StackPanel();
            greetLeft.Children.Add(new TextBlock
            {
                Text = greeting, FontSize = 24, FontWeight = FontWeights.Bold,
                Foreground = Wx()
            });
            // Kept in a field so this line can be reached after the build. It joins the digital
            // score with the build time in 24-hour HH:mm form, for example "… 82/100  ·  14:05".
            _dashUpdatedAt = new TextBlock
            {
                Text = T("Digital Health", "Digital Health") + " " + health.DigitalScore + "/100  ·  " + DateTime.Now.ToString("HH:mm"),
                FontSize = 12, Foreground = B("#64748b"), Margin = new Thickness(0, 3, 0, 0)
            };
            greetLeft.Children.Add(_dashUpdatedAt);
            greetRow.Children.Add(greetLeft);

            var deviceBadge = new Border
            {
                Background      = B("#1a2535"),
                BorderBrush     = B("#263244"),
                BorderThickness = new Thickness(1),
                CornerRadius    = new CornerRadius(8),
                Padding         = new Thickness(12, 6, 12, 6),
                VerticalAlignment = VerticalAlignment.Top
            };
            var deviceInner = new StackPanel { Orientation = Orientation.Horizontal };
            var deviceIconTb = AtlasIcon("\uE7EF", null, 13);
            deviceIconTb.Margin = new Thickness(0, 0, 6, 0);
            deviceInner.Children.Add(deviceIconTb);
            // Falls back to the machine name only when DeviceName is null. An empty DeviceName is
            // shown as it is.
            deviceInner.Children.Add(new TextBlock
            {
                Text = health.DeviceName ?? Environment.MachineName,
                FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = Wx()
            });
            deviceBadge.Child = deviceInner;
            // Column 1 is the auto-sized right column, and VerticalAlignment Top keeps the badge
            // level with the greeting instead of stretching to the row height.
            Grid.SetColumn(deviceBadge, 1);
            greetRow.Children.Add(deviceBadge);
            panel.Children.Add(greetRow);

            // ══════════════════════════════════════════
            // TRUST / DIGITAL HEALTH HERO CARD
            // ══════════════════════════════════════════
            var heroCard = new Border
            {
                Background      = B("#111827"),
                BorderBrush     = B("#1e3a5f"),
                BorderThickness = new Thickness(1),
                CornerRadius    = new CornerRadius(14),
                Padding         = new Thickness(24, 20, 24, 20),
                Margin          = new Thickness(0, 0, 0, 16)
            };
            // Three columns: the score on the left (auto), the status text in the middle taking
            // the remaining width, and the Daily Brief button on the right (auto).
            var heroGrid = new Grid();
            heroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            heroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            heroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var heroScorePanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0,0,20,0) };
            // The large score number and the status label below both use health.StatusColor, so
            // the two always share a colour. Both are kept in fields along with the other stored
            // elements.
            _dashScore = new TextBlock
            {
                Text = health.DigitalScore.ToString(),
                FontSize = 60, FontWeight = FontWeights.Black,
                Foreground = B(health.StatusColor),
                LineHeight = 60
            };
            heroScorePanel.Children.Add(_dashScore);
            heroScorePanel.Children.Add(new TextBlock
            {
                Text = "/100",
                FontSize = 13, Foreground = B("#475569"),
                Margin = new Thickness(4, 0, 0, 0)
            });
            heroGrid.Children.Add(heroScorePanel);

            var heroTextPanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            heroTextPanel.Children.Add(new TextBlock
            {
                Text = "Digital Health Score", FontSize = 12, Foreground = B("#64748b")
            });
            _dashScoreLabel = new TextBlock
            {
                Text = health.StatusText,
                FontSize = 22, FontWeight = FontWeights.Bold,
                Foreground = B(health.StatusColor)
            };
            heroTextPanel.Children.Add(_dashScoreLabel);
            heroTextPanel.Children.Add(new TextBlock
            {
                Text = T("ATLAS Guardian™ monitors your device 24/7", "ATLAS Guardian™ ดูแลเครื่องของคุณตลอด 24 ชั่วโมง"),
                FontSize = 11, Foreground = B("#475569"), Margin = new Thickness(0, 6, 0, 0)
            });
            Grid.SetColumn(heroTextPanel, 1);
            heroGrid.Children.Add(heroTextPanel);

            var dailyBriefBtn = AtlasBtn(T("Daily Brief", "Daily Brief"), "#1e3a5f", "#f1f5f9");
            // Calls OpenDailyBrief with true, the same call the Daily Brief quick-action button
            // makes further down.
            dailyBriefBtn.Click += (s, e) => OpenDailyBrief(true);
            dailyBriefBtn.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(dailyBriefBtn, 2);
            heroGrid.Children.Add(dailyBriefBtn);

            heroCard.Child = heroGrid;
            panel.Children.Add(heroCard);

            // ══════════════════════════════════════════
            // DIGITAL HEALTH SECTION
            // ══════════════════════════════════════════
            panel.Children.Add(AtlasSectionTitle(T("DIGITAL HEALTH", "DIGITAL HEALTH")));

            var scoreGrid = new Grid { Margin = new Thickness(0, 0, 0, 16) };
            // Builds nine columns: five equal star columns for the cards with four fixed 8-pixel
            // gap columns between them. The condition c < 4 stops a gap from being added after the
            // last card.
            for (int c = 0; c < 5; c++)
            {
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                if (c < 4) scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
            }

            // Each card's colour comes from its own score. Storage, backup and performance use 70
            // and 40 as cut-offs, while security uses the stricter 80 and 50, so a score of 65 is
            // amber for storage but still amber for security, and 45 is amber for storage but red
            // for security. Privacy is always green. The backup subtitle shows "Never" for a
            // negative day count, "Today" for 0, and otherwise "N days ago".
            var dimCards = new[]
            {
                DimCard("\uE958", T("Storage", "Storage"), health.StorageScore, health.StorageScore >= 70 ? "#22c55e" : health.StorageScore >= 40 ? "#f59e0b" : "#ef4444", health.DiskFreePercent.ToString("F0") + "% free"),
                DimCard("\uE896", T("Backup", "Backup"), health.BackupScore, health.BackupScore >= 70 ? "#22c55e" : health.BackupScore >= 40 ? "#f59e0b" : "#ef4444", health.DaysSinceBackup < 0 ? T("Never", "ไม่เคย") : health.DaysSinceBackup == 0 ? T("Today", "วันนี้") : health.DaysSinceBackup + T(" days ago", " วันที่แล้ว")),
                DimCard("\uE72E", T("Security", "Security"), health.SecurityScore, health.SecurityScore >= 80 ? "#22c55e" : health.SecurityScore >= 50 ? "#f59e0b" : "#ef4444", health.DefenderActive ? T("Protected", "ปลอดภัย") : T("Check needed", "ต้องตรวจสอบ")),
                DimCard("\uE7E8", T("Perf.", "Perf."), health.PerformanceScore, health.PerformanceScore >= 70 ? "#22c55e" : health.PerformanceScore >= 40 ? "#f59e0b" : "#ef4444", health.RamUsedPercent.ToString("F0") + "% RAM"),
                DimCard("\uEBE8", T("Privacy", "Privacy"), health.PrivacyScore, "#22c55e", T("Windows", "Windows"))
            };
            for (int i = 0; i < dimCards.Length; i++)
            {
                // DimCard sets a right margin of 8 on every card. It is cleared here because the
                // gap columns already space the cards, and keeping it would make the last card
                // narrower than the others.
                dimCards[i].Margin = new Thickness(0);
                // Cards go in even columns 0, 2, 4, 6 and 8, skipping the odd gap columns; card i
                // lands in column i * 2.
                Grid.SetColumn(dimCards[i], i * 2);
                scoreGrid.Children.Add(dimCards[i]);
            }
            panel.Children.Add(scoreGrid);

            // ══════════════════════════════════════════
            // SYSTEM METRICS
            // ══════════════════════════════════════════
            panel.Children.Add(AtlasSectionTitle(T("SYSTEM METRICS", "SYSTEM METRICS")));

            _dashMetrics = new WrapPanel();
            // The wrap panel is newly created just above, which matters because FillMetrics only
            // appends tiles and never clears the panel it is given.
            FillMetrics(_dashMetrics, health);
            panel.Children.Add(_dashMetrics);

            panel.Children.Add(AtlasSectionTitle(T("AI CLEANUP TODAY", "AI แนะนำล้างวันนี้")));
            panel.Children.Add(BuildCleanupRecommendCard(health));

            // ══════════════════════════════════════════
            // QUICK ACTIONS
            // ══════════════════════════════════════════
            panel.Children.Add(AtlasSectionTitle(T("QUICK ACTIONS", "QUICK ACTIONS")));

            var qRow = new WrapPanel { Margin = new Thickness(0, 0, 0, 20), Orientation = Orientation.Horizontal };

            // A local factory for the quick-action buttons. Each call builds a clickable Border
            // from an icon glyph, a label and a colour, wires its events, and appends it to qRow,
            // so the call order below is the on-screen order.
            Action<string, string, string, Action> qBtn = (icon, label, color, act) =>
            {
                var btn = new Border
                {
                    Background      = Ba(color, 32),
                    BorderBrush     = Ba(color, 85),
                    BorderThickness = new Thickness(1),
                    CornerRadius    = new CornerRadius(10),
                    Padding         = new Thickness(16, 10, 16, 10),
                    Margin          = new Thickness(0, 0, 10, 8),
                    Cursor          = Cursors.Hand
                };
                var inner = new StackPanel { Orientation = Orientation.Horizontal };
                // The icon is drawn with the Segoe MDL2 Assets font, so the icon argument must be
                // a glyph code from that font rather than ordinary text.
                inner.Children.Add(new TextBlock { Text = icon, FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), FontSize = 15, Foreground = BD(color), Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center });
                inner.Children.Add(new TextBlock { Text = label, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = B(color), VerticalAlignment = VerticalAlignment.Center });
                btn.Child = inner;
                // Hover raises the fill alpha from 32 to 56 and makes the border fully opaque.
                // MouseLeave puts back exactly the values set at construction, so the resting look
                // and the leave handler must be changed together.
                btn.MouseEnter += (s, e) => { btn.Background = Ba(color, 56); btn.BorderBrush = B(color); };
                btn.MouseLeave += (s, e) => { btn.Background = Ba(color, 32); btn.BorderBrush = Ba(color, 85); };
                // The action runs on mouse-button release over the border. Because this is a
                // Border and not a Button, there is no keyboard activation or Click event.
                btn.MouseLeftButtonUp += (s, e) => act();
                qRow.Children.Add(btn);
            };

            // Seven buttons: most switch pages through NavigateTo with a page key, one launches an
            // external executable by file name, and the rest open the daily brief or the AI
            // advisor.
            qBtn("\uE89E", T("Daily Brief", "Daily Brief"), "#f59e0b",   () => OpenDailyBrief(true));
            qBtn("\uE770", T("Performance", "ประสิทธิภาพ"), "#38bdf8",   () => NavigateTo("Performance"));
            qBtn("\uE958", T("Disk Health", "สุขภาพดิสก์"), "#22c55e",   () => NavigateTo("DiskHealth"));
            qBtn("\uE7F7", T("Notifications", "การแจ้งเตือน"), "#8b5cf6",   () => NavigateTo("Notifications"));
            qBtn("\uE81C", T("Storage Timeline", "ประวัติพื้นที่"), "#38bdf8",   () => NavigateTo("Timeline"));
            qBtn("\uE7E8", "ATLAS Startup™", "#a78bfa",   () => LaunchAtlas("AtlasStartup.exe"));
            qBtn("\uE99A", T("AI Advisor", "AI Advisor"),       "#a855f7",   () => OpenAiAdvisor());

            panel.Children.Add(qRow);

            panel.Children.Add(AtlasSectionTitle("GUARDIAN CORE™"));

            // ════════════════════════════════════════════════════════════
            // GUARDIAN CORE™ — CENTRAL AI & COMMAND CENTER
            // ════════════════════════════════════════════════════════════

            var coreCard = new Border
            {
                Background      = B("#111827"),
                BorderBrush     = B("#1e3a5f"),
                BorderThickness = new Thickness(1),
                CornerRadius    = new CornerRadius(12),
                Padding         = new Thickness(16, 14, 16, 14),
                Margin          = new Thickness(0, 0, 0, 8)
            };
            var coreStack = new StackPanel();

            // ── Header row: Guardian Core™ identity + Active badge ─
            var coreHeader   = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 10) };
            var coreIconTb   = AtlasIcon("\uE8D7", "#22c55e", 16);
            coreIconTb.Margin = new Thickness(0, 0, 8, 0);
            coreHeader.Children.Add(coreIconTb);
            var coreTitle = new StackPanel();
            coreTitle.Children.Add(new TextBlock { Text = "Guardian Core™", FontSize = 13, FontWeight = FontWeights.Bold, Foreground = Wx() });
            coreTitle.Children.Add(new TextBlock { Text = T("Central AI — connected apps get commands from here", "AI กลาง — โปรแกรมที่เชื่อมต่อรับคำสั่งจากที่นี่"), FontSize = 10, Foreground = B("#475569") });
            coreHeader.Children.Add(coreTitle);
            var coreRightStack = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Right };
            coreRightStack.Children.Add(new Border { Width = 8, Height = 8, CornerRadius = new CornerRadius(4), Background = B("#22c55e"), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0,0,6,0) });
            coreRightStack.Children.Add(new TextBlock { Text = T("Active", "ทำงานอยู่"), FontSize = 10, FontWeight = FontWeights.SemiBold, Foreground = B("#22c55e"), VerticalAlignment = VerticalAlignment.Center });
            // A two-column grid places the title block on the left (star column) and the green
            // "Active" dot and label on the right (auto column). The badge is fixed text and does
            // not depend on the health data.
            var coreHeaderGrid = new Grid();
            coreHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            coreHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            coreHeaderGrid.Children.Add(coreHeader);
            Grid.SetColumn(coreRightStack, 1);
            coreHeaderGrid.Children.Add(coreRightStack);
            coreStack.Children.Add(coreHeaderGrid);

            // ── Connected apps panel ─
            _connectedAppsPanel = new StackPanel();
            // The new panel is stored in the field before RefreshConnectedAppsPanel runs, and this
            // method adds no children to it itself.
            RefreshConnectedAppsPanel();
            coreStack.Children.Add(_connectedAppsPanel);

            coreCard.Child = coreStack;
            panel.Children.Add(coreCard);

            // The caller receives the scroll viewer, not the inner stack panel.
            return scroll;
        }

        // ── Reusable: Dimensional status card ──────────────────────────────
        private Border DimCard(string icon, string label, int score, string color, string sub)
        {
            // Builds one dimension card: a tinted icon chip, the score in large type, the label,
            // and a wrapping subtitle, all coloured from the given hex colour. The top border is 3
            // pixels against 1 elsewhere, which gives each card a coloured accent strip along its
            // top edge.
            var card = new Border
            {
                Background      = B("#111827"),
                BorderBrush     = Ba(color, 85),
                BorderThickness = new Thickness(1, 3, 1, 1),
                CornerRadius    = new CornerRadius(10),
                Padding         = new Thickness(14, 12, 14, 12),
                Margin          = new Thickness(0, 0, 8, 0)
            };
            // Children stack top to bottom in the order they are added: icon chip, score, label,
            // subtitle.
            var inner = new StackPanel();
            var iconBorder = new Border
            {
                Background      = Ba(color, 40),
                BorderBrush     = Ba(color, 85),
                BorderThickness = new Thickness(1),
                CornerRadius    = new CornerRadius(8),
                Padding         = new Thickness(7, 5, 7, 5),
                Margin          = new Thickness(0, 0, 0, 8),
                HorizontalAlignment = HorizontalAlignment.Left
            };
            iconBorder.Child = AtlasIcon(icon, color, 16);
            inner.Children.Add(iconBorder);
            // The score is printed as a plain integer with no range check, so values outside 0–100
            // appear as they are.
            inner.Children.Add(new TextBlock { Text = score.ToString(), FontSize = 26, FontWeight = FontWeights.Black, Foreground = B(color), LineHeight = 28 });
            inner.Children.Add(new TextBlock { Text = label, FontSize = 11, FontWeight = FontWeights.SemiBold, Foreground = Wx(), Margin = new Thickness(0, 4, 0, 2) });
            inner.Children.Add(new TextBlock { Text = sub, FontSize = 10, Foreground = B("#64748b"), TextWrapping = TextWrapping.Wrap });
            card.Child = inner;
            return card;
        }

        // ── Metrics fill helper (fresh call per dashboard render) ──────────
        private void FillMetrics(WrapPanel p, SystemHealth h)
        {
            // Appends one tile per metric to the given panel without clearing it, so passing an
            // already-filled panel duplicates tiles. Disk free turns red below 15 percent, so 14.6
            // percent shows "15%" yet is still red, because the check uses the unrounded value.
            p.Children.Add(AtlasMetricTile("Disk Free", h.DiskFreePercent.ToString("F0") + "%",
                h.DiskFreePercent < 15 ? "#ef4444" : "#22c55e",
                Sz(h.DiskFreeMB) + " ว่าง"));
            // Megabytes are divided by 1024 and shown with one decimal, for example 6144 MB → "6.0
            // GB". The tile turns amber only above 5000 MB, roughly 4.9 GB.
            p.Children.Add(AtlasMetricTile("Downloads", (h.DownloadsMB / 1024.0).ToString("F1") + " GB",
                h.DownloadsMB > 5000 ? "#f59e0b" : "#94a3b8", "โฟลเดอร์ Downloads"));
            // A negative day count means no backup was recorded and gets the same red as a backup
            // more than 7 days old, so both 8 days and -1 show red.
            p.Children.Add(AtlasMetricTile("Backup", h.DaysSinceBackup < 0 ? "ไม่เคย" : h.DaysSinceBackup + " วัน",
                h.DaysSinceBackup > 7 || h.DaysSinceBackup < 0 ? "#ef4444" : "#22c55e", ""));
            // The scan tile follows the same pattern as backup, but with a 14-day limit and amber
            // instead of red.
            p.Children.Add(AtlasMetricTile("Scan", h.DaysSinceScan < 0 ? "ไม่เคย" : h.DaysSinceScan + " วัน",
                h.DaysSinceScan > 14 || h.DaysSinceScan < 0 ? "#f59e0b" : "#22c55e", ""));
            p.Children.Add(AtlasMetricTile("RAM", h.RamUsedPercent.ToString("F0") + "%",
                h.RamUsedPercent > 80 ? "#f59e0b" : "#22c55e", "ใช้งานอยู่"));
            // CPU uses three bands: above 80 is red, 61–80 is amber, and 60 or below is green. For
            // example, 75 gives amber.
            p.Children.Add(AtlasMetricTile("CPU", h.CpuUsagePercent + "%",
                h.CpuUsagePercent > 80 ? "#ef4444" : h.CpuUsagePercent > 60 ? "#f59e0b" : "#22c55e", "Load"));
            // Only values strictly above 1024 MB switch to gigabytes, so 1536 MB shows "1.5 GB" in
            // amber, while exactly 1024 MB shows "1024 MB" in grey.
            p.Children.Add(AtlasMetricTile("Recycle", h.RecycleBinMB > 1024 ? (h.RecycleBinMB / 1024.0).ToString("F1") + " GB" : h.RecycleBinMB + " MB",
                h.RecycleBinMB > 1024 ? "#f59e0b" : "#64748b", "Recycle Bin"));
            p.Children.Add(AtlasMetricTile("Startup", h.StartupCount + " รายการ",
                h.StartupChanged ? "#f59e0b" : "#64748b",
                h.StartupChanged ? "มีเพิ่มใหม่!" : "ปกติ"));
            // The old-downloads tile appears only when the count is above zero, so the panel holds
            // eight or nine tiles. Its size uses the same 1024 MB cut-off as the recycle tile.
            if (h.OldDownloadsCount > 0)
                p.Children.Add(AtlasMetricTile("ไฟล์เก่า", h.OldDownloadsCount + " ไฟล์", "#f59e0b",
                    (h.OldDownloadsMB > 1024 ? (h.OldDownloadsMB / 1024.0).ToString("F1") + " GB" : h.OldDownloadsMB + " MB") + " > 30 วัน"));
        }
    }
}
