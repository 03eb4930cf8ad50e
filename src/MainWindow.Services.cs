/*
 * Checks system health readings against alert thresholds and reports each hit through a toast or
 * tray balloon, a push notification and an in-app alert history, at most once per kind per day. It
 * also launches sibling tools, sends files to the Recycle Bin, and keeps smoothed averages of
 * health and per-process memory in the AtlasAI key-value store so that unusual processes can be
 * flagged. It sets up the startup entry and shortcuts, and runs license validation and cloud
 * update checks on thread-pool threads that hand their results back through the Dispatcher.
 * Settings are stored as strings, and most toggles count as on unless the value is exactly
 * "false". The cloud check stores cloudFlag.* and cloudThreshold.* keys, which CloudFlag and
 * CloudThreshold read later, so alert thresholds follow the last successful cloud response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.VisualBasic.FileIO;
using System.Management;
using System.Web.Script.Serialization;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        // ─── Smart Alerts ──────────────────────────────────────────────
        void FireSmartAlerts(SystemHealth h)
        {
            // Each alert key joins a kind prefix with this date, so _firedToday lets each kind
            // fire once per calendar day and fire again the next day.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // A toggle is off only when the stored value is exactly "false", so a missing or empty
            // setting leaves that alert on.
            bool aDisk = AtlasAI.Recall("alertDisk") != "false";
            bool aBackup = AtlasAI.Recall("alertBackup") != "false";
            bool aRam = AtlasAI.Recall("alertRam") != "false";
            bool aDlds = AtlasAI.Recall("alertDownloads") != "false";
            bool aSec = AtlasAI.Recall("alertSecurity") != "false";
            bool aStart = AtlasAI.Recall("alertStartup") != "false";
            // These thresholds come from cloud-supplied integers when present and fall back to the
            // defaults otherwise.
            int ramAlertPct = CloudThreshold("ramAlert", 85);
            // The downloads threshold is stored in GB and compared in MB: the default 5 becomes
            // 5120 MB.
            int downloadsAlertMB = CloudThreshold("downloadsAlertGb", 5) * 1024;
            int diskCriticalPct = CloudThreshold("diskFreeCritical", 10);

            // With the default of 10, a drive at 8% free fires and one at 10% does not, because
            // the test is strict.
            if (aDisk && h.DiskFreePercent < diskCriticalPct)
            {
                string key = "disk_" + today;
                if (!_firedToday.Contains(key)) {
                    _firedToday.Add(key);
                    string msg = "C: " + h.DiskFreePercent.ToString("F0") + "% (" + Sz(h.DiskFreeMB) + ") - เปิด ATLAS Clear™";
                    Balloon("⚠\uFE0F พื้นที่ดิสก์เหลือน้อย", msg, ToolTipIcon.Warning);
                    PushNotification("Disk", "พื้นที่ดิสก์เหลือน้อย", "C: " + h.DiskFreePercent.ToString("F0") + "% - แนะนำ ATLAS Clear™");
                    AddAlert("\uE958", "พื้นที่ดิสก์เหลือน้อย", msg, "#ef4444");
                }
            }
            // A negative DaysSinceBackup means no backup was ever found, so it alerts just like a
            // gap longer than 7 days.
            if (aBackup && (h.DaysSinceBackup > 7 || h.DaysSinceBackup < 0)) {
                string key = "backup_" + today;
                if (!_firedToday.Contains(key))
                {
                    _firedToday.Add(key);
                    // The message tells "never backed up" (negative) apart from a day count.
                    string msg = h.DaysSinceBackup < 0 ? "ยังไม่เคย Backup เลย" : "ไม่ได้ Backup มา " + h.DaysSinceBackup + " วัน";
                    Balloon("ATLAS Guardian — Backup", msg + " - เปิด ATLAS Backup™", ToolTipIcon.Info);
                    AddAlert("\uE896", "แจ้งเตือน Backup", msg, "#f59e0b");
                }
            }
            // Compares the MB value against the MB-converted threshold, e.g. 6000 MB > 5120 MB
            // fires with the default.
            if (aDlds && h.DownloadsMB > downloadsAlertMB)
            {
                string key = "dl_" + today;
                if (!_firedToday.Contains(key))
                {
                    _firedToday.Add(key);
                    string dlMsg = "มีไฟล์ " + (h.DownloadsMB / 1024.0).ToString("F1") + " GB ในโฟลเดอร์ Downloads";
                    Balloon("ATLAS Guardian — Downloads", dlMsg, ToolTipIcon.Info);
                    AddAlert("\uE896", "Downloads ใช้พื้นที่มาก", dlMsg, "#f59e0b");
                }
            }
            // PUSH: Downloads ใหญ่ 10GB
            if (h.DownloadsMB > 10240)
            {
                // This alert has no user toggle and a fixed 10240 MB limit, and its own dl_crit_
                // key. Above 10 GB it can fire on the same day as the configurable downloads
                // alert.
                string key = "dl_crit_" + today;
                if (!_firedToday.Contains(key))
                {
                    _firedToday.Add(key);
                    string dlMsg = "Downloads " + (h.DownloadsMB / 1024.0).ToString("F1") + " GB — ดูไฟล์เก่าใน Download Watcher";
                    PushNotification("Disk", "Downloads เกิน 10 GB", dlMsg);
                    AddAlert("\uE896", "Downloads เกิน 10 GB", dlMsg, "#ef4444");
                }
            }
            // The test is strict, so usage exactly at the threshold (85 by default) does not
            // alert.
            if (aRam && h.RamUsedPercent > ramAlertPct)
            {
                string key = "ram_" + today;
                if (!_firedToday.Contains(key)) {
                    _firedToday.Add(key);
                    string ramMsg = "RAM ใช้งาน " + h.RamUsedPercent.ToString("F0") + "% — ปิดโปรแกรมที่ไม่ได้ใช้";
                    Balloon("\uE7E8 RAM ถูกใช้สูง", ramMsg, ToolTipIcon.Warning);
                    PushNotification("System", "RAM ถูกใช้สูง", ramMsg);
                    AddAlert("\uE7E8", "RAM ถูกใช้สูง", ramMsg, "#f59e0b");
                }
            }
            // Fires only when the health snapshot reports a change in startup entries, not on the
            // count alone.
            if (aStart && h.StartupChanged) {
                string key = "startup_" + today;
                if (!_firedToday.Contains(key))
                {
                    _firedToday.Add(key);
                    string stMsg = "มี " + h.StartupCount + " รายการใน Startup — แนะนำ ATLAS Startup™";
                    Balloon("ATLAS Startup™", stMsg, ToolTipIcon.Warning);
                    PushNotification("System", "ATLAS Startup™", stMsg);
                    AddAlert("\uE7E8", "ATLAS Startup™", stMsg, "#a78bfa");
                }
            }
            // The Recycle Bin alert has no toggle and a fixed 1024 MB limit.
            if (h.RecycleBinMB > 1024)
            {
                string key = "rb_" + today;
                if (!_firedToday.Contains(key)) {
                    _firedToday.Add(key);
                    string msg = "Recycle Bin มีไฟล์ " + (h.RecycleBinMB / 1024.0).ToString("F1") + " GB";
                    Balloon("ATLAS Guardian — Recycle Bin", msg, ToolTipIcon.Info);
                    AddAlert("\uE74D", "Recycle Bin มีไฟล์มาก", msg, "#64748b");
                }
            }
            // Shown as an error-level balloon. This is the only check here that uses
            // ToolTipIcon.Error.
            if (aSec && !h.DefenderActive)
            {
                string key = "av_" + today;
                if (!_firedToday.Contains(key)) {
                    _firedToday.Add(key);
                    string msg = "Windows Defender ไม่ได้เปิดใช้งาน — เปิด Windows Security ด่วน";
                    Balloon("\uE72E Security — ต้องดูแล", msg, ToolTipIcon.Error);
                    PushNotification("Security", "Windows Defender ปิดอยู่", msg);
                    AddAlert("\uE72E", "Windows Defender ปิดอยู่", msg, "#ef4444");
                }
            }
            // Old downloads only go to the in-app history, with no balloon or push. The size
            // switches to GB above 1024 MB: 1536 gives "1.5 GB", while 700 stays "700 MB".
            if (h.OldDownloadsMB > 500 && h.OldDownloadsCount > 0)
            {
                string key = "dlold_" + today;
                if (!_firedToday.Contains(key)) {
                    _firedToday.Add(key);
                    string msg = h.OldDownloadsCount + " ไฟล์เก่า (" + (h.OldDownloadsMB > 1024 ? (h.OldDownloadsMB / 1024.0).ToString("F1") + " GB" : h.OldDownloadsMB + " MB") + ") — ดู Download Watcher";
                    AddAlert("\uE896", "ไฟล์ Downloads เก่าสะสม", msg, "#64748b");
                }
            }
        }

        /// <summary>
        /// Keeps the alert history newest-first and capped at 100 by dropping the oldest entry from
        /// the end. Entries record only the hour and minute.
        /// </summary>
        void AddAlert(string icon, string title, string body, string color)
        {
            var item = new AlertItem { Icon = icon, Title = title, Body = body, Color = color, Time = DateTime.Now.ToString("HH:mm") };
            _alertHistory.Insert(0, item);
            if (_alertHistory.Count > 100) _alertHistory.RemoveAt(_alertHistory.Count - 1);
        }

        // ─── Register AUMID so Windows accepts toast notifications ────────
        void RegisterAumId()
        {
            // Gives the process an explicit AppUserModelID and registers it under HKCU Classes
            // with a display name, and with an icon when AtlasGuardian.ico sits beside the
            // executable. Toasts that Balloon sends under the same _aumId can then be attributed
            // to this app. Any failure is swallowed, so notifications may just fall back to tray
            // balloons.
            try
            {
                SetCurrentProcessExplicitAppUserModelID(_aumId);
                // Register the AUMID in HKCU so the shell can identify us for toasts
                using (var key = Registry.CurrentUser.CreateSubKey(
                    @"SOFTWARE\Classes\AppUserModelId\" + _aumId))
                {
                    key.SetValue("DisplayName", "ATLAS Guardian™");
                    string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string icoPath = Path.Combine(dir, "AtlasGuardian.ico");
                    if (File.Exists(icoPath)) key.SetValue("IconUri", icoPath);
                }
            }
            catch { /* AUMID registration non-critical */ }
        }

        // ─── Balloon + WinRT toast ──────

        void Balloon(string title, string msg, ToolTipIcon icon)
        {
            // Try WinRT ToastNotificationManager first
            try
            {
                // Title and message are XML-escaped so characters such as & or < cannot break
                // LoadXml.
                string xml = "<toast><visual><binding template=\"ToastGeneric\">"
                    + "<text>" + System.Security.SecurityElement.Escape(title) + "</text>"
                    + "<text>" + System.Security.SecurityElement.Escape(msg) + "</text>"
                    + "</binding></visual></toast>";

                // Load via dynamic WinRT interop (avoids fixed assembly references)
                Type xmlDoc = Type.GetType("Windows.Data.Xml.Dom.XmlDocument, Windows, ContentType=WindowsRuntime");
                // If the WinRT XmlDocument type cannot be resolved, nothing below runs and control
                // falls through to the tray balloon. An exception at any later step does the same.
                if (xmlDoc != null)
                {
                    object doc = Activator.CreateInstance(xmlDoc);
                    xmlDoc.GetMethod("LoadXml").Invoke(doc, new object[] { xml });

                    Type toastType = Type.GetType("Windows.UI.Notifications.ToastNotification, Windows, ContentType=WindowsRuntime");
                    object toast = Activator.CreateInstance(toastType, new object[] { doc });

                    Type mgr = Type.GetType("Windows.UI.Notifications.ToastNotificationManager, Windows, ContentType=WindowsRuntime");
                    var createMethod = mgr.GetMethod("CreateToastNotifier", new Type[] { typeof(string) });
                    // The notifier is created for the same _aumId that RegisterAumId registers.
                    object notifier = createMethod.Invoke(null, new object[] { _aumId });
                    notifier.GetType().GetMethod("Show").Invoke(notifier, new object[] { toast });
                    // A shown toast suppresses the tray balloon. Otherwise a 5-second balloon is
                    // shown only when a tray icon exists.
                    return; // toast succeeded — no need for tray balloon
                }
            }
            catch { /* fall through to tray balloon */ }

            // Fallback: tray balloon (subject to notification settings)
            try { if (_tray != null) _tray.ShowBalloonTip(5000, title, msg, icon); }
            catch { }
        }

        /// <summary>
        /// Shows at most one startup surface per day, and nothing when guardianHomeOnStartup is
        /// "false". The daily brief wins when both the cloud flag and the local setting allow it
        /// and it has not run today; otherwise the smaller home widget is shown once per day.
        /// </summary>
        void CheckDailyBrief()
        {
            bool onStartup = AtlasAI.Recall("guardianHomeOnStartup") != "false";
            bool dailyEnabled = CloudFlag("dailyBrief", true) && AtlasAI.Recall("dailyBriefOnStartup") != "false";
            if (!onStartup) return;
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            if (dailyEnabled && AtlasAI.Recall("lastDailyBrief") != today)
            {
                // Both dates are recorded so the home widget is not shown later on the same day
                // the brief appeared.
                AtlasAI.Remember("lastDailyBrief", today);
                AtlasAI.Remember("lastGuardianHome", today);
                OpenDailyBrief(false);
            }
            else if (AtlasAI.Recall("lastGuardianHome") != today)
            {
                AtlasAI.Remember("lastGuardianHome", today);
                // Reuses the cached health snapshot when there is one and collects a fresh one
                // only otherwise.
                var h = _health ?? CollectHealth();
                // The widget's callback switches to the Dashboard page and brings the main window
                // forward.
                var widget = new AtlasHomeWidget(h, () => { NavigateTo("Dashboard"); Show(); Activate(); });
                widget.Show();
            }
        }

        /// <summary>
        /// Builds care items and goals from the same health snapshot and hands the brief window two
        /// callbacks that launch the backup and clear executables through LaunchAtlas.
        /// </summary>
        void OpenDailyBrief(bool force)
        {
            var h = _health ?? CollectHealth();
            var careItems = BuildGuardianCareItems(h);
            var goals = BuildGuardianGoals(h);
            var win = new DailyBriefWindow(h, careItems, goals,
                () => LaunchAtlas("AutoBackupPro.exe"),
                () => LaunchAtlas("DriveClearPro.exe"));
            win.Show();
        }

        /// <summary>
        /// Searches for the executable in this order: the app's folder, its parent, every subfolder
        /// of the parent, LocalAppData\ATLAS, then the Desktop. The first file that exists is
        /// started through the shell, with its own folder as working directory. For an app in
        /// C:\Apps\Guardian, C:\Apps\X.exe is tried before C:\Apps\Other\X.exe. Errors while
        /// listing or starting a candidate are ignored and the search moves on.
        /// </summary>
        void LaunchAtlas(string exe)
        {
            string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var candidates = new List<string>();
            candidates.Add(Path.Combine(dir, exe));
            try {
                string parent = Path.GetDirectoryName(dir);
                if (!string.IsNullOrEmpty(parent)) {
                    candidates.Add(Path.Combine(parent, exe));
                    try {
                        foreach (string childDir in Directory.GetDirectories(parent))
                            candidates.Add(Path.Combine(childDir, exe));
                    } catch { }
                }
            } catch { }
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            candidates.Add(Path.Combine(localAppData, "ATLAS", exe));
            candidates.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), exe));

            foreach (string candidate in candidates) {
                try {
                    if (!string.IsNullOrEmpty(candidate) && File.Exists(candidate)) {
                        Process.Start(new ProcessStartInfo(candidate) {
                            WorkingDirectory = Path.GetDirectoryName(candidate),
                            UseShellExecute = true
                        });
                        return;
                    }
                } catch { }
            }
            // Any name containing "DriveClear" (case-insensitive) counts as the clear tool, and
            // every other name counts as the backup tool. The same test picks the download page
            // below.
            string appName = exe.IndexOf("DriveClear", StringComparison.OrdinalIgnoreCase) >= 0 ? "ATLAS Clear™" : "ATLAS Backup™";
            var result = System.Windows.MessageBox.Show("ยังไม่มี " + appName + " ในเครื่องนี้\n\nเปิดหน้าดาวน์โหลดเลยไหม (ช่วงนี้ ATLAS Clear ใช้ฟรีเต็มความสามารถ)",
                "ATLAS Guardian™", MessageBoxButton.YesNo, MessageBoxImage.Information);
            // Only an explicit Yes opens the download page in the default browser, and a failure
            // to open it is ignored.
            if (result == MessageBoxResult.Yes) {
                try {
                    string url = exe.IndexOf("DriveClear", StringComparison.OrdinalIgnoreCase) >= 0 ? "https://atlas.example/clear" : "https://app.example/portal";
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                } catch { }
            }
        }

        /// <summary>
        /// Returns false with a localized "not found" message for a blank or missing path.
        /// Otherwise it recycles the file through the VB FileSystem helper, which shows only error
        /// dialogs, and turns any exception into the error text.
        /// </summary>
        bool MoveFileToRecycleBin(string path, out string error)
        {
            error = "";
            try
            {
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    error = T("File not found", "ไม่พบไฟล์");
                    return false;
                }
                FileSystem.DeleteFile(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                return true;
            }
            catch (Exception ex) { error = ex.Message; return false; }
        }

        /// <summary>
        /// Formats a megabyte count: 1024 and up becomes GB with one decimal (1536 gives "1.5 GB"),
        /// and smaller values keep grouped digits (900 gives "900 MB").
        /// </summary>
        static string Sz(long megabytes)
        {
            if (megabytes >= 1024) return (megabytes / 1024.0).ToString("F1") + " GB";
            return megabytes.ToString("N0") + " MB";
        }
        /// <summary>
        /// The thresholds are strict, so exactly 1024 bytes prints "1024 B" and exactly 1 GiB
        /// prints "1024.0 MB".
        /// </summary>
        string FormatBytes(long bytes)
        {
            // Format a byte count using KB/MB/GB thresholds.
            if (bytes > 1073741824) return (bytes / 1073741824.0).ToString("F1") + " GB";
            if (bytes > 1048576) return (bytes / 1048576.0).ToString("F1") + " MB";
            if (bytes > 1024) return (bytes / 1024.0).ToString("F0") + " KB";
            return bytes + " B";
        }

        /// <summary>
        /// Returns the fallback when the value is missing, blank or not a number, or when Recall
        /// throws. Parsing uses the current culture, as does the F2 text that RememberAverage
        /// writes.
        /// </summary>
        double RecallDouble(string key, double fallback)
        {
            try
            {
                string raw = AtlasAI.Recall(key);
                double value;
                if (!string.IsNullOrWhiteSpace(raw) && double.TryParse(raw, out value)) return value;
            }
            catch { }
            return fallback;
        }

        /// <summary>
        /// Keeps an exponential moving average. Negative samples are ignored, and a stored value of
        /// -1 or none means no history, so the first sample is stored as it is. Example: old 60,
        /// current 80, weight 0.12 gives 60×0.88 + 80×0.12 = 62.4, stored as "62.40".
        /// </summary>
        void RememberAverage(string key, double current, double weight)
        {
            try
            {
                if (current < 0) return;
                double old = RecallDouble(key, -1.0);
                double next = old < 0 ? current : (old * (1.0 - weight) + current * weight);
                AtlasAI.Remember(key, next.ToString("F2"));
            }
            catch { }
        }

        /// <summary>
        /// Builds a store key from lowercase ASCII letters and digits only: "Chrome.exe" becomes
        /// "chromeexe". A blank name, or one with no such characters, maps to "unknown", so such
        /// names share one key.
        /// </summary>
        string SafeMemoryKey(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return "unknown";
            var sb = new StringBuilder();
            string lower = value.ToLowerInvariant();
            for (int i = 0; i < lower.Length; i++)
            {
                char ch = lower[i];
                if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) sb.Append(ch);
            }
            return sb.Length == 0 ? "unknown" : sb.ToString();
        }

        /// <summary>
        /// Health, RAM and CPU averages use weight 0.12, while the download sizes use 0.08 and so
        /// move more slowly. Negative readings are skipped inside RememberAverage.
        /// </summary>
        void UpdateGuardianMemory(SystemHealth h)
        {
            if (h == null) return;
            RememberAverage("avgHealthScore", h.HealthScore, 0.12);
            RememberAverage("avgRamUsedPercent", h.RamUsedPercent, 0.12);
            RememberAverage("avgCpuUsagePercent", h.CpuUsagePercent, 0.12);
            RememberAverage("avgDownloadsMB", h.DownloadsMB, 0.08);
            RememberAverage("avgOldDownloadsMB", h.OldDownloadsMB, 0.08);
            AtlasAI.Remember("lastKnownDevice", h.DeviceName ?? Environment.MachineName);
            AtlasAI.Remember("lastActiveHour", DateTime.Now.Hour.ToString());
        }

        /// <summary>
        /// Learns a per-process memory average (weight 0.10) for at most the first 10 named
        /// entries, in list order, and skips null or unnamed ones.
        /// </summary>
        void UpdateProcessMemory(List<ProcessInfo> procs)
        {
            if (procs == null) return;
            int count = 0;
            foreach (var p in procs)
            {
                if (p == null || string.IsNullOrWhiteSpace(p.Name)) continue;
                RememberAverage("avgProcMB_" + SafeMemoryKey(p.Name), p.MemMB, 0.10);
                count++;
                if (count >= 10) break;
            }
        }

        /// <summary>
        /// Checks the first 8 entries of _perfProcesses and returns the first that is well above
        /// its learned average. The average must be at least 80 MB, and the process must use at
        /// least 1.35 times the average and at least 150 MB more. Avg 400 with current 560 passes
        /// (560 ≥ 540, and 160 ≥ 150); avg 100 with current 200 fails the 150 MB gap. A process
        /// with no history recalls -1 and never qualifies, and any exception returns null.
        /// </summary>
        ProcessInfo FindUnusualProcess()
        {
            try
            {
                foreach (var p in _perfProcesses.Take(8))
                {
                    double avg = RecallDouble("avgProcMB_" + SafeMemoryKey(p.Name), -1.0);
                    if (avg >= 80 && p.MemMB >= avg * 1.35 && (p.MemMB - avg) >= 150) return p;
                }
            }
            catch { }
            return null;
        }

        // ===== STARTUP =====
        void ApplyStartupRegistry()
        {
            // Writes or removes the AtlasGuardian value under the HKCU Run key. Startup is on
            // unless runAtStartup is "false". The path is quoted so folders with spaces still
            // launch, and removing an absent value does not throw. A missing Run key leaves things
            // unchanged.
            try {
                string exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
                using (var key = Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Run", true)) {
                    if (key == null) return;
                    bool enable = AtlasAI.Recall("runAtStartup") != "false";
                    if (enable) key.SetValue("AtlasGuardian", "\"" + exe + "\"");
                    else key.DeleteValue("AtlasGuardian", false);
                }
            } catch { }
        }

        /// <summary>
        /// Creates .lnk files through the WScript.Shell COM object with late binding. The Desktop
        /// shortcut is rewritten on every call, and the Start Menu one only while the flag file
        /// beside the executable is missing. The icon falls back to the executable's first icon
        /// when the .ico is absent.
        /// </summary>
        void CreateShortcutFirstRun()
        {
            try {
                string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string flag = Path.Combine(dir, ".guardian_shortcut_ok");
                string exe = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string ico = Path.Combine(dir, "AtlasGuardian.ico");
                string iconLoc = File.Exists(ico) ? ico + ",0" : exe + ",0";
                Action<string> createLnk = delegate(string lnkPath) {
                    object shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                    object shortcut = shell.GetType().InvokeMember("CreateShortcut",
                        System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { lnkPath });
                    shortcut.GetType().InvokeMember("TargetPath",
                        System.Reflection.BindingFlags.SetProperty, null, shortcut, new object[] { exe });
                    shortcut.GetType().InvokeMember("WorkingDirectory",
                        System.Reflection.BindingFlags.SetProperty, null, shortcut, new object[] { dir });
                    shortcut.GetType().InvokeMember("Description",
                        System.Reflection.BindingFlags.SetProperty, null, shortcut, new object[] { "ATLAS Guardian™ — AI Digital Life Guardian" });
                    shortcut.GetType().InvokeMember("IconLocation",
                        System.Reflection.BindingFlags.SetProperty, null, shortcut, new object[] { iconLoc });
                    shortcut.GetType().InvokeMember("Save",
                        System.Reflection.BindingFlags.InvokeMethod, null, shortcut, null);
                };
                // Desktop shortcut — recreated on every run
                createLnk.Invoke(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ATLAS Guardian.lnk"));
                // Start Menu — only on first ever run
                if (!File.Exists(flag)) {
                    // The Programs subfolder is created when absent, so the shortcut save has a
                    // folder to write into.
                    string sm = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu), "Programs", "RenreTor ATLAS");
                    if (!Directory.Exists(sm)) Directory.CreateDirectory(sm);
                    createLnk.Invoke(Path.Combine(sm, "ATLAS Guardian.lnk"));
                    // The flag is written only after the Start Menu shortcut succeeds, so a
                    // failure earlier in this block retries on the next run.
                    File.WriteAllText(flag, DateTime.Now.ToString());
                }
            } catch { }
        }

        // ═════════════════════════════════════════════════════════════
        //  ATLAS Ecosystem license (AtlasApp override)
        // ═════════════════════════════════════════════════════════════
        protected override LicenseInfo GetLicense()
        {
            // Pro only when a validation result exists and is valid. The status text then shows
            // the AI level and credits, and "Trial" otherwise.
            bool pro = _atlasResult != null && _atlasResult.Valid;
            string statusText = pro
                ? "AI Lv." + _atlasResult.AiLevel + " · " + _atlasResult.AiCredits + " credits"
                : "Trial";
            return new LicenseInfo { IsPro = pro, IsTrial = !pro, StatusText = statusText };
        }

        protected override void RegisterActions() { /* Guardian has a fixed page set — nothing to register. */ }

        void RefreshLicense()
        {
            // Queues the badge refresh onto the window's Dispatcher so it can be called from the
            // background validation callback. Any exception is ignored.
            try { Dispatcher.BeginInvoke((Action)(() => { RefreshLicenseBadge(); })); } catch { }
        }

        void SaveAtlasKey()
        {
            // Persists the current key through GuardianLicenseService, so set _atlasKey before
            // calling this.
            GuardianLicenseService.SaveAtlasKey(_atlasKey);
        }

        /// <summary>
        /// Validates the key on a thread-pool thread. Without a key of its own, it first takes one
        /// saved under the autobackup-pro store, and with no key at all it makes no request. The
        /// key and machine id are copied into locals before queuing, so the worker uses those
        /// values even if the field changes.
        /// </summary>
        void StartAtlasChecks()
        {
            if (string.IsNullOrWhiteSpace(_atlasKey)) {
                // Reuse the ATLAS key already saved by Backup/Clear on this device.
                string k = AtlasAI.RecallFrom("autobackup-pro", "atlasKey");
                if (!string.IsNullOrEmpty(k)) _atlasKey = k;
            }
            if (string.IsNullOrWhiteSpace(_atlasKey)) return;
            string ks = _atlasKey, ms = GuardianLicenseService.MachineId();
            System.Threading.ThreadPool.QueueUserWorkItem(delegate {
                try {
                    var body = new JavaScriptSerializer().Serialize(new Dictionary<string, object>{
                        {"key", ks}, {"machine_id", ms}, {"product", "atlas-guardian"}, {"app_version", "1.1.0"}
                    });
                    var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("https://atlas.example/api/license/validate");
                    // POSTs the JSON body with a 12-second timeout.
                    req.Method = "POST"; req.ContentType = "application/json"; req.Timeout = 12000;
                    byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                    req.ContentLength = bodyBytes.Length;
                    using (var bodyStream = req.GetRequestStream()) {
                        bodyStream.Write(bodyBytes, 0, bodyBytes.Length);
                    }
                    string json; using (var resp = (System.Net.HttpWebResponse)req.GetResponse())
                    using (var rd = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) json = rd.ReadToEnd();
                    var obj = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                    // Both valid and machineAllowed must be true. Otherwise, or on any error,
                    // _atlasResult keeps its previous value.
                    bool valid  = obj.ContainsKey("valid") && obj["valid"] != null && (bool)obj["valid"];
                    bool inMach = obj.ContainsKey("machineAllowed") && obj["machineAllowed"] != null && (bool)obj["machineAllowed"];
                    if (valid && inMach) {
                        // Missing fields default to tier "pro", AI level 1 and 0 credits.
                        var res = new AtlasValidateResult {
                            Valid = true,
                            Tier = obj.ContainsKey("tier") && obj["tier"] != null ? obj["tier"].ToString() : "pro",
                            AiLevel = obj.ContainsKey("aiLevel") && obj["aiLevel"] != null ? Convert.ToInt32(obj["aiLevel"]) : 1,
                            AiCredits = obj.ContainsKey("aiCredits") && obj["aiCredits"] != null ? Convert.ToInt32(obj["aiCredits"]) : 0,
                            MachineAllowed = true
                        };
                        // The result is assigned on the UI thread before the badge refresh is
                        // queued, so GetLicense sees it.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() => { _atlasResult = res; RefreshLicense(); }));
                    }
                } catch { }
            });
        }

        /// <summary>
        /// Creates a random 32-hex-digit GUID on first use, stores it, and returns the stored value
        /// after that. It returns "anonymous" if the store throws.
        /// </summary>
        string GuardianDeviceId()
        {
            try {
                string id = AtlasAI.Recall("guardianDeviceId");
                if (!string.IsNullOrWhiteSpace(id)) return id;
                id = Guid.NewGuid().ToString("N");
                AtlasAI.Remember("guardianDeviceId", id);
                return id;
            } catch { return "anonymous"; }
        }

        /// <summary>
        /// A stored flag is true only when it is exactly "true"; any other non-blank value counts
        /// as false, and a blank one uses the fallback.
        /// </summary>
        bool CloudFlag(string key, bool fallback)
        {
            string raw = AtlasAI.Recall("cloudFlag." + key);
            if (string.IsNullOrWhiteSpace(raw)) return fallback;
            return raw == "true";
        }

        /// <summary>
        /// Returns the stored integer, or the fallback when the value is missing, not an integer,
        /// or Recall throws.
        /// </summary>
        int CloudThreshold(string key, int fallback)
        {
            try {
                string raw = AtlasAI.Recall("cloudThreshold." + key);
                int value;
                if (!string.IsNullOrWhiteSpace(raw) && int.TryParse(raw, out value)) return value;
            } catch { }
            return fallback;
        }

        /// <summary>
        /// Polls the update endpoint on a thread-pool thread unless cloudUpdates is exactly
        /// "false". Status text is shown only for user-initiated checks.
        /// </summary>
        void CheckGuardianCareCloudAsync(bool userInitiated)
        {
            if (AtlasAI.Recall("cloudUpdates") == "false") {
                if (userInitiated) SetBottomStatus(T("Guardian Care Cloud is disabled", "Guardian Care Cloud ปิดอยู่"));
                return;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(delegate {
                try {
                    // GuardianDeviceId runs on the worker thread and may create and store the id
                    // on the first check.
                    string url = "https://app.example/api/guardian/update?version=" + Uri.EscapeDataString(AppVer) + "&channel=stable&deviceId=" + Uri.EscapeDataString(GuardianDeviceId());
                    var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                    // 10-second timeout. The user agent carries the current version.
                    req.Timeout = 10000;
                    req.UserAgent = "ATLAS Guardian/" + AppVer;
                    string json;
                    using (var resp = (System.Net.HttpWebResponse)req.GetResponse())
                    using (var rd = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) json = rd.ReadToEnd();
                    var obj = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                    // Missing fields default to the current version, empty strings or the current
                    // local time, so an empty response reports no update.
                    string latest = obj.ContainsKey("latestVersion") && obj["latestVersion"] != null ? obj["latestVersion"].ToString() : AppVer;
                    string downloadUrl = obj.ContainsKey("downloadUrl") && obj["downloadUrl"] != null ? obj["downloadUrl"].ToString() : "";
                    string sha = obj.ContainsKey("downloadSha256") && obj["downloadSha256"] != null ? obj["downloadSha256"].ToString() : "";
                    string message = obj.ContainsKey("message") && obj["message"] != null ? obj["message"].ToString() : "";
                    string checkedAt = obj.ContainsKey("checkedAt") && obj["checkedAt"] != null ? obj["checkedAt"].ToString() : DateTime.Now.ToString("s");
                    bool updateAvailable = obj.ContainsKey("updateAvailable") && obj["updateAvailable"] != null && Convert.ToBoolean(obj["updateAvailable"]);
                    bool required = obj.ContainsKey("required") && obj["required"] != null && Convert.ToBoolean(obj["required"]);
                    // The results are stored so later runs and other code can read them without a
                    // network call.
                    AtlasAI.Remember("cloudOnline", "true");
                    AtlasAI.Remember("cloudLatestVersion", latest);
                    AtlasAI.Remember("cloudDownloadUrl", downloadUrl);
                    AtlasAI.Remember("cloudDownloadSha256", sha);
                    AtlasAI.Remember("cloudMessage", message);
                    AtlasAI.Remember("cloudCheckedAt", checkedAt);
                    AtlasAI.Remember("cloudUpdateAvailable", updateAvailable ? "true" : "false");
                    AtlasAI.Remember("cloudUpdateRequired", required ? "true" : "false");
                    // Each flag is stored as "true" or "false". Together with the thresholds
                    // below, these are the keys CloudFlag and CloudThreshold read. A value that
                    // cannot be converted throws into the catch, after earlier keys have already
                    // been stored.
                    if (obj.ContainsKey("flags") && obj["flags"] is Dictionary<string, object>) {
                        var flags = (Dictionary<string, object>)obj["flags"];
                        foreach (var kv in flags) AtlasAI.Remember("cloudFlag." + kv.Key, Convert.ToBoolean(kv.Value) ? "true" : "false");
                    }
                    if (obj.ContainsKey("thresholds") && obj["thresholds"] is Dictionary<string, object>) {
                        var values = (Dictionary<string, object>)obj["thresholds"];
                        foreach (var kv in values) AtlasAI.Remember("cloudThreshold." + kv.Key, Convert.ToInt32(kv.Value).ToString());
                    }
                    this.Dispatcher.BeginInvoke((Action)(() => {
                        // Replaces _cloudInfo on the UI thread with a fresh snapshot of this
                        // response.
                        _cloudInfo = new GuardianCloudInfo {
                            Online = true,
                            UpdateAvailable = updateAvailable,
                            Required = required,
                            LatestVersion = latest,
                            DownloadUrl = downloadUrl,
                            DownloadSha256 = sha,
                            Message = message,
                            CheckedAt = checkedAt
                        };
                        // An available update goes into the alert history, red when required and
                        // blue otherwise. This alert uses no _firedToday key, so each successful
                        // check with an update adds another entry.
                        if (updateAvailable) AddAlert("\uE895", T("Guardian update available", "มี Guardian เวอร์ชันใหม่"), "v" + latest + " · " + message, required ? "#ef4444" : "#38bdf8");
                        if (userInitiated) SetBottomStatus(updateAvailable ? T("Update available: ", "มีอัปเดต: ") + latest : T("Guardian is up to date", "Guardian เป็นเวอร์ชันล่าสุดแล้ว"));
                        // The dashboard cache is cleared before the redraw so it picks up the new
                        // cloud data.
                        _dashCache = null; RefreshDashboard();
                    }));
                } catch {
                    // Any failure, whether network, parsing or conversion, marks the cloud as
                    // offline, both in the store and on the existing _cloudInfo.
                    AtlasAI.Remember("cloudOnline", "false");
                    Dispatcher.BeginInvoke((Action)(delegate {
                        _cloudInfo.Online = false;
                        if (userInitiated) SetBottomStatus(T("Could not reach Guardian Care Cloud", "ติดต่อ Guardian Care Cloud ไม่สำเร็จ"));
                    }));
                }
            });
        }
    }
}
