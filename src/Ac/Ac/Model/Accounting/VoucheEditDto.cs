/*
 * Extends the voucher header DTO for editing with entry lines, a period label built from FYear and
 * FMonth, and the related business document's type and Id plus an attachment flag.
 */
using System;
using System.Collections.Generic;
using Ac.Model.Enum.Bill;
using Ac.Model.QueryParams.Accounting;
using Models;

namespace Ac.Model.Accounting
{
    [Serializable]
    public class VoucheEditDto : Ac_Bill_Voucher_Index_Dto
    {
        private string _periodInfo;

        public string PeriodInfo
        {
            get
            {
                // Example: FYear 3 and FMonth 12 give "3年第12期"; FYear 0 or below gives an empty
                // string.
                if (FYear > 0)
                {
                    return $"{FYear}年第{FMonth}期";
                }

                return string.Empty;
            }
            set
            {
                _periodInfo = value;
            }
        }

        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<AccountingVoucherItemParsms> Details { get; set; }


        /// <summary>
        /// 单据业务类型
        /// </summary>
        public int FileBusinessType { get; set; }

        /// <summary>
        /// 单据业务Id
        /// </summary>

        public long FileBusinessId { get; set; }
        /// <summary>
        /// 是否操作附件
        /// </summary>
        public bool IsOperateAttachment { get; set; }
    }
}
