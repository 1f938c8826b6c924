/*
 * Defines a depreciation calculation contract; since the method returns nothing, callers read the
 * computed figures back from the asset DTO they passed in.
 */
using Ac.Model.Asset;
using Ac.Model.QueryParams.Asset;
using Tallenex.Model.Asset;
using System.Data.SqlClient;

namespace Ac.IBusiness.Tools.Asset
{
    public interface IDepreciationAlgorithm
    {
        /// <summary>
        /// Computes depreciation into par.
        /// </summary>
        void ExecuteCompute(Ac_Bas_Asset_Index_Dto par);
    }
}
