/*
 * Contract that resolves ids of base info kinds, such as btype, etype, dtype, ptype, ktype,
 * business types, workshops, items, rtype, atype, currencies and units, to BasInfo entries keyed
 * by id. Because the parameters are params arrays, callers can pass one id or many.
 */
using Ac.Model.BaseInfo;
using System.Collections.Generic;

namespace Ac.IBusiness.Sys
{
    public interface IBasFullNameService
    {
        Dictionary<int, BasInfo> GetBtype(params int[] ids);

        Dictionary<int, BasInfo> GetEtype(params int[] ids);

        Dictionary<int, BasInfo> GetDtype(params int[] ids);

        Dictionary<int, BasInfo> GetPtype(params int[] ids);

        Dictionary<int, BasInfo> GetKtype(params int[] ids);

        Dictionary<int, BasInfo> GetOtBusinessType(params int[] ids);

        Dictionary<int, BasInfo> GetWorkshop(params int[] ids);

        Dictionary<int, BasInfo> GetAcItem(params int[] ids);

        Dictionary<int, BasInfo> GetRtype(params int[] ids);

        Dictionary<int, BasInfo> GetAtype(params int[] ids);

        Dictionary<int, BasInfo> GetCurrency(params int[] ids);


        Dictionary<int, BasInfo> GetPtypeUnit(params int[] ids);

        /// <summary>
        /// Cash projects are keyed by long, unlike the int keys of the other lookups.
        /// </summary>
        Dictionary<long, BasInfo> GetCashProject(params long[] ids);
    }
}
