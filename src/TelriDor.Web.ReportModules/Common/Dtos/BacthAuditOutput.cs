/*
 * Summarizes a batch audit as three counts plus a list of per-item results, each holding one data
 * string.
 */
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.Common.Dtos
{
    public class BacthAuditOutput
    {
        public int ErrorCount { get; set; }
        public int WaitAuditCount { get; set; }
        public int NoNeedAuditCount { get; set; }
        public List<AuditOutput> AuditOutput{get;set;}
    }
    public class AuditOutput { 
      public string data{get;set;}
    }
}
