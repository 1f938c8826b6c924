/*
 * Describes one detail line of a sale order built from a PriceResponseBill, and is the element
 * type of SaleOrderWithPriceResponseBillDto.Details. Shared line fields come from
 * SaleModules_DetailsBaseDto. The MapFrom attributes copy the source record's Billtype,
 * BillNumberId, ID and BillCode into the From* properties, so each order line keeps a link to the
 * bill it came from. The layout matches the sale-bill variant except for UnOrderQty.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using System;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill.Dtos
{
    /// <summary>
    /// 销售业务单-PriceResponseBill
    /// </summary>
    public class SaleOrderWithPriceResponseBillDetailsDto :
        SaleModules_DetailsBaseDto,
        IPtypeEntityAgreeOn_Int,
        IPtypeEntityBaseAgreeOn<int>,
        IAgreeOn,
        IModel,
        IPtypePropertyAgreeOn
    {
        #region SaleOrder

        /// <summary>
        /// 业务操作历程
        /// </summary>
        [MapFrom("Billtype")]
        public int FromBilltype { get; set; }
        /// <summary>
        /// 业务操作历程
        /// </summary> 
        [MapFrom("BillNumberId")]
        public Int64 FromBillNumberID { get; set; }
        /// <summary>
        /// 业务操作历程
        /// </summary>
        [MapFrom("ID")]
        public int FromBillID { get; set; }
        /// <summary>
        /// 业务操作历程
        /// </summary>
        [MapFrom("BillCode")]
        public string FromBillCode { get; set; }

        /// <summary>
        /// 关闭准备转订单
        /// </summary>
        public bool IsStop { get; set; }
        /// <summary>
        /// Has no MapFrom attribute, unlike the From* fields above, and stays 0 when nothing sets
        /// it. It is a decimal like the amounts below, so fractional values are kept.
        /// </summary>
        public decimal UnOrderQty { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal TotalFee { get; set; }
        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal NTotalFee { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }
        #endregion
    }
}
