/*
 * Builds the home dashboard as a tree of WPF elements. It uses the latest health data, or a sample
 * when none is loaded, plus an optional performance snapshot that takes precedence for CPU, RAM,
 * temperature and health label. Sections are stacked top to bottom in one StackPanel inside a
 * ScrollViewer: greeting, score and assistant cards, five metric tiles, a live monitor strip, care
 * goals, quick actions, a three-card bottom row and flag-controlled weekly cards. While building,
 * it stores the elements that show changing values in fields such as _hubRing, _hubScoreTb and the
 * _hubMet arrays, so they can be reached after this method returns. Clicks are wired to
 * NavigateTo, ToggleFloatAi or OpenDailyBrief.
 */
namespace AtlasGuardian
{
    public partial class MainWindow : AtlasPlatform.AtlasApp
    {
        /// <summary>
        /// Returns a new root Grid on each call and reuses nothing from an earlier build. After it
        /// returns, the fields assigned below point at this call's elements, not at any previous
        /// tree. Helper builders such as BuildGuardianHomeTrustRow and BuildGuardianGoals are
        /// called in on-screen order, and each receives the same health object.
        /// </summary>
        System.Windows.UIElement BuildHubDashboard()
        {
            // When _health is null the view is built from SampleHealth(). Later lines check the
            // IsSample flag on the result to show placeholders (a dash for the score, a slate
            // badge, "Checking…") instead of real score values.
            var sh = _health ?? SampleHealth();
            var perf = _perfSnap;
            // Each live figure takes its value from _perfSnap and falls back to the health object
            // only when the snapshot is null. There is no per-field fallback, so a non-null
            // snapshot with CpuPercent 0 shows 0.
            int cpu = perf != null ? perf.CpuPercent : sh.CpuUsagePercent;
            // The cast to int drops any fraction of the health object's RAM percentage, so 72.9
            // shows as 72.
            int ramUsed = perf != null ? perf.RamUsedPercent : (int)sh.RamUsedPercent;
            // Temperature is shown only when a snapshot exists and reports above zero. It is
            // formatted with no decimal places and a " C" suffix; zero, negative or missing
            // readings all become "N/A".
            string tempStr = perf != null && perf.TempCelsius > 0 ? perf.TempCelsius.ToString("F0") + " C" : "N/A";
            // With a snapshot whose HealthLabel is null the label reads "Good". Without a snapshot
            // it is the health object's StatusText.
            string healthLabel = perf != null ? (perf.HealthLabel ?? "Good") : sh.StatusText;

            // The root is a single-column Grid whose one star column lets the ScrollViewer take
            // the full width.
            var root = new System.Windows.Controls.Grid { Background = BgMain() };
            root.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });

            var scroll = new System.Windows.Controls.ScrollViewer { VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto, Background = BgMain() };
            // The ScrollViewer is kept in _hubScroll so it stays reachable after the tree is
            // returned.
            _hubScroll = scroll;
            // _hubBuiltScore records the score this tree displays. It is int.MinValue when the
            // data is a sample and the ring shows a dash instead of a number.
            _hubBuiltScore = sh.IsSample ? int.MinValue : sh.DigitalScore;

            // Every section is appended to this StackPanel in turn, so the order of the
            // w.Children.Add calls below is the on-screen order.
            var w = new System.Windows.Controls.StackPanel { Margin = new System.Windows.Thickness(24, 20, 20, 24) };

