using System;
using JalviTec.ORM;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Core.Sale.PriceResponseBill.Domain
{
    [TableMapper("Bill_PriceResponseBill")]
    public class PriceResponseBillDetailEntity
    {
        /// <summary>
        /// 单据区域ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 正式数据/数据中心返还序号
        /// </summary>
        [IgnoreColumn]
        public int __RowIndex { get; set; }

        /// <summary>
        /// 单据流水号ID
        /// </summary>
        public long BillNumberID { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// 报价类型
        /// </summary>
        public int ARType { get; set; }

        /// <summary>
        /// 价格有效起始日期
        /// </summary>
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 价格有效截止日期
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 价格ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        ///  1：————先进先出（FIFO）
        ///  2：————后进先出（Fromlast）
        ///  3：————加权平均法（Wamethod）
        ///  4：————每批方式（Compassem）
        ///  -1：----商品资料
        /// </summary>
        [IgnoreColumn]
        public int CostingMethod { get; set; }

        /// <summary>
        /// 商品CIQ档案表对应记录的编码
        /// </summary>
        [IgnoreColumn]
        public string UserCode { get; set; }

        /// <summary>
        /// 显示标题
        /// </summary>
        [IgnoreColumn]
        public string FullName { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 物流单位
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 费用ID
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 数量取值区间最大值
        /// </summary>
        public decimal? MaxQty { get; set; }

        /// <summary>
        /// 数量取值区间最小值
        /// </summary>
        public decimal? MinQty { get; set; }
        /// <summary>
        /// 物流数量取值区间最大值
        /// </summary>
        public decimal? MaxMQty { get; set; }
        /// <summary>
        /// 物流数量取值区间最小值
        /// </summary>
        public decimal? MinMQty { get; set; }
        /// <summary>
        /// 数量取值区间最大值（辅数量）
        /// </summary>
        public decimal? MaxFloatQty { get; set; }
        /// <summary>
        /// 数量取值区间最小值（辅数量）
        /// </summary>
        public decimal? MinFloatQty { get; set; }

        /// <summary>
        /// 单价
        /// </summary>
        public decimal? Price { get; set; }
        /// <summary>
        /// 本位币单价
        /// </summary>
        public decimal? NPrice { get; set; }

        /// <summary>
        /// 物流单价
        /// </summary>
        public decimal? MPrice { get; set; }

        /// <summary>
        /// 金额取值区间最大值。
        /// </summary>
        public decimal? MaxTotal { get; set; }

        /// <summary>
        /// 金额取值区间最小值。
        /// </summary>
        public decimal? MinTotal { get; set; }

        /// <summary>
        /// 本位币金额取值区间最大值。
        /// </summary>
        public decimal? NMaxTotal { get; set; }

        /// <summary>
        /// 本位币金额取值区间最小值。
        /// </summary>
        public decimal? NMinTotal { get; set; }
        /// <summary>
        /// 本位币物流单价
        /// </summary>
        public decimal? NMPrice { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal Discount { get; set; }
        /// <summary>
        /// 折扣后的单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 优惠后的单价（本位币）
        /// </summary>
        public decimal NDiscountPrice { get; set; }

        /// <summary>
        /// 物流优惠后的单价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 折扣后的单价最大值
        /// </summary>
        public decimal? MaxDiscountTotal { get; set; }
        /// <summary>
        /// 折扣后的单价最小值
        /// </summary>
        public decimal? MinDiscountTotal { get; set; }
        /// <summary>
        /// 折扣后的单价最大值（BWB）
        /// </summary>
        public decimal? NMaxDiscountTotal { get; set; }
        /// <summary>
        /// 折扣后的单价最小值（BWB）
        /// </summary>
        public decimal? NMinDiscountTotal { get; set; }

        /// <summary>
        /// 折扣后的物流单价（BWB）
        /// </summary>
        public decimal NMDiscountPrice { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 含税价
        /// </summary>
        public decimal TaxPrice { get; set; }
        /// <summary>
        /// 物流含税价
        /// </summary>
        public decimal MTaxPrice { get; set; }
        /// <summary>
        /// 本位币含税价
        /// </summary>
        public decimal NTaxPrice { get; set; }

        /// <summary>
        /// 含税金额最大值
        /// </summary>
        public decimal? MaxTaxTotal { get; set; }
        /// <summary>
        /// 含税金额最小值
        /// </summary>
        public decimal? MinTaxTotal { get; set; }
        /// <summary>
        /// 含税金额最大值（BWB）
        /// </summary>
        public decimal? NMaxTaxTotal { get; set; }
        /// <summary>
        /// 含税金额最小值（BWB）
        /// </summary>
        public decimal? NMinTaxTotal { get; set; }
        /// <summary>
        /// 税金最大值
        /// </summary>
        public decimal? MaxTaxMoney { get; set; }
        /// <summary>
        /// 税金最小值
        /// </summary>
        public decimal? MinTaxMoney { get; set; }
        /// <summary>
        /// 物流含税价（BWB）
        /// </summary>
        public decimal NMTaxPrice { get; set; }
        /// <summary>
        /// 税金最大值（BWB）
        /// </summary>
        public decimal? NMaxTaxMoney { get; set; }
        /// <summary>
        /// 税金最小值（BWB）
        /// </summary>
        public decimal? NMinTaxMoney { get; set; }

        /// <summary>
        /// 物流与单位的换算率
        /// </summary>
        public decimal MUnitRate { get; set; }
        /// <summary>
        /// 物流换算提示公式
        /// </summary>
        public string MUnitMsg { get; set; }
        /// <summary>
        /// 辅单位
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅单位与单位的换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 辅单位换算提示公式
        /// </summary>
        public string FloatUnitMsg { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }
        /// <summary>
        /// 报价来源
        /// </summary>
        public string PriceSource { get; set; }

        /// <summary>
        /// 来源单据流水号ID
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 来源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 是否完成
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 是否终止
        /// </summary>
        public int IsStop { get; set; }
        /// <summary>
        /// 箱型
        /// </summary>
        public int SplitId { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 订货数量
        /// </summary>
        public decimal OrderQty { get; set; }

        /// <summary>
        /// 订货数量(辅数量)
        /// </summary>
        public decimal OrderFloatQty { get; set; }

        /// <summary>
        /// 采购已到货数
        /// </summary>
        public decimal ReachQty { get; set; }

        /// <summary>
        /// 购已到货数(辅数量)
        /// </summary>
        public decimal ReachFloatQty { get; set; }


        /// <summary>
        ///调出数量或售出数量
        /// </summary>
        public decimal BackQty { get; set; }

        /// <summary>
        ///调出数量或售出数量(辅数量)
        /// </summary>
        public decimal BackFloatQty { get; set; }

        /// <summary>
        /// 是否赠送商品
        /// </summary>
        public int IsGift { get; set; }

        /// <summary>
        /// 物品编码ModelName
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 物品编码顺序排序ID
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 费用
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// 本位币费用
        /// </summary>
        public decimal NTotalFee { get; set; }
    }
}
