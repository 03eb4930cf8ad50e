/*
 * Gathers machine readings from WMI, the registry, the file system and the process list, and turns
 * them into scores and snapshots for the dashboard. CollectHealth reads disk, Downloads, recycle
 * bin, startup entries, backup and scan dates, Defender, update and privacy settings, then folds
 * them into sub-scores whose weighted sum becomes both DigitalScore and HealthScore.
 * RefreshIntegratedMonitor runs CollectPerformanceSnapshot, CollectProcesses and
 * CollectDriveHealth on a pool thread and applies the results on the dispatcher, where cached
 * lists and their timestamps decide what is re-collected on the next call. SampleHealth supplies a
 * fixed placeholder, and ReadAutoBackupLastRun is a second source for the last backup time. Each
 * probe catches its own exceptions, so one failing source leaves its defaults instead of aborting
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using AtlasPlatform;
using Path = System.IO.Path;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasPlatform.AtlasApp
    {
        // ═══════════════════════════════════════════════════════
        // HEALTH SCORE ENGINE
        // ═══════════════════════════════════════════════════════
        private SystemHealth CollectHealth()
        {
            // -1 means no date was found; it stays -1 when neither backup source yields a date,
            // and BackupScore maps any negative value to 0.
            var h = new SystemHealth { DaysSinceBackup = -1, DaysSinceScan = -1 };

            // Disk
            try
            {
                // Only drive C is measured. If reading it throws, DiskFreePercent is set to 100 so
                // StorageScore lands in its top band instead of the worst one, while the MB fields
                // keep their defaults.
                var drv = new DriveInfo("C");
                // Integer division truncates to whole mebibytes, e.g. 1,572,864 bytes gives 1.
                h.DiskFreeMB = drv.AvailableFreeSpace / (1024 * 1024);
                h.DiskTotalMB = drv.TotalSize / (1024 * 1024);
                // The cast to double comes before the division so the percent is not truncated to
                // 0; e.g. 30 GB free of 120 GB gives 25.0.
                h.DiskFreePercent = (double)drv.AvailableFreeSpace / drv.TotalSize * 100;
            }
            catch { h.DiskFreePercent = 100; }

            // Downloads folder size + old file count
            try
            {
                string dl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                if (Directory.Exists(dl))
                {
                    long totalBytes = 0, staleBytes = 0;
                    int staleCount = 0;
                    // Files last written more than 30 days ago count as stale; the cutoff uses
                    // local time, as LastWriteTime does.
                    var cutoff = DateTime.Now.AddDays(-30);

                    // Only the top level is scanned, so files inside subfolders of Downloads add
                    // to neither total.
                    foreach (string file in Directory.EnumerateFiles(dl, "*", SearchOption.TopDirectoryOnly))
                    {
                        // The per-file try lets one unreadable file be skipped without losing the
                        // totals gathered so far.
                        try
                        {
                            var info = new FileInfo(file);
                            totalBytes += info.Length;
                            if (info.LastWriteTime < cutoff)
                            {
                                staleBytes += info.Length;
                                staleCount++;
                            }
                        }
                        catch { }
                    }

                    // Bytes are summed first and converted once; converting per file would round
                    // every file under 1 MB down to 0.
                    h.DownloadsMB = totalBytes / (1024 * 1024);
                    h.OldDownloadsMB = staleBytes / (1024 * 1024);
                    h.OldDownloadsCount = staleCount;
                }
            }
            catch { }

            // CPU usage
            try
            {
                // Win32_Processor returns one row per processor, so several rows are averaged
                // below.
                var searcher = new ManagementObjectSearcher("SELECT LoadPercentage FROM Win32_Processor");
                using (searcher)
                {
                    int sum = 0, count = 0;
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        sum += Convert.ToInt32(obj["LoadPercentage"]);
                        count++;
                    }
                    // Integer average, e.g. rows of 30 and 45 give 37; with no rows
                    // CpuUsagePercent keeps its default.
                    if (count > 0) h.CpuUsagePercent = sum / count;
                }
            }
            catch { }

            // Recycle bin
            try
            {
                // The bin root comes from the drive holding the system folder, so only that
                // drive's recycle bin is counted.
                string systemRoot = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
                string binPath = Path.Combine(systemRoot, "$Recycle.Bin");
                if (Directory.Exists(binPath))
                {
                    long total = 0;
                    int budget = 0;
                    // Two limits cap the walk: 700 ms of wall time and 1500 files measured.
                    // Whichever is hit first stops both loops, so RecycleBinMB can be lower than
                    // the real size on a large bin.
                    var deadline = DateTime.UtcNow.AddMilliseconds(700); // รับรู้ดิสก์เคยช้า — หลบ freeze
                    foreach (string dir in Directory.GetDirectories(binPath))
                    {
                        // Checked per top-level folder as well as per file, so once the limit is
                        // hit inside one folder the remaining folders are skipped too.
                        if (DateTime.UtcNow > deadline || budget >= 1500) break;
                        try
                        {
                            // Each subfolder is walked recursively; a folder that cannot be listed
                            // is skipped by the catch around this loop.
                            foreach (string f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
                            {
                                if (DateTime.UtcNow > deadline || budget >= 1500) break;
                                // budget grows only when a length was read, so files that fail do
                                // not use up the 1500 limit.
                                try { total += new FileInfo(f).Length; budget++; } catch { }
                            }
                        }
                        catch { }
                    }
                    h.RecycleBinMB = (int)(total / (1024 * 1024));
                }
            }
            catch { }

            // Startup programs
            try
            {
                // Counts value names under the per-user and machine-wide Run keys; a key that is
                // missing adds nothing.
                int count = 0;
                using (var k = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                    if (k != null) count += k.GetValueNames().Length;
                using (var k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
                    if (k != null) count += k.GetValueNames().Length;
                h.StartupCount = count;

                // StartupChanged is raised only when the count grew since the stored value, not
                // when it shrank, and never on a run with nothing stored.
                string prev = AtlasAI.Recall("startupCount");
                if (!String.IsNullOrEmpty(prev) && Int32.TryParse(prev, out int prevCount) && count > prevCount)
                    h.StartupChanged = true;
                // Stored after the comparison, so the next call compares against this count;
                // storing first would compare the count with itself.
                AtlasAI.Remember("startupCount", count.ToString());
            }
            catch { }

            // AutoBackup Pro: last backup (AI memory + settings.json LastBackupAt)
            try
            {
                // Two sources feed the last backup date, AI memory and settings.json, and the
                // later date wins.
                DateTime? latestBackup = null;
                string lastBackup = AtlasAI.RecallFrom("autobackup-pro", "lastBackup");
                if (!string.IsNullOrWhiteSpace(lastBackup))
                {
                    if (DateTime.TryParse(lastBackup, out DateTime parsed))
                        latestBackup = parsed;
                }

                // The settings.json date replaces the memory date when it is newer or when memory
                // gave no parsable date.
                DateTime? settingsBackup = ReadAutoBackupLastRun();
                if (settingsBackup.HasValue)
                {
                    if (!latestBackup.HasValue || settingsBackup.Value > latestBackup.Value)
                        latestBackup = settingsBackup;
                }

                // Counts calendar days, not elapsed hours: a backup at 23:59 yesterday gives 1 at
                // 00:01 today. Math.Max turns a future date into 0.
                if (latestBackup.HasValue)
                    h.DaysSinceBackup = Math.Max(0, (int)(DateTime.Now.Date - latestBackup.Value.Date).TotalDays);
            }
            catch { }

            // DriveClear Pro: last scan
            try
            {
                // DateTime.Parse throws on bad text, and the catch then leaves DaysSinceScan at
                // -1. Elapsed time is truncated, so 47 hours gives 1, and the value is not clamped
                // at 0.
                string lastScan = AtlasAI.RecallFrom("driveclear-pro", "lastScan");
                if (!string.IsNullOrWhiteSpace(lastScan))
                    h.DaysSinceScan = (int)(DateTime.Now - DateTime.Parse(lastScan)).TotalDays;
            }
            catch { }

            // RAM
            try
            {
                // Both values are in kilobytes, so their ratio needs no unit conversion.
                var memSearcher = new ManagementObjectSearcher("SELECT TotalVisibleMemorySize,FreePhysicalMemory FROM Win32_OperatingSystem");
                using (memSearcher)
                {
                    foreach (ManagementObject obj in memSearcher.Get())
                    {
                        long total = Convert.ToInt64(obj["TotalVisibleMemorySize"]);
                        long free = Convert.ToInt64(obj["FreePhysicalMemory"]);
                        // E.g. 16,000,000 total and 4,000,000 free give 75.0 percent; if several
                        // rows came back, the last one wins.
                        if (total > 0) h.RamUsedPercent = (double)(total - free) / total * 100;
                    }
                }
            }
            catch { }

            // ── ACTUAL SCORE CALCULATIONS ─────────────────────────────
            // StorageScore: based on disk free space %
            h.StorageScore = h.DiskFreePercent >= 40 ? 100 :
                             h.DiskFreePercent >= 20 ? 80  :
                             h.DiskFreePercent >= 10 ? 55  :
                             h.DiskFreePercent >= 5  ? 30  : 10;

            // DownloadsMB penalty
            if (h.DownloadsMB > 10000) h.StorageScore = Math.Max(0, h.StorageScore - 15);
            else if (h.DownloadsMB > 5000) h.StorageScore = Math.Max(0, h.StorageScore - 5);

            // BackupScore: based on days since backup
            h.BackupScore = h.DaysSinceBackup < 0  ? 0   :
                            h.DaysSinceBackup == 0  ? 100 :
                            h.DaysSinceBackup <= 1  ? 95  :
                            h.DaysSinceBackup <= 3  ? 85  :
                            h.DaysSinceBackup <= 7  ? 70  :
                            h.DaysSinceBackup <= 14 ? 45  :
                            h.DaysSinceBackup > 14  ? 20  : 0;

            // SecurityScore: Windows Defender
            h.DefenderActive = false;
            // Both flags start false, so a failed or empty lookup counts as no pending updates.
            h.UpdatesPending = false;
            try
            {
                // SecurityCenter2 lists registered antivirus products; only entries whose name
                // matches Defender are examined, so without one DefenderActive stays false and
                // SecurityScore loses 40.
                using var avSearcher = new ManagementObjectSearcher(@"root\SecurityCenter2",
                    "SELECT * FROM AntiVirusProduct");
                foreach (ManagementObject av in avSearcher.Get())
                {
                    string name = av["displayName"]?.ToString() ?? "";
                    // A missing productState reads as 0, whose bits 12 to 15 are 0, so that entry
                    // counts as inactive.
                    uint state = av["productState"] != null ? Convert.ToUInt32(av["productState"]) : 0;
                    // Both names are matched case-insensitively; if several Defender entries
                    // exist, the last one decides.
                    if (name.ToLower().Contains("windows defender") || name.ToLower().Contains("microsoft defender"))
                    {
                        // productState bits 12-15 = realtime protection: 1=enabled
                        int rtBits = (int)((state >> 12) & 0xF);
                        // E.g. state 0x061100 shifted right 12 is 0x61, masked to 1, so active;
                        // 0x060100 gives 0, so inactive.
                        h.DefenderActive = (rtBits == 1);
                    }
                }
            }
            catch { h.DefenderActive = true; } // assume active if can't check

            try
            {
                // Updates count as pending only when this Install results key exists but has no
                // LastSuccessTime value; a missing key leaves the flag false.
                string autoPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\Results\Install";
                using (var autoKey = Registry.LocalMachine.OpenSubKey(autoPath))
                    if (autoKey != null)
                    {
                        object lastInstall = autoKey.GetValue("LastSuccessTime");
                        h.UpdatesPending = lastInstall == null;
                    }
            }
            catch { }
            // With deductions of 40 and 20 the score ranges from 40 to 100.
            h.SecurityScore = 100;
            if (!h.DefenderActive) h.SecurityScore -= 40;
            if (h.UpdatesPending)  h.SecurityScore -= 20;
            h.SecurityScore = Math.Max(0, h.SecurityScore);

            // PerformanceScore: RAM usage + startup count
            h.PerformanceScore = h.RamUsedPercent >= 95 ? 20  :
                                  h.RamUsedPercent >= 85 ? 50  :
                                  h.RamUsedPercent >= 75 ? 70  :
                                  h.RamUsedPercent >= 60 ? 85  : 100;

            // PrivacyScore
            h.PrivacyScore = 100;
            // Privacy starts at 100 and loses points per setting: 15 for the advertising ID, up to
            // 20 for telemetry, 5 for program tracking and 5 for the activity feed, giving a floor
            // of 55.
            try
            {
                var adKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\AdvertisingInfo");
                // The default of 1 means a key that exists without an Enabled value still costs
                // 15; a missing key costs nothing.
                if (adKey != null && Convert.ToInt32(adKey.GetValue("Enabled", 1)) == 1)
                    h.PrivacyScore -= 15;
                adKey?.Close();
            }
            catch { }
            try
            {
                var telKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\DataCollection");
                if (telKey != null)
                {
                    // Telemetry is read only from the policy key; an absent value counts as 1 and
                    // costs nothing, 2 costs 10, and 3 or more costs 20.
                    int telLevel = Convert.ToInt32(telKey.GetValue("AllowTelemetry", 1));
                    if (telLevel >= 3) h.PrivacyScore -= 20;
                    else if (telLevel >= 2) h.PrivacyScore -= 10;
                }
                telKey?.Close();
            }
            catch { }
            try
            {
                var trackProgsKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Advanced");
                // Same rule as the advertising check: a missing value counts as on when the key
                // exists.
                if (trackProgsKey != null && Convert.ToInt32(trackProgsKey.GetValue("Start_TrackProgs", 1)) == 1)
                    h.PrivacyScore -= 5;
                trackProgsKey?.Close();
            }
            catch { }
            try
            {
                var activityFeedKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows\System");
                // The policy key is read; an existing key without EnableActivityFeed counts as
                // enabled.
                if (activityFeedKey != null && Convert.ToInt32(activityFeedKey.GetValue("EnableActivityFeed", 1)) == 1)
                    h.PrivacyScore -= 5;
                activityFeedKey?.Close();
            }
            catch { }
            h.PrivacyScore = Math.Max(0, h.PrivacyScore);

            // DigitalScore: weighted across all categories
            h.DigitalScore = (h.StorageScore  * 25 +
                               h.BackupScore   * 25 +
                               h.SecurityScore * 25 +
                               h.PerformanceScore * 20 +
                               h.PrivacyScore  * 5) / 100;
            // The weights 25, 25, 25, 20 and 5 sum to 100, so the score is an integer weighted
            // average; e.g. storage 80, backup 0, security 100, performance 85 and privacy 70 give
            // 6550 / 100 = 65. The clamp keeps it within 0 to 100.
            h.DigitalScore = Math.Max(0, Math.Min(100, h.DigitalScore));

            // Overall health — single source of truth (no +50 inflation)
            h.HealthScore = h.DigitalScore;

            // Status tier — maps the band the score falls in (matches dashboard color)
            h.StatusText  = HealthTierName(h.DigitalScore);
            // Name and color are both derived from DigitalScore, so the label and its color always
            // fall in the same band.
            h.StatusColor = HealthTierColor(h.DigitalScore);

            // System context for the dashboard header chip (device · OS)
            try { h.DeviceName = Environment.MachineName; } catch { h.DeviceName = "PC"; }
            // Only the major version number is kept, e.g. 10.0.19045 becomes Windows 10.
            try { h.OsVersion  = "Windows " + Environment.OSVersion.Version.Major; } catch { h.OsVersion = "Windows"; }

            return h;
        }

        /// <summary>
        /// Starts at most one background collection at a time. refreshDrives forces fresh process
        /// and drive lists and bypasses the hidden-window throttle below.
        /// </summary>
        private void RefreshIntegratedMonitor(bool refreshDrives)
        {
            if (_perfCollecting) return;
            // While the window is hidden and a snapshot younger than 120 seconds exists, nothing
            // is collected.
            if (!refreshDrives && !IsVisible && _perfSnap != null &&
                (DateTime.Now - _lastPerfCollect).TotalSeconds < 120)
                return;
            // The flag is set before queuing and cleared in the worker's finally, which can run
            // after BeginInvoke queues the UI update but before that update executes.
            _perfCollecting = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    var snap = CollectPerformanceSnapshot();
                    // Processes are re-read every 90 seconds and drives every 30 minutes, or at
                    // once when forced or when the cached list is empty; otherwise the cached list
                    // is passed through unchanged.
                    bool processDue = refreshDrives || _perfProcesses.Count == 0 ||
                                      (DateTime.Now - _lastProcessCollect).TotalSeconds >= 90;
                    bool driveDue = refreshDrives || _perfDrives.Count == 0 ||
                                    (DateTime.Now - _lastDriveCollect).TotalMinutes >= 30;
                    var procs = processDue ? CollectProcesses() : _perfProcesses;
                    var drives = driveDue ? CollectDriveHealth() : _perfDrives;
                    // Collection runs on the pool thread; all field writes and UI calls happen
                    // inside this dispatcher callback.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _perfSnap = snap;
                        _lastPerfCollect = DateTime.Now;
                        if (processDue)
                        {
                            _perfProcesses = procs;
                            _lastProcessCollect = DateTime.Now;
                        }
                        if (driveDue)
                        {
                            _perfDrives = drives;
                            _lastDriveCollect = DateTime.Now;
                        }
                        // Memory figures are updated only when a fresh process list came in.
                        if (processDue)
                            UpdateProcessMemory(procs);

                        // AI memory writes are throttled to once every two minutes; temperature is
                        // stored as N/A while TempCelsius stays at its -1 marker.
                        if ((DateTime.Now - _lastAiMonitorWrite).TotalMinutes >= 2)
                        {
                            _lastAiMonitorWrite = DateTime.Now;
                            AtlasAI.Remember("monitorCpu", snap.CpuPercent.ToString());
                            AtlasAI.Remember("monitorRam", snap.RamUsedPercent.ToString());
                            AtlasAI.Remember("monitorTemp", snap.TempCelsius > 0 ? snap.TempCelsius.ToString("F0") : "N/A");
                            AtlasAI.Remember("monitorHealth", snap.HealthLabel ?? "Good");
                        }

                        // The live monitor is redrawn first, then the AI widget with its errors
                        // ignored, then the hub dashboard only if a health result already exists.
                        RefreshMonitorLive();
                        try { RefreshAiWidget(); } catch { }
                        if (_health != null)
                        {
                            RefreshHubDashboard(_health);
                        }
                    }));
                }
                finally { _perfCollecting = false; }
            });
        }

        private SystemSnapshot CollectPerformanceSnapshot()
        {
            // TempCelsius starts at -1 to mark that no valid reading was found.
            var s = new SystemSnapshot { Time = DateTime.Now, TempCelsius = -1 };
            try
            {
                using (var cpu = new ManagementObjectSearcher("SELECT LoadPercentage FROM Win32_Processor"))
                {
                    int sum = 0, count = 0;
                    foreach (ManagementObject obj in cpu.Get())
                    {
                        sum += Convert.ToInt32(obj["LoadPercentage"]);
                        count++;
                    }
                    if (count > 0) s.CpuPercent = sum / count;
                }
                // Only the first processor row's name and core count are kept.
                using (var cpuName = new ManagementObjectSearcher("SELECT Name, NumberOfCores FROM Win32_Processor"))
                {
                    foreach (ManagementObject c in cpuName.Get())
                    {
                        s.CpuName = c["Name"]?.ToString()?.Trim() ?? "";
                        s.CpuCores = c["NumberOfCores"] != null ? Convert.ToInt32(c["NumberOfCores"]) : 0;
                        break;
                    }
                }
            }
            catch { }
            try
            {
                using (var mem = new ManagementObjectSearcher("SELECT TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject m in mem.Get())
                    {
                        long totalKb = m["TotalVisibleMemorySize"] != null ? Convert.ToInt64(m["TotalVisibleMemorySize"]) : 0;
                        long freeKb = m["FreePhysicalMemory"] != null ? Convert.ToInt64(m["FreePhysicalMemory"]) : 0;
                        // Kilobytes to megabytes, e.g. 16,777,216 KB gives 16,384 MB. The percent
                        // is computed in double and then truncated, e.g. 8,000,000 free of
                        // 16,000,000 gives 50.
                        s.RamTotalMB = totalKb / 1024;
                        s.RamUsedMB = (totalKb - freeKb) / 1024;
                        s.RamUsedPercent = totalKb > 0 ? (int)((totalKb - freeKb) * 100.0 / totalKb) : 0;
                        break;
                    }
                }
            }
            catch { }
            try
            {
                using (var therm = new ManagementObjectSearcher(@"root\WMI", "SELECT CurrentTemperature FROM MSAcpi_ThermalZoneTemperature"))
                {
                    double maxC = 0;
                    foreach (ManagementObject t in therm.Get())
                    {
                        var raw = t["CurrentTemperature"];
                        if (raw == null) continue;
                        // The WMI value is in tenths of a kelvin, so subtracting 2732 and dividing
                        // by 10 gives Celsius, e.g. 3232 gives 50.0. The hottest zone is kept.
                        double c = (Convert.ToDouble(raw) - 2732.0) / 10.0;
                        if (c > maxC) maxC = c;
                    }
                    // Readings of 0 or lower, or 120 or higher, are ignored, leaving -1.
                    if (maxC > 0 && maxC < 120) s.TempCelsius = maxC;
                }
            }
            catch { }

            // Three strain signals are counted. RAM counts only when above 80 percent and under
            // 3072 MB free, so a 32 GB machine at 85 percent, with about 4900 MB free, adds
            // nothing. Two or more signals give High.
            int strain = 0;
            if (s.CpuPercent > 80) strain++;
            if (s.RamUsedPercent > 80 && s.RamTotalMB - s.RamUsedMB < 3072) strain++;
            if (s.TempCelsius > 80) strain++;
            s.HealthLabel = strain >= 2 ? "High" : strain == 1 ? "Moderate" : "Good";
            s.HealthColor = strain >= 2 ? "#ef4444" : strain == 1 ? "#f59e0b" : "#22c55e";
            return s;
        }

        /// <summary>
        /// Lists processes with a working set of at least 10 MB, largest first, capped at 24. A
        /// process whose details cannot be read is skipped.
        /// </summary>
        private List<ProcessInfo> CollectProcesses()
        {
            var list = new List<ProcessInfo>();
            try
            {
                foreach (Process p in Process.GetProcesses())
                {
                    try
                    {
                        long mb = p.WorkingSet64 / (1024 * 1024);
                        if (mb < 10) continue;
                        list.Add(new ProcessInfo { Name = p.ProcessName, MemMB = mb, Pid = p.Id });
                    }
                    catch { }
                }
                list.Sort((a, b) => b.MemMB.CompareTo(a.MemMB));
                // GetRange returns a new list holding the first 24 entries, which replaces the
                // sorted list.
                if (list.Count > 24) list = list.GetRange(0, 24);
            }
            catch { }
            return list;
        }

        /// <summary>
        /// Builds a map from lowercase instance name to SMART pass. If that query fails the map
        /// stays empty, and every drive then reports OK.
        /// </summary>
        private List<DriveSmartInfo> CollectDriveHealth()
        {
            var drives = new List<DriveSmartInfo>();
            try
            {
                var smartMap = new Dictionary<string, bool>();
                try
                {
                    using (var smart = new ManagementObjectSearcher(@"root\WMI",
                        "SELECT InstanceName, PredictFailure FROM MSStorageDriver_FailurePredictStatus"))
                    {
                        foreach (ManagementObject d in smart.Get())
                        {
                            string inst = d["InstanceName"]?.ToString()?.ToLowerInvariant() ?? "";
                            bool fail = d["PredictFailure"] != null && (bool)d["PredictFailure"];
                            if (!string.IsNullOrEmpty(inst))
                                smartMap[inst] = !fail;
                        }
                    }
                }
                catch { }

                using (var searcher = new ManagementObjectSearcher("SELECT Model, Size, InterfaceType FROM Win32_DiskDrive"))
                {
                    foreach (ManagementObject d in searcher.Get())
                    {
                        string model = d["Model"]?.ToString()?.Trim() ?? "Disk";
                        string iface = d["InterfaceType"]?.ToString() ?? "-";
                        // Size in bytes becomes whole gibibytes; a missing size gives 0.
                        long sizeGb = d["Size"] != null ? Convert.ToInt64(d["Size"]) / (1024L * 1024 * 1024) : 0;
                        bool ok = true;
                        // The model is lowercased, spaces become underscores and it is cut to 10
                        // characters, e.g. "Samsung SSD 970" gives "samsung_ss". That text is
                        // searched inside each instance name, the first match in enumeration order
                        // decides, and no match leaves the drive OK.
                        string key = model.ToLowerInvariant().Replace(" ", "_");
                        if (key.Length > 10) key = key.Substring(0, 10);
                        foreach (var kv in smartMap)
                        {
                            if (!string.IsNullOrEmpty(key) && kv.Key.Contains(key))
                            {
                                ok = kv.Value;
                                break;
                            }
                        }
                        drives.Add(new DriveSmartInfo
                        {
                            Model = model,
                            SmartPassed = ok,
                            SmartStatus = ok ? "OK" : "Warning",
                            SizeGB = sizeGb,
                            InterfaceType = iface
                        });
                    }
                }
            }
            catch { }
            return drives;
        }

        /// <summary>
        /// Placeholder shown before real data exists. IsSample marks it, and the day counts of -1
        /// with BackupScore 0 match how CollectHealth scores a missing backup.
        /// </summary>
        private static SystemHealth SampleHealth()
        {
            return new SystemHealth
            {
                IsSample = true,
                DaysSinceBackup = -1,
                DaysSinceScan = -1,
                DiskFreePercent = 50,
                DiskFreeMB = 50000,
                DiskTotalMB = 100000,
                HealthScore = 85,
                DigitalScore = 85,
                StorageScore = 88,
                BackupScore = 0,
                SecurityScore = 100,
                PerformanceScore = 75,
                PrivacyScore = 80,
                StatusText = "กำลังตรวจ",
                StatusColor = "#64748b",
                DefenderActive = true,
                DeviceName = Environment.MachineName,
                OsVersion = "Windows 11"
            };
        }

        /// <summary>
        /// Reads LastBackupAt from the AutoBackupPro settings.json under local app data. Returns
        /// null for a missing file, a missing key, an unparsable value or any exception.
        /// </summary>
        private static DateTime? ReadAutoBackupLastRun()
        {
            try
            {
                string path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "AutoBackupPro", "settings.json");
                if (!File.Exists(path))
                    return null;
                var ser = new System.Web.Script.Serialization.JavaScriptSerializer();
                // Raising the limit keeps a large settings file from failing on the serializer's
                // default maximum length.
                ser.MaxJsonLength = Int32.MaxValue;
                var dict = ser.Deserialize<Dictionary<string, object>>(File.ReadAllText(path, Encoding.UTF8));
                if (dict == null || !dict.ContainsKey("LastBackupAt"))
                    return null;
                object raw = dict["LastBackupAt"];
                // The serializer may already have produced a DateTime; otherwise a string value is
                // parsed.
                if (raw is DateTime)
                    return (DateTime)raw;
                string str = raw as string;
                if (!string.IsNullOrWhiteSpace(str) && DateTime.TryParse(str, out DateTime parsed))
                    return parsed;
            }
            catch { }
            return null;
        }
    }
}
