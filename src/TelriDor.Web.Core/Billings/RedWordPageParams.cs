/*
 * Parameters for red word handling of one bill: its id and type, a reason that defaults to empty,
 * an EID, a flag, and a skip list that starts empty.
 */
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.Core.Billings
{
    public class RedWordPageParams
    {
        public long BillnumberId { get;  set; }

        public string RedReason { get; set; } = string.Empty;

        public BillType BillType { get;  set; }

        public int EID { get; set; }

        public bool IsAllMofiy { get;  set; }

        public List<SkipConfirmEnum> SkipConfirmEnums { get; set; } = new List<SkipConfirmEnum>();

    }
}
