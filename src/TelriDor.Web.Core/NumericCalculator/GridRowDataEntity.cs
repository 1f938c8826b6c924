using System;
using TelriDor.Web.Models;

namespace TelriDor.Web.Core.NumericCalculator
{
    /// <summary>
    /// 分录数量
    /// </summary>
    [Serializable]
    public class GridRowDataEntity : IBillCalculatorEntity
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        #region 数量
        /// <summary>
        /// 数量
        /// </summary>
        public decimal? Qty { get; set; }
        /// <summary>
        /// 最小数量
        /// </summary>
        public decimal? MinQty { get; set; }
        /// <summary>
        /// 最大数量
        /// </summary>
        public decimal? MaxQty { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal? MQty { get; set; }
        /// <summary>
        /// 最小辅助数量
        /// </summary>
        public decimal? MinMQty { get; set; }
        /// <summary>
        /// 最大辅助数量
        /// </summary>
        public decimal? MaxMQty { get; set; }

        /// <summary>
        /// 浮动辅单位数量
        /// </summary>
        public decimal? FloatQty { get; set; }
        /// <summary>
        /// 浮动辅单位数量
        /// </summary>
        public decimal? MaxFloatQty { get; set; }
        /// <summary>
        /// 浮动辅单位数量
        /// </summary>
        public decimal? MinFloatQty { get; set; }
        /// <summary>
        /// 浮动辅单位率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }
        /// <summary>
        ///辅助单位 -只是展示用
        /// </summary>
        public string AssistantUnit { get; set; }
        /// <summary>
        /// 自定义辅单位名称
        /// </summary>
        public string CustomAssistantUnit { get; set; }

        #endregion
        #region 金额
        /// <summary>
        /// 税率
        /// </summary>
        public decimal? Tax { get; set; }
        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? Discount { get; set; }
        /// <summary>
        /// 扣率切换时，回算单价
        /// </summary>
        public bool DiscountExcel { get; set; }
        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? DiscountTotal { get; set; }
        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? MaxDiscountTotal { get; set; }
        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? MinDiscountTotal { get; set; }

        /// <summary>
        /// 折扣额(本位币)
        /// </summary>
        public decimal? NDiscountTotal { get; set; }
        /// <summary>
        /// 折扣额(本位币)
        /// </summary>
        public decimal? NMaxDiscountTotal { get; set; }
        /// <summary>
        /// 折扣额(本位币)
        /// </summary>
        public decimal? NMinDiscountTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal? TaxTotal { get; set; }
        /// <summary>
        /// 税额最大金额
        /// </summary>
        public decimal? MaxTaxTotal { get; set; }
        /// <summary>
        /// 税额最小金额
        /// </summary>
        public decimal? MinTaxTotal { get; set; }
        /// <summary>
        /// 税额在单据本位币上的值
        /// </summary>
        public decimal? NTaxTotal { get; set; }
        /// <summary>
        /// 税额在单据本位币上的值
        /// </summary>
        public decimal? NMaxTaxTotal { get; set; }
        /// <summary>
        /// 税额在单据本位币上的值
        /// </summary>
        public decimal? NMinTaxTotal { get; set; }
        /// <summary>
        /// 价税合计
        /// </summary>
        public decimal? Total { get; set; }
        /// <summary>
        /// 价税合计最大金额
        /// </summary>
        public decimal? MaxTotal { get; set; }
        /// <summary>
        /// 价税合计最大小金额
        /// </summary>
        public decimal? MinTotal { get; set; }
        /// <summary>
        /// 税额 本位币(当前金额*单据汇率)
        /// </summary>
        public decimal? NTotal { get; set; }
        /// <summary>
        /// 税额 本位币(当前金额*单据汇率)，
        /// </summary>
        public decimal? NMaxTotal { get; set; }
        /// <summary>
        /// 税额 本位币(当前金额*单据汇率)
        /// </summary>
        public decimal? NMinTotal { get; set; }
        /// <summary>
        /// 税额(价税合计*税率) 
        /// </summary>
        public decimal? TaxMoney { get; set; }
        /// <summary>
        /// 税额最大金额(价税最大合计*税率)
        /// </summary>
        public decimal? MaxTaxMoney { get; set; }
        /// <summary>
        /// 税额最小金额
        /// </summary>
        public decimal? MinTaxMoney { get; set; }

        /// <summary>
        /// 税额本位币额
        /// </summary>
        public decimal? NTaxMoney { get; set; }
        /// <summary>
        /// 税额本位币额
        /// </summary>
        public decimal? NMaxTaxMoney { get; set; }
        /// <summary>
        /// 税额本位币额
        /// </summary>
        public decimal? NMinTaxMoney { get; set; }
        #endregion
        #region 单位金额
        /// <summary>
        /// 基本单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 基本单价(本位币)
        /// </summary>
        public decimal? NPrice { get; set; }
        /// <summary>
        /// 辅助单价
        /// </summary>
        public decimal? MPrice { get; set; }
        /// <summary>
        /// 辅助单价(本位币)
        /// </summary>
        public decimal? NMPrice { get; set; }
        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }
        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }
        /// <summary>
        /// 本位币折扣单价
        /// </summary>
        public decimal? NDiscountPrice { get; set; }
        /// <summary>
        /// 本位币折扣单价
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }
        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }
        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }
        /// <summary>
        /// 本位币含税单价
        /// </summary>
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// Holds the previous NTaxMoney value alongside the current one; the shown code never sets
        /// or reads it.
        /// </summary>
        public decimal? OldNTaxMoney { get; set; }


        #endregion
        #region 其它

        /// <summary>
        /// 售价类型
        /// </summary>
        public int PriceStyle { get; set; }

        /// <summary> 换算率 </summary>
        public decimal? Rate { get; set; }

        /// <summary> 
        /// 辅换算率
        /// </summary> 
        public decimal? MUnitRate { get; set; }

        /// <summary>
        /// 销售额 
        /// </summary>
        public decimal? SaleTotal { get; set; }

        /// <summary>
        /// 存储销售价格规则 
        /// </summary>
        public int PriceDetailID { get; set; }

        /// <summary>
        /// 订单接收策略:是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        /// <summary>
        /// 订单接收策略:是否促销赠品
        /// </summary>
        public decimal? IsPromoGift { get; set; }

        /// <summary>
        /// 是否来自促销活动
        /// </summary>
        public int? PromotionType { get; set; }

        /// <summary>
        /// 浮动辅单位ID
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 辅单位ID
        /// </summary>
        public int? MUID { get;  set; }

        /// <summary>
        /// 主单位编码
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 出入库明细类别
        /// </summary>
        public string DetailType { get; set; }

        /// <summary>
        /// 记录原始数据
        /// </summary>
        public decimal oldQty { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so readers can compare it without a null
        /// check.
        /// </summary>
        public string ARType { get; set; } = "";

        #endregion
    }
}
