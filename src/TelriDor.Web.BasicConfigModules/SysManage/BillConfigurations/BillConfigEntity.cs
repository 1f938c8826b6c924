namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations
{
    /// <summary>
    /// 单据配置: the bill options of the account set, read from FunctionConfigHelper's settings.
    /// Each property marked From is saved under its lower-cased name (Web_SaveConfig).
    /// </summary>
    public class BillConfigEntity
    {
        /// <summary>店铺往来账, 1 - 按商品</summary>
        [From(FromType.UserConfig)]
        public int PaymentForPtype { get; set; }

        /// <summary>单价控制：采购录入单据时，单价高于【价格策略】中最高采购价时提示</summary>
        [From(FromType.UserConfig)]
        public string TopBuyPriceCheck { get; set; }

        /// <summary>单价控制：销售单据输入，单价低于【价格策略】中最低售价时提示</summary>
        [From(FromType.UserConfig)]
        public string LowSalePriceCheck { get; set; }

        /// <summary>同一商品、往来单位多条码</summary>
        [From(FromType.UserConfig)]
        public int IfMultiCode { get; set; }

        /// <summary>销售订单控制往来单位信用额度</summary>
        [From(FromType.UserConfig)]
        public string saleOrderArLimit { get; set; }

        /// <summary>单据表头显示的字段（BillHeadControlField 的 id，逗号分隔）</summary>
        public string ShowBillHeaderIds { get; set; }

        /// <summary>单据表头隐藏的字段（BillHeadControlField 的 id，逗号分隔）</summary>
        public string HideBillHeaderIds { get; set; }
    }
}
