/*
 * Carries the query options for paste-style exact matching, which
 * PasteColumnService.QueryMulExactly reads.
 */
using Galbenia.Web.Common;
using Galbenia.Web.Models;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// PasteSelector Parameters
    /// </summary>
    [Serializable]
    public class PasteSelectorPageParams : PageBaseParams
    {
        /// <summary>
        /// When true, QueryMulExactly returns null without querying.
        /// </summary>
        public bool IsSkipExactQuery { get; set; }
        /// <summary>
        /// 筛选条件
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        ///匹配方式
        /// </summary>
        public string Mode { get; set; }
        /// <summary>
        /// 是否加载删除1 0
        /// </summary>
        public int IfDelete { get; set; }

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public int ifStop { get; set; } = 1;
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        public string IsOutsourcing { get; set; } = "";

        /// <summary>
        /// 标志 1,客户，2,供应商
        /// </summary>
        public int Flag { get; set; }
    }
}
