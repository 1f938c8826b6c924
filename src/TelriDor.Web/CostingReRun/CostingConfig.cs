/*
 * Exposes costing-rerun settings through ICostingConfig. Each method reads its value from
 * UserConfigSetting at call time, and the class holds no state of its own.
 */
using TelriDor.Web.BillPublicService.Costing;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using CostType = TelriDor.Web.BillPublicService.Costing.CostType;

namespace TelriDor.Web.CostingReRun
{
    public class CostingConfig : ICostingConfig
    {
        public string CostingWithoutBillTypes()
        {
            return UserConfigSetting.CostingRerunWithoutBillTypes;
        }
        public bool CostPriceBuyBack()
        {
            return UserConfigSetting.CostPriceBuyBack; ;
        }
        public bool CostPriceSaleBack()
        {
            return UserConfigSetting.CostPriceSaleBack;
        }
        public CostType CostType()
        {
            // The stored Costing number is cast straight to CostType, so a number with no matching
            // enum member is still returned as that number instead of failing.
            return (CostType)UserConfigSetting.Costing;
        }
        public bool ZeroCostCategory()
        {
            return UserConfigSetting.zerocostwarehousereadcategory;
        }
        public string CostingOption()
        {
            return UserConfigSetting.CostingOption;
        }
        public int NearbyCostPriceAfter()
        {
            return UserConfigSetting.NearbyCostPriceAfter;
        }
        public int notAllowNegativeCompute()
        {
            return UserConfigSetting.notAllowNegativeCompute;
        }
    }
}
