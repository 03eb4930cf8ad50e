/*
 * Builds the Diagnostics page and drives a diagnosis run from start to finish. The view offers
 * symptom chips, a run button and a status line. A run captures the chosen symptom and `_health`,
 * calls `GuardianDiag` on a thread-pool thread, then returns to the dispatcher to store the
 * report, warnings and events in fields and draw them. `RenderReport` needs `_diagResults`, which
 * `BuildDiagnosticsView` creates, so the view must exist before results can appear. `_diagRunning`
 * lets only one run be in flight at a time, and `_diagSymptom` links chip clicks to the run that
 * is finishing.
 */
using System;
using System.Threading;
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
        /// Each call creates new `_diagRunBtn`, `_diagStatus` and `_diagResults` controls and
        /// stores them in fields, so later updates from a finishing run land in the newest view.
        /// Every text is passed in both its English and Thai form.
        /// </summary>
        private UIElement BuildDiagnosticsView()
        {
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Background = BgMain() };
            var panel = new StackPanel { Margin = new Thickness(28, 24, 28, 28) };

            panel.Children.Add(new TextBlock { Text = T("Guardian Diagnostics™", "Guardian Diagnostics™"), FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 4) });
            panel.Children.Add(new TextBlock { Text = T("Tell Guardian the symptom. It checks this PC's own records and tells you what is actually wrong.", "บอกอาการที่เจอ แล้ว Guardian จะตรวจบันทึกจริงของเครื่องนี้ แล้วบอกว่ากำลังเป็นอะไร"), FontSize = 13, Foreground = TxSub(), Margin = new Thickness(0, 0, 0, 18), TextWrapping = TextWrapping.Wrap });

            // symptom picker + run button
            var pickCard = Card();
            var pickStack = new StackPanel();
            pickStack.Children.Add(new TextBlock { Text = T("What is happening?", "เครื่องมีอาการอะไร?"), FontSize = 14, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 10) });

            var chips = new WrapPanel();
            // Each symptom entry is read as key at index 0, Thai label at index 1 and English
            // label at index 2. The chip whose key equals `_diagSymptom` is drawn as active.
            foreach (string[] sym in GuardianDiag.Symptoms())
            {
                string key = sym[0];
                string labelTh = sym[1], labelEn = sym[2];
                bool active = key == _diagSymptom;
                var chip = SymptomChip(key, _lang == "TH" ? labelTh : labelEn, active);
                chips.Children.Add(chip);
            }
            pickStack.Children.Add(chips);

            // run button
            _diagRunBtn = new Border { Background = BD("#3B82F6"), CornerRadius = new CornerRadius(10), Padding = new Thickness(18, 9, 18, 9), Cursor = System.Windows.Input.Cursors.Hand, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 14, 0, 0) };
            var runPanel = new StackPanel { Orientation = Orientation.Horizontal };
            var runIc = AtlasIcon("\uE9F5", "#ffffff", 14); runIc.Margin = new Thickness(0, 0, 8, 0);
            runPanel.Children.Add(runIc);
            runPanel.Children.Add(new TextBlock { Text = T("Run diagnosis", "เริ่มตรวจอาการ"), Foreground = Brushes.White, FontWeight = FontWeights.Bold, FontSize = 13, VerticalAlignment = VerticalAlignment.Center });
            _diagRunBtn.Child = runPanel;
            // A click while a run is in progress does nothing, because `RunDiagnostics` returns
            // early.
            _diagRunBtn.MouseLeftButtonUp += (s,e) => RunDiagnostics();
            pickStack.Children.Add(_diagRunBtn);

            // This status text is replaced by `RunDiagnostics` while it reads records and again
            // when the result or failure arrives.
            _diagStatus = new TextBlock { Text = T("Reads only this PC's own Windows records. Nothing is sent anywhere.", "อ่านเฉพาะบันทึกของเครื่องนี้ ไม่มีการส่งข้อมูลออกไปไหน"), FontSize = 11, Foreground = TxMuted(), Margin = new Thickness(0, 10, 0, 0), TextWrapping = TextWrapping.Wrap };
            pickStack.Children.Add(_diagStatus);
            pickCard.Child = pickStack;
            panel.Children.Add(pickCard);

            // This panel is the only container `RenderReport` clears and refills, so every section
            // below the picker lives here.
            _diagResults = new StackPanel { Margin = new Thickness(0, 16, 0, 0) };
            panel.Children.Add(_diagResults);

            // If a report from an earlier run is stored, it is redrawn without reading the records
            // again. Otherwise the automatic run is queued at Background priority, so the page is
            // built and shown before the run begins.
            if (_diagReport != null)
                RenderReport(_diagReport);
            else if (!_diagRunning)
                // Auto-run once so the view is never empty.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() => RunDiagnostics()));

            scroll.Content = panel;
            return scroll;
        }

        /// <summary>
        /// Gives every section the same rounded, bordered and faintly shadowed look. Callers may
        /// change its border afterwards, as the lead-cause card does.
        /// </summary>
        private Border Card()
        {
            return new Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(16), Padding = new Thickness(18, 16, 18, 18), Margin = new Thickness(0, 0, 0, 14),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black }
            };
        }

        /// <summary>
        /// Clicking stores the chip's key as the current symptom, navigates to Diagnostics and
        /// starts a run. If a run is already going, the new key is picked up when that run
        /// finishes, because its completion handler compares symptoms.
        /// </summary>
        private Border SymptomChip(string key, string label, bool active)
        {
            var b = new Border
            {
                Background = active ? BD("#1D4ED8") : (_isDark ? BD("#0B1220") : BD("#F1F5F9")),
                BorderBrush = active ? BD("#3B82F6") : BgBdr(), BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(20), Padding = new Thickness(14, 7, 14, 7), Margin = new Thickness(0, 0, 8, 8), Cursor = System.Windows.Input.Cursors.Hand
            };
            b.Child = new TextBlock { Text = label, FontSize = 12.5, FontWeight = active ? FontWeights.Bold : FontWeights.Normal, Foreground = active ? Brushes.White : TxMain() };
            b.MouseLeftButtonUp += (s,e) => { _diagSymptom = key; NavigateTo("Diagnostics"); RunDiagnostics(); };
            return b;
        }

        // Runs the diagnosis off the UI thread, then re-renders.
        // Ignored while a run is already in progress; a symptom picked meanwhile runs when it ends.
        private void RunDiagnostics()
        {
            if (_diagRunning) return;
            _diagRunning = true;
            if (_diagStatus != null) { _diagStatus.Text = T("Reading this PC's records…", "กำลังอ่านบันทึกของเครื่อง…"); _diagStatus.Foreground = BD("#38BDF8"); }
            SetBottomStatus(T("Diagnostics running…", "กำลังตรวจอาการเครื่อง…"));
            // The symptom and health are copied into locals before queueing, so the worker
            // analyses a fixed snapshot. The captured symptom is later compared with the live
            // field to find out whether the user switched during the run.
            var symptom = _diagSymptom;
            var health = _health;
            ThreadPool.QueueUserWorkItem(delegate
            {
                DiagReport rep = null;
                System.Collections.Generic.List<DiagWarning> warnings = null;
                System.Collections.Generic.List<DiagEvent> events = null;
                try
                {
                    // Signals are collected first because both the cause analysis and the early
                    // warnings are built from them.
                    var signals = GuardianDiag.CollectSignals(health);
                    var causes  = GuardianDiag.Analyze(symptom, signals, health);
                    warnings = GuardianDiag.BuildWarnings(signals, health);
                    events = GuardianDiag.RecentEvents;
                    string symName = symptom;
                    // If no symptom key matches, the display name stays as the raw key.
                    foreach (string[] s in GuardianDiag.Symptoms()) if (s[0] == symptom) symName = _lang == "TH" ? s[1] : s[2];
                    // `ScanDays` is fixed at 30 here, and that number appears in the finished
                    // status text.
                    rep = new DiagReport { SymptomKey = symptom, SymptomName = symName, When = DateTime.Now, Signals = signals, Causes = causes, ScanDays = 30, DeviceLine = DescribeDevice(), OsLine = DescribeOs() };
                } catch { }
                // The rest runs on the dispatcher thread because it changes WPF controls and the
                // `_diag*` fields.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    // The flag is cleared before the symptom check so the re-run call is not
                    // rejected. For example, if the user picks another chip while one symptom is
                    // being checked, that result is thrown away and a new run starts for the chip
                    // just picked.
                    _diagRunning = false;
                    if (symptom != _diagSymptom) { RunDiagnostics(); return; }
                    // These fields are assigned even when the run failed, so a failure replaces
                    // any earlier report with null.
                    _diagReport = rep;
                    _diagWarnings = warnings;
                    _diagEvents = events;
                    if (rep == null) { if (_diagStatus != null) { _diagStatus.Text = T("Could not read the records.", "อ่านบันทึกของเครื่องไม่สำเร็จ"); _diagStatus.Foreground = BD("#ef4444"); } return; }
                    // With 7 signals this reads "Checked 7 measured signals over 30 days."
                    if (_diagStatus != null) { _diagStatus.Text = T("Checked ", "ตรวจแล้ว ") + rep.Signals.Count + T(" measured signals over ", " รายการ ย้อนหลัง ") + rep.ScanDays + T(" days.", " วัน"); _diagStatus.Foreground = TxMuted(); }
                    SetBottomStatus(T("Diagnosis ready", "ตรวจอาการเสร็จแล้ว"));
                    RenderReport(rep);
                    // Stores the local time as year-month-day hour:minute, followed by " · " and
                    // the symptom name. Any error from `Remember` is ignored so it cannot stop the
                    // report from showing.
                    try { AtlasAI.Remember("lastDiagnosis", DateTime.Now.ToString("yyyy-MM-dd HH:mm") + " · " + rep.SymptomName); } catch { }
                }));
            });
        }

        /// <summary>
        /// Reads only the first row of each management query. Manufacturer plus model and RAM come
        /// from the computer-system query, and the CPU name comes from the processor query. Each
        /// query has its own try block, so a failure in one still lets the other fill its part.
        /// </summary>
        private string DescribeDevice()
        {
            string devName = "", cpu = "", mem = "";
            try
            {
                using (var s = new System.Management.ManagementObjectSearcher("SELECT Manufacturer, Model, TotalPhysicalMemory FROM Win32_ComputerSystem"))
                    foreach (System.Management.ManagementObject mo in s.Get())
                    { devName = (mo["Manufacturer"] == null ? "" : mo["Manufacturer"].ToString().Trim() + " ")
                                + (mo["Model"] == null ? "" : mo["Model"].ToString().Trim());
                      // RAM is divided by 1024³ using integer division, so the value is rounded
                      // down. For example, 16,954,597,376 bytes becomes 15, shown as "15 GB RAM".
                      // A value that cannot be converted leaves the RAM part empty.
                      try { mem = (Convert.ToInt64(mo["TotalPhysicalMemory"]) / (1024L*1024*1024)) + " GB RAM"; } catch { }
                      break; }
            }
            catch { }
            try
            {
                using (var s = new System.Management.ManagementObjectSearcher("SELECT Name FROM Win32_Processor"))
                    foreach (System.Management.ManagementObject mo in s.Get())
                    { cpu = mo["Name"] == null ? "" : mo["Name"].ToString().Trim(); break; }
            }
            catch { }
            // Without a manufacturer or model the machine name is shown instead. Empty CPU or RAM
            // parts are left out of the joined line.
            if (string.IsNullOrEmpty(devName)) devName = Environment.MachineName;
            return devName + (cpu.Length > 0 ? "  ·  " + cpu : "") + (mem.Length > 0 ? "  ·  " + mem : "");
        }

        /// <summary>
        /// Returns "Caption (Version)" from the first operating-system row. A missing caption
        /// becomes "Windows", and no rows or any error also give plain "Windows".
        /// </summary>
        private string DescribeOs()
        {
            try
            {
                using (var s = new System.Management.ManagementObjectSearcher("SELECT Caption, Version FROM Win32_OperatingSystem"))
                    foreach (System.Management.ManagementObject mo in s.Get())
                        return (mo["Caption"] == null ? "Windows" : mo["Caption"].ToString().Trim()) + " (" + (mo["Version"] == null ? "" : mo["Version"].ToString()) + ")";
            }
            catch { }
            return "Windows";
        }

        /// <summary>
        /// Rebuilds every result card from scratch, in this order: lead cause, early warnings, full
        /// breakdown, evidence, limits of software, actions. Warnings are read from the
        /// `_diagWarnings` field, not from the report. The report's `Causes` and `Signals` lists
        /// must not be null.
        /// </summary>
        private void RenderReport(DiagReport rep)
        {
            if (_diagResults == null) return;
            _diagResults.Children.Clear();

            // The first cause in the list is presented as the most likely one. With no causes, the
            // card shows only its heading and a neutral border.
            DiagCause lead = rep.Causes.Count > 0 ? rep.Causes[0] : null;

            // ---- the answer: lead cause + next step ----
            var leadCard = Card();
            leadCard.BorderBrush = lead != null ? BD(GuardianDiag.TierColor(lead.Tier)) : BgBdr();
            // The thicker top edge carries the tier colour of the lead cause.
            leadCard.BorderThickness = new Thickness(1, 3, 1, 1);
            var lc = new StackPanel();
            lc.Children.Add(new TextBlock { Text = T("Most likely cause", "สาเหตุที่เป็นไปได้มากที่สุด"), FontSize = 11, FontWeight = FontWeights.Bold, Foreground = TxMuted(), Margin = new Thickness(0, 0, 0, 6) });
            if (lead != null)
            {
                lc.Children.Add(new TextBlock { Text = lead.Title, FontSize = 20, FontWeight = FontWeights.Black, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap });
                lc.Children.Add(TierBadge(lead.Tier, lead.Percent));
                lc.Children.Add(new TextBlock { Text = lead.Why, FontSize = 12.5, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, LineHeight = 20, Margin = new Thickness(0, 8, 0, 0) });

                var nextStepCard = new Border { Background = _isDark ? BD("#0B1220") : BD("#F1F5F9"), CornerRadius = new CornerRadius(10), Padding = new Thickness(12, 9, 12, 9), Margin = new Thickness(0, 10, 0, 0) };
                var ns = new StackPanel();
                ns.Children.Add(new TextBlock { Text = T("Do this now", "ควรทำตอนนี้"), FontSize = 10.5, FontWeight = FontWeights.Bold, Foreground = BD("#38BDF8") });
                ns.Children.Add(new TextBlock { Text = lead.DoNow, FontSize = 13, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
                ns.Children.Add(new TextBlock { Text = T("Safety: ", "ระดับการแก้ไข: ") + GuardianDiag.FixLevelName(lead.FixLevel), FontSize = 11, Foreground = TxMuted(), Margin = new Thickness(0, 5, 0, 0) });
                // A fix button is added only when the cause names an action.
                if (!string.IsNullOrEmpty(lead.Action))
                    ns.Children.Add(SafeFixButton(lead.Action, lead.FixLevel));
                nextStepCard.Child = ns;
                lc.Children.Add(nextStepCard);
            }
            leadCard.Child = lc;
            _diagResults.Children.Add(leadCard);

            // ---- Guardian Early Warning (before it breaks) ----
            if (_diagWarnings != null && _diagWarnings.Count > 0)
            {
                var ew = Card();
                var ews = new StackPanel();
                ews.Children.Add(SectionTitle("Guardian Early Warning™ · " + T("before it breaks", "เตือนก่อนเสีย")));
                foreach (var w in _diagWarnings) ews.Children.Add(WarningRow(w));
                ew.Child = ews;
                _diagResults.Children.Add(ew);
            }

            // ---- all possible causes ----
            if (rep.Causes.Count > 1)
            {
                var others = Card();
                var os = new StackPanel();
                os.Children.Add(SectionTitle(T("Possibility breakdown", "ความเป็นไปได้ทั้งหมด")));
                foreach (DiagCause c in rep.Causes) os.Children.Add(CauseRow(c));
                others.Child = os;
                _diagResults.Children.Add(others);
            }

            // ---- the evidence ----
            var sig = Card();
            var ss = new StackPanel();
            ss.Children.Add(SectionTitle(T("What Guardian measured", "หลักฐานที่ Guardian ตรวจพบจริง")));
            // The empty-state line covers the case where the loop below adds no rows.
            if (rep.Signals.Count == 0)
                ss.Children.Add(new TextBlock { Text = T("No abnormal records found.", "ไม่พบบันทึกความผิดปกติ"), FontSize = 12.5, Foreground = TxSub() });
            foreach (DiagSignal s in rep.Signals) ss.Children.Add(SignalRow(s));
            sig.Child = ss;
            _diagResults.Children.Add(sig);

            // ---- what software cannot check ----
            var hw = Card();
            var hs = new StackPanel();
            hs.Children.Add(SectionTitle(T("What software cannot check", "สิ่งที่ซอฟต์แวร์ตรวจแทนไม่ได้")));
            hs.Children.Add(new TextBlock { Text = T("CPU/GPU temperature directly · power supply output · cables and ports · dust and thermal paste inside the case · deep SMART values (needs administrator).", "อุณหภูมิ CPU/GPU โดยตรง · กำลังไฟจากชุดจ่ายไฟ · สายและพอร์ตเชื่อมต่อ · ฝุ่นและซิลิโคนภายในเครื่อง · ค่า SMART เชิงลึกของดิสก์ (ต้องใช้สิทธิ์ผู้ดูแลระบบ)"), FontSize = 12, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, LineHeight = 20 });
            hw.Child = hs;
            _diagResults.Children.Add(hw);

            // ---- export + AI ----
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 2, 0, 0) };
            var save = AtlasBtn(T("Save repair report", "บันทึกรายงานส่งช่าง"), "#3B82F6", "#ffffff");
            save.Click += (s,e) => SaveRepairReport();
            row.Children.Add(save);
            var ask = AtlasBtn(T("Ask AI about this", "ถาม AI เรื่องนี้"), _isDark ? "#1e293b" : "#E2E8F0", _isDark ? "#e2e8f0" : "#0f172a");
            ask.Margin = new Thickness(10, 0, 0, 0);
            ask.Click += (s,e) => AskAiAboutDiagnosis();
            row.Children.Add(ask);
            _diagResults.Children.Add(row);
        }

        private TextBlock SectionTitle(string text)
        {
            return new TextBlock { Text = text, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(0, 0, 0, 10) };
        }

        /// <summary>
        /// Colour and label both come from the tier. The percent is printed exactly as given, with
        /// no clamping.
        /// </summary>
        private UIElement TierBadge(string tier, int percent)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 7, 0, 0) };
            var badge = new Border { Background = BD(GuardianDiag.TierColor(tier)), CornerRadius = new CornerRadius(6), Padding = new Thickness(8, 3, 8, 3) };
            badge.Child = new TextBlock { Text = GuardianDiag.TierName(tier), FontSize = 10.5, FontWeight = FontWeights.Bold, Foreground = Brushes.White };
            row.Children.Add(badge);
            row.Children.Add(new TextBlock { Text = percent + "%", FontSize = 13, FontWeight = FontWeights.Bold, Foreground = BD(GuardianDiag.TierColor(tier)), Margin = new Thickness(9, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            return row;
        }

        private UIElement CauseRow(DiagCause c)
        {
            var row = new StackPanel { Margin = new Thickness(0, 0, 0, 12) };
            var head = new Grid();
            head.ColumnDefinitions.Add(new ColumnDefinition());
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var nm = new TextBlock { Text = c.Title, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), TextWrapping = TextWrapping.Wrap };
            Grid.SetColumn(nm, 0); head.Children.Add(nm);
            var pct = new TextBlock { Text = c.Percent + "%", FontSize = 13, FontWeight = FontWeights.Bold, Foreground = BD(GuardianDiag.TierColor(c.Tier)), Margin = new Thickness(10, 0, 0, 0) };
            Grid.SetColumn(pct, 1); head.Children.Add(pct);
            row.Children.Add(head);

            // probability bar
            var bar = new Grid { Height = 6, Margin = new Thickness(0, 5, 0, 5) };
            bar.Children.Add(new Border { Background = BD(_isDark ? "#1e293b" : "#E7ECF4"), CornerRadius = new CornerRadius(3) });
            // The value is clamped to 1..100 only for the bar width, while the text above shows
            // the raw percent. Two star columns split the track: 35 gives 35* and 65*, so the fill
            // covers 35% of the width. 0 becomes 1* and 99*, and 150 becomes 100* and 0*.
            int w = Math.Max(1, Math.Min(100, c.Percent));
            var fill = new Grid();
            fill.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(w, GridUnitType.Star) });
            fill.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100 - w, GridUnitType.Star) });
            var f = new Border { Background = BD(GuardianDiag.TierColor(c.Tier)), CornerRadius = new CornerRadius(3) };
            Grid.SetColumn(f, 0); fill.Children.Add(f);
            bar.Children.Add(fill);
            row.Children.Add(bar);

            row.Children.Add(new TextBlock { Text = GuardianDiag.TierName(c.Tier) + " · " + c.Why, FontSize = 11.5, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, LineHeight = 18 });
            if (!string.IsNullOrEmpty(c.Action))
                row.Children.Add(SafeFixButton(c.Action, c.FixLevel));
            return row;
        }

        /// <summary>
        /// Turns an action code into a button label, and any unknown code gets the generic "Fix"
        /// label. The button is green only when the fix level is "auto" and slate for every other
        /// level. A click passes the raw action code to `RunSafeFix`.
        /// </summary>
        private UIElement SafeFixButton(string action, string fixLevel)
        {
            string label = action == "open:clear" ? T("Open ATLAS Clear™", "เปิด ATLAS Clear™")
                : action == "open:startup" ? T("Open ATLAS Startup™", "เปิด ATLAS Startup™")
                : action == "open:backup" ? T("Open ATLAS Backup™", "เปิด ATLAS Backup™")
                : action == "powerplan" ? T("Switch to high performance", "ตั้งโหมดประสิทธิภาพสูงให้เลย")
                : action == "devicemanager" ? T("Open Device Manager", "เปิด Device Manager")
                : action == "windowsupdate" ? T("Open Windows Update", "เปิด Windows Update")
                : action == "battery" ? T("Open battery settings", "เปิดตั้งค่าแบตเตอรี่")
                : action == "storage" ? T("Open storage settings", "เปิดตั้งค่าพื้นที่จัดเก็บ")
                : action == "deepscan" ? T("Run deep scan", "ตรวจเชิงลึก (ต้องยืนยันสิทธิ์)")
                : action == "report" ? T("Save repair report", "บันทึกรายงานส่งช่าง")
                : T("Fix", "แก้ไข");
            var color = fixLevel == "auto" ? "#10B981" : "#334155";
            var b = new Border { Background = BD(color), CornerRadius = new CornerRadius(8), Padding = new Thickness(12, 6, 12, 6), Cursor = System.Windows.Input.Cursors.Hand, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 9, 0, 0) };
            b.Child = new TextBlock { Text = label, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White };
            b.MouseLeftButtonUp += (s, e) => RunSafeFix(action);
            return b;
        }
    }
}
