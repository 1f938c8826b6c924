using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Expense.InComeBill.Domain
{
    /// <summary>
    /// 收入单详情输出实体
    /// </summary>
    public class InComeBillOutputDetailEntity
    {
        /// <summary>
        /// 单据号Id
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 费用类型ID
        /// </summary>
        public int AID { get; set; }
        /// <summary>
        /// 费用类型名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 费用类型编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 班组编号
        /// </summary>
        public string TeamNo { get; set; }
        /// <summary>
        /// 主键Id
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string SFullName { get; set; }
        /// <summary>
        /// 本位币交易金额
        /// </summary>
        public decimal NTotal { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 单据体序号
        /// </summary>
        public int ShowOrder { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否初始化录入数据
        /// </summary>
        public bool IsIni { get; set; }
        /// <summary>
        /// 是否红冲
        /// </summary>
        public int RedWord { get; set; }
    }
}
