/*
 * Contract for allot bills: save, post, and load by bill number ID. LoadAllotApplyBill loads allot
 * apply bill data for a bill number ID together with a list of int OrderIds. Bills are imported
 * through a caller-supplied IDbContext.
 */
using TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotBill.Domain
{
    public interface IAllotBillDomainService
    {
        //保存
        BillHandleResult Save(AllotBillEntity entity);

        //过账
        BillHandleResult Pass(AllotBillEntity entity);

        //加载审核单据
        AllotBillOutputEntity LoadBill(long billNumberID);

        //加载调拨申请单
        AllotBillOutputEntity LoadAllotApplyBill(long billNumberID, List<int> OrderIds);

        //加载导入单据
        TelriDor.ResultInfo ImportBill(IDbContext dbContext, AllotBillEntity entity);
    }
}
