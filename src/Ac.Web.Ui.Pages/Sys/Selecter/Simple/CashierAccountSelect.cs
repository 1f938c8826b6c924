/*
 * Cashier account picker: the page stores the selector parameters and a paged data source. The
 * data source's DoQuery joins each cashier account to its ledger account and filters by the search
 * text and by the BillType code of the calling screen.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Ac.Business.Core.Extension;
using Ac.Model;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.System;
using Ac.Web.Core;
using Ac.Web.Core.Selecter;
using Galbenia.Web.Extensions;
using Ac.Model.Report;
using Ac.Web.Core.Service;
using Galbenia;
using Ac.Core;
using SqlSugar;
using Ac.Model.Cashier;

namespace Ac.Web.Ui.Pages.Sys.Selecter.Simple
{
    public class CashierAccountSelect : PageController<BaseInfoSelecterParams>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The header checkbox shows only for multi-select.
            Context["ShowHeaderCheckBox"] = pageParams != null && pageParams.IsMultiple; ;//是否显示选择框

            Context["GridDataSource"] = new CashierAccountSelectDataSource(pageParams);

            // Null Text becomes empty, and other text is trimmed before being shown.
            pageParams.Text = pageParams.Text.IsNullOrEmpty() ? string.Empty : pageParams.Text.Trim();
            Context["Text"] = pageParams.Text;
        }
    }

    [Serializable]
    public class CashierAccountSelectDataSource : DbPagerDataSource<BaseInfoSelecterParams>
    {
        public CashierAccountSelectDataSource(BaseInfoSelecterParams par)
        {
            queryParams = par;
        }

        protected override DataTable DoQuery()
        {
            // The text is matched as a substring of code or name. Codes 7000 and 7010 hide stopped
            // accounts, and 7010 through 7040 keep only AccountType 1, which the comments describe
            // as bank accounts. Any other BillType applies no type or stop filter. AFullName and
            // Cid come from the joined ledger account.
            return DbManger.Queryable<Ac_Bas_Cashier_Account_Db>()
                .InnerJoin<Models.Ac_Bas_Account_Db>((a, b) => a.Aid == b.Id)
                .WhereIF(!queryParams.Text.IsNullOrEmpty(), a => a.UserCode.Contains(queryParams.Text) || a.FullName.Contains(queryParams.Text))
                .WhereIF(queryParams.BillType == 7000, a => a.IsStop == false) //7000现金账户设置
                .WhereIF(queryParams.BillType == 7010, a => a.AccountType == 1 && a.IsStop == false) //7010期初余额录入（账户类型为银行账户）
                .WhereIF(queryParams.BillType == 7020 || queryParams.BillType == 7030, a => a.AccountType == 1) // 7020银行对账单录入
                .WhereIF(queryParams.BillType == 7040, a => a.AccountType == 1) // 7040银行余额调节表
                .OrderBy(a => a.UserCode)
                .Select<Ac_Bas_Cashier_Account_Dto>((a, b) => new Ac_Bas_Cashier_Account_Dto
                {
                    Id = a.Id,
                    UserCode = a.UserCode,
                    FullName = a.FullName,
                    AccountType = a.AccountType,
                    BankAccount = a.BankAccount,
                    Aid = a.Aid,
                    AFullName = b.FullName,
                    IsStop = a.IsStop,
                    UpperTotal = a.UpperTotal,
                    LowerTotal = a.LowerTotal,
                    Comment = a.Comment,
                    Cid = b.ValidCid,
                }).ToDataTable();
        }
    }
}
