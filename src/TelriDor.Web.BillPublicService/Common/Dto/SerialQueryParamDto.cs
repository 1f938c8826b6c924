using Galbenia.Web.Ajax;
using TelriDor.Web.Models;
using System.Collections.Generic;

namespace TelriDor.Web.BillPublicService.Common.Dto
{
    /// <summary>
    /// 串号查询参数
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class SerialQueryParamDto
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 往来单位编号
        /// </summary>
        public int BID { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int DealBId { get; set; }

        /// <summary>
        /// 借出是否按销售串号
        /// </summary>
        public int LendToSaleOrBuy { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 库存性质
        /// </summary>
        public int WxProperty { get; set; }

        /// <summary>
        /// 出库还是入库 1：出库 0：入库
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// Product ID, the same key as PID on the serial search body rows.
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// Storage slot ID inside the warehouse given by KID, matching CargoID on the body rows.
        /// </summary>
        public int CargoId { get; set; }

        /// <summary>
        /// Multi-attribute ID of the product, matching ItemID on the body rows.
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// Goods number of the serial item, matching GoodsNumber on the body rows.
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期限
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 串号
        /// </summary>
        public List<string> Serial { get; set; }

        /// <summary>
        /// 价格类型
        /// </summary>
        public string PriceType { get; set; }
    }
}
