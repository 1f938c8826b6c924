/*
 * Lists the asset cards of the logged-in account set and fills in their class and department
 * names. GetList builds one query in which each optional filter applies only when its parameter is
 * set, maps the rows to DTOs, then resolves names on the mapped list.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Asset.Basic;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using Ac.Model.Enum.Asset;
using System;
using System.Collections.Generic;
using System.Linq;
using Tallenex.Model.Asset;

namespace Ac.Business.TypeS.Asset.Basic
{
    /// <summary>
    /// The asset cards of the chosen classes (IdClass, a comma-separated list of class Ids).
    /// </summary>
    public class AssetClassListService : IAssetClassListService
    {
        public List<Ac_Bas_Asset_Index_Dto> GetList(AssetListQueryParams par)
        {
            // An item that is not a number makes long.Parse throw; an empty IdClass gives null,
            // which skips the class filter.
            long[] classIdArray = !par.IdClass.IsNullOrEmpty() ? System.Array.ConvertAll(par.IdClass.Split(','), s => long.Parse(s)) : null;
            // Code and name are substring matches; state 全部 adds no state condition.
            var list = DbManger.Queryable<Ac_Bas_Asset_Index_Db>()
                .Where(p => p.Sid == LoginUserInfo.Sid)
                .WhereIF(classIdArray != null, p => classIdArray.Contains(p.ClassId))
                .WhereIF(!par.UserCode.IsNullOrEmpty(), p => p.UserCode.Contains(par.UserCode))
                .WhereIF(!par.FullName.IsNullOrEmpty(), p => p.FullName.Contains(par.FullName))
                .WhereIF(par.AssetState != AssetStateType.全部, p => p.AssetState == par.AssetState)
                .ToList().MappingList<Ac_Bas_Asset_Index_Dto>();
            // Display names are looked up after mapping: ClassFullName from ClassId, DFullName
            // from Did.
            list.SetFullName(p => p.ClassId, p => p.ClassFullName, BasType.AssetClass);
            list.SetFullName(p => p.Did, p => p.DFullName, BasType.Dtype);
            return list;
        }
    }
}
