/*
 * Backs the BOM materials batch-edit page; EditSave passes the edited rows and the current user's
 * id to the BOM application service and returns its result unchanged.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM;
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using TelriDor.Web.Manufacture.Core.Application.Base.BOM.Dto.InDto;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    public class BomMaterialsEdit : BOMPage<StandardBOMMaterialsEditParams>
    {
        private readonly IBomAppService _appService;
        public BomMaterialsEdit()
        {
            _appService = Resolve<IBomAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
        }

        [WebMethod]
        public object EditSave(BatchEditMaterialsInput input)
        {
            return _appService.BomBatchEditMaterials(input, SessionManager.EID);
        }
    }
}
