/*
 * Describes one detail row of an ask-price bill used to build a purchase bill. On top of the
 * shared sale detail base it adds source-bill references, a stop flag, an unreached quantity, a
 * goods number and a gift marker.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    /// <summary>
    /// MapFrom copies the source row's Billtype, BillNumberId, ID and BillCode into the matching
    /// From fields. UnReachQty stays 0 when nothing sets it.
    /// </summary>
    public class BuyBillWithAskPriceBillDetailsDto : SaleModules_DetailsBaseDto, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IAgreeOn, IModel, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        [MapFrom("Billtype")]
        public int FromBilltype { get; set; }

        /// <summary>
        /// 事务标识
        /// </summary>
        [MapFrom("BillNumberId")]
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 单据ID
        /// </summary>
        [MapFrom("ID")]
        public int FromBillID { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        [MapFrom("BillCode")]
        public string FromBillCode { get; set; }
        /// <summary>
        /// 是否终止
        /// </summary>

        public bool IsStop { get; set; }
        /// <summary>
        /// 未达数量
        /// </summary>
        public decimal UnReachQty { get; set; } = 0;
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public int IsGift { get; set; }
    }
}
