using Galbenia.Web.Ajax;
namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// This is one request row for outbound cost price, keyed by item PID and partner KID.
    /// CostPrice is a decimal here but a string in OtherBillDetailsDto, so copying between them
    /// needs a conversion. Unlike OtherBillDetailsDto, this class is not marked Serializable.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class OutBatchGetCostPriceDto
    {
        /// <summary>
        /// 物料PID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 往来户KID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 出库数量加1号库存成本价
        /// </summary>
        public decimal CostPrice { get; set; }
    }
}
