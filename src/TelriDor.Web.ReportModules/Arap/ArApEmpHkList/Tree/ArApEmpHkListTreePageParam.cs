using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Arap.ArApEmpHkList.Tree
{
    /// <summary>
    /// Tree query parameters, and the operator defaults to the session employee.
    /// </summary>
    [Serializable]
    public class ArApEmpHkListTreePageParam : PageBaseParams
    {
        public ArApEmpHkListTreePageParam()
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
        ///</summary>
        public string SIDS { get; set; }

        ///EID
        public int EID { get; set; }
        ///父ID
        public string ParID { get; set; }

    }
}
