/*
 * Contract for combination sale bills that covers save, post and load, plus promotion handling. A
 * copy of the bill can be stored as before-promotion data, promotion results can be filtered, and
 * the stored copy can be loaded and deleted. LoadBeforePromoBill and DoDeletePromoBillHis are
 * keyed by that separate before-promotion bill number ID rather than the ordinary one.
 * DoDeletePromoBillHis returns void, so callers get no result object from it.
 */
using TelriDor.Web.Core.Billings;
using TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain;

namespace TelriDor.Web.CoreModules.Core.Sale.CombinationBill.CombinationSaleBill.Domain
{
    public interface ICombinationSaleBillDomainService
    {
        // 保存
        BillHandleResult Save(CombinationSaleBillEntity entity);
        // 过账
        BillHandleResult Pass(CombinationSaleBillEntity entity);

        //加载审核单据
        CombinationSaleBillEntity LoadBill(long billNumberID);

        //促销结果筛选
        BillHandleResult DoPromoCheckFilter(CombinationSaleBillEntity entity);

        //将当前保存的单据存一份至促销前数据表
        BillHandleResult SaveBeforePromoteData(CombinationSaleBillEntity entity);

        //加载要筛选的促销前单据
        CombinationSaleBillEntity LoadBeforePromoBill(long BeforePromoBillnumberID);

        //删除促销前数据表中の单据及明细
        void DoDeletePromoBillHis(long beforePromoBillnumberID);

    }
}
