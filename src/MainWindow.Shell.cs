/*
 * Supplies the Guardian-specific shell on top of AtlasApp: identity strings, navigation rows, view
 * construction by id, AI insight hooks and the sidebar brand icon. The constructor sets up state,
 * builds the UI, tray and floating AI panel, then starts three dispatcher timers and a
 * power-resume hook that all lead back to RunMonitor or related refreshes. RunMonitor collects
 * health on a thread-pool thread and hands the result to _health on the dispatcher. GetAiInsights,
 * GetAiHealthScore and the tray widget read _health, falling back to SampleHealth or a score of
 * 100 while it is still null. Closing the window only hides it, unless the tray's exit item has
 * set _forceClose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AtlasPlatform;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Runtime.Versioning;
using System.Windows.Shell;
using Microsoft.Win32;
using System.Management;
using Forms = System.Windows.Forms;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        // ── ฟีเจอร์เฉพาะ Guardian (Hub) ─────────────────────────────────
        protected override string AppName    { get { return "ATLAS Guardian™"; } }
        protected override string AppId      { get { return "atlas-guardian"; } }
        protected override string AppVer     { get { return "1.3.2"; } }
        protected override bool ShowLicenseUi() { return false; }
        // Guardian ไม่มีหน้าสรุป — brand ใหญ่ที่ Dashboard แทนในแถบบน
        protected override bool ShowSidebarBrandText() { return false; }
        /// <summary>
        /// Opens the floating AI panel first, then queues the send at Loaded priority. The query is
        /// therefore delivered after the dispatcher has handled pending layout work for the panel
        /// that was just opened, not inside the same call.
        /// </summary>
        protected override void OnCommandPaletteAskAi(string query) {
            ToggleFloatAi(true);
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() => SendFloatMessage(query)));
        }
        protected override string[][] GetNavDefs()
        {
            // Each row is id, icon glyph, English label and Thai label. Rows whose id starts with
            // "|" have an empty icon and an uppercase title, marking group rows rather than views.
            // "AiAdvisor" and "StartupApp" are given special handling in BuildView.
            return new string[][] {
                new string[] { "|OVERVIEW", "", "OVERVIEW", "ภาพรวม" },
                new string[] { "Dashboard", "\uE80F", "ATLAS Guardian™", "ATLAS Guardian™" },
                new string[] { "AiAdvisor", "\uE99A", "AI Assistant", "AI Assistant" },
                new string[] { "|DIAGNOSE", "", "DIAGNOSTICS", "วิเคราะห์อาการ" },
                new string[] { "Diagnostics", "\uE9F5", "Diagnostics", "ตรวจอาการเครื่อง" },
                new string[] { "GuardianHistory", "", "Guardian History", "ประวัติสุขภาพเครื่อง" },
                new string[] { "|MONITOR", "", "SYSTEM MONITOR", "ระบบ" },
                new string[] { "Performance", "\uE770", "Performance", "ประสิทธิภาพ" },
                new string[] { "Processes", "\uE770", "CPU & Processes", "CPU & Process" },
                new string[] { "Memory", "\uE950", "Memory", "หน่วยความจำ" },
                new string[] { "DiskHealth", "\uE958", "Disk Health", "สุขภาพดิสก์" },
                new string[] { "Disk", "\uE958", "Storage Center", "พื้นที่จัดเก็บ" },
                new string[] { "Timeline", "\uE81C", "Storage Timeline", "ประวัติพื้นที่" },
                new string[] { "Security", "\uE72E", "Security Center", "ความปลอดภัย" },
                new string[] { "Notifications", "\uE7F7", "Notifications", "การแจ้งเตือน" },
                new string[] { "Startup", "\uE7E8", "Startup Programs", "โปรแกรมที่เปิดพร้อมเครื่อง" },
                new string[] { "|SMART", "", "SMART TOOLS", "เครื่องมือ AI" },
                new string[] { "Downloads", "\uE896", "Download Watcher", "ดาวน์โหลด" },
                new string[] { "StartupApp", "\uE7E8", "ATLAS Startup™", "ATLAS Startup™" },
                new string[] { "|APP", "", "APP", "แอป" },
                new string[] { "Apps", "\uE71D", "Apps", "แอป" },
                new string[] { "AllTools", "\uE71D", "All Tools", "เครื่องมือทั้งหมด" },
                new string[] { "Settings", "\uE713", "Settings", "ตั้งค่า" },
            };
        }

        protected override UIElement BuildView(string viewId)
        {
            // view "AiAdvisor" ไม่มีหน้าของตัวเอง — เปิดเป็น overlay แทน
            if (viewId == "AiAdvisor")
            {
                // Opening the overlay is queued rather than run here, so it happens after the
                // current view build finishes. Picking AI Assistant while on "Memory" rebuilds
                // Memory and then shows the overlay on top of it.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    ToggleFloatAi(true);
                }));
                viewId = _currentView;  // ใช้ view ปัจจุบันต่อ แล้วค่อยเปิด overlay หลัง NavigateTo จบ
            }
            // Dashboard สร้างครั้งเดียวแล้ว cache ไว้
            // + reset ถ้าธีมมืด/สว่าง หรือภาษาเปลี่ยน (ให้ TxMain/TxSub/TxMuted อ่าน fresh)
            if (_dashCache != null)
            {
                // Compares the theme and language recorded when the cached dashboard was built
                // (set in the default branch below) with the current ones. Any change drops the
                // cache so the next default build picks up fresh colours and text.
                if (_dashCacheWasDark != _isDark || _dashCacheLang != _lang)
                    _dashCache = null;  // rebuild fresh
            }
            // Any id not listed falls to default and returns the cached dashboard. This includes
            // "Dashboard", the "|" group ids, and "AiAdvisor" whenever _currentView is itself
            // unlisted.
            switch (viewId)
            {
                case "Diagnostics":  return BuildDiagnosticsView();
                case "GuardianHistory": return BuildGuardianHistoryView();
                case "Performance":  return BuildPerformanceView();
                case "Processes":    return BuildProcessesView();
                case "Memory":       return BuildMemoryView();
                case "DiskHealth":   return BuildDiskHealthView();
                case "Disk":         return BuildDiskView();
                case "Timeline":     return BuildStorageTimelineView();
                case "Downloads":    return BuildDownloadsView();
                case "Startup":      return BuildStartupView();
                case "Security":     return BuildSecurityView();
                case "Notifications":return BuildNotificationsView();
                case "Apps":         return BuildAppsView();
                case "Settings":     return BuildSettingsView();
                case "AllTools":     return BuildAllToolsView();
                // For these tool ids, LaunchAtlasTool runs every time the view is built, starting
                // the external program again. Its result picks the success or failure text shown
                // on the page.
                case "AutoBackup":
                    return BuildToolLaunchedView("ATLAS Backup", "\uE8B7", "#3B82F6", LaunchAtlasTool("AutoBackupPro.exe"));
                case "DriveClear":
                    return BuildToolLaunchedView("ATLAS Clear", "\uE74D", "#10B981", LaunchAtlasTool("DriveClearPro.exe"));
                case "StartupApp":
                    return BuildToolLaunchedView("ATLAS Startup™", "\uE7E8", "#A78BFA", LaunchAtlasTool("AtlasStartup.exe"));
                case "AtlasPerformance":
                    return BuildToolLaunchedView("ATLAS Performance™", "\uE115", "#38BDF8", LaunchAtlasTool("AtlasPerformance.exe"));
                default:
                    // The theme and language are stored together with the new dashboard so the
                    // check above can tell when it has gone stale.
                    if (_dashCache == null) { _dashCacheWasDark = _isDark; _dashCacheLang = _lang; _dashCache = BuildHubDashboard(); }
                    // reattach: UIElement มี Parent ได้ตัวเดียว → ถอดออกจาก parent เดิมก่อน
                    var dpFe = _dashCache as FrameworkElement;
                    // A UIElement can be the child of only one visual parent. Removing it from a
                    // Panel parent lets the same cached instance be placed into the content host
                    // again. Only a Panel parent is detached here.
                    var dpParent = dpFe != null ? dpFe.Parent as System.Windows.Controls.Panel : null;
                    if (dpParent != null) dpParent.Children.Remove(_dashCache);
                    return _dashCache;
            }
        }

        /// <summary>
        /// Resolves the program in the same folder as the running assembly. It returns true only
        /// when the file exists and Process.Start does not throw. A missing file or an exception
        /// writes the reason to the bottom status bar, which the failure text in
        /// BuildToolLaunchedView points the user to, and returns false.
        /// </summary>
        bool LaunchAtlasTool(string exe)
        {
            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string path = Path.Combine(dir, exe);
                if (File.Exists(path)) { Process.Start(path); return true; }
                else SetBottomStatus("Not found: " + exe);
            }
            catch (Exception ex) { SetBottomStatus(exe + ": " + ex.Message); }
            return false;
        }

        /// <summary>
        /// A centred column with the tool icon, its name, and a status line whose text and colour
        /// depend on launched: muted for success, red for failure. The Back button always navigates
        /// to "Dashboard".
        /// </summary>
        UIElement BuildToolLaunchedView(string name, string icon, string color, bool launched)
        {
            var panel = new StackPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 80, 0, 0) };
            var ico = AtlasIcon(icon, color, 48); ico.HorizontalAlignment = System.Windows.HorizontalAlignment.Center; ico.Margin = new Thickness(0,0,0,16);
            panel.Children.Add(ico);
            panel.Children.Add(new TextBlock { Text = name, FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Margin = new Thickness(0,0,0,6) });
            panel.Children.Add(new TextBlock { Text = launched ? T("Launched successfully — window is opening", "เปิดใช้งานแล้ว — หน้าต่างกำลังเปิด") : T("Could not start it — see the status bar below", "เปิดไม่สำเร็จ — ดูสาเหตุที่แถบสถานะด้านล่าง"), FontSize = 13, Foreground = launched ? TxSub() : BD("#ef4444"), HorizontalAlignment = System.Windows.HorizontalAlignment.Center });
            var backBtn = AtlasBtn(T("Back to Dashboard", "กลับหน้าหลัก"), "#0e7490", "#f1f5f9");
            backBtn.Margin = new Thickness(0, 20, 0, 0);
            backBtn.Click += (s,e) => NavigateTo("Dashboard");
            panel.Children.Add(backBtn);
            return panel;
        }

        /// <summary>
        /// Uses the same centred layout as BuildToolLaunchedView but has a fixed amber "Coming
        /// Soon" line and no Back button.
        /// </summary>
        UIElement BuildComingSoonView(string name, string icon, string color)
        {
            var panel = new StackPanel { HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 80, 0, 0) };
            var ico = AtlasIcon(icon, color, 48); ico.HorizontalAlignment = System.Windows.HorizontalAlignment.Center; ico.Margin = new Thickness(0,0,0,16);
            panel.Children.Add(ico);
            panel.Children.Add(new TextBlock { Text = name, FontSize = 22, FontWeight = FontWeights.Bold, Foreground = TxMain(), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, Margin = new Thickness(0,0,0,6) });
            panel.Children.Add(new TextBlock { Text = T("Coming Soon — stay tuned!", "กำลังพัฒนา — รอติดตาม!"), FontSize = 13, Foreground = B("#f59e0b"), HorizontalAlignment = System.Windows.HorizontalAlignment.Center });
            return panel;
        }

        // ── ที่ hook จาก AtlasApp / จุดต่อของ Guardian เอง ───────────────────
        protected override string[][] GetAiInsights()
        {
            // Each row is icon, label, value text and colour. For example, 12% disk free shows
            // "12%" in red, because the threshold is under 15. 6144 MB of downloads becomes "6.0
            // GB" in amber, because the value is over 5000 MB. A negative DaysSinceBackup shows
            // "Never" in red, as does any value over 7 days. RAM over 80% turns amber.
            var h = _health ?? SampleHealth();
            return new string[][] {
                new string[] { "\uEDA2", "Disk Free", h.DiskFreePercent.ToString("F0") + "%", h.DiskFreePercent < 15 ? "#ef4444" : "#22c55e" },
                new string[] { "\uE81E", "Downloads", (h.DownloadsMB / 1024.0).ToString("F1") + " GB", h.DownloadsMB > 5000 ? "#f59e0b" : "#94a3b8" },
                new string[] { "\uE97F", "Last Backup", h.DaysSinceBackup >= 0 ? h.DaysSinceBackup + "d" : "Never", (h.DaysSinceBackup > 7 || h.DaysSinceBackup < 0) ? "#ef4444" : "#22c55e" },
                new string[] { "\uE9F5", "RAM", LiveRamPercent(h) + "%", LiveRamPercent(h) > 80 ? "#f59e0b" : "#22c55e" }
            };
        }

        /// <summary>
        /// Before the first RunMonitor pass has stored _health, the score reported is a flat 100.
        /// </summary>
        protected override int GetAiHealthScore() { return _health != null ? _health.HealthScore : 100; }

        // โลโก้ ATLAS Guardian™ ใน sidebar — ใช้ AtlasGuardian.png ข้าง exe,
        // วาดใหม่ in-code เป็น fallback ถ้าหาไฟล์ไม่เจอ
        protected override FrameworkElement BuildBrandIcon()
        {
            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string pngPath = Path.Combine(dir, "AtlasGuardian.png");
                if (File.Exists(pngPath))
                {
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // afterwards. Freeze makes the bitmap read-only and usable across threads.
                    // Decoding at 280 px keeps the source larger than the 156 px display size, so
                    // HighQuality scaling only has to shrink it.
                    var bmp = new BitmapImage(); bmp.BeginInit(); bmp.UriSource = new Uri(pngPath, UriKind.Absolute); bmp.CacheOption = BitmapCacheOption.OnLoad; bmp.DecodePixelWidth = 280; bmp.EndInit(); bmp.Freeze();
                    var img = new System.Windows.Controls.Image { Source = bmp, Width = 156, Height = 156, Stretch = System.Windows.Media.Stretch.Uniform, HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
                    RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                    return img;
                }
            } catch {}
            // Fallback when the PNG is missing or fails to load: a 44 px rounded badge with a
            // 90-degree (vertical) cyan-to-blue gradient and a white "G".
            var box = new Border { Width = 44, Height = 44, CornerRadius = new CornerRadius(10), ClipToBounds = true };
            box.Background = new LinearGradientBrush(System.Windows.Media.Color.FromRgb(0x06, 0xb6, 0xd4), System.Windows.Media.Color.FromRgb(0x25, 0x63, 0xeb), 90);
            box.Child = new TextBlock { Text = "G", Foreground = System.Windows.Media.Brushes.White, FontSize = 20, FontWeight = FontWeights.Bold, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            return box;
        }

        // ── ATLAS Guardian logic (app-specific) ───────────────────────────────
        public MainWindow()
        {
            // The settings file lives next to the executable. Collections, the lock, the empty key
            // and the dashboard-cache defaults are all assigned before any of the UI calls further
            // down.
            _settingsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "guardian_settings.json");
            _perfProcesses = new List<ProcessInfo>();
            _perfDrives = new List<DriveSmartInfo>();
            _lastPerfCollect = DateTime.MinValue;
            _lastProcessCollect = DateTime.MinValue;
            _lastDriveCollect = DateTime.MinValue;
            _lastAiMonitorWrite = DateTime.MinValue;
            _cloudInfo = new GuardianCloudInfo();
            _firedToday = new HashSet<string>();
            _alertHistory = new List<AlertItem>();
            _atlasKey = "";
            _appsLock = new object();
            _connectedApps = new Dictionary<string, ConnectedApp>();
            _dashCacheWasDark = true;
            _dashCacheLang = "TH";
            _hubBuiltScore = int.MinValue;
            _diagSymptom = "all";

            // AtlasAI is initialised and the theme loaded before BuildUi, so the first build and
            // the first NavigateTo("Dashboard") already run with them in place. The tray and the
            // startup registry are set up after the window content exists.
            AtlasAI.Initialize("atlas-guardian");
            PreLoadThemeAuto();
            PreLoadTheme();
            Title = "ATLAS Guardian™";
            Width = 1240;
            Height = 760;
            MinWidth = 980;
            MinHeight = 600;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetWindowIcon();
            BuildUi();
            BuildFloatingAiPanel();
            NavigateTo("Dashboard");
            RegisterAumId();
            InitTray();
            InitActions();
            ApplyStartupRegistry();

            // ปิดหน้าต่าง = ซ่อนไว้ใน tray (ยกเว้นสั่งออกจากเมนู tray)
            Closing += (s, e) =>
            {
                // Without _forceClose the close is cancelled and the window is only hidden, so the
                // timers and tray keep running. Only the tray's exit item sets the flag.
                if (!_forceClose)
                {
                    e.Cancel = true;
                    Hide();
                }
            };

            // DispatcherTimer ticks run on the UI thread: a full health check every 5 minutes, a
            // non-forced monitor refresh every 30 seconds, and a cloud check every 6 hours.
            // RunMonitor moves its own work onto the thread pool.
            _monitorTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(5) };
            _monitorTimer.Tick += (s, e) => RunMonitor();
            _monitorTimer.Start();

            _perfTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
            _perfTimer.Tick += (s, e) => RefreshIntegratedMonitor(false);
            _perfTimer.Start();

            _cloudTimer = new DispatcherTimer { Interval = TimeSpan.FromHours(6) };
            _cloudTimer.Tick += (s, e) => CheckGuardianCareCloudAsync(false);
            _cloudTimer.Start();

            // ตื่นจาก sleep → ตรวจสุขภาพเครื่องใหม่
            SystemEvents.PowerModeChanged += (s, e) =>
            {
                // Only Resume triggers a new scan. The call is posted to the dispatcher at
                // Background priority rather than made from the event's thread.
                if (e.Mode == PowerModes.Resume)
                    Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => RunMonitor()));
            };

            RegisterGuardianActions();
            StartGuardianCore();
            // The key starts as "" in the field setup above, so it is non-null even before this
            // lookup runs.
            _atlasKey = GuardianLicenseService.GetAtlasKey();

            // Deferred at Background priority, this first scan and the forced monitor refresh
            // (true, unlike the timer's false) run after the constructor returns and the window's
            // higher-priority dispatcher work has been handled. The startup checks, daily brief
            // and first-run shortcut follow.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                RunMonitor();
                RefreshIntegratedMonitor(true);
                StartAtlasChecks();
                CheckDailyBrief();
                CreateShortcutFirstRun();
                CheckGuardianCareCloudAsync(false);
            }));
        }

        /// <summary>
        /// After a rebuild the theme is saved, and the floating AI panel is recreated so it picks
        /// up the new look before the AI widget is refreshed.
        /// </summary>
        protected override void OnRebuild()
        {
            SaveTheme();
            BuildFloatingAiPanel();
            RefreshAiWidget();
        }

        void SetWindowIcon()
        {
            // A missing PNG or any load error leaves the window with its default icon and raises
            // nothing.
            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string pngPath = Path.Combine(dir, "AtlasGuardian.png");
                if (!File.Exists(pngPath)) return;
                var bmp = new BitmapImage(); bmp.BeginInit(); bmp.UriSource = new Uri(pngPath, UriKind.Absolute); bmp.CacheOption = BitmapCacheOption.OnLoad; bmp.EndInit(); bmp.Freeze();
                Icon = bmp;
            }
            catch {}
        }

        // tray ใช้ System.Windows.Forms.NotifyIcon (alias Forms)
        void InitTray()
        {
            // The tray icon is visible from startup. A missing or unreadable .ico falls back to
            // the system shield icon.
            _tray = new Forms.NotifyIcon { Text = "ATLAS Guardian - Windows Health Monitor", Visible = true };
            try
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string icoPath = Path.Combine(dir, "AtlasGuardian.ico");
                _tray.Icon = File.Exists(icoPath) ? new System.Drawing.Icon(icoPath) : System.Drawing.SystemIcons.Shield;
            }
            catch { _tray.Icon = System.Drawing.SystemIcons.Shield; }

            _tray.DoubleClick += (s, e) => ShowMainWindow();
            // If a notification last came from another app, clicking the balloon sends "show" to
            // that app and leaves Guardian hidden. Otherwise the main window is shown through the
            // dispatcher.
            _tray.BalloonTipClicked += (s2, e2) =>
            {
                string appId = _lastNotifyAppId;
                if (appId != null)
                {
                    SendCommandToApp(appId, "show");
                    return;
                }
                Dispatcher.Invoke(new Action(ShowMainWindow));
            };

            var menu = new Forms.ContextMenuStrip();
            menu.Items.Add(TrayItem("เปิด ATLAS Guardian™", (s, e) => ShowMainWindow()));
            menu.Items.Add(TrayItem("Daily Brief", (s, e) => OpenDailyBrief(true)));
            menu.Items.Add(TrayItem("ATLAS Home™", (s, e) =>
            {
                var h = _health ?? SampleHealth();
                new AtlasHomeWidget(h, () => ShowMainWindow()).Show();
            }));
            menu.Items.Add(new Forms.ToolStripSeparator());
            // _forceClose is set before Shutdown so the Closing handler lets the window close
            // instead of hiding it. The tray icon is hidden and disposed first so it does not
            // remain in the notification area.
            menu.Items.Add(TrayItem("ออกจากโปรแกรม", (s, e) =>
            {
                _forceClose = true;
                _tray.Visible = false;
                _tray.Dispose();
                System.Windows.Application.Current.Shutdown();
            }));
            _tray.ContextMenuStrip = menu;
        }

        Forms.ToolStripMenuItem TrayItem(string text, EventHandler handler)
        {
            var item = new Forms.ToolStripMenuItem(text);
            item.Click += handler;
            return item;
        }

        /// <summary>
        /// Restores the window from hidden or minimised, brings it to the front, and starts a fresh
        /// health scan each time it is shown.
        /// </summary>
        void ShowMainWindow()
        {
            Show();
            WindowState = WindowState.Normal;
            Activate();
            RunMonitor();
        }

        // เก็บข้อมูลสุขภาพเครื่องบน background thread แล้วค่อยอัปเดต UI
        void RunMonitor()
        {
            // Collection, memory updates, history recording, diagnostics and alerts all run off
            // the UI thread. _health is assigned only inside the dispatcher callback. Timers,
            // resume, tray and window shows can each queue a run, so several can overlap, and
            // whichever finishes last sets _health. An exception from RefreshAiWidget is swallowed
            // so the dashboard refresh still runs.
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                var h = CollectHealth();
                AtlasAI.Remember("lastCheck", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                AtlasAI.Remember("diskFree", h.DiskFreePercent.ToString("F1"));
                AtlasAI.Remember("healthScore", h.HealthScore.ToString());
                RecordDiskHistory(h);
                RecordHealthHistory(h);
                UpdateGuardianMemory(h);
                AtlasAI.Remember("lastGuardianScanDate", DateTime.Today.ToString("yyyy-MM-dd"));
                SendAnonymousDiagnostics(h);
                FireSmartAlerts(h);
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _health = h;
                    try { RefreshAiWidget(); } catch {}
                    RefreshDashboard();
                }));
            });
        }
    }
}
