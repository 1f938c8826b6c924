/*
 * Serializable parameters for a basic-data spreadsheet import: who runs it, the import type, bill
 * details, the imported rows and a cache key.
 */
#region

using System;
using System.Collections.Generic;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

#endregion

namespace TelriDor.Web.BasicConfigModules.Common.PageRefrences.Excel
{
    [Serializable]
    public class BasicImportDataPageParams : PageBaseParams
    {
        /// <summary>
        /// Defaults to the current session's EID when the object is created.
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;

        public int ExcelType { get; set; }

        public string BillName { get; set; }
        public bool IsBill { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add rows without a null check.
        /// </summary>
        public IList<HashObject> ExcelData { get; set; } = new List<HashObject>();

        public string CacheId { get; set; } = "";
        //动态价格追踪类别
        public string PriceTrackType { get; set; }
    }
}