            // ── Personal signature greeting ──
            int hour = System.DateTime.Now.Hour;
            // hour comes from local time. Hours 0–11 pick the morning text, 12–16 the afternoon
            // text and 17–23 the evening text; for example, 16:59 still greets with the afternoon
            // text.
            string greetTime = hour < 12 ? T("Good Morning", "สวัสดีตอนเช้า") : hour < 17 ? T("Good Afternoon", "สวัสดีตอนบ่าย") : T("Good Evening", "สวัสดีตอนเย็น");
            var heroGreeting = new System.Windows.Controls.StackPanel { Margin = new System.Windows.Thickness(0, 0, 0, 18) };
            // The hero greeting stacks three TextBlocks: a wrapping 34-point quote with a fixed
            // 44-pixel LineHeight, a bold 22-point title, and the small time-based greeting line.
            heroGreeting.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("\"Your computer never tells you before something goes wrong...\"", "\"คอมพิวเตอร์ไม่เคยบอกเราก่อนที่ปัญหาจะเกิดขึ้น...\""),
                FontSize = 34, FontFamily = new System.Windows.Media.FontFamily("Georgia"),
                Foreground = TxMain(), TextWrapping = System.Windows.TextWrapping.Wrap,
                LineHeight = 44
            });
            heroGreeting.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = "Guardian™ AI Digital Life Platform",
                FontSize = 22, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxSub(),
                Margin = new System.Windows.Thickness(0, 8, 0, 0)
            });
            // The greeting line joins the time-of-day text, the logged-on user's name from
            // Environment.UserName and a fixed tagline, separated by a comma and a dash.
            heroGreeting.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = greetTime + ", " + System.Environment.UserName + T(" — Guardian is watching what matters, quietly.", " — Guardian กำลังดูแลสิ่งสำคัญแบบไม่รบกวน"),
                FontSize = 12, Foreground = TxMuted(), Margin = new System.Windows.Thickness(0, 6, 0, 0)
            });
            w.Children.Add(heroGreeting);

            // ── Hero Section: health score card + Purple→Navy→Teal assistant card ──
            var heroRow = new System.Windows.Controls.Grid { Margin = new System.Windows.Thickness(0, 0, 0, 16) };
            // The hero row has three columns: the score card in column 0 at 1.35 star, a fixed
            // 14-pixel gap in column 1, and the assistant card in column 2 at 1 star. With 1000
            // pixels available, 986 are shared, giving about 566 and 420 pixels.
            heroRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1.35, System.Windows.GridUnitType.Star) });
            heroRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(14) });
            heroRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });

            // Guardian Intelligence card — Purple→Navy→Teal
            var heroBorder = new System.Windows.Controls.Border
            {
                CornerRadius = new System.Windows.CornerRadius(16),
                ClipToBounds = true,
                Padding = new System.Windows.Thickness(20, 16, 20, 18),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 20, Opacity = 0.18, Color = System.Windows.Media.Color.FromRgb(109, 40, 217) },
                Background = new System.Windows.Media.LinearGradientBrush(
                    new System.Windows.Media.GradientStopCollection {
                        new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(109, 40, 217), 0.0),
                        new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(30, 64, 175), 0.55),
                        new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(14, 116, 144), 1.0) }, 135)
            };
            // The card's drop shadow uses the first gradient colour with zero depth, so it glows
            // evenly around all edges rather than falling to one side.
            var heroInner = new System.Windows.Controls.StackPanel();
            heroInner.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = "Guardian™ AI Assistant",
                FontSize = 11, Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(180, 255, 255, 255)),
                FontWeight = System.Windows.FontWeights.SemiBold,
                Margin = new System.Windows.Thickness(0, 0, 0, 5)
            });
            heroInner.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("How can I help you today?", "วันนี้ให้ผมช่วยดูแลอะไร?"),
                FontSize = 21, FontWeight = System.Windows.FontWeights.Bold,
                Foreground = System.Windows.Media.Brushes.White, TextWrapping = System.Windows.TextWrapping.Wrap,
                Margin = new System.Windows.Thickness(0, 0, 0, 14)
            });
            // The button uses white at alpha 45 for its fill and alpha 80 for its border, which
            // stays translucent over the gradient. Its content is the icon-plus-label panel built
            // next rather than plain text.
            var askBtn = new System.Windows.Controls.Button
            {
                Height = 34, Padding = new System.Windows.Thickness(16, 0, 16, 0),
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(45, 255, 255, 255)),
                BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(80, 255, 255, 255)),
                BorderThickness = new System.Windows.Thickness(1),
                Foreground = System.Windows.Media.Brushes.White, FontWeight = System.Windows.FontWeights.SemiBold, FontSize = 12,
                Template = BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            // The button content is a horizontal panel so icon and label sit side by side. The
            // icon's 8-pixel right margin is the only spacing between them.
            var btnInner = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            var askIcon = AtlasIcon("\uE99A", "#FFFFFF", 14);
            askIcon.Margin = new System.Windows.Thickness(0, 0, 8, 0);
            btnInner.Children.Add(askIcon);
            btnInner.Children.Add(new System.Windows.Controls.TextBlock { Text = T("Ask AI", "ถาม AI"), Foreground = System.Windows.Media.Brushes.White, FontWeight = System.Windows.FontWeights.SemiBold, FontSize = 12, VerticalAlignment = System.Windows.VerticalAlignment.Center });
            askBtn.Content = btnInner;
            // Clicking opens the floating assistant through ToggleFloatAi(true) rather than
            // navigating to a page.
            askBtn.Click += (s, e) => ToggleFloatAi(true);
            heroInner.Children.Add(askBtn);
            heroBorder.Child = heroInner;
            // The assistant card is added to heroRow before the score card but placed in column 2.
            // The order of Grid children only affects which element draws on top where they
            // overlap, not which column they occupy.
            System.Windows.Controls.Grid.SetColumn(heroBorder, 2);
            heroRow.Children.Add(heroBorder);

            // Tier badge color (semantic): neutral slate when sample, else tier color
            var tgColor = sh.IsSample ? "#64748b" : HealthTierColor(sh.DigitalScore);
            // tgColor and tgLabel both depend on IsSample. A sample shows slate "#64748b" and the
            // "Checking…" text; otherwise HealthTierColor and HealthTierName map DigitalScore to
            // the tier's colour and name. The same colour feeds both the inner ring and the tier
            // text, keeping them in step.
            var tgLabel = sh.IsSample ? T("Checking…", "กำลังตรวจ…") : HealthTierName(sh.DigitalScore);

            // Health Status card
            var hpCard = new System.Windows.Controls.Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(16), Padding = new System.Windows.Thickness(22),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 12, Opacity = 0.06, Color = System.Windows.Media.Colors.Black }
            };
            var hpInner = new System.Windows.Controls.StackPanel();

            // Label row
            var hpLabel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 10) };
            // The label row is a horizontal StackPanel holding one TextBlock. It is added to
            // hpInner before the ring row so it sits above it.
            hpLabel.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("ATLAS Health Score™", "ATLAS Health Score™"), FontSize = 11, FontWeight = System.Windows.FontWeights.SemiBold,
                Foreground = TxSub()
            });
            hpInner.Children.Add(hpLabel);

            // Content row: ring + stats
            var hpRow = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = System.Windows.VerticalAlignment.Center };

            // Score ring — semantic tier ring
            var ringWrap = new System.Windows.Controls.Grid { Width = 158, Height = 158, Margin = new System.Windows.Thickness(0, 0, 24, 0) };
            // The score ring is three circles layered in one Grid cell, with later children
            // drawing over earlier ones. First comes a 152-pixel track whose colour follows
            // _isDark, then a 152-pixel gold ring at 0.9 opacity covering the same area, then a
            // 122-pixel tier-coloured ring. Each CornerRadius is half the element's size (76, 61),
            // which turns the rounded Border into a full circle.
            ringWrap.Children.Add(new System.Windows.Controls.Border
            {
                Width = 152, Height = 152, CornerRadius = new System.Windows.CornerRadius(76),
                BorderBrush = BD(_isDark ? "#1e293b" : "#E7ECF4"), BorderThickness = new System.Windows.Thickness(11),
                Background = System.Windows.Media.Brushes.Transparent
            });
            ringWrap.Children.Add(new System.Windows.Controls.Border
            {
                Width = 152, Height = 152, CornerRadius = new System.Windows.CornerRadius(76),
                BorderBrush = BD("#f7d56b"), BorderThickness = new System.Windows.Thickness(11),
                Background = System.Windows.Media.Brushes.Transparent,
                Opacity = 0.9
            });
            // _hubRing keeps the tier-coloured ring so its BorderBrush can be changed after the
            // build without rebuilding the tree.
            _hubRing = new System.Windows.Controls.Border { Width = 122, Height = 122, CornerRadius = new System.Windows.CornerRadius(61), BorderBrush = BD(tgColor), BorderThickness = new System.Windows.Thickness(8), Background = BD(_isDark ? "#111827" : "#ffffff") };
            ringWrap.Children.Add(_hubRing);
            // The centre shows DigitalScore as text, or an em dash for sample data. It is added
            // last so it draws on top of all three rings.
            _hubScoreTb = new System.Windows.Controls.TextBlock { Text = sh.IsSample ? "—" : sh.DigitalScore.ToString(), FontSize = 46, FontWeight = System.Windows.FontWeights.Black, Foreground = BD(_isDark ? "#ffffff" : "#0f172a"), HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = System.Windows.VerticalAlignment.Center };
            ringWrap.Children.Add(_hubScoreTb);
            hpRow.Children.Add(ringWrap);

            // Health detail
            var hpStack = new System.Windows.Controls.StackPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center };
            // _hubTierTb holds the tier name beside the ring and uses the same tgColor as
            // _hubRing.
            _hubTierTb = new System.Windows.Controls.TextBlock { Text = tgLabel, FontSize = 28, FontWeight = System.Windows.FontWeights.Black, Foreground = BD(tgColor) };
            hpStack.Children.Add(_hubTierTb);
            hpStack.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("Guardian turns signals into clear care decisions before small problems become daily friction.", "Guardian แปลงสัญญาณของเครื่องเป็นคำแนะนำที่เข้าใจง่าย ก่อนปัญหาเล็ก ๆ จะกลายเป็นเรื่องกวนใจทุกวัน"),
                FontSize = 12, Foreground = TxSub(), Margin = new System.Windows.Thickness(0, 5, 0, 10), TextWrapping = System.Windows.TextWrapping.Wrap, LineHeight = 20, MaxWidth = 390
            });
            var viewDetailsBtn = new System.Windows.Controls.Button
            {
                Content = T("View Details  →", "ดูรายละเอียด  →"), Background = System.Windows.Media.Brushes.Transparent, BorderThickness = new System.Windows.Thickness(0),
                Foreground = BD("#3B82F6"), FontSize = 11, FontWeight = System.Windows.FontWeights.SemiBold,
                Template = BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Padding = new System.Windows.Thickness(0)
            };
            // "View Details" opens the "Security" page.
            viewDetailsBtn.Click += (s, e) => NavigateTo("Security");
            hpStack.Children.Add(viewDetailsBtn);
            hpRow.Children.Add(hpStack);

            hpInner.Children.Add(hpRow);
            hpCard.Child = hpInner;
            System.Windows.Controls.Grid.SetColumn(hpCard, 0);
            heroRow.Children.Add(hpCard);

            w.Children.Add(heroRow);

            // ── Quick Stats row ──
            var qsRow = new System.Windows.Controls.Grid { Margin = new System.Windows.Thickness(0, 0, 0, 16) };
            // Five tiles need nine columns. Each pass adds a star column, and passes 0 to 3 also
            // add an 8-pixel gap, so tiles land on even columns 0, 2, 4, 6, 8 and gaps on odd
            // columns 1, 3, 5, 7.
            for (int qi = 0; qi < 5; qi++)
            {
                qsRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                if (qi < 4) qsRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(8) });
            }
            // The metric index passed to HubMetVal, HubMetSub and HubMetPct ties each tile to its
            // data: 0 Storage, 1 Backup, 2 Security, 3 Performance, 4 Memory. Reordering these
            // rows without changing the index arguments would mislabel tiles. Val and Pct also
            // receive the cpu and ramUsed values chosen above.
            var metrics = new[] {
                new { Icon = "\uE958", Label = T("Storage", "พื้นที่"),     Val = HubMetVal(sh, 0, cpu, ramUsed), Sub = HubMetSub(sh, 0), Color = "#3B82F6", Pct = HubMetPct(sh, 0, cpu, ramUsed) },
                new { Icon = "\uE8B7", Label = T("Backup", "แบคอัป"),      Val = HubMetVal(sh, 1, cpu, ramUsed), Sub = HubMetSub(sh, 1), Color = "#10B981", Pct = HubMetPct(sh, 1, cpu, ramUsed) },
                new { Icon = "\uE72E", Label = T("Security", "ความปลอดภัย"),   Val = HubMetVal(sh, 2, cpu, ramUsed), Sub = HubMetSub(sh, 2), Color = "#EF4444", Pct = HubMetPct(sh, 2, cpu, ramUsed) },
                new { Icon = "\uE770", Label = T("Performance", "ประสิทธิภาพ"), Val = HubMetVal(sh, 3, cpu, ramUsed), Sub = HubMetSub(sh, 3), Color = "#F59E0B", Pct = HubMetPct(sh, 3, cpu, ramUsed) },
                new { Icon = "\uE950", Label = T("Memory", "หน่วยความจำ"),Val = HubMetVal(sh, 4, cpu, ramUsed), Sub = HubMetSub(sh, 4), Color = "#8B5CF6", Pct = HubMetPct(sh, 4, cpu, ramUsed) },
            };
            // The three arrays are sized from metrics.Length and filled by tileIndex in metrics
            // order, so slot i of _hubMetVal, _hubMetSub and _hubMetBar all belong to the same
            // tile. Each build replaces them with new arrays.
            _hubMetVal = new System.Windows.Controls.TextBlock[metrics.Length];
            _hubMetSub = new System.Windows.Controls.TextBlock[metrics.Length];
            _hubMetBar = new System.Windows.Controls.Grid[metrics.Length];
            int tileIndex = 0;
            foreach (var m in metrics)
            {
                // The bar percentage is clamped to 0–100 before drawing, so a Pct of 130 draws as
                // 100 and −5 as 0. The Val text is not clamped.
                int plainPct = System.Math.Max(0, System.Math.Min(100, m.Pct));
                var tileBorder = new System.Windows.Controls.Border
                {
                    Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                    CornerRadius = new System.Windows.CornerRadius(16), Padding = new System.Windows.Thickness(14),
                    Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black }
                };
                var qsInner = new System.Windows.Controls.StackPanel();
                // ColorConverter parses the tile's hex colour so its red, green and blue parts can
                // be reused. The icon box gets the same hue at alpha 22 of 255, about a 9 percent
                // tint, while the icon itself uses the full colour string.
                var iconColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(m.Color);
                var iconBox = new System.Windows.Controls.Border { Width = 36, Height = 36, CornerRadius = new System.Windows.CornerRadius(10), Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(22, iconColor.R, iconColor.G, iconColor.B)), Margin = new System.Windows.Thickness(0, 0, 0, 8) };
                iconBox.Child = AtlasIcon(m.Icon, m.Color, 16);
                qsInner.Children.Add(iconBox);
                qsInner.Children.Add(new System.Windows.Controls.TextBlock { Text = m.Label, FontSize = 10, Foreground = TxSub(), FontWeight = System.Windows.FontWeights.SemiBold, Margin = new System.Windows.Thickness(0, 0, 0, 2) });
                var tileVal = new System.Windows.Controls.TextBlock { Text = m.Val, FontSize = 20, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxMain(), Margin = new System.Windows.Thickness(0, 0, 0, 1) };
                var tileSub = new System.Windows.Controls.TextBlock { Text = m.Sub, FontSize = 10, Foreground = TxSub(), Margin = new System.Windows.Thickness(0, 0, 0, 8), TextWrapping = System.Windows.TextWrapping.Wrap };
                qsInner.Children.Add(tileVal);
                qsInner.Children.Add(tileSub);
                // Status bar
                var bar = new System.Windows.Controls.Grid { Height = 5, Margin = new System.Windows.Thickness(0, 0, 0, 2) };
                // FillHubBar receives the clamped percentage and the tile colour and fills the
                // 5-pixel-high Grid. The same Grid is stored in _hubMetBar so it can be reached
                // later.
                FillHubBar(bar, plainPct, m.Color);
                qsInner.Children.Add(bar);
                _hubMetVal[tileIndex] = tileVal;
                _hubMetSub[tileIndex] = tileSub;
                _hubMetBar[tileIndex] = bar;
                tileBorder.Child = qsInner;
                // tileIndex * 2 skips the gap columns; for example, tile 3 goes to column 6.
                System.Windows.Controls.Grid.SetColumn(tileBorder, tileIndex * 2);
                qsRow.Children.Add(tileBorder);
                tileIndex++;
            }
            w.Children.Add(qsRow);

            // ── Real-Time PC Monitor (slim compact strip — Home is overview, Performance owns the gauges) ──
            var monCard = new System.Windows.Controls.Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(16), Padding = new System.Windows.Thickness(18, 14, 18, 14),
                Margin = new System.Windows.Thickness(0, 0, 0, 20),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black },
                Cursor = System.Windows.Input.Cursors.Hand
            };
            // Releasing the left button anywhere on the monitor card navigates to "Performance".
            monCard.MouseLeftButtonUp += (s, e) => NavigateTo("Performance");
            // _monLivePanel refers to the same Border as monCard. This field is what gets added to
            // the page at the end of the section.
            _monLivePanel = monCard;
            var monStack = new System.Windows.Controls.StackPanel();

            // Header
            var monHeader = new System.Windows.Controls.Grid { Margin = new System.Windows.Thickness(0, 0, 0, 10) };
            monHeader.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = System.Windows.GridLength.Auto });
            monHeader.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
            // Header column 0 is Auto, so it takes only the 8-pixel dot plus its right margin and
            // leaves the star column for the title.
            var monDot = new System.Windows.Controls.Border { Width = 8, Height = 8, CornerRadius = new System.Windows.CornerRadius(4), Background = BD("#10B981"), Margin = new System.Windows.Thickness(0, 0, 8, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center };
            System.Windows.Controls.Grid.SetColumn(monDot, 0);
            monHeader.Children.Add(monDot);
            var monTitle = new System.Windows.Controls.TextBlock { Text = T("Guardian Monitor Live", "Guardian Monitor Live"), FontSize = 12, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxMain(), VerticalAlignment = System.Windows.VerticalAlignment.Center };
            System.Windows.Controls.Grid.SetColumn(monTitle, 1);
            monHeader.Children.Add(monTitle);
            monStack.Children.Add(monHeader);

            // A WrapPanel lets the four readings and the link move to a second line when the card
            // is narrow, instead of being cut off.
            var monMetricsRow = new System.Windows.Controls.WrapPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            // CPU colour bands are above 80 red, above 60 amber and otherwise green. RAM on the
            // next line uses higher bands: above 85 red, above 70 amber and otherwise sky blue. So
            // 65 shows amber for CPU but sky blue for RAM.
            _monLiveCpu = new System.Windows.Controls.TextBlock { Text = "CPU " + cpu + "%", FontSize = 11, Foreground = B(cpu > 80 ? "#ef4444" : cpu > 60 ? "#f59e0b" : "#22c55e"), Margin = new System.Windows.Thickness(0, 0, 24, 0) };
            _monLiveRam = new System.Windows.Controls.TextBlock { Text = "RAM " + ramUsed + "%", FontSize = 11, Foreground = B(ramUsed > 85 ? "#ef4444" : ramUsed > 70 ? "#f59e0b" : "#38bdf8"), Margin = new System.Windows.Thickness(0, 0, 24, 0) };
            // The temperature text always uses the secondary text colour, and the health text
            // below always uses a fixed green, whatever their values.
            _monLiveTemp = new System.Windows.Controls.TextBlock { Text = "Temp " + tempStr, FontSize = 11, Foreground = TxSub(), Margin = new System.Windows.Thickness(0, 0, 24, 0) };
            _monLiveHealth = new System.Windows.Controls.TextBlock { Text = "Health " + healthLabel, FontSize = 11, Foreground = BD("#10B981"), Margin = new System.Windows.Thickness(0, 0, 24, 0) };
            monMetricsRow.Children.Add(_monLiveCpu);
            monMetricsRow.Children.Add(_monLiveRam);
            monMetricsRow.Children.Add(_monLiveTemp);
            monMetricsRow.Children.Add(_monLiveHealth);

            // The link text has its own handler that opens "Performance", the same page the card
            // opens.
            var perfOpenHint = new System.Windows.Controls.TextBlock { Text = T("Open Performance ->", "เปิดประสิทธิภาพ ->"), FontSize = 11, FontWeight = System.Windows.FontWeights.SemiBold, Foreground = BD("#3B82F6"), Cursor = System.Windows.Input.Cursors.Hand };
            perfOpenHint.MouseLeftButtonUp += (s, e) => NavigateTo("Performance");
            monMetricsRow.Children.Add(perfOpenHint);
            monStack.Children.Add(monMetricsRow);

            // Top memory process
            if (_perfProcesses.Count > 0)
            {
                // Only the first entry of _perfProcesses is shown, labelled as top memory, and the
                // line appears only when the list has at least one entry. "N0" formats MemMB with
                // no decimals and group separators for the current culture.
                var top = _perfProcesses[0];
                monStack.Children.Add(new System.Windows.Controls.TextBlock
                {
                    Text = T("Top memory: ", "ใช้ RAM สูงสุด: ") + top.Name + "  " + top.MemMB.ToString("N0") + " MB",
                    FontSize = 10, Foreground = TxMuted(),
                    Margin = new System.Windows.Thickness(0, 8, 0, 0)
                });
            }

            monCard.Child = monStack;
            // Adding _monLivePanel, which is monCard, after its Child is set completes the monitor
            // strip. Next come the trust row, the cloud card and, when CloudFlag returns true for
            // "proactiveCare", the proactive insight card.
            w.Children.Add(_monLivePanel);

            // ── Guardian™ Trust & Health Controls ──
            w.Children.Add(BuildGuardianHomeTrustRow(sh));

            // ── Guardian™ Cloud & Subscription ──
            w.Children.Add(BuildGuardianCloudCard());

            // ── Proactive Insight ──
            if (CloudFlag("proactiveCare", true)) w.Children.Add(BuildProactiveInsightCard(sh));

            // ── Guardian Care Plan — daily care goals ──
            var goals = BuildGuardianGoals(sh);
            // goals comes from BuildGuardianGoals(sh). Each item supplies Done, Color, Icon,
            // Title, Reason and NavTarget, which drive the care card built here.
            var goalCard = new System.Windows.Controls.Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(18), Padding = new System.Windows.Thickness(22, 18, 22, 18),
                Margin = new System.Windows.Thickness(0, 0, 0, 18),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black }
            };
            var goalStack = new System.Windows.Controls.StackPanel();
            var goalHeader = new System.Windows.Controls.Grid { Margin = new System.Windows.Thickness(0, 0, 0, 12) };
            goalHeader.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
            goalHeader.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = System.Windows.GridLength.Auto });
            var goalTitles = new System.Windows.Controls.StackPanel();
            goalTitles.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = "Guardian Care™", FontSize = 18, FontWeight = System.Windows.FontWeights.Black, Foreground = TxMain()
            });
            goalTitles.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("Take care of your computer every day.", "ดูแลคอมพิวเตอร์ของคุณทุกวัน โดยไม่รบกวนเกินจำเป็น"), FontSize = 12, Foreground = TxSub(),
                Margin = new System.Windows.Thickness(0, 4, 0, 0)
            });
            goalHeader.Children.Add(goalTitles);
            // goalDone counts the items with Done set. The badge turns green only when goalDone
            // equals goals.Count and is blue otherwise; for example, 2 of 3 reads "2/3 done" in
            // blue. An empty goal list gives 0 == 0 and so a green "0/0 done".
            int goalDone = System.Linq.Enumerable.Count(goals, gp => gp.Done);
            var goalBadge = new System.Windows.Controls.Border
            {
                Background = Ba(goalDone == goals.Count ? "#22c55e" : "#3B82F6", 32),
                BorderBrush = Ba(goalDone == goals.Count ? "#22c55e" : "#3B82F6", 85),
                BorderThickness = new System.Windows.Thickness(1), CornerRadius = new System.Windows.CornerRadius(8),
                Padding = new System.Windows.Thickness(10, 4, 10, 4)
            };
            // The badge text colour follows the same all-done test: green when complete and
            // "#38bdf8" otherwise.
            goalBadge.Child = new System.Windows.Controls.TextBlock
            {
                Text = goalDone + "/" + goals.Count + T(" done", " สำเร็จ"),
                Foreground = B(goalDone == goals.Count ? "#22c55e" : "#38bdf8"),
                FontSize = 11, FontWeight = System.Windows.FontWeights.Bold
            };
            System.Windows.Controls.Grid.SetColumn(goalBadge, 1);
            goalHeader.Children.Add(goalBadge);
            goalStack.Children.Add(goalHeader);

            var goalGrid = new System.Windows.Controls.WrapPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
            // Each goal becomes a clickable tile in a WrapPanel. MinWidth 245 makes tiles wrap to
            // a new line once a row cannot fit another 245-pixel tile plus its 14-pixel right
            // margin.
            foreach (var g in goals)
            {
                var goalItem = new System.Windows.Controls.Border
                {
                    Background = BD(_isDark ? "#0b1220" : "#F8FAFC"),
                    BorderBrush = Ba(g.Done ? "#22c55e" : g.Color, g.Done ? (byte)68 : (byte)102),
                    BorderThickness = new System.Windows.Thickness(1), CornerRadius = new System.Windows.CornerRadius(14),
                    Padding = new System.Windows.Thickness(14, 12, 14, 12), Margin = new System.Windows.Thickness(0, 0, 14, 10),
                    MinWidth = 245, Cursor = System.Windows.Input.Cursors.Hand
                };
                // The tile's inner Grid has two Auto columns for the checkbox and icon, then a
                // star column so the title and reason take the remaining width and can wrap.
                var goalItemGrid = new System.Windows.Controls.Grid();
                goalItemGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = System.Windows.GridLength.Auto });
                goalItemGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = System.Windows.GridLength.Auto });
                goalItemGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                // Checkbox
                var checkBox = new System.Windows.Controls.Border
                {
                    Width = 24, Height = 24, CornerRadius = new System.Windows.CornerRadius(6),
                    Background = Ba(g.Done ? "#22c55e" : "#1e3a5f", g.Done ? (byte)40 : (byte)53),
                    BorderBrush = Ba(g.Done ? "#22c55e" : "#3B82F6", 119), BorderThickness = new System.Windows.Thickness(1),
                    Margin = new System.Windows.Thickness(0, 0, 12, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                // Done swaps the checkbox glyph and turns the checkbox, the icon and the tile
                // border green. Tiles not yet done use the goal's own colour.
                checkBox.Child = AtlasIcon(g.Done ? "\uE73E" : "\uE70D", g.Done ? "#22c55e" : "#64748b", 12);
                goalItemGrid.Children.Add(checkBox);
                // Icon
                var goalIcon = new System.Windows.Controls.Border
                {
                    Width = 42, Height = 42, CornerRadius = new System.Windows.CornerRadius(12),
                    Background = Ba(g.Done ? "#22c55e" : g.Color, 34),
                    Margin = new System.Windows.Thickness(0, 0, 12, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center
                };
                var gIcon = AtlasIcon(g.Icon, g.Done ? "#22c55e" : g.Color, 18);
                goalIcon.Child = gIcon;
                System.Windows.Controls.Grid.SetColumn(goalIcon, 1);
                goalItemGrid.Children.Add(goalIcon);
                // Content
                var goalContent = new System.Windows.Controls.StackPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center };
                goalContent.Children.Add(new System.Windows.Controls.TextBlock
                {
                    Text = g.Title, FontSize = 13, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxMain()
                });
                goalContent.Children.Add(new System.Windows.Controls.TextBlock
                {
                    Text = g.Reason, FontSize = 11, Foreground = TxMuted(),
                    TextWrapping = System.Windows.TextWrapping.Wrap, Margin = new System.Windows.Thickness(0, 2, 0, 0)
                });
                System.Windows.Controls.Grid.SetColumn(goalContent, 2);
                goalItemGrid.Children.Add(goalContent);
                goalItem.Child = goalItemGrid;
                // The lambda captures g from this iteration of the foreach, so each tile navigates
                // to its own goal's NavTarget.
                goalItem.MouseLeftButtonUp += (s, e) => NavigateTo(g.NavTarget);
                goalGrid.Children.Add(goalItem);
            }
            goalStack.Children.Add(goalGrid);
            // A fixed footnote closes the care card after the goal tiles.
            goalStack.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("Guardian Care: every recommendation has a reason, and quiet days are allowed.", "Guardian Care: ทุกคำแนะนำต้องมีเหตุผล และวันที่ไม่ต้องทำอะไรก็ถือว่าดี"),
                FontSize = 10, Foreground = TxMuted(), TextWrapping = System.Windows.TextWrapping.Wrap, Margin = new System.Windows.Thickness(0, 2, 0, 0)
            });
            // goalCard is added after the flag-controlled proactive card, so the care plan follows
            // it when shown and follows the cloud card otherwise.
            goalCard.Child = goalStack;
            w.Children.Add(goalCard);

            // ── Quick Actions ──
            w.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("Quick Actions", "ดำเนินการด่วน"), FontSize = 13, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxMain(),
                Margin = new System.Windows.Thickness(0, 0, 0, 10)
            });
            // Quick action tiles sit in a WrapPanel with MinWidth 110, so on a narrow window they
            // continue on further lines.
            var actionsRow = new System.Windows.Controls.WrapPanel { Margin = new System.Windows.Thickness(0, 0, 0, 18) };
            // Nav holds the page key for each tile. "DailyBrief" is handled specially in the click
            // handler below; the others go to NavigateTo.
            var actions = new[] {
                new { Icon = "\uE89E", Label = T("Daily Brief", "Daily Brief"), Sub = T("Today summary", "สรุปวันนี้"), Color = "#F59E0B", Nav = "DailyBrief" },
                new { Icon = "\uE770", Label = T("Performance", "Performance"), Sub = T("CPU & monitor", "CPU และระบบ"), Color = "#38BDF8", Nav = "Performance" },
                new { Icon = "\uE958", Label = T("Disk Health", "Disk Health"), Sub = T("Drive status", "สถานะดิสก์"), Color = "#22C55E", Nav = "DiskHealth" },
                new { Icon = "\uE7F7", Label = T("Notifications", "Notifications"), Sub = T("Recent alerts", "แจ้งเตือนล่าสุด"), Color = "#8B5CF6", Nav = "Notifications" },
                new { Icon = "\uE99A", Label = T("Ask Guardian", "Ask Guardian"), Sub = T("AI guidance", "ถาม AI"), Color = "#A855F7", Nav = "AiAdvisor" },
            };
            foreach (var a in actions)
            {
                var actBtn = new System.Windows.Controls.Border
                {
                    Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                    CornerRadius = new System.Windows.CornerRadius(14), Padding = new System.Windows.Thickness(14, 12, 14, 12),
                    Margin = new System.Windows.Thickness(0, 0, 10, 6), MinWidth = 110, Cursor = System.Windows.Input.Cursors.Hand,
                    Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 8, Opacity = 0.05, Color = System.Windows.Media.Colors.Black }
                };
                var actStack = new System.Windows.Controls.StackPanel();
                // As with the metric tiles, the hex colour is parsed once so its RGB parts can
                // tint the icon box at alpha 22, while the glyph uses the full colour.
                var actColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(a.Color);
                var actIcon = new System.Windows.Controls.Border { Width = 34, Height = 34, CornerRadius = new System.Windows.CornerRadius(10), Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(22, actColor.R, actColor.G, actColor.B)), Margin = new System.Windows.Thickness(0, 0, 0, 8) };
                actIcon.Child = AtlasIcon(a.Icon, a.Color, 15);
                actStack.Children.Add(actIcon);
                actStack.Children.Add(new System.Windows.Controls.TextBlock { Text = a.Label, FontSize = 12, FontWeight = System.Windows.FontWeights.SemiBold, Foreground = TxMain(), Margin = new System.Windows.Thickness(0, 0, 0, 2) });
                actStack.Children.Add(new System.Windows.Controls.TextBlock { Text = a.Sub, FontSize = 10, Foreground = TxMuted() });
                actBtn.Child = actStack;
                // Hovering sets the border to blue, and leaving calls BgBdr() again. The tile
                // therefore returns to the current theme border rather than to a stored earlier
                // brush.
                actBtn.MouseEnter += (s, e) => actBtn.BorderBrush = BD("#3B82F6");
                actBtn.MouseLeave += (s, e) => actBtn.BorderBrush = BgBdr();
                // The Daily Brief tile calls OpenDailyBrief(true) instead of navigating. Every
                // other tile passes its Nav key to NavigateTo.
                actBtn.MouseLeftButtonUp += (ss, ee) => {
                    if (a.Nav == "DailyBrief") OpenDailyBrief(true); else NavigateTo(a.Nav);
                };
                actionsRow.Children.Add(actBtn);
            }
            w.Children.Add(actionsRow);

            // ── Recent Activity + AI Suggestion + Device ──
            var bottomRow = new System.Windows.Controls.Grid();
            // Bottom row columns are 1, 1.2 and 0.85 stars, with 10-pixel gaps in columns 1 and 3,
            // and cards sit in columns 0, 2 and 4. With 1000 pixels, 980 are shared over 3.05 star
            // units, giving about 321, 386 and 273 pixels.
            bottomRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
            bottomRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(10) });
            bottomRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1.2, System.Windows.GridUnitType.Star) });
            bottomRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(10) });
            bottomRow.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(0.85, System.Windows.GridUnitType.Star) });

            // Recent Activity (left)
            var recentActBorder = new System.Windows.Controls.Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(16), Padding = new System.Windows.Thickness(16),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black }
            };
            var recentActInner = new System.Windows.Controls.StackPanel();
            var recentActHeader = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 12) };
            recentActHeader.Children.Add(new System.Windows.Controls.TextBlock { Text = T("Recent Activity", "กิจกรรมล่าสุด"), FontSize = 12, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxMain() });
            recentActInner.Children.Add(recentActHeader);

            // Recent activity shows up to the first four entries of _notifs, each reduced to a
            // two-string array of Title and When. If _notifs is empty, three fixed sample entries
            // are shown instead. Either way ri[0] is the headline and ri[1] the time text in the
            // loop below.
            var recentItems = _notifs.Count > 0
                ? System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Take(_notifs, 4), n => new[] { n.Title, n.When }))
                : new[] { new[]{ T("Guardian health scan completed", "Guardian ตรวจสุขภาพเครื่องแล้ว"), T("Just now", "เมื่อสักครู่") }, new[]{ T("Disk health checked", "ตรวจสุขภาพดิสก์แล้ว"), T("5 hours ago", "5 ชั่วโมงที่แล้ว") }, new[]{ T("Security status reviewed", "ตรวจสถานะความปลอดภัยแล้ว"), T("Yesterday", "เมื่อวาน") } };
            foreach (var ri in recentItems)
            {
                var riPanel = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 8) };
                // Each activity row gets the same green dot. It is top-aligned with a 4-pixel top
                // margin so it lines up with the headline instead of centring between headline and
                // time.
                riPanel.Children.Add(new System.Windows.Controls.Border { Width = 7, Height = 7, CornerRadius = new System.Windows.CornerRadius(4), Background = BD("#22c55e"), Margin = new System.Windows.Thickness(0, 4, 8, 0), VerticalAlignment = System.Windows.VerticalAlignment.Top });
                var riText = new System.Windows.Controls.StackPanel();
                riText.Children.Add(new System.Windows.Controls.TextBlock { Text = ri[0], FontSize = 11, Foreground = TxMain() });
                riText.Children.Add(new System.Windows.Controls.TextBlock { Text = ri[1], FontSize = 10, Foreground = TxSub() });
                riPanel.Children.Add(riText);
                recentActInner.Children.Add(riPanel);
            }
            var viewAllBtn = new System.Windows.Controls.Button
            {
                Content = T("View All →", "ดูทั้งหมด →"), Background = System.Windows.Media.Brushes.Transparent, BorderThickness = new System.Windows.Thickness(0),
                Foreground = BD("#3B82F6"), FontSize = 11, FontWeight = System.Windows.FontWeights.SemiBold,
                Template = BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Padding = new System.Windows.Thickness(0),
                Margin = new System.Windows.Thickness(0, 4, 0, 0)
            };
            // "View All" opens the "Notifications" page whether or not real entries were listed.
            viewAllBtn.Click += (s, e) => NavigateTo("Notifications");
            recentActInner.Children.Add(viewAllBtn);
            recentActBorder.Child = recentActInner;
            System.Windows.Controls.Grid.SetColumn(recentActBorder, 0);
            bottomRow.Children.Add(recentActBorder);

            // ── AI Suggestion card (center) ──
            var aiSugBorder = new System.Windows.Controls.Border
            {
                CornerRadius = new System.Windows.CornerRadius(16), ClipToBounds = true, Padding = new System.Windows.Thickness(18, 14, 18, 14),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 16, Opacity = 0.12, Color = System.Windows.Media.Color.FromRgb(30, 64, 175) },
                Background = new System.Windows.Media.LinearGradientBrush(
                    new System.Windows.Media.GradientStopCollection { new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(37, 99, 235), 0), new System.Windows.Media.GradientStop(System.Windows.Media.Color.FromRgb(124, 58, 237), 1) }, 135)
            };
            // The suggestion card's gradient runs between two colours at a 135-degree angle, and
            // its text is white or translucent white so it reads on top of it.
            var aiSugInner = new System.Windows.Controls.StackPanel();
            aiSugInner.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = T("Guardian Care™", "Guardian Care™"), FontSize = 10, Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(190, 255, 255, 255)),
                FontWeight = System.Windows.FontWeights.SemiBold, Margin = new System.Windows.Thickness(0, 0, 0, 8)
            });
            // Up to two suggestions built from the current health snapshot.
            var aiSugItems = BuildAiSuggestions(sh);
            // At most two suggestions are rendered even if BuildAiSuggestions returns more; with
            // none, the card shows only its heading. Each suggestion is a string array read as [0]
            // message, [1] button caption, [2] page key and [3] colour string.
            int aiSugCount = System.Math.Min(aiSugItems.Count, 2);
            for (int i = 0; i < aiSugCount; i++)
            {
                var sg = aiSugItems[i];
                var aiSugRow = new System.Windows.Controls.StackPanel();
                // Only rows before the last get a 10-pixel bottom margin and a divider after them,
                // so a single suggestion has neither.
                aiSugRow.Margin = new System.Windows.Thickness(0, 0, 0, i < aiSugCount - 1 ? 10 : 0);
                aiSugRow.Children.Add(new System.Windows.Controls.TextBlock { Text = sg[0], FontSize = 11, Foreground = System.Windows.Media.Brushes.White, TextWrapping = System.Windows.TextWrapping.Wrap, LineHeight = 17, Margin = new System.Windows.Thickness(0, 0, 0, 6) });
                // The button's text colour is parsed from sg[3] with ColorConverter, which throws
                // on a string it cannot parse. That element must therefore be a colour string the
                // converter accepts, such as "#RRGGBB".
                var aiSugBtn = new System.Windows.Controls.Button
                {
                    Content = sg[1], Height = 28, Padding = new System.Windows.Thickness(12, 0, 12, 0),
                    Background = System.Windows.Media.Brushes.White, BorderThickness = new System.Windows.Thickness(0),
                    Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(sg[3])),
                    FontWeight = System.Windows.FontWeights.Bold, FontSize = 11,
                    Template = BtnTemplate(), Cursor = System.Windows.Input.Cursors.Hand,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };
                // sg is declared inside the loop body, so each button's lambda navigates to its
                // own suggestion's sg[2].
                aiSugBtn.Click += (s, e) => NavigateTo(sg[2]);
                aiSugRow.Children.Add(aiSugBtn);
                aiSugInner.Children.Add(aiSugRow);
                if (i < aiSugCount - 1) aiSugInner.Children.Add(new System.Windows.Controls.Border { Height = 1, Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 255, 255, 255)), Margin = new System.Windows.Thickness(0, 0, 0, 10) });
            }
            aiSugBorder.Child = aiSugInner;
            System.Windows.Controls.Grid.SetColumn(aiSugBorder, 2);
            bottomRow.Children.Add(aiSugBorder);

            // Device Center (right)
            var devCenterBorder = new System.Windows.Controls.Border
            {
                Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new System.Windows.Thickness(1),
                CornerRadius = new System.Windows.CornerRadius(16), Padding = new System.Windows.Thickness(14),
                Effect = new System.Windows.Media.Effects.DropShadowEffect { ShadowDepth = 0, BlurRadius = 10, Opacity = 0.06, Color = System.Windows.Media.Colors.Black }
            };
            var devCenterInner = new System.Windows.Controls.StackPanel();
            var devCenterHeader = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 12) };
            devCenterHeader.Children.Add(new System.Windows.Controls.TextBlock { Text = T("Device Center", "อุปกรณ์"), FontSize = 12, FontWeight = System.Windows.FontWeights.Bold, Foreground = TxMain() });
            devCenterInner.Children.Add(devCenterHeader);
            // The device list has two fixed rows. The first is this machine, named from
            // sh.DeviceName, or Environment.MachineName when that is null. The second is a cloud
            // sync row whose name and "Synced" status are fixed strings, not read from any state.
            var devices = new[] {
                new { Icon = "\uE7EF", Name = sh.DeviceName ?? System.Environment.MachineName, Status = T("This device", "อุปกรณ์นี้"), Color = "#22c55e" },
                new { Icon = "\uE7EE", Name = "OneDrive", Status = T("Synced", "Synced"), Color = "#3B82F6" },
            };
            foreach (var dv in devices)
            {
                var dvRow = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new System.Windows.Thickness(0, 0, 0, 8) };
                // Every device icon uses slate "#64748b"; only the status dot and status text take
                // the row's Color.
                var dvIcon = new System.Windows.Controls.Border { Width = 30, Height = 30, CornerRadius = new System.Windows.CornerRadius(8), Background = BD(_isDark ? "#1e293b" : "#F1F5F9"), Margin = new System.Windows.Thickness(0, 0, 8, 0) };
                dvIcon.Child = AtlasIcon(dv.Icon, "#64748b", 13);
                dvRow.Children.Add(dvIcon);
                var dvText = new System.Windows.Controls.StackPanel { VerticalAlignment = System.Windows.VerticalAlignment.Center };
                dvText.Children.Add(new System.Windows.Controls.TextBlock { Text = dv.Name, FontSize = 11, FontWeight = System.Windows.FontWeights.SemiBold, Foreground = TxMain() });
                var dvStatus = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                // Under the device name, a 7-pixel dot in the row colour leads the status text on
                // one horizontal line.
                dvStatus.Children.Add(new System.Windows.Controls.Border { Width = 7, Height = 7, CornerRadius = new System.Windows.CornerRadius(4), Background = BD(dv.Color), VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(0, 0, 4, 0) });
                dvStatus.Children.Add(new System.Windows.Controls.TextBlock { Text = dv.Status, FontSize = 10, Foreground = BD(dv.Color) });
                dvText.Children.Add(dvStatus);
                dvRow.Children.Add(dvText);
                devCenterInner.Children.Add(dvRow);
            }
            devCenterBorder.Child = devCenterInner;
            System.Windows.Controls.Grid.SetColumn(devCenterBorder, 4);
            bottomRow.Children.Add(devCenterBorder);

            w.Children.Add(bottomRow);

            // ── Guardian™ Life Timeline ──
            w.Children.Add(BuildLifeTimelineCard(sh));

            // ── Weekly impact report + earned achievements ──
            var weeklyRow = new System.Collections.Generic.List<System.Windows.UIElement>();
            // The weekly list holds one to three cards. The report and memory cards each depend on
            // a CloudFlag call returning true, while the achievements card is added every time.
            if (CloudFlag("weeklyReport", true)) weeklyRow.Add(BuildWeeklyReportCard(sh));
            weeklyRow.Add(BuildAchievementsCard(sh));
            if (CloudFlag("aiMemory", true)) weeklyRow.Add(BuildAiMemoryCard(sh));
            if (weeklyRow.Count > 0)
            {
                // The weekly grid's 18-pixel top margin separates it from the life timeline card
                // above.
                var weeklyGrid = new System.Windows.Controls.Grid { Margin = new System.Windows.Thickness(0, 18, 0, 0) };
                // Columns are built as in the tile row: n star columns with n−1 ten-pixel gaps,
                // and card wi goes in column wi*2. Three cards use columns 0, 2 and 4 of five; a
                // single card gets a single column.
                for (int wi = 0; wi < weeklyRow.Count; wi++)
                {
                    weeklyGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                    if (wi < weeklyRow.Count - 1) weeklyGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(10) });
                    System.Windows.Controls.Grid.SetColumn(weeklyRow[wi], wi * 2);
                    weeklyGrid.Children.Add(weeklyRow[wi]);
                }
                w.Children.Add(weeklyGrid);
            }

            // The content panel goes into the ScrollViewer only after all sections are added. The
            // ScrollViewer sits in the root's single column, and the method returns root, not the
            // ScrollViewer.
            scroll.Content = w;
            System.Windows.Controls.Grid.SetColumn(scroll, 0);
            root.Children.Add(scroll);
            return root;
        }
    }
}
