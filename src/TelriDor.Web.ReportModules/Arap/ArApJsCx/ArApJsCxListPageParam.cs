/*
 * Carries the filters of the bill settlement analysis report between the page and
 * ArApJsCxListDataProvider. That provider copies its fields in SetQueryParams before Query sends
 * them to the stored procedure. The class is serializable, and each instance takes its operator
 * from the session.
 */
using System;
using System.Web;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.Arap.ArApJsCx
{
    [Serializable]
    public class ArApJsCxListPageParam : PageBaseParams
    {
        /// <summary>
        /// Each new instance starts with OperatorId set to the current session's EID.
        /// </summary>
        public ArApJsCxListPageParam()
            : base()
        {
            OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorId { get; set; }

        /// <summary>
        /// 类型.往来/部门/职员/业务类型
        /// </summary>
        public string BId { get; set; }
        /// <summary>
        /// 0.显示往来 1.商品 2.部门 3.职员 4.商品大类 5.地区分类)。
        /// </summary>
        public int? Option { get; set; }

        /// <summary>
        /// 职员Id
        /// </summary>
        public string Eid { get; set; }
        public string Sid { get; set; }
        public int? Cid { get; set; }

        //结算分析条件
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public int? EtypeFlag { get; set; }
        public string Bhys { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int? ShowZero { get; set; }
        public int? Ntype { get; set; }
        public string Aid { get; set; }
        public string OrderField { get; set; }
        public string OrderType { get; set; }
        public string BillTypeID { get; set; }//单据类型
        public string BillCode { get; set; }//单号
        public string Kid { get; set; }
        public string Radcx { get; set; }
        public string Radjs { get; set; }
    }
}
