/*
 * A BOM reverse query page that requires login. Initialize puts the reverse items for the page's
 * PID and a tree built from the reverse query table into Context. GetStandardBomReverseQuery
 * rebuilds that tree for posted parameters and returns its node script data.
 */
using TelriDor.Web.Manufacture.Core.Domain.Base.BOM;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script.UI;
using System.Data;

namespace TelriDor.Web.Manufacture.Base.BOM
{
    [NeedLogin]
    public class BomReverseQuery : BOMPage<StandardBOMReverseQueryParams>
    {
        public IStandardBomAppService Service { get; }
        public BomReverseQuery()
        {
            Service = Resolve<IStandardBomAppService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["reverseitems"] = Service.GetBomReverseQuery(this.pageParams.PID);
            DataTable dt = Service.GetStandardBomReverseQuery(this.pageParams);
            Context["ptypeitems"] = new DbTreeDataSource(dt, "fullname", "nid", "nparid", "00000000-0000-0000-0000-000000000000");
        }

        [WebMethod]
        public object GetStandardBomReverseQuery(StandardBOMReverseQueryParams param)
        {
            DataTable dt = Service.GetStandardBomReverseQuery(param);
            // Uses the same column names and final argument as Initialize, so a tree reloaded from
            // the client is built the same way as the first one.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(dt, "fullname", "nid", "nparid", "00000000-0000-0000-0000-000000000000"));
        }
    }
}
