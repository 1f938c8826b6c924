/*
 * Contract that queries impairment provision records, returning the same DTO that the impairment
 * provision edit contract saves.
 */
using System.Collections.Generic;
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;

namespace Ac.IBusiness.Asset.Report
{
    /// <summary>
    /// 减值准备计提查询Service
    /// </summary>
    public interface IImpairmentProvisionListService
    {
        List<Ac_Bill_Asset_Impairment_Provision_Dto> GetList(ImpairmentProvisionListQueryParams par);
    }
}
