/*
 * Shows the system rebuild page with its permission and product flags and passes rebuild requests
 * to ISystemReconstructionService.
 */
using Ac.IBusiness.BasicSet;
using Ac.Model;
using Ac.Model.QueryParams;
using Ac.Model.S3;
using Galbenia.Web.Script;
using System.Linq;

namespace Ac.Web.Ui.Pages.BasicSet
{
    /// <summary>
    /// 系统重建界面
    /// </summary>
    public class SystemReconstruction : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["Limit_Sys_ReBuild"] = UserPermission.Limit_Sys_ReBuild;
            // True when the ProductType SubValue equals "S1", ignoring case.
            Context["IsS1"] = DbManger.Queryable<S3_Sys_SysData>().Where(p => p.SubName == "ProductType").First().SubValue.ToUpper().Equals("S1");

        }

        [Galbenia.Web.Ajax.WebMethod]
        public ObjResult<bool> ReBuild(SystemReconstructionParams buildParams)
        {
            return IocManager.Resolve<ISystemReconstructionService>().ReBuild(buildParams);
        }
    }
}
