/*
 * Passes the posted asset index DTO to the IDepreciationAlgorithm resolved from the container,
 * then returns that same instance, so the caller receives whatever ExecuteCompute left in par.
 */
using Ac.IBusiness.Tools.Asset;
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.Model.System;
using Ac.Model.System.Report;
using Galbenia.Web.Ajax;

namespace Ac.Web.Core.Service;

[WebService(EnableSession = true)]
public class AssetDepreciationService
{
    /// <summary>
    /// 计算
    /// </summary>
    /// <param name="par">The par.</param>
    /// <returns></returns>
    [WebMethod]
    public ObjResult<Ac_Bas_Asset_Index_Dto> Compute(Ac_Bas_Asset_Index_Dto par)
    {
        IocManager.Resolve<IDepreciationAlgorithm>().ExecuteCompute(par);
        return new ObjResult<Ac_Bas_Asset_Index_Dto>(par);
    }
}
