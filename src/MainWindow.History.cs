/*
 * Keeps a rolling daily record of health and drive C: figures in CSV files stored in the same
 * folder as the settings file. RecordHealthHistory and RecordDiskHistory turn a SystemHealth
 * reading into a comma-joined line and hand it to WriteHistoryDay. WriteHistoryDay replaces any
 * line already written for today, then trims the file to its newest 365 lines. ReadHistoryFile
 * returns the lines split on commas, for the pages that chart them. A single static lock covers
 * every read and write, so a write never overlaps a read of the same file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AtlasGuardian
{
    public partial class MainWindow
    {
        // One line a day, oldest first, beside guardian_settings.json
        const string HealthHistoryFile = "guardian_health_history.csv";
        const string DiskHistoryFile = "guardian_disk_history.csv";
        /// <summary>
        /// Static, so it is shared by all MainWindow instances; reads and writes to both history
        /// files are serialized through it.
        /// </summary>
        static readonly object _historyLock = new object();

        // "yyyy-MM-dd,healthScore,ramUsedPercent,downloadsMB"
        void RecordHealthHistory(SystemHealth h)
        {
            // Sample readings are placeholders shown before the first real check, so they are
            // never written to history.
            if (h == null || h.IsSample) return;
            // RAM percent is rounded to a whole number, so 63.5 is stored as 64 (Math.Round rounds
            // halves to even).
            WriteHistoryDay(HealthHistoryFile, h.HealthScore + "," + (int)Math.Round(h.RamUsedPercent) + "," + h.DownloadsMB);
        }

        List<string[]> ReadHealthHistory()
        {
            return ReadHistoryFile(HealthHistoryFile);
        }

        // "yyyy-MM-dd,diskFreeMB,diskTotalMB,downloadsMB" for drive C:
        void RecordDiskHistory(SystemHealth h)
        {
            // A zero or negative total means the drive size was not read; skipping it keeps later
            // percent and used-space maths from working on a bad row.
            if (h == null || h.IsSample || h.DiskTotalMB <= 0) return;
            WriteHistoryDay(DiskHistoryFile, h.DiskFreeMB + "," + h.DiskTotalMB + "," + h.DownloadsMB);
        }

        string HistoryPath(string file)
        {
            // The history files sit in the same folder as the file named by _settingsPath.
            return Path.Combine(Path.GetDirectoryName(_settingsPath), file);
        }

        // Today's line is replaced, so each day keeps the last check of that day.
        void WriteHistoryDay(string file, string values)
        {
            // The invariant culture keeps the date prefix identical whatever the user's regional
            // settings are, so the prefix match below finds earlier writes from today.
            string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            lock (_historyLock)
            {
                try
                {
                    string path = HistoryPath(file);
                    // Drops blank lines and any line already dated today, so a second check on the
                    // same day replaces the first.
                    var lines = File.Exists(path) ? File.ReadAllLines(path).Where(l => l.Length > 0 && !l.StartsWith(today + ",")).ToList() : new List<string>();
                    lines.Add(today + "," + values);
                    // Keeps only the newest 365 lines: with 366 lines, one oldest line is removed.
                    if (lines.Count > 365) lines.RemoveRange(0, lines.Count - 365);
                    File.WriteAllLines(path, lines);
                }
                catch { }
            }
        }

        List<string[]> ReadHistoryFile(string file)
        {
            var rows = new List<string[]>();
            lock (_historyLock)
            {
                try
                {
                    string path = HistoryPath(file);
                    if (File.Exists(path))
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] parts = line.Split(',');
                            // Lines with fewer than four fields are skipped, since both formats
                            // have a date plus three values.
                            if (parts.Length >= 4) rows.Add(parts);
                        }
                }
                catch { }
            }
            return rows;
        }
    }
}
