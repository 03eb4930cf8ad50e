/*
 * Builds the embedded AI chat panel and sends its questions to an assistant, putting the answers
 * back on screen. BuildEmbeddedAiPanel creates the controls and stores the chat list, scroller,
 * input box, send button and status label in shared fields. SendEmbeddedMessage and AppendEmbChat
 * later use those fields. A question first shows the user's bubble and a "..." placeholder. The
 * remote call then runs on a thread-pool thread through AskGuardianAi, which tries the cloud
 * endpoint first, then AtlasAI.Ask with the license key, then a locally built reply. The result is
 * marshalled back to the UI thread, where the reply and keyword-based navigation buttons are
 * appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Input;
using AtlasPlatform;
using WinFormsApp = System.Windows.Forms.Application;
namespace AtlasGuardian {
public partial class MainWindow : AtlasApp {

    private UIElement BuildEmbeddedAiPanel() {
        // The old control references are cleared first. Until the new controls are assigned below,
        // any AppendEmbChat or SendEmbeddedMessage call finds nulls and skips the UI work instead
        // of writing to a panel that is no longer shown.
        _embChatPanel = null; _embChatScroll = null; _embInputBox = null; _embSendBtn = null;
        var root = new Grid { Background = BgCard() };
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });              // header
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }); // chat
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });              // quick prompts
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });              // input

        // header
        var hdr = new Border { Background = BgCard(), BorderBrush = BgBdr(), BorderThickness = new Thickness(0,0,0,1), Padding = new Thickness(12,10,12,10) };
        var hStack = new StackPanel { Orientation = Orientation.Horizontal };
        var iconBg = new Border { Width=30,Height=30,CornerRadius=new CornerRadius(15),
            Background=new LinearGradientBrush(new GradientStopCollection {
                new GradientStop(Color.FromRgb(109,40,217),0),
                new GradientStop(Color.FromRgb(30,64,175),1) },135),
            VerticalAlignment=VerticalAlignment.Center, Margin=new Thickness(0,0,8,0) };
        iconBg.Child = AtlasIcon("\uE99A", "#ffffff", 13);
        hStack.Children.Add(iconBg);
        var titleStack = new StackPanel { VerticalAlignment=VerticalAlignment.Center };
        titleStack.Children.Add(new TextBlock { Text="AI Assistant", FontSize=13, FontWeight=FontWeights.Bold, Foreground=TxMain() });
        // The status label is kept in a field so SendEmbeddedMessage can replace this text with a
        // credit count or a fixed label after each reply.
        _embCreditsLbl = new TextBlock { Text=T("Ready","พร้อมใช้งาน"), FontSize=10, Foreground=BD("#8B5CF6") };
        titleStack.Children.Add(_embCreditsLbl);
        hStack.Children.Add(titleStack);
        hdr.Child=hStack;
        Grid.SetRow(hdr,0); root.Children.Add(hdr);

        // chat area
        _embChatScroll = new ScrollViewer { VerticalScrollBarVisibility=ScrollBarVisibility.Auto, Background=BgMain(), Padding=new Thickness(10,8,10,8) };
        _embChatPanel = new StackPanel();
        _embChatScroll.Content = _embChatPanel;
        Grid.SetRow(_embChatScroll,1); root.Children.Add(_embChatScroll);

        // welcome message
        AppendEmbChat(false, T("Hi! I'm ATLAS AI — ask about your system health or get tips.","สวัสดีครับ! ฉัน ATLAS AI — ถามเรื่องสุขภาพเครื่องหรือขอคำแนะนำได้เลย"));

        var quickPrompts = new WrapPanel { Margin=new Thickness(8,6,8,4) };
        string[] qs = { T("How's my system?","ระบบเป็นอย่างไร?"), T("Clean disk now?","ทำความสะอาดดีไหม?"),
                        T("Why is it slow?","ทำไมเครื่องช้า?"), T("Backup frequency?","ควรสำรองบ่อยแค่ไหน?"),
                        T("What can I delete?","ไฟล์ไหนลบได้?"), T("Optimize settings?","แนะนำการตั้งค่า?") };
        // Each prompt becomes a button that sends its own text. The foreach variable is scoped per
        // iteration, so every lambda captures a different q.
        foreach (var q in qs) {
            var qb = new Button { Content=q, Height=24, Padding=new Thickness(8,0,8,0),
                Background=BD(_isDark?"#1e293b":"#F1F5F9"), BorderBrush=BD(_isDark?"#334155":"#E2E8F0"), BorderThickness=new Thickness(1),
                Foreground=TxSub(), FontSize=11, Template=BtnTemplate(), Cursor=Cursors.Hand, Margin=new Thickness(0,0,4,4) };
            // The prompt text is passed as overrideText, so it is sent as-is without trimming.
            // SendEmbeddedMessage still clears whatever is in the input box.
            qb.Click += (s2,ev) => SendEmbeddedMessage(q);
            quickPrompts.Children.Add(qb);
        }
        var qh = new Border { Background=BgCard(), BorderBrush=BgBdr(), BorderThickness=new Thickness(0,1,0,0), Padding=new Thickness(0,4,0,0), Child=quickPrompts };
        Grid.SetRow(qh,2); root.Children.Add(qh);

        var inputBar = new Border { Background=BgCard(), BorderBrush=BgBdr(), BorderThickness=new Thickness(0,1,0,0), Padding=new Thickness(8) };
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width=new GridLength(1,GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width=GridLength.Auto });

        var inputWrap = new Border { Background=BgMain(), BorderBrush=BgBdr(), BorderThickness=new Thickness(1),
            CornerRadius=new CornerRadius(8), Height=34, ClipToBounds=true };
        var inputGrid = new Grid();
        _embInputBox = new TextBox { Background=Brushes.Transparent, Foreground=TxMain(), BorderThickness=new Thickness(0),
            Padding=new Thickness(10,0,10,0), FontSize=12, VerticalContentAlignment=VerticalAlignment.Center };
        // Passing null makes SendEmbeddedMessage read and trim the input box text.
        _embInputBox.KeyDown += (s2,ev) => { if (ev.Key == Key.Return) SendEmbeddedMessage(null); };
        // The placeholder sits on top of the TextBox in the same grid cell. IsHitTestVisible=false
        // lets clicks through to the TextBox. It starts visible because the box starts empty.
        var phTb = new TextBlock { Text=T("Ask about system…","ถามเกี่ยวกับระบบ…"), Foreground=TxMuted(),
            FontSize=11, IsHitTestVisible=false, VerticalAlignment=VerticalAlignment.Center, Margin=new Thickness(12,0,0,0) };
        // The placeholder is shown only while the box is empty or null. Whitespace-only text hides
        // it even though sending that text does nothing.
        _embInputBox.TextChanged += (s2,ev) => { phTb.Visibility = string.IsNullOrEmpty(_embInputBox.Text)?Visibility.Visible:Visibility.Collapsed; };
        inputGrid.Children.Add(_embInputBox); inputGrid.Children.Add(phTb);
        inputWrap.Child = inputGrid;
        grid.Children.Add(inputWrap);

        _embSendBtn = new Button { Width=34, Height=34, Margin=new Thickness(6,0,0,0),
            Background=BD("#7C3AED"), BorderBrush=BD("#8B5CF6"), BorderThickness=new Thickness(1),
            Template=BtnTemplate(), Cursor=Cursors.Hand,
            HorizontalContentAlignment=HorizontalAlignment.Center, VerticalContentAlignment=VerticalAlignment.Center };
        _embSendBtn.Content = AtlasIcon("\uE724", "#ffffff", 13);
        _embSendBtn.Click += (s2,ev) => SendEmbeddedMessage(null);
        Grid.SetColumn(_embSendBtn,1);
        grid.Children.Add(_embSendBtn);
        inputBar.Child = grid;
        Grid.SetRow(inputBar,3); root.Children.Add(inputBar);

        return root;
    }

    /// <summary>
    /// Adds a bubble to the embedded chat and keeps the view scrolled to the newest entry. It is a
    /// no-op before the panel is built.
    /// </summary>
    private void AppendEmbChat(bool isUser, string text) {
        if (_embChatPanel == null) return;
        _embChatPanel.Children.Add(ChatBubble(isUser, text));
        // The scroll is queued at Loaded priority rather than called directly. This way it runs
        // after layout has measured the new bubble. An immediate ScrollToEnd would stop short of
        // it.
        if (_embChatScroll != null) _embChatScroll.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() => _embChatScroll.ScrollToEnd()));
    }

    /// <summary>
    /// Maps a message to navigation suggestions by keyword, matching English and Thai terms. Each
    /// entry is {label, navigation key}. Only the first matching branch is used, so "disk is slow"
    /// gets the disk pair and never the slow-machine trio. A null message becomes "" and falls to
    /// the default trio. No branch yields more than three entries.
    /// </summary>
    private List<string[]> SuggestedAiActions(string message) {
        string m = (message ?? "").ToLowerInvariant();
        var actions = new List<string[]>();

        if (m.Contains("พื้นที่") || m.Contains("disk") || m.Contains("clean") || m.Contains("ลบ")) {
            actions.Add(new string[] { T("ดูพื้นที่","ดูพื้นที่"), "Disk" });
            actions.Add(new string[] { T("Disk Health","Disk Health"), "DiskHealth" });
        } else if (m.Contains("startup") || m.Contains("boot") || m.Contains("เปิดเครื่อง") || m.Contains("เริ่มเครื่อง") || m.Contains("เริ่มวัน")) {
            actions.Add(new string[] { "ATLAS Startup™", "StartupApp" });
            actions.Add(new string[] { "ATLAS Performance™", "AtlasPerformance" });
        } else if (m.Contains("ช้า") || m.Contains("slow") || m.Contains("ram") || m.Contains("cpu")) {
            actions.Add(new string[] { "ATLAS Performance™", "AtlasPerformance" });
            actions.Add(new string[] { T("CPU & Processes","CPU & Processes"), "Processes" });
            actions.Add(new string[] { "ATLAS Startup™", "StartupApp" });
        } else if (m.Contains("backup") || m.Contains("สำรอง")) {
            actions.Add(new string[] { T("Daily Brief","Daily Brief"), "DailyBrief" });
            actions.Add(new string[] { T("ดู Backup","ดู Backup"), "AutoBackup" });
        } else if (m.Contains("security") || m.Contains("ปลอดภัย") || m.Contains("defender")) {
            actions.Add(new string[] { T("Security","Security"), "Security" });
            actions.Add(new string[] { T("Daily Brief","Daily Brief"), "DailyBrief" });
        } else {
            actions.Add(new string[] { T("Daily Brief","Daily Brief"), "DailyBrief" });
            actions.Add(new string[] { T("Disk Health","Disk Health"), "DiskHealth" });
            actions.Add(new string[] { "ATLAS Performance™", "AtlasPerformance" });
        }
        return actions;
    }

    /// <summary>
    /// Builds one suggestion button. Three keys are handled specially: DailyBrief opens the brief,
    /// and AutoBackup and AtlasPerformance launch separate executables. Any other key, such as
    /// "Disk" or "Processes", goes to NavigateTo.
    /// </summary>
    private Button AiActionButton(string label, string nav) {
        var btn = new Button {
            Content = label,
            Height = 26,
            Padding = new Thickness(10,0,10,0),
            Background = BD(_isDark ? "#1e293b" : "#E2E8F0"),
            BorderBrush = BD("#38BDF8"),
            BorderThickness = new Thickness(1),
            Foreground = TxMain(),
            FontSize = 11,
            FontWeight = FontWeights.SemiBold,
            Template = BtnTemplate(),
            Cursor = Cursors.Hand,
            Margin = new Thickness(0,0,6,6)
        };
        btn.Click += (s,e) => {
            if (nav == "DailyBrief") OpenDailyBrief(true);
            else if (nav == "AutoBackup") LaunchAtlas("AutoBackupPro.exe");
            else if (nav == "AtlasPerformance") LaunchAtlas("AtlasPerformance.exe");
            else NavigateTo(nav);
        };
        return btn;
    }

    /// <summary>
    /// Adds up to three suggestion buttons under the floating chat. It differs from the embedded
    /// version only in the target panel, the scroller and a right margin of 10 instead of 20.
    /// </summary>
    private void AppendFloatActionButtons(string message) {
        if (_floatChatPanel == null) return;
        var wrap = new WrapPanel { Margin = new Thickness(0,4,10,6), HorizontalAlignment = HorizontalAlignment.Left };
        foreach (var action in SuggestedAiActions(message).Take(3))
            wrap.Children.Add(AiActionButton(action[0], action[1]));
        _floatChatPanel.Children.Add(wrap);
        if (_floatChatScroll != null) _floatChatScroll.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() => _floatChatScroll.ScrollToEnd()));
    }

    /// <summary>
    /// Same as the floating variant, but for the embedded chat. It is called after every reply so
    /// the buttons sit right under the answer bubble.
    /// </summary>
    private void AppendEmbActionButtons(string message) {
        if (_embChatPanel == null) return;
        var wrap = new WrapPanel { Margin = new Thickness(0,4,20,6), HorizontalAlignment = HorizontalAlignment.Left };
        foreach (var action in SuggestedAiActions(message).Take(3))
            wrap.Children.Add(AiActionButton(action[0], action[1]));
        _embChatPanel.Children.Add(wrap);
        if (_embChatScroll != null) _embChatScroll.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() => _embChatScroll.ScrollToEnd()));
    }

    /// <summary>
    /// Send pipeline: choose the text, echo it, show a placeholder, then ask the assistant off the
    /// UI thread and render the answer back on it. Empty input returns before anything changes, so
    /// the box is left as it was.
    /// </summary>
    private void SendEmbeddedMessage(string overrideText) {
        string msg = overrideText ?? (_embInputBox != null ? _embInputBox.Text.Trim() : "");
        if (string.IsNullOrEmpty(msg)) return;
        // The box is cleared before the request starts. The same clearing happens for quick
        // prompts, which don't use the box text.
        if (_embInputBox != null) _embInputBox.Text = "";
        AppendEmbChat(true, msg);
        // The send button is disabled here and re-enabled only in the dispatched callback, once a
        // reply or fallback has been rendered.
        if (_embSendBtn != null) _embSendBtn.IsEnabled = false;

        // thinking bubble
        var thinkBubble = new Border { Background=BD(_isDark?"#1a2535":"#F1F5F9"), CornerRadius=new CornerRadius(10),
            Padding=new Thickness(10,8,10,8), Margin=new Thickness(0,3,20,3), HorizontalAlignment=HorizontalAlignment.Left };
        thinkBubble.Child = new TextBlock { Text="...", Foreground=TxSub(), FontSize=13 };
        // The placeholder reference is captured by the callback so exactly this bubble is removed
        // when the answer arrives.
        if (_embChatPanel != null) _embChatPanel.Children.Add(thinkBubble);
        if (_embChatScroll != null) _embChatScroll.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, (Action)(() => _embChatScroll.ScrollToEnd()));

        // The context and key are read on the UI thread before queuing, so the worker thread never
        // touches window state.
        string ctx = BuildAiContext();
        string key = _atlasKey;
        System.Threading.ThreadPool.QueueUserWorkItem(delegate {
            // This call blocks the pool thread for the network round trips. The cloud request
            // alone may take up to its 18-second timeout.
            AtlasAiResult result = AskGuardianAi(key, msg, ctx);
            // WPF controls may only be changed on their owning thread, so all UI updates are
            // posted back through the window's Dispatcher.
            Dispatcher.BeginInvoke(new Action(() => {
                if (_embChatPanel != null) _embChatPanel.Children.Remove(thinkBubble);
                if (result.Success) {
                    AppendEmbChat(false, PolishGuardianAiReply(result.Reply, msg));
                    AppendEmbActionButtons(msg);
                    // A positive count shows as text, for example 42 becomes "42 credits". Cloud
                    // replies always carry CreditsLeft=0, so after a cloud answer the fixed label
                    // appears.
                    if (_embCreditsLbl != null) _embCreditsLbl.Text = result.CreditsLeft > 0 ? result.CreditsLeft + " credits" : T("Guardian AI","Guardian AI");
                } else {
                    AppendEmbChat(false, PolishGuardianAiReply(BuildLocalGuardianAiReply(msg, result.Error), msg));
                    AppendEmbActionButtons(msg);
                    if (_embCreditsLbl != null) _embCreditsLbl.Text = T("Guardian AI","Guardian AI");
                }
                // This runs on both branches, so the button comes back whatever the outcome.
                if (_embSendBtn != null) _embSendBtn.IsEnabled = true;
            }));
        });
    }

    /// <summary>
    /// Three-tier fallback: cloud endpoint, then AtlasAI.Ask when a key is present, then a locally
    /// built reply. Every result produced here has Success=true. Failures show up only in Error and
    /// in the local reply text built from that error.
    /// </summary>
    private AtlasAiResult AskGuardianAi(string key, string message, string context) {
        try {
            AtlasAiResult cloud = AskGuardianCloudAi(message, context);
            // A reply counts only if it succeeded and contains non-whitespace text. An "ok"
            // response with a blank reply falls through to the next tier.
            if (cloud != null && cloud.Success && !string.IsNullOrWhiteSpace(cloud.Reply)) return cloud;

            if (!string.IsNullOrWhiteSpace(key)) {
                AtlasAiResult direct = AtlasAI.Ask(key, message, context);
                if (direct != null && direct.Success && !string.IsNullOrWhiteSpace(direct.Reply)) return direct;
                string local = BuildLocalGuardianAiReply(message, direct != null ? direct.Error : "");
                // The local fallback is marked successful, but it keeps the direct call's error so
                // callers can still see why the remote call failed.
                return new AtlasAiResult(){ Success=true, Reply=local, CreditsLeft=0, Error=direct!=null?direct.Error:"" };
            }
            // Without a key, the direct AtlasAI call is skipped entirely.
            return new AtlasAiResult(){ Success=true, Reply=BuildLocalGuardianAiReply(message,"No license key"), CreditsLeft=0 };
        } catch (Exception ex) {
            // Any exception from the tiers above, including ones from AtlasAI.Ask, is turned into
            // a local reply rather than propagated to the worker thread.
            return new AtlasAiResult(){ Success=true, Reply=BuildLocalGuardianAiReply(message,ex.Message), CreditsLeft=0, Error=ex.Message };
        }
    }

    /// <summary>
    /// POSTs a JSON payload to the Guardian cloud endpoint and reads a JSON object back. Success
    /// requires a truthy "ok" and a non-blank "reply". Otherwise the "error" text, or a default
    /// message, is returned with Success=false.
    /// </summary>
    private AtlasAiResult AskGuardianCloudAi(string message, string context) {
        try {
            var payload = new Dictionary<string,object>{
                {"product","atlas-guardian"},
                {"version",AppVer},
                {"deviceId",GuardianDeviceId()},
                {"message",message??""},
                {"context",context??""},
                {"language", _lang=="TH"?"TH":"EN"}
            };
            string json = new System.Web.Script.Serialization.JavaScriptSerializer().Serialize(payload);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://app.guardian-cloud.example/api/guardian/ai");
            // Timeout is in milliseconds, so 18000 gives an 18-second limit for the request.
            req.Method="POST"; req.ContentType="application/json"; req.UserAgent="ATLAS Guardian/"+AppVer; req.Timeout=18000;
            // ContentLength uses the UTF-8 byte count, not the string length. Thai characters take
            // several bytes each, so the string length would be too short.
            byte[] b=Encoding.UTF8.GetBytes(json); req.ContentLength=b.Length;
            using(Stream s=req.GetRequestStream()) s.Write(b,0,b.Length);
            // GetResponse throws a WebException for error HTTP statuses. Those, like network and
            // parse failures, land in the catch below and become Success=false.
            using(HttpWebResponse resp=(HttpWebResponse)req.GetResponse())
            using(StreamReader sr=new StreamReader(resp.GetResponseStream(),Encoding.UTF8)) {
                string body=sr.ReadToEnd();
                var obj=new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Dictionary<string,object>>(body);
                // Convert.ToBoolean accepts a JSON bool or a "true"/"false" string. Any other
                // value throws and is reported through the catch.
                bool ok = obj.ContainsKey("ok") && obj["ok"]!=null && Convert.ToBoolean(obj["ok"]);
                string reply = obj.ContainsKey("reply") && obj["reply"]!=null ? obj["reply"].ToString() : "";
                if (ok && !string.IsNullOrWhiteSpace(reply)) return new AtlasAiResult(){ Success=true, Reply=reply, CreditsLeft=0 };
                string err = obj.ContainsKey("error") && obj["error"]!=null ? obj["error"].ToString() : "Guardian Cloud AI unavailable";
                return new AtlasAiResult(){ Success=false, Error=err };
            }
        } catch (Exception ex) { return new AtlasAiResult(){ Success=false, Error=ex.Message }; }
    }
}}
