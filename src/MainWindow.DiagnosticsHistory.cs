/*
 * Turns diagnostic action keys into work, draws the warning, signal and history cards, saves a
 * repair report, hands a diagnosis to the floating AI panel, and holds the window's timer, power
 * and close handlers. RunSafeFix handles a few fixed keys itself and passes every other key to
 * GuardianDiag.RunAction, showing each outcome through SetBottomStatus. The deep scan runs on a
 * pool thread and returns to the UI thread through the Dispatcher, where it clears the shared
 * _diagReport and reruns diagnostics. SaveRepairReport and AskAiAboutDiagnosis both read
 * _diagReport and return at once when it is null. The history view only reads _diagEvents and the
 * stored daily scores; it never fills them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.VisualBasic.FileIO;
using System.Windows.Interop;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Keys are tested in a fixed order, and the first match handles the action and returns.
        /// Any key that matches none, including an empty one, goes to GuardianDiag.RunAction. Every
        /// exception ends up as status text, so nothing escapes to the button that called this.
        /// </summary>
        private void RunSafeFix(string action)
        {
            try
            {
                if (action == "report") { SaveRepairReport(); return; }
                if (action == "deepscan") { StartDeepScan(); return; }
                // The status changes only when LaunchAtlasTool returns true; on false this method
                // returns without touching the status.
                if (action == "open:clear") { if (LaunchAtlasTool("DriveClearPro.exe")) SetBottomStatus(T("Opening ATLAS Clear™", "กำลังเปิด ATLAS Clear™")); return; }
                if (action == "open:startup") { if (LaunchAtlasTool("AtlasStartup.exe")) SetBottomStatus(T("Opening ATLAS Startup™", "กำลังเปิด ATLAS Startup™")); return; }
                if (action == "open:backup") { if (LaunchAtlasTool("AutoBackupPro.exe")) SetBottomStatus(T("Opening ATLAS Backup™", "กำลังเปิด ATLAS Backup™")); return; }

                // A null or empty message leaves the current status text as it is.
                string msg = GuardianDiag.RunAction(action);
                if (!string.IsNullOrEmpty(msg)) SetBottomStatus(msg);
            }
            catch (Exception ex) { SetBottomStatus(ex.Message); }
        }

        /// <summary>
        /// SFC and DISM can take several minutes. Running them on the UI thread would freeze the whole
        /// window, so they go to a background thread and report back when done.
        /// </summary>
        private void StartDeepScan()
        {
            // This is set on the UI thread before the work item is queued, so it shows while the
            // scan is still waiting.
            SetBottomStatus(T("Waiting for Windows permission…", "รอการยืนยันสิทธิ์จาก Windows…"));
            ThreadPool.QueueUserWorkItem(delegate
            {
                // This runs on a pool thread, so no WPF element may be touched until the
                // Dispatcher call below.
                bool ok = GuardianDiag.StartDeepScan();
                // BeginInvoke queues the result on the UI thread without blocking the pool thread,
                // which is required because SetBottomStatus and RunDiagnostics work with WPF
                // objects.
                Dispatcher.BeginInvoke((Action)delegate
                {
                    if (ok)
                    {
                        SetBottomStatus(T("Deep scan finished", "ตรวจเชิงลึกเสร็จแล้ว"));
                        _diagReport = null;     // force a fresh read so the new findings show
                        RunDiagnostics();
                    }
                    else
                    {
                        SetBottomStatus(T("Deep scan was not allowed — the normal check still works.", "ไม่ได้รับสิทธิ์ตรวจเชิงลึก — การตรวจปกติยังทำงานได้ตามเดิม"));
                    }
                });
            });
        }

        private UIElement WarningRow(DiagWarning w)
        {
            // Only "bad" is red; every other level, null included, gets amber.
            string accent = w.Level == "bad" ? "#ef4444" : "#f59e0b";

            Border card = new Border
            {
                Background = _isDark ? BD("#0B1220") : BD("#FFFBEB"),
                BorderBrush = BD(accent),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(12, 10, 12, 10),
                Margin = new Thickness(0, 0, 0, 8)
            };

            StackPanel body = new StackPanel();

            body.Children.Add(new TextBlock
            {
                Text = w.Title,
                FontSize = 13,
                FontWeight = FontWeights.Bold,
                Foreground = BD(accent),
                TextWrapping = TextWrapping.Wrap
            });

            body.Children.Add(new TextBlock
            {
                Text = w.Body,
                FontSize = 12,
                Foreground = TxSub(),
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 19,
                Margin = new Thickness(0, 3, 0, 0)
            });

            // Title and body are always shown; the "Do this" line and the fix button appear only
            // when their text is non-empty.
            if (!string.IsNullOrEmpty(w.DoNow))
            {
                body.Children.Add(new TextBlock
                {
                    Text = T("Do this: ", "ควรทำ: ") + w.DoNow,
                    FontSize = 12,
                    Foreground = TxMain(),
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 5, 0, 0)
                });
            }

            if (!string.IsNullOrEmpty(w.Action))
            {
                // The button receives the warning's action key unchanged, with "guided" as its
                // second argument.
                body.Children.Add(SafeFixButton(w.Action, "guided"));
            }

            card.Child = body;
            return card;
        }

        /// <summary>
        /// Guardian's built-in black box, readable. This is where tickets get saved: a technician does not have to
        /// ask "when did it start" because the dates are already here.
        /// </summary>
        private UIElement BuildGuardianHistoryView()
        {
            ScrollViewer scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            StackPanel stack = new StackPanel { Margin = new Thickness(28, 24, 28, 28) };

            stack.Children.Add(new TextBlock { Text = "Guardian History™", FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 4) });
            stack.Children.Add(new TextBlock
            {
                Text = T("Everything this PC recorded, in order. Useful when you need to tell a technician when it started.",
                         "เหตุการณ์ทั้งหมดที่เครื่องนี้บันทึกไว้ เรียงตามเวลา ใช้บอกช่างได้ว่าอาการเริ่มเมื่อไร"),
                FontSize = 13, Foreground = TxSub(), Margin = new Thickness(0, 0, 0, 18), TextWrapping = TextWrapping.Wrap
            });

            // health score per day
            Border scoreCard = Card();
            StackPanel scoreStack = new StackPanel();
            scoreStack.Children.Add(SectionTitle(T("Daily health", "คะแนนสุขภาพรายวัน")));
            // This never throws and returns at most 21 days, newest first.
            List<KeyValuePair<string, int>> scores = ReadDailyHealthScores();
            // With no scores the placeholder is the only content, and the loop below does nothing.
            if (scores.Count == 0)
            {
                scoreStack.Children.Add(new TextBlock { Text = T("Guardian starts building this from today.", "Guardian เริ่มเก็บประวัติตั้งแต่วันนี้"), FontSize = 12, Foreground = TxSub() });
            }
            foreach (KeyValuePair<string, int> s in scores)
            {
                Grid row = new Grid { Margin = new Thickness(0, 0, 0, 6) };
                // Three columns: a fixed 96-pixel date, a bar that takes the remaining width, and
                // the score sized to its text.
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(96) });
                row.ColumnDefinitions.Add(new ColumnDefinition());
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                TextBlock dt = new TextBlock { Text = s.Key, FontSize = 11.5, Foreground = TxSub(), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(dt, 0); row.Children.Add(dt);

                Grid bar = new Grid { Height = 8, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 10, 0) };
                // Colour bands: 80 and above green, 60 to 79 amber, below 60 red. A stored 59.6 is
                // rounded to 60 when read, so it shows amber.
                FillHubBar(bar, s.Value, s.Value >= 80 ? "#22c55e" : (s.Value >= 60 ? "#f59e0b" : "#ef4444"));
                Grid.SetColumn(bar, 1); row.Children.Add(bar);

                // The score is printed as stored, with no clamping to the 0–100 range.
                TextBlock sc = new TextBlock { Text = s.Value + "/100", FontSize = 11.5, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetColumn(sc, 2); row.Children.Add(sc);

                scoreStack.Children.Add(row);
            }
            scoreCard.Child = scoreStack;
            stack.Children.Add(scoreCard);

            // timeline
            Border timelineCard = Card();
            StackPanel timelineStack = new StackPanel();
            timelineStack.Children.Add(SectionTitle(T("Event timeline (last 30 days)", "ไทม์ไลน์เหตุการณ์ (30 วันล่าสุด)")));

            // Both a null list and an empty list show the prompt instead of the timeline.
            if (_diagEvents == null || _diagEvents.Count == 0)
            {
                timelineStack.Children.Add(new TextBlock { Text = T("Open Diagnostics once to collect the timeline.", "เปิดหน้า ตรวจอาการเครื่อง หนึ่งครั้งเพื่อเก็บไทม์ไลน์"), FontSize = 12, Foreground = TxSub() });
            }
            else
            {
                // Starting from an empty string makes the first event always print a day header. A
                // header is printed whenever the day text changes from the previous event, so
                // events must arrive grouped by day; a list ordered Mon, Tue, Mon would print the
                // Monday header twice.
                string currentDay = "";
                foreach (DiagEvent ev in _diagEvents)
                {
                    // The day text is the grouping key, and its month name follows the current
                    // culture.
                    string day = ev.When.ToString("d MMM yyyy");
                    if (day != currentDay)
                    {
                        currentDay = day;
                        timelineStack.Children.Add(new TextBlock { Text = day, FontSize = 11, FontWeight = FontWeights.Bold, Foreground = TxMuted(), Margin = new Thickness(0, 10, 0, 5) });
                    }

                    // Same two-colour rule as WarningRow: only "bad" is red.
                    string dot = ev.Level == "bad" ? "#ef4444" : "#f59e0b";
                    StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 5) };
                    row.Children.Add(new Border { Width = 7, Height = 7, CornerRadius = new CornerRadius(4), Background = BD(dot), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 9, 0) });
                    row.Children.Add(new TextBlock { Text = ev.When.ToString("HH:mm"), FontSize = 11.5, Foreground = TxMuted(), Width = 46, VerticalAlignment = VerticalAlignment.Center });
                    // A repeat count is appended only above one; Count 3 gives "Title  ×3", while
                    // Count 1 or 0 shows the title alone.
                    row.Children.Add(new TextBlock { Text = ev.Title + (ev.Count > 1 ? "  ×" + ev.Count : ""), FontSize = 12.5, Foreground = TxMain(), VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap });
                    timelineStack.Children.Add(row);
                }
            }
            timelineCard.Child = timelineStack;
            stack.Children.Add(timelineCard);

            scroll.Content = stack;
            return scroll;
        }

        // newest first, at most three weeks
        private List<KeyValuePair<string, int>> ReadDailyHealthScores()
        {
            List<KeyValuePair<string, int>> scores = new List<KeyValuePair<string, int>>();
            try
            {
                double value;
                // Each history entry is a split row: field 0 is the date label shown as is, and
                // field 1 is the score text.
                foreach (string[] parts in ReadHealthHistory())
                {
                    // Rows that are null, have fewer than two fields, or hold a score TryParse
                    // rejects in the current culture are skipped without notice.
                    if (parts != null && parts.Length >= 2 && double.TryParse(parts[1], out value))
                    {
                        // Math.Round uses banker's rounding here: 72.5 becomes 72 and 73.5 becomes
                        // 74.
                        scores.Add(new KeyValuePair<string, int>(parts[0], (int)Math.Round(value)));
                    }
                }
                // Reversing puts the last row read first, and Take keeps the first 21. With 30
                // rows read, rows 30 down to 10 are kept.
                scores.Reverse();
                if (scores.Count > 21) scores = scores.Take(21).ToList();
            }
            catch { }
            // Any exception is swallowed, so callers always get a list, possibly empty.
            return scores;
        }

        /// <summary>
        /// Three colours: "bad" red, "watch" amber, and any other level, null included, green.
        /// </summary>
        private UIElement SignalRow(DiagSignal s)
        {
            string accent = s.Level == "bad" ? "#ef4444" : (s.Level == "watch" ? "#f59e0b" : "#22c55e");

            Border box = new Border
            {
                Background = _isDark ? BD("#0B1220") : BD("#F8FAFC"),
                BorderBrush = BgBdr(),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                Padding = new Thickness(12, 9, 12, 9),
                Margin = new Thickness(0, 0, 0, 7)
            };

            Grid g = new Grid();
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            g.ColumnDefinitions.Add(new ColumnDefinition());

            // The dot is top-aligned with a 6-pixel top margin, so it stays beside the first title
            // line when the text wraps.
            Border dot = new Border { Width = 8, Height = 8, CornerRadius = new CornerRadius(4), Background = BD(accent), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 6, 10, 0) };
            Grid.SetColumn(dot, 0);
            g.Children.Add(dot);

            StackPanel stack = new StackPanel();
            stack.Children.Add(new TextBlock { Text = s.Title, FontSize = 12.5, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap });
            stack.Children.Add(new TextBlock { Text = s.Detail, FontSize = 11.5, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 2, 0, 0) });
            stack.Children.Add(new TextBlock { Text = s.Source, FontSize = 10, Foreground = TxMuted(), Margin = new Thickness(0, 3, 0, 0) });

            Grid.SetColumn(stack, 1);
            g.Children.Add(stack);

            box.Child = g;
            return box;
        }

        /// <summary>
        /// Without a current diagnosis report there is nothing to write, and the method returns
        /// without changing the status.
        /// </summary>
        private void SaveRepairReport()
        {
            if (_diagReport == null) return;
            try
            {
                string report = GuardianDiag.BuildRepairReport(_diagReport, _health);
                // The file name has minute resolution, so two saves in the same minute write to
                // one path, and WriteAllText replaces the earlier file.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                    "ATLAS-Guardian-Repair-Report-" + DateTime.Now.ToString("yyyyMMdd-HHmm") + ".txt");
                // Encoding.UTF8 writes a byte-order mark, which helps Notepad show the Thai text
                // correctly.
                File.WriteAllText(path, report, Encoding.UTF8);
                SetBottomStatus(T("Report saved to Desktop", "บันทึกรายงานไว้ที่หน้าจอ Desktop แล้ว"));

                // Opening Notepad is best effort; if it fails, the "saved" status stays. The path
                // is quoted because the Desktop path can contain spaces.
                try { Process.Start("notepad.exe", "\"" + path + "\""); } catch { }
            }
            catch (Exception ex)
            {
                SetBottomStatus(T("Could not save report: ", "บันทึกรายงานไม่สำเร็จ: ") + ex.Message);
            }
        }

        /// <summary>
        /// Builds a prompt from the symptom name and up to eight detected signals, then sends it to
        /// the floating AI chat.
        /// </summary>
        private void AskAiAboutDiagnosis()
        {
            if (_diagReport == null) return;

            StringBuilder b = new StringBuilder();
            b.Append("อาการ: " + _diagReport.SymptomName + "\n");
            b.Append("สิ่งที่ตรวจพบจริงในเครื่อง:\n");
            // Take(8) caps the prompt size; fewer signals are simply all listed.
            foreach (DiagSignal s in _diagReport.Signals.Take(8))
            {
                b.Append("- " + s.Title + ": " + s.Detail + "\n");
            }
            b.Append("ช่วยอธิบายให้คนที่ไม่รู้เรื่องคอมเข้าใจว่าควรทำอะไรต่อ ตามลำดับความสำคัญ");

            // The panel is opened first. The send is queued at Loaded priority, so it runs after
            // higher-priority work already in the queue, such as layout and rendering for the
            // newly shown panel.
            ToggleFloatAi(true);
            // The text is copied to a local first so the delegate sends this exact prompt later.
            string prompt = b.ToString();
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)delegate { SendFloatMessage(prompt); });
        }

        /// <summary>
        /// Closing only hides the window while _forceClose is false, so the app keeps running in
        /// the background; _forceClose must be true before Close for the window to really close.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!_forceClose)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        void OnMonitorTick(object s, EventArgs e) { RunMonitor(); }

        // Auto refresh only the live status area, not the whole dashboard.
        void OnLiveRefreshTick(object s, EventArgs e) { RefreshIntegratedMonitor(false); }

        void OnCloudCheckTick(object s, EventArgs e) { CheckGuardianCareCloudAsync(false); }
        /// <summary>
        /// Only Resume triggers a check; other power modes are ignored. Background priority lets
        /// input and rendering after wake-up run first.
        /// </summary>
        void OnPowerModeChanged(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            if (e.Mode == Microsoft.Win32.PowerModes.Resume) Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)delegate { RunMonitor(); });
        }

        /// <summary>
        /// Runs a first monitor pass, then a full integrated refresh, before the other startup
        /// checks and the cloud check.
        /// </summary>
        void RunStartupTasks() { RunMonitor(); RefreshIntegratedMonitor(true); StartAtlasChecks(); CheckDailyBrief(); CreateShortcutFirstRun();
            CheckGuardianCareCloudAsync(false);
        }

        /// <summary>
        /// Named predicate over a goal's Done flag, for use where a delegate is needed.
        /// </summary>
        private static bool IsGoalDone(GuardianGoalItem g) { return g.Done; }

        /// <summary>
        /// Projects a notification into a two-field row: title, then relative time text.
        /// </summary>
        private static string[] ToNotifRow(AtlasNotif n) { return new string[] { n.Title, n.TimeAgo }; }

        /// <summary>
        /// Each row has six positional fields: executable name, icon glyph, display name, slug,
        /// Thai description and accent colour. Code reading these rows depends on that index order.
        /// </summary>
        static readonly string[][] _pluginDefs = new string[][] {
            new string[] { "AutoBackupPro.exe", "\uE896", "ATLAS Backup", "autobackup-pro", "สำรองไฟล์อัตโนมัติ พร้อม Scheduler", "#0ea5e9" },
            new string[] { "DriveClearPro.exe", "\uE74D", "ATLAS Clear", "driveclear-pro", "ล้างพื้นที่และไฟล์สะสมอย่างปลอดภัย", "#2dd4bf" },
            new string[] { "AtlasStartup.exe", "\uE7E8", "ATLAS Startup™", "atlas-startup", "ทำให้คอมเริ่มวันได้เบาและพร้อมทำงานกว่าเดิม", "#a78bfa" },
            new string[] { "AtlasPerformance.exe", "\uE115", "ATLAS Performance™", "atlas-performance", "วิเคราะห์สาเหตุเครื่องช้าและ Optimize แบบปลอดภัย", "#38bdf8" }
        };

        private class GuardianSettings
        {
            public string Theme { get; set; }
            public string Language { get; set; }
        }
        /// <summary>
        /// Per-connection record holding identity, reported health values, the writer for that
        /// connection and when it connected.
        /// </summary>
        private class ConnectedApp
        {
            public string AppId;
            public string AppName;
            public string Version;
            /// <summary>
            /// Health starts as an empty dictionary rather than null, so values can be added
            /// without a null check.
            /// </summary>
            public Dictionary<string, string> Health = new Dictionary<string, string>();
            public StreamWriter Writer;
            public DateTime ConnectedAt;
        }
    }
}
