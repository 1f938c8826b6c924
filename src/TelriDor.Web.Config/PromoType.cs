using System;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 活动方式
    /// </summary>
    [Serializable]
    [WebType]
    public enum PromoType
    {
        #region 购满 XX 元
        /// <summary>
        ///  购满 XX 元减 XX 元
        /// </summary>
        BuyOverMinusTotal,

        /// <summary>
        /// 购满 XX 元一定要赠送礼品
        /// </summary>
        BuyOverHandselGif,

        /// <summary>
        /// 购满 XX 元打折
        /// </summary>
        BuyOverDiscount,

        #endregion


        #region 购满 XX 件
        /// <summary>
        /// 购满若干件 减若干钱 (合用于传统满减活动多夏)
        /// </summary>
        EnoughMinusTotal,


        /// <summary>
        /// 购满若干件  打若干折(合用于传统满减活动多夏)
        /// </summary>
        EnoughDiscount,

        /// <summary>
        /// 购满若干件 一定要赠送礼品
        /// </summary>
        EnoughGift,

        /// <summary>
        /// 购满若干件 AA元可以以 BB价格购买                                                                                                                                     
        /// </summary>
        EnoughSpecialPrice,

        /// <summary>
        /// 捆绑购买
        /// </summary>
        EnoughBindGoods,
        #endregion


        /// <summary>
        /// 距离过期时间
        /// </summary>
        GoodsNearOutDateDiscount,

        /// <summary>
        /// 距离过期时间
        /// </summary>
        GoodsNearOutDateSpecialPrice,
    }
}
