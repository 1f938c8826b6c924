/*
 * Sets up the procedure-flow picker. Initialize places two pager sources in the page context: a
 * master source built from the page parameters and a detail source keyed on the same
 * ProcedureFlowID. It also adds the pager size and permission-driven flags. GetPageConfigID
 * ignores the list it receives and returns one fixed module-to-config mapping.
 */
using Galbenia.Web.Script;
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using System.Collections;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.PushMessageSDK;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class ProcedureFlowSelector : ParamsPagerController<ProcedureFlowSelecotrPageParam>, IPageIdentity
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["PagerDataSource"] = new ProcedureFlowSelectorDataProvider(pageParams);
            this.Context["PagerDataDetailSource"] = new ProcedureFlowDetailSelectorDataProvider
                (new ProcedureFlowDetailSelecotrPageParam
                {
                    ProcedureFlowID = pageParams.ProcedureFlowID
                });
            this.Context["PagerNumericButtonCount"] = 5;
            this.Context["CanAddProcedureFlow"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_ADD;
            // Users without the salary permission get "****" in this context value; permitted
            // users get an empty string.
            this.Context["ReportSettings_Salary"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";//显示value
        }


        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var _innerModuleBillTypeMatchTable = new Dictionary<string, string>();
            _innerModuleBillTypeMatchTable.Add("718", "531010305"); //工序流程单 工序流程单
            return _innerModuleBillTypeMatchTable;
        }
    }
}
