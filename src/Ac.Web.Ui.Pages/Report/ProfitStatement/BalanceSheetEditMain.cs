/*
 * Lets the user maintain the balance sheet's row layout: Initialize loads the current Sid's index
 * rows ordered by LineNumber1, plus the company name from the bas_btype row with typeid '00000',
 * and Save passes the edited rows to the resolved index edit service.
 */
using Ac.IBusiness.Report.Ledger;
using Ac.Model.Report.Template;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ac.Web.Ui.Pages.Report.ProfitStatement
{
    /// <summary>
    /// 资产负债表维护行次
    /// </summary>
    [NeedLogin]
    public class BalanceSheetEditMain : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["GridDataSource"] = DbManger.GetList<Ac_Report_Balance_Sheet_Index_Db>(p => p.Sid == LoginUserInfo.Sid).OrderBy(p => p.LineNumber1);
            Context["CompanyName"] = DbManger.Ado.GetString("select fullname from bas_btype where typeid = '00000'");
        }

        [WebMethod]
        public ObjResult<bool> Save(List<Ac_Report_Balance_Sheet_Index_Db> parList)
        {
            // The service's result goes back to the client unchanged; nothing is checked or filled
            // in here.
            return IocManager.Resolve<IReportIndexEditService>().Save(parList);
        }
    }
}
