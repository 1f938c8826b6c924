/*
 * Prepares the detail page behind the department profit-and-loss report. Initialize copies the
 * date range and department name from the page parameters into the template context and passes the
 * same parameters to a data provider for the rows. It also computes a grand total up front by
 * calling the stored procedure Web_AtypeDepartBillDetailQuery with flag "00". GetLoadUrl is an
 * Ajax-callable method that hands a bill type to SelectorUtilsService and returns the resulting
 * load URL.
 */
using System;
using System.Data;
using DbType = System.Data.DbType;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.ReportModules.Expense.Finance.CashBankBase.Detail;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.ReportModules.Expense.Asset.JsDepartGainReport
{
    public class Js_DeparGaintReportDetailBase : ReportBaseController<Js_DeparGaintReportDetailBasePageParam>
    {

        public override void Initialize()
        {
            base.Initialize();

            this.Context["startdate"] = pageParams.StartDate.ToString();
            this.Context["enddate"] = pageParams.EndDate.ToString();
            // GetTotal00 opens its own database context, so the total is fetched separately from
            // the data provider's queries, once per Initialize.
            this.Context["total"] = GetTotal00().ToTotalDiaplay();
            this.Context["dFullName"] = pageParams.dfullname;
            this.Context["DataSource"] = new Js_DeparGaintReportDetailBaseDataProvider(this.pageParams);
            this.Context["IsT9Version"] = VersionInfo.IsS9Version();
            this.Context["LIMIT_PRINT"] = LimitSetting.LIMIT_DEPARTMENT_GAHTERING_PAY_PRINT;
            this.Context["LIMIT_EXPORT"] = LimitSetting.LIMIT_DEPARTMENT_GAHTERING_PAY_EXPORT;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageTitle = "单据列表",
            };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        private decimal GetTotal00()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                decimal total = (decimal)0.00;
             
                var parms = new SqlDbParameters();
                // All five filters are bound on every call, each passed through AsEmptyIfNull, so
                // the parameter list does not vary with which filters the request set.
                parms.Add("@ATypeID", pageParams.ATypeID.AsEmptyIfNull());
                parms.Add("@DTypeID", pageParams.DTypeID.AsEmptyIfNull());
                parms.Add("@STypeID", pageParams.STypeID.AsEmptyIfNull());
                parms.Add("@StartDate", pageParams.StartDate.AsEmptyIfNull());
                parms.Add("@EndDate", pageParams.EndDate.AsEmptyIfNull());
              
                // The operator id comes from the session rather than from the page parameters.
                parms.Add("@OperatorID", SessionManager.EID);
               
                parms.Add("@Flag", "00");
                // The output parameter is declared as a decimal with precision 28 and scale 8 and
                // starts at 0.
                parms.Add("@Total00", 0.00m, DbType.Decimal, ParameterDirection.Output, null, 28, 8);

                var sqldr = dbContext.SelectFirstRow("Web_AtypeDepartBillDetailQuery", parms, commandType: CommandType.StoredProcedure);
                if (sqldr != null && sqldr.ContainsKey("total"))
                {
                    total = Convert.ToDecimal(sqldr["total"]);
                }
                return total;
            }
        }
    }
}
