/*
 * Holds the filters for the template list query. ProduceModelListDataProvider passes each one to
 * the stored procedure under a similar name, for example ProPUserCode as @PUserCode and
 * ProPFullName as @PFullName. DraftType starts at -1, which its own comment gives as the value for
 * all, so a type filter that is never set matches both bill types.
 */
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.ReportModules.Stocks.ProduceModel
{
    [Serializable()]
    public class ProduceModelListPageParam : PageBaseParams
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string ModelName { get; set; }
        /// <summary>
        /// 制单人账号
        /// </summary>
        public string ProPUserCode { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        public string ProPFullName { get; set; }
        /// <summary>
        /// 入库仓编码
        /// </summary>
        public string KInIDs { get; set; }
        /// <summary>
        /// 出库仓编码
        /// </summary>
        public string KOutIDs { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 类型-1 全部 0-组装单 1-拆卸单
        /// </summary>
        public int DraftType { get; set; } = -1;
    }
}
