/*
 * Serves the stock warning analysis report page. Initialize hands the page a data provider built
 * from the page parameters, a default date range and the permission flags for cost display,
 * printing and exporting. GetPageInfo ties the page to its permission id and title. GenData is
 * called from the client with the chosen filters and runs a stored procedure that generates the
 * analysis data, returning that procedure's return value.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.Base.StockWarning {
    [NeedLogin]
    public class StockPtypeAnsi : ReportBaseController<StockPtypeAnsiPageParam> {
        public override void Initialize() {
            base.Initialize();


            Context["StockPtypeAnsiDataSource"] = new StockPtypeAnsiDataProvider(pageParams);
            DateTime now = DateTime.Now;
            // The default range runs from the first day of the current month to today; on the 17th
            // it covers the 1st to the 17th.
            Context["startdate"] = new DateTime(now.Year, now.Month, 1).ToString("yyyy-MM-dd");
            Context["enddate"] = DateTime.Now.ToString("yyyy-MM-dd");

            // A null text leaves cost figures visible; users without the cost price right see
            // "****" instead.
            Context["passWordText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? null : "****";
            Context["allowPrint"] = LimitSetting.LIMIT_STOCKPTYPEANSI_PRINT;
            Context["allowExport"] = LimitSetting.LIMIT_STOCKPTYPEANSI_EXPORT;
        }

        public override ReportPageInfo GetPageInfo() {
            return new ReportPageInfo {
                PageID = "LIMIT_STOCKPTYPEANSI_SEARCH",
                PageTitle = "库存报警设置智能分析"
            };
        }

        /// <summary>
        /// 根据仓库ID取得仓库名称
        /// </summary>
        /// <param name="kid">仓库ID</param>
        /// <returns>仓库名称</returns>
        public IHashObject GetKfullname(int kid) {
            IHashObject _ret = null;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                SqlDbParameters sqlpars = new SqlDbParameters();
                sqlpars.Add("@kid", kid);
                _ret = dbContext.SelectFirstRow("select fullname from BAS_STOCK where KID = @kid", param: sqlpars, commandType: CommandType.Text);
            }
            return _ret;
        }

        [WebMethod]
        public int GenData(IHashObject data) {
            int _ret = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>("").Create()) {
                SqlDbParameters sqlpars = new SqlDbParameters();

                sqlpars.Add("@OperatorId", SessionManager.EID);
                // The client must send these keys, including the lower-case ptypeid and ntype,
                // because each value is read from the posted object by that name.
                sqlpars.Add("@StartDate", data["StartDate"]);
                sqlpars.Add("@EndDate", data["EndDate"]);
                sqlpars.Add("@KID", data["KID"]);
                sqlpars.Add("@Dhkc", data["Dhkc"]);
                sqlpars.Add("@Sxgs", data["Sxgs"]);
                sqlpars.Add("@Xxgs", data["Xxgs"]);
                sqlpars.Add("@Xsts", data["Xsts"]);
                sqlpars.Add("@PTypeId", data["ptypeid"]);
                sqlpars.Add("@nType", data["ntype"]);
                // SID comes from the user's settings, not the request, matching what the
                // provider's Query sends.
                sqlpars.Add("@SID", UserInfoSetting.SID);

                try {
                    _ret = dbContext.ExecuteReturnValueProcedure("QP_QueryStockPtypeAnsiAutoData", param: sqlpars);
                } catch (Exception) {
                    // Any failure is replaced by a generic message, so the client sees no database
                    // details.
                    throw new Exception("数据操作失败！");
                }
            }
            return _ret;
        }
    }
}
