/*
 * Drives the stock replenishment page. Initialize publishes default dates, a data provider and the
 * page's permissions. GenBill sends the rows chosen in the browser to a stored procedure. It
 * copies each grid row's product id and jhbhl into a two-column DataTable that goes in as a table
 * parameter, and adds the other request values as parameters. It returns the procedure's return
 * value together with the code the procedure writes to an output parameter.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security;
using JalviTec.ORM;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Buy.StockPtypeBuy
{
    public class StockPtypeBuy : ReportBaseController<StockPtypeBuyPagaParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The start date defaults to the month-processing date and the end date to today.
            Context["startdate"] = StypeMonthProcSetting.MonthProcDate;
            Context["enddate"] = UserConfigSetting.NowDate;
            Context["StockPtypeBuyDataSource"] = new StockPtypeBuyDataProvider(pageParams);
            Context["LIMIT_STOCKPTYPEBUY_SEARCH"] = LimitSetting.LIMIT_STOCKPTYPEBUY_SEARCH;
            Context["LIMIT_STOCKPTYPEBUY_PRINT"] = LimitSetting.LIMIT_STOCKPTYPEBUY_PRINT;
            Context["LIMIT_STOCKPTYPEBUY_EXPORT"] = LimitSetting.LIMIT_STOCKPTYPEBUY_EXPORT;
            Context["LIMIT_BUY_SENTQUTY_FORMULA_SET"] = LimitSetting.LIMIT_BUY_SENTQUTY_FORMULA_SET;
        }

        [WebMethod]
        public object[] GenBill(IHashObject data)
        {
            // The order of cols must match the order in which values are written below, because
            // each row assigns columns by incrementing col.
            string[] cols = new string[] { "ptypeid", "jhbhl" };
            var detail = new DataTable();
            foreach (var col in cols)
            {
                // Columns added by name alone are string-typed, so the decimal jhbhl is stored in
                // the table parameter as its string form.
                detail.Columns.Add(col);
            }
            foreach (IHashObject row in data.GetValue<IList>("grid"))
            {
                var col = 0;
                var newRow = detail.NewRow();
                newRow[cols[col++]] = row.GetValue<string>("pid");//商品id
                newRow[cols[col++]] = row.GetValue<decimal>("jhbhl");//增补系数

                detail.Rows.Add(newRow);
            }

            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var db = new SqlDbParameters();
                db.Add("@OperatorId", SessionManager.EID);//操作人ID
                db.Add("@StartDate", data["startdate"].ToString());
                db.Add("@EndDate", data["enddate"].ToString());
                db.Add("@KID", data["kid"].ToString());
                db.Add("@KoutID", data["koutid"].ToString());
                db.Add("@Jhzq", data["jhzq"].ToString());
                db.Add("@Jhbhts", data["jhbhts"].ToString());
                db.Add("@Xsts", data["xsts"].ToString());
                db.Add("@Pid", data["pid"].ToString());
                db.Add("@BillType", data["billtype"].ToString());
                db.Add("@Chk", data["chk"].ToString());
                db.Add("@chj", data["chj"]);

                db.Add("@Sid", data["sid"].ToString());
                // A null prebuyprice is sent as 0, and @chj is passed unconverted, while the other
                // request values are sent as strings.
                db.Add("@prebuyprice", data["prebuyprice"] == null ? 0 : data["prebuyprice"]);
                db.Add("@details", detail);
                // An output parameter can only be read after the procedure has run, which is why
                // vv[1] is filled after the call.
                db.Add("@rbcode", string.Empty, DbType.String, ParameterDirection.Output);


                // The result layout is fixed: index 0 holds the procedure's return value and index
                // 1 the @rbcode output.
                object[] vv = new object[2];
                vv[0] = context.ExecuteReturnValueProcedure("QP_QueryStockBuyAutoCaoGao", db);
                vv[1] = db.Get<string>("@rbcode");

                return vv;
            }
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_STOCKPTYPEBUY_SEARCH",
                PageTitle = "库存商品智能补货",
            };
        }
    }
}
