/*
 * Serves three read-only queries for the WeChat client: a paged product selector list, a stock
 * report with quantity and amount totals, and a stock-by-area report. Each method deserializes the
 * JSON in Param into a request model and opens a database context on the account database named by
 * ZTDBName. It then binds request fields to SQL parameters, runs a stored procedure or text batch,
 * and maps result rows onto DTOs through BasicInvoker.DataTableConverterList. Failures are logged
 * and returned as an ApiCode.Error result with a fixed message. The area report pages rows in
 * memory and holds a lock while it sets the shared static page size.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    /// <summary>
    /// 微信商业接口
    /// </summary>
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Static, so one instance is shared by every caller; it keeps the assignment of the static
        /// BasicInvoker.NewPageSize and the GetPageTable call that follows together inside
        /// WxGetStockAreaReport.
        /// </summary>
        private static readonly object areaReportPageLock = new object();

        /// <summary>
        /// 获取商品查询列表信息
        /// </summary>
        /// <returns>执行结果</returns>
        public ExecuteResult WxGetPtypeList()
        {
            // Deserialization sits inside the try, so malformed JSON in Param is logged and
            // answered with the error result rather than thrown to the caller.
            try
            {
                // 获取请求参数
                GetPTypeModel model = JsonConvert.DeserializeObject<GetPTypeModel>(Param.ToString());
                // Starts empty so that a query with no rows still returns Success with an empty
                // list, never null.
                IList<GetPTypeSelectorListResModel> bodyList = new List<GetPTypeSelectorListResModel>();
                // The connection string is built from the account database name in the request;
                // the context is disposed when the using block ends, before the result object is
                // built.
                using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
                {
                    // Only UserID, ParID, SID, QueryMode, OtherClass, SearchType, SearchValue,
                    // HasStop, Page and PageSize come from the client; every other procedure
                    // argument below is pinned to a fixed value.
                    var param = new SqlDbParameters();
                    // 登陆人
                    param.Add("@OperatorID", model.UserID);
                    // 父id 用于获取树形关系
                    param.Add("@ParId", model.ParID);
                    // 类别id
                    param.Add("@SID", model.SID);
                    // 仓库类型id
                    param.Add("@KID", "0");
                    // 排序
                    param.Add("@OrderLimit", "0");
                    // 查询模式
                    param.Add("@QueryMode", model.QueryMode);
                    // 其他类别
                    param.Add("@OtherClass", model.OtherClass);
                    // 搜索类型
                    param.Add("@SearchType", model.SearchType);
                    // 搜索值
                    param.Add("@SearchValue", model.SearchValue);
                    // 是否显示0库存
                    param.Add("@isShowZero", "0");
                    // 是否显示服务
                    param.Add("@isShowService", "");
                    // 是否多属性
                    param.Add("@isCombination", "0");
                    // 是否成交出库类型
                    param.Add("@DealBid", "0");
                    // 收支类型
                    param.Add("@InOrOut", "0");
                    // 状态类型 0，全部
                    param.Add("@IsStop", model.HasStop);
                    // 报表类型
                    param.Add("@IsReport", "0");
                    // 页号
                    param.Add("@intPageNo", model.Page);
                    // 页大小
                    param.Add("@intPageSize", model.PageSize);
                    // Page number and page size go to the procedure itself, and no further paging
                    // is applied to the returned table here.
                    DataTable dt = db.QueryDataTable("Wlt_Web_GetPTypeSelectorList", param, null, null, CommandType.StoredProcedure);
                    if (dt.Rows.Count > 0)
                    {
                        // Skipped for an empty table, so the pre-built empty list is kept.
                        bodyList = BasicInvoker.DataTableConverterList<GetPTypeSelectorListResModel>(dt);
                    }
                }

                return new ExecuteResult(ApiCode.Success, "", bodyList);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, tagged with the GetPTypeList name; the
                // client sees a generic failure text.
                LoggerExtension.Error(Logger, "wlt接口：GetPTypeList ,错误内容:" + ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Returns a dictionary with BodyList and, when the totals row exists, SumQty and SumTotal.
        /// The request JSON is parsed before any try block, so a malformed Param throws out of this
        /// method instead of producing the error result.
        /// </summary>
        public ExecuteResult WxGetStockReport()
        {
            var retDic = new Dictionary<string, object>();
            // 获取请求参数
            GetStockReportModel model = JsonConvert.DeserializeObject<GetStockReportModel>(Param.ToString());
            var param = new SqlDbParameters();
            // 登陆人
            param.Add("@OperatorId", model.UserID);
            // 类别Id
            param.Add("@STypeID", model.STypeID);
            // 仓库Id
            param.Add("@KTypeID", model.KTypeID);
            // 商品Id
            param.Add("@PTypeID", model.PTypeID);
            // 报表类型
            param.Add("@ReportType", model.ReportType);
            // 搜索类型
            param.Add("@SearchType", model.SearchType);
            // 搜索类型值
            param.Add("@SearchValue", model.SearchValue);
            // 排序字段
            param.Add("@SortParam", model.SortParam);
            // 排序类型
            param.Add("@SortType", model.SortType);
            // 分页-当前页数
            param.Add("@PageNo", model.Page);
            // 分页-显示条数
            param.Add("@PageSize", model.PageSize);
            // 是否显示0库存
            param.Add("@HasZero", model.HasZero);
            var sqlStr = new StringBuilder();
            // A non-empty search string forces the line report, whatever ReportType the client
            // sent. Because @ReportType was already added above with the client's string, the
            // procedure still receives the original value; only the choice of procedure changes.
            if (!string.IsNullOrEmpty(model.SearchValue))
            {
                model.ReportType = "LinearReport";
            }
            // A warehouse ID together with a product ID also forces the line report, so such a
            // request always runs Wlt_Web_GetStockLineReport.
            if (!string.IsNullOrEmpty(model.KTypeID) && !string.IsNullOrEmpty(model.PTypeID))
            {
                model.ReportType = "LinearReport";
            }
            if (model.ReportType == "LinearReport")
            {
                // The batch declares the two total variables, passes them as OUTPUT to the
                // procedure and then SELECTs them, so the totals return as an extra result set
                // after the procedure's rows instead of as output parameters. @PriceType is fixed
                // to 0.
                sqlStr.AppendFormat(@"DECLARE @sum_qty NUMERIC(28,8)
                                                SET @sum_qty=0;
                                                DECLARE @sum_total NUMERIC(28,8)
                                                SET @sum_total=0;
                                                EXEC dbo.Wlt_Web_GetStockLineReport @OperatorId = @OperatorId, -- varchar(100)
                                                    @STypeID = @STypeID, -- varchar(max)
                                                    @KTypeID = @KTypeID, -- varchar(max)
                                                    @PTypeID = @PTypeID, -- varchar(max)
                                                    @ReportType = @ReportType, -- varchar(50)
                                                    @SearchType = @SearchType, -- varchar(50)
                                                    @SearchValue = @SearchValue, -- varchar(200)
                                                    @SortParam = @SortParam, -- varchar(20)
                                                    @SortType = @SortType, -- int
                                                    @HasZero = @HasZero, -- int
                                                    @PriceType = 0, -- int
                                                    @PageNo  =@PageNo,-- int 分页页码
													@PageSize  =@PageSize,	-- int  页大小
                                                    @sum_qty = @sum_qty OUTPUT, -- numeric
                                                    @sum_total = @sum_total OUTPUT -- numeric
                                                SELECT @sum_qty,@sum_total ");
            }
            else
            {
                // Same batch shape as the line branch but calling Wlt_Web_GetStockReport; the
                // trailing totals SELECT is identical, so the result-set indexes read below hold
                // for both branches.
                sqlStr.AppendFormat(@"DECLARE @sum_qty NUMERIC(28,8)
                                                SET @sum_qty=0;
                                                DECLARE @sum_total NUMERIC(28,8)
                                                SET @sum_total=0;
                                                EXEC dbo.Wlt_Web_GetStockReport @OperatorId = @OperatorId, -- varchar(100)
                                                    @STypeID = @STypeID, -- varchar(max)
                                                    @KTypeID = @KTypeID, -- varchar(max)
                                                    @PTypeID = @PTypeID, -- varchar(max)
                                                    @ReportType = @ReportType, -- varchar(50)
                                                    @SearchType = @SearchType, -- varchar(50)
                                                    @SearchValue = @SearchValue, -- varchar(200)
                                                    @SortParam = @SortParam, -- varchar(20)
                                                    @SortType = @SortType, -- int
                                                    @HasZero = @HasZero, -- int
                                                    @PriceType = 0, -- int
                                                    @PageNo  =@PageNo,-- int 分页页码
													@PageSize  =@PageSize,	-- int  页大小
                                                    @sum_qty = @sum_qty OUTPUT, -- numeric
                                                    @sum_total = @sum_total OUTPUT -- numeric
                                                SELECT @sum_qty,@sum_total ");
            }
            using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
            {
                try
                {
                    // Run as CommandType.Text because the string is a whole batch with
                    // declarations, not a procedure name.
                    var dtarr = db.ExecuteProcedureEx(sqlStr.ToString(), param, null, null, CommandType.Text);
                    // Index 1 is taken as the trailing SELECT of @sum_qty and @sum_total, which
                    // holds only while the procedure yields exactly one result set at index 0;
                    // column 0 is quantity, column 1 the amount.
                    var dt = dtarr[1];
                    // With no totals row, SumQty and SumTotal are simply absent from the
                    // dictionary, while BodyList is still added from result set 0.
                    if (dt.Rows.Count > 0)
                    {
                        // 数量汇总
                        retDic.Add("SumQty", dt.Rows[0][0]);
                        // 销售额汇总
                        retDic.Add("SumTotal", dt.Rows[0][1]);
                    }
                    // 返回
                    retDic.Add("BodyList", BasicInvoker.DataTableConverterList<GetStockReportReturnModel>(dtarr[0]));

                    return new ExecuteResult(ApiCode.Success, "查询成功！", retDic);
                }
                catch (Exception e)
                {
                    // Only the message is logged; the stack trace is dropped.
                    LoggerExtension.Error(Logger, e.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }

        /// <summary>
        /// Returns a GetPTypeAreaDataResModel whose totals and BodyList stay unset when the
        /// procedure yields no rows. Unlike the product list, the procedure receives no page
        /// arguments, so the requested page is cut out of the full table in memory.
        /// </summary>
        public ExecuteResult WxGetStockAreaReport()
        {
            var returnDic = new GetPTypeAreaDataResModel();
            // 获取请求参数
            GetPTypeAreaDataModel model = JsonConvert.DeserializeObject<GetPTypeAreaDataModel>(Param.ToString());
            using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(model.ZTDBName)))
            {
                try
                {
                    var param = new SqlDbParameters();
                    param.Add("@OperatorID", model.UserID);
                    // @ntype is fixed to 3 for this report.
                    param.Add("@ntype", 3);
                    param.Add("@STypeID", model.STypeID);
                    param.Add("@KTypeID", model.KTypeID);
                    param.Add("@PTypeID", model.PTypeID);
                    param.Add("@SortParam", model.SortParam);
                    param.Add("@SortType", model.SortType);
                    // The three totals are output parameters declared as strings with placeholder
                    // values, read back from param only after the call has run.
                    param.Add("@sum_qty", "0", DbType.String, ParameterDirection.Output);
                    param.Add("@sum_auxunit_qty", "", DbType.String, ParameterDirection.Output);
                    param.Add("@sum_total", "0", DbType.String, ParameterDirection.Output);
                    DataTable dt = db.QueryDataTable("Wlt_Web_GetPTypeAreaData", param, null, null, CommandType.StoredProcedure);
                    // 返回体
                    if (dt.Rows.Count > 0)
                    {
                        // Totals are read only when rows came back; calling ToString on a string
                        // returns the same text.
                        returnDic.SumQty = param.Get<string>("@sum_qty").ToString();
                        returnDic.SumAuxUnitQty = param.Get<string>("@sum_auxunit_qty").ToString();
                        returnDic.SumTotal = param.Get<string>("@sum_total").ToString();
                        // 手动分页
                        if (int.Parse(model.Page) != 0)
                        {
                            // Page 0 means no paging, so every row is returned. Otherwise Page is
                            // 1-based and converted to a 0-based index: Page 2 with PageSize 20
                            // passes index 1 to GetPageTable. A non-numeric Page throws inside the
                            // try and yields the error result.
                            lock (areaReportPageLock)
                            {
                                // NewPageSize is accessed through the BasicInvoker type, so it is
                                // static and shared across concurrent requests; setting it and
                                // paging under areaReportPageLock stops another call of this
                                // method from replacing the size in between.
                                BasicInvoker.NewPageSize = int.Parse(model.PageSize);
                                dt = GetPageTable(dt, int.Parse(model.Page) - 1);
                            }
                        }
                        // Maps the paged (or full) table onto PTypeAreaData rows.
                        returnDic.BodyList = BasicInvoker.DataTableConverterList<PTypeAreaData>(dt);
                    }
                    return new ExecuteResult(ApiCode.Success, "", returnDic);
                }
                catch (Exception e)
                {
                    // Only the message is logged before the generic failure result is returned.
                    LoggerExtension.Error(Logger, e.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
    }
}
