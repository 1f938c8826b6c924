/*
 * Request naming the operator SID whose reachable bills are counted for audit.
 */
namespace TelriDor.VelraLia.Dto.Input.BillAudit
{
    public class GetAuditBillQtyModel : PubReqDataModel
    {
        /// <summary>
        /// 操作人员ID，以自身所能访问的单据为单据汇总范围
        /// </summary>
        public string SID { get; set; }
    }
}
