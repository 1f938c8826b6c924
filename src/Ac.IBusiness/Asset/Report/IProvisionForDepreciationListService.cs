/*
 * Contract for the depreciation run: list rows, depreciate a given list of those rows, or reverse
 * depreciation with no arguments.
 */
using Ac.Model;
using Ac.Model.Asset.Report;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 计提折旧列表Service
    /// </summary>
    public interface IProvisionForDepreciationListService
    {
        List<ProvisionForDepreciationListDto> GetList();

        ObjResult<bool> Depreciation(List<ProvisionForDepreciationListDto> par);

        ObjResult<bool> ReverseDepreciation();
    }
}
