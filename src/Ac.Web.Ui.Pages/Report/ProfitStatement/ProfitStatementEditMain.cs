/*
 * Lets the user maintain the profit statement's row layout: Initialize loads the current Sid's
 * index rows ordered by LineNumber, plus the company name from the bas_btype row with typeid
 * '00000', and Save passes the edited rows to the resolved index edit service.
 */
using Ac.Model.Report.Template;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ac.IBusiness.Report.Ledger;

namespace Ac.Web.Ui.Pages.Report.ProfitStatement
{
    /// <summary>
    /// 利润表维护行次
    /// </summary>
    [NeedLogin]
    public class ProfitStatementEditMain:Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["GridDataSource"] = DbManger.GetList<Ac_Report_Profit_Statement_Index_Db>(p => p.Sid == LoginUserInfo.Sid).OrderBy(p => p.LineNumber);
            Context["CompanyName"] = DbManger.Ado.GetString("select fullname from bas_btype where typeid = '00000'");
        }

        [WebMethod]
        public ObjResult<bool> Save(List<Ac_Report_Profit_Statement_Index_Db> parList)
        {
            // The same index edit service saves both profit statement and balance sheet rows; its
            // result is returned unchanged.
            return IocManager.Resolve<IReportIndexEditService>().Save(parList);
        }
    }
}
