using System;
using Ac.Model.BaseInfo.LimitsScope;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 资金日报表参数信息
    /// </summary>
    [Serializable]
    public class CashierFundDailyReportDto
    {
        /// <summary>
        /// 是否第一行
        /// </summary>
        public bool IsFirstLine { get; set; }
        /// <summary>
        /// 账户ID
        /// </summary>
        public long Caid { get; set; }
        /// <summary>
        /// 账户编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 账户名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 隐藏账户名称
        /// </summary>
        public string HideFullName { get; set; }
        /// <summary>
        /// 会计账户编码
        /// </summary>
        public string AUserCode { get; set; }
        /// <summary>
        /// 会计账户名称
        /// </summary>
        public string AFullName { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 币种
        /// </summary>
        public int CidShow { get; set; }
        /// <summary>
        /// 账户业务日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 昨日余额
        /// </summary>
        public decimal TotalYesterday { get; set; }
        /// <summary>
        /// 借方余额
        /// </summary>
        public decimal TotalJ { get; set; }
        /// <summary>
        /// 贷方余额
        /// </summary>
        public decimal TotalD { get; set; }
        /// <summary>
        /// 当日余额
        /// </summary>
        public decimal TotalToday { get; set; }
        /// <summary>
        /// 是否展示
        /// </summary>
        public bool IsShow { get; set; }
    }
}
