/*
 * Contract for allot price bills: save, post, and load by bill number ID. LoadAllotApplyBill takes
 * a bill number ID and a list of int OrderIds and returns AllotPriceBillOutputEntity. Bills are
 * imported through an IDbContext the caller supplies.
 */
using TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
    public interface IAllotPriceBillDomainService
    {
        //保存
        BillHandleResult Save(AllotPriceBillEntity entity);

        //过账
        BillHandleResult Pass(AllotPriceBillEntity entity);

        //加载审核单据
        AllotPriceBillOutputEntity LoadBill(long billNumberID);

        //加载调拨申请单
        AllotPriceBillOutputEntity LoadAllotApplyBill(long billNumberID, List<int> OrderIds);

        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, AllotPriceBillEntity entity);
    }
}
