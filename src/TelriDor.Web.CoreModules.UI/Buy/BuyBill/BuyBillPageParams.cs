/*
 * Serializable parameters for the buy bill page, adding the IsQCGenBill and IsBuyOrderGenBill
 * source flags and the ids of the records a bill is generated from.
 */
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyBill
{
    [Serializable]
    public class BuyBillPageParams : BillPageBaseParams
    {
        public bool IsQCGenBill { get; set; }
        public bool IsBuyOrderGenBill { get; set; }

        public long FromBillnumberId { get; set; }

        public List<int> FromIds { get; set; }

        /// <summary>
        /// 生成的结果单据单据编号入口
        /// 跟订货单有关
        /// </summary>
        public List<long> FromOrderBillnumberIds { get; set; }

    }
}
