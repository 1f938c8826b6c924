/*
 * Serializable page parameter object describing one bank account together with its linked fee
 * item, opening bank, account category and currency, each held as an id plus a display name.
 */
using System;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.BasicConfigModules.Base.BankAccount
{
    /// <summary>
    /// Every string member starts as an empty string, so a new instance never holds null text
    /// unless null is assigned. The nullable CreateDate stays null until an opening date is set,
    /// and BankId is held as a string while the other ids are ints.
    /// </summary>
    [Serializable]
    public class BankAccountDto : PageBaseParams
    {
        /// <summary>
        /// 银行账户编号
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 全称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 帐号
        /// </summary>
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// 费用科目ID 
        /// 引用Sc_Fee_SetItemsDto
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 费用科目
        /// </summary>
        public string SFullName { get; set; } = string.Empty;

        /// <summary>
        /// 开户银行ID
        /// </summary>
        public string BankId { get; set; } = string.Empty;

        /// <summary>
        /// 开户银行
        /// </summary>
        public string BankFullName { get; set; } = string.Empty;

        /// <summary>
        /// 账户类别ID
        /// </summary>
        public int AfId { get; set; }

        /// <summary>
        /// 账户类别
        /// </summary>
        public string ATypeFullName { get; set; } = string.Empty;

        /// <summary>
        /// 开户日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public int Cid { get; set; }

        /// <summary>
        /// 币种全称
        /// </summary>
        public string CidFullName { get; set; } = string.Empty;

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>
        /// 是否启用
        /// </summary>
        public int IsUse { get; set; }

        /// <summary>
        /// Type and Id have no initializer and start at 0, unlike the string members.
        /// </summary>
        public int Type { get; set; }

        public int Id { get; set; }
    }
}
