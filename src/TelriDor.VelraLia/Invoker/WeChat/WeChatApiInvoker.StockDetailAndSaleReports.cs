/*
 * Serves four more WeChat report queries: a stock movement detail with an opening quantity, and
 * sale reports keyed on product (PType) or on BType. Each method parses the JSON in Param into a
 * request model, builds parameters, opens a context on the account database named by ZTDBName and
 * runs SQL text that EXECs a stored procedure. Rows are mapped to return DTOs with
 * DataTableConverterList and paged in memory by GetPageTable after the inherited NewPageSize is
 * assigned. Errors raised inside the try blocks are logged by message and answered with a fixed
 * ApiCode.Error result.
 */
using AutoMapper;
using Galbenia;
using Galbenia.Logging;
using Galbenia.Web;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
namespace TelriDor.VelraLia.Invoker.WeChat
{
    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        /// <summary>
        /// Returns BeforeQty, the single value from the first procedure, and BodyList from the
        /// second; both EXECs share dbParam and the same open context.
        /// </summary>
        public ExecuteResult WxGetStockDetailReport()
        {
            Dictionary<string, object> StockDetail = new Dictionary<string, object>();
            ///获取调用参数
            GetStockDetailReportModel dynObject = JsonConvert.DeserializeObject<GetStockDetailReportModel>(Param.ToString());

            // Reused for both SQL texts and cleared between them.
            StringBuilder str = new StringBuilder();
            SqlDbParameters dbParam = new SqlDbParameters();
            dbParam.Add("@OperatorId", dynObject.UserID);
            dbParam.Add("@STypeID", dynObject.STypeID);
            dbParam.Add("@KTypeID", dynObject.KTypeID);
            dbParam.Add("@ETypeID", dynObject.ETypeID);
            dbParam.Add("@PTypeID", dynObject.PTypeID);
            dbParam.Add("@BeginDate", dynObject.BeginDate);
            // EndDate is bound once here, but only the second EXEC references it.
            dbParam.Add("@EndDate", dynObject.EndDate);

            using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(dynObject.ZTDBName)))
            {
                try
                {
                    // The first EXEC takes BeginDate only; just row 0, column 0 of its table is
                    // read, as BeforeQty.
                    str.AppendFormat(@" EXEC dbo.Wlt_Web_GetPreDateQtyOrTotal @OperatorId = @OperatorId, -- varchar(100)
                                                    @STypeID = @STypeID, -- varchar(8000)
                                                    @KTypeID = @KTypeID, -- varchar(8000)
                                                    @ETypeID = @ETypeID, -- varchar(8000)
                                                    @PTypeID = @PTypeID, -- varchar(50)
                                                    @BeginDate = @BeginDate -- varchar(25) ");
                    var PreDataTable = context.QueryDataTable(str.ToString(), dbParam);
                    // No row gives a BeforeQty of 0 rather than a missing key.
                    if (PreDataTable.Rows.Count > 0)
                        StockDetail.Add("BeforeQty", PreDataTable.Rows[0][0]);
                    else
                        StockDetail.Add("BeforeQty", 0);

                    // Without Clear the second EXEC would be appended to the first and both
                    // procedures would run again as one batch.
                    str.Clear();
                    str.AppendFormat(@"EXEC dbo.Wlt_Web_GetStockDetailReport @OperatorId = @OperatorId, -- varchar(100)
                                            @STypeID = @STypeID, -- varchar(8000)
                                            @KTypeID = @KTypeID, -- varchar(8000)
                                            @ETypeID = @ETypeID, -- varchar(8000)
                                            @PTypeID = @PTypeID, -- varchar(50)
                                            @BeginDate = @BeginDate, -- varchar(25)
                                            @EndDate = @EndDate -- varchar(25) ");
                    // Detail rows for the whole range between BeginDate and EndDate.
                    var dataTable = context.QueryDataTable(str.ToString(), dbParam);
                    // Page 0 returns every row. A non-zero Page is 1-based: Page 3 with PageSize
                    // 15 becomes index 2 for GetPageTable. A non-numeric Page or PageSize throws
                    // inside the try and yields the error result.
                    if (int.Parse(dynObject.Page) == 0)
                    {
                        StockDetail.Add("BodyList", DataTableConverterList<GetStockDetailReportReturnModel>(dataTable));
                    }
                    else
                    {
                        // NewPageSize is assigned right before GetPageTable, the same order
                        // WxGetStockAreaReport uses.
                        NewPageSize = int.Parse(dynObject.PageSize);
                        var newDt = GetPageTable(dataTable, int.Parse(dynObject.Page) - 1);
                        StockDetail.Add("BodyList", DataTableConverterList<GetStockDetailReportReturnModel>(newDt));
                    }
                    return new ExecuteResult(ApiCode.Success, "查询成功！", StockDetail);
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the caller receives the generic failure text.
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }



            }





        }

        /// <summary>
        /// Sale report keyed on product. It first looks up the product row to decide whether
        /// PTypeID is passed as the parent ID or as the product ID. It then runs the statistics or
        /// the line procedure and returns totals plus one page of rows.
        /// </summary>
        public ExecuteResult WxGetPTypeSaleReport()
        {
            Dictionary<string, object> Result = new Dictionary<string, object>();
            IList<GetPTypeSaleReportBackModel> Body = new List<GetPTypeSaleReportBackModel>();

            ///获取调用参数
            GetPTypeSaleReportModel dynObject = JsonConvert.DeserializeObject<GetPTypeSaleReportModel>(Param.ToString());

            StringBuilder str = new StringBuilder();
            // Defaults that stay in force when no Bas_PType row matches PTypeID: no product filter
            // and the root parent ID "00000".
            string PID = "";
            string ParID = "00000";


            // Matched on typeId; sonnum, ParId and PID are selected, but only sonnum decides the
            // branch below.
            str.Append(@"SELECT sonnum,ParId,PID FROM dbo.Bas_PType WHERE typeId=@PTypeID");
            using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(dynObject.ZTDBName)))
            {

                // This lookup runs outside the try block, so a failure here is not turned into the
                // error result.
                var PTypeDataTable = context.QueryDataTable(str.ToString(), new { PTypeID = dynObject.PTypeID });
                if (PTypeDataTable.Rows.Count > 0)
                {
                    // A row whose sonnum is not "0", requested with PTypeClassTag "0", is queried
                    // as a parent: ParID becomes the ID itself and PID stays empty.
                    if (PTypeDataTable.Rows[0]["sonnum"].ToString() != "0" && dynObject.PTypeClassTag == "0")
                    {
                        PID = "";
                        ParID = dynObject.PTypeID.Length == 0 ? "00000" : dynObject.PTypeID;
                    }
                    else
                    {
                        // Otherwise the ID filters a single product, and its parent is the ID
                        // minus its last five characters; e.g. "0000100003" gives ParID "00001".
                        // An empty ID falls back to "00000".
                        PID = dynObject.PTypeID;
                        ParID = dynObject.PTypeID.Length == 0 ? "00000" : dynObject.PTypeID.Substring(0, dynObject.PTypeID.Length - 5);
                    }
                }
            }


            // Property names bind to the @names in the SQL text below, e.g. PIDs to @pid and
            // LoginID to @chvOperatorID. Each of the five class tags built by GetTypeID is one
            // more lookup against the same ZTDBName.
            var dbParam = new
            {
                LoginID = dynObject.UserID,
                BeginDate = dynObject.BeginDate,
                EndDate = dynObject.EndDate,
                SIDs = dynObject.STypeID,
                BIDs = dynObject.BTypeID,
                PTypeClassTag = dynObject.PTypeClassTag,
                KIDs = dynObject.KTypeID,
                DIDs = dynObject.DTypeID,
                EIDs = dynObject.ETypeID,
                ParID = ParID,
                PIDs = PID,
                ReportType = dynObject.ReportType,
                SearchType = dynObject.SearchType,
                SearchValue = dynObject.SearchValue,
                SortParam = dynObject.SortParam,
                SortType = dynObject.SortType,
                HasZero = dynObject.HasZero,
                Page=dynObject.Page,
                BTypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_BType", dynObject.BTypeID),
                DTypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_Department", dynObject.DTypeID),
                ETypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_Employee", dynObject.ETypeID),
                KTypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_Stock", dynObject.KTypeID),
                PTypeClassTag1 = GetTypeID(dynObject.ZTDBName, "Bas_PType", PID),
                NoShift = "2",
                BTypeID = ParID
            };




            try
            {
                // Clears the lookup query so that the StringBuilder holds only the report batch.
                str.Clear();
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(dynObject.ZTDBName)))
                {
                    // "StatisticsReport" selects Wlt_Web_GetSaleReport; any other value, including
                    // empty, selects Wlt_Web_GetSaleLineReport. Both pass @inputType N'P' and
                    // otherwise identical arguments.
                    if (dynObject.ReportType == "StatisticsReport")
                    {
                        // @intPageNo and @intPageSize are fixed at 1 and 10 in the text; the
                        // client's Page and PageSize are applied afterwards by GetPageTable. @p25
                        // only receives the row-count output and is never read back.
                        str.AppendFormat(@"   declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleReport @inputType=N'P',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ");
                    }
                    else
                    {
                        str.AppendFormat(@"   declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleLineReport @inputType=N'P',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ");
                    }

                    // Result set 0 holds the report rows and result set 1 a totals row with the
                    // named columns read below.
                    var dataTables = context.ExecuteProcedureEx(str.ToString(), dbParam);

                    // Paging runs only when rows exist; Page is 1-based, so Page 1 with PageSize
                    // 10 takes index 0. Page is not checked for 0 here, unlike the detail report.
                    if (dataTables[0].Rows.Count > 0)
                    {
                        NewPageSize = int.Parse(dynObject.PageSize);
                        dataTables[0] =GetPageTable(dataTables[0], int.Parse(dynObject.Page) - 1);
                        Body = DataTableConverterList<GetPTypeSaleReportBackModel>(dataTables[0]);
                    }
                    // BodyList is added only together with the totals, so a missing totals row
                    // leaves BodyList out even when rows were paged into Body.
                    if (dataTables[1].Rows.Count > 0)
                    {
                        Result.Add("SumQty", dataTables[1].Rows[0]["SumQty"].ToString());
                        Result.Add("SumTotal", dataTables[1].Rows[0]["SumTotal"].ToString());
                        Result.Add("SumMlTotal", dataTables[1].Rows[0]["SumMlTotal"].ToString());
                        Result.Add("SumMlRate", dataTables[1].Rows[0]["SumMlRate"].ToString());
                        Result.Add("BodyList", Body);
                    }
                }
                // Returns Success even when both tables are empty, with an empty dictionary.
                return new ExecuteResult(ApiCode.Success, "查询成功！", Result);
            }
            catch(Exception ex)
            {
                // Only the message is logged; the caller receives the generic failure text.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }

        }

        public ExecuteResult WxGetBTypeSaleReport()
        {
            StringBuilder str = new StringBuilder();
            Dictionary<string, object> Result = new Dictionary<string, object>();
            IList<GetBTypeSaleReportBackModel> Body = new List<GetBTypeSaleReportBackModel>();
            ///获取调用参数
            GetBTypeSaleReportModel dynObject = JsonConvert.DeserializeObject<GetBTypeSaleReportModel>(Param.ToString());

            // BTypeClassTag is the client's value, while BTypeClassTag1 is derived by GetTypeID
            // from Bas_BType; BTypeID falls back to "00000" when the client sends an empty string.
            var dbParam = new
            {
                LoginID = dynObject.UserID,
                BeginDate = dynObject.BeginDate,
                EndDate = dynObject.EndDate,
                SIDs = dynObject.STypeID,
                BIDs = dynObject.BTypeID,
                BTypeClassTag = dynObject.BTypeClassTag,
                KIDs = dynObject.KTypeID,
                DIDs = dynObject.DTypeID,
                EIDs = dynObject.ETypeID,
                ParID = dynObject.PTypeID,
                PIDs = dynObject.PTypeID,
                ReportType = dynObject.ReportType,
                SearchType = dynObject.SearchType,
                SearchValue = dynObject.SearchValue,
                SortParam = dynObject.SortParam,
                SortType = dynObject.SortType,
                HasZero = dynObject.HasZero,
                Page=dynObject.Page,
                BTypeClassTag1 = GetTypeID(dynObject.ZTDBName, "Bas_BType", dynObject.BTypeID),
                DTypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_Department", dynObject.DTypeID),
                ETypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_Employee", dynObject.ETypeID),
                KTypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_Stock", dynObject.KTypeID),
                PTypeClassTag = GetTypeID(dynObject.ZTDBName, "Bas_PType", dynObject.PTypeID),
                NoShift = "2",
                BTypeID = dynObject.BTypeID.Length == 0 ? "00000" : dynObject.BTypeID
            };


            try
            {
                using (var context = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(dynObject.ZTDBName)))
                {

                    // "StatisticsReport" runs Wlt_Web_GetSaleReport; every other value runs
                    // Wlt_Web_GetSaleLineReport with the same arguments.
                    if (dynObject.ReportType == "StatisticsReport")
                    {
                        str.AppendFormat(@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleReport @inputType=N'B',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ");
                    }
                    else
                    {
                        str.AppendFormat(@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleLineReport @inputType=N'B',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ");
                    }
                    // As in the product report, table 0 is the rows and table 1 the single totals
                    // row.
                    var dataTables = context.ExecuteProcedureEx(str.ToString(), dbParam);
                    // Client paging is applied in memory, 1-based: Page 2 with PageSize 10 passes
                    // index 1 to GetPageTable.
                    if (dataTables[0].Rows.Count > 0)
                    {
                        NewPageSize = int.Parse(dynObject.PageSize);
                        dataTables[0] = GetPageTable(dataTables[0],int.Parse(dynObject.Page)-1);
                        Body = DataTableConverterList<GetBTypeSaleReportBackModel>(dataTables[0]);
                    }
                    // BodyList is added only when a totals row exists, so it is absent from the
                    // result without one.
                    if (dataTables[1].Rows.Count > 0)
                    {
                        Result.Add("SumQty", dataTables[1].Rows[0]["SumQty"].ToString());
                        Result.Add("SumTotal", dataTables[1].Rows[0]["SumTotal"].ToString());
                        Result.Add("SumMlTotal", dataTables[1].Rows[0]["SumMlTotal"].ToString());
                        Result.Add("SumMlRate", dataTables[1].Rows[0]["SumMlRate"].ToString());
                        Result.Add("BodyList", Body);
                    }
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", Result);
            }
            catch (Exception ex)
            {
                // Logs only the message before returning the generic failure result.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
    }
}
