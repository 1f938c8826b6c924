using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;

namespace TelriDor.Web.CoreModules.Application.Domain.Expense.MoveMoneyBill.Domain
{
    /// <summary>
    /// 转账单据表身的输出实体类
    /// </summary>

    public class MoveMoneyBillDetailOutputEntity: BillBase_DetailsModel
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 转出账户
        /// </summary>
        public int AID { get; set; }

        /// <summary>
        /// 转出账户端
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 转出账户CODE
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 转出账户当前总金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 往来项目
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 批次号
        /// </summary>
        public string TeamNo { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 账套
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 转出账户当前本位币金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 业务部门
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 部门员工
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 部门员工
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 行记录是否为空行（保留字段，暂时不用）
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 红蓝线
        /// </summary>
        public int RedWord { get; set; }
    }
}
