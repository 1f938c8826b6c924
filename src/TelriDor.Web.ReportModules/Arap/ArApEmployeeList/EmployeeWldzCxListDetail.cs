/*
 * Builds the employee receivable/payable detail report page. Initialize copies the requested
 * dates, unit and name from the page parameters into Context, picks the payable or receivable
 * title from Ntype, and runs a stored procedure to get the opening balances shown above the rows.
 * The rows come from a ListDetailDataProvider built on the same parameters. GetPageInfo reports
 * the page id and the same Ntype-based title, and GetLoadUrl is a web method that passes a bill
 * type on to SelectorUtilsService.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.UI;
using System;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CommonModules.Selectors;
using System.Data;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Arap.ArApEmployeeList
{
    public class EmployeeWldzCxListDetail : ReportBaseController<ListDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            Context["startdate"] = pageParams.StartDate;
            Context["enddate"] = pageParams.EndDate;
            Context["bId"] = pageParams.BId;
            Context["fullname"] = pageParams.FullName;
            // The print and export limit settings go to the page so it can show or hide those
            // actions.
            Context["isprint"] = LimitSetting.LIMIT_EMPLOYEEWLDZ_PRINT;
            Context["isexport"] = LimitSetting.LIMIT_EMPLOYEEWLDZ_EXPORT;
            // The opening totals arrive in the output parameters of the returned set, not in a
            // result table.
            SqlDbParameters par = GetPreArApTotal(pageParams);
            decimal PreTotal, nPreTotal;
            // Ntype 1 selects the payable title, and every other value, including 0, selects the
            // receivable title.
            if (pageParams.Ntype == 1)
                Context["title"] = "职员往来应付明细";
            else
                Context["title"] = "职员往来应收明细";
            // Both outputs can only be read here, after GetPreArApTotal has executed the
            // procedure; PreTotal and nPreTotal are the two parallel totals (unprefixed and
            // n-prefixed).
            PreTotal = par.Get<decimal>("@PreTotal");
            nPreTotal = par.Get<decimal>("@nPreTotal");
            // Each total is passed through ToTotal and then formatted with DigitType.Total before
            // display.
            Context["PreTotal"] = PreTotal.ToTotal().FormaDigit(DigitType.Total);
            Context["nPreTotal"] = nPreTotal.ToTotal().FormaDigit(DigitType.Total);
            // The provider gets the same pageParams, so the rows are filtered the same way as the
            // opening balance.
            Context["EmployeeWldzCxDetailDataSource"] = new ListDetailDataProvider(pageParams);
        }
        public override ReportPageInfo GetPageInfo()
        {
            // Both branches use the same PageID; only the title changes with Ntype.
            if (pageParams.Ntype == 1)
                return new ReportPageInfo
                {
                    PageID = "LIMIT_EMPLOYEEWLDZ_SEARCH",
                    PageTitle = "职员往来应付明细"
                };
            else
                return new ReportPageInfo
                {
                    PageID = "LIMIT_EMPLOYEEWLDZ_SEARCH",
                    PageTitle = "职员往来应收明细"
                };
        }
        //获取期初应收欠款
        SqlDbParameters GetPreArApTotal(ListDetailPageParam par)
        {
            // A fresh context is resolved from the IoC container and disposed when the block ends,
            // while the parameter set is returned so the caller can still read the output values.
            using (IDbContext context = FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("OperatorID", SessionManager.EID);    //必选
                param.Add("@nType", par.Ntype);                 //应收应付类型  必选
                param.Add("@StartDate", par.StartDate);         //开始日期      必选
                param.Add("@BtypeID", par.BId);                 //往来单位      可选
                param.Add("@showRedWord", par.ShowRedWord);         //显示负数      可选
                param.Add("@stypeid", par.Sid);                 //部门          可选
                param.Add("@includePre", par.Bhys);            //显示核销科目  可选
                param.Add("@cid", par.Cid);             //币种  可选
                param.Add("@Etypeid", par.Eid);             //Etypeid  可选
                param.Add("@EtypeFlag", par.EtypeFlag);         //EtypeFlag  可选
                // Both totals are declared as decimal output parameters starting at 0, to be
                // filled by Gp_GetBeforeArOrApAdd.
                param.Add("@PreTotal", 0, (DbType?)DbType.Decimal, (ParameterDirection?)ParameterDirection.Output, null, 28, 8);
                param.Add("@nPreTotal", 0, (DbType?)DbType.Decimal, (ParameterDirection?)ParameterDirection.Output, null, 28, 8);
                // The table returned by the procedure is ignored; only the output parameters are
                // used.
                context.QueryDataTable("Gp_GetBeforeArOrApAdd", param, null, null, CommandType.StoredProcedure);
                return param;
            }
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Bill-type lookup is handed straight to SelectorUtilsService.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }
}
