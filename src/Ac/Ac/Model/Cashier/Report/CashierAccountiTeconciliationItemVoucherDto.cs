using System;
using Ac.Model.Enum.Bill;

namespace Ac.Model.Cashier.Report
{
    /// <summary>
    /// 凭证类
    /// </summary>
    [Serializable]
    public class CashierAccountiTeconciliationItemVoucherDto
    {
        /// <summary>
        /// 
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public DateTime BillDate { get; set; }


        /// <summary>
        /// 
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public BillVoucherType Type { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string VoucherNoStr { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 借方本币
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方本币
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 借方原币
        /// </summary>
        public decimal BorrowTotalY { get; set; }
        /// <summary>
        /// 贷方原币
        /// </summary>
        public decimal LoanTotalY { get; set; }
         
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public int Did { get; set; }

        /// <summary>
        /// 职员ID
        /// </summary>
        public int Eid { get; set; }


        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string Bfullname { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string Dfullname { get; set; }
        /// <summary>
        /// 经手人名称
        /// </summary>
        public string Efullname { get; set; }
          

        /// <summary>
        /// 
        /// </summary>
        public int CashierCheckState { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public string CashierCheckDate { get; set; }
    }
}
