/*
 * Runs a named-pipe server that other ATLAS apps connect to, and keeps the window's view of those
 * apps current. A background accept loop creates one pipe instance at a time and hands each
 * connected client to its own thread. That thread reads newline-delimited flat JSON messages,
 * which can be register, health or notify. Each message updates the shared `_connectedApps` map
 * under `_appsLock`, then posts UI refreshes to the dispatcher. The plugin cards, connected-app
 * chips and Monitor live labels are rebuilt from that map. Small string-based JSON helpers build
 * and parse the messages, and two methods load and save the theme and language settings file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Management;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Security.Cryptography;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasPlatform.AtlasApp
    {
        // ----- Window -----
        [DllImport("shell32.dll", SetLastError = true)]
        static extern int SetCurrentProcessExplicitAppUserModelID(
            [MarshalAs(UnmanagedType.LPWStr)] string AppID);
        const string _aumId = "RenreTor.AtlasGuardian";
        /// <summary>
        /// Clients must open a pipe with this exact name. `PipeAcceptLoop` creates every server
        /// instance under it.
        /// </summary>
        const string GuardianPipeName = "AtlasGuardianCore";

        // ----- Tray / Timer -----
        private System.Windows.Forms.NotifyIcon _tray;
        private bool _forceClose;
        /// <summary>
        /// Written by pipe handler threads and read elsewhere, hence volatile. It holds the last
        /// appId whose notify message was received, and it is set before the balloon is queued on
        /// the dispatcher.
        /// </summary>
        private volatile string _lastNotifyAppId;  // appId ของ ATLAS app ที่ส่ง notify ล่าสุด
        private DispatcherTimer _monitorTimer;
        private DispatcherTimer _perfTimer;        // data collect loop (background thread)
        private string _settingsPath;
        private SystemHealth _health;              // cached from monitor thread
        private SystemSnapshot _perfSnap;          // cached perf snapshot
        private List<ProcessInfo> _perfProcesses;  // cached process list
        private List<DriveSmartInfo> _perfDrives;  // cached drive smart
        private volatile bool _perfCollecting;     // guard against overlapping collects
        private DateTime _lastPerfCollect = DateTime.MinValue;
        private DateTime _lastProcessCollect = DateTime.MinValue;
        private DateTime _lastDriveCollect = DateTime.MinValue;
        private DateTime _lastAiMonitorWrite = DateTime.MinValue;
        private DispatcherTimer _cloudTimer;
        private GuardianCloudInfo _cloudInfo;
        private HashSet<string> _firedToday = new HashSet<string>();
        private List<AlertItem> _alertHistory = new List<AlertItem>();

        // ----- License -----
        private string _atlasKey;
        private AtlasValidateResult _atlasResult;

        // ----- Guardian AI -----
        private AtlasPlatform.AtlasAiWindow _aiWin;  // Full chat window
        // Embedded chat (inside AI tab)
        private StackPanel _embChatPanel;
        private ScrollViewer _embChatScroll;
        private TextBox _embInputBox;
        private Button _embSendBtn;
        private TextBlock _embCreditsLbl;
        // Quick-ask floating panel
        private Border _floatAiPanel;
        private Border _floatBackdrop;
        private StackPanel _floatChatPanel;
        private ScrollViewer _floatChatScroll;
        private TextBox _floatInputBox;
        private Button _floatSendBtn;
        private TextBlock _floatPageCtxLbl;
        private bool _floatOpen;

        // ----- Connected ATLAS apps (Named Pipe) -----
        private readonly object _appsLock = new object();
        /// <summary>
        /// Keyed by the appId sent in a register message. Pipe threads write it and the UI thread
        /// reads it, so every access, including changes to an app's `Health` dictionary, happens
        /// inside `_appsLock`.
        /// </summary>
        private readonly Dictionary<string, ConnectedApp> _connectedApps
            = new Dictionary<string, ConnectedApp>();
        private StackPanel _connectedAppsPanel;
        private StackPanel _pluginsPanel;

        // ----- Dashboard optimization: เก็บการ์ด card ที่สร้างยากไว้ ไม่สร้างใหม่ทุกครั้ง -----
        private UIElement _dashCache;
        private bool      _dashCacheWasDark;
        private string    _dashCacheLang;

        // ----- Readiness Hub: อัปเดต live ไม่สร้างการ์ดใหม่ (ไม่เด้ง/ไม่ reset โหมด) -----
        private TextBlock _dashScore, _dashScoreLabel, _dashUpdatedAt;
        private TextBlock _hubScoreTb, _hubTierTb;
        private Border    _hubRing;
        private TextBlock[] _hubMetVal, _hubMetSub;
        private Grid[]    _hubMetBar;
        private ScrollViewer _hubScroll;
        private int       _hubBuiltScore = -1;
        private WrapPanel _dashMetrics;

        // ----- Monitor: live cards + connect panel -----
        private TextBlock _monLiveCpu, _monLiveRam, _monLiveTemp, _monLiveHealth;
        private Border    _monLivePanel;

        private StackPanel _diagResults;
        private TextBlock  _diagStatus;
        private DiagReport _diagReport;
        private string     _diagSymptom = "";
        private bool         _diagRunning;
        private Border     _diagRunBtn;
        private List<DiagWarning>   _diagWarnings;
        private List<DiagEvent>     _diagEvents;

        // ===== Guardian Core Bridge =====

        void PreLoadTheme()
        {
            // `_settingsPath` must be set before this runs. If the path is null or the file is
            // missing, `File.Exists` is false and the theme falls back to dark.
            try
            {
                if (System.IO.File.Exists(_settingsPath))
                {
                    var sr = new System.Web.Script.Serialization.JavaScriptSerializer();
                    var gs = sr.Deserialize<GuardianSettings>(
                        System.IO.File.ReadAllText(_settingsPath, System.Text.Encoding.UTF8));
                    // Any non-empty theme other than exactly "light" counts as dark. A missing
                    // theme also means dark, and a parse or read failure is caught below with the
                    // same result.
                    if (!String.IsNullOrEmpty(gs.Theme)) _isDark = gs.Theme != "light";
                    else _isDark = true;
                    // Language only changes when the file holds a non-empty value. Otherwise
                    // `_lang` keeps whatever it held before this call.
                    if (!String.IsNullOrEmpty(gs.Language)) _lang = gs.Language;
                }
                else _isDark = true;
            }
            catch { _isDark = true; }
        }

        void SaveTheme()
        {
            try
            {
                // Rewrites the whole file with just these two fields, pairing with `PreLoadTheme`.
                // A failed write is swallowed, so the setting is silently not persisted.
                var l = new GuardianSettings { Theme = _isDark ? "dark":"light", Language = _lang };
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                System.IO.File.WriteAllText(_settingsPath, ser.Serialize(l), System.Text.Encoding.UTF8);
            }
            catch {}
        }

        // ---- Named Pipe server: รับข้อมูลจาก ATLAS apps ----
        void StartGuardianCore()
        {
            // Marked as a background thread so this never-ending accept loop does not keep the
            // process alive after the window closes.
            var t = new Thread(PipeAcceptLoop) { IsBackground = true, Name = "GuardianCore" };
            t.Start();
        }

        void PipeAcceptLoop()
        {
            // Each pass creates a fresh server instance and waits for one client. It hands the
            // client off and loops straight away, so the next app can connect while earlier ones
            // are still being served. `MaxAllowedServerInstances` lets all these instances share
            // one name.
            while (true)
            {
                NamedPipeServerStream pipe = null;
                try
                {
                    pipe = new NamedPipeServerStream(
                        GuardianPipeName,
                        PipeDirection.InOut,
                        NamedPipeServerStream.MaxAllowedServerInstances,
                        PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous);
                    // Blocks this thread until a client connects.
                    pipe.WaitForConnection();
                    // Ownership of `pipe` passes to the handler thread, which disposes it in its
                    // finally block. The loop does not touch it again.
                    var t = new Thread(() => HandleAppClient(pipe)) { IsBackground = true };
                    t.Start();
                }
                catch
                {
                    // If creating or waiting on the pipe throws, the instance is disposed. The
                    // loop then pauses two seconds so repeated failures do not spin the CPU.
                    try { if (pipe != null) pipe.Dispose(); } catch {}
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// Serves one client until it disconnects. Health and notify messages are ignored until a
        /// register message has set `appId` on this connection. Any read or parse exception ends
        /// the session through the finally block.
        /// </summary>
        void HandleAppClient(NamedPipeServerStream pipe)
        {
            string appId = null;
            try
            {
                // AutoFlush makes each `WriteLine` from `SendCommandToApp` reach the client at
                // once. This writer is stored on the `ConnectedApp` for that purpose.
                var writer = new StreamWriter(pipe) { AutoFlush = true };
                var reader = new StreamReader(pipe);
                string line;
                // `ReadLine` returns null when the client closes its end. That ends the loop and
                // runs the cleanup below.
                while ((line = reader.ReadLine()) != null)
                {
                    string type = GJsonGet(line, "type");
                    if (type == "register")
                    {
                        appId = GJsonGet(line, "appId");
                        var app = new ConnectedApp
                        {
                            AppId = appId,
                            AppName = GJsonGet(line, "appName"),
                            Version = GJsonGet(line, "version"),
                            Writer = writer,
                            ConnectedAt = DateTime.Now
                        };
                        // The dictionary indexer means registering an appId that is already
                        // present replaces the earlier entry and its writer.
                        lock (_appsLock) { _connectedApps[appId] = app; }
                        // This runs on a pipe thread, so UI work is queued to the dispatcher
                        // instead of touching controls here.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                            new Action(() => OnAppConnected(app)));
                    }
                    else if (type == "health" && appId != null)
                    {
                        // Health keys are merged, not replaced. For example,
                        // `{"type":"health","appId":"x","cpu":"40"}` sets cpu to "40" and leaves
                        // keys from earlier messages untouched. Only string-valued pairs are
                        // picked up by `GJsonAllPairs`.
                        var pairs = GJsonAllPairs(line);
                        lock (_appsLock)
                        {
                            if (_connectedApps.ContainsKey(appId))
                            {
                                foreach (var kv in pairs)
                                {
                                    // Skips the envelope fields so they are not stored as health
                                    // metrics.
                                    if (kv.Key == "type" || kv.Key == "appId") continue;
                                    _connectedApps[appId].Health[kv.Key] = kv.Value;
                                }
                            }
                        }
                        // Every health message refreshes the AI widget. The Monitor live cards are
                        // refreshed only when the sender is atlas-monitor.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => {
                            RefreshAiWidget();
                            if (appId == "atlas-monitor") RefreshMonitorLive();
                        }));
                    }
                    else if (type == "notify" && appId != null)
                    {
                        string ntTitle = GJsonGet(line, "title");
                        string ntMsg   = GJsonGet(line, "msg");
                        _lastNotifyAppId = appId; // บันทึกว่า notification มาจาก app นี้
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                            new Action(() => Balloon(ntTitle, ntMsg, System.Windows.Forms.ToolTipIcon.Info)));
                    }
                }
            }
            catch {}
            finally
            {
                // Only a connection that registered is removed from the map and triggers panel
                // refreshes. An unregistered connection is just disposed.
                if (appId != null)
                {
                    lock (_appsLock) { _connectedApps.Remove(appId); }
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                        new Action(() => { RefreshConnectedAppsPanel(); RefreshPluginsPanel(); RefreshMonitorLive(); }));
                }
                try { pipe.Dispose(); } catch {}
            }
        }

        /// <summary>
        /// Looks the app up under the lock but writes outside it, so a slow client does not block
        /// other threads that need `_appsLock`. An unknown appId does nothing, and a failed write
        /// is swallowed. For example, cmd "scan" sends `{"type":"command","cmd":"scan"}`.
        /// </summary>
        internal void SendCommandToApp(string appId, string cmd)
        {
            ConnectedApp app = null;
            lock (_appsLock) { _connectedApps.TryGetValue(appId, out app); }
            if (app == null) return;
            try { app.Writer.WriteLine(GJson("type","command","cmd",cmd)); } catch {}
        }

        /// <summary>
        /// Runs on the UI thread, queued by `HandleAppClient` after a register message.
        /// </summary>
        void OnAppConnected(ConnectedApp app)
        {
            RefreshConnectedAppsPanel();
            RefreshPluginsPanel();
            PushNotification("System", "Guardian Core™", app.AppName + " เชื่อมต่อแล้ว");
            if (app.AppId == "atlas-monitor") RefreshMonitorLive();
        }

        // Monitor live cards: อ่านจาก Monitor เมื่อเชื่อม, fallback ไปที่ Guardian snapshot
        void RefreshMonitorLive()
        {
            // Does nothing until the Monitor panel and its labels have been built.
            if (_monLivePanel == null) return;
            ConnectedApp mon = null;
            lock (_appsLock) { _connectedApps.TryGetValue("atlas-monitor", out mon); }

            // Without a connected Monitor, values come from Guardian's own `_perfSnap`. If no
            // snapshot exists yet, the labels keep their previous text.
            if (mon == null)
            {
                // Monitor ไม่ได้เชื่อม → ใช้ _perfSnap (Guardian collect เอง)
                _monLivePanel.Visibility = Visibility.Visible;
                if (_perfSnap != null)
                {
                    if (_monLiveCpu != null)
                        _monLiveCpu.Text = "CPU " + _perfSnap.CpuPercent + "%";
                    if (_monLiveRam != null)
                        _monLiveRam.Text = "RAM " + _perfSnap.RamUsedPercent + "%";
                    if (_monLiveTemp != null)
                        _monLiveTemp.Text = "Temp " + (_perfSnap.TempCelsius > 0 ? _perfSnap.TempCelsius.ToString("F0") + " C" : "N/A");
                    if (_monLiveHealth != null)
                        _monLiveHealth.Text = "Health " + (_perfSnap.HealthLabel ?? "Good");
                }
                return;
            }

            // Monitor เชื่อมแล้ว → อ่านจาก health pipe
            _monLivePanel.Visibility = Visibility.Visible;
            // Values are copied inside the lock because the pipe thread may be changing `Health`
            // at the same moment. A missing key leaves the string null, which the lines below show
            // as "--".
            string cpu = "", ram = "", temp = "", healthLabel = "";
            lock (_appsLock)
            {
                mon.Health.TryGetValue("cpu",    out cpu);
                mon.Health.TryGetValue("ram",    out ram);
                mon.Health.TryGetValue("temp",   out temp);
                mon.Health.TryGetValue("health", out healthLabel);
            }
            if (_monLiveCpu    != null) _monLiveCpu.Text    = "CPU "    + (String.IsNullOrEmpty(cpu)    ? "--" : cpu    + "%");
            if (_monLiveRam    != null) _monLiveRam.Text    = "RAM "    + (String.IsNullOrEmpty(ram)    ? "--" : ram    + "%");
            if (_monLiveTemp   != null) _monLiveTemp.Text   = "Temp "   + (String.IsNullOrEmpty(temp)   ? "--" : temp   + "°C");
            if (_monLiveHealth != null) _monLiveHealth.Text = "Health " + (String.IsNullOrEmpty(healthLabel) ? "--" : healthLabel);
        }


        // ---- Plugin card bridge ----
        bool PluginConnected(string appId)
        {
            // Counts as connected only after the app has sent register on the pipe.
            lock (_appsLock) { return _connectedApps.ContainsKey(appId); }
        }
        bool PluginInstalled(string exe)
        {
            // An empty exe name marks a coming-soon entry and is never installed.
            if (String.IsNullOrEmpty(exe)) return false;
            try
            {
                // The exe is looked up next to the running assembly, not on PATH. Any exception
                // counts as not installed.
                string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? "";
                return File.Exists(Path.Combine(exeDir, exe));
            }
            catch { return false; }
        }
        /// <summary>
        /// Clears and rebuilds every card from `_pluginDefs` on each call. Each definition is read
        /// by position as exe, icon, name, appId, description and accent color.
        /// </summary>
        void RefreshPluginsPanel()
        {
            if (_pluginsPanel == null) return;
            _pluginsPanel.Children.Clear();
            foreach (var def in _pluginDefs)
            {
                string exe = def[0], icon = def[1], name = def[2];
                string appId = def[3], desc = def[4], acolor = def[5];

                bool running   = PluginConnected(appId);
                bool installed = PluginInstalled(exe);
                bool comingSoon = String.IsNullOrEmpty(exe); // exe ว่าง = Coming Soon

                // Precedence is running, then installed, then coming soon, then not installed. An
                // installed app that has not registered on the pipe shows Installed, not Running.
                string badge = running ? T("Running","กำลังรัน")
                             : installed ? T("Installed","ติดตั้งแล้ว")
                             : comingSoon ? T("Coming Soon","เร็วๆ นี้")
                             : T("Not Installed","ยังไม่ติดตั้ง");
                // Same precedence as the badge text, so color and label always match.
                string badgeColor = running ? "#22c55e" : installed ? "#0ea5e9" : comingSoon ? "#8b5cf6" : "#475569";

                var card = new Border {
                    Background = B("#111827"),
                    BorderBrush = B(running ? acolor : "#1e293b"),
                    BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(14, 12, 14, 12), Margin = new Thickness(0, 0, 0, 8),
                };

                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // App icon
                var iconBg = new Border {
                    Width = 44, Height = 44, CornerRadius = new CornerRadius(10),
                    Background = Ba(acolor, 34), Margin = new Thickness(0, 0, 14, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                };
                var iconTb = AtlasIcon(icon, acolor, 20);
                iconTb.HorizontalAlignment = HorizontalAlignment.Center;
                iconBg.Child = iconTb;
                grid.Children.Add(iconBg);

                // Info
                var info = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
                var nameRow = new StackPanel { Orientation = Orientation.Horizontal };
                nameRow.Children.Add(new TextBlock {
                    Text = name, FontSize = 13, FontWeight = FontWeights.Bold,
                    Foreground = Wx(),
                });
                // Badge inline
                if (running)
                {
                    nameRow.Children.Add(new Border {
                        Background = Ba("#22c55e", 34), CornerRadius = new CornerRadius(4),
                        Padding = new Thickness(6, 2, 6, 2), Margin = new Thickness(8, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        Child = new TextBlock { Text = "● " + badge, FontSize = 9, FontWeight = FontWeights.Bold, Foreground = B(badgeColor) },
                    });
                }
                else
                {
                    nameRow.Children.Add(new Border {
                        Background = Ba(badgeColor, 24), CornerRadius = new CornerRadius(4),
                        Padding = new Thickness(6, 2, 6, 2), Margin = new Thickness(8, 0, 0, 0),
                        VerticalAlignment = VerticalAlignment.Center,
                        Child = new TextBlock { Text = badge, FontSize = 9, Foreground = B(badgeColor) },
                    });
                }
                info.Children.Add(nameRow);
                info.Children.Add(new TextBlock { Text = desc, FontSize = 11, Foreground = B("#475569"), Margin = new Thickness(0,3,0,0) });
                Grid.SetColumn(info,1);
                grid.Children.Add(info);

                // Action button
                if (!comingSoon)
                {
                    // Coming-soon entries get no button. For every other state the click calls
                    // `LaunchAtlas(exe)`, and only the caption differs.
                    string btnText = running ? T("Open","เปิด") : installed ? T("Launch","เปิดใช้") : T("Install","ติดตั้ง");
                    var btn = new Border {
                        Background = Ba(acolor, 40), BorderBrush = Ba(acolor, 96),
                        BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8),
                        Padding = new Thickness(14, 7, 14, 7), VerticalAlignment = VerticalAlignment.Center, Cursor = Cursors.Hand,
                    };
                    btn.Child = new TextBlock { Text = btnText, FontSize = 11, FontWeight = FontWeights.SemiBold, Foreground = B(acolor) };
                    // Hover raises the accent tint, and leaving the button restores the resting
                    // value.
                    btn.MouseEnter += delegate { btn.Background = Ba(acolor, 68); };
                    btn.MouseLeave += delegate { btn.Background = Ba(acolor, 40); };
                    btn.MouseLeftButtonUp += delegate {
                        LaunchAtlas(exe);
                    };
                    Grid.SetColumn(btn,2);
                    grid.Children.Add(btn);
                }
                else
                {
                    var cs = new TextBlock { Text = "Soon", FontSize = 10,
                        Foreground = B("#334155"), VerticalAlignment = VerticalAlignment.Center };
                    Grid.SetColumn(cs,2);
                    grid.Children.Add(cs);
                }

                card.Child = grid;
                _pluginsPanel.Children.Add(card);
            }
        }

        // ---- Connected Apps panel (Guardian tab) ----
        void RefreshConnectedAppsPanel()
        {
            if (_connectedAppsPanel == null) return;
            _connectedAppsPanel.Children.Clear();
            var apps = new List<ConnectedApp>();
            // Copies the apps under the lock so the controls can be built without holding it.
            lock (_appsLock) { apps.AddRange(_connectedApps.Values); }

            // An empty map shows a single explanatory line instead of chips.
            if (apps.Count == 0)
            {
                _connectedAppsPanel.Children.Add(new TextBlock {
                    Text = T("No ATLAS apps connected — Guardian will suggest utilities only when monitoring finds a relevant issue.",
    "ยังไม่มีแอปเชื่อมต่อ — Guardian จะแนะนำ utility เฉพาะเมื่อ monitor พบปัญหาที่เกี่ยวข้อง"),
                    FontSize = 11, Foreground = B("#475569"), TextWrapping = TextWrapping.Wrap
                });
                return;
            }

            foreach (var a in apps)
            {
                var chip = new Border {
                    Background = Ba("#22c55e", 16), BorderBrush = Ba("#22c55e", 53),
                    BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(10,7,10,7), Margin = new Thickness(0,0,0,6)
                };
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var icon = AtlasIcon("\uE8D7", "#22c55e", 14);
                icon.Margin = new Thickness(0,0,8,0);
                grid.Children.Add(icon);

                var info = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
                info.Children.Add(new TextBlock { Text = a.AppName, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = Wx() });
                // Minutes are truncated by the int cast, so 90 seconds shows "1 min ago". The text
                // is fixed until the panel is rebuilt by a later connect or disconnect.
                info.Children.Add(new TextBlock { Text = "v" + a.Version + "  ·  connected " + (int)(DateTime.Now - a.ConnectedAt).TotalMinutes + " min ago", FontSize = 10, Foreground = B("#475569") });
                Grid.SetColumn(info,1);
                grid.Children.Add(info);

                var dot = new Border { Width=8,Height=8,CornerRadius=new CornerRadius(4),
                    Background=B("#22c55e"), VerticalAlignment=VerticalAlignment.Center, Margin=new Thickness(8,0,0,0) };
                Grid.SetColumn(dot,2);
                grid.Children.Add(dot);

                chip.Child = grid;
                _connectedAppsPanel.Children.Add(chip);
            }
        }

        // ---- helpers ----
        static List<KeyValuePair<string,string>> GJsonAllPairs(string json)
        {
            // Matches only `"key":"value"` pairs with quoted string values and no space around the
            // colon. Numbers, booleans and nested objects are skipped, and escape sequences in
            // values stay as written. For example, `{"cpu":"40","n":5}` yields only cpu=40.
            var list = new List<KeyValuePair<string,string>>();
            if (String.IsNullOrEmpty(json)) return list;
            var m = new System.Text.RegularExpressions.Regex("\"([^\"]+)\":\"([^\"]*)\"");
            foreach (System.Text.RegularExpressions.Match x in m.Matches(json))
                list.Add(new KeyValuePair<string,string>(x.Groups[1].Value, x.Groups[2].Value));
            return list;
        }
        /// <summary>
        /// Builds a flat JSON object from alternating key and value arguments. A trailing key
        /// without a value is dropped, and a null value is written as an empty string.
        /// </summary>
        static string GJson(params string[] kv)
        {
            var sb = new System.Text.StringBuilder("{");
            for (int i=0;i+1<kv.Length;i+=2)
            {
                if (i>0) sb.Append(',');
                sb.Append('"').Append(kv[i]).Append("\":\"");
                // Values escape backslashes before quotes so the added backslashes are not
                // doubled. Keys are written as given.
                sb.Append((kv[i+1]??"").Replace("\\","\\\\").Replace("\"","\\\""));
                sb.Append('"');
            }
            sb.Append('}');
            return sb.ToString();
        }
        /// <summary>
        /// Finds the first literal `"key":"` in the line. It scans to the closing quote and then
        /// unescapes the value. A missing key or an unterminated string returns "". For example,
        /// `{"msg":"a \"b\""}` returns `a "b"`.
        /// </summary>
        static string GJsonGet(string json, string key)
        {
            if (String.IsNullOrEmpty(json)) return "";
            string k = "\""+key+"\":\"";
            int s = json.IndexOf(k, StringComparison.Ordinal);
            if (s<0) return "";
            s+=k.Length;
            int e = s;
            while (e<json.Length && json[e]!='"') e += json[e]=='\\' ? 2 : 1;
            // The regex drops each backslash and keeps the character that follows it.
            return e<json.Length ? System.Text.RegularExpressions.Regex.Replace(json.Substring(s,e-s), @"\\(.)", "$1") : "";
        }
    }
}
