/*
 * Carries a bill request as data: a main bill id, a list of header bill ids, a bill type, and two
 * integer fields named EId and DId, all settable.
 */
using TelriDor.Web.CoreModules.Core.Buy.AskPriceBill.Domain;
using TelriDor;
using System.Collections.Generic;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPrice.Dtos
{
    public class RequestBillInputDto : IDto
    {
        /// <summary>
        /// 主表单
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 表头单据编号
        /// </summary>
        public List<int> Ids { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        public int EId { get; set; }
        public int DId { get; set; }

    }


}
