/*
 * Holds the criteria for the payment detail query. PaymentListDetailDataProvider.Query sends each
 * property to the stored procedure as the parameter of the same name. Dates and ID lists are
 * strings, and the other IDs are ints.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.APPaymentList.Detail
{
    [Serializable]
    public class PaymentListDetailPageParam : PageBaseParams
    {
        public PaymentListDetailPageParam()
        {
            // When the object is made, OperatorID starts as the session's EID.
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

        public string CStartDate { get; set; }

        public string CEndDate { get; set; }
    }
}
