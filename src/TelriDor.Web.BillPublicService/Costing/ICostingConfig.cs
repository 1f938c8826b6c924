/*
 * Declares the costing settings that callers read: a CostType, a string keyed to bill types, and
 * three boolean switches, each exposed as a parameterless method.
 */
using TelriDor.Web.Models;
using System.Web;

namespace TelriDor.Web.BillPublicService.Costing
{
    public interface ICostingConfig
    {
        CostType CostType();

        string CostingWithoutBillTypes();

        bool ZeroCostCategory();

        /// <summary>        
        /// 是否启用了中心点控制允许反写成本价
        /// </summary>
        /// <returns></returns>
        bool CostPriceBuyBack();

        /// <summary>
        /// 是否启用中心点控制允许反写成本价
        /// </summary>
        /// <returns></returns>
        bool CostPriceSaleBack();
    }
}
