using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.Model.StypePriceInfo;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.StypePriceInfo
{

    /// <summary>
    /// Mapped onto TB_Bas_PType_STypePrice_Entity, so property names must stay in step with that
    /// entity's columns. Several PreBuyPrice and PreSalePrice slots are marked void, but they still
    /// map and stay in the property list.
    /// </summary>
    [CreateMapTo(typeof(TB_Bas_PType_STypePrice_Entity))]
    public class StypePmPriceInput
    {
        /// <summary>
        /// 供应商编号
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 进价折扣 有AID时为具体数量，不是折扣
        /// </summary>
        public decimal PreBuyPrice1 { get; set; }


        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreBuyPrice2 { get; set; }


        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreBuyPrice3 { get; set; }

        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreBuyPrice4 { get; set; }
        /// <summary>
        /// 买折扣百度分之（单笔开单）
        /// </summary>
        public decimal PreBuyPrice5 { get; set; }

        /// <summary>
        /// 标准售价折扣（单笔）
        /// </summary>
        public decimal PreSalePrice1 { get; set; }
        /// <summary>
        /// 卖折扣百分之（客户销售方案）
        /// </summary>
        public decimal PreSalePrice2 { get; set; }
        /// <summary>
        /// 了折扣优先（客户销售方案）
        /// </summary>
        public decimal PreSalePrice3 { get; set; }

        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreSalePrice4 { get; set; }

        /// <summary>
        /// 商品-供应商零售折百分之
        /// </summary>
        public decimal PreSalePrice5 { get; set; }

        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreSalePrice6 { get; set; }
        /// <summary>
        /// 后述费 分成功能 参看售价节点
        /// </summary>
        public decimal PreSalePrice7 { get; set; }


        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreSalePrice8 { get; set; }

        /// <summary>
        /// 功能作废
        /// </summary>
        public decimal PreSalePrice9 { get; set; }
        /// <summary>
        /// 供应商-商品预设回佣折扣
        /// </summary>
        public decimal PreSalePrice10 { get; set; }

        /// <summary>
        /// 零售标准价
        /// </summary>
        public decimal RetailPrice { get; set; }

        /// <summary>
        /// 退货价折扣
        /// </summary>
        public decimal TopSalePrice { get; set; }

        /// <summary>
        /// 折让价
        /// </summary>

        public decimal LowSalePrice { get; set; }

        /// <summary>
        /// No summary is given for RecPrice. It maps by name like the other price fields.
        /// </summary>
        public decimal RecPrice { get; set; }

        /// <summary>
        /// 退货金额
        /// </summary>
        public decimal TopBuyPrice { get; set; }

        /// <summary>
        /// 视同进价
        /// </summary>
        public decimal ReferCostPrice { get; set; }

        /// <summary>
        /// 单位编号
        /// </summary>
        public int UId { get; set; }

        /// <summary>
        /// 是否基本单位
        /// </summary>
        public bool IsBaseUnitID { get; set; }

    }
}
