/*
 * Runs a quick-ask chat overlay on top of the main shell. BuildFloatingAiPanel builds a dimming
 * backdrop and a right-docked chat panel, and ToggleFloatAi shows or hides both together.
 * SendFloatMessage shows the user's text and a "..." placeholder, then calls AskGuardianAi on a
 * thread-pool thread. Back on the dispatcher, it swaps the placeholder for a cleaned-up reply and
 * adds buttons for any registered action markers. When the remote call fails, or cleanup leaves
 * nothing, BuildLocalGuardianAiReply builds an answer from the cached health data. The send
 * button's IsEnabled flag stays off while a request is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AtlasPlatform;
namespace AtlasGuardian {
public partial class MainWindow : AtlasApp {

    // Quick-ask overlay laid over the whole shell; rebuilt with the shell on theme/language switch.
    private void BuildFloatingAiPanel() {
        // A rebuilt overlay starts collapsed, so the open flag is reset to keep flag and
        // visibility in step.
        _floatOpen = false;
        _floatBackdrop = new Border { Background = Ba("#000000", 110), Visibility = Visibility.Collapsed };
        // Clicking the dimmed area outside the panel closes the overlay. The panel is a sibling
        // drawn above the backdrop, so clicks inside the panel never reach this handler.
        _floatBackdrop.MouseLeftButtonDown += (s, e) => ToggleFloatAi(false);

        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });                           // header
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });      // chat
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });                           // input
        // The panel has a fixed width and sits at the right edge with a margin. It has no height,
        // so it stretches vertically over the full root grid.
        _floatAiPanel = new Border { Width = 420, Margin = new Thickness(0,16,16,16), HorizontalAlignment = HorizontalAlignment.Right,
            Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(1), CornerRadius = new CornerRadius(12),
            Visibility = Visibility.Collapsed, Child = root };

        // header
        var hdr = new Grid { Margin = new Thickness(12,10,8,10) };
        // The title column takes the remaining width, and the close button's column sizes to the
        // button.
        hdr.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        hdr.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        var hStack = new StackPanel { Orientation = Orientation.Horizontal };
        var iconBg = new Border { Width=30,Height=30,CornerRadius=new CornerRadius(15),
            Background=new LinearGradientBrush(new GradientStopCollection {
                new GradientStop(Color.FromRgb(109,40,217),0),
                new GradientStop(Color.FromRgb(30,64,175),1) },135),
            VerticalAlignment=VerticalAlignment.Center, Margin=new Thickness(0,0,8,0) };
        iconBg.Child = AtlasIcon("\uE99A", "#ffffff", 13);
        hStack.Children.Add(iconBg);
        var titleStack = new StackPanel { VerticalAlignment=VerticalAlignment.Center };
        titleStack.Children.Add(new TextBlock { Text="Guardian AI", FontSize=13, FontWeight=FontWeights.Bold, Foreground=TxMain() });
        // The page-context label is left empty here. ToggleFloatAi fills it in each time the
        // overlay opens.
        _floatPageCtxLbl = new TextBlock { FontSize=10, Foreground=BD("#8B5CF6") };
        titleStack.Children.Add(_floatPageCtxLbl);
        hStack.Children.Add(titleStack);
        hdr.Children.Add(hStack);
        var closeBtn = new Button { Width=28, Height=28, Background=Brushes.Transparent, BorderThickness=new Thickness(0),
            Template=BtnTemplate(), Cursor=Cursors.Hand, ToolTip=T("Close","ปิด"),
            Content=AtlasIcon("\uE711", _isDark ? "#94A3B8" : "#64748B", 11) };
        closeBtn.Click += (s, e) => ToggleFloatAi(false);
        Grid.SetColumn(closeBtn, 1); hdr.Children.Add(closeBtn);
        var hdrWrap = new Border { BorderBrush=BgBdr(), BorderThickness=new Thickness(0,0,0,1), Child=hdr };
        Grid.SetRow(hdrWrap, 0); root.Children.Add(hdrWrap);

        // chat area
        _floatChatScroll = new ScrollViewer { VerticalScrollBarVisibility=ScrollBarVisibility.Auto, Background=BgMain(), Padding=new Thickness(10,8,10,8) };
        // This panel holds every bubble added by AppendFloatChat, plus any rows of action buttons
        // added after replies.
        _floatChatPanel = new StackPanel();
        _floatChatScroll.Content = _floatChatPanel;
        Grid.SetRow(_floatChatScroll, 1); root.Children.Add(_floatChatScroll);
        // The greeting is added at build time, so each rebuild starts the conversation over with
        // only this bubble.
        AppendFloatChat(false, T("Hi! I'm Guardian AI — ask me anything about this PC's health.",
                                 "สวัสดีครับ! ฉันคือ Guardian AI — ถามเรื่องสุขภาพของเครื่องนี้ได้ทุกเรื่องเลย"));

        // input
        var inputBar = new Border { BorderBrush=BgBdr(), BorderThickness=new Thickness(0,1,0,0), Padding=new Thickness(8) };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(1,GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width=GridLength.Auto });
        var inputWrap = new Border { Background=BgMain(), BorderBrush=BgBdr(), BorderThickness=new Thickness(1),
            CornerRadius=new CornerRadius(8), Height=34, ClipToBounds=true };
        var inputGrid = new Grid();
        _floatInputBox = new TextBox { Background=Brushes.Transparent, Foreground=TxMain(), BorderThickness=new Thickness(0),
            Padding=new Thickness(10,0,10,0), FontSize=12, VerticalContentAlignment=VerticalAlignment.Center };
        // Enter sends only while the send button is enabled, so a key press during a pending
        // request is ignored, just like a click on the disabled button.
        _floatInputBox.KeyDown += (s, e) => { if (e.Key == Key.Return && _floatSendBtn.IsEnabled) SendFloatMessage(_floatInputBox.Text); };
        // The placeholder sits over the text box with hit testing off, so clicks pass through to
        // the box beneath it.
        var phTb = new TextBlock { Text=T("Ask Guardian AI…","ถาม Guardian AI…"), Foreground=TxMuted(),
            FontSize=11, IsHitTestVisible=false, VerticalAlignment=VerticalAlignment.Center, Margin=new Thickness(12,0,0,0) };
        // The placeholder shows only while the box is empty and disappears as soon as any
        // character is typed.
        _floatInputBox.TextChanged += (s, e) => { phTb.Visibility = string.IsNullOrEmpty(_floatInputBox.Text)?Visibility.Visible:Visibility.Collapsed; };
        inputGrid.Children.Add(_floatInputBox); inputGrid.Children.Add(phTb);
        inputWrap.Child = inputGrid;
        grid.Children.Add(inputWrap);
        _floatSendBtn = new Button { Width=34, Height=34, Margin=new Thickness(6,0,0,0),
            Background=BD("#7C3AED"), BorderBrush=BD("#8B5CF6"), BorderThickness=new Thickness(1),
            Template=BtnTemplate(), Cursor=Cursors.Hand,
            HorizontalContentAlignment=HorizontalAlignment.Center, VerticalContentAlignment=VerticalAlignment.Center };
        _floatSendBtn.Content = AtlasIcon("\uE724", "#ffffff", 13);
        _floatSendBtn.Click += (s, e) => SendFloatMessage(_floatInputBox.Text);
        Grid.SetColumn(_floatSendBtn, 1);
        grid.Children.Add(_floatSendBtn);
        inputBar.Child = grid;
        Grid.SetRow(inputBar, 2); root.Children.Add(inputBar);

        // A span of 99 rows and columns makes both elements cover the whole root grid whatever its
        // row and column count, because WPF clamps spans to the grid's size.
        foreach (var el in new UIElement[] { _floatBackdrop, _floatAiPanel }) {
            Grid.SetRowSpan(el, 99); Grid.SetColumnSpan(el, 99);
            _rootGrid.Children.Add(el);
        }
        // The higher z-index values put the backdrop above the shell content and the panel above
        // the backdrop.
        Panel.SetZIndex(_floatBackdrop, 900);
        Panel.SetZIndex(_floatAiPanel, 901);
    }

    /// <summary>
    /// Shows or hides the backdrop and panel as a pair. Opening also refreshes the page label and
    /// moves focus to the input box.
    /// </summary>
    private void ToggleFloatAi(bool open) {
        _floatOpen = open;
        _floatBackdrop.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
        _floatAiPanel.Visibility = open ? Visibility.Visible : Visibility.Collapsed;
        if (!open) return;
        string page = _currentView;
        // Each nav definition holds a view id at index 0 and a title at indexes 2 and 3, which T
        // chooses between. If no definition matches, the label shows the raw view id.
        foreach (var d in GetNavDefs()) if (d[0] == _currentView) page = T(d[2], d[3]);
        _floatPageCtxLbl.Text = T("Page: ","หน้า: ") + page;
        var box = _floatInputBox;
        // Focus is requested at Input priority so it runs after the panel has become visible. A
        // collapsed element cannot take keyboard focus.
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, (Action)(() => box.Focus()));
    }

    // one chat bubble, shared by the embedded and the floating panel
    private Border ChatBubble(bool isUser, string text) {
        // User bubbles align right and are pushed in by a 40-unit left margin. Assistant bubbles
        // align left with a 20-unit right margin, so the two sides stay visually apart.
        var bubble = new Border {
            Background=BD(isUser ? "#1e3a5f" : (_isDark?"#1a2535":"#F1F5F9")),
            CornerRadius=new CornerRadius(10), Padding=new Thickness(10,8,10,8),
            Margin=isUser?new Thickness(40,3,0,3):new Thickness(0,3,20,3),
            HorizontalAlignment=isUser?HorizontalAlignment.Right:HorizontalAlignment.Left
        };
        bubble.Child = new TextBlock { Text=text, Foreground=isUser?Brushes.White:TxMain(),
            FontSize=12, TextWrapping=TextWrapping.Wrap, LineHeight=18 };
        return bubble;
    }

    /// <summary>
    /// The bubble is returned so the caller can remove it later, as SendFloatMessage does with its
    /// "..." placeholder.
    /// </summary>
    private Border AppendFloatChat(bool isUser, string text) {
        var bubble = ChatBubble(isUser, text);
        _floatChatPanel.Children.Add(bubble);
        // Scrolling waits until Loaded priority so the new bubble is measured first. Scrolling
        // right away would stop at the old end of the content.
        _floatChatScroll.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() => _floatChatScroll.ScrollToEnd()));
        return bubble;
    }

    /// <summary>
    /// Sends one question and renders the answer asynchronously. The reply handler depends on the
    /// thinkBubble, msg and the send-button state set up here.
    /// </summary>
    private void SendFloatMessage(string text) {
        string msg = (text ?? "").Trim();
        // Null, empty and whitespace-only input is dropped before anything changes in the UI.
        if (msg.Length == 0) return;
        _floatInputBox.Text = "";
        AppendFloatChat(true, msg);
        // The button stays disabled until the dispatcher callback below re-enables it after the
        // reply is rendered.
        _floatSendBtn.IsEnabled = false;
        var thinkBubble = AppendFloatChat(false, "...");

        // The context and key are read on the UI thread before the hand-off, so the worker uses
        // only these captured copies.
        string ctx = BuildAiContext();
        string key = _atlasKey;
        System.Threading.ThreadPool.QueueUserWorkItem(delegate {
            AtlasAiResult result = AskGuardianAi(key, msg, ctx);
            Dispatcher.BeginInvoke(new Action(() => {
                _floatChatPanel.Children.Remove(thinkBubble);
                // On failure, the local reply receives the error text, and a non-empty error makes
                // it end with an "answered from this PC's data" note.
                string reply = result.Success ? result.Reply : BuildLocalGuardianAiReply(msg, result.Error);
                AppendFloatChat(false, PolishGuardianAiReply(reply, msg));

                // [ACTION:id:label] markers for registered actions become buttons
                var wrap = new WrapPanel { Margin = new Thickness(0,4,10,0), HorizontalAlignment = HorizontalAlignment.Left };
                var seen = new List<string>();
                // Markers are read from the raw reply, because PolishGuardianAiReply strips them.
                // The id cannot contain a colon or "]", so "[ACTION:Disk:Clean up]" gives id
                // "Disk" and label "Clean up".
                foreach (Match m in Regex.Matches(reply ?? "", @"\[ACTION:([^:\]]+):([^\]]+)\]")) {
                    string id = m.Groups[1].Value.Trim(), label = m.Groups[2].Value.Trim();
                    // Only ids registered in _actions become buttons, and a repeated id in the
                    // same reply produces a single button.
                    if (!_actions.ContainsKey(id) || seen.Contains(id)) continue;
                    seen.Add(id);
                    var btn = AtlasBtn(label, "#7C3AED", "#ffffff");
                    btn.Margin = new Thickness(0,0,6,6);
                    // A label longer than one character that starts with a Private Use Area code
                    // point (U+E000 to U+F8FF) has that first character drawn as an icon and the
                    // rest drawn as text.
                    if (label.Length > 1 && label[0] >= '\uE000' && label[0] <= '\uF8FF') {
                        var sp = new StackPanel { Orientation = Orientation.Horizontal };
                        sp.Children.Add(AtlasIcon(label.Substring(0, 1), "#ffffff", 12));
                        sp.Children.Add(new TextBlock { Text = label.Substring(1).Trim(), Margin = new Thickness(6,0,0,0), VerticalAlignment = VerticalAlignment.Center });
                        btn.Content = sp;
                    }
                    // The id is declared inside the loop, so each button's handler captures its
                    // own id.
                    btn.Click += (s, e) => _actions[id]();
                    wrap.Children.Add(btn);
                }
                // The button row is added only if at least one marker matched. Then
                // AppendFloatActionButtons runs for the message, and the send button is
                // re-enabled.
                if (wrap.Children.Count > 0) _floatChatPanel.Children.Add(wrap);
                AppendFloatActionButtons(msg);
                _floatSendBtn.IsEnabled = true;
            }));
        });
    }

    // Offline answer from this PC's own health data; may run on a worker thread (no UI access).
    private string BuildLocalGuardianAiReply(string message, string error) {
        var rep = _diagReport;
        // A message of the form "อาการ: " + symptom name + newline, matching the current diagnosis
        // report, gets the report's causes as a numbered list, for example "1. title · 40%"
        // followed by an indented next step.
        if (rep != null && message.StartsWith("อาการ: " + rep.SymptomName + "\n")) {
            var db = new StringBuilder(T("Diagnosis: ", "ผลตรวจอาการ: ") + rep.SymptomName + T(" — what to do, most important first:", " — ควรทำตามลำดับความสำคัญ:"));
            int n = 1;
            foreach (var c in rep.Causes)
                db.Append("\n" + n++ + ". " + c.Title + " · " + c.Percent + "%\n   " + T("Next step: ", "ควรทำ: ") + c.DoNow);
            return db.ToString();
        }
        // When no health snapshot exists yet, sample data is used, and IsSample adds a warning
        // that the numbers may change.
        var h = _health ?? SampleHealth();
        var procs = _perfProcesses;
        var sb = new StringBuilder();
        if (h.IsSample) sb.Append(T("Guardian is still checking this PC, so these numbers may change.\n\n",
                                    "Guardian ยังตรวจเครื่องไม่เสร็จ ตัวเลขด้านล่างอาจเปลี่ยนได้\n\n"));

        // topic as SuggestedAiActions recognises it: its first target, or the second one after Daily Brief
        var acts = SuggestedAiActions(message);
        // This expects SuggestedAiActions to return at least one entry, and at least two when the
        // first is DailyBrief. The value at index 1 of each entry is treated as the topic key.
        string topic = acts[0][1] == "DailyBrief" ? acts[1][1] : acts[0][1];
        switch (topic) {
            case "Disk":
                string pct = h.DiskFreePercent.ToString("F0") + "%", free = Sz(h.DiskFreeMB), total = Sz(h.DiskTotalMB);
                sb.Append(T("Free space: " + pct + " (" + free + " free of " + total + "). ",
                            "พื้นที่ว่าง " + pct + " (ว่าง " + free + " จาก " + total + ") "));
                // Free-space bands: under 15% urges a cleanup today, 15% up to 25% means watch it,
                // and 25% or more needs no action. For example, 20% free falls in the "watch it"
                // band.
                if (h.DiskFreePercent < 15) sb.Append(T("That's low — run ATLAS Clear today to remove junk, cache and large leftover files.",
                                                        "ถือว่าน้อยแล้ว ควรใช้ ATLAS Clear วันนี้เพื่อล้างไฟล์ขยะ cache และไฟล์ใหญ่ที่ค้างอยู่"));
                else if (h.DiskFreePercent < 25) sb.Append(T("It's worth watching, but cleanup is optional today.",
                                                             "ควรเฝ้าดูไว้ แต่วันนี้ยังไม่จำเป็นต้องล้าง"));
                else sb.Append(T("That's plenty; no cleanup needed right now.", "ยังเหลือพอ ตอนนี้ยังไม่ต้องล้างเครื่อง"));
                // Old downloads are mentioned only when they exceed 500 MB and the count is
                // positive. The Recycle Bin line below uses the same 500 MB threshold.
                if (h.OldDownloadsMB > 500 && h.OldDownloadsCount > 0)
                    sb.Append(T("\nOld files in Downloads: " + h.OldDownloadsCount + " files using " + Sz(h.OldDownloadsMB) + ".",
                                "\nDownloads มีไฟล์เก่า " + h.OldDownloadsCount + " ไฟล์ ใช้พื้นที่ " + Sz(h.OldDownloadsMB)));
                if (h.RecycleBinMB > 500)
                    sb.Append(T("\nThe Recycle Bin holds ", "\nถังขยะ (Recycle Bin) ใช้พื้นที่ ") + Sz(h.RecycleBinMB) +
                        T(" — emptying it frees space at once.", " — ล้างได้ทันทีเพื่อคืนพื้นที่"));
                break;
            case "StartupApp":
                sb.Append(T(h.StartupCount + " apps start with Windows.", "มีโปรแกรมเปิดพร้อม Windows " + h.StartupCount + " รายการ"));
                if (h.StartupChanged) sb.Append(T(" New startup entries appeared recently.", " และเพิ่งมีรายการใหม่เพิ่มเข้ามา"));
                // A review is suggested when startup entries changed recently or there are 12 or
                // more of them. Otherwise the count is called reasonable.
                sb.Append(h.StartupChanged || h.StartupCount >= 12
                    ? T(" Review them in ATLAS Startup — turning off the ones you don't need makes boot and the first minutes lighter.",
                        " ลองตรวจใน ATLAS Startup — ปิดตัวที่ไม่จำเป็นจะช่วยให้เปิดเครื่องและช่วงแรกหลัง login เบาขึ้น")
                    : T(" That's a reasonable number; no change needed.", " ถือว่าพอดี ยังไม่ต้องปรับอะไร"));
                break;
            case "AtlasPerformance":
                string cpu = h.CpuUsagePercent + "%", ram = h.RamUsedPercent.ToString("F0") + "%";
                sb.Append(T("CPU is at " + cpu + " and RAM at " + ram + ".", "ตอนนี้ CPU ใช้อยู่ " + cpu + " และ RAM " + ram));
                // Up to three processes are listed, in descending order of memory use. An empty
                // process list skips this line.
                if (procs.Count > 0)
                    sb.Append(T("\nUsing the most memory: ", "\nโปรแกรมที่ใช้ RAM มากที่สุด: ") + string.Join(", ",
                        procs.OrderByDescending(p => p.MemMB).Take(3).Select(p => p.Name + " (" + p.MemMB.ToString("N0") + " MB)").ToArray()));
                // Advice turns from "load looks normal" to "close what you don't need" when RAM
                // use is above 85% or CPU use is above 80%.
                sb.Append(h.RamUsedPercent > 85 || h.CpuUsagePercent > 80
                    ? T("\nClose what you don't need, or let ATLAS Performance find the cause.",
                        "\nลองปิดโปรแกรมที่ไม่ได้ใช้ หรือให้ ATLAS Performance ช่วยหาสาเหตุ")
                    : T("\nThe load looks normal right now. If it still feels slow, ATLAS Performance can look for the cause and ATLAS Startup can lighten boot.",
                        "\nตอนนี้ภาระเครื่องยังปกติ ถ้ายังรู้สึกช้า ATLAS Performance ช่วยหาสาเหตุได้ และ ATLAS Startup ช่วยให้เปิดเครื่องเบาขึ้น"));
                break;
            case "AutoBackup":
                // A negative day count means no backup history. Zero is reported as "today", and
                // more than seven days gets a nudge to back up soon.
                if (h.DaysSinceBackup < 0)
                    sb.Append(T("Guardian has no backup history for this PC yet. Start a first backup with ATLAS Backup so your files can be restored if the PC fails.",
                                "Guardian ยังไม่พบประวัติ Backup ของเครื่องนี้ เริ่ม Backup ครั้งแรกด้วย ATLAS Backup เพื่อให้กู้ไฟล์คืนได้ถ้าเครื่องมีปัญหา"));
                else
                    sb.Append((h.DaysSinceBackup == 0 ? T("Your last backup was today. ", "Backup ล่าสุดวันนี้ ")
                              : T("Your last backup was " + h.DaysSinceBackup + " days ago. ", "Backup ล่าสุดเมื่อ " + h.DaysSinceBackup + " วันที่แล้ว ")) +
                        (h.DaysSinceBackup > 7
                            ? T("A weekly backup keeps recovery practical — run ATLAS Backup soon.", "ควร Backup อย่างน้อยสัปดาห์ละครั้ง ลองเปิด ATLAS Backup เร็ว ๆ นี้")
                            : T("That's up to date; once a week is enough for most people.", "ถือว่ายังใหม่อยู่ สำหรับคนส่วนใหญ่ สัปดาห์ละครั้งก็เพียงพอ")));
                break;
            case "Security":
                sb.Append(h.DefenderActive ? T("Windows Defender is active.", "Windows Defender ทำงานอยู่")
                                           : T("Windows Defender is not active — turn it on in Security first.", "Windows Defender ไม่ได้เปิดอยู่ — ควรเปิดในหน้าความปลอดภัยก่อน"));
                sb.Append(h.UpdatesPending ? T(" Windows updates are waiting; install them soon.", " มี Windows Update รออยู่ ควรติดตั้งเร็ว ๆ นี้")
                                           : T(" No pending Windows updates were detected.", " ไม่พบ Windows Update ที่ค้างอยู่"));
                break;
            default:
                // The first care item for the health data is used, so this branch expects
                // BuildGuardianCareItems to return at least one item.
                var care = BuildGuardianCareItems(h)[0];
                sb.Append("Health Score: " + h.HealthScore + "/100 (" + HealthTierName(h.HealthScore) + ")\n" +
                    care.Title + ": " + care.Body + "\n" + care.Reason);
                break;
        }
        // PolishGuardianAiReply passes an empty error, so its fallback answers come without the
        // offline note.
        if (!string.IsNullOrEmpty(error))
            sb.Append(T("\n\n(Answered from this PC's own health data.)", "\n\n(ตอบจากข้อมูลสุขภาพของเครื่องนี้โดยตรง)"));
        return sb.ToString();
    }

    /// <summary>
    /// Cleans a reply for plain-text display. It removes action markers and "**" bold markers,
    /// strips leading "#" heading marks from each line, and collapses three or more line breaks
    /// into one blank line. For example, "## Tips\n\n\n\n**Clean**" becomes "Tips\n\nClean".
    /// </summary>
    private string PolishGuardianAiReply(string reply, string message) {
        string s = Regex.Replace(reply ?? "", @"\[ACTION:[^\]]*\]", "").Replace("**", "");
        s = Regex.Replace(s, @"(?m)^[ \t]*#+[ \t]*", "");
        s = Regex.Replace(s, @"(\r?\n){3,}", "\n\n").Trim();
        // If cleanup leaves nothing, for example a reply made only of markers, the local
        // health-based answer is used instead.
        return s.Length > 0 ? s : BuildLocalGuardianAiReply(message, "");
    }
}}
