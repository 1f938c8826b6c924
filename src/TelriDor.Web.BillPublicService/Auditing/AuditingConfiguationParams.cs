/*
 * Carries the bill type and detail id that AuditingProvider copies from a verify request to look
 * up the bill's auditing configuration.
 */
using TelriDor.Web.Models;
using BillType = TelriDor.Web.Models.BillType;

namespace TelriDor.Web.BillPublicService.Auditing
{
    [System.Serializable]
    public class AuditingConfiguationParams
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 明细标识id
        /// </summary>
        public int DID { get; set; }
    }
}
