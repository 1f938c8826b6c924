/*
 * A page for editing BOM substitute materials. The constructor resolves the standard BOM service,
 * and Initialize adds nothing to the base. EditSave passes the posted request to the service and
 * returns the service's result unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    public class BomSubstituteEdit : BOMPage<SubstituteMaterialsEditParams>
    {
        public IStandardBomAppService Service { get; }
        public BomSubstituteEdit()
        {
            Service = Resolve<IStandardBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

        }

        [WebMethod]
        public object EditSave(SubstituteMaterialsEditRequest request)
        {
           return  Service.EditSave(request);
        }
    }
}
