/*
 * Backs the page that batch-edits procedure flow detail rows. Initialize puts a provider built
 * from the page parameters and the salary mask into the context. BatchUpdate forwards the client's
 * data to IProcedureFlowService and returns the service's string.
 */
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.Base.ProcedureFlow;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Base.ProcedureFlow
{
    /// <summary>
    /// 工序流程-明细内容批量编辑
    /// </summary>
    public class ProcedureFlowBathMod : ParamsPagerController<ProcFBathModParam>
    {
        /// <summary>
        /// Set in the constructor by resolving IProcedureFlowService from the container.
        /// </summary>
        public IProcedureFlowService _appService { get; set; }


        public override void Initialize()
        {
            base.Initialize();
            this.Context["datasource"] = new ProcFBathModDataProvider(this.pageParams, false);
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
        }

        public ProcedureFlowBathMod() {
            _appService = Resolve<IProcedureFlowService>();
        }

        [WebMethod]
        public string BatchUpdate(IHashObject data)
        {
            // The hash object is passed to the service as received from the client.
            return _appService.BatchUpdate(data);
        }
    }
}
