/*
 * Contract that maps asset-related ids to BasInfo entries for classes, change types, states,
 * addresses and assets; params arrays let callers pass ids inline.
 */
using Ac.Model.BaseInfo;
using System.Collections.Generic;

namespace Ac.IBusiness.Sys
{
    public interface IAssetFullNameService
    {
        Dictionary<long, BasInfo> GetAssetClass(params long[] ids);

        Dictionary<long, BasInfo> GetAssetChangeType(params long[] ids);

        Dictionary<long, BasInfo> GetAssetState(params long[] ids);

        Dictionary<long, BasInfo> GetAssetAddress(params long[] ids);
        Dictionary<long, BasInfo> GetAssetInfo(params long[] ids);
    }
}
