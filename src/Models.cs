/*
 * Declares plain data-holding classes made only of public auto-properties, with no constructors,
 * validation or behavior, so every value is set and read by other code. Only DiagReport composes
 * other types, holding lists of DiagSignal and DiagCause; the rest stand alone. Since nothing is
 * initialized, strings and lists start as null, numbers at zero, bools at false and DateTime at
 * DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace AtlasGuardian
{
    public class SystemHealth
    {
        /// <summary>
        /// SystemHealth mixes raw readings, scores and display strings, and none of the scores is
        /// computed from the readings here, so whoever fills it must keep them consistent.
        /// </summary>
        public bool IsSample{get;set;} public bool DefenderActive{get;set;} public bool UpdatesPending{get;set;} public bool StartupChanged{get;set;}
        public int DaysSinceBackup{get;set;} public int DaysSinceScan{get;set;} public int CpuUsagePercent{get;set;} public int RecycleBinMB{get;set;} public int StartupCount{get;set;} public int OldDownloadsCount{get;set;}
        public int StorageScore{get;set;} public int BackupScore{get;set;} public int SecurityScore{get;set;} public int PerformanceScore{get;set;} public int PrivacyScore{get;set;} public int DigitalScore{get;set;} public int HealthScore{get;set;}
        public long DiskFreeMB{get;set;} public long DiskTotalMB{get;set;} public long DownloadsMB{get;set;} public long OldDownloadsMB{get;set;}
        /// <summary>
        /// DiskFreePercent is stored on its own rather than derived from DiskFreeMB and
        /// DiskTotalMB, so updating only one side leaves them disagreeing.
        /// </summary>
        public double DiskFreePercent{get;set;} public double RamUsedPercent{get;set;}
        public string StatusText{get;set;} public string StatusColor{get;set;} public string DeviceName{get;set;} public string OsVersion{get;set;}
    }
    public class SystemSnapshot
    {
        /// <summary>
        /// Time has no initializer, so a snapshot whose Time is never set reports DateTime.MinValue
        /// rather than the moment it was taken.
        /// </summary>
        public DateTime Time{get;set;} public int CpuPercent{get;set;} public int CpuCores{get;set;} public int RamUsedPercent{get;set;}
        public long RamTotalMB{get;set;} public long RamUsedMB{get;set;} public double TempCelsius{get;set;}
        public string CpuName{get;set;} public string HealthLabel{get;set;} public string HealthColor{get;set;}
    }
    public class ProcessInfo { public string Name{get;set;} public long MemMB{get;set;} public int Pid{get;set;} }
    public class DriveSmartInfo { public string Model{get;set;} public string SmartStatus{get;set;} public string InterfaceType{get;set;} public bool SmartPassed{get;set;} public long SizeGB{get;set;} }
    public class GuardianCareItem { public string Icon{get;set;} public string Title{get;set;} public string Body{get;set;} public string Reason{get;set;} public string ActionLabel{get;set;} public string NavTarget{get;set;} public string Color{get;set;} public bool IsPositive{get;set;} }
    public class GuardianGoalItem { public string Icon{get;set;} public string Title{get;set;} public string Reason{get;set;} public string NavTarget{get;set;} public string Color{get;set;} public bool Done{get;set;} }
    /// <summary>
    /// CheckedAt is held as a string rather than a DateTime, so any ordering or age check needs the
    /// caller to parse it first.
    /// </summary>
    public class GuardianCloudInfo { public bool Online{get;set;} public bool UpdateAvailable{get;set;} public bool Required{get;set;} public string LatestVersion{get;set;} public string DownloadUrl{get;set;} public string DownloadSha256{get;set;} public string Message{get;set;} public string CheckedAt{get;set;} }
    public class AlertItem { public string Icon{get;set;} public string Title{get;set;} public string Body{get;set;} public string Color{get;set;} public string Time{get;set;} }
    /// <summary>
    /// Valid and MachineAllowed default to false, so a result object that was never filled reads as
    /// invalid and not allowed.
    /// </summary>
    public class AtlasValidateResult { public bool Valid{get;set;} public bool MachineAllowed{get;set;} public string Tier{get;set;} public int AiLevel{get;set;} public int AiCredits{get;set;} }
    public class DiagSignal { public string Key{get;set;} public int Count{get;set;} public string Title{get;set;} public string Detail{get;set;} public string Source{get;set;} public string Level{get;set;} }
    public class DiagCause { public string Title{get;set;} public string Tier{get;set;} public string Why{get;set;} public string DoNow{get;set;} public string FixLevel{get;set;} public string Action{get;set;} public int Percent{get;set;} }
    public class DiagWarning { public string Title{get;set;} public string Body{get;set;} public string Level{get;set;} public string DoNow{get;set;} public string Action{get;set;} }
    public class DiagEvent { public DateTime When{get;set;} public string Title{get;set;} public string Level{get;set;} public int Count{get;set;} }
    public class DiagReport
    {
        public string SymptomKey{get;set;}
        public string SymptomName{get;set;}
        public DateTime When{get;set;}
        /// <summary>
        /// Signals and Causes stay null until assigned, so calling Add on a fresh DiagReport throws
        /// NullReferenceException; create the lists first.
        /// </summary>
        public List<DiagSignal> Signals{get;set;}
        public List<DiagCause> Causes{get;set;}
        public string DeviceLine{get;set;}
        public string OsLine{get;set;}
        /// <summary>
        /// ScanDays defaults to zero when not set.
        /// </summary>
        public int ScanDays{get;set;}
    }
}
