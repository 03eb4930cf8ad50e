using System;
using System.Collections.Generic;

namespace AtlasGuardian
{
    public class DiagWarning { public string Title{get;set;} public string Body{get;set;} public string Level{get;set;} public string DoNow{get;set;} public string Action{get;set;} }
    public class DiagEvent { public DateTime When{get;set;} public string Title{get;set;} public string Level{get;set;} public int Count{get;set;} }
    public class DiagReport
    {
        public string SymptomKey{get;set;}
        public string SymptomName{get;set;}
        public DateTime When{get;set;}
        public List<DiagSignal> Signals{get;set;}
        public List<DiagCause> Causes{get;set;}
        public string DeviceLine{get;set;}
        public string OsLine{get;set;}
        public int ScanDays{get;set;}
    }
}
