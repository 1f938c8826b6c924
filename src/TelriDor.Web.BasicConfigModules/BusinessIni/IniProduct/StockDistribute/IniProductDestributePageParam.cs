/*
 * Holds the parameters of a stock-distribution page for initial products: a numeric product ID, an
 * end-date point string and an SID string.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.BusinessIni.IniProduct.StockDistribute
{
    [Serializable]
    public class IniProductDestributePageParam : PageBaseParams
    {
        public int PID { get; set; }

        public string EndDatePoint { get; set; }
        /// <summary>
        /// 账套ID
        /// </summary>
        public string SID { get; set; }

    }
}
