/*
 * Parameters for the serial number selector on top of PageBaseParams. The empty constructor leaves
 * every value at its type default: ints and CostPrice at 0, strings at null. Only FilterRemarks
 * has an explicit default, also 0. The ids and flags are ints, and the date and barcode fields are
 * strings passed through unparsed.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 序列号选单参数
    /// </summary>
    [System.Serializable]
    public class SerialColumnSelectorPageParam : PageBaseParams
    {
        public SerialColumnSelectorPageParam()
        {
        }

        /// <summary>
        /// 请求的单据类型
        /// </summary>
        public BillType BillType { get; set; }

        public int SID { get; set; }

        public int BID { get; set; }
        public int DealBId { get; set; }
        /// <summary>
        /// LendToSaleOrBuy, WxProperty and InOrOut are plain ints with no enum or range check here;
        /// unset means 0.
        /// </summary>
        public int LendToSaleOrBuy { get; set; }

        public int KID { get; set; }


        public int WxProperty { get; set; }

        public int InOrOut { get; set; }

        public int PID { get; set; }

        public int WID { get; set; }

        public int SubcontractBID { get; set; }
        /// <summary>
        /// 扫入型号
        /// </summary>
        public int CargoId { get; set; }
        /// <summary>
        /// 扫入商品
        /// </summary>
        public int ItemId { get; set; }
        /// <summary>
        /// 货品条码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 出厂日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 序列号条码
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// PriceType is free text, not an enum, and is left null unless supplied.
        /// </summary>
        public string PriceType { get; set; }
        /// <summary>
        /// 是否进行过滤填在备注中的序列号
        /// </summary>
        public int FilterRemarks { get; set; } = 0;
    }
}
