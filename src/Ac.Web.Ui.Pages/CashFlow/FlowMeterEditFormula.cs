/*
 * Edits the formula rows of one cash-flow distribution. GetItems loads the rows for one index and
 * column type and fills display names for their account and project ids. Save passes the index and
 * all of its rows to the service in a single call.
 */
using System.Collections.Generic;
using Ac.Model.CashFlow;
using Ac.Model.CashFlow.Report;
using Ac.Model.Enum;
using Ac.Business.Core.Extension;
using Ac.IBusiness.CashFlow;
using Ac.Model.Enum.Report;
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace Ac.Web.Ui.Pages.CashFlow
{
    public class FlowMeterEditFormula : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
        #region Ajax
        [WebMethod]
        public ObjResult<List<Ac_Report_Flow_Distribution_Formula_Dto>> GetItems(long mid, int columnType)
        {
            // columnType arrives as an int and is cast to the enum, so only rows stored with that
            // enum value match.
            var list = DbManger.GetList<Ac_Report_Flow_Distribution_Formula_Db>(p => p.Mid == mid && p.ColumnType == (DistributionFormulaColumnType)columnType).MappingList<Ac_Report_Flow_Distribution_Formula_Dto>();
            // The account name is filled from Aid, and the next line fills the cash-project name
            // from ProjectId.
            list.SetFullName(s => s.Aid, s => s.FullNameAccount, BasType.Atype);
            list.SetFullName(s => s.ProjectId, s => s.FullNameProject, BasType.CashProject);
            return new ObjResult<List<Ac_Report_Flow_Distribution_Formula_Dto>>(list);
        }

        [WebMethod]
        public ObjResult<long> Save(FlowDataDistributionEditDto index, List<Ac_Report_Flow_Distribution_Formula_Dto> details)
        {
            return IocManager.Resolve<IFlowMeterDetailEditService>().SaveIndexAndItem(index, details);
        }
        #endregion
    }
}
