using System;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity
{
    /// <summary>
    /// A material's ID with its MRP data, one a row of Gp_MRP_GetMRPPtypeInfos
    /// </summary>
    [Serializable]
    public class MRPPtypeInfo
    {
        public int PID { get; set; }
        public MRPPtypeEntity PtypeInfo { get; set; }
    }
}
