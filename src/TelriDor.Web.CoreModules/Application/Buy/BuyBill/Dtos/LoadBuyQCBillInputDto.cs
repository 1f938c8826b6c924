/*
 * Carries the input for loading a buy QC bill: a bill number ID, selected Ids, the bill and source
 * types, EId, DId, DealBId and order number IDs.
 */
using System.Collections.Generic;
using JalviTec.ORM;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    public class LoadBuyQCBillInputDto : TelriDor.IDto, TelriDor.IModel
    {
        public long BillNumberId { get; set; }
        /// <summary>
        /// Both lists are null when unset. FromOrderBillnumberIds holds long values like
        /// BillNumberId, while Ids holds int.
        /// </summary>
        public List<int> Ids { get; set; }
        public int BillType { get; set; }
        /// <summary>
        /// 源单类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EId { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int DId { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBId { get; set; }
        /// <summary>
        /// 订单事务标识集合
        /// </summary>
        public List<long> FromOrderBillnumberIds { get; set; }
    }
}
