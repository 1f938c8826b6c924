namespace TelriDor.Web.Core.Billings
{
    /// <summary>
    /// 系统消息类型
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// 异常中断
        /// </summary>
        Exception = -99999,

        /// <summary>
        /// 成功
        /// </summary>
        WithOk = 0,

        /// <summary>
        /// 错误
        /// </summary>
        WithError = 1,

        /// <summary>
        /// 常规确认
        /// </summary>
        WithBillConfirm = 2,

        /// <summary>
        /// 用户表数据不完整
        /// </summary>
        WithRecode = 3,

        /// <summary>
        /// 进货价格设定
        /// </summary>
        WithCostPriceInput = 4,

        /// <summary>
        /// 停止审核/反审核确认
        /// </summary>
        WithAuditConfirm = 5,

        /// <summary>
        /// 预开价格确认
        /// </summary>
        WithPriceConfirm = 6,

        /// <summary>
        /// 无商品库存提示
        /// </summary>
        WithVirtualStockConfirm = 7,

        /// <summary>
        /// 未注册用户确认
        /// </summary>
        WithLicenceConfirm = 8,

        /// <summary>
        /// 低于库存下限确认
        /// </summary>
        WithAlarmStock = 9,

        /// <summary>
        /// 低价销售
        /// </summary>
        WithMinDiscountConfirm = 10,

        /// <summary>
        /// 妆价售价验证
        /// </summary>
        LowSalePriceCheckPSW = 11,

        /// <summary>
        /// 高价进货
        /// </summary>
        TopBuyPriceCheckPSW = 12,

        /// <summary>
        /// 用户表数据不完整已经自动补齐（第一次启用）
        /// </summary>
        WithRecodeAuto = 13,

        /// <summary>
        /// 显示定时任务等待
        /// </summary>
        WithQuartzWait = 14,

        /// <summary>
        /// 显示进度条
        /// </summary>
        GridMessageShow = 15,

        // Aliases the report modules name: the same batch code in 040 sends WithOk and WithError for these.
        Info = WithOk,
        Error = WithError,
        Fail = WithError,
        Success = WithOk
    }
}
