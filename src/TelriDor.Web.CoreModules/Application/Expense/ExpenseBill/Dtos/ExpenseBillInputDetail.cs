using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Expense.ExpenseBill.Domain;
using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Expense.ExpenseBill.Dtos
{
    [CreateMapTo(typeof(ExpenseBillDetailEntity))]
    public class ExpenseBillInputDetail
    {
        #region 基本数据
        /// <summary>
        /// Zero-based grid row; error messages show it plus one, so row 0 is reported as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据表头标识
        /// </summary>
        public Nullable<long> BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        #endregion 基本数据

        #region 业务字段

        /// <summary>
        /// 费用项目编号
        /// </summary>
        public Nullable<int> AID { get; set; }
        /// <summary>
        /// 单据表体费用项目编号（名称由Atype.FullName中带出）
        /// </summary>
        public string usercode { get; set; }
        /// <summary>
        /// 单据表体费用项目名称（名称由Atype.FullName中带出）
        /// </summary>
        public string fullname { get; set; }

        /// <summary>
        /// 本位币金额
        /// </summary>
        public Nullable<decimal> Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 班组号
        /// </summary>
        public string TeamNo { get; set; }
        /// <summary>
        /// 单据费用表体标识
        /// </summary>
        public Nullable<int> ID { get; set; }
        /// <summary>
        /// 分支机构
        /// </summary>
        public Nullable<int> SID { get; set; }
        /// <summary>
        /// 原币金额
        /// </summary>
        public Nullable<decimal> NTotal { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public Nullable<int> DID { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public Nullable<int> EID { get; set; }
        /// <summary>
        /// 显示顺序
        /// </summary>
        public Nullable<int> ShowOrder { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool? Draft { get; set; }

        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }

        /// <summary>
        /// 红冲
        /// </summary>
        public int? RedWord { get; set; }

        #endregion 业务字段
    }
}
