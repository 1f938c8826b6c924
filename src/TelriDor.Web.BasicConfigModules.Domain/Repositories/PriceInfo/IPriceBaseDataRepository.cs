/*
 * Price bill storage outside the generic repository. It reads a bill index by promoruleid and
 * details from a LoadBillEntity, checks detail lists given an id and an isUnitPrice flag, and
 * saves index and details through separate calls.
 */
using TelriDor.Web.BasicConfigModules.Domain.Model.PriceInfo;
using System.Collections.Generic;


namespace TelriDor.Web.BasicConfigModules.Domain.Repositories.PriceInfo
{
   public interface IPriceBaseDataRepository
    {
        PriceBillEntity GetPriceBaseBillIndex(int promoruleid);
        List<PriceDetailEntity> GetPriceBaseBillData(LoadBillEntity entity);

        void CheckDetailRepate(List<PriceDetailEntity> details, int id, bool isUnitPrice);

        void CheckDetailIsNotExistOrInvald(List<PriceDetailEntity> details, int id, bool isUnitPrice);

        void SavePriceBillIndex(PriceBillEntity billEntity);
        /// <summary>
        /// 保存产品明细
        /// </summary>
        /// <param name="billEntity"></param>
        void SavePriceBillDetails(PriceBillEntity billEntity);
    }
}
