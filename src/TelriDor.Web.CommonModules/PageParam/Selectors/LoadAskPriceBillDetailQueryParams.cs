using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Models;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// Detail query parameters for an ask price bill; the fields match the price response detail
    /// query.
    /// </summary>
    [Serializable]
    public class LoadAskPriceBillDetailQueryParams
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string BillNumberId { get; set; }

        /// <summary>
        /// 源业务类型
        /// </summary>
        public BillType OrderBillType { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 生效开始时间
        /// </summary>
        public string EffectStartDate { get; set; }

        /// <summary>
        /// 生效结束时间
        /// </summary>
        public string EffectEndDate { get; set; }

        /// <summary>
        /// 失效开始时间
        /// </summary>
        public string InvalidStartDate { get; set; }

        /// <summary>
        /// 失效结束时间
        /// </summary>
        public string InvalidEndDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
