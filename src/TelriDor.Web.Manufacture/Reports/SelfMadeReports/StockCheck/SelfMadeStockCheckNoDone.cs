/*
 * Lists the products returned by F_GetManDetailPType for the session EID that have no self-made
 * stock check bill line for a chosen workshop in a date range, and can turn them into check bills
 * on request. The page class seeds the date range. The controller's Initialize builds the data
 * provider from its page parameters. The provider's Query builds one SQL text and runs it once to
 * store the row count and kqty total in sumData, then again for a single ROW_NUMBER page. DoSum
 * and AddSummaryItems later read that sumData, and AutoCreate passes the same filter values to a
 * stored procedure and maps its return code to a message.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using DbType = System.Data.DbType;
using System.Text.RegularExpressions;

using Galbenia.Web.Script;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using Galbenia.Web;
using JalviTec.ORM;
using TelriDor;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck
{
    #region 未盘点物料查询

    /// <summary>
    /// 数据源
    /// </summary>
    [Serializable]
    public class SelfMadeStockNoCheckDataProvider : ReportSpDataSource<SelfMadeStockNoCheckParam>
    {
        /// <summary>
        /// Accepts only a comma-separated list of column names, each optionally bracketed,
        /// optionally qualified by one prefix and optionally followed by asc or desc; for example
        /// "UserCode desc, kqty" matches, while text with parentheses, quotes or semicolons does
        /// not.
        /// </summary>
        private const string OrderByPattern = @"^\s*\[?\w+\]?(\.\[?\w+\]?)?(\s+(asc|desc))?(\s*,\s*\[?\w+\]?(\.\[?\w+\]?)?(\s+(asc|desc))?)*\s*$";

        public SelfMadeStockNoCheckDataProvider(SelfMadeStockNoCheckParam param)
            : base(ConnectionUtils.GetSessionConnectionString, param, false)
        {
        }

        public override string reportName()
        {
            return "未盘点物料查询";
        }

        /// <summary>
        /// Replaces the parameters that every later Query call reads, so filters changed by the
        /// page take effect on the next query.
        /// </summary>
        public override void SetQueryParams(SelfMadeStockNoCheckParam argument)
        {
            queryParams = argument;
        }

        protected override DataTable Query(int first, int count)
        {
            // #orderstr is a placeholder that is swapped for the sort text once the order has been
            // checked; the outer select numbers rows as r, which the page query filters on.
            StringBuilder strSql = new StringBuilder("select *,ROW_NUMBER() over(order by #orderstr)r  from");
            // kqty is the workshop stock expressed in the assist unit: ISNULL makes a product with
            // no stock row count as 0, and Qty 120 with UnitRate 12 gives 10 before f_roundqty is
            // applied.
            strSql.Append(@"(select p.pid, p.UserCode,p.FullName,pu.FullName as ufullname,p.deleted,dbo.f_roundqty(ISNULL(mw.Qty,0)/pua.UnitRate) as kqty from Bas_PType p inner join F_GetManDetailPType(@eid) fp on p.PID=fp.PID
left join Main_GoodsStocks_WorkShop mw on p.PID=mw.PID and mw.WID=@wid
left join Bas_PType_Unit pu on p.StockUnitId=pu.UId
left join Bas_PType_Unit_Assist pua on pu.UId=pua.UId and pua.pid=p.PID ");
            SqlDbParameters p = new SqlDbParameters();
            // Drops service items and any product that has a line in a check bill for this
            // workshop dated from startdate to enddate inclusive, which leaves only products not
            // yet checked in that range.
            strSql.Append(" where p.IsService=0 and p.pid not in(select pid from Bill_SelfMadeStockCheckBill bsb inner join Bill_SelfMadeStockCheckIndex bi on bsb.BillNumberId=bi.BillNumberId where bi.BillDate>=@startdate and bi.BillDate<=@enddate and bi.wid=@wid) ");
            // Deleted products are listed only when Deletetype is true.
            if (!queryParams.Deletetype)
            {
                strSql.Append(" and p.deleted=0 ");
            }
            // Pall 1 keeps products with positive stock or floating stock in this workshop; any
            // other value keeps all of them, including products with no stock row.
            if (queryParams.Pall == 1)
            {
                strSql.Append(" and (mw.qty>0 or mw.floatqty>0) ");
            }
            // The filter keeps each product whose typeId starts with a selected product's typeId
            // or is a prefix of it, so both deeper and higher classes on that type path are
            // included.
            if (!string.IsNullOrEmpty(queryParams.Pid))
            {
                strSql.Append(" and P.PID IN (select a.PID from Bas_PType a inner join( select p.typeId from Bas_PType p inner join dbo.f_split(@pids, ',') b on p.PID = b.a)c on a.typeId like c.typeId + '%' or c.typeId like a.typeId + '%') ");
                p.Add("@pids", queryParams.Pid);
            }

            // Closes the inner query as tb so that ROW_NUMBER and the sort text can use its column
            // names.
            strSql.Append(") tb ");

            // The user's sort text goes straight into the SQL, so it is used only when it matches
            // OrderByPattern; otherwise the list is sorted by UserCode.
            if (!string.IsNullOrEmpty(queryParams.OrderBy) && Regex.IsMatch(queryParams.OrderBy, OrderByPattern, RegexOptions.IgnoreCase))
            {
                strSql = strSql.Replace("#orderstr", queryParams.OrderBy);
            }
            else
            {
                strSql = strSql.Replace("#orderstr", "UserCode ");
            }
            p.Add("@wid", queryParams.Wid);
            p.Add("@eid", TelriDor.Web.SessionManager.EID);
            p.Add("@startdate", queryParams.startdate);
            p.Add("@enddate", queryParams.enddate);

            using (IDbContext db = DbContextFactory.Create())
            {
                //统计行数，用于分页显示
                IHashObject o = db.SelectFirstRow("select count(*) as num,sum(kqty) kqty from (" + strSql.ToString() + ")t", p, null, 3600);
                SetItemCount(o.GetValue<int>("num", 0));


                // sumData is cleared before each refill so DoSum and AddSummaryItems see only the
                // totals of the latest query; a NULL sum reads as 0 through the default.
                sumData.Clear();
                sumData.Add("kqty", o.GetValue<double>("kqty", 0));


                // @first and @count are added only after the count query, which does not use them.
                p.Add("@first", first);
                p.Add("@count", count);


                // r starts at 1, so first acts as a zero-based offset: first 20 with count 10
                // returns rows 21 to 30 in the chosen order.
                return db.QueryDataTable("select * from (" + strSql.ToString() + ")t where r between @first+1 and @first+@count", p, commandTimeout: 3600);
            }
        }

        /// <summary>
        /// Adds the kqty total only after Query has filled sumData; before any query has run, the
        /// summary stays empty.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("kqty", sumData["kqty"]);
            }
        }


        /// <summary>
        /// Returns the totals cached by the last Query instead of running SQL again; the item count
        /// comes from rowCount's intRowCount entry and is 0 when that entry is absent.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount =
                this.rowCount.GetValue<int>("intRowCount", 0);

            return this.sumData;
        }

    }

    /// <summary>
    /// 页面基本传参
    /// </summary>
    [Serializable]
    public class SelfMadeStockNoCheckParam : PageBaseParams
    {
        public int Wid { get; set; }

        /// <summary>
        /// Comma-separated product IDs; empty means no product filter.
        /// </summary>
        public string Pid { get; set; }

        public int Pall { get; set; }

        public bool Deletetype { get; set; }

        /// <summary>
        /// Sent as SQL parameters and compared with BillDate inclusively at both ends.
        /// </summary>
        public string startdate { get; set; }

        public string enddate { get; set; }

        /// <summary>
        /// Read only by AutoCreate, not by the list query.
        /// </summary>
        public string QtyType { get; set; }
    }

    public class SelfMadeStockNoCheckQuery : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            // Defaults the report range to run from the first day of the current month through
            // today.
            this.Context["ReportSettings_StartDate"] = DateTime.Now.FirstDayOfMonth_String("yyyy-MM-dd");
            this.Context["ReportSettings_EndDate"] = DateTime.Today.FormatCN();

        }
    }

    #endregion

    /// <summary>
    /// 控制器
    /// </summary>
    public class SelfMadeStockNoCheckSearch : TelriDor.Web.Core.Pages.ReportBaseController<SelfMadeStockNoCheckParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            //设置独有处理的权限
            this.Context["limit_isimport"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPCHECK_EXPORT; //导出权限       
            this.Context["limit_isprint"] = TelriDor.Web.Config.LimitSetting.LIMIT_WORKSHOPCHECK_PRINT; //打印权限

            // Binds the data source to this controller's page parameters, which supply every
            // filter the list query reads.
            this.Context["DataSource"] = new SelfMadeStockNoCheckDataProvider(this.pageParams);

        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo();
        }

        /// <summary>
        /// 自动生成
        /// </summary>
        /// <returns></returns>
        [Galbenia.Web.Ajax.WebMethod]
        public TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput AutoCreate(SelfMadeStockNoCheckParam pageparam)
        {
            var rlt = new TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput();
            var check =
                  new SqlDbParameters();
            // The parameters mirror the list filters, so the procedure sees the same workshop,
            // products, range and deleted flag as the list.
            check.Add("@chvOperatorID", TelriDor.Web.SessionManager.EID);
            check.Add("@chvPTypeID", pageparam.Pid);
            check.Add("@chvWTypeID", pageparam.Wid);
            check.Add("@chvStartDate", pageparam.startdate);
            check.Add("@chvENDDate", pageparam.enddate);
            check.Add("@intRange", pageparam.Pall);
            check.Add("@chkPf", pageparam.Deletetype);
            check.Add("@QtyType", pageparam.QtyType);
            check.Add("@IP", GetIP());
            // Two output parameters carry back the new bill code and a status code, and both are
            // read after the call.
            check.Add("@strReturnBillCode", string.Empty, DbType.String, ParameterDirection.Output);
            check.Add("@returnvalue", 0, DbType.Int32, ParameterDirection.Output);
            string bcode = "";
            int returnvalue = 0;

            using (var db = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                try
                {

                    // The returned table is not used; only the output values matter.
                    var result = db.QueryDataTable("GP_UnSelfCheck_AutoCreate", check, commandType: System.Data.CommandType.StoredProcedure);
                    bcode = check.Get<string>("strReturnBillCode");
                    returnvalue = check.Get<int>("returnvalue");
                    rlt = ValidateBillOutput(returnvalue, bcode);
                }
                catch (Exception ex)
                {
                    // The real error goes only to the log; the caller sees a fixed message.
                    Log.Log(LogLevel.Error, ex.Message, ex);
                    throw new Exception("执行盘点算法出错！");
                }
            }
            return rlt;
        }

        private TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput ValidateBillOutput(int returnvalue, string bcode)
        {
            var result = new TelriDor.Web.CoreModules.UI.ReportCommon.PageParam.BillOutput();
            result.Result = false;
            // 0 means success and shows the created bill code in brackets; each known negative
            // code maps to its own message, and any other nonzero value, such as -4, gets the
            // general retry message.
            if (returnvalue == 0)
            {
                result.Result = true;
                result.Message = string.Format("数据自动生成下列编号的单据：\n\n【{0}】", bcode);
            }
            else
            {
                switch (returnvalue)
                {
                    case -1:
                        result.Message = "没有数据需要生成单据！";
                        break;
                    case -2:
                        result.Message = "获取单据编号错误！";
                        break;
                    case -3:
                        result.Message = "写入单据主索引表出错！";
                        break;
                    case -33:
                        result.Message = "录单日期小于本期开始日期！";
                        break;
                    default:
                        result.Message = "操作出错，请确认后重试！";
                        break;
                }
            }

            return result;

        }

        #region 获取客户端IP
        private string GetIP()
        {
            // Returns an empty string outside a web request.
            if (System.Web.HttpContext.Current == null)
            {
                return string.Empty;
            }

            System.Web.HttpRequest request = System.Web.HttpContext.Current.Request;
            if (request == null)
            {
                return string.Empty;
            }
            // A forwarded header is preferred over the socket address, with UserHostAddress as the
            // last source.
            string ip = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.ServerVariables["REMOTE_ADDR"];
            }
            if (string.IsNullOrEmpty(ip))
            {
                ip = request.UserHostAddress;
            }
            string ipValidationExpression = @"^((2[0-4]\d|25[0-5]|[01]?\d\d?)\.){3}(2[0-4]\d|25[0-5]|[01]?\d\d?)$";
            if (!string.IsNullOrEmpty(ip) && System.Text.RegularExpressions.Regex.IsMatch(ip, ipValidationExpression))
            {
                return ip;
            }
            return "127.0.0.1";
        }
        #endregion
    }
}
