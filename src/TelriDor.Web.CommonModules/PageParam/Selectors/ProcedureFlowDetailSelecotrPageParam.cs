/*
 * Page parameters for the procedure flow detail selector: the inherited PageBaseParams values plus
 * ProcedureFlowID, which is 0 unless set.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 工序流程明细
    /// </summary>
    [System.Serializable]
    public class ProcedureFlowDetailSelecotrPageParam : PageBaseParams
    {
        public ProcedureFlowDetailSelecotrPageParam()
        {

        }

        public int ProcedureFlowID { get; set; }

    
    }
}
