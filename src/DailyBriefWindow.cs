/*
 * Shows a resizable, centred window that sums up the day. It lists today's date, the health score
 * in a panel tinted by its status colour, one card per care item and one check-mark row per goal,
 * with buttons for backup, clean-up and closing. The content sits in a vertical ScrollViewer in
 * the star row of a two-row grid, and the button bar sits in the auto row below, so the buttons
 * stay in view however long the lists grow. The backup and clean-up buttons only invoke the
 * actions passed in and leave the window open, and care items and goals appear in the order given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using AtlasPlatform;

namespace AtlasGuardian
{
    public class DailyBriefWindow : Window
    {
        /// <summary>
        /// care and goals are enumerated directly, so they must not be null; empty lists leave only
        /// their headings.
        /// </summary>
        public DailyBriefWindow(SystemHealth h, List<GuardianCareItem> care, List<GuardianGoalItem> goals, Action backup, Action clear)
        {
            Title = "ATLAS Daily Brief";
            Width = 500;
            Height = 680;
            MinWidth = 420;
            MinHeight = 480;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Background = AtlasApp.BgMain();

            var root = new Grid();
            // Row 0 takes all spare height for the scrolling body, and row 1 sizes to the button
            // bar.
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Auto shows the scroll bar only when the content is taller than the visible area.
            var scroll = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            var sp = new StackPanel { Margin = new Thickness(24, 22, 24, 16) };
            scroll.Content = sp;
            root.Children.Add(scroll);

            var head = new StackPanel { Orientation = Orientation.Horizontal };
            head.Children.Add(AtlasApp.AtlasIcon("\uE89E", "#F59E0B", 22));
            head.Children.Add(new TextBlock { Text = "Daily Brief", FontSize = 22, FontWeight = FontWeights.Black, Foreground = AtlasApp.TxMain(), Margin = new Thickness(10, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            sp.Children.Add(head);
            // Any language code other than "TH" falls back to en-US. The th-TH culture uses the
            // Thai Buddhist calendar by default, so the year prints 543 higher than the Gregorian
            // one.
            var culture = new CultureInfo(AtlasApp._lang == "TH" ? "th-TH" : "en-US");
            // The English pattern puts the month before the day and the Thai pattern puts the day
            // before the month; both start with the weekday name in the chosen culture's language.
            sp.Children.Add(new TextBlock { Text = DateTime.Today.ToString(AtlasApp.T("dddd, MMMM d, yyyy", "dddd d MMMM yyyy"), culture), FontSize = 12, Foreground = AtlasApp.TxSub(), Margin = new Thickness(0, 4, 0, 16) });

            var score = new Border { Background = AtlasApp.Ba(h.StatusColor, 28), BorderBrush = AtlasApp.Ba(h.StatusColor, 85), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(14), Padding = new Thickness(18, 14, 18, 14), Margin = new Thickness(0, 0, 0, 18) };
            var ss = new StackPanel { Orientation = Orientation.Horizontal };
            // Unlike the home widget, this has no IsSample check, so the numeric score is shown
            // for any snapshot.
            ss.Children.Add(new TextBlock { Text = "" + h.DigitalScore, FontSize = 40, FontWeight = FontWeights.Black, Foreground = AtlasApp.BD(h.StatusColor), VerticalAlignment = VerticalAlignment.Center });
            var sl = new StackPanel { Margin = new Thickness(14, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            sl.Children.Add(new TextBlock { Text = "Digital Health /100", FontSize = 11, Foreground = AtlasApp.TxMuted() });
            sl.Children.Add(new TextBlock { Text = h.StatusText, FontSize = 16, FontWeight = FontWeights.Bold, Foreground = AtlasApp.BD(h.StatusColor) });
            ss.Children.Add(sl);
            score.Child = ss;
            sp.Children.Add(score);

            sp.Children.Add(new TextBlock { Text = AtlasApp.T("Today's care", "การดูแลวันนี้"), FontSize = 13, FontWeight = FontWeights.Bold, Foreground = AtlasApp.TxMain(), Margin = new Thickness(0, 0, 0, 8) });
            foreach (var c in care)
            {
                var cb = new Border { Background = AtlasApp.BgCard(), BorderBrush = AtlasApp.BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12), Padding = new Thickness(14, 12, 14, 12), Margin = new Thickness(0, 0, 0, 8) };
                var cg = new Grid();
                // The icon goes in the auto column and the text in the star column, so wrapped
                // text uses all the remaining width.
                cg.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                cg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var icn = AtlasApp.AtlasIcon(c.Icon, c.Color, 18);
                // Top alignment with a 2 px nudge keeps the icon level with the title line rather
                // than centred against several wrapped lines.
                icn.VerticalAlignment = VerticalAlignment.Top;
                icn.Margin = new Thickness(0, 2, 12, 0);
                cg.Children.Add(icn);
                var ct = new StackPanel();
                // Title, body and reason stack in decreasing size and emphasis; wrapping keeps
                // long text from widening the window.
                ct.Children.Add(new TextBlock { Text = c.Title, FontSize = 13, FontWeight = FontWeights.SemiBold, Foreground = AtlasApp.TxMain(), TextWrapping = TextWrapping.Wrap });
                ct.Children.Add(new TextBlock { Text = c.Body, FontSize = 12, Foreground = AtlasApp.TxSub(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
                ct.Children.Add(new TextBlock { Text = c.Reason, FontSize = 11, Foreground = AtlasApp.TxMuted(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 3, 0, 0) });
                Grid.SetColumn(ct, 1);
                cg.Children.Add(ct);
                cb.Child = cg;
                sp.Children.Add(cb);
            }

            sp.Children.Add(new TextBlock { Text = AtlasApp.T("Care goals", "เป้าหมายการดูแล"), FontSize = 13, FontWeight = FontWeights.Bold, Foreground = AtlasApp.TxMain(), Margin = new Thickness(0, 10, 0, 8) });
            foreach (var g in goals)
            {
                var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 7) };
                // Done goals get a green glyph and open ones a grey one, both at size 14.
                row.Children.Add(AtlasApp.AtlasIcon(g.Done ? "\uE73E" : "\uE739", g.Done ? "#22c55e" : "#64748b", 14));
                row.Children.Add(new TextBlock { Text = g.Title, FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = AtlasApp.TxMain(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                // The reason follows the title on the same line, after a dot separator.
                row.Children.Add(new TextBlock { Text = "  ·  " + g.Reason, FontSize = 11, Foreground = AtlasApp.TxSub(), VerticalAlignment = VerticalAlignment.Center });
                sp.Children.Add(row);
            }

            // Only a top border is drawn, separating the fixed bar from the scrolling body.
            var bar = new Border { Background = AtlasApp.BgCard(), BorderBrush = AtlasApp.BgBdr(), BorderThickness = new Thickness(0, 1, 0, 0), Padding = new Thickness(18, 12, 18, 12) };
            // The buttons are right-aligned in the order backup, clean-up, close, and the later
            // two get an 8 px left gap.
            var btns = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var bBackup = AtlasApp.AtlasBtn(AtlasApp.T("Back up now", "Backup ตอนนี้"), "#2563EB", "#ffffff");
            // Invokes the backup action; the window stays open afterwards.
            bBackup.Click += (s, e) => backup();
            var bClear = AtlasApp.AtlasBtn(AtlasApp.T("Clean up", "ล้างเครื่อง"), "#10B981", "#ffffff");
            bClear.Margin = new Thickness(8, 0, 0, 0);
            bClear.Click += (s, e) => clear();
            // Colours are picked from _isDark once, at construction, so a later theme change does
            // not recolour this button.
            var bClose = AtlasApp.AtlasBtn(AtlasApp.T("Close", "ปิด"), AtlasApp._isDark ? "#334155" : "#E2E8F0", AtlasApp._isDark ? "#f1f5f9" : "#0f172a");
            bClose.Margin = new Thickness(8, 0, 0, 0);
            bClose.Click += (s, e) => Close();
            btns.Children.Add(bBackup);
            btns.Children.Add(bClear);
            btns.Children.Add(bClose);
            bar.Child = btns;
            // Placing the bar in row 1 keeps it below the ScrollViewer instead of overlapping it.
            Grid.SetRow(bar, 1);
            root.Children.Add(bar);
            Content = root;
        }
    }
}
