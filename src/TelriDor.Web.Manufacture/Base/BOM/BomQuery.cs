/*
 * A page that requires login. It resolves the standard BOM service in its constructor, and
 * Initialize stores the BOM type tree, loaded with an empty request, in Context "BomTypeList".
 */
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using Galbenia.Web.Script;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [NeedLogin]
    public class BomQuery : BOMPage<StandardBOMPageParams>
    {
        public IStandardBomAppService Service { get; }
        public BomQuery()
        {
            Service = Resolve<IStandardBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();

            //绑定树
            var request = new StandardBomPageRequest();
            
            Context["BomTypeList"] = Service.GetBomTreeExt(request);
        }
    }
}
