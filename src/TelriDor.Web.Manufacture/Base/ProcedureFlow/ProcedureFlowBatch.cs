/*
 * Performs only the base page initialization for the batch edit page.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.ProcedureFlow
{
    /// <summary>
    /// 工序流程批量编辑
    /// </summary>
	public class ProcedureFlowBatch : Galbenia.Web.Script.Page
	{

        public override void Initialize()
        {
            base.Initialize();

        }

   
    }
}
