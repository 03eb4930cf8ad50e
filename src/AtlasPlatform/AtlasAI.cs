/*
 * Keeps a per-app key/value memory saved as JSON under the user's local application data folder,
 * and posts questions to a remote HTTP endpoint, turning its JSON reply into an AtlasAiResult.
 * Initialize should run first: it sets the app id that names the memory file and fills the app
 * field of every request, then loads the memory. Initialize, Remember and Recall share one lock
 * around the in-memory dictionary, while RecallFrom reads another app's file fresh and leaves the
 * shared state alone. When the file exists but cannot be read or parsed, later writes stay in
 * memory only, so that file is never overwritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace AtlasPlatform
{
    /// <summary>
    /// Result of Ask; after any exception, Success is false, Reply is empty, CreditsLeft stays 0
    /// and Error holds the exception message.
    /// </summary>
    public class AtlasAiResult
    {
        public bool Success { get; set; }
        public string Reply { get; set; }
        public int CreditsLeft { get; set; }
        public string Error { get; set; }
    }

    // Shared memory and AI client of the ATLAS apps.
    public static class AtlasAI
    {
        static readonly object _lock = new object();
        static string _appId = "";
        static Dictionary<string, string> _memory = new Dictionary<string, string>();
        /// <summary>
        /// Set by Initialize when Load returned null; while it is true, Remember skips writing the
        /// file.
        /// </summary>
        static bool _memoryUnreadable;

        static string MemoryPath(string appId)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ATLAS", "AI", appId + ".json");
        }

        /// <summary>
        /// Returns an empty dictionary when no file exists and null on any read or parse failure.
        /// Non-string JSON values are stored as their ToString text, so true becomes "True", and a
        /// JSON null becomes "".
        /// </summary>
        static Dictionary<string, string> Load(string appId)
        {
            try {
                string path = MemoryPath(appId);
                var mem = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (var kv in new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(path)))
                        mem[kv.Key] = kv.Value != null ? kv.Value.ToString() : "";
                return mem;
            } catch { }
            return null;
        }

        public static void Initialize(string appId)
        {
            // Swapping null for an empty dictionary keeps Recall and Remember working after a
            // failed load.
            lock (_lock) { _appId = appId; _memory = Load(appId); _memoryUnreadable = _memory == null; if (_memoryUnreadable) _memory = new Dictionary<string, string>(); }
        }

        public static void Remember(string key, string value)
        {
            lock (_lock) {
                // The value goes into memory first, so Recall sees it even when saving is skipped
                // or fails; a null value is stored as "".
                _memory[key] = value ?? "";
                if (_memoryUnreadable) return;
                try {
                    string path = MemoryPath(_appId);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // The whole dictionary is rewritten on each call, and IO errors are swallowed.
                    File.WriteAllText(path, new JavaScriptSerializer().Serialize(_memory));
                } catch { }
            }
        }

        public static string Recall(string key)
        {
            // A missing key returns "", the same as a stored empty value.
            lock (_lock) { string v; return _memory.TryGetValue(key, out v) ? v : ""; }
        }

        public static string RecallFrom(string appId, string key)
        {
            string v; var mem = Load(appId); return mem != null && mem.TryGetValue(key, out v) ? v : "";
        }

        /// <summary>
        /// Blocks the calling thread for up to 30 seconds and never throws. HTTP error statuses
        /// (which GetResponse raises as WebException), timeouts and bad JSON all come back as a
        /// failed result.
        /// </summary>
        public static AtlasAiResult Ask(string key, string message, string context)
        {
            try {
                string body = new JavaScriptSerializer().Serialize(new Dictionary<string, object> {
                    { "key", key ?? "" }, { "app", _appId }, { "message", message ?? "" }, { "context", context ?? "" }
                });
                var req = (HttpWebRequest)WebRequest.Create("https://atlas.example/api/ai/ask");
                req.Method = "POST"; req.ContentType = "application/json"; req.Timeout = 30000;
                // ContentLength uses the UTF-8 byte count, not the character count, because Thai
                // characters take three bytes each.
                byte[] bytes = Encoding.UTF8.GetBytes(body); req.ContentLength = bytes.Length;
                using (var s = req.GetRequestStream()) s.Write(bytes, 0, bytes.Length);
                string json; using (var resp = (HttpWebResponse)req.GetResponse())
                using (var sr = new StreamReader(resp.GetResponseStream(), Encoding.UTF8)) json = sr.ReadToEnd();
                var obj = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(json);
                // Success needs the field to be present, non-null and convertible to true;
                // anything else counts as a failure.
                bool ok = obj.ContainsKey("success") && obj["success"] != null && Convert.ToBoolean(obj["success"]);
                // With no error field, a failed reply gets a fixed message and a successful one
                // gets an empty string; a missing creditsLeft reads as 0.
                return new AtlasAiResult {
                    Success = ok,
                    Reply = obj.ContainsKey("reply") && obj["reply"] != null ? obj["reply"].ToString() : "",
                    CreditsLeft = obj.ContainsKey("creditsLeft") && obj["creditsLeft"] != null ? Convert.ToInt32(obj["creditsLeft"]) : 0,
                    Error = obj.ContainsKey("error") && obj["error"] != null ? obj["error"].ToString() : (ok ? "" : "ATLAS AI unavailable")
                };
            } catch (Exception ex) { return new AtlasAiResult { Success = false, Reply = "", Error = ex.Message }; }
        }
    }
}
