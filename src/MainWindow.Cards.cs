/*
 * Builds dashboard cards for MainWindow, each method returning a new element drawn from state as
 * it stands at the call. The cards are a labelled score row with a bar, a seven-day health
 * timeline with recent alerts, an online and update status card, one proactive suggestion and a
 * list of clean-up suggestions. Buttons on the cards call NavigateTo with a view name, start a
 * cloud check, or hand a download address to the shell. The cards read window state such as
 * _alertHistory and _cloudInfo and style elements through helpers of the AtlasApp base, so a card
 * shows new data only when it is built again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AtlasPlatform;

namespace AtlasGuardian
{
    public partial class MainWindow : AtlasApp
    {
        /// <summary>
        /// Lays out one scored line: the label on the left, "score/100" on the right in the given
        /// colour, a 6 px bar filled by FillHubBar, and a wrapped note below. The score is passed
        /// through unchanged.
        /// </summary>
        private UIElement TrustRow(string label, int score, string note, string hex)
        {
            StackPanel sp = new StackPanel { Margin = new Thickness(0, 0, 0, 10) };
            Grid top = new Grid();
            top.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            top.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            top.Children.Add(new TextBlock { Text = label, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = TxMain() });
            TextBlock val = new TextBlock { Text = score + "/100", FontSize = 12, FontWeight = FontWeights.Bold, Foreground = BD(hex) };
            Grid.SetColumn(val, 1);
            top.Children.Add(val);
            sp.Children.Add(top);
            Grid bar = new Grid { Height = 6, Margin = new Thickness(0, 5, 0, 4) };
            FillHubBar(bar, score, hex);
            sp.Children.Add(bar);
            sp.Children.Add(new TextBlock { Text = note, FontSize = 10.5, Foreground = TxMuted(), TextWrapping = TextWrapping.Wrap });
            return sp;
        }

        private UIElement BuildLifeTimelineCard(SystemHealth h)
        {
            // Each history row is read as date text at index 0 and a score at index 1.
            List<string[]> hist = ReadHealthHistory();
            // Keeps only the last seven rows; with ten rows, GetRange starts at index 3 and takes
            // rows 3 to 9, while seven or fewer rows are used whole.
            List<string[]> last7 = hist.Count > 7 ? hist.GetRange(hist.Count - 7, 7) : hist;
            Border card = Card();
            card.Margin = new Thickness(0, 0, 0, 18);
            StackPanel sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = "Guardian™ Life Timeline", FontSize = 14, FontWeight = FontWeights.Bold, Foreground = TxMain() });
            sp.Children.Add(new TextBlock { Text = T("Your PC's health over the last 7 days.", "สุขภาพเครื่องของคุณในช่วง 7 วันที่ผ่านมา"), FontSize = 11, Foreground = TxSub(), Margin = new Thickness(0, 2, 0, 12) });
            // With no history, the card shows a starting note instead of marks; the events section
            // below is still built.
            if (last7.Count == 0)
                sp.Children.Add(new TextBlock { Text = T("The timeline starts today. Guardian records one mark per day.", "ไทม์ไลน์เริ่มนับจากวันนี้ Guardian จะบันทึกวันละหนึ่งจุด"), FontSize = 11, Foreground = TxMuted(), TextWrapping = TextWrapping.Wrap });
            else
            {
                // One row with one column per mark; left alignment keeps a short history from
                // spreading across the card.
                UniformGrid marks = new UniformGrid { Rows = 1, Columns = last7.Count, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 4) };
                foreach (var row in last7)
                {
                    // The current HealthScore is passed as the fallback for this row's score.
                    // Math.Round rounds halves to even by default, so 72.5 shows as 72 and 73.5 as
                    // 74.
                    int score = (int)Math.Round(RecallDoubleFromPart(row, 1, h.HealthScore));
                    // HealthTierColor picks the circle's colour from the rounded score.
                    string clr = HealthTierColor(score);
                    DateTime day;
                    // A date in the stored yyyy-MM-dd form is shown as day/month; anything else is
                    // shown as the raw text.
                    string date = DateTime.TryParseExact(row[0], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out day) ? day.ToString("dd/MM") : row[0];
                    // A fixed 52 px width with a 10 px right gap gives every mark the same
                    // footprint.
                    StackPanel mark = new StackPanel { Margin = new Thickness(0, 0, 10, 0), Width = 52 };
                    mark.Children.Add(new Border
                    {
                        Width = 40, Height = 40, CornerRadius = new CornerRadius(20), Background = Ba(clr, 36), BorderBrush = BD(clr), BorderThickness = new Thickness(2),
                        Child = new TextBlock { Text = "" + score, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = BD(clr), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center }
                    });
                    mark.Children.Add(new TextBlock { Text = date, FontSize = 10, Foreground = TxMuted(), HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 4, 0, 0) });
                    marks.Children.Add(mark);
                }
                sp.Children.Add(marks);
            }
            sp.Children.Add(new TextBlock { Text = T("Recent events", "เหตุการณ์ล่าสุด"), FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = TxSub(), Margin = new Thickness(0, 12, 0, 6) });
            // With no alerts, the quiet message appears and the loop below adds nothing.
            if (_alertHistory.Count == 0)
                sp.Children.Add(new TextBlock { Text = T("No alerts recorded. Things have been quiet.", "ยังไม่มีการแจ้งเตือน ทุกอย่างเงียบสงบดี"), FontSize = 11, Foreground = TxMuted() });
            // Shows at most the first four alerts, in the list's own order.
            foreach (var a in _alertHistory.Take(4))
            {
                StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 6) };
                row.Children.Add(AtlasIcon(a.Icon, a.Color, 13));
                row.Children.Add(new TextBlock { Text = a.Time, FontSize = 11, Foreground = TxMuted(), Margin = new Thickness(8, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center });
                row.Children.Add(new TextBlock { Text = a.Title, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = TxMain(), VerticalAlignment = VerticalAlignment.Center });
                // The body is cut with an ellipsis beyond 520 px, so a long message stays on one
                // line.
                row.Children.Add(new TextBlock { Text = "  " + a.Body, FontSize = 11, Foreground = TxSub(), TextTrimming = TextTrimming.CharacterEllipsis, MaxWidth = 520, VerticalAlignment = VerticalAlignment.Center });
                sp.Children.Add(row);
            }
            card.Child = sp;
            return card;
        }

        private UIElement BuildGuardianCloudCard()
        {
            // Reads _cloudInfo once, so what the card shows is fixed to these values until it is
            // built again.
            GuardianCloudInfo ci = _cloudInfo;
            Border card = Card();
            card.Margin = new Thickness(0, 0, 0, 18);
            StackPanel sp = new StackPanel();
            Grid head = new Grid { Margin = new Thickness(0, 0, 0, 8) };
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            head.Children.Add(new TextBlock { Text = "Guardian™ Cloud", FontSize = 14, FontWeight = FontWeights.Bold, Foreground = TxMain(), VerticalAlignment = VerticalAlignment.Center });
            Button check = AtlasBtn(T("Check now", "ตรวจสอบตอนนี้"), "#0e7490", "#f1f5f9");
            check.Click += (s, e) => CheckGuardianCareCloudAsync(true);
            Grid.SetColumn(check, 1);
            head.Children.Add(check);
            sp.Children.Add(head);

            // Counts as never checked only when there is no CheckedAt and the remembered
            // cloudOnline value is not "false"; with "false" stored, the state reads Offline even
            // without a timestamp.
            bool never = string.IsNullOrEmpty(ci.CheckedAt) && AtlasAI.Recall("cloudOnline") != "false";
            // Online wins, then never-checked shows in grey, and anything else shows as offline in
            // red.
            string stateClr = ci.Online ? "#22c55e" : never ? "#64748b" : "#ef4444";
            DateTime at;
            // The suffix is empty without a timestamp; a parsable one shows as day/month
            // hour:minute, and anything else as the raw text.
            string when = string.IsNullOrEmpty(ci.CheckedAt) ? "" : "  ·  " + T("checked ", "ตรวจเมื่อ ") + (DateTime.TryParse(ci.CheckedAt, out at) ? at.ToString("dd/MM HH:mm") : ci.CheckedAt);
            StackPanel state = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
            state.Children.Add(new Border { Width = 8, Height = 8, CornerRadius = new CornerRadius(4), Background = BD(stateClr), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
            state.Children.Add(new TextBlock { Text = (ci.Online ? T("Online", "ออนไลน์") : never ? T("Not checked yet", "ยังไม่ได้ตรวจสอบ") : T("Offline", "ออฟไลน์")) + when, FontSize = 12, Foreground = TxSub() });
            sp.Children.Add(state);

            // An update banner replaces the up-to-date line; a required update is shown in red and
            // an optional one in blue.
            if (ci.UpdateAvailable)
            {
                string uClr = ci.Required ? "#ef4444" : "#3B82F6";
                Border upd = new Border { Background = Ba(uClr, 28), BorderBrush = Ba(uClr, 85), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(10), Padding = new Thickness(12, 10, 12, 10), Margin = new Thickness(0, 0, 0, 8) };
                StackPanel us = new StackPanel();
                us.Children.Add(new TextBlock { Text = (ci.Required ? T("Urgent update: v", "อัปเดตด่วน: v") : T("New version available: v", "มีเวอร์ชันใหม่: v")) + ci.LatestVersion, FontSize = 12, FontWeight = FontWeights.Bold, Foreground = BD(uClr) });
                // The message line appears only when the cloud info carries non-empty text.
                if (!string.IsNullOrEmpty(ci.Message))
                    us.Children.Add(new TextBlock { Text = ci.Message, FontSize = 11, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
                Button dl = AtlasBtn(T("Download", "ดาวน์โหลด"), uClr, "#ffffff");
                dl.HorizontalAlignment = HorizontalAlignment.Left;
                dl.Margin = new Thickness(0, 8, 0, 0);
                // The handler uses the address read at build time; a failed launch is swallowed
                // and nothing happens.
                string url = ci.DownloadUrl;
                dl.Click += (s, e) => { try { Process.Start(url); } catch { } };
                us.Children.Add(dl);
                upd.Child = us;
                sp.Children.Add(upd);
            }
            else if (ci.Online)
                sp.Children.Add(new TextBlock { Text = T("Guardian is up to date (v", "Guardian เป็นเวอร์ชันล่าสุดแล้ว (v") + AppVer + ")", FontSize = 11, Foreground = B("#22c55e"), Margin = new Thickness(0, 0, 0, 8) });

            // The licence line is added in every state, whether online or not.
            sp.Children.Add(new TextBlock { Text = T("Licence: ", "สิทธิ์การใช้งาน: ") + GetLicense().StatusText, FontSize = 11, Foreground = TxMuted() });
            card.Child = sp;
            return card;
        }

        private UIElement BuildProactiveInsightCard(SystemHealth h)
        {
            // Takes the first care item that is not positive, so the order BuildGuardianCareItems
            // returns decides which suggestion appears. If there is none, item is null and the
            // calm message shows.
            GuardianCareItem item = BuildGuardianCareItems(h).FirstOrDefault(c => !c.IsPositive);
            Border card = Card();
            card.Margin = new Thickness(0, 0, 0, 18);
            StackPanel sp = new StackPanel();
            sp.Children.Add(new TextBlock { Text = T("Proactive Insight", "คำแนะนำล่วงหน้า"), FontSize = 12, FontWeight = FontWeights.Bold, Foreground = TxMuted(), Margin = new Thickness(0, 0, 0, 6) });
            if (item == null)
            {
                StackPanel calm = new StackPanel { Orientation = Orientation.Horizontal };
                calm.Children.Add(AtlasIcon("\uE73E", "#22c55e", 16));
                calm.Children.Add(new TextBlock { Text = T("Nothing needs your attention right now. Guardian keeps watching quietly.", "ตอนนี้ไม่มีอะไรต้องดูแล Guardian จะเฝ้าดูต่อแบบเงียบ ๆ"), FontSize = 12, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                sp.Children.Add(calm);
            }
            else
            {
                StackPanel title = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 6) };
                title.Children.Add(AtlasIcon(item.Icon, item.Color, 16));
                title.Children.Add(new TextBlock { Text = item.Title, FontSize = 15, FontWeight = FontWeights.Bold, Foreground = TxMain(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                sp.Children.Add(title);
                sp.Children.Add(new TextBlock { Text = item.Body, FontSize = 12, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap });
                sp.Children.Add(new TextBlock { Text = item.Reason, FontSize = 11, Foreground = TxMuted(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
                // The button borrows the item's colour and label and opens the item's NavTarget.
                Button go = AtlasBtn(item.ActionLabel, item.Color, "#ffffff");
                go.HorizontalAlignment = HorizontalAlignment.Left;
                go.Margin = new Thickness(0, 10, 0, 0);
                string nav = item.NavTarget;
                go.Click += (s, e) => NavigateTo(nav);
                sp.Children.Add(go);
            }
            card.Child = sp;
            return card;
        }

        private UIElement BuildCleanupRecommendCard(SystemHealth h)
        {
            // {icon, title, detail, colour, button, view}
            List<string[]> recs = new List<string[]>();
            // Old downloads count only above 500 MB and with at least one file. The three checks
            // are independent, so a PC with 12% free and a 2048 MB recycle bin shows two rows,
            // both opening the DriveClear view.
            if (h.OldDownloadsMB > 500 && h.OldDownloadsCount > 0)
                recs.Add(new[] { "\uE896", T("Old Downloads", "ไฟล์เก่าใน Downloads"), h.OldDownloadsCount + T(" old files · ", " ไฟล์เก่า · ") + Sz(h.OldDownloadsMB), "#D97706", T("Review Downloads", "ดู Downloads"), "Downloads" });
            // The recycle bin row needs more than 1024 MB.
            if (h.RecycleBinMB > 1024)
                recs.Add(new[] { "\uE74D", T("Recycle Bin", "ถังรีไซเคิล"), Sz(h.RecycleBinMB) + T(" waiting to be emptied", " รอการล้าง"), "#64748b", T("Open ATLAS Clear", "เปิด ATLAS Clear"), "DriveClear" });
            // Low disk triggers below 15% free; exactly 15 does not.
            if (h.DiskFreePercent < 15)
                recs.Add(new[] { "\uE958", T("Low disk space", "พื้นที่ดิสก์เหลือน้อย"), T("Only ", "เหลือเพียง ") + h.DiskFreePercent.ToString("F0") + "% (" + Sz(h.DiskFreeMB) + T(") free", ")"), "#ef4444", T("Open ATLAS Clear", "เปิด ATLAS Clear"), "DriveClear" });
            Border card = Card();
            card.Margin = new Thickness(0, 0, 0, 20);
            StackPanel sp = new StackPanel();
            // With no suggestions, the calm line shows and the loop below adds nothing.
            if (recs.Count == 0)
            {
                StackPanel calm = new StackPanel { Orientation = Orientation.Horizontal };
                calm.Children.Add(AtlasIcon("\uE73E", "#22c55e", 16));
                calm.Children.Add(new TextBlock { Text = T("Nothing to clean today.", "วันนี้ไม่มีอะไรต้องล้าง"), FontSize = 12, Foreground = TxSub(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                sp.Children.Add(calm);
            }
            foreach (var r in recs)
            {
                // Icon and button take their natural widths, while the star middle column gives
                // the text the rest of the space and lets the detail wrap.
                Grid row = new Grid { Margin = new Thickness(0, 0, 0, 10) };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var icn = AtlasIcon(r[0], r[3], 18);
                icn.VerticalAlignment = VerticalAlignment.Center;
                row.Children.Add(icn);
                StackPanel txt = new StackPanel { Margin = new Thickness(12, 0, 12, 0), VerticalAlignment = VerticalAlignment.Center };
                txt.Children.Add(new TextBlock { Text = r[1], FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = TxMain() });
                txt.Children.Add(new TextBlock { Text = r[2], FontSize = 11, Foreground = TxSub(), TextWrapping = TextWrapping.Wrap });
                Grid.SetColumn(txt, 1);
                row.Children.Add(txt);
                // Each button takes the suggestion's colour and opens the view name held in the
                // row's last slot.
                Button go = AtlasBtn(r[4], r[3], "#ffffff");
                go.VerticalAlignment = VerticalAlignment.Center;
                // Copying the view name to a local keeps each handler tied to its own row.
                string nav = r[5];
                go.Click += (s, e) => NavigateTo(nav);
                Grid.SetColumn(go, 2);
                row.Children.Add(go);
                sp.Children.Add(row);
            }
            card.Child = sp;
            return card;
        }
    }
}
