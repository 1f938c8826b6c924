/*
 * Declares a single domain Save for BuyQCItemsBillEntity, which takes a DomainEntityContext and
 * returns a BillHandleResult.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCItemsBill.Domain
{
    public interface IBuyQCItemsBillDomainService
    {

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="doMainContext"></param>
        /// <returns></returns>
         BillHandleResult Save(DomainEntityContext<BuyQCItemsBillEntity> doMainContext);


    }
}
