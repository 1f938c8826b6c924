using System;
using System.Web;
using TelriDor.Web.Core.Pages;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.ReportModules.Arap.ArApNotCompelet
{
    [Serializable]
    public class ArApNotCompeletPageParam : PageBaseParams
    {
        /// <summary>
        /// The session user is set as the default operator, so a freshly built parameter set always
        /// names someone.
        /// </summary>
        public ArApNotCompeletPageParam()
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
