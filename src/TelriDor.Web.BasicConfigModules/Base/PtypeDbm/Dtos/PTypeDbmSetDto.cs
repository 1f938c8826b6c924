/*
 * Parameters shared by the barcode setup pages and their data sources. Name and code fields start
 * as "" and id fields start as null. Readers still guard every field, swapping nulls for "" or
 * "00000".
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeDbm.Dtos
{
    /// <summary>
    /// 传递参数包
    /// </summary>
    [Serializable]
    public class PTypeDbmSetDto : PageBaseParams
    {
        public string BFullName { get; set; } = "";

        public string BId { get; set; }

        public string FullName { get; set; } = "";

        public string PTypeID { get; set; }

        public string UserCode { get; set; } = "";

        public string PUserCode { get; set; } = "";

        /// <summary>
        /// A null or empty ParID is treated as "00000" by the data sources.
        /// </summary>
        public string ParID { get; set; }

        public int PId { get; set; }

    }
}
