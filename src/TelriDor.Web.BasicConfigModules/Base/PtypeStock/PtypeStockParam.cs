/*
 * Serializable parameters for stock type pages: Type 1 marks a new record, PageId and Id locate
 * the current row, and UserCode and FullName default to empty strings.
 */
using System;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.UI;
using Galbenia.Web.Ajax;


namespace TelriDor.Web.BasicConfigModules.Base.PtypeStock
{
    [Serializable]
    public class PtypeStockParam : PageBaseParams
    {
        public int Type { get; set; }
        public string PageId { get; set; }

        public int Id { get; set; }

        public string UserCode { get; set; } = string.Empty;

        public string FullName { get; set; } = string.Empty;
    }
}
