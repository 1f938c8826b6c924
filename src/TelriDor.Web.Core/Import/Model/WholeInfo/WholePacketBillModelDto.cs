using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core.NumericCalculator;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// One shipment row carrying both the outgoing side inherited from WholeBillModelDto and the
    /// combined-packing side, whose fields end in _In. PID_In, KID_In, CargoID_In and ItemID_In are
    /// nullable, so an unresolved lookup stays null rather than zero. ErrMsg_In and ErrorMsg_In are
    /// separate message fields. NShareFee has no _In suffix even though it sits among the packing
    /// fields.
    /// </summary>
    public class WholePacketBillModelDto : WholeBillModelDto
    {
        /// <summary>
        /// 合装数量
        /// </summary>
        public decimal? Qty_In { get; set; }

        /// <summary>
        /// 合作数量
        /// </summary>
        public decimal? MQty_In { get; set; }

        /// <summary>
        /// 转换系数
        /// </summary>
        public decimal? MUnitRate_In { get; set; }

        /// <summary>
        /// 合装错误信息
        /// </summary>
        public string ErrMsg_In { get; set; }

        /// <summary>
        /// 合装产品ID
        /// </summary> 
        public int? PID_In { get; set; }

        /// <summary>
        /// 合装款式ID
        /// </summary>
        public int? KID_In { get; set; }

        /// <summary>
        /// 合装货主ID
        /// </summary>
        public int? CargoID_In { get; set; }

        /// <summary>
        /// 合装产品单位
        /// </summary>
        public int? ItemID_In { get; set; }

        /// <summary>
        /// 合装款式
        /// </summary>
        public string KtypeInfo_In { get; set; }

        /// <summary>
        /// 合装货主
        /// </summary>
        public string CargoInfo_In { get; set; }

        /// <summary>
        /// 合装产品
        /// </summary>
        public string PtypeInfo_In { get; set; }

        /// <summary>
        /// 合装单位
        /// </summary>
        public string ItemInfo_In { get; set; }

        /// <summary>
        /// 是否是基准单位
        /// </summary>
        public int? IsBaseUnitID_In { get; set; }

        /// <summary>
        /// 合装明细错误信息
        /// </summary>
        public string ErrorMsg_In { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate_In { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate_In { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber_In { get; set; }

        /// <summary>
        /// 动态属性
        /// </summary>
        public string BoomType_In { get; set; }

        /// <summary>
        /// 动态属性 
        /// </summary>
        public int? BomType_In { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public int IsbasicUnit_In { get; set; }

        /// <summary>
        /// 换算数量
        /// </summary>
        public decimal? FloatQTY_In { get; set; }

        /// <summary>
        /// 实际到货日期
        /// </summary>
        public string ReachDate_In { get; set; }

        /// <summary>
        /// 保质期
        /// </summary>
        public decimal? AlertDay_In { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal? PriceInfo_In { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial_In { get; set; }

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1_In { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2_In { get; set; }

        /// <summary> 
        /// 备注
        /// </summary>
        public string Remarks_In { get; set; }

        /// <summary>
        /// 参考成本
        /// </summary>
        public decimal? ReferCostPrice_In { get; set; }

        /// <summary>
        /// 实际成本
        /// </summary>
        public decimal? GoodsCostPrice_In { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod_In { get; set; }

        /// <summary>
        /// 是否服务
        /// </summary>
        public bool IsService_In { get; set; }

        /// <summary>
        /// 服务费用
        /// </summary>
        public decimal? NTotalFee_In { get; set; }

        /// <summary>
        /// 打包方式
        /// </summary>
        public int? PBUsercodeID_In { get; set; }  

        /// <summary>
        /// 打包费用
        /// </summary>
        public decimal? NShareFee { get; set; }

        /// <summary>
        /// 浮动转换ID
        /// </summary>
        public int? FloatUID_In { get; set; }

        /// <summary>
        /// 合装UID
        /// </summary>
        public int? MUID_In { get; set; }

        /// <summary>
        /// 基准单位UID
        /// </summary>
        public int? UID_In { get; set; }

        /// <summary>
        /// 浮动转换系数
        /// </summary>
        public decimal? FloatUnitRate_In { get; set; }

        /// <summary>
        /// 合装浮动数量
        /// </summary>
        public decimal? FloatQty_In { get; set; }
    }
}
