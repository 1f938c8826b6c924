using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Buy.BuyOrderBill.Domain;
using TelriDor.Web.Models.Bill.SaleModules;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos
{
    /// <summary>
    /// 销售业务单
    /// </summary>
    [CreateMapTo(typeof(OrderQueryInput))]
    public class PriceResponseBillInputDto : IDto
    {
        /// <summary>
        /// Declared as Int64 to match FromBillNumberID on the detail DTOs, so values pass through
        /// without narrowing. CreateMapTo maps this DTO onto OrderQueryInput, and AutoMapper
        /// matches members by name. Renaming this or any other member here silently drops it from
        /// the generated query input.
        /// </summary>
        public Int64 BillNumberId { get; set; }
        /// <summary>
        /// ids
        /// </summary>
        public List<int> Ids { get; set; }
        /// <summary>
        /// Bill type of the bill being created. It is kept separate from OrderBillType, and the two
        /// are not interchangeable.
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// Bill type of the source order bill to look up. It has no explicit default, while the id
        /// filters below are set to 0 explicitly. Both cases start at 0 either way.
        /// </summary>
        public int OrderBillType { get; set; }

        /// <summary>
        /// 往来单位id
        /// </summary>
        public int BId { get; set; } = 0;
        /// <summary>
        /// 成交对象id
        /// </summary>
        public int DealBId { get; set; } = 0;

        /// <summary>
        /// 供应商Id
        /// </summary>
        public int CId { get; set; } = 0;

        /// <summary>
        /// 职员
        /// </summary>
        public int EId { get; set; } = 0;

        /// <summary>
        /// 部门
        /// </summary>
        public int DId { get; set; } = 0;

        /// <summary>
        /// 仓库
        /// </summary>
        public int KId { get; set; } = 0;
    }
}
