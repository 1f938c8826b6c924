using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 出纳日记账传入参数
    /// </summary>
    [Serializable]
    public class CashierJournalLisDto
    {
        /// <summary>
        /// 出纳日记账子表id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 账户日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 账户时间（格式化处理）
        /// </summary>
        public string BusinessDateStr { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public int FYear { get; set; }
        /// <summary>
        /// 月份
        /// </summary>
        public int FMonth { get; set; }
        /// <summary>
        /// 会计期间（年-月）
        /// </summary>
        public string CashierPeriod { get; set; }
        /// <summary>
        /// 凭证号（带C使其返回值为字符串查询需转int）
        /// </summary>
        public string VoucherNoStr { get; set; }
        /// <summary>
        /// 凭证号
        /// </summary>
        public int VoucherNo { get; set; }
        /// <summary>
        /// 凭证类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int CreateId { get; set; }
        /// <summary>
        /// 客商id
        /// </summary>
        public int Bid { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 账户
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 收入金额
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 支出金额
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 收入金额
        /// </summary>
        public decimal BorrowTotalY { get; set; }
        /// <summary>
        /// 支出金额
        /// </summary>
        public decimal LoanTotalY { get; set; }
        /// <summary>
        /// 结余（根据账户传值）
        /// </summary>
        public decimal TotalY { get; set; }
        /// <summary>
        /// 结余（根据账户传值）
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public long SettlementType { get; set; }
        /// <summary>
        /// 结算方式名称(退货使用字段)
        /// </summary>
        public string SettlementNo { get; set; }
        /// <summary>
        /// 结算日期
        /// </summary>
        public DateTime? SettlementDate { get; set; }
        /// <summary>
        /// 结算日期
        /// </summary>
        public string SettlementDateStr { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 凭证来源  0--》本系统生成  1--》账务系统生成
        /// </summary>
        public int SourceType { get; set; }
        /// <summary>
        /// 凭证ID
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string Bfullname { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string Dfullname { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string Efullname { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string Afullname { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }

        /// <summary>
        /// 制单人id
        /// </summary>
        public int ModifyId { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 制单时间
        /// </summary>
        public string CreateDateStr => CreateDate?.ToString("yyyy-MM-dd HH:mm:ss");
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public string ModifyDateStr => ModifyDate?.ToString("yyyy-MM-dd HH:mm:ss");
        
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string CreateName { get; set; }
        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ModifyName { get; set; }
    }
}
