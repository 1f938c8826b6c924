/*
 * Describes one detail row of a request bill used to build a purchase bill. It builds on the
 * shared sale detail base and adds source-bill references, a stop flag and two unreached
 * quantities.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Application.Buy.BuyBill.Dtos
{
    /// <summary>
    /// The From fields are filled from the source's Billtype, BillNumberId, ID and BillCode through
    /// MapFrom. Both unreached quantities start at 0.
    /// </summary>
    public class BuyBillWithRequestBillDetailsDto : SaleModules_DetailsBaseDto, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IAgreeOn, IModel, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// 未达数量
        /// </summary>
        public decimal UnReachQty { get; set; } = 0;
        /// <summary>
        /// 未达浮动数量
        /// </summary>
        public decimal UnReachFloatQty { get; set; } = 0;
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
    }
}
