/*
 * Contract that lists asset change records matching the query, using the same DTO that the change
 * edit contract loads and saves.
 */
using Ac.Model.Asset;
using Tallenex.Model.Asset;
using Ac.Model.QueryParams.Asset;
using Models;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 资产变动表Serive
    /// </summary>
    public interface IAssetChangeListService
    {
        List<Ac_Bill_Asset_Change_Dto> GetList(AssetChangeListQueryParams par);
    }
}
