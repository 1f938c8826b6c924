/*
 * Contract that returns depreciation schedule rows for the given schedule query parameters.
 */
using Ac.Model.Asset;
using Ac.Model.Asset.Report;
using Ac.Model.QueryParams.Asset;
using System.Collections.Generic;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 折旧计提预测Serive
    /// </summary>
    public interface IDepreciationScheduleListService
    {
        List<DepreciationScheduleListDto> GetList(DepreciationScheduleListQueryParams par);
    }
}
