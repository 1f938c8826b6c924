using TelriDor.Web.Core.Pages;

using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// Price base data search. Explain and Comment match partially, and Flag picks summary or
    /// detail.
    /// </summary>
    [Serializable]
    public class SearchPriceBaseDataPageParams : PageBaseParams
    {
        /// <summary>
        /// 编程
        /// </summary>
        public string PriceUserCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string PriceFullName { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        public string Cid { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// 说明（模糊查询）
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注（模糊查询）
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 汇总还是明细，True 汇总，False明细
        /// </summary>
        public bool Flag { get; set; }
    }
}
