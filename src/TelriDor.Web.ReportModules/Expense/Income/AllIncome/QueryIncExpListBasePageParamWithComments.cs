using System;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.ReportModules.Expense.Income.AllIncome
{
    /// <summary>
    /// Parameter set for the income and expense list. Every value except OperatorId is filled in by
    /// the caller.
    /// </summary>
    [Serializable]
    public class QueryIncExpListBasePageParam : PageBaseParams
    {
        /// <summary>
        /// Each new instance takes the current session's operator id. The setter can still
        /// overwrite it afterwards.
        /// </summary>
        public QueryIncExpListBasePageParam()
        {
            OperatorId = SessionManager.EID;
        }

        /// <summary>
        /// 用户id
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 起始日期必填项
        /// </summary>
        public string startdate { get; set; }

        /// <summary>
        /// 结束日期必填项
        /// </summary>
        public string enddate { get; set; }

        /// <summary>
        /// 查询日期类型：1单据 2业务
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 数据库名
        /// </summary>
        public string dbname { get; set; }

        /// <summary>
        /// 科目编码
        /// </summary>
        public string did { get; set; }

        /// <summary>
        /// 往来单位编码
        /// </summary>
        public string eid { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        public string sid { get; set; }

        /// <summary>
        /// 仓库类别
        /// </summary>
        public string stypeid { get; set; }

        /// <summary>
        /// 往来单位类别
        /// </summary>
        public string etypeid { get; set; }

        /// <summary>
        /// 商品类别
        /// </summary>
        public string btypeid { get; set; }

        /// <summary>
        /// 客户类别
        /// </summary>
        public string atypeid { get; set; }

        public bool IsReporting { get; set; }
    }
}
