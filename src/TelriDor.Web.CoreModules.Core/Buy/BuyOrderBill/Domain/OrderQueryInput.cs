/*
 * Carries the criteria for an order lookup: a single BillNumberId or an Ids list, the bill and
 * order types, and several ID filters. BillNumberId and OrderBillType share their names with the
 * two parameters that OrderIndexQuery filters on.
 */
using TelriDor;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain
{
public    class OrderQueryInput : IDto, IModel
    {
        public long BillNumberId { get; set; }

        /// <summary>
        /// Ids has no initializer and stays null unless the caller sets it.
        /// </summary>
        public List<int> Ids { get; set; }

        public int BillType { get; set; }
        /// <summary>
        /// 订单类型 0 采购订单 1 销售订单
        /// </summary>
        public int OrderBillType { get; set; }

        public int KId { get; set; }

        public int BId { get; set; }

        public int DealBId { get; set; }

        public int CId { get; set; }

        public int EId { get; set; }

        public int DId { get; set; }


    }
}
