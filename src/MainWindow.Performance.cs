/*
 * Builds the WPF views for the performance and process pages of the partial MainWindow, and adds
 * helpers that grade RAM pressure and rate how risky it is to close a process. The two page
 * builders read the shared fields _perfSnap, _perfProcesses and _perfDrives, and collect a
 * snapshot themselves when _perfSnap is null. Their Refresh buttons call
 * RefreshIntegratedMonitor(true) and do not change the controls already built. RamColor,
 * RamVerdictTitle and RamVerdictBody test the same two thresholds, so the color, title and body
 * always agree. BuildGroupedMemoryTable sums memory per process name and uses ProcessRisk and
 * ProcessRiskNote to dim and label Windows components.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasPlatform.AtlasApp
    {
        /// <summary>
        /// Builds the Performance Center page from a single snapshot. Every number on the page is
        /// fixed when it is built, so fresh data only appears once the view is built again.
        /// </summary>
        UIElement BuildPerformanceView()
        {
            // Uses the shared _perfSnap when it exists and otherwise collects a snapshot for this
            // build, so the page never renders against a null snapshot.
            var perfSnap = _perfSnap ?? CollectPerformanceSnapshot();
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            var root = new StackPanel { Margin = new Thickness(28,24,28,28) };
            scroll.Content = root;
            root.Children.Add(new TextBlock {
                Text = T("Performance Center", "ศูนย์ประสิทธิภาพ"), FontSize = 22, FontWeight = FontWeights.Bold,
                Foreground = TxMain(), Margin = new Thickness(0,0,0,4)
            });
            root.Children.Add(new TextBlock {
                Text = T("AtlasMonitor is now built into Guardian Core", "AtlasMonitor ถูกรวมไว้ใน Guardian Core แล้ว"), FontSize = 13,
                Foreground = TxSub(), Margin = new Thickness(0,0,0,18)
            });

            var statusCard = AtlasCard(12);
            var statusGrid = new Grid();
            // The score column and the button column size to their content, and the star column in
            // between gives the CPU name the remaining width to wrap in.
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The comparisons are strict: 85% is red, 80% is still amber, and 60% is still green.
            var healthColor = perfSnap.CpuPercent > 80 ? "#ef4444" :
                              perfSnap.CpuPercent > 60 ? "#f59e0b" : "#22c55e";
            var scorePanel = new StackPanel { Margin = new Thickness(0,0,24,0), VerticalAlignment = VerticalAlignment.Center };
            scorePanel.Children.Add(new TextBlock {
                Text = $"{perfSnap.CpuPercent}%", FontSize = 54, FontWeight = FontWeights.Black,
                Foreground = B(healthColor), LineHeight = 54
            });
            scorePanel.Children.Add(new TextBlock { Text = "CPU", FontSize = 12, Foreground = TxSub() });
            statusGrid.Children.Add(scorePanel);

            var metaPanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            metaPanel.Children.Add(new TextBlock {
                Text = T("System Health", "สุขภาพระบบ") + ": " + (perfSnap.HealthLabel ?? "Good"),
                FontSize = 18, FontWeight = FontWeights.Bold,
                Foreground = B(perfSnap.HealthColor ?? "#22c55e")
            });
            metaPanel.Children.Add(new TextBlock {
                Text = string.IsNullOrEmpty(perfSnap.CpuName) ? T("Processor", "Processor") : perfSnap.CpuName,
                FontSize = 12,
                Foreground = TxSub(), Margin = new Thickness(0,5,0,0), TextWrapping = TextWrapping.Wrap
            });
            // The core count and separator are shown only when the core count is positive.
            // Otherwise only the snapshot time is shown, as HH:mm:ss.
            metaPanel.Children.Add(new TextBlock {
                Text = perfSnap.CpuCores > 0 ? $"{perfSnap.CpuCores}{T(" cores", " คอร์")}  ·  {perfSnap.Time:HH:mm:ss}" : perfSnap.Time.ToString("HH:mm:ss"),
                FontSize = 11, Foreground = TxMuted(), Margin = new Thickness(0,5,0,0)
            });
            Grid.SetColumn(metaPanel, 1);
            statusGrid.Children.Add(metaPanel);

            var refreshBtn = AtlasBtn(T("Refresh", "รีเฟรช"), "#1e3a5f", "#f1f5f9");
            // The handler asks the shared monitor to refresh and then posts a status message. It
            // does not rebuild this view itself.
            refreshBtn.Click += (_, __) => { RefreshIntegratedMonitor(true); SetBottomStatus(T("Monitor refreshed", "รีเฟรช Monitor แล้ว")); };
            refreshBtn.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetColumn(refreshBtn, 2);
            statusGrid.Children.Add(refreshBtn);

            statusCard.Child = statusGrid;
            root.Children.Add(statusCard);

            root.Children.Add(AtlasSectionTitle(T("LIVE METRICS", "LIVE METRICS")));
            var wrap = new WrapPanel();
            wrap.Children.Add(AtlasMetricTile("CPU", $"{perfSnap.CpuPercent}%",
                perfSnap.CpuPercent > 80 ? "#ef4444" : perfSnap.CpuPercent > 60 ? "#f59e0b" : "#22c55e",
                T("Real-time load", "โหลดปัจจุบัน")));
            // RAM uses higher thresholds than CPU: above 85% is red, above 70% is amber, and
            // anything else is blue.
            wrap.Children.Add(AtlasMetricTile("RAM", $"{perfSnap.RamUsedPercent}%",
                perfSnap.RamUsedPercent > 85 ? "#ef4444" : perfSnap.RamUsedPercent > 70 ? "#f59e0b" : "#38bdf8",
                $"{Sz(perfSnap.RamUsedMB)} / {Sz(perfSnap.RamTotalMB)}"));
            // A temperature of zero or below counts as unavailable and shows "N/A". The tile turns
            // red only above 80 °C.
            wrap.Children.Add(AtlasMetricTile("Temp", perfSnap.TempCelsius > 0 ? $"{perfSnap.TempCelsius:F0} C" : "N/A",
                perfSnap.TempCelsius > 80 ? "#ef4444" : "#a78bfa", T("Best effort WMI", "Best effort WMI")));
            // With no drives the tile shows "-", and its color stays green because Any finds no
            // failing drive. One drive that fails SMART makes the tile read "Warning" in red.
            wrap.Children.Add(AtlasMetricTile("Disk SMART",
                _perfDrives.Count == 0 ? "-" : (_perfDrives.All(d => d.SmartPassed) ? "OK" : "Warning"),
                _perfDrives.Any(d => !d.SmartPassed) ? "#ef4444" : "#22c55e",
                $"{_perfDrives.Count}{T(" drive(s)", " ไดรฟ์")}"));
            root.Children.Add(wrap);

            root.Children.Add(AtlasSectionTitle(T("QUICK MONITOR ACTIONS", "QUICK MONITOR ACTIONS")));
            var actions = new WrapPanel { Margin = new Thickness(0,0,0,12) };
            actions.Children.Add(MonitorAction("\uE770", T("CPU & Processes", "CPU & Process"), "#f97316", () => NavigateTo("Processes")));
            actions.Children.Add(MonitorAction("\uE950", T("Memory", "Memory"), "#38bdf8", () => NavigateTo("Memory")));
            actions.Children.Add(MonitorAction("\uE958", T("Disk Health", "Disk Health"), "#22c55e", () => NavigateTo("DiskHealth")));
            root.Children.Add(actions);

            root.Children.Add(AtlasSectionTitle(T("TOP MEMORY CONSUMERS", "TOP MEMORY CONSUMERS")));
            // Takes the first eight entries of _perfProcesses in the order they are stored. This
            // method does not sort them.
            root.Children.Add(BuildGuardianProcessTable(_perfProcesses.Take(8).ToList()));

            return scroll;
        }

        /// <summary>
        /// Builds the CPU &amp; Processes page. It fills _perfProcesses first if the list is empty,
        /// so the table below has data on first open.
        /// </summary>
        UIElement BuildProcessesView()
        {
            // Ensure data is loaded
            if (_perfProcesses.Count == 0) _perfProcesses = CollectProcesses();
            // Uses the same snapshot fallback as the performance page, so both pages can show the
            // same CPU figure.
            var perfSnap = _perfSnap ?? CollectPerformanceSnapshot();

            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            var root = new StackPanel { Margin = new Thickness(28,24,28,28) };
            scroll.Content = root;

            root.Children.Add(new TextBlock {
                Text = T("CPU & Processes", "CPU & Processes"),
                FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(),
                Margin = new Thickness(0,0,0,4)
            });
            root.Children.Add(new TextBlock {
                Text = T("Real-time CPU usage and top processes by memory", "CPU usage แบบ real-time และ process ที่ใช้ RAM สูงสุด"),
                FontSize = 13, Foreground = TxSub(), Margin = new Thickness(0,0,0,18)
            });

            // CPU hero card
            var cpuCard = new Border
            {
                Background = BgCard(), BorderBrush = B("#1e3a5f"), BorderThickness = new Thickness(1,3,1,1),
                CornerRadius = new CornerRadius(10), Padding = new Thickness(20,16,20,16),
                Margin = new Thickness(0,0,0,16)
            };
            var cpuGrid = new Grid();
            cpuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            cpuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var pctPanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0,0,20,0) };
            // Uses the same 80 and 60 thresholds as the performance page, but the low-load color
            // here is orange instead of green.
            string cpuColor = perfSnap.CpuPercent > 80 ? "#ef4444" : perfSnap.CpuPercent > 60 ? "#f59e0b" : "#f97316";
            pctPanel.Children.Add(new TextBlock {
                Text = $"{perfSnap.CpuPercent}%", FontSize = 48, FontWeight = FontWeights.Black,
                Foreground = B(cpuColor), LineHeight = 48
            });
            pctPanel.Children.Add(new TextBlock {
                Text = "CPU Usage", FontSize = 11, Foreground = TxSub()
            });
            cpuGrid.Children.Add(pctPanel);

            var infoPanel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            infoPanel.Children.Add(new TextBlock {
                Text = string.IsNullOrEmpty(perfSnap.CpuName) ? T("Processor", "Processor") : perfSnap.CpuName,
                FontSize = 14, FontWeight = FontWeights.Bold,
                Foreground = TxMain(), TextWrapping = TextWrapping.Wrap
            });
            // The thread count is not read from the system; it is the core count doubled. For
            // example, 6 cores is shown as 12 threads.
            infoPanel.Children.Add(new TextBlock {
                Text = perfSnap.CpuCores > 0 ? $"{perfSnap.CpuCores}{T(" cores  ·  ", "  คอร์  ·  ")}{perfSnap.CpuCores * 2} threads (est.)" : T("Collecting CPU details", "กำลังอ่านข้อมูล CPU"),
                FontSize = 11, Foreground = TxSub(), Margin = new Thickness(0,4,0,0)
            });

            var cpuBarOuter = new Border { Background = B("#1e3a5f"), Height = 8, CornerRadius = new CornerRadius(4),
                                           Margin = new Thickness(0,10,0,0) };
            var cpuBarFill  = new Border { Background = B(cpuColor), Height = 8, CornerRadius = new CornerRadius(4),
                                           HorizontalAlignment = HorizontalAlignment.Left };
            // The fill width is set only when the track's size changes, from the captured
            // snapshot. For example, a 400 px track at 35% gives a 140 px fill, and later
            // snapshots do not move it.
            cpuBarOuter.SizeChanged += (_, __) => cpuBarFill.Width = cpuBarOuter.ActualWidth * perfSnap.CpuPercent / 100.0;
            cpuBarOuter.Child = cpuBarFill;
            infoPanel.Children.Add(cpuBarOuter);
            Grid.SetColumn(infoPanel, 1);
            cpuGrid.Children.Add(infoPanel);

            cpuCard.Child = cpuGrid;
            root.Children.Add(cpuCard);

            root.Children.Add(AtlasSectionTitle(T("TOP PROCESSES BY MEMORY", "TOP PROCESSES BY MEMORY")));
            // Passes the whole process list, not the first eight entries used on the performance
            // page.
            root.Children.Add(BuildGuardianProcessTable(_perfProcesses));

            var refreshBtn = AtlasBtn(T("Refresh", "รีเฟรช"), "#1a2535", "#f1f5f9");
            refreshBtn.Margin = new Thickness(0,16,0,0);
            refreshBtn.Click += (_, __) => { RefreshIntegratedMonitor(true); SetBottomStatus(T("Refreshed", "รีเฟรชแล้ว")); };
            root.Children.Add(refreshBtn);

            return scroll;
        }

        // Live RAM % fallback chain: _perfSnap -> health -> 0
        int LiveRamPercent(SystemHealth h)
        {
            // A non-null snapshot always wins, even when h is given. The health value is a double
            // rounded with Math.Round's default to-even rule, so 72.5 becomes 72.
            if (_perfSnap != null) return _perfSnap.RamUsedPercent;
            if (h == null) return 0;
            return (int)Math.Round(h.RamUsedPercent);
        }

        /// <summary>
        /// Red or amber needs both a high percentage and little free memory. For example, 92% used
        /// with 4096 MB free stays green, and 85% used with 2500 MB free is amber.
        /// </summary>
        static string RamColor(int usedPct, long freeMB)
        {
            if (usedPct >= 90 && freeMB < 2048) return "#ef4444";
            if (usedPct >= 80 && freeMB < 3072) return "#f59e0b";
            return "#22c55e";
        }

        /// <summary>
        /// Uses the same conditions and the same order as RamColor, so the title matches the color
        /// shown next to it.
        /// </summary>
        string RamVerdictTitle(int usedPct, long freeMB)
        {
            if (usedPct >= 90 && freeMB < 2048)
                return T("Memory is nearly full", "แรมเกือบเต็มแล้ว");
            if (usedPct >= 80 && freeMB < 3072)
                return T("Memory is working hard", "แรมถูกใช้เยอะ แต่ยังพอ");
            return T("Memory is fine", "แรมยังสบาย");
        }

        string RamVerdictBody(int usedPct, long freeMB)
        {
            // Free memory is formatted once through Sz and reused in every message.
            string free = Sz(freeMB);
            if (usedPct >= 90 && freeMB < 2048)
                return T("Only " + free + " left. Windows starts moving memory onto the disk, which is what makes everything feel slow. Closing one large program below usually fixes it.",
                         "เหลือให้ใช้อีกแค่ " + free + " Windows จะเริ่มย้ายข้อมูลไปพักไว้ในดิสก์ ซึ่งเป็นสาเหตุที่ทำให้เครื่องหน่วงลงทั้งเครื่อง ปกติปิดโปรแกรมใหญ่สักตัวข้างล่างก็หายแล้ว");
            if (usedPct >= 80 && freeMB < 3072)
                return T(free + " is still free, so the PC is not slowing down yet. Worth watching if you are about to open something heavy.",
                         "ยังเหลือ " + free + " เครื่องจึงยังไม่หน่วง แต่ถ้ากำลังจะเปิดโปรแกรมหนักเพิ่ม ควรดูตรงนี้ไว้");
            // This default branch is the only message that includes the used percentage, and it
            // explains why a high percentage alone is not a warning.
            string en = "Used " + usedPct + "% but " + free + " is still free. Windows deliberately fills spare memory with cache so programs open faster, so a high number is not a problem by itself.";
            return T(en, "ใช้ไป " + usedPct + "% แต่ยังเหลือ " + free + " ปกติ Windows จะใช้แรมที่ว่างเก็บข้อมูลไว้ล่วงหน้าให้เปิดโปรแกรมได้เร็วขึ้นอยู่แล้ว ตัวเลขสูงจึงไม่ใช่ปัญหาในตัวมันเอง");
        }

        // Risk for terminating a process: 0 safe to close, 1 it is a normal app the user may be working in, 2 it is part of Windows itself.
        static int ProcessRisk(string name)
        {
            // Names are lowercased and then compared whole, so "SvcHost" returns 2 but
            // "svchost.exe" matches nothing and returns 0. A null name becomes an empty string and
            // returns 0.
            string n = (name ?? "").ToLowerInvariant();
            string[] core = { "system","registry","memory compression","csrss","wininit","winlogon","services",
                              "lsass","smss","svchost","dwm","msmpeng","securityhealthservice",
                              "fontdrvhost","audiodg","conhost","sihost","ctfmon","runtimebroker",
                              "taskhostw","atlasguardian" };
            // The Windows list is checked first, so a name found in both lists would be rated 2.
            foreach (var c in core) if (n == c) return 2;
            string[] app = { "explorer","code","devenv","acrobat","winword","excel","powerpnt","photoshop",
                             "java","node","python","claude","clang++","msbuild" };
            foreach (var a in app) if (n == a) return 1;
            return 0;
        }

        /// <summary>
        /// Returns a short warning for the process group, or an empty string when there is nothing
        /// to say.
        /// </summary>
        string ProcessRiskNote(string name, int count)
        {
            string n = (name ?? "").ToLowerInvariant();
            // These two names get their own wording before the general risk text. For explorer
            // this replaces the "your own work" note its risk of 1 would otherwise give.
            if (n == "msmpeng") return T("Windows Defender itself — leave it alone", "Windows Defender ของ Windows เอง — ห้ามปิด");
            if (n == "explorer") return T("The desktop and taskbar itself", "หน้าจอเดสก์ท็อปและแถบงาน");
            switch (ProcessRisk(name))
            {
                case 2: return T("Part of Windows — closing it can break the PC", "เป็นส่วนหนึ่งของ Windows — ปิดแล้วเครื่องอาจมีปัญหา");
                case 1: return T("Your own work — save before closing", "งานที่คุณเปิดอยู่ — เซฟก่อนปิด");
                // Risk 0 gives an empty note, and the table then adds no note line for that row.
                default: return "";
            }
        }

        UIElement BuildGroupedMemoryTable(List<ProcessInfo> procs, long ramTotalMB)
        {
            // A null or empty list gives a single placeholder card instead of an empty panel.
            if (procs == null || procs.Count == 0)
            {
                var none = AtlasCard(10);
                none.Child = new TextBlock { Text = T("No process data yet", "ยังไม่มีข้อมูล Process"),
                                             Foreground = TxSub(), FontSize = 13 };
                return none;
            }

            // Processes are grouped by exact name, and each group's MemMB values are summed. A
            // process with a null name is counted under "?".
            var grouped = new Dictionary<string, long>();
            var count = new Dictionary<string, int>();
            foreach (var p in procs)
            {
                string name = p.Name ?? "?";
                grouped[name] = (grouped.ContainsKey(name) ? grouped[name] : 0) + p.MemMB;
                count[name] = (count.ContainsKey(name) ? count[name] : 0) + 1;
            }
            // Keeps the twelve groups with the largest total memory. Each row's bar is scaled
            // against the first of them.
            var top = grouped.OrderByDescending(kv => kv.Value).Take(12).ToList();
            long max = top.Count > 0 ? Math.Max(1, top[0].Value) : 1;   // bar width is relative to the heaviest group

            var root = new StackPanel();

            foreach (var kv in top)
            {
                string name = kv.Key;
                long mb = kv.Value;
                int n = count[name];
                int risk = ProcessRisk(name);
                string note = ProcessRiskNote(name, n);
                // Windows components are always gray, whatever their size. For the others, above
                // 2000 MB is red, above 800 MB is amber, and less is green, so a 1500 MB group is
                // amber.
                string barColor = risk == 2 ? "#64748b" :   // windows itself, dim
                                  mb > 2000 ? "#ef4444" :
                                  mb > 800  ? "#f59e0b" : "#22c55e";

                var row = new Border
                {
                    Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(10), Padding = new Thickness(13,10,13,10), Margin = new Thickness(0,0,0,5)
                };
                var cols = new Grid();
                cols.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // The right column has a fixed 110 px width so the size figures line up down the
                // table.
                cols.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110) });

                var left = new StackPanel();
                var nameLine = new StackPanel { Orientation = Orientation.Horizontal };
                nameLine.Children.Add(new TextBlock { Text = name, FontSize = 13.5, FontWeight = FontWeights.Bold, Foreground = TxMain() });
                // The count label appears only when more than one process shares the name. It
                // counts processes, labelled as windows.
                if (n > 1)
                    nameLine.Children.Add(new TextBlock {
                        Text = n + T(" windows", " หน้าต่าง"), FontSize = 11.5, Foreground = TxMuted(),
                        VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8,0,0,0)
                    });
                left.Children.Add(nameLine);

                // How heavy this group is relative to the heaviest one, shown as a small bar under the name
                double pct = (double)mb / max;
                // The bar fraction is the group's memory divided by the heaviest group's. For
                // example, 750 MB against a 3000 MB top group gives 0.25, a quarter-width bar, and
                // the top group always fills its track.
                var barBg = new Border
                {
                    Background = BD(_isDark ? "#1e293b" : "#E7ECF4"), Height = 5, CornerRadius = new CornerRadius(3),
                    Margin = new Thickness(0,5,0,0)
                };
                var barFg = new Border { Background = BD(barColor), Height = 5, CornerRadius = new CornerRadius(3),
                                         HorizontalAlignment = HorizontalAlignment.Left };
                barBg.Child = barFg;
                barBg.SizeChanged += (_, __) => barFg.Width = barBg.ActualWidth * pct;
                left.Children.Add(barBg);

                // The note is shown only when it has text, and it is red only for Windows
                // components.
                if (note.Length > 0)
                    left.Children.Add(new TextBlock {
                        Text = note, FontSize = 11,
                        Foreground = risk == 2 ? BD("#ef4444") : TxMuted(),
                        TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0,5,0,0)
                    });
                cols.Children.Add(left);

                var right = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
                right.Children.Add(new TextBlock {
                    Text = Sz(mb), FontSize = 14, FontWeight = FontWeights.Bold,
                    Foreground = BD(barColor), HorizontalAlignment = HorizontalAlignment.Right
                });
                // The share of RAM is shown only when the total is known, which also avoids
                // dividing by zero. For example, 4096 MB of 16384 MB shows "25% of RAM".
                if (ramTotalMB > 0)
                    right.Children.Add(new TextBlock {
                        Text = ((double)mb / ramTotalMB * 100).ToString("F0") + T("% of RAM", "% ของแรม"),
                        FontSize = 10.5, Foreground = TxMuted(),
                        HorizontalAlignment = HorizontalAlignment.Right
                    });
                Grid.SetColumn(right, 1);
                cols.Children.Add(right);

                row.Child = cols;
                root.Children.Add(row);
            }
            return root;
        }
    }
}
