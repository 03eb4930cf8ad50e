/*
 * Builds the license screen and the Guardian home summary row, and keeps the dashboard in step
 * with the latest health snapshot. License activation trims and checks the typed key, posts it
 * with the machine ID to the license server on a thread-pool thread, and then moves back to the UI
 * dispatcher to store the result in _atlasKey and _atlasResult. It then saves the key, refreshes
 * license state and rebuilds the License view. Dashboard refresh reads the shared _health
 * snapshot, updates the cached score, label, timestamp and metric controls, and then rebuilds the
 * hub only when it was built for a different score.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Microsoft.Win32;
using AtlasPlatform;


namespace AtlasGuardian
{
    public partial class MainWindow
    {
        /// <summary>
        /// Builds a scrollable license card whose content depends on _atlasResult, so any change to
        /// activation state must be followed by NavigateTo("License") to rebuild it. The active
        /// branch shows the stored key read-only with a Deactivate button, and the inactive branch
        /// shows an editable key box with an Activate button.
        /// </summary>
        private UIElement BuildLicenseView()
        {
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new Thickness(24, 20, 24, 20) };
            var stack = new StackPanel();
            scroll.Content = stack;
            stack.Children.Add(new TextBlock { Text = "ATLAS AI™ LICENSE", Foreground = AtlasApp.B("#475569"), FontSize = 10, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 12) });

            // Status card
            var card = new Border { Background = AtlasApp.B("#111827"), BorderBrush = AtlasApp.B("#263244"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(24, 20, 24, 20), MaxWidth = 600 };
            var cardStack = new StackPanel();

            // Active means a validation result exists and reports Valid; a null result, as after
            // deactivation, counts as not activated.
            bool isActive = _atlasResult != null && _atlasResult.Valid;
            var statusRow = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 16) };
            statusRow.Children.Add(new Border { Width = 10, Height = 10, CornerRadius = new CornerRadius(5), Background = AtlasApp.B(isActive ? "#22c55e" : "#ef4444"), VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
            // The tier is shown with its first letter capitalised, falling back to "pro" when it
            // is null; for example, tier "pro" with AiLevel 2 gives "ATLAS Pro · AI Level 2".
            string statusText = isActive ? ("ATLAS " + (_atlasResult.Tier ?? "pro").Substring(0, 1).ToUpper() + (_atlasResult.Tier ?? "pro").Substring(1) + " · AI Level " + _atlasResult.AiLevel) : AtlasApp.T("Not activated", "ยังไม่ได้ Activate");
            statusRow.Children.Add(new TextBlock { Text = statusText, Foreground = AtlasApp.Wx(), FontSize = 14, FontWeight = FontWeights.Bold });
            cardStack.Children.Add(statusRow);

            // Machine ID
            cardStack.Children.Add(new TextBlock { Text = "Machine ID", Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 5) });
            // Two columns: the star column lets the machine ID box take all remaining width, and
            // the auto column sizes to the fixed 80-pixel Copy button.
            var midGrid = new Grid(); midGrid.Margin = new Thickness(0, 0, 0, 16);
            midGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            midGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var midBox = new TextBox
            {
                Text = GuardianLicenseService.MachineId(), IsReadOnly = true,
                Background = AtlasApp.B("#0b1220"), Foreground = AtlasApp.B("#38bdf8"),
                BorderBrush = AtlasApp.B("#263244"), BorderThickness = new Thickness(1),
                Padding = new Thickness(10, 7, 10, 7), FontFamily = new System.Windows.Media.FontFamily("Consolas"), FontSize = 12
            };
            midGrid.Children.Add(midBox);
            var copyBtn = AtlasApp.AtlasBtn(AtlasApp.T("Copy", "คัดลอก"), "#1a2535", "#f1f5f9");
            copyBtn.Width = 80; copyBtn.Height = 34; copyBtn.Margin = new Thickness(8, 0, 0, 0);
            // Copies the box's current text, which is the MachineId() value read once when the
            // view was built, then confirms in the bottom status bar.
            copyBtn.Click += (_, __) => { System.Windows.Clipboard.SetText(midBox.Text); SetBottomStatus(AtlasApp.T("Copied!", "คัดลอกแล้ว!")); };
            Grid.SetColumn(copyBtn, 1); midGrid.Children.Add(copyBtn);
            cardStack.Children.Add(midGrid);

            if (isActive)
            {
                // Activated badge
                var badge = new Border { Background = AtlasApp.B("#052e16"), BorderBrush = AtlasApp.B("#16a34a"), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(8), Padding = new Thickness(14, 10, 14, 10), Margin = new Thickness(0, 0, 0, 14) };
                var badgeRow = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                badgeRow.Children.Add(new TextBlock { Text = "✓", Foreground = AtlasApp.B("#22c55e"), FontSize = 16, FontWeight = FontWeights.Black, Margin = new Thickness(0, 0, 10, 0) });
                badgeRow.Children.Add(new TextBlock { Text = AtlasApp.T("License activated on this machine", "License แอคทีเวทแล้วบนเครื่องนี้"), Foreground = AtlasApp.B("#4ade80"), FontSize = 13, FontWeight = FontWeights.SemiBold });
                badge.Child = badgeRow;
                cardStack.Children.Add(badge);

                cardStack.Children.Add(new TextBlock { Text = AtlasApp.T("ATLAS License Key", "ATLAS License Key"), Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 6) });
                var keyDisp = new TextBox
                {
                    Height = 60, TextWrapping = TextWrapping.Wrap, IsReadOnly = true,
                    Background = AtlasApp.B("#0b1220"), Foreground = AtlasApp.B("#64748b"),
                    BorderBrush = AtlasApp.B("#1e3a1e"), BorderThickness = new Thickness(1),
                    Padding = new Thickness(10), FontFamily = new System.Windows.Media.FontFamily("Consolas"), FontSize = 11,
                    Margin = new Thickness(0, 0, 0, 14), Text = _atlasKey ?? ""
                };
                cardStack.Children.Add(keyDisp);

                var deactBtn = AtlasApp.AtlasBtn(AtlasApp.T("Deactivate License", "ยกเลิก License"), "#1a2535", "#f1f5f9");
                deactBtn.Click += (_, __) =>
                {
                    _atlasKey = ""; _atlasResult = null;
                    // Memory state is cleared before the file is deleted, so a failed delete is
                    // ignored and the app still treats itself as deactivated for this session.
                    try { if (File.Exists(GuardianLicenseService.AtlasKeyPath)) File.Delete(GuardianLicenseService.AtlasKeyPath); } catch { }
                    // RefreshLicense runs before the view is rebuilt so the new view sees the
                    // cleared state and shows the not-activated branch.
                    RefreshLicense(); NavigateTo("License");
                    SetBottomStatus(AtlasApp.T("Deactivated.", "ยกเลิกแล้ว"));
                };
                cardStack.Children.Add(deactBtn);
            }
            else
            {
                cardStack.Children.Add(new TextBlock { Text = AtlasApp.T("ATLAS License Key  (starts with ATLAS-)", "ATLAS License Key  (ขึ้นต้นด้วย ATLAS-)"), Foreground = AtlasApp.B("#64748b"), FontSize = 11, Margin = new Thickness(0, 0, 0, 6) });
                var keyInput = new TextBox
                {
                    Height = 80, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap,
                    Background = AtlasApp.B("#0b1220"), Foreground = AtlasApp.Wx(),
                    BorderBrush = AtlasApp.B("#263244"), BorderThickness = new Thickness(1),
                    Padding = new Thickness(10), FontFamily = new System.Windows.Media.FontFamily("Consolas"), FontSize = 12,
                    Margin = new Thickness(0, 0, 0, 10)
                };
                // Pre-fills the input with any key still held in _atlasKey, so a stored but not
                // validated key can be re-submitted without retyping.
                if (!string.IsNullOrEmpty(_atlasKey)) keyInput.Text = _atlasKey;
                cardStack.Children.Add(keyInput);

                // Activate validates the key with the license server (/api/license/validate)
                var actBtn = AtlasApp.AtlasBtn(AtlasApp.T("Activate ATLAS License", "Activate ATLAS License"), "#0ea5e9", "#020617");
                actBtn.Click += (_, __) =>
                {
                    string k = keyInput.Text.Trim();
                    // The key is trimmed first and must start with the exact, case-sensitive
                    // prefix "ATLAS-"; an empty or wrongly prefixed key stops here with a message
                    // box and makes no network call.
                    if (string.IsNullOrEmpty(k) || !k.StartsWith("ATLAS-")) { System.Windows.MessageBox.Show(AtlasApp.T("Enter valid ATLAS License Key (starts with ATLAS-)", "กรุณากรอก License Key ที่ถูกต้อง (ขึ้นต้นด้วย ATLAS-)"), "ATLAS Guardian™"); return; }
                    SetBottomStatus(AtlasApp.T("Validating with ATLAS server…", "กำลังตรวจสอบกับ ATLAS server…"));
                    // The key and machine ID are copied into locals on the UI thread so the worker
                    // never reads the TextBox, which belongs to the UI thread.
                    string key = k; string mid = GuardianLicenseService.MachineId();
                    // The HTTP call runs on a thread-pool thread so the window stays responsive
                    // for up to the 12-second timeout; every UI update from here goes back through
                    // the dispatcher.
                    ThreadPool.QueueUserWorkItem(state =>
                    {
                        try
                        {
                            // The request body is a JSON object with the key, the machine ID, a
                            // fixed product name and a fixed app version string.
                            var payload = new JavaScriptSerializer().Serialize(new Dictionary<string, object>
                            { { "key", key }, { "machine_id", mid }, { "product", "atlas-guardian" }, { "app_version", "1.1.0" } });
                            var req = (HttpWebRequest)WebRequest.Create("https://licensing.example/api/license/validate");
                            req.Method = "POST"; req.ContentType = "application/json"; req.Timeout = 12000;
                            var bytes = Encoding.UTF8.GetBytes(payload); req.ContentLength = bytes.Length;
                            using (var s = req.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
                            // GetResponse throws a WebException for error HTTP statuses and
                            // timeouts, so those cases go to the catch below rather than to the
                            // validity check.
                            string json; using (var resp = (HttpWebResponse)req.GetResponse()) using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) json = sr.ReadToEnd();
                            var dict = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                            // Both flags must be present, non-null and true. A response missing
                            // "valid" or "machineAllowed" counts as a rejection, so a valid key
                            // bound to another machine is still refused.
                            bool ok = dict.ContainsKey("valid") && dict["valid"] != null && (bool)dict["valid"];
                            bool ma = dict.ContainsKey("machineAllowed") && dict["machineAllowed"] != null && (bool)dict["machineAllowed"];
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // On rejection the server's errorMessage is appended when present,
                                // otherwise the message ends after "License invalid: ", and no
                                // state is changed.
                                if (!ok || !ma) { System.Windows.MessageBox.Show(AtlasApp.T("License invalid: ", "License ไม่ถูกต้อง: ") + (dict.ContainsKey("errorMessage") && dict["errorMessage"] != null ? dict["errorMessage"].ToString() : ""), "ATLAS Guardian™"); return; }
                                _atlasKey = key;
                                // Only server-approved results reach here, so the flags are set to
                                // true directly; a missing tier defaults to "pro", aiLevel to 1
                                // and aiCredits to 0. Convert.ToInt32 accepts whatever numeric
                                // type the JSON deserializer produced.
                                _atlasResult = new AtlasValidateResult
                                {
                                    Valid = true, MachineAllowed = true,
                                    Tier = dict.ContainsKey("tier") && dict["tier"] != null ? dict["tier"].ToString() : "pro",
                                    AiLevel = dict.ContainsKey("aiLevel") && dict["aiLevel"] != null ? Convert.ToInt32(dict["aiLevel"]) : 1,
                                    AiCredits = dict.ContainsKey("aiCredits") && dict["aiCredits"] != null ? Convert.ToInt32(dict["aiCredits"]) : 0
                                };
                                // The key is persisted with SaveAtlasKey and also passed to
                                // AtlasAI.Remember before the license view is refreshed and
                                // rebuilt into its activated form.
                                SaveAtlasKey(); AtlasAI.Remember("atlasKey", _atlasKey);
                                RefreshLicense(); NavigateTo("License");
                                SetBottomStatus(AtlasApp.T("ATLAS License activated! ", "ATLAS License แอคทีเวทสำเร็จ! ") + (_atlasResult.Tier ?? "pro").ToUpper() + " · AI Level " + _atlasResult.AiLevel);
                            }));
                        }
                        catch (Exception ex) { Application.Current.Dispatcher.BeginInvoke(new Action(() => { SetBottomStatus("Error: " + ex.Message); })); }
                    });
                };
                cardStack.Children.Add(actBtn);
            }

            card.Child = cardStack;
            stack.Children.Add(card);
            return scroll;
        }
        /// <summary>
        /// Updates the dashboard controls cached by the Build* methods in place. Each is
        /// null-checked because it exists only once its view has been built, and nothing happens
        /// until a health snapshot exists.
        /// </summary>
        private void RefreshDashboard()
        {
            if (_health == null) return;
            try
            {
                if (_dashScore != null)
                {
                    _dashScore.Text = _health.DigitalScore.ToString();
                    _dashScore.Foreground = AtlasApp.B(_health.StatusColor);
                }
                if (_dashScoreLabel != null)
                {
                    _dashScoreLabel.Text = _health.StatusText;
                    _dashScoreLabel.Foreground = AtlasApp.B(_health.StatusColor);
                }
                if (_dashUpdatedAt != null)
                    _dashUpdatedAt.Text = T("Updated", "อัปเดต") + " " + DateTime.Now.ToString("HH:mm") + "  ·  Digital Health " + _health.DigitalScore + "/100";
                if (_dashMetrics != null)
                {
                    // The metrics panel is cleared first so repeated refreshes replace the metric
                    // rows instead of appending another set.
                    _dashMetrics.Children.Clear();
                    FillMetrics(_dashMetrics, _health);
                }
                // Update the visuals cached earlier by Build* functions.
            }
            catch { }
            // Runs outside the try block, so the hub refresh still happens when updating one of
            // the cached controls throws.
            RefreshHubDashboard(_health);
            RebuildHubIfStale();
        }

        /// <summary>
        /// Rebuilds the Dashboard hub when its cached build no longer matches the current score,
        /// keeping the reader's scroll position. Sample data never triggers a rebuild.
        /// </summary>
        private void RebuildHubIfStale()
        {
            try
            {
                if (_health == null || _health.IsSample) return;
                // Freshness is judged only by score equality: a cache built at score 82 counts as
                // fresh while the score stays 82, even if other health fields changed.
                if (_dashCache != null && _hubBuiltScore == _health.DigitalScore) return; // fresh
                // When neither Dashboard nor AiAdvisor is on screen, the stale cache is only
                // dropped, so the next navigation to the hub rebuilds it without a visible jump
                // now.
                if (_currentView != "Dashboard" && _currentView != "AiAdvisor") { _dashCache = null; return; }
                // The offset is captured before the rebuild replaces the hub content; 0 is used
                // when no hub scroll viewer exists yet.
                double off = _hubScroll != null ? _hubScroll.VerticalOffset : 0;
                _dashCache = null;          // force rebuild
                NavigateTo("Dashboard");
                // Read after NavigateTo so it refers to the scroll viewer that is current after
                // the rebuild.
                var sv = _hubScroll;
                // Restoring is deferred to Loaded priority so it runs after the rebuilt content
                // has been laid out; an offset of 0 needs no restore.
                if (off > 0 && sv != null)
                    Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() => sv.ScrollToVerticalOffset(off)));
            }
            catch { }
        }

        /// <summary>
        /// Builds a two-card row: a home card that answers whether anything needs attention, from
        /// the care items and goals, and a trust card with four confidence bars taken from the
        /// health scores.
        /// </summary>
        private UIElement BuildGuardianHomeTrustRow(SystemHealth h)
        {
            var grid = new Grid { Margin = new Thickness(0, 0, 0, 18) };
            // Columns are split 1.15 to 1 around a fixed 14-pixel gutter; at 1000 pixels wide the
            // 986 remaining pixels give about 528 for the home card and 458 for the trust card.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.15, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(14) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var home = new Border { Background = AtlasApp.BgCard(), BorderBrush = AtlasApp.BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(18), Padding = new Thickness(18, 16, 18, 16), Effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = Colors.Black } };
            var hs = new StackPanel();
            var cares = BuildGuardianCareItems(h);
            var goals = BuildGuardianGoals(h);
            int done = goals.Count(g => g.Done);
            // All clear needs a score of at least 85, a first care item that is positive, and at
            // most one unfinished goal. With 4 goals and 3 done, the threshold is Math.Max(1, 3) =
            // 3, so it passes; with 0 goals, at least one must be done, so it fails.
            bool allClear = h.DigitalScore >= 85 && cares.Count > 0 && cares[0].IsPositive && done >= Math.Max(1, goals.Count - 1);
            // The count is floored at 1, so a non-clear state never reports zero items; for
            // example, a score of 70 with every goal done still says there is 1 item.
            string mood = allClear ? T("Everything looks calm. You do not need to do anything right now.", "ทุกอย่างดูเรียบร้อย ตอนนี้ยังไม่ต้องทำอะไร") : T("There are ", "มี ") + Math.Max(1, goals.Count - done) + T(" item(s) worth reviewing today.", " รายการที่ควรดูวันนี้");
            hs.Children.Add(new TextBlock { Text = "Guardian Home™", FontSize = 12, FontWeight = FontWeights.Bold, Foreground = AtlasApp.TxMuted(), Margin = new Thickness(0, 0, 0, 5) });
            hs.Children.Add(new TextBlock { Text = T("Is everything okay today?", "วันนี้ทุกอย่างเรียบร้อยดีไหม?"), FontSize = 19, FontWeight = FontWeights.Black, Foreground = AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap });
            hs.Children.Add(new TextBlock { Text = mood, FontSize = 12, Foreground = allClear ? AtlasApp.B("#22c55e") : AtlasApp.TxSub(), TextWrapping = TextWrapping.Wrap, LineHeight = 19, Margin = new Thickness(0, 6, 0, 10) });
            hs.Children.Add(HomeSignalRow("\uE73E", T("Health", "สุขภาพ"), h.DigitalScore + "/100  " + HealthTierName(h.DigitalScore), HealthTierColor(h.DigitalScore)));
            // The value turns green only when every goal is done, which includes the case of zero
            // goals, where 0/0 counts as complete.
            hs.Children.Add(HomeSignalRow("\uE70D", T("Today", "วันนี้"), done + "/" + goals.Count + T(" care goals complete", " งานดูแลสำเร็จ"), done == goals.Count ? "#22c55e" : "#38BDF8"));
            // The AI Insight row shows only the first care item and is skipped when there are
            // none.
            if (cares.Count > 0) hs.Children.Add(HomeSignalRow(cares[0].Icon, T("AI Insight", "AI Insight"), cares[0].Title, cares[0].Color));
            var openBrief = AtlasApp.AtlasBtn(T("Open Daily Brief", "เปิด Daily Brief"), allClear ? "#22c55e" : "#3B82F6", allClear ? "#020617" : "#ffffff");
            openBrief.Margin = new Thickness(0, 10, 0, 0);
            openBrief.HorizontalAlignment = HorizontalAlignment.Left;
            openBrief.Click += (_, __) => OpenDailyBrief(true);
            hs.Children.Add(openBrief);
            home.Child = hs;
            Grid.SetColumn(home, 0);
            grid.Children.Add(home);

            var trust = new Border { Background = AtlasApp.BgCard(), BorderBrush = AtlasApp.BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(18), Padding = new Thickness(18, 16, 18, 16), Effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = Colors.Black } };
            var ts = new StackPanel();
            ts.Children.Add(new TextBlock { Text = "Guardian Trust Meter™", FontSize = 12, FontWeight = FontWeights.Bold, Foreground = AtlasApp.TxMuted(), Margin = new Thickness(0, 0, 0, 5) });
            ts.Children.Add(new TextBlock { Text = T("Confidence, not noise.", "ความมั่นใจ ไม่ใช่เสียงรบกวน"), FontSize = 18, FontWeight = FontWeights.Black, Foreground = AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });
            // A backup counts as recent only from 0 to 7 days; a negative DaysSinceBackup falls
            // into the "Needs a recent backup" text.
            ts.Children.Add(TrustRow(T("Backup confidence", "ความมั่นใจ Backup"), h.BackupScore, h.DaysSinceBackup >= 0 && h.DaysSinceBackup <= 7 ? T("Recent enough", "ยังใหม่พอ") : T("Needs a recent backup", "ควร Backup ให้ล่าสุด"), "#2563EB"));
            ts.Children.Add(TrustRow(T("Storage confidence", "ความมั่นใจพื้นที่"), h.StorageScore, h.DiskFreePercent >= 20 ? T("Enough free space", "พื้นที่ยังพอ") : T("Low free space", "พื้นที่เริ่มน้อย"), "#F59E0B"));
            ts.Children.Add(TrustRow(T("Security confidence", "ความมั่นใจความปลอดภัย"), h.SecurityScore, h.DefenderActive ? T("Defender active", "Defender ทำงานอยู่") : T("Needs review", "ควรตรวจสอบ"), "#EF4444"));
            // Performance confidence is 100 minus the higher of CPU and truncated RAM usage,
            // floored at 0. For example, CPU 30 and RAM 62.7 give 100 - 62 = 38.
            int perf = Math.Max(0, 100 - Math.Max(h.CpuUsagePercent, (int)h.RamUsedPercent));
            ts.Children.Add(TrustRow(T("Performance confidence", "ความมั่นใจประสิทธิภาพ"), perf, h.RamUsedPercent > 85 ? T("RAM pressure high", "RAM สูง") : T("System responsive", "ระบบตอบสนองดี"), "#8B5CF6"));
            ts.Children.Add(new TextBlock { Text = T("Guardian can also say when no action is needed.", "Guardian จะบอกด้วยเมื่อยังไม่จำเป็นต้องทำอะไร"), FontSize = 10, Foreground = AtlasApp.TxMuted(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) });
            trust.Child = ts;
            Grid.SetColumn(trust, 2);
            grid.Children.Add(trust);

            return grid;
        }

        /// <summary>
        /// Returns one horizontal line made of an icon drawn in the given colour, a bold "title: "
        /// label and a wrapping value text, used for the home card's signal rows.
        /// </summary>
        private UIElement HomeSignalRow(string icon, string title, string value, string color)
        {
            var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 7) };
            row.Children.Add(AtlasApp.AtlasIcon(icon, color, 14));
            row.Children.Add(new TextBlock { Text = title + ": ", FontSize = 12, FontWeight = FontWeights.Bold, Foreground = AtlasApp.TxSub(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            row.Children.Add(new TextBlock { Text = value, FontSize = 12, Foreground = AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap, VerticalAlignment = System.Windows.VerticalAlignment.Center });
            return row;
        }

    }
}
