/*
 * Backs the process flow list page. Initialize puts a master and a detail data provider into
 * Context, both built from the same page parameters, along with permission flags that the page
 * uses to show or enable its buttons. The web methods pass ids and status values straight to the
 * process flow service to stop or start, delete or audit flows, and return the service's result
 * unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow;

namespace TelriDor.Web.Manufacture.Base.ProcedureFlow
{
    /// <summary>
    /// Code-behind for the process flow list: a master grid, a detail grid and the permission flags
    /// that drive its buttons.
    /// </summary>
    public class ProcedureFlowList : ParamsPagerController<ProcedureFlowParams>
    {
        public ProcedureFlowList()
        {
            // The service is resolved in the constructor, so it is ready before Initialize or any
            // web method uses it.
            _appService = Resolve<IProcedureFlowService>();
        }
        /// <summary>
        /// 工序
        /// </summary>
        public IProcedureFlowService _appService { get; set; }

        public override void Initialize()
        {
            base.Initialize();
           
            // dataSourceA feeds the master grid and dataSourceB the detail grid; sharing
            // pageParams keeps both under the same filter.
            Context["dataSourceA"] = new ProcedureFlowDataProvider(pageParams);
            Context["dataSourceB"] = new ProcedureFlowDetailDataProvider(pageParams);
            Context["isAdd"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_ADD;
            Context["isModify"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_MODIFY;
            Context["batchmodify"] = LimitSetting.LIMIT_BATCH_MODIFY_PROCEDURESALARY;
            Context["ifaudit"] = LimitSetting.LIMIT_AUDIT_PROCEDUREFLOW;
            Context["isStop"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_STOP;
            Context["isDelete"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_DELETE;
            Context["isPrint"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_EXPORT;
            Context["isimport"] = LimitSetting.LIMIT_PROCEDUREFLOW_BASE_IMPORT;
            // The button caption toggles: Deleted 0 means stopped flows are hidden, so the caption
            // offers to show them.
            Context["ShowStopTitle"] = pageParams.Deleted == 0 ? "显示停用资料" : "不显示停用资料";
            // Users without the salary check permission get the mask "****" for salary prices;
            // users with it get an empty string.
            Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
        }

        [WebMethod]
        public int UpdateStatus(string ids, int status)
        {
            // The status value is passed through unchecked, and the returned count comes straight
            // from the service.
            return _appService.StopProceFlow(ids, status);
        }

        //获取停用/启用数据
        [WebMethod]
        public IHashObjectList GetAllStopData()
        {
            return _appService.GetAllStopData();
        }

        [WebMethod]
        public int BatchDelte(string ids)
        {
            return _appService.BathDelete(ids);
        }

        [WebMethod]
        public IHashObjectList BatchAudit(string ids,int status)
        {
            // The service returns a list rather than a count, so the client gets a result for the
            // audit call as a whole.
            return _appService.BatchAudit(ids, status);
        }
    }
}
