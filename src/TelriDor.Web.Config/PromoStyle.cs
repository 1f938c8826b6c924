namespace TelriDor.Web.Config
{
    /// <summary>
    ///涉及金额样式
    /// </summary>
    public enum PromoStyleDiscount
    {
        /// <summary>
        /// 减金额
        /// </summary>
        ReduceMoney,
        /// <summary>
        /// 积分送券
        /// </summary>
        PointCoupons,
        /// <summary>
        /// 赠品
        /// </summary>
        Gift,
        /// <summary>
        /// 折扣
        /// </summary>
        Discount,
        /// <summary>
        /// 底价
        /// </summary>
        BargainPrice,
        /// <summary>
        /// 捆绑商品
        /// </summary>
        BindGoods,
    }

    /// <summary>
    /// 活动范围
    /// </summary>
    public enum PromoStylePtype
    {
        /// <summary>
        /// 购物车全场
        /// </summary>
        BuyTotal,
        /// <summary>
        /// 购物车指定商品
        /// </summary>
        BuyPtype,
        /// <summary>
        /// 限期
        /// </summary>
        BuyInDate,
    }
}
