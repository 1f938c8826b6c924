/*
 * Contract for retail bills: save, post, load, promotion filtering, and the before-promotion copy
 * operations. Those operations save a copy of the bill, load it by its own before-promotion ID and
 * delete it. BacthPrintBill loads the same output type as LoadBill through an IDbContext the
 * caller supplies. DoDeletePromoBillHis returns void, so it reports no result object.
 */
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.Core.Billings;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain
{
    public interface IRetailBillDomainService
    {
        // 保存
        BillHandleResult Save(RetailBillEntity entity);

        // 过账
        BillHandleResult Pass(RetailBillEntity entity);

        //加载审核单据
        RetailBillOutputEntity LoadBill(long billNumberID);

        //促销结果筛选
        BillHandleResult DoPromoCheckFilter(RetailBillEntity entity);

        //将当前保存的单据存一份至促销前数据表
        BillHandleResult SaveBeforePromoteData(RetailBillEntity entity);

        //加载要筛选的促销前单据
        RetailBillOutputEntity LoadBeforePromoBill(long BeforePromoBillnumberID);

        //删除促销前数据表中の单据及明细
        void DoDeletePromoBillHis(long beforePromoBillnumberID);

        //批量打印
        RetailBillOutputEntity BacthPrintBill(long billNumberID, IDbContext conn);

    }
}
