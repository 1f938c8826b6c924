using System.Web;

using JalviTec.ORM;
using TelriDor.Web.Models;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.BillPublicService.UserDefine.Entity;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain
{
    /// <summary>
    /// 转账单据表身的实体类
    /// </summary>
    [TableMapper("Bill_MoveMoneyBill")]
    public class MoveMoneyBillDetailEntity
    {
        #region 公共属性定义

        /// <summary>
        /// 前台行编号
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 往来项目
        /// </summary>
        public string Remarks { get; set; } = "";

        /// <summary>
        /// 转出账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 转出账户CODE
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string UserCode { get; set; }

        /// <summary>
        /// 转出账户端
        /// </summary>
        [ColumnMapper(IsIgnored = true)]
        public string FullName { get; set; }

        /// <summary>
        /// 转出账户当前本位币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 转出账户当前总金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 自增长ID
        /// </summary>
        [ColumnMapper(IsIdentity = true)]
        public int ID { get; set; }

        /// <summary>
        /// 显示顺序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 行记录是否为空行（保留字段，暂时不用）
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 手续费比率
        /// </summary>
        public decimal FeeRate { get; set; }

        /// <summary>
		/// 关联调账对应的手续费金额
		/// </summary>
        public decimal FeeTotalInMoney { get; set; }

        /// <summary>
        /// 关联调账对应的手续费本位汇率金额
        /// </summary>
        public decimal NFeeTotalInMoney { get; set; }

        /// <summary>
		/// 关联调账对应的入账金额
		/// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 关联调账对应的入账本位汇率金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// InOrOut is a mapped column of Bill_MoveMoneyBill with a default of 0. Lines in Details
        /// and OutDetails share this type, and any line that never sets the field is saved as 0.
        /// </summary>
        public int InOrOut { get; set; } = 0;


        /// <summary>
        /// 无参构造函数
        /// </summary>
        public MoveMoneyBillDetailEntity()
        {
        }

        #endregion
    }
}
