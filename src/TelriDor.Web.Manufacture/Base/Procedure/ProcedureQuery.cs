/*
 * Performs only the base page initialization and adds nothing to the context.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;

namespace TelriDor.Web.Manufacture.Base.Procedure
{
    /// <summary>
    /// 工序档案查询
    /// </summary>
    public class ProcedureQuery : Galbenia.Web.Script.Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
