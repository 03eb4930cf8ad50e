/*
 * Turns a SystemHealth snapshot into the Guardian care content: prioritized care cards, a six-goal
 * checklist, a plain-text context block for the AI advisor, suggestion rows, action handlers and
 * an opt-in daily diagnostics upload. BuildGuardianCareItems holds the rules. BuildAiContext shows
 * its first four cards, and BuildAiSuggestions flattens every card into string arrays. Baselines
 * such as avgRamUsedPercent are read through RecallDouble and AtlasAI.Recall, so results depend on
 * values stored elsewhere. User-facing text goes through T with an English and a Thai variant.
 * OpenAiAdvisor gives the chat window BuildAiContext as a callback, so the window can rebuild the
 * context instead of holding a fixed string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Web.Script.Serialization;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Sends at most one daily-health POST per calendar day, and only when the stored
        /// anonymousDiagnostics value is exactly "true". Every exception, including those in the
        /// background send, is swallowed.
        /// </summary>
        void SendAnonymousDiagnostics(SystemHealth h)
        {
            try
            {
                // Any other stored value, including null or "True", counts as opted out.
                if (AtlasAI.Recall("anonymousDiagnostics") != "true") return;
                string today = DateTime.Today.ToString("yyyy-MM-dd");
                // Dates are compared as yyyy-MM-dd strings. The date is stored before the upload
                // is queued, so a failed send is not retried until the next day, and a second call
                // on the same day returns here.
                if (AtlasAI.Recall("lastTelemetryDate") == today) return;
                AtlasAI.Remember("lastTelemetryDate", today);
                // The device id is read on the calling thread and captured. The closure also
                // captures h, so its fields are read only when the work item runs.
                string deviceId = GuardianDeviceId();
                // The work runs on the thread pool so network waits never block the caller. The
                // inner try/catch matters because an unhandled exception in a pool work item ends
                // the process.
                ThreadPool.QueueUserWorkItem(delegate(object p)
                {
                    try
                    {
                        // The payload carries only the health score, disk-free and RAM percentages
                        // and OS version, plus product, version, channel and device id. A null
                        // OsVersion is sent as "Windows".
                        var payload = new System.Collections.Generic.Dictionary<string, object> {
                            {"product","atlas-guardian"}, {"version",AppVer}, {"channel","stable"},
                            {"deviceId",deviceId}, {"event","daily-health"},
                            {"healthScore",h.HealthScore}, {"diskFreePercent",h.DiskFreePercent},
                            {"ramUsedPercent",h.RamUsedPercent}, {"osVersion",h.OsVersion ?? "Windows"}
                        };
                        string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(payload);
                        var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("https://app.renretor.example/api/guardian/telemetry");
                        // The 8000 ms timeout applies to both GetRequestStream and GetResponse.
                        req.Method = "POST"; req.ContentType = "application/json"; req.Timeout = 8000;
                        byte[] data = System.Text.Encoding.UTF8.GetBytes(json);
                        // ContentLength must be the UTF-8 byte count, not the string length. They
                        // differ once any non-ASCII character appears, for example in the OS
                        // version.
                        req.ContentLength = data.Length;
                        using (var rs = req.GetRequestStream()) rs.Write(data, 0, data.Length);
                        // The response body is ignored and disposed at once. A non-success status
                        // raises a WebException, which the catch below absorbs.
                        using (var resp = req.GetResponse()) { }
                    }
                    catch { }
                });
            }
            catch { }
        }

        /// <summary>
        /// Builds the advisor's context as newline-separated sections: device status, stored
        /// baselines, care principles with the top care cards, optional live monitor data and
        /// connected apps. Section order and wording are what the model sees.
        /// </summary>
        string BuildAiContext()
        {
            // Before any real health reading exists, the sample snapshot is used, so the AI always
            // gets numbers.
            var h = _health ?? SampleHealth();
            var sb = new StringBuilder();
            sb.Append("Guardian Core™ — AI Digital Life Platform");
            sb.Append("\nDevice: " + (h.DeviceName ?? "PC") + "  OS: " + (h.OsVersion ?? "Windows"));
            sb.Append("\nHealth Score: " + h.HealthScore + "/100  Status: " + (h.StatusText ?? ""));
            // Megabytes become gigabytes with one decimal, for example 3584 MB gives "3.5 GB".
            sb.Append("\nDisk Free: " + h.DiskFreePercent.ToString("F0") + "%  Downloads: " + (h.DownloadsMB / 1024.0).ToString("F1") + " GB");
            // A negative DaysSinceBackup means no backup is recorded. The care rules and goals use
            // the same convention.
            sb.Append("\nLast Backup: " + (h.DaysSinceBackup < 0 ? "Never" : h.DaysSinceBackup + " days ago"));
            sb.Append("\nRAM: " + h.RamUsedPercent.ToString("F0") + "%  CPU: " + h.CpuUsagePercent + "%");
            sb.Append("\nDefender: " + (h.DefenderActive ? "Active" : "Inactive"));
            sb.Append("\n\n[AI Memory Baseline]");
            // The second argument to RecallDouble acts as the fallback. When no baseline is
            // stored, the "average" shown equals today's reading.
            sb.Append("\nAvg Health: " + RecallDouble("avgHealthScore", h.HealthScore).ToString("F0") + "/100");
            sb.Append("\nAvg RAM: " + RecallDouble("avgRamUsedPercent", h.RamUsedPercent).ToString("F0") +
                "%  Avg CPU: " + RecallDouble("avgCpuUsagePercent", h.CpuUsagePercent).ToString("F0") + "%");
            sb.Append("\nAvg Downloads: " + (RecallDouble("avgDownloadsMB", h.DownloadsMB) / 1024.0).ToString("F1") + " GB");
            sb.Append("\n\n[Guardian Care Principles]");
            sb.Append("\nEvery notification must help. Every recommendation must have a reason.");
            sb.Append("\nATLAS Backup, ATLAS Clear, ATLAS Startup, and ATLAS Performance are the primary Guardian companion apps during launch. They are free full access. Recommend them only when they help the user.");
            sb.Append("\nATLAS Performance is for cause-based slowdown diagnosis and safe optimization. ATLAS Clear is for junk, cache, duplicates, large files, and storage cleanup. Do not confuse their roles.");

            // Only the first four cards are included, in the order BuildGuardianCareItems adds
            // them. Security, storage and backup come first, so later cards such as Downloads drop
            // out when many rules fire.
            var care = BuildGuardianCareItems(h);
            foreach (var item in care.Take(4))
                sb.Append("\n- " + item.Title + ": " + item.Body + " Reason: " + item.Reason);

            // Add live monitor data if available
            if (_perfSnap != null)
            {
                sb.Append("\n\n[Integrated Monitor]");
                // A temperature of zero or below is treated as unavailable and shown as N/A.
                sb.Append("\nCPU: " + _perfSnap.CpuPercent + "%  RAM: " + _perfSnap.RamUsedPercent + "%  Temp: " + (_perfSnap.TempCelsius > 0 ? _perfSnap.TempCelsius.ToString("F0") + " C" : "N/A"));
                sb.Append("\nProcessor: " + (_perfSnap.CpuName ?? "Unknown") + "  Cores: " + _perfSnap.CpuCores);
                sb.Append("\nMonitor Health: " + (_perfSnap.HealthLabel ?? "Good"));
            }
            // Add connected app summaries
            List<ConnectedApp> snapshot;
            // The connected apps are copied under _appsLock, and the lock is held only for the
            // copy. The loop below then never iterates _connectedApps while another thread changes
            // it.
            lock (_appsLock) { snapshot = new List<ConnectedApp>(_connectedApps.Values); }
            if (snapshot.Count > 0)
            {
                sb.Append("\n\n[Guardian Core™ — Connected Apps]");
                foreach (var ca in snapshot)
                {
                    sb.Append("\n• " + ca.AppName + " v" + ca.Version + " (online)");
                    // An app's health dictionary is rendered inline as key=value pairs, for
                    // example "[disk=ok, jobs=2]".
                    if (ca.Health.Count > 0)
                    {
                        var hItems = new List<string>();
                        foreach (var kv in ca.Health) hItems.Add(kv.Key + "=" + kv.Value);
                        sb.Append("  [" + string.Join(", ", hItems.ToArray()) + "]");
                    }
                }
                // These Thai instructions tell the model to say the command will be sent and to
                // emit an ACTION tag. The ids guardian.backup and guardian.scan match keys
                // registered in RegisterGuardianActions. They are added only when at least one app
                // is connected.
                sb.Append("\n\nเมื่อผู้ใช้สั่งเช่น 'Backup เลย' ให้ตอบว่าจะส่งคำสั่งให้ ATLAS Backup แล้วใส่ [ACTION:guardian.backup:\uE896 Backup เลย]");
                sb.Append("\nเมื่อผู้ใช้สั่ง 'ล้างเครื่อง' ให้ตอบว่าจะส่งคำสั่งให้ ATLAS Clear แล้วใส่ [ACTION:guardian.scan:\uE773 Scan เดี๋ยวนี้]");
            }
            else
            {
                // With no connected apps, the model is instead told to recommend utilities only
                // when monitoring finds a problem.
                sb.Append("\n\n[Guardian Core™ — ยังไม่มีแอปเชื่อมต่อ — ให้แนะนำ utility เฉพาะเมื่อพบปัญหาจาก monitoring เท่านั้น]");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Bands are 95 and up, 80–94, 60–79 and below 60, so a score of 80 is "Good" and 79 is
        /// "Needs Attention". HealthTierColor uses the same cut-offs, so change both together.
        /// </summary>
        string HealthTierName(int score)
        {
            if (score >= 95) return T("Excellent", "ดีเยี่ยม");
            if (score >= 80) return T("Good", "ดี");
            if (score >= 60) return T("Needs Attention", "ควรดูแล");
            return T("Critical", "ต้องดูแลทันที");
        }

        /// <summary>
        /// Returns a hex color string matching the HealthTierName band for the same score.
        /// </summary>
        string HealthTierColor(int score)
        {
            if (score >= 95) return "#22c55e";
            if (score >= 80) return "#3B82F6";
            if (score >= 60) return "#f59e0b";
            return "#ef4444";
        }

        /// <summary>
        /// A plain factory that copies its arguments into a GuardianCareItem without checking them.
        /// IsPositive marks reassurance cards rather than problems.
        /// </summary>
        GuardianCareItem CareItem(string icon, string title, string body, string reason,
            string action, string nav, string color, bool positive)
        {
            return new GuardianCareItem
            {
                Icon = icon,
                Title = title,
                Body = body,
                Reason = reason,
                ActionLabel = action,
                NavTarget = nav,
                Color = color,
                IsPositive = positive
            };
        }

        /// <summary>
        /// A plain factory for a GuardianGoalItem, where Done records whether the goal is currently
        /// met.
        /// </summary>
        GuardianGoalItem GoalItem(string icon, string title, string reason, string nav, string color, bool done)
        {
            return new GuardianGoalItem
            {
                Icon = icon,
                Title = title,
                Reason = reason,
                NavTarget = nav,
                Color = color,
                Done = done
            };
        }

        /// <summary>
        /// Evaluates independent rules in a fixed priority order and appends a card for each one
        /// that fires. Storage, backup and Downloads each yield at most one card through else-if
        /// chains. A null snapshot is replaced by the sample, and the final fallback guarantees the
        /// list is never empty.
        /// </summary>
        List<GuardianCareItem> BuildGuardianCareItems(SystemHealth h)
        {
            var items = new List<GuardianCareItem>();
            if (h == null) h = SampleHealth();

            if (!h.DefenderActive)
            {
                items.Add(CareItem("\uE72E",
                    T("Security needs attention", "ความปลอดภัยต้องดูแล"),
                    T("Windows Defender is not active. Turn it on before doing anything else.",
                      "Windows Defender ไม่ได้เปิดใช้งาน ควรเปิดก่อนทำอย่างอื่น"),
                    T("Reason: real-time protection is the first layer that keeps everyday files safe.",
                      "เหตุผล: การป้องกันแบบเรียลไทม์คือชั้นแรกที่ช่วยดูแลไฟล์ประจำวัน"),
                    T("Open Security", "เปิดความปลอดภัย"), "Security", "#ef4444", false));
            }

            // Under 15% free gives the urgent card leading to DriveClear. From 15% up to under 25%
            // gives the milder card leading to Disk. At 25% or more, no storage card appears.
            if (h.DiskFreePercent < 15)
            {
                items.Add(CareItem("\uE958",
                    T("SSD space is getting tight", "พื้นที่ SSD เริ่มน้อย"),
                    T("Only ", "เหลือพื้นที่เพียง ") + h.DiskFreePercent.ToString("F0") +
                    T("% free. Guardian recommends analyzing storage today.", "% Guardian แนะนำให้วิเคราะห์พื้นที่วันนี้"),
                    T("Reason: low free space can slow Windows updates, app cache, and browser work.",
                      "เหตุผล: พื้นที่ว่างน้อยอาจทำให้ Windows Update, cache แอป และ browser ทำงานช้าลง"),
                    T("Analyze Storage", "วิเคราะห์พื้นที่"), "DriveClear", "#f59e0b", false));
            }
            else if (h.DiskFreePercent < 25)
            {
                items.Add(CareItem("\uE958",
                    T("Storage is worth watching", "พื้นที่ควรเฝ้าดู"),
                    T("You still have ", "ยังมีพื้นที่ว่าง ") + h.DiskFreePercent.ToString("F0") +
                    T("% free, so cleanup is optional today.", "% จึงยังไม่จำเป็นต้องล้างทันที"),
                    T("Reason: Guardian only recommends cleanup when it will clearly help.", "เหตุผล: Guardian จะแนะนำการล้างไฟล์เฉพาะเมื่อช่วยได้ชัดเจน"),
                    T("View Storage", "ดูพื้นที่"), "Disk", "#f59e0b", false));
            }

            // Below 0 means no history. From 0 to 7 days adds nothing. Above 7 days the backup
            // counts as stale, so 8 days triggers it.
            if (h.DaysSinceBackup < 0)
            {
                items.Add(CareItem("\uE8B7",
                    T("No backup history yet", "ยังไม่มีประวัติ Backup"),
                    T("Guardian cannot confirm that your important files are protected.",
                      "Guardian ยังยืนยันไม่ได้ว่าไฟล์สำคัญถูกปกป้องแล้ว"),
                    T("Reason: a first backup makes recovery possible if the PC is lost, damaged, or infected.",
                      "เหตุผล: Backup ครั้งแรกทำให้กู้คืนได้ถ้าเครื่องเสีย หาย หรือโดนไวรัส"),
                    T("Start Backup", "เริ่ม Backup"), "AutoBackup", "#2563EB", false));
            }
            else if (h.DaysSinceBackup > 7)
            {
                items.Add(CareItem("\uE8B7",
                    T("Backup is getting old", "Backup เริ่มเก่าแล้ว"),
                    T("Last backup was ", "สำรองข้อมูลล่าสุดเมื่อ ") + h.DaysSinceBackup + T(" days ago.", " วันที่แล้ว"),
                    T("Reason: work files change often, so a weekly backup keeps recovery practical.",
                      "เหตุผล: ไฟล์งานเปลี่ยนบ่อย Backup รายสัปดาห์ช่วยให้กู้คืนได้จริง"),
                    T("Review Backup", "ตรวจ Backup"), "AutoBackup", "#2563EB", false));
            }

            if (h.RamUsedPercent > 85)
            {
                // The first entry of _perfProcesses is named as the top memory app. If the list is
                // empty, a generic phrase is used.
                string topApp = _perfProcesses.Count > 0 ? _perfProcesses[0].Name : T("one app", "บางโปรแกรม");
                items.Add(CareItem("\uE950",
                    T("Memory pressure is high", "RAM ถูกใช้สูง"),
                    T("RAM usage is ", "ใช้ RAM อยู่ ") + h.RamUsedPercent.ToString("F0") +
                    T("%. Top memory app: ", "% โปรแกรมที่ใช้สูงสุด: ") + topApp + ".",
                    T("Reason: high memory pressure can make switching apps and browser tabs feel slow.",
                      "เหตุผล: RAM สูงทำให้สลับโปรแกรมและแท็บ browser ช้าลง"),
                    T("View Processes", "ดู Processes"), "Processes", "#8B5CF6", false));
            }

            // Either signal fires the card. When StartupChanged is set, its message wins even if
            // the count is also 12 or more.
            if (h.StartupChanged || h.StartupCount >= 12)
            {
                items.Add(CareItem("\uE7E8",
                    T("Startup feels heavier than it should", "ตอนเปิดเครื่องเริ่มหนักกว่าที่ควร"),
                    h.StartupChanged
                        ? T("Guardian detected new apps starting with Windows.", "Guardian พบรายการใหม่ที่เปิดพร้อม Windows")
                        : T("There are ", "มีโปรแกรมเปิดพร้อม Windows ") + h.StartupCount +
                          T(" startup items. A quick review may make the morning feel lighter.", " รายการ การตรวจสั้น ๆ อาจทำให้เริ่มวันได้เบาขึ้น"),
                    T("Reason: startup apps affect boot time, first-login RAM, and how ready the PC feels in the first few minutes.",
                      "เหตุผล: โปรแกรมเริ่มพร้อม Windows กระทบเวลาเปิดเครื่อง RAM หลัง login และความพร้อมในช่วงแรก"),
                    T("Review Startup", "ตรวจ Startup"), "StartupApp", "#a78bfa", false));
            }

            // The -1 fallback makes a missing baseline fail the avgRam > 0 test. Both conditions
            // must hold: with an average of 50, a reading of 63 fires, while with an average of
            // 30, a reading of 50 does not, since it is not above 55. This card can appear
            // together with the over-85% card.
            double avgRam = RecallDouble("avgRamUsedPercent", -1);
            if (avgRam > 0 && h.RamUsedPercent > avgRam + 12 && h.RamUsedPercent > 55)
            {
                items.Add(CareItem("\uE950",
                    T("RAM is higher than your usual pattern", "RAM สูงกว่าพฤติกรรมปกติของเครื่องนี้"),
                    T("Current RAM is ", "ตอนนี้ RAM อยู่ที่ ") + h.RamUsedPercent.ToString("F0") +
                    T("%, while this PC usually sits near ", "% ขณะที่เครื่องนี้ปกติอยู่แถว ") + avgRam.ToString("F0") + "%.",
                    T("Reason: Guardian compares today with your own baseline, not just a generic number.",
                      "เหตุผล: Guardian เทียบกับพฤติกรรมปกติของเครื่องคุณ ไม่ใช่ดูแค่ตัวเลขทั่วไป"),
                    T("View Processes", "ดู Processes"), "Processes", "#8B5CF6", false));
            }

            var unusual = FindUnusualProcess();
            if (unusual != null)
            {
                // The baseline is kept per process name through SafeMemoryKey. With no stored
                // value it falls back to the current MemMB, which makes pct 0.
                double avg = RecallDouble("avgProcMB_" + SafeMemoryKey(unusual.Name), unusual.MemMB);
                // For example, an average of 400 MB and a current 700 MB give round(300 / 400 ×
                // 100) = 75%. When pct is 0 or less, the body just ends with a period.
                int pct = avg > 0 ? (int)Math.Round((unusual.MemMB - avg) / avg * 100) : 0;
                items.Add(CareItem("\uE770",
                    unusual.Name + T(" is using more memory than usual", " ใช้ RAM มากกว่าปกติ"),
                    unusual.Name + " " + T("is using ", "ใช้ ") + unusual.MemMB.ToString("N0") +
                    " MB" + (pct > 0 ? T(", about ", " ประมาณ ") + pct + T("% above its usual pattern.", "% สูงกว่าปกติ") : "."),
                    T("Reason: one process behaving differently is often more useful than saying RAM is high.",
                      "เหตุผล: การเห็นโปรแกรมที่ผิด pattern มีประโยชน์กว่าการบอกว่า RAM สูงเฉย ๆ"),
                    T("View Processes", "ดู Processes"), "Processes", "#38BDF8", false));
            }

            // The -1 fallback keeps the growth branch below from running without a stored
            // baseline.
            double avgDl = RecallDouble("avgDownloadsMB", -1);
            // Old files take priority. Otherwise, growth beyond baseline + 2048 MB fires, for
            // example an average of 3000 and a current 5500 exceeds 5048. Otherwise, under 1 GB
            // gives a positive card. Between 1 GB and that threshold with no old-file pressure, no
            // Downloads card appears.
            if (h.OldDownloadsMB > 500 && h.OldDownloadsCount > 0)
            {
                items.Add(CareItem("\uE896",
                    T("Old Downloads are building up", "Downloads เก่าสะสม"),
                    h.OldDownloadsCount + T(" old files use ", " ไฟล์เก่าใช้พื้นที่ ") +
                    (h.OldDownloadsMB > 1024 ? (h.OldDownloadsMB / 1024.0).ToString("F1") + " GB" : h.OldDownloadsMB + " MB") + ".",
                    T("Reason: Downloads often becomes invisible storage waste over time.", "เหตุผล: Downloads มักกลายเป็นพื้นที่ที่ถูกลืมเมื่อเวลาผ่านไป"),
                    T("Review Downloads", "ดู Downloads"), "Downloads", "#D97706", false));
            }
            else if (avgDl > 0 && h.DownloadsMB > avgDl + 2048)
            {
                items.Add(CareItem("\uE896",
                    T("Downloads grew faster than usual", "Downloads โตเร็วกว่าปกติ"),
                    T("Downloads is now ", "ตอนนี้ Downloads มี ") + (h.DownloadsMB / 1024.0).ToString("F1") +
                    T(" GB, above your usual baseline.", " GB สูงกว่าค่าเฉลี่ยของเครื่องนี้"),
                    T("Reason: sudden growth usually means installers, videos, or archives were left behind.",
                      "เหตุผล: พื้นที่ที่โตเร็วผิดปกติมักมาจาก installer, วิดีโอ หรือไฟล์บีบอัดที่ถูกทิ้งไว้"),
                    T("Review Downloads", "ดู Downloads"), "Downloads", "#D97706", false));
            }
            else if (h.DownloadsMB < 1024)
            {
                items.Add(CareItem("\uE896",
                    T("Downloads looks tidy", "Downloads ดูเรียบร้อย"),
                    T("Downloads is under 1 GB. No cleanup needed here today.", "Downloads ต่ำกว่า 1 GB วันนี้ยังไม่ต้องล้างส่วนนี้"),
                    T("Reason: Guardian should say when no action is needed too.", "เหตุผล: Guardian ควรบอกด้วยเมื่อยังไม่จำเป็นต้องทำอะไร"),
                    T("View Downloads", "ดู Downloads"), "Downloads", "#22c55e", true));
            }

            // This fallback appears only when no other rule fired. Because the tidy-Downloads card
            // counts as an item, that means DownloadsMB is at least 1024.
            if (items.Count == 0)
            {
                items.Add(CareItem("\uE73E",
                    T("No action needed right now", "ตอนนี้ยังไม่ต้องทำอะไร"),
                    T("Your PC looks calm today. Guardian will keep watching quietly.", "วันนี้เครื่องดูนิ่งดี Guardian จะเฝ้าดูต่อแบบไม่รบกวน"),
                    T("Reason: health score is ", "เหตุผล: Health Score อยู่ที่ ") + h.HealthScore + "/100 (" + HealthTierName(h.HealthScore) + ").",
                    T("View Health", "ดูสุขภาพ"), "Dashboard", HealthTierColor(h.HealthScore), true));
            }

            return items;
        }

        /// <summary>
        /// Always returns six goals in fixed order: backup, storage, security, downloads, updates,
        /// daily scan. Backup and storage change their navigation target depending on whether they
        /// are met.
        /// </summary>
        List<GuardianGoalItem> BuildGuardianGoals(SystemHealth h)
        {
            if (h == null) h = SampleHealth();
            var goals = new List<GuardianGoalItem>();
            // A backup is met from 0 to 7 days, the same window in which the care rules stay
            // silent.
            bool backupDone = h.DaysSinceBackup >= 0 && h.DaysSinceBackup <= 7;
            // The 20% goal threshold differs from the care cards' 15 and 25. At 20–24% free, the
            // goal shows as met while the "worth watching" card still appears.
            bool storageDone = h.DiskFreePercent >= 20;
            bool securityDone = h.DefenderActive;
            // Downloads counts as met only under 500 MB of old files and under 5120 MB (5 GB) in
            // total.
            bool downloadsDone = h.OldDownloadsMB < 500 && h.DownloadsMB < 5120;
            bool updatesDone = !h.UpdatesPending;
            // Uses the same yyyy-MM-dd string format as the diagnostics date. Any other stored
            // date, or none, counts as not scanned today.
            bool scanDone = AtlasAI.Recall("lastGuardianScanDate") == DateTime.Today.ToString("yyyy-MM-dd");
            goals.Add(GoalItem("\uE8B7", T("Backup", "Backup"),
                backupDone ? T("Protected this week", "ปกป้องภายในสัปดาห์นี้") : T("Needs a recent backup", "ควร Backup ให้ล่าสุด"),
                backupDone ? "Dashboard" : "AutoBackup", "#2563EB", backupDone));
            goals.Add(GoalItem("\uE958", T("Storage", "พื้นที่"),
                storageDone ? T("Enough free space", "พื้นที่ว่างยังพอ") : T("Free space is low", "พื้นที่ว่างเริ่มน้อย"),
                storageDone ? "Disk" : "DriveClear", "#f59e0b", storageDone));
            goals.Add(GoalItem("\uE72E", T("Security", "ความปลอดภัย"),
                securityDone ? T("Defender active", "Defender ทำงานอยู่") : T("Defender needs attention", "ควรตรวจ Defender"),
                "Security", "#ef4444", securityDone));
            goals.Add(GoalItem("\uE896", T("Downloads", "Downloads"),
                downloadsDone ? T("No cleanup pressure", "ยังไม่จำเป็นต้องล้าง") : T("Old files should be reviewed", "ควรดูไฟล์เก่า"),
                "Downloads", "#D97706", downloadsDone));
            goals.Add(GoalItem("\uE895", T("Windows Update", "Windows Update"),
                updatesDone ? T("No pending update signal", "ยังไม่มีสัญญาณอัปเดตค้าง") : T("Check Windows Update", "ควรตรวจ Windows Update"),
                "Security", "#38BDF8", updatesDone));
            goals.Add(GoalItem("\uE787", T("Daily Scan", "สแกนวันนี้"),
                scanDone ? T("Guardian scanned today", "Guardian สแกนแล้ววันนี้") : T("Waiting for today's scan", "รอสแกนประจำวัน"),
                "Performance", "#22C55E", scanDone));
            return goals;
        }

        /// <summary>
        /// Emits one array per care card: combined title, body and reason text, then action label,
        /// navigation target and color. Consumers depend on these index positions.
        /// </summary>
        List<string[]> BuildAiSuggestions(SystemHealth h)
        {
            var all = new List<string[]>();
            var care = BuildGuardianCareItems(h);
            foreach (var item in care)
                all.Add(new string[] { item.Title + " — " + item.Body + "\n" + item.Reason,
                    item.ActionLabel, item.NavTarget, item.Color });
            return all;
        }

        /// <summary>
        /// Each handler sends a command to a connected app by id and then launches that app's
        /// executable. Assigning through the indexer replaces any earlier delegate under the same
        /// key instead of throwing.
        /// </summary>
        void RegisterGuardianActions()
        {
            _actions["guardian.backup"] = delegate { SendCommandToApp("autobackup-pro", "backup.start"); LaunchAtlas("AutoBackupPro.exe"); };
            _actions["guardian.scan"] = delegate { SendCommandToApp("driveclear-pro", "scan.start"); LaunchAtlas("DriveClearPro.exe"); };
            _actions["guardian.startup"] = delegate { SendCommandToApp("atlas-startup", "startup.review"); LaunchAtlas("AtlasStartup.exe"); };
        }

        /// <summary>
        /// Reuses the advisor window while it is loaded. A new one is built when none exists or
        /// when the previous one is no longer loaded, for example after it was closed.
        /// </summary>
        void OpenAiAdvisor()
        {
            if (_aiWin == null || !_aiWin.IsLoaded)
            {
                // The key is captured once at creation. A window that already exists keeps using
                // the old key if _atlasKey changes later.
                string key = _atlasKey ?? "";
                _aiWin = new AtlasAiWindow(
                    delegate(string message, string context)
                    {
                        // The result of AtlasAI.Ask is copied field by field into the window's own
                        // reply type.
                        var result = AtlasAI.Ask(key, message, context);
                        return new AiChatReply { Success = result.Success, Reply = result.Reply, CreditsLeft = result.CreditsLeft, Error = result.Error };
                    },
                    _atlasResult != null ? _atlasResult.AiCredits : 0,
                    delegate { return BuildAiContext(); },
                    T("Hello! I'm ATLAS AI Advisor for Guardian.", "สวัสดีครับ! ฉันคือ ATLAS AI Advisor"),
                    T("Ask about system health…", "ถามเกี่ยวกับสุขภาพเครื่อง…"));
                // Places the window 620 pixels in from the right edge of the work area and centers
                // it vertically for a 620-pixel height, clamped at 0. On a 1920-wide work area,
                // Left becomes 1300.
                _aiWin.Left   = Math.Max(0, SystemParameters.WorkArea.Width - 620);
                _aiWin.Top    = Math.Max(0, (SystemParameters.WorkArea.Height - 620) / 2);
            }
            // Setting Topmost on and then off brings the window in front of other windows without
            // leaving it pinned above them.
            _aiWin.Topmost = true; _aiWin.Show(); _aiWin.Activate(); _aiWin.Topmost = false;
        }
    }
}
