using System;
using System.Web;
using TelriDor.Web.Core.Pages;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.Arap.ArApPayRecDetails
{
    [Serializable]
    public class SettleDetailsPageParam : PageBaseParams
    {
        /// <summary>
        /// The operator defaults to the current session user whenever the page builds these
        /// parameters.
        /// </summary>
        public SettleDetailsPageParam()
            : base()
        {
            OperatorId = SessionManager.EID;
        }
        /// <summary>
        /// 操作员
        /// </summary>
        public int OperatorId { get; set; }
        /// <summary>
        /// 明细单ID
        /// </summary>
        public string Billnumberid { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int? BillType { get; set; }
        /// <summary>
        /// 余额类别
        /// </summary>
        public int? BalanceType { get; set; }
    }



    [Serializable]
    public class ArApPayRecDetailsPageParam : PageBaseParams
    {
        /// <summary>
        /// The operator is filled from the session when the object is made, before any posted
        /// values are applied.
        /// </summary>
        public ArApPayRecDetailsPageParam()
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

        /// <summary>
        /// 业务类型Id
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string Did { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string Cid { get; set; }

        /// <summary>
        /// 1为收退欠，2为付退欠
        /// </summary>
        public int? Unit { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型：收款单、付款单
        /// </summary>
        public int? BillType { get; set; }
    }
}
