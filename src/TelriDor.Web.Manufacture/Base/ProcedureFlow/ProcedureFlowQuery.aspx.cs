/*
 * A page whose Initialize only runs the base Page setup.
 */
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Base.ProcedureFlow
{
    public class ProcedureFlowQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
