using Galbenia.AutoMappers;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models.Bill.BuyModules;
using System;

namespace TelriDor.Web.CoreModules.Application.Buy.AskPriceBill.Dtos
{
    /// <summary>
    /// AskPriceBillOutputDetail
    /// </summary>
    [CreateMapFrom(false, typeof(AskPriceBillOutputDetail), ScanProperty = true)]
    public class AskPriceBillOutputDetail : BuyModules_IndexDetailBaseModel
    {
        /// <summary>
        /// This is the id of the document the line belongs to. It is a long, matching BillNumberId
        /// on the output header.
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// This is the tax-inclusive or tax-exclusive flag for the line. The input detail uses 0
        /// for tax-exclusive and 1 for tax-inclusive.
        /// </summary>
        public int ARType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 核算类型
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// MainUnit
        /// </summary>
        public int? UID { get; set; }

        /// <summary>
        /// 主计量单位
        /// </summary>
        public int? MUID { get; set; }

        /// <summary>
        /// 购方代码
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxQty { get; set; }

        /// <summary>
        /// 下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinQty { get; set; }

        /// <summary>
        /// 主计量单位上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxMQty { get; set; }

        /// <summary>
        /// 主计量单位下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinMQty { get; set; }

        /// <summary>
        /// 辅助计量单位上限数量
        /// </summary>
        [SkipHandler]
        public decimal? MaxFloatQty { get; set; }

        /// <summary>
        /// 辅助计量单位下限数量
        /// </summary>
        [SkipHandler]
        public decimal? MinFloatQty { get; set; }


        /// <summary>
        /// 最终单价
        /// </summary>
        public decimal? Price { get; set; }

        /// <summary>
        /// 非税最终单价
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 主计量单位最终单价
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 单价上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTotal { get; set; }

        /// <summary>
        /// 单价下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTotal { get; set; }

        /// <summary>
        /// 非税主计量单位最终单价
        /// </summary>
        public decimal? NMPrice { get; set; }

        /// <summary>
        /// 非税单价上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTotal { get; set; }

        /// <summary>
        /// 非税单价下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinTotal { get; set; }


        /// <summary>
        /// 优惠率
        /// </summary>
        public decimal? Discount { get; set; }

        /// <summary>
        /// 非税折扣率
        /// </summary>
        public decimal? NDiscount { get; set; }

        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 非税折扣单价
        /// </summary>
        public decimal? NDiscountPrice { get; set; }

        /// <summary>
        /// 主计量单位折扣单价
        /// </summary>
        public decimal? MDiscountPrice { get; set; }

        /// <summary>
        /// 折扣单价(折扣额)上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxDiscountTotal { get; set; }

        /// <summary>
        /// 折扣单价(折扣额)下限
        /// </summary>
        [SkipHandler]
        public decimal? MinDiscountTotal { get; set; }

        /// <summary>
        /// 非税折扣上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxDiscountTotal { get; set; }

        /// <summary>
        /// 非税折扣下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinDiscountTotal { get; set; }

        /// <summary>
        /// 非税主计量单位折扣单价
        /// </summary>
        public decimal? NMDiscountPrice { get; set; }


        /// <summary>
        /// 增值税率
        /// </summary>
        public decimal? Tax { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal? TaxPrice { get; set; }

        /// <summary>
        /// 主计量单位含税单价
        /// </summary>
        public decimal? MTaxPrice { get; set; }

        /// <summary>
        /// 非税单价
        /// </summary>
        public decimal? NTaxPrice { get; set; }

        /// <summary>
        /// 增值税下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTaxTotal { get; set; }

        /// <summary>
        /// 增值税上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTaxTotal { get; set; }

        /// <summary>
        /// 非税增值税上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTaxTotal { get; set; }

        /// <summary>
        /// 非税增值税下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinTaxTotal { get; set; }

        /// <summary>
        /// 增值税额上限
        /// </summary>
        [SkipHandler]
        public decimal? MaxTaxMoney { get; set; }

        /// <summary>
        /// 增值税额下限
        /// </summary>
        [SkipHandler]
        public decimal? MinTaxMoney { get; set; }

        /// <summary>
        /// 非税主计量单位含税单价
        /// </summary>
        public decimal? NMTaxPrice { get; set; }

        /// <summary>
        /// 非税增值税额上限
        /// </summary>
        [SkipHandler]
        public decimal? NMaxTaxMoney { get; set; }

        /// <summary>
        /// 非税增值税额下限
        /// </summary>
        [SkipHandler]
        public decimal? NMinTaxMoney { get; set; }


        /// <summary>
        /// 主辅单位转换率
        /// </summary>
        public decimal? MUnitRate { get; set; }

        /// <summary>
        /// 主辅单位消息
        /// </summary>
        public string MUnitMsg { get; set; }

        /// <summary>
        /// 辅助计量单位
        /// </summary>
        public int? FloatUID { get; set; }

        /// <summary>
        /// 辅主单位转换率
        /// </summary>
        public decimal? FloatUnitRate { get; set; }

        /// <summary>
        /// 辅助单位消息
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 暂停原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 价格来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 价格来源单据单据编号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// This is the source document id, read together with FromBillNumberID and FromBillType.
        /// Defaults to 0 when the line has no price source.
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 价格来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 单据进度
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 拆分行号
        /// </summary>
        public int SplitId { get; set; }

        /// <summary>
        /// 已停止
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 赠品
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// 物品编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 物品定位
        /// </summary>
        public int GoodsCostOrder { get; set; }
    }
}
