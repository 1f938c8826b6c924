using Galbenia.AutoMappers;
using System.Web;

namespace TelriDor.Web.DataValidate.SysManage.PriceTrackOptions
{
    /// <summary>
    /// The attribute maps values in from FunctionConfigBaseEntity. Renaming a property here can
    /// stop that property from being filled.
    /// </summary>
    [CreateMapFrom(typeof(FunctionConfigBaseEntity))]
    public class PriceTrackOptionsEntity
    {
        /// <summary>
        /// 采购最新价参考单据 1采购订单，2采购单，3采购退货单
        /// </summary>
        public int buypricetrack { get; set; }

        /// <summary>
        /// 采购最新价（进货）取出菜单类型 1:商品类型 2:商品助记符
        /// </summary>
        public int buybtypeflag { get; set; }

        /// <summary>
        /// 零售最新价（销售）取出菜单类型 1:商品类型 2:商品助记符
        /// </summary>
        public int salebtypeflag { get; set; }

        /// <summary>
        /// 批发最新价（销售）参考单据 1销售订单，2销售单，3销售退货单
        /// </summary>
        public int buyorderpricetrack { get; set; }

        /// <summary>
        /// 采购最新价（进货）到绩效模块
        /// </summary>
        public int buypricetrackfield { get; set; }

        /// <summary>
        /// Like the fields near it, this is a plain int option. Its allowed values come from the
        /// option page, not from this class.
        /// </summary>
        public int buyorderbill { get; set; }

        public int buybill { get; set; }

        public int buybackbill { get; set; }

        public int buygoodsexchangebill { get; set; }

        /// <summary>
        /// Paired with salerecentlypricetrack, its counterpart on the sales side.
        /// </summary>
        public int recentlypricetrack { get; set; }

        /// <summary>
        /// 采购历史最低价参考单据 1采购订单，2采购单，3采购退货单
        /// </summary>
        public int buystypepricetrack { get; set; }

        /// <summary>
        /// 采购近期最低价(进货) 参考单据
        /// </summary>
        public int buystyperecpricetrack { get; set; }

        /// <summary>
        /// 零售最新价 参考单据 1销售订单，2销售单，3销售退货单
        /// </summary>
        public int saleorderpricetrack { get; set; }

        /// <summary>
        /// 零售最新价 (销售)到绩效模块
        /// </summary>
        public int salepricetrackfield { get; set; }

        /// <summary>
        /// saleorderbill, salebill and the bill flags after them are plain int options, like
        /// buyorderbill and its neighbours on the buy side.
        /// </summary>
        public int saleorderbill { get; set; }

        public int salebill { get; set; }

        /// <summary>
        /// 套餐销售
        /// </summary>
        public int combinationorderbill { get; set; }
        /// <summary>
        /// 套餐销售单
        /// </summary>
        public int combinationsalebill { get; set; }
        /// <summary>
        /// 套餐退货单
        /// </summary>
        public int combinationsalebackbill { get; set; }

        public int retailbill { get; set; }

        public int salebackbill { get; set; }

        public int retailbackbill { get; set; }

        public int salegoodsexchangebills { get; set; }

        /// <summary>
        /// Counterpart of recentlypricetrack on the sales side.
        /// </summary>
        public int salerecentlypricetrack { get; set; }

        /// <summary>
        /// 批发历史最低价(销售) 参考单据 1销售订单，2销售单，3销售退货单
        /// </summary>
        public int salestypepricetrack { get; set; }

        /// <summary>
        /// 零售近期最低价(销售) 参考单据
        /// </summary>
        public int salestyperecpricetrack { get; set; }

        /// <summary>
        /// 委托加工单 修改变动成本后是否一并修改结算市场价
        /// </summary>
        public int salepricetrack { get; set; }

        //完工入库单、批量完工入库单、其它业务差价跟踪处理
        //800100 下拉框 1.从委托加工单中读取  2.采用下述公式计算得到 （1）最近1期的采购价和增减比率（与最近2期比较）（2）最近1期最低价和增减比率（与最近2期比较）（3）最近1期销售价和增减比率（与最近2期比较）（4）最近1期最低零售价和增减比率（与最近2期比较）（5）最近1期销售均价和增减比率（与最近2期比较）

        public int enableentrustprocessingpricetracking { get; set; }

        /// <summary>
        /// Holds the drop-down choice described in the comment above: 1 reads from the entrust
        /// bill, 2 computes the price by formula.
        /// </summary>
        public int entrustprocessingricetracktype { get; set; }

        public int taskbill { get; set; }

        public int receivebill { get; set; }
    }
}
