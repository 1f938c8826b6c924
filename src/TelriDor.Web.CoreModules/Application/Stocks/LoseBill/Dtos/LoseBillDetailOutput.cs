/*
 * Carries one loss-bill detail row back to the caller. It is mapped from
 * LoseBillDetailOutputEntity and builds on the shared stock-detail base, with keys serialised in
 * lower case. Besides cost, batch and date fields, it holds quantities, prices, serial-number
 * data, remarks and service flags, plus optional virtual-stock and book quantities.
 */
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.StocksModules;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos
{
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(LoseBillDetailOutputEntity))]
    public class LoseBillDetailOutput: StocksModules_DetailsBaseDto, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn, IBillDetailsIDAgreeOn<int>, IAgreeOn, IModel, IPtypeEntityAgreeOn_Int, IPtypeEntityBaseAgreeOn<int>, IPtypePropertyAgreeOn
    {
        /// <summary>
        /// Unlike the nullable input-detail field, this is a plain decimal, as are Qty, Price,
        /// Total and MPrice below, so an output row can never hold null in them.
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// 成本价计算自增列
        /// </summary>
        public int GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成本价单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// A plain int here, while the input detail's SID is nullable.
        /// </summary>
        public int SID { get; set; }
        public decimal Qty { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal MPrice { get; set; }
        public bool Draft { get; set; }
        /// <summary>
        /// RedWord is an int here but nullable on LoseBillInputDetail.
        /// </summary>
        public int RedWord { get; set; }
        public bool IfRepair { get; set; }
        /// <summary>
        /// Serial and IfSerial have the same string and int types as on LoseBillInputDetail.
        /// </summary>
        public string Serial { get; set; }
        public int IfSerial { get; set; }
        public int SerialLength { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
        public bool IsService { get; set; }
        public bool IfUseGoodsNum { get; set; }

        /* 虚拟库存 */
        /// <summary>
        /// 虚拟库存数量
        /// </summary>
        public decimal? VirtualstockQty { get; set; }
        /// <summary>
        /// 帐面存量
        /// </summary>
        public decimal? AccountQty { get; set; }
    }
}
