using Galbenia.Web;
using Galbenia.Web.DataAnnotations;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Web.UI;
using Galbenia.Web.Util;
using TelriDor.Web.config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules.Application.Application.Query;
using TelriDor.Web.CoreModules.Application.Manager.Parse;
using TelriDor.Web.Util;
using TelriDor.ElephantBill.Parse;
using Grasp.Common;
using TelriDor.Web.CoreModules.Application.Application.AppSetting;
using TelriDor.Web.CoreModules.Application.Published.Rules;
using TelriDor.Web.CoreModules.Application.Application.Basic.Customer;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill
{
    /// <summary>
    /// Query page for the draft bill report. It adds nothing to the base pager controller's setup.
    /// </summary>
    public class DraftBillQueryMaker : ParamsPagerController<DraftBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
