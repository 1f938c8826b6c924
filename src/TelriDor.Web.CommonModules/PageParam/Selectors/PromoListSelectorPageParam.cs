using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using System;
using System.Collections.Generic;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 促销活动选择器中参数
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class PromoListSelectorPageParam : PageBaseParams
    {
        /// <summary>
        /// 操作员id
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        public int? Sid { get; set; }

        /// <summary>
        /// 库房Id
        /// </summary>
        public int? Kid { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        /// 活动ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 活动日期
        /// </summary>
        public string PromoDate { get; set; }

        /// <summary>
        /// 活动时间
        /// </summary>
        public string PromoTime { get; set; }

        /// <summary>
        /// 活动星期
        /// </summary>
        public string WeekTime { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public int? VipId { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public int? DealBid { get; set; }

        /// <summary>
        /// 购销商
        /// </summary>
        public int? Bid { get; set; }

        /// <summary>
        /// 操作员id
        /// </summary>
        public int? Eid { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal? TotalQty { get; set; }

        /// <summary>
        /// 商品明细
        /// </summary>
        public List<BillDetail> BillDetail { get; set; }

        /// <summary>
        /// 卡类对象
        /// </summary>
        public List<BillValidateDetail> BillValidateDetail { get; set; }
    }

    /// <summary>
    /// A goods line sent with a promotion request; keys are serialized in lower case because of
    /// EntityClass(LowerCaseKey = true), so client scripts must use lower-case names.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillDetail
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public int Pid { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public decimal NTotal { get; set; }

        public decimal Qty { get; set; }
    }

    /// <summary>
    /// A card line sent with a promotion request; it also uses lower-case keys, and ValidDate is a
    /// string passed through unparsed.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    public class BillValidateDetail
    {
        /// <summary>
        /// 卡类ID
        /// </summary>
        public int Pid { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string ValidDate { get; set; }
    }
}
