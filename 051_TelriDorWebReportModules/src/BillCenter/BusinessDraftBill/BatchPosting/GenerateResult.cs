using Galbenia.Web;
using Galbenia.Web.DataAnnotations;
using Galbenia.Web.Script;
using Galbenia.Web.Script.Web.UI;
using Galbenia.Web.Util;
using TelriDor.Web.CoreModules.Application.Application.Query;
using TelriDor.Web.CoreModules.Application.Entitys.Invoice;
using TelriDor.Web.CoreModules.Application.Entitys.UserSetting;
using TelriDor.CommonWeb.BE.UserSetting;
using TelriDor.Forms.XExpression;
using TelriDor.Web.Core.Pages;
using TelriDor.Web;
using TelriDor.Web.Util;
using TelriDor.Web.CoreModules.Application.Application.AppSetting;
using TelriDor.ElephantBill.Convert.UserSetting;
using TelriDor.Web.CoreModules.Application.Published;
using TelriDor.Web.CoreModules.Application.Published.Rules;
using TelriDor.Web.CoreModules.Application.SqlQueryEntity;

namespace TelriDor.Web.ReportModules.BillCenter.BusinessDraftBill.BatchPosting
{
    /// <summary>
    /// Page for batch generation results. Its setup is the base initialization only.
    /// </summary>
    public class GenerateResult : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
