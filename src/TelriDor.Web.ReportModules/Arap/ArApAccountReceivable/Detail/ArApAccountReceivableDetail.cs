/*
 * Builds the receivable detail report page for one counterpart over a date range. Initialize first
 * calls GetPreArApTotal, which runs the stored procedure Gp_GetBeforeArOrApYsYf to get the two
 * opening balances. It stores them on pageParams and formats them for display, then hands
 * pageParams to ArApAccountReceivableDetailDataProvider, which seeds its running totals with those
 * balances. GetAC_CURRENCY supplies the currency rows for the selected Cid, and GetLoadUrl lets
 * the client look up how to open a bill of a given type.
 */
using System;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;

using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Detail
{
    public class ArApAccountReceivableDetail : ReportBaseController<ArApAccountReceivableDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Element 0 is the Execute result. Elements 1 and 2 are the two opening balances read
            // from the procedure's output parameters.
            object[] arr = GetPreArApTotal(pageParams);
            decimal pretotal = Convert.ToDecimal(arr[1]);
            decimal npretotal = Convert.ToDecimal(arr[2]);
            // These must be set before the data provider is built below. Its Query passes Pretotal
            // and nPretotal to GetResultTable as the starting point of each running balance.
            pageParams.Pretotal = pretotal;
            pageParams.nPretotal = npretotal;

            this.Context["pretotal"] = DigitConfigSetting.FormattingData(pretotal, DigitType.Total);
            this.Context["npretotal"] = DigitConfigSetting.FormattingData(npretotal, DigitType.Total);
            this.Context["startdate"] = pageParams.StartDate;
            this.Context["enddate"] = pageParams.EndDate;
            this.Context["bfullname"] = pageParams.FullName;
            this.Context["accurrency"] = GetAC_CURRENCY();
            this.Context["ArApCxListDataSource"] = new ArApAccountReceivableDetailDataProvider(pageParams);

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "应收明细表"
            };
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        private IHashObjectList GetAC_CURRENCY()
        {
            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@cid", pageParams.Cid);
                IHashObjectList result = dbContext.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency where cid=@cid", p);
                // When Cid is "0", a row with cid 0 and the all-currencies label goes first, so
                // the list offers that choice ahead of any row the query returned.
                if (pageParams.Cid == "0")
                {
                    result.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                }
                return result;
            }
        }

        [WebMethod]
        public object[] GetPreArApTotal(ArApAccountReceivableDetailPageParam queryParams)
        {
            decimal pretotal = 0;
            decimal npretotal = 0;
            int affecteds = 0;
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@OperatorID", SessionManager.EID);
                parameters.Add("@nType", 1);
                parameters.Add("@StartDate", queryParams.StartDate);
                parameters.Add("@bid", queryParams.BId);
                parameters.Add("@showredword", queryParams.ShowRedWord);
                parameters.Add("@sid", queryParams.Sid);
                parameters.Add("@includePre", queryParams.Includepre);
                parameters.Add("@cid", queryParams.Cid);
                parameters.Add("@did", queryParams.Did);
                // @DtypeIsVisible is sent as 0, as in the other queries in this module.
                parameters.Add("@DtypeIsVisible", 0); 
                // Both output parameters start at 0 and are read back with Get<decimal> after
                // Execute, so the procedure is expected to assign them.
                parameters.Add("@pretotal", pretotal, dbType: System.Data.DbType.Decimal, direction: ParameterDirection.Output);
                parameters.Add("@npretotal", npretotal, dbType: System.Data.DbType.Decimal, direction: ParameterDirection.Output);
                affecteds = dbContext.Execute("Gp_GetBeforeArOrApYsYf", parameters, commandType: CommandType.StoredProcedure);
                pretotal = parameters.Get<decimal>("@pretotal");
                npretotal = parameters.Get<decimal>("@npretotal");
            }
            return new object[] { affecteds, pretotal, npretotal };
        }

    }
}
