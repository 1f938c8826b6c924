using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Distribution
{
    /// <summary>
    /// Filter set for the payment distribution report.
    /// </summary>
    [Serializable]
    public class PaymentDistributionPageParam : PageBaseParams
    {
        public PaymentDistributionPageParam()
        {
            // The operator defaults to the current session's employee, so each new parameter
            // object queries as the logged-in user.
            OperatorID = SessionManager.EID;
        }


        /// <summary>
        /// 操作员id
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 单据类型StatReports
        /// </summary>
        public string BillTypes { get; set; }


        /// <summary>
        /// CID has no doc comment; the data provider treats zero as "not set" when choosing totals.
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 查询开始时间
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 查询结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 经手人EIDS
        /// </summary>
        public string EIDS { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public string SIDS { get; set; }

        /// <summary>
        /// 单位id
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 结算单位名称
        /// </summary>
        public string BFullName { get; set; }
    }
}
