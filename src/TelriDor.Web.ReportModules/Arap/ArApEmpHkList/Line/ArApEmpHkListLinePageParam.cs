using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Line
{
    /// <summary>
    /// Line query parameters, and the operator defaults to the session employee.
    /// </summary>
    [Serializable]
    public class ArApEmpHkListLinePageParam : PageBaseParams
    {
        public ArApEmpHkListLinePageParam()
        {
            OperatorID = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypes { get; set; }
        /// <summary>
        /// 币种ID
        /// </summary>
        public int CID { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 部门IDS
        /// </summary>
        public string BIDS { get; set; }
        /// <summary>
        /// 客商IDS
        /// </summary>
        public string SIDS { get; set; }
        /// <summary>
        /// 客商ID
        /// </summary>
        public string TypeId { get; set; }
        /// <summary>
        /// 对象Code
        /// </summary>
        public string ETypeCode { get; set; }
        /// <summary>
        /// 对象名称
        /// </summary>
        public string ETypeName { get; set; }

    }
}
