using System;
using System.Collections.Generic;
using Models;
using Ac.Model.QueryParams.BaseInfo;

namespace Ac.Model.BasicSet.Voucher
{
    /// <summary>
    /// 常用凭证保存传入参数
    /// </summary>
    [Serializable]
    public class CommonVoucheEditDto : Ac_Bas_Common_Voucher_Dto
    {
        /// <summary>
        /// 明细表
        /// </summary>
        public List<BasCommonVoucherItemParsms> Details { get; set; }

    }
}
