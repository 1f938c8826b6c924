/*
 * Serves the cash journal list page. Initialize publishes the query scheme, a currency list with a
 * combined entry inserted second, grid currency and settlement lookups, eight permission flags, a
 * grid source and the cashier start date. Delete and BatchCreateVoucher pass id arrays to the
 * journal edit service. AccountCheck queries the cashier account table directly.
 */
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.IBusiness.Cashier.Business;
using Ac.Model;
using Ac.Web.Core;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Report;
using Ac.Model.QueryParams.Cashier;
using System.Data;
using Models;
using Ac.Model.Enum.Report;
using SqlSugar;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    /// <summary>
    /// 现金流水账
    /// </summary>
    public class CashierJournalList : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetQuerySchemeDataSource(QuerySchemeType.CashierJournalList);

            var currencys = new Ac.Web.Core.Selecter.BaseInfoQueryService().GetCurrencylist().OrderBy(p => p.cid).ToList();
            // As on the reconciliation summary page, the cid 9999 entry goes at index 1, just
            // after the lowest-cid currency. At least one currency must exist, or Insert throws.
            currencys.Insert(1, new Ac_Bas_Currency_Dto() { cid = 9999, fullname = "综合本位币" });
            Context["currencySource"] = currencys;

            //币别
            Context.SetGridColumnDataSource(SourceType.Currency);
            //结算方式
            Context.SetSettlementType(true);


            Context["Limit_CashierJournal_Add"] = UserPermission.Limit_CashierJournal_Add;
            Context["Limit_CashierJournal_Update"] = UserPermission.Limit_CashierJournal_Update;
            Context["Limit_CashierJournal_Delete"] = UserPermission.Limit_CashierJournal_Delete;
            Context["Limit_CashierJournal_Print"] = UserPermission.Limit_CashierJournal_Print;
            Context["Limit_CashierJournal_Export"] = UserPermission.Limit_CashierJournal_Export;
            Context["Limit_CashierJournal_Import"] = UserPermission.Limit_CashierJournal_Import;
            // Voucher permissions are published here as well, alongside the journal's own add,
            // update, delete, print, export and import flags.
            Context["Limit_Cashier_Voucher_Query"] = UserPermission.Limit_Cashier_Voucher_Query;
            Context["Limit_Voucher_Add"] = UserPermission.Limit_Voucher_Add;


            Context["GridDataSource"] = new CashierJournalListDataSource(null);

            // Sent to the client as a yyyy-MM-dd string.
            AddClientContext("StartDate", Ac.Business.Core.Bill.PeriodService.CurrentCashierStartDate().Format("yyyy-MM-dd"));
        }
        /// <summary>
        /// 删除
        /// </summary>
        [WebMethod]
        public ObjResult<bool> Delete(long[] id)
        {
            return IocManager.Resolve<ICashierJournalEditService>().Delete(id);
        }
        /// <summary>
        /// 批量生成用凭证
        /// </summary>
        [WebMethod]
        public ObjResult<bool> BatchCreateVoucher(long[] id)
        {
            return IocManager.Resolve<ICashierJournalEditService>().BatchCreateVoucher(id);
        }
        /// <summary>
        /// 账户是否存在
        /// </summary>
        [WebMethod]
        public ObjResult<bool> AccountCheck(long id)
        {
            // Any yields true only if a row has this id and IsStop is false, so an unknown id and
            // a stopped account both return false. Despite its name, list holds that single bool.
            var list = DbManger.Queryable<Ac_Bas_Cashier_Account_Db>()
                .Any(p => p.Id == id && p.IsStop == false);
            return new ObjResult<bool>(list);
        }
    }
}
