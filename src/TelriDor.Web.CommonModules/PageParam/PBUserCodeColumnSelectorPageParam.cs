/*
 * Holds what a user-code selector page is given: code, name, related ids, a filter, a business
 * type and a warehouse id, on top of the shared page base.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.CommonModules.PageParam 
{
    [Serializable]
    public class PBUserCodeColumnSelectorPageParam:PageBaseParams
    {
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int DealBId { get; set; }
        public int PID { get; set; }
        /// <summary>
        /// Starts empty rather than null, so an instance nobody filled in still sends an empty
        /// filter.
        /// </summary>
        public string Filter { get; set; } = "";

        /// <summary>
        /// 仓库信息级查询
        /// </summary>
        public string BFullName { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }
    }
}
