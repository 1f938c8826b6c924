/*
 * Filter values for choosing order bills, extending SelectBillPageBaseParams. The constructor
 * presets OperatorId from SessionManager.EID, so it holds the session user's id unless a later
 * assignment replaces it. IsUnDeposit starts at 0 and IsLoadSelf at false.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 订单选单
    /// </summary>
    [System.Serializable]
    public class SelectOrderBillPageParam : SelectBillPageBaseParams
    {
        public SelectOrderBillPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// 默认操作员为当前登录用户
        /// </summary>
        public int OperatorId { get; set; }
        /// <summary>
        /// 请求的订单类型
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// A plain int kept apart from OrderBillType; both default to 0 when not supplied.
        /// </summary>
        public int SourceBillType { get; set; }

        public string ReachDate { get; set; }
        public string OrderState { get; set; }
        public string IfAudit { get; set; }
        /// <summary>
        /// These id filters are strings, unlike OperatorId and Btypelx; of all of them, only
        /// CheckEID is documented as comma-separated.
        /// </summary>
        public string PIDs { get; set; }
        public string SID { get; set; }
        public string DealBID { get; set; }
        public string BID { get; set; }
        public string DID { get; set; }
        public string EID { get; set; }
        public string Cid { get; set; }
        public string kid { get; set; }
        public string BillCode { get; set; }
        public int IsUnDeposit { get; set; } = 0;
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string ARID { get; set; }
        public int Btypelx { get; set; }

        /// <summary>
        /// 审核人员的员工编号，多个以逗号隔开
        /// </summary>
        public string CheckEID { get; set; }

        /// <summary>
        /// 是否是加载自己单据
        /// </summary>
        public bool IsLoadSelf { get; set; } = false;

        public string Remarks { get; set; }

        public string DiyConditon { get; set; }
    }
}
