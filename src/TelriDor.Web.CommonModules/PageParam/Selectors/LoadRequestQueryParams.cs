using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// List query for loading requests. ARID narrows the result to one response bill.
    /// </summary>
    [Serializable]
    public class LoadRequestQueryParams
    {
        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 终止日期
        /// </summary>
        public string EndDate { get; set; }

        public string RequestDate { get; set; }

        /// <summary>
        /// 供应商ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 单据编号 
        /// </summary>
        public string BillCode { get; set; }

        public int Cid { get; set; }

        /// <summary>
        /// 源业务类型
        /// </summary>
        public BillType OrderBillType { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 业务员ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        public string PlanState { get; set; }
        public string AskState { get; set; }
        public int IfAudit { get; set; }
        public bool IsIni { get; set; }
        public int BillProperty { get; set; }
        public string ARID { get; set; }
        public bool IsIncludeCompleted { get; set; }

        /// <summary>
        /// 制单人ID
        /// </summary>
        public string CheckEID { get; set; }

        public string DealBID { get; set; }
        public string Remarks { get; set; }

        /// <summary>
        /// 查询条件（Hash格式的String，需要先解码）
        /// </summary>
        public string DiyConditon { get; set; }

        public string SuggestOrderDate { get; set; } = "";
    }
}
