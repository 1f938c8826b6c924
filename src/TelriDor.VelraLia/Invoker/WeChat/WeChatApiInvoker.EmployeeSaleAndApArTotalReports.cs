/*
 * Serves three report queries: salesperson sales, sales detail, and customer/supplier
 * receivable-payable totals. Each method deserializes the request JSON held in Param and opens a
 * database context on the connection string for args.ZTDBName. It then runs a text SQL batch that
 * executes one stored procedure and reads the first two result tables. The second table's first
 * row supplies the totals, and the first table, cut to the requested page by GetPageTable,
 * supplies BodyList. Paging reads args.Page and args.PageSize as integer strings and sets the
 * NewPageSize member just before each GetPageTable call.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace TelriDor.VelraLia.Invoker.WeChat
{
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Returns the salesperson sales report as a dictionary of totals plus BodyList, or an
        /// error result if anything inside the try block throws.
        /// </summary>
        public ExecuteResult WxGetEmployeeSaleReport()
        {
            StringBuilder SqlSb = new StringBuilder();
            Dictionary<string, object> ReturnModel = new Dictionary<string, object>();
            IList<GetETypeSaleReportBackModel> BodyList = new List<GetETypeSaleReportBackModel>();
            // Deserialization runs before the try block, so malformed JSON in Param throws out of
            // this method rather than producing an ApiCode.Error result.
            GetETypeSaleReportModel args = JsonConvert.DeserializeObject<GetETypeSaleReportModel>(Param.ToString());
            // Property names match the @-names the SQL batch below refers to, such as @BeginDate,
            // @BIDs and @PIDs. PIDs falls back to "00000" when ETypeID is empty; for example,
            // ETypeID "" gives "00000" and ETypeID "0001" passes through unchanged.
            object query = new
            {
                LoginID = args.UserID,
                BeginDate = args.BeginDate,
                EndDate = args.EndDate,
                STypeID = args.STypeID,
                BTypeID = args.BTypeID,
                ETypeClassTag = args.ETypeClassTag,
                KTypeID = args.KTypeID,
                DTypeID = args.DTypeID,
                ETypeID = args.ETypeID,
                PTypeID = args.PTypeID,
                ReportType = args.ReportType,
                SearchType = args.SearchType,
                SearchValue = args.SearchValue,
                SortParam = args.SortParam,
                SortType = args.SortType,
                HasZero = args.HasZero,
                Page = args.Page,
                BIDs = GetTypeID(args.ZTDBName, "Bas_BType", args.BTypeID),
                DIDs = GetTypeID(args.ZTDBName, "Bas_Department", args.DTypeID),
                EIDs = GetTypeID(args.ZTDBName, "Bas_Employee", args.ETypeID),
                KIDs = GetTypeID(args.ZTDBName, "Bas_Stock", args.KTypeID),
                SIDs = GetTypeID(args.ZTDBName, "Bas_PType", args.PTypeID),
                ParID = "2",      //往来函数类别           2:客户/供应商往来  ,9：商品按全部
                PIDs = (args.ETypeID.Length == 0) ? "00000" : args.ETypeID
            };
            // Everything from opening the context to building the result is guarded, so failures
            // from SQL execution or the int.Parse calls on Page and PageSize are logged and
            // answered with the generic query-failed message.
            try
            {
                // The context is disposed at the end of the using block, after the result tables
                // have been converted to the return dictionary.
                using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(TelriDor.DbConnection.ConnectionUtils.GetConnectionString(args.ZTDBName)))
                {
                    // The comparison is exact and case-sensitive: only "StatisticsReport" runs
                    // Wlt_Web_GetSaleReport, and any other value, including null, runs
                    // Wlt_Web_GetSaleLineReport with the same argument list. The batch hands the
                    // procedure fixed page values (page 1, size 10) and an output row-count
                    // variable; the caller's page is cut from the returned table afterwards in C#.
                    if (args.ReportType == "StatisticsReport")
                    {
                        //业务员销售统计报表
                        SqlSb.AppendFormat(@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleReport @inputType=N'E',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ");
                    }
                    else
                    {
                        //业务员销售统计报表
                        SqlSb.AppendFormat(@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleLineReport @inputType=N'E',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ");
                    }
                    // The code reads Data[0] as the report rows and Data[1] as the totals, so the
                    // procedure must return at least two result tables; otherwise the indexing
                    // throws and is caught below.
                    var Data = db.ExecuteProcedureEx(SqlSb.ToString(), query, null, null, CommandType.Text);
                    // When there are no report rows, BodyList stays the empty list created at the
                    // top.
                    if (Data[0].Rows.Count > 0) //如果经手人报表不为空
                    {
                        // NewPageSize is a class member rather than an argument, so it is assigned
                        // from the request immediately before GetPageTable runs. Page is one-based
                        // in the request and converted to a zero-based index; for example, Page
                        // "3" becomes index 2.
                        NewPageSize = int.Parse(args.PageSize);
                        Data[0] = GetPageTable(Data[0], int.Parse(args.Page) - 1);
                        BodyList = DataTableConverterList<GetETypeSaleReportBackModel>(Data[0]);
                    }
                    // BodyList is added only together with the totals, so if the totals table has
                    // no rows the returned dictionary has no keys at all, even when report rows
                    // were found. The totals are stored as strings through ToString.
                    if (Data[1].Rows.Count > 0) //往来统计合计
                    {
                        ReturnModel.Add("SumQty", Data[1].Rows[0]["SumQty"].ToString());
                        ReturnModel.Add("SumTotal", Data[1].Rows[0]["SumTotal"].ToString());
                        ReturnModel.Add("SumMlTotal", Data[1].Rows[0]["SumMlTotal"].ToString());
                        ReturnModel.Add("SumMlRate", Data[1].Rows[0]["SumMlRate"].ToString());
                        ReturnModel.Add("BodyList", BodyList);
                    }
                }
                // Success is returned with whatever ReturnModel holds, which may be empty.
                return new ExecuteResult(ApiCode.Success, "查询成功！", ReturnModel);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller receives a fixed message
                // without details.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Returns the sales detail report in the same totals-plus-BodyList shape as the
        /// salesperson report, using Wlt_Web_GetSaleDetailReport.
        /// </summary>
        public ExecuteResult WxGetSaleDetailReport()
        {
            StringBuilder SqlSb = new StringBuilder();
            Dictionary<string, object> ReturnModel = new Dictionary<string, object>();
            IList<GetSaleDetailReportBackModel> BodyList = new List<GetSaleDetailReportBackModel>();
            // As in the salesperson report, a deserialization failure here happens before the try
            // block and is not converted to an error result.
            GetSaleDetailReportModel args = JsonConvert.DeserializeObject<GetSaleDetailReportModel>(Param.ToString());
            // SIDs and PIDs are built from the same GetTypeID call on Bas_PType with PTypeID, so
            // both carry the same value into @sid and @pid.
            object query = new
            {
                LoginID = args.UserID,
                BeginDate = args.BeginDate,
                EndDate = args.EndDate,
                STypeID = args.STypeID,
                BTypeID = args.BTypeID,
                KTypeID = args.KTypeID,
                DTypeID = args.DTypeID,
                ETypeID = args.ETypeID,
                PTypeID = args.PTypeID,
                Page = args.Page,
                BIDs = GetTypeID(args.ZTDBName, "Bas_BType", args.BTypeID),
                DIDs = GetTypeID(args.ZTDBName, "Bas_Department", args.DTypeID),
                EIDs = GetTypeID(args.ZTDBName, "Bas_Employee", args.ETypeID),
                KIDs = GetTypeID(args.ZTDBName, "Bas_Stock", args.KTypeID),
                SIDs = GetTypeID(args.ZTDBName, "Bas_PType", args.PTypeID),
                ParID = "2",      //往来函数类别           2:客户/供应商往来  ,9：商品按全部
                PIDs = GetTypeID(args.ZTDBName, "Bas_PType", args.PTypeID),
            };
            try
            {
                // The batch passes a fixed N'00000' for @parid and N'P' for @inputType, and binds
                // @pid to PIDs. Page number and size are fixed at 1 and 10 here as well, with the
                // requested page cut afterwards.
                using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(args.ZTDBName)))
                {
                    //销售明细表
                    SqlSb.AppendFormat(@"   declare @p26 int
                                                    set @p26=3
                                                    exec Wlt_Web_GetSaleDetailReport @chvOperatorID=@LoginID,@startdate=@BeginDate,@enddate=@EndDate,
                                                    @parid=N'00000',@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@inputType=N'P',
                                                    @makercode=NULL,@makername=NULL,@chkred=0,@billtype=N'11,45,305,160,215',@did=@DIDs,
                                                    @sid=@SIDs,@explain=N'',@comment=N'',@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',
                                                    @OrderBy=N'',@intPageNo=1,@intPageSize=10,@intRowCount=@p26 output
                                            ");
                    // Data[0] holds the detail rows and Data[1] the totals, mirroring the
                    // salesperson report.
                    var Data = db.ExecuteProcedureEx(SqlSb.ToString(), query, null, null, CommandType.Text);
                    if (Data[0].Rows.Count > 0)
                    {
                        // The request's one-based Page becomes a zero-based index for
                        // GetPageTable; Page "1" gives index 0.
                        NewPageSize = int.Parse(args.PageSize);
                        Data[0] = GetPageTable(Data[0], int.Parse(args.Page) - 1);
                        BodyList = DataTableConverterList<GetSaleDetailReportBackModel>(Data[0]);
                    }
                    // As above, BodyList is returned only when a totals row exists.
                    if (Data[1].Rows.Count > 0) //往来统计合计
                    {
                        ReturnModel.Add("SumQty", Data[1].Rows[0]["SumQty"].ToString());
                        ReturnModel.Add("SumTotal", Data[1].Rows[0]["SumTotal"].ToString());
                        ReturnModel.Add("SumMlTotal", Data[1].Rows[0]["SumMlTotal"].ToString());
                        ReturnModel.Add("SumMlRate", Data[1].Rows[0]["SumMlRate"].ToString());
                        ReturnModel.Add("BodyList", BodyList);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", ReturnModel);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        //客户/供应商往来报表
        public ExecuteResult WxGetBTypeAPTotalReport()
        {
            // Returns customer/supplier receivable-payable totals. Unlike the two methods above,
            // it binds an explicit SqlDbParameters list, fills in zero totals when the totals
            // table is empty, and returns the unpaged table when Page is 0.
            StringBuilder SqlSb = new StringBuilder();
            Dictionary<string, object> ReturnModel = new Dictionary<string, object>();
            GetBTypeApArReportModel args = JsonConvert.DeserializeObject<GetBTypeApArReportModel>(Param.ToString());
            // The context is created outside the try block, so a failure to resolve the factory or
            // open the context propagates to the caller instead of becoming an error result.
            using (var db = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(args.ZTDBName)))
            {
                try
                {
                    // These parameter names must match the @-names the EXEC statement binds; @CID
                    // and @QueryInvoice are fixed in the SQL text and have no entry here.
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@OperatorId", args.UserID);
                    parameters.Add("@STypeID", args.STypeID);
                    parameters.Add("@BTypeID", args.BTypeID);
                    parameters.Add("@BTypeClassTag", args.BTypeClassTag);
                    parameters.Add("@BeginDate", args.BeginDate);
                    parameters.Add("@EndDate", args.EndDate);
                    parameters.Add("@ReportType", args.ReportType);
                    parameters.Add("@SearchType", args.SearchType);
                    parameters.Add("@SearchValue", args.SearchValue);
                    parameters.Add("@SortParam", args.SortParam);
                    parameters.Add("@SortType", args.SortType);
                    parameters.Add("@HasZero", args.HasZero);
                    // The two branches differ only in the procedure name: "StatisticsReport"
                    // selects Wlt_Web_GetBTypeApArReport, and any other value selects
                    // Wlt_Web_GetBTypeApArLineReport. Result handling is the same in both.
                    if (args.ReportType == "StatisticsReport")
                    {
                        //客户/供应商往来统计报表
                        SqlSb.AppendFormat(@"EXEC [dbo].[Wlt_Web_GetBTypeApArReport] @OperatorId = @OperatorId, -- int
                                                        @CID = 0, -- int
                                                        @STypeID = @STypeID, -- varchar(max)
                                                        @BTypeID = @BTypeID, -- varchar(max)
                                                        @BTypeClassTag=@BTypeClassTag,
                                                        @BeginDate = @BeginDate, -- varchar(30)
                                                        @EndDate = @EndDate, -- varchar(30)
                                                        @ReportType = @ReportType, -- varchar(30)
                                                        @SearchType = @SearchType, -- varchar(30)
                                                        @SearchValue = @SearchValue, -- varchar(300)
                                                        @SortParam = @SortParam, -- varchar(100)
                                                        @SortType = @SortType, -- int
                                                        @HasZero = @HasZero, -- int
                                                        @QueryInvoice = NULL -- bit ");

                        // Data[1] is read as the totals table and Data[0] as the rows, so the
                        // procedure must return at least two tables.
                        var Data = db.ExecuteProcedureEx(SqlSb.ToString(), parameters, null, null, CommandType.Text);
                        // Totals are stored as the raw cell values here, while the empty case
                        // below stores the string "0". Callers can therefore see either a database
                        // value or a string for the same key.
                        DataTable Sumtable = Data[1];
                        if (Sumtable.Rows.Count > 0)
                        {
                            ReturnModel.Add("SumYRTotal", Sumtable.Rows[0]["SumYRTotal"]);
                            ReturnModel.Add("SumYPTotal", Sumtable.Rows[0]["SumYPTotal"]);
                            ReturnModel.Add("SumARTotal", Sumtable.Rows[0]["SumARTotal"]);
                            ReturnModel.Add("SumAPTotal", Sumtable.Rows[0]["SumAPTotal"]);
                            ReturnModel.Add("SumTotal", Sumtable.Rows[0]["SumTotal"]);
                        }
                        else
                        {
                            // With no totals row, all five totals keys are still present with the
                            // string "0", so the response shape stays the same.
                            ReturnModel.Add("SumYRTotal", "0");
                            ReturnModel.Add("SumYPTotal", "0");
                            ReturnModel.Add("SumARTotal", "0");
                            ReturnModel.Add("SumAPTotal", "0");
                            ReturnModel.Add("SumTotal", "0");
                        }
                        // Page "0" returns every row of Data[0] without paging and leaves
                        // NewPageSize untouched. Any other value is treated as one-based; for
                        // example, Page "2" with PageSize "20" requests index 1 from GetPageTable.
                        if (int.Parse(args.Page) == 0)
                        {
                            ReturnModel.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(Data[0]));
                        }
                        else
                        {
                            // NewPageSize is set only on this paged path and immediately before
                            // GetPageTable uses the class's paging state.
                            NewPageSize = int.Parse(args.PageSize);
                            var PageTable = GetPageTable(Data[0], int.Parse(args.Page) - 1);
                            ReturnModel.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(PageTable));
                        }
                    }
                    else
                    {
                        //客户/供应商往来统计报表
                        SqlSb.AppendFormat(@"EXEC [dbo].[Wlt_Web_GetBTypeApArLineReport] @OperatorId = @OperatorId, -- int
                                                        @CID = 0, -- int
                                                        @STypeID = @STypeID, -- varchar(max)
                                                        @BTypeID = @BTypeID, -- varchar(max)
                                                        @BTypeClassTag=@BTypeClassTag,
                                                        @BeginDate = @BeginDate, -- varchar(30)
                                                        @EndDate = @EndDate, -- varchar(30)
                                                        @ReportType = @ReportType, -- varchar(30)
                                                        @SearchType = @SearchType, -- varchar(30)
                                                        @SearchValue = @SearchValue, -- varchar(300)
                                                        @SortParam = @SortParam, -- varchar(100)
                                                        @SortType = @SortType, -- int
                                                        @HasZero = @HasZero, -- int
                                                        @QueryInvoice = NULL -- bit ");
                        // Same two-table contract as the statistics branch: rows in Data[0],
                        // totals in Data[1].
                        var Data = db.ExecuteProcedureEx(SqlSb.ToString(), parameters, null, null, CommandType.Text);
                        DataTable Sumtable = Data[1];
                        if (Sumtable.Rows.Count > 0)
                        {
                            ReturnModel.Add("SumYRTotal", Sumtable.Rows[0]["SumYRTotal"]);
                            ReturnModel.Add("SumYPTotal", Sumtable.Rows[0]["SumYPTotal"]);
                            ReturnModel.Add("SumARTotal", Sumtable.Rows[0]["SumARTotal"]);
                            ReturnModel.Add("SumAPTotal", Sumtable.Rows[0]["SumAPTotal"]);
                            ReturnModel.Add("SumTotal", Sumtable.Rows[0]["SumTotal"]);
                        }
                        else
                        {
                            ReturnModel.Add("SumYRTotal", "0");
                            ReturnModel.Add("SumYPTotal", "0");
                            ReturnModel.Add("SumARTotal", "0");
                            ReturnModel.Add("SumAPTotal", "0");
                            ReturnModel.Add("SumTotal", "0");
                        }
                        if (int.Parse(args.Page) == 0)
                        {
                            ReturnModel.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(Data[0]));
                        }
                        else
                        {
                            NewPageSize = int.Parse(args.PageSize);
                            var PageTable = GetPageTable(Data[0], int.Parse(args.Page) - 1);
                            ReturnModel.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(PageTable));
                        }
                    }
                    // Reached from either branch; ReturnModel always carries the five totals and
                    // BodyList at this point.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", ReturnModel);
                }
                catch (Exception ex)
                {
                    // Errors from SQL execution or from int.Parse on Page and PageSize are logged
                    // by message only and returned as the generic failure result.
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
    }
}
