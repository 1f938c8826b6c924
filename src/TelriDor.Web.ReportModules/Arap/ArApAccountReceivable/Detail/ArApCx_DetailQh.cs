/*
 * Page controller for the receivable detail page, together with the AJAX methods that page calls.
 * Initialize places a DetailQhDataProvider on the page parameters, the foreign-currency setting,
 * and three blank display values in the context. GetLoadUrl hands the bill-type lookup to
 * SelectorUtilsService. doDelTeamNo and AddTeamNo both call the stored procedure
 * Web_UpdateBillTeamNo with the same parameter set, so only the values the caller passes
 * distinguish them. UpdateDz writes a bill explanation to bas_btype. Each database method returns
 * an empty BillOutput, and on a database error it logs the exception and throws a new one with a
 * fixed message.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.BaseModules;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.ReportModules.Common.Dtos;
using TelriDor.Web.ReportModules.Arap.ArApAccountReceivable;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Arap.ArApAccountReceivable.Detail
{
    public class ArApCx_DetailQh : ParamsPagerController<DetailQhPageParam>
    {
			public override void Initialize()
			{
				base.Initialize();
                Context["DetailDataSource"] = new DetailQhDataProvider(pageParams);
                Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
                // These start blank.
                Context["btypename"] = "";
                Context["pretotal"] = "";
                Context["npretotal"] = "";
            }

        [WebMethod]
            public BillLoadUrl GetLoadUrl(int billtype) =>
                SelectorUtilsService.GetLoadUrl(billtype);

        [WebMethod]
        public BillOutput doDelTeamNo(string BillType, string BillnumberID, string ID, string Flag, string TeamNo)
        {
            var result = new BillOutput();
            SqlDbParameters qp = new SqlDbParameters();
            // The operator is taken from the session, not from a request argument.
            qp.Add("@Operate", SessionManager.EID);
            qp.Add("@BillType", BillType);
            qp.Add("@BillnumberID", BillnumberID);
            qp.Add("@TeamNo", TeamNo);
            qp.Add("@ID", ID);
            qp.Add("@Flag", Flag);
            using (var dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The returned table is discarded. The caller learns of success only because
                    // no exception is raised.
                    dbContext.QueryDataTable("Web_UpdateBillTeamNo", qp); 
                }
                catch (Exception e)
                {
                    // The original error is only logged. The client receives the fixed message in
                    // its place.
                    Log.Log(LogLevel.Error, e.Message, e);
                    throw new Exception("执行生成算法出错！");
                }
            }

            return result;
        }

        [WebMethod]
        public BillOutput AddTeamNo(string BillType, string BillnumberID, string ID, string Flag, string TeamNo)
        {
            var result = new BillOutput();
            SqlDbParameters qp = new SqlDbParameters();
            qp.Add("@Operate", SessionManager.EID);
            qp.Add("@BillType", BillType);
            qp.Add("@BillnumberID", BillnumberID);
            qp.Add("@TeamNo",TeamNo);
            qp.Add("@ID", ID);
            qp.Add("@Flag", Flag);
            using (var dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // Same call and parameters as doDelTeamNo; any difference in effect depends on
                    // Flag and the other values passed.
                    dbContext.QueryDataTable("Web_UpdateBillTeamNo", qp); 
                }
                catch (Exception e)
                {
                    Log.Log(LogLevel.Error, e.Message, e);
                    throw new Exception("执行生成算法出错！");
                }
            }
           
            return result;
        }

        [WebMethod]
        public BillOutput UpdateDz(string bid, string explain)
        {
            var result = new BillOutput();
            SqlDbParameters qp = new SqlDbParameters();
            qp.Add("@explain", explain);
            qp.Add("@bid", bid);
            // Parameterized text update. A bid that matches no row changes nothing and raises no
            // error.
            var sql = "update bas_btype set arapExplain = @explain where bid = @bid";
            using (var dbContext = FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // CommandType.Text makes the call run the SQL text itself rather than treat it
                    // as a procedure name, as the other calls do.
                    dbContext.QueryDataTable(sql, qp, null, null, CommandType.Text);
                   
                }
                catch (Exception e)
                {
                    Log.Log(LogLevel.Error, e.Message, e);
                    throw new Exception("执行生成算法出错！");
                }
            }

            // Returned empty; success is signalled only by the absence of an exception.
            return result;
        }
    }
}
