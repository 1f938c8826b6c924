using System;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 出纳账户余额表
    /// 描述：
    ///
    /// </summary>
    /// 
    [Serializable]
    public class CashierBalanceSheetDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long Caid { get; set; }

        /// <summary>
        /// 账户代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 会计科目编码
        /// </summary>
        public string AUserCode { get; set; }

        /// <summary>
        /// 会计科目名称
        /// </summary>
        public string AFullName { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 年初的本币余额
        /// </summary>       
        public decimal IniTotalY { get; set; }

        /// <summary>
        /// 年初的原币余额
        /// </summary>
        public decimal IniTotal { get; set; }

        /// <summary>
        /// 本期借方原币发生额
        /// </summary>
        public decimal JTotalY { get; set; }

        
        /// <summary>
        /// 本期借方本币发生额
        /// </summary>
        public decimal JTotal { get; set; }

        /// <summary>
        /// 本期贷方原币发生额
        /// </summary>
        public decimal DTotalY { get; set; }

        /// <summary>
        /// 本期贷方本币发生额
        /// </summary>
        public decimal DTotal { get; set; }

        /// <summary>
        /// 本期期末原币金额
        /// </summary>
        public decimal EndTotalY { get; set; }

        /// <summary>
        /// 本期期末本币金额
        /// </summary>
        public decimal EndTotal { get; set; }


        /// <summary>
        /// 余额上限
        /// </summary>

        public decimal UpperTotal { get; set; }
        /// <summary>
        /// 余额下限
        /// </summary>
        public decimal LowerTotal { get; set; }
         
    }
}
