/*
 * Backs a paged list page of cashier account bills. Initialize fills the page context with query
 * schemes, settlement types, a currency list, grid columns and the user's add, update, delete,
 * print, import and export flags, then binds an empty grid source. The client later posts query
 * parameters, and CashierAccountBillListDataSource.DoQuery loads rows through the list query
 * service. Delete and AccountCheck are called from the client.
 */
using System;
using System.Data;
using System.Linq;
using Ac.Business.Core.Extension;
using Ac.Core.Cache;
using Ac.IBusiness.Cashier.Business;
using Ac.IBusiness.Cashier.Report;
using Ac.Model;
using Ac.Model.Cashier;
using Ac.Model.Cashier.Bill;
using Ac.Model.Cashier.Report;
using Ac.Model.Enum;
using Ac.Model.QueryParams.Cashier;
using Ac.Web.Core;
using Ac.Web.Core.Selecter;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Business.Core.Bill;
using Models;

namespace Ac.Web.Ui.Pages.Cashier.Business
{
    public class CashierAccountBillList : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            Context.SetQuerySchemeDataSource(GetType().Name);
            Context.SetSettlementType(false);
            Context.SetSettlementType(true);
            #region 本位币列表
            // Sorting by cid puts the added entry with cid 9999 at index 1, right after the first
            // currency. Insert at index 1 needs at least one currency, and an empty list makes it
            // throw.
            var currencySource = new BaseInfoQueryService().GetCurrencylist().OrderBy(p => p.cid).ToList();
            currencySource.Insert(1, new Ac_Bas_Currency_Dto { cid = 9999, fullname = "综合本位币" });
            Context["currencySource"] = currencySource;
            #endregion
            Context.SetGridColumnDataSource(SourceType.CashierCommon);
            //权限

            Context[nameof(UserPermission.Limit_CashierAccountBill_Add)] = UserPermission.Limit_CashierAccountBill_Add;
            Context[nameof(UserPermission.Limit_CashierAccountBill_Update)] = UserPermission.Limit_CashierAccountBill_Update;
            Context[nameof(UserPermission.Limit_CashierAccountBill_Delete)] = UserPermission.Limit_CashierAccountBill_Delete;
            Context[nameof(UserPermission.Limit_CashierAccountBill_Print)] = UserPermission.Limit_CashierAccountBill_Print;
            Context[nameof(UserPermission.Limit_CashierAccountBill_Import)] = UserPermission.Limit_CashierAccountBill_Import;
            Context[nameof(UserPermission.Limit_CashierAccountBill_Export)] = UserPermission.Limit_CashierAccountBill_Export;

            // Null parameters make DoQuery return an empty table until the client posts real query
            // parameters.
            Context["GridDataSource"] = new CashierAccountBillListDataSource(null);
            AddClientContext("StartDate", PeriodService.CurrentCashierStartDate(2).Format("yyyy-MM-dd"), true);
        }
        
        [WebMethod]
        public ObjResult<bool> Delete(long[] id)
        {
            return IocManager.Resolve<ICashierAccountBillEditService>().Delete(id
                );
        }
        [WebMethod]
        public ObjResult<bool> AccountCheck(long id)
        {
            // True only when an account with this Id exists, is not stopped and has AccountType 1.
            // A missing id gives false, not an error.
            return new ObjResult<bool>(DbManger.Queryable<Ac_Bas_Cashier_Account_Db>().Any(p=>p.Id==id && p.IsStop == false&&p.AccountType==1));
        }
    }
        [Serializable]
        public class CashierAccountBillListDataSource : DbPagerDataSource<CashierAccountBillListQueryParams>
        {
            public CashierAccountBillListDataSource(CashierAccountBillListQueryParams par)
            {
                this.queryParams = par;
            }
            protected override DataTable DoQuery()
            {
                // An empty table is returned, with no service call, when there are no parameters,
                // DateStart is still DateTime.MinValue, or the user lacks the query permission.
                if (queryParams == null || queryParams.DateStart == DateTime.MinValue || (!UserPermission.Limit_CashierAccountBill_Query))
                {
                    return new DataTable();
                }
                // An Sid of 0 becomes 2 and any other Sid is kept, so 5 stays 5. This changes the
                // stored queryParams object itself.
                queryParams.Sid = queryParams.Sid==0 ? 2 : queryParams.Sid;
                return IocManager.Resolve<ICashierAccountBillListQueryService>().GetList(queryParams).ToDataTable();
            }
        }
}
