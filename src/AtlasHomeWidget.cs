/*
 * Builds a small borderless, always-on-top card that sums up one SystemHealth snapshot. It shows
 * the score with its status text, three metric rows for free disk, last backup and RAM use, and a
 * button that runs the caller's open action and then closes the card. All content is built in the
 * constructor, but the position is set only in the Loaded handler, once the height that follows
 * the content is known. For a sample snapshot the score and every metric value show a dash, while
 * the status text and colour still come from the snapshot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using AtlasPlatform;

namespace AtlasGuardian
{
    public class AtlasHomeWidget : Window
    {
        public AtlasHomeWidget(SystemHealth h, Action open)
        {
            Title = "ATLAS Home™";
            Width = 300;
            // Width stays fixed at 300 while height follows the content, so the real height is
            // known only after layout, which is why positioning waits for Loaded.
            SizeToContent = SizeToContent.Height;
            WindowStyle = WindowStyle.None;
            // WPF accepts AllowsTransparency only together with WindowStyle.None; with the
            // transparent background, only the rounded card and its shadow are visible.
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
            // Manual placement lets the Left and Top values set in Loaded take effect instead of a
            // system-chosen spot.
            WindowStartupLocation = WindowStartupLocation.Manual;
            Loaded += (s, e) =>
            {
                Rect wa = SystemParameters.WorkArea;
                // Keeps a 12 px gap from the work area's right and bottom edges, which exclude the
                // taskbar; for example, a right edge of 1920 and an actual width of 300 give Left
                // = 1920 - 300 - 12 = 1608.
                Left = wa.Right - ActualWidth - 12;
                Top = wa.Bottom - ActualHeight - 12;
            };

            // The 10 px outer margin leaves transparent room around the card so the unoffset drop
            // shadow can show.
            var card = new Border { Background = AtlasApp.BgCard(), BorderBrush = AtlasApp.BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(16), Padding = new Thickness(16, 14, 16, 16), Margin = new Thickness(10), Effect = new DropShadowEffect { ShadowDepth = 0, BlurRadius = 16, Opacity = 0.3, Color = Colors.Black } };
            var sp = new StackPanel();

            var head = new Grid { Margin = new Thickness(0, 0, 0, 10) };
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            head.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var brand = new StackPanel { Orientation = Orientation.Horizontal };
            brand.Children.Add(AtlasApp.AtlasIcon("\uE80F", "#38BDF8", 14));
            brand.Children.Add(new TextBlock { Text = "ATLAS Home™", FontSize = 13, FontWeight = FontWeights.Bold, Foreground = AtlasApp.TxMain(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            head.Children.Add(brand);
            // The close button sits in the auto-width second column, so the star column before it
            // pushes the button to the right edge.
            var close = new Button { Width = 24, Height = 24, Background = Brushes.Transparent, BorderThickness = new Thickness(0), Template = AtlasApp.BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand, Content = AtlasApp.AtlasIcon("\uE711", null, 10) };
            close.Click += (s, e) => Close();
            Grid.SetColumn(close, 1);
            head.Children.Add(close);
            sp.Children.Add(head);

            var score = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 12) };
            // Concatenating with "" turns the integer score into text; a sample shows "—" instead.
            score.Children.Add(new TextBlock { Text = h.IsSample ? "—" : "" + h.DigitalScore, FontSize = 34, FontWeight = FontWeights.Black, Foreground = AtlasApp.BD(h.StatusColor), VerticalAlignment = VerticalAlignment.Center });
            var st = new StackPanel { Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            st.Children.Add(new TextBlock { Text = "Digital Health", FontSize = 11, Foreground = AtlasApp.TxMuted() });
            st.Children.Add(new TextBlock { Text = h.StatusText, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = AtlasApp.BD(h.StatusColor) });
            score.Children.Add(st);
            sp.Children.Add(score);

            // A DaysSinceBackup below zero reads as never, zero reads as today, and any other
            // value as a count, so 3 gives "3 days ago"; this text appears only when the snapshot
            // is not a sample.
            string backup = h.DaysSinceBackup < 0 ? AtlasApp.T("Never", "ไม่เคย") : h.DaysSinceBackup == 0 ? AtlasApp.T("Today", "วันนี้") : h.DaysSinceBackup + AtlasApp.T(" days ago", " วันที่แล้ว");
            // Each row holds an icon glyph, a label and the value text. Free disk divides
            // megabytes by 1024, so 51200 MB shows as 50 GB, and "F0" rounds the percentage to a
            // whole number, so 23.6 shows as 24.
            string[][] rows = {
                new[] { "\uEDA2", AtlasApp.T("Disk free", "พื้นที่ว่าง"), h.IsSample ? "—" : (h.DiskFreeMB / 1024) + " GB (" + h.DiskFreePercent.ToString("F0") + "%)" },
                new[] { "\uE8B7", AtlasApp.T("Last backup", "Backup ล่าสุด"), h.IsSample ? "—" : backup },
                new[] { "\uE950", "RAM", h.IsSample ? "—" : h.RamUsedPercent.ToString("F0") + "%" }
            };
            foreach (var r in rows)
            {
                // The label goes in the star column and the value in the auto column, so all
                // values line up at the right edge.
                var row = new Grid { Margin = new Thickness(0, 0, 0, 6) };
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                var lbl = new StackPanel { Orientation = Orientation.Horizontal };
                lbl.Children.Add(AtlasApp.AtlasIcon(r[0], "#64748b", 12));
                lbl.Children.Add(new TextBlock { Text = r[1], FontSize = 12, Foreground = AtlasApp.TxSub(), Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                row.Children.Add(lbl);
                var val = new TextBlock { Text = r[2], FontSize = 12, FontWeight = FontWeights.SemiBold, Foreground = AtlasApp.TxMain() };
                Grid.SetColumn(val, 1);
                row.Children.Add(val);
                sp.Children.Add(row);
            }

            var openBtn = AtlasApp.AtlasBtn(AtlasApp.T("Open Guardian", "เปิด Guardian"), "#3B82F6", "#ffffff");
            openBtn.HorizontalAlignment = HorizontalAlignment.Stretch;
            openBtn.Margin = new Thickness(0, 8, 0, 0);
            // The caller's action runs before Close, so if the action throws, the widget stays
            // open.
            openBtn.Click += (s, e) => { open(); Close(); };
            sp.Children.Add(openBtn);

            card.Child = sp;
            Content = card;
        }
    }
}
