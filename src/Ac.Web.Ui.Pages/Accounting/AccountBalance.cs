/*
 * Builds the auxiliary accounting balance page. Initialize prepares period info and the query
 * parameters, then puts content text, account name and grid rows into the page context. The grid
 * rows come from GetAccountBalance, which is also exposed as a web method for later queries.
 */
using Ac.IBusiness;
using Ac.IBusiness.Accounting;
using Ac.IBusiness.S3Service;
using Ac.Model.Enum;
using Ac.Model.Enum.Report;
using Ac.Model.QueryParams.Accounting;
using Ac.Model.Report;
using Ac.Model.S3.Enum;
using Ac.Web.Core;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace Ac.Web.Ui.Pages.Accounting
{
    public class AccountBalance : Page<AccountingVoucherItemParsms>
    {
        public override void Initialize()
        {
            base.Initialize();
            //根据用例添加或修改Page.Context中的参数 
            Context.SetAcPeriodInfo();

            // The same pageParams object is later passed to GetAccountBalance, so this flag also
            // applies to the grid query.
            pageParams.IncludeUnbookkeptVouchers = true;

            IocManager.Resolve<IAccountBalanceService>().GetBalance(pageParams);

            Context["ContentInfo"] = pageParams.Content ?? string.Empty;
            Context["AccountInfo"] = pageParams.afullname ?? string.Empty;
            Context["GridDataSource"] = GetAccountBalance(pageParams).data;
        }

        [WebMethod]
        public ObjResult<List<SupplementaryAccountingBalanceTableListDto>> GetAccountBalance(AccountingVoucherItemParsms par)
        {
            // Without the query permission the caller gets an empty list rather than an error, so
            // the grid just shows no rows.
            if (!UserPermission.Limit_Report_AuxiliaryAccountingBalance_Query)
            {
                return new ObjResult<List<SupplementaryAccountingBalanceTableListDto>>(new List<SupplementaryAccountingBalanceTableListDto>());
            }

            // A Sid of zero means none was supplied, so the logged-in user's Sid is used; any
            // nonzero value is kept as passed.
            par.Sid = par.Sid == 0 ? LoginUserInfo.Sid : par.Sid;

            var dresult = IocManager.Resolve<IAccountBalanceService>().GetBalance(par);


            // The service returns a single balance object, which is wrapped in a one-element list
            // to fit the list result type.
            return new ObjResult<List<SupplementaryAccountingBalanceTableListDto>>(new List<SupplementaryAccountingBalanceTableListDto>() { dresult });
        }
    }
}
