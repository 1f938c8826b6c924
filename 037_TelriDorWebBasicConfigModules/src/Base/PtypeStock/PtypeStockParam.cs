using TelriDor.Web.CommonPages;
using System;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Data;
using TelriDor.Web.Config;
using Galbenia.Data.Script.Library;
using DbConnection;
using TelriDor.Web.Core.Extension;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Pages.SystemControllers;
using TelriDor.Web.Core.Pages.SystemControllers.Entities;
using TelriDor.Web.CoreModules.UI;
using Galbenia.Web.Ajax;
using JalviTec.Standard.Utils;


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
