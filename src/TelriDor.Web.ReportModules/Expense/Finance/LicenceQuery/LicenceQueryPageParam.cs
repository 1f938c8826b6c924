using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Expense.Finance.LicenceQuery
{
    /// <summary>
    /// Query parameters for the voucher page, filled at page initialization and again from the
    /// client through SetQueryParams.
    /// </summary>
    [Serializable]
    public class LicenceQueryPageParam : PageBaseParams
    {
        public LicenceQueryPageParam()
        {
            // The operator id comes from the session when the object is created. SetQueryParams
            // does not copy it, so later queries keep this value.
            OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 软件类型
        /// </summary>
        public string SoftType { get; set; }

        /// <summary>
        /// 起始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string employee { get; set; }

        /// <summary>
        /// B商品
        /// </summary>
        public string bFullName { get; set; }

        /// <summary>
        /// K仓库
        /// </summary>
        public string kFullName { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        ///单据号条件
        /// </summary>
        public string BillNumberID { get; set; }

        /// <summary>
        /// 全字
        /// </summary>
        public int JudgeFlag { get; set; }

        /// <summary>
        /// 生成查询结果集
        /// </summary>
        public int IfOutPutData { get; set; }

        /// <summary>
        /// 标识
        /// </summary>
        public int flag { get; set; }

        /// <summary>
        /// 凭证子表
        /// </summary>
        public int PZ { get; set; }

        /// <summary>
        /// 仓库类型
        /// </summary>
        public string stypeid { get; set; }


    }
}
