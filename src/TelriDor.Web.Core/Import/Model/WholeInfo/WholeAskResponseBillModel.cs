using TelriDor.Web.Models.Bill;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Core.Import.Model.WholeInfo
{
    /// <summary>
    /// 调价单导入明细实体
    /// </summary>
    public class WholeAskResponseBillModel
    {
        /// <summary>
        /// Row-level error text; here named ErrorMsg, not ErrMsg.
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 暂存仓库
        /// </summary>
        public string KtypeInfo { get; set; }

        /// <summary>
        /// 商品仓位
        /// </summary>
        public string CargoInfo { get; set; }

        /// <summary>
        /// 商品自定义编号
        /// </summary>
        public string PtypeInfo { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public string ItemInfo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// Goods number text from the sheet.
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 箱规类型
        /// </summary>
        public string BoomType { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string UnitInfo { get; set; }

        /// <summary>
        /// 是否包含基本单位
        /// </summary>
        public int IsbasicUnit { get; set; }

        /// <summary>
        /// Quantity in the chosen unit; nullable when left blank.
        /// </summary>
        public decimal? MQty { get; set; }

        /// <summary>
        /// 箱数
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 预计到货日
        /// </summary>
        public string ReachDate { get; set; }

        /// <summary>
        /// Price column; nullable, so an empty cell is not read as zero.
        /// </summary>
        public decimal? PriceInfo { get; set; }

        /// <summary>
        /// 折扣
        /// </summary>
        public decimal? DiscountExc { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        public decimal? TaxExc { get; set; }

        /// <summary>
        /// Gift flag as raw text, interpreted wherever the rows are checked.
        /// </summary>
        public string IsgiftInfo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? NTotalFee { get; set; }


        /// <summary>
        /// 最小起订量
        /// </summary>
        public decimal? MinQty { get; set; }

        /// <summary>
        /// 最大订量
        /// </summary>
        public decimal? MaxQty { get; set; }

        /// <summary>
        /// 最小起订量
        /// </summary>
        public decimal? MinMQty { get; set; }

        /// <summary>
        /// 最大订量
        /// </summary>
        public decimal? MaxMQty { get; set; }

        /// <summary>
        /// 最小起订箱
        /// </summary>
        public decimal? MinFloatQty { get; set; }

        /// <summary>
        /// 最大订箱
        /// </summary>
        public decimal? MaxFloatQty { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartDate { get; set; }
        /// <summary>
        /// Pairs with StartDate to bound the validity period; either may be absent.
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public string ARType { get; set; }
    }
}
