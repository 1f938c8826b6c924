/*
 * Paging parameters carrying a HashObject source together with string flags and a bill index.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo.PageRefrences
{
    [System.SerializableAttribute()]
    public class PriceBaseDataPageParams : PageBaseParams
    {
        /// <summary>
        /// 元数据
        /// </summary>
        public HashObject Source { get; set; }
        /// <summary>
        /// The string properties start as empty strings, so readers get "" rather than null when
        /// unset; Billindexid starts at -1 instead of 0.
        /// </summary>
        public string Flag { get; set; } = "";
        public string Oper { get; set; } = "";
        public string PriceDetailid { get; set; } = "";
        public int Billindexid { get; set; } = -1;
    }
}
