/*
 * Serves a set of report queries. Invoke lower-cases MethodName and dispatches to one report
 * method. Each report method reads the JSON in Param into its input model and opens a database
 * context named by the model's ZTDBName. It then runs one or more stored procedures or EXEC
 * batches with bound parameters and packs totals and body rows into a dictionary or output model
 * wrapped in ExecuteResult. Most reports share one paging rule: a Page of "0" returns every row,
 * and any other number n asks for page n. Some reports pass n - 1 to GetPageTable, others pass
 * Page to the procedure or use Skip and Take. Failures inside a method's try block are logged by
 * message and become an Error result; work placed before the try, such as deserializing or ID
 * lookups in several methods, lets exceptions reach the caller.
 */
using Galbenia;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Dto.Input.Report;
using TelriDor.VelraLia.Dto.Output.Report;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.VelraLia.Invoker.Report
{
    /// <summary>
    /// 报表相关
    /// </summary>
    public class ReportApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 构造
        /// <summary>
        /// 报表相关
        /// </summary>
        /// <param name="serviceType"></param>
        /// <param name="methodName"></param>
        /// <param name="param"></param>
        public ReportApiInvoker(Type serviceType, string methodName, object param) :
            base(serviceType, methodName, param)
        {
        }
        #endregion

        #region 功能处理
        /// <summary>
        /// 功能调用
        /// </summary>
        /// <returns></returns>
        public ExecuteResult Invoke()
        {
            // This default covers any MethodName that matches no case: the caller gets
            // ApiCode.Error with an empty message instead of an exception.
            ExecuteResult result = new ExecuteResult(ApiCode.Error, "");
            // Lower-casing makes the match case-insensitive, so "GetStockReport" and
            // "getstockreport" reach the same method. Every case label must therefore be written
            // in lower case, or it can never match. A null MethodName throws here before any
            // report runs.
            switch (MethodName.ToLower())
            {
                // Each case hands back whatever the report method returns. The report methods do
                // their own logging and error results, so Invoke adds no try of its own.
                case "getatypereport":
                    result = GetATypeReport();//GetATypeReport
                    break;
                case "getatypedetailreport":
                    result = GetATypeDetailReport();//GetATypeDetailReport
                    break;
                case "getstockreport":
                    result = GetStockReport();//GetStockReport
                    break;
                case "getptypeareadata":
                    result = GetPTypeAreaData();//GetPTypeAreaData
                    break;
                case "getstockdetailreport":
                    result = GetStockDetailReport();//GetStockDetailReport
                    break;
                case "getbtypeaparreport":
                    result = GetBTypeApArReport();//GetBTypeApArReport
                    break;
                case "getbtypeapardetailreport":
                    result = GetBTypeApArDetailReport();//GetBTypeApArDetailReport
                    break;
                case "getbtypesalereport":
                    result = GetBTypeSaleReport();//GetBTypeSaleReport
                    break;
                case "getptypesalereport":
                    result = GetPTypeSaleReport();//GetPTypeSaleReport
                    break;
                case "getetypesalereport":
                    result = GetETypeSaleReport();//GetETypeSaleReport
                    break;
                case "getsaledetailreport":
                    result = GetSaleDetailReport();//GetSaleDetailReport
                    break;
                case "getstockptypeitemdetailreport":
                    result = GetStockPTypeItemDetailReport();//GetStockPTypeItemDetailReport
                    break;
            }
            // The result is either the default Error result above or the chosen report method's
            // own success or error result.
            return result;
        }
        #endregion

        #region 报表管理
        #region 收支统计报表
        /// <summary>
        /// 收支统计报表
        /// </summary>
        public ExecuteResult GetATypeReport()
        {
            // Everything from deserializing onward sits inside this try. Bad JSON, a non-numeric
            // Page or a missing result set therefore all end in the logged Error result below
            // instead of escaping to the caller.
            try
            {
                // Collects the response keys SumTotal and BodyList; SumTotal is added only when
                // the first result set has a row.
                Dictionary<string, object> resDictionary = new Dictionary<string, object>();
                //参数格式转换
                GetATypeReportModel inputDto = JsonConvert.DeserializeObject<GetATypeReportModel>(Param.ToString());
                // The procedure takes a numeric report type, so the text flag is mapped. Exactly
                // "LinearReport" becomes "0"; any other value, including null or empty, becomes
                // "1". The mapped string is bound as @ReportType, and the batch forwards it to the
                // procedure's @Type argument.
                if (!string.IsNullOrEmpty(inputDto.ReportType) && inputDto.ReportType == "LinearReport")
                {
                    inputDto.ReportType = "0";
                }
                else
                {
                    inputDto.ReportType = "1";
                }
                // The anonymous object's properties are bound to the @-named placeholders in the
                // batch below by name. The batch reads @OperatorId, @STypeID, @ATypeID,
                // @SortParam, @SortType, @HasZero and @ReportType.
                var spParam = new
                {
                    OperatorId = inputDto.LoginID,
                    STypeID = inputDto.STypeID,
                    ATypeID = inputDto.ATypeID,
                    CID = inputDto.CID,
                    SortParam = inputDto.SortParam,
                    SortType = inputDto.SortType,
                    HasZero = inputDto.HasZero,
                    ReportType = inputDto.ReportType
                };
                //初始化工厂
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
                {
                    // The EXEC text holds only parameter placeholders and no interpolated values,
                    // so request values never become part of the SQL text. The dash comments
                    // inside the string are SQL comments and are sent to the server unchanged.
                    string sql = $@" EXEC dbo.Wlt_Web_GetATypeReport @OperatorId = @OperatorId, -- varchar(50)
                                                         @STypeID = @STypeID, -- varchar(50)
                                                         @ATypeID = @ATypeID, -- varchar(50)
                                                         @SortParam = @SortParam, -- varchar(50)
                                                         @SortType = @SortType, -- varchar(2)
                                                         @HasZero = @HasZero, -- varchar(2)
                                                         @Type = @ReportType -- int ";
                    //执行查询方法
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, spParam, null, null, CommandType.Text);
                    // Result set 0 carries the grand total in its first cell. When that set is
                    // empty, the SumTotal key is left out of the response rather than set to zero.
                    // Result set 1 holds the rows; if the batch returns fewer than two sets,
                    // indexing throws and the catch reports failure.
                    if (dataTables[0].Rows.Count > 0)
                    {
                        resDictionary.Add("SumTotal", dataTables[0].Rows[0][0]);
                    }
                    // Page is a string, and int.Parse throws on null or non-numeric text. "0"
                    // means no paging, so every row of result set 1 is converted.
                    if (int.Parse(inputDto.Page) == 0)
                    {
                        // DataTableConverterList maps the table's rows onto
                        // GetATypeReportBackModel items for the response.
                        resDictionary.Add("BodyList", DataTableConverterList<GetATypeReportBackModel>(dataTables[1]));
                    }
                    else
                    {
                        // Page is 1-based for the caller, while GetPageTable receives a 0-based
                        // index. For example, Page "3" asks GetPageTable for index 2.
                        DataTable pageDataTable = GetPageTable(dataTables[1], int.Parse(inputDto.Page) - 1);
                        //始末数据类型转换
                        //返回数据
                        resDictionary.Add("BodyList", DataTableConverterList<GetATypeReportBackModel>(pageDataTable));
                    }
                }
                // The success result carries the dictionary built above: SumTotal when a total row
                // existed, and always BodyList.
                return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller receives a fixed failure text
                // with no detail.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion

        #region 收支详细统计报表
        /// <summary>
        /// 收支详细统计报表
        /// </summary>
        public ExecuteResult GetATypeDetailReport()
        {
            // Deserializing happens before the try below, so malformed JSON or a null Param throws
            // out of this method instead of becoming an Error result.
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            //参数格式转换
            GetATypeDetailReportModel inputDto = JsonConvert.DeserializeObject<GetATypeDetailReportModel>(Param.ToString());
            // From here on, database and parsing failures are caught and turned into the Error
            // result.
            try
            {
                //初始化工厂
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
                {
                    // The six output parameters are declared as strings with empty initial values,
                    // although the SQL comments in the batch mark them numeric. The server's
                    // values are read back as strings after execution.
                    SqlDbParameters spParam = new SqlDbParameters();
                    spParam.Add("@PreQty", String.Empty, DbType.String, ParameterDirection.Output);
                    spParam.Add("@PreTotal", String.Empty, DbType.String, ParameterDirection.Output);
                    spParam.Add("@PreTotalFor", String.Empty, DbType.String, ParameterDirection.Output);
                    spParam.Add("@SumIncrease", String.Empty, DbType.String, ParameterDirection.Output);
                    spParam.Add("@SumReduce", String.Empty, DbType.String, ParameterDirection.Output);
                    spParam.Add("@SumTotal", String.Empty, DbType.String, ParameterDirection.Output);
                    // The inputs follow the outputs. The batch names each procedure argument
                    // explicitly (@BeginDate = @BeginDate and so on), so the order of these Add
                    // calls does not decide which argument gets which value.
                    spParam.Add("@OperatorId", inputDto.LoginID);
                    spParam.Add("@BeginDate", inputDto.BeginDate);
                    spParam.Add("@EndDate", inputDto.EndDate);
                    spParam.Add("@ATypeID", inputDto.ATypeID);
                    // @CID and @chkRed are fixed literals inside the batch text (1 and 0). The
                    // request's own CID is not used by this report.
                    spParam.Add("@StypeId", inputDto.STypeID);
                    //带入查询参数
                    string sql = $@"
                                                EXEC dbo.Wlt_Web_GetATypeDetailReport @BeginDate = @BeginDate, -- varchar(25)
			                                                @EndDate = @EndDate, -- varchar(25)
			                                                @ATypeID = @ATypeID, -- varchar(max)
			                                                @StypeId = @StypeId, -- varchar(max)
			                                                @CID = 1, -- int
                                                            @PreQty = @PreQty OUTPUT, -- numeric
			                                                @PreTotal = @PreTotal OUTPUT, -- numeric
			                                                @PreTotalFor = @PreTotalFor OUTPUT, -- numeric
			                                                @SumIncrease = @SumIncrease OUTPUT, -- numeric
			                                                @SumReduce = @SumReduce OUTPUT, -- numeric
			                                                @SumTotal = @SumTotal OUTPUT, -- numeric
			                                                @OperatorId = @OperatorId , -- varchar(50)
			                                                @chkRed = 0 -- int
                                                ";
                    //执行查询方法
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, spParam, null, null, CommandType.Text);
                    // The output values are read only after ExecuteProcedureEx has returned,
                    // because they are filled in by the executed batch. @PreTotal is exposed to
                    // the client under the key BeforeTotal.
                    resDictionary.Add("SumIncrease", spParam.Get<string>("@SumIncrease"));
                    resDictionary.Add("SumReduce", spParam.Get<string>("@SumReduce"));
                    resDictionary.Add("SumTotal", spParam.Get<string>("@SumTotal"));
                    resDictionary.Add("BeforeTotal", spParam.Get<string>("@PreTotal"));
                    // The rows come from result set 0 here, unlike GetATypeReport, where they come
                    // from set 1. Page "0" returns them all.
                    if (int.Parse(inputDto.Page) == 0)
                    {
                        resDictionary.Add("BodyList", DataTableConverterList<GetATypeDetailReportReturnModel>(dataTables[0]));
                    }
                    else
                    {
                        // Page n is passed to GetPageTable as index n - 1; for example, Page "1"
                        // gives index 0.
                        DataTable pageDataTable = GetPageTable(dataTables[0], int.Parse(inputDto.Page) - 1);
                        //始末数据类型转换
                        //返回数据
                        resDictionary.Add("BodyList", DataTableConverterList<GetATypeDetailReportReturnModel>(pageDataTable));
                    }
                    // Returning from inside the using block still disposes the database context
                    // before the caller receives the result.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the client gets the fixed failure text.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion

        #region 进销存统计报表
        /// <summary>
        /// 进销存统计报表
        /// </summary>
        public ExecuteResult GetStockReport()
        {
            //定义出参格式
            GetStockReportResModel resDto = new GetStockReportResModel();
            //参数格式转换
            GetStockReportModel inputDto = JsonConvert.DeserializeObject<GetStockReportModel>(Param.ToString());
            // The parameters are built before the try and before the context opens. A null Param
            // or bad JSON therefore throws to the caller rather than producing an Error result.
            var spParam = new SqlDbParameters();
            spParam.Add("@OperatorId", inputDto.LoginID);
            spParam.Add("@STypeID", inputDto.STypeID);
            spParam.Add("@KTypeID", inputDto.KTypeID);
            spParam.Add("@PTypeID", inputDto.PTypeID);
            // The request's ReportType is captured into the parameter list here. The override a
            // few lines below changes only which procedure is called, not the @ReportType value
            // that procedure receives.
            spParam.Add("@ReportType", inputDto.ReportType);
            spParam.Add("@SearchType", inputDto.SearchType);
            spParam.Add("@SearchValue", inputDto.SearchValue);
            spParam.Add("@SortParam", inputDto.SortParam);
            spParam.Add("@SortType", inputDto.SortType);
            spParam.Add("@HasZero", inputDto.HasZero);
            // @PriceType is fixed at 0 and cannot be set by the request.
            spParam.Add("@PriceType", 0);
            // Paging here is done by the procedure: Page goes in as @PageNo with a fixed @PageSize
            // of 50, and no GetPageTable call follows.
            spParam.Add("@PageNo", inputDto.Page);
            spParam.Add("@PageSize", 50);
            // Two decimal output parameters, both starting at 0, return the quantity and amount
            // totals. They are read only after the query has run.
            spParam.Add("@sum_qty", 0, DbType.Decimal, ParameterDirection.Output);
            spParam.Add("@sum_total", 0, DbType.Decimal, ParameterDirection.Output);
            string spname = "Wlt_Web_GetStockReport";
            // Any search text, or both KTypeID and PTypeID filled in, forces the line report.
            // Example: KTypeID "K1", PTypeID "P1" and empty SearchValue gives "LinearReport".
            // KTypeID "K1" alone with no search text leaves ReportType as sent. Whitespace-only
            // values count as empty.
            if ((!string.IsNullOrWhiteSpace(inputDto.KTypeID) && !string.IsNullOrWhiteSpace(inputDto.PTypeID)) || !string.IsNullOrWhiteSpace(inputDto.SearchValue))
                inputDto.ReportType = "LinearReport";
            // Only the exact string "LinearReport" switches to Wlt_Web_GetStockLineReport; every
            // other value keeps Wlt_Web_GetStockReport. Both procedures receive the same parameter
            // list.
            if (inputDto.ReportType == "LinearReport")
                spname= "Wlt_Web_GetStockLineReport";
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
            {
                // The try is inside the using, so the context is disposed whether the query
                // succeeds or fails.
                try
                {
                    // The procedure is called by name as a stored procedure, not through an EXEC
                    // batch, and its rows are mapped straight to GetStockReportReturnModel.
                    var queryResult = db.Query<GetStockReportReturnModel>(spname, spParam, commandType: CommandType.StoredProcedure);
                    // The totals and rows are copied only when the query returns a sequence.
                    // Otherwise resDto keeps the values its constructor set, and the call still
                    // reports success.
                    if (queryResult != null)
                    {
                        // Get<decimal> reads the output values from the parameter list after the
                        // query call; these are totals computed by the procedure, not sums of the
                        // returned page.
                        resDto.SumQty = spParam.Get<decimal>("@sum_qty");
                        resDto.SumTotal = spParam.Get<decimal>("@sum_total");
                        // ToList materializes the rows into the response model's BodyList.
                        resDto.BodyList = queryResult.ToList();

                    }
                    // Success returns the typed GetStockReportResModel rather than a dictionary,
                    // so its property names form the response keys.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", resDto);
                }
                catch (Exception ex)
                {
                    // As in the other reports, only the message is logged and the client gets the
                    // fixed failure text.
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
        #endregion

        #region 分仓查询
        /// <summary>
        /// 分仓查询
        /// </summary>
        public ExecuteResult GetPTypeAreaData()
        {
            //定义出参格式
            GetPTypeAreaDataResModel resDto = new GetPTypeAreaDataResModel();
            //参数格式转换
            GetPTypeAreaDataModel inputDto = JsonConvert.DeserializeObject<GetPTypeAreaDataModel>(Param.ToString());
            //初始化工厂
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
            {
                // Parameter building is inside the try here, so a failed configuration lookup or
                // procedure call also becomes the logged Error result.
                try
                {
                    // These six inputs are shared by both branches below; each branch then adds
                    // its own parameters.
                    SqlDbParameters spParams = new SqlDbParameters();
                    spParams.Add("@OperatorID", inputDto.LoginID);
                    spParams.Add("@STypeID", inputDto.STypeID);
                    spParams.Add("@KTypeID", inputDto.KTypeID);
                    spParams.Add("@PTypeID", inputDto.PTypeID);
                    spParams.Add("@SortParam", inputDto.SortParam);
                    spParams.Add("@SortType", inputDto.SortType);
                    // Only the exact value "VirtualStock" selects the branch that calls
                    // Wlt_Web_GetPTypeAreaDataByVirtual. Any other DataType, including null, uses
                    // Wlt_Web_GetPTypeAreaData with output totals.
                    if (inputDto.DataType == "VirtualStock")
                    {
                        // This default is an SQL expression fragment, not a full statement. It
                        // adds and subtracts several quantity columns, each wrapped in isnull with
                        // 0.
                        string sql = "isnull(qty,0)+isnull(buyorderqty,0)-isnull(saleorderqty,0)+isnull(rqty,0)-isnull(cqty,0)";
                        // A setting in Sys_UserConfig with ConfigName 'virtualqtysql' replaces the
                        // default when its Value is not blank. An empty or whitespace value keeps
                        // the default expression.
                        IHashObject vsqlHO1 = db.SelectFirstRow("SELECT Value FROM Sys_UserConfig WHERE ConfigName='virtualqtysql'");
                        if (vsqlHO1.GetValue<string>("value").IsNotNullOrWhiteSpace())
                        {
                            sql = vsqlHO1.GetValue<string>("value");
                        }

                        // The chosen expression is sent as a parameter value, so the procedure
                        // alone decides how it is applied.
                        spParams.Add("@virtualqtysql", sql);
                        // These are fixed for every caller: @unitconvert "3", an empty @PCID, and
                        // @showstop and @showzeroqty both 0.
                        spParams.Add("@unitconvert", "3");
                        spParams.Add("@PCID", "");
                        spParams.Add("@showstop", 0);
                        spParams.Add("@showzeroqty", 0);
                        // This branch hands paging to the procedure through @PageNo and a fixed
                        // @PageSize of 50, so no GetPageTable call follows.
                        spParams.Add("@PageNo", inputDto.Page);
                        spParams.Add("@PageSize", 50);
                        //执行查询方法
                        DataTable[] dataTables1 = db.ExecuteProcedureEx("Wlt_Web_GetPTypeAreaDataByVirtual", spParams, null, null, CommandType.StoredProcedure);
                        // Result set 1 holds the totals row and set 0 the product rows. With fewer
                        // than two sets, or with empty sets, the matching resDto fields keep their
                        // initial values, and success is still returned.
                        if (dataTables1.Length >= 2)
                        {
                            if (dataTables1[1].Rows.Count > 0)
                            {
                                // The totals are taken by column name and turned into strings, so
                                // a DBNull cell becomes an empty string. A missing column throws
                                // and ends in the catch.
                                resDto.SumQty = dataTables1[1].Rows[0]["SumQty"].ToString();
                                resDto.SumTotal = dataTables1[1].Rows[0]["SumTotal"].ToString();
                                resDto.SumAuxUnitQty = dataTables1[1].Rows[0]["SumAuxUnitQty"].ToString();
                            }
                            if (dataTables1[0].Rows.Count > 0)
                            {
                                // The rows returned by the procedure are already the requested
                                // page, so they are converted without further slicing.
                                resDto.BodyList = DataTableConverterList<PTypeAreaData>(dataTables1[0]);
                            }
                        }
                    }
                    else
                    {
                        // @ntype is fixed at 3 in this branch.
                        spParams.Add("@ntype", 3);
                        // The totals come back as string output parameters with the initial values
                        // "0", "" and "0".
                        spParams.Add("@sum_qty", "0", DbType.String, ParameterDirection.Output);
                        spParams.Add("@sum_auxunit_qty", "", DbType.String, ParameterDirection.Output);
                        spParams.Add("@sum_total", "0", DbType.String, ParameterDirection.Output);
                        //带入查询参数
                        DataTable dataTables = db.QueryDataTable("Wlt_Web_GetPTypeAreaData", spParams, null, null, CommandType.StoredProcedure, true);
                        // The totals and rows are read only when the table has rows; an empty
                        // result leaves SumQty, SumAuxUnitQty, SumTotal and BodyList at their
                        // initial values. Paging here happens after the query: Page "0" keeps all
                        // rows, and Page n passes index n - 1 to GetPageTable.
                        if (dataTables.Rows.Count > 0)
                        {
                            resDto.SumQty = spParams.Get<string>("@sum_qty").ToString();
                            resDto.SumAuxUnitQty = spParams.Get<string>("@sum_auxunit_qty").ToString();
                            resDto.SumTotal = spParams.Get<string>("@sum_total").ToString();
                            if (int.Parse(inputDto.Page) != 0)
                            {
                                dataTables = GetPageTable(dataTables, int.Parse(inputDto.Page) - 1);
                            }
                            //始末数据类型转换
                            resDto.BodyList = DataTableConverterList<PTypeAreaData>(dataTables);
                        }
                    }
                    // Success here carries an empty message, unlike the other reports, which send
                    // a success text.
                    return new ExecuteResult(ApiCode.Success, "", resDto);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
        #endregion

        #region 进销存明细查询
        /// <summary>
        /// 进销存明细查询
        /// </summary>
        public ExecuteResult GetStockDetailReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            //参数格式转换
            GetStockDetailReportModel inputDto = JsonConvert.DeserializeObject<GetStockDetailReportModel>(Param.ToString());
            // The same parameter list serves both batches below. The first batch references
            // everything except @EndDate; the second adds @EndDate to close the date range.
            SqlDbParameters spParam = new SqlDbParameters();
            spParam.Add("@OperatorId", inputDto.LoginID);
            spParam.Add("@STypeID", inputDto.STypeID);
            spParam.Add("@KTypeID", inputDto.KTypeID);
            spParam.Add("@ETypeID", inputDto.ETypeID);
            spParam.Add("@PTypeID", inputDto.PTypeID);
            spParam.Add("@BeginDate", inputDto.BeginDate);
            spParam.Add("@EndDate", inputDto.EndDate);
            //初始化工厂
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
            {
                // The try sits inside the using, so failures in either batch are logged and the
                // context is still disposed.
                try
                {
                    // The first batch runs with only BeginDate as its date bound. Its first cell
                    // becomes BeforeQty for the response.
                    string sql = $@" EXEC dbo.Wlt_Web_GetPreDateQtyOrTotal @OperatorId = @OperatorId, -- varchar(100)
                                                    @STypeID = @STypeID, -- varchar(8000)
                                                    @KTypeID = @KTypeID, -- varchar(8000)
                                                    @ETypeID = @ETypeID, -- varchar(8000)
                                                    @PTypeID = @PTypeID, -- varchar(50)
                                                    @BeginDate = @BeginDate -- varchar(25) ";
                    // QueryDataTable returns a single table, and only row 0, column 0 is used.
                    DataTable beforeQtyDataTable = db.QueryDataTable(sql, spParam, null, null, CommandType.Text);
                    //计算期初数量
                    if (beforeQtyDataTable.Rows.Count > 0)
                    {
                        // With a row, BeforeQty is the raw cell value; without one it is the
                        // integer 0. Clients may therefore see a different type depending on the
                        // data.
                        resDictionary.Add("BeforeQty", beforeQtyDataTable.Rows[0][0]);
                    }
                    else
                    {
                        resDictionary.Add("BeforeQty", 0);
                    }
                    //执行查询方法
                    sql = $@"EXEC dbo.Wlt_Web_GetStockDetailReport @OperatorId = @OperatorId, -- varchar(100)
                                            @STypeID = @STypeID, -- varchar(8000)
                                            @KTypeID = @KTypeID, -- varchar(8000)
                                            @ETypeID = @ETypeID, -- varchar(8000)
                                            @PTypeID = @PTypeID, -- varchar(50)
                                            @BeginDate = @BeginDate, -- varchar(25)
                                            @EndDate = @EndDate -- varchar(25) ";
                    // The second batch reuses spParam unchanged and returns the detail rows
                    // between BeginDate and EndDate.
                    DataTable dataTables = db.QueryDataTable(sql, spParam, null, null, CommandType.Text);
                    // Page "0" returns all rows; Page n slices with GetPageTable index n - 1.
                    if (int.Parse(inputDto.Page) == 0)
                    {
                        resDictionary.Add("BodyList", DataTableConverterList<GetStockDetailReportReturnModel>(dataTables));
                    }
                    else
                    {
                        DataTable pageDataTable = GetPageTable(dataTables, int.Parse(inputDto.Page) - 1);
                        resDictionary.Add("BodyList", DataTableConverterList<GetStockDetailReportReturnModel>(pageDataTable));
                    }
                    // The response holds BeforeQty and BodyList.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
        #endregion

        #region 应收账款统计
        /// <summary>
        /// GetBTypeApArReport
        /// </summary>
        public ExecuteResult GetBTypeApArReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            //参数格式转换
            GetBTypeApArReportModel inputDto = JsonConvert.DeserializeObject<GetBTypeApArReportModel>(Param.ToString());
            //初始化工厂
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
            {
                // All parameter building and both batches run inside this try.
                try
                {
                    // One parameter list feeds whichever batch is chosen below. The two batches
                    // differ only in the procedure name.
                    SqlDbParameters spParam = new SqlDbParameters();
                    spParam.Add("@OperatorId", inputDto.LoginID);
                    spParam.Add("@STypeID", inputDto.STypeID);
                    spParam.Add("@BTypeID", inputDto.BTypeID);
                    spParam.Add("@BTypeClassTag", inputDto.BTypeClassTag);
                    spParam.Add("@BeginDate", inputDto.BeginDate);
                    spParam.Add("@EndDate", inputDto.EndDate);
                    spParam.Add("@ReportType", inputDto.ReportType);
                    spParam.Add("@SearchType", inputDto.SearchType);
                    spParam.Add("@SearchValue", inputDto.SearchValue);
                    spParam.Add("@SortParam", inputDto.SortParam);
                    spParam.Add("@SortType", inputDto.SortType);
                    spParam.Add("@HasZero", inputDto.HasZero);
                    // Exactly "StatisticsReport" selects Wlt_Web_GetBTypeApArReport; every other
                    // ReportType, including null, selects Wlt_Web_GetBTypeApArLineReport. Both
                    // receive @CID 0 and @QueryInvoice NULL as literals in the text, and
                    // ReportType itself is also forwarded as @ReportType.
                    if (inputDto.ReportType == "StatisticsReport")
                    {
                        string sql = $@"EXEC [dbo].[Wlt_Web_GetBTypeApArReport] @OperatorId = @OperatorId, -- int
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
                                                        @QueryInvoice = NULL -- bit ";
                        // Result set 0 is the body and set 1 the totals row. With fewer than two
                        // sets, indexing throws and the catch turns this into an Error result.
                        DataTable[] dataTables = db.ExecuteProcedureEx(sql, spParam, null, null, CommandType.Text);
                        DataTable SumDataTable = dataTables[1];
                        // When a totals row exists, the five keys carry the database values.
                        // Otherwise they are filled with the string "0", so the response always
                        // has all five.
                        if (SumDataTable.Rows.Count > 0)
                        {
                            resDictionary.Add("SumYRTotal", SumDataTable.Rows[0]["SumYRTotal"]);
                            resDictionary.Add("SumYPTotal", SumDataTable.Rows[0]["SumYPTotal"]);
                            resDictionary.Add("SumARTotal", SumDataTable.Rows[0]["SumARTotal"]);
                            resDictionary.Add("SumAPTotal", SumDataTable.Rows[0]["SumAPTotal"]);
                            resDictionary.Add("SumTotal", SumDataTable.Rows[0]["SumTotal"]);
                        }
                        else
                        {
                            resDictionary.Add("SumYRTotal", "0");
                            resDictionary.Add("SumYPTotal", "0");
                            resDictionary.Add("SumARTotal", "0");
                            resDictionary.Add("SumAPTotal", "0");
                            resDictionary.Add("SumTotal", "0");
                        }
                        // Page "0" returns every row of set 0; Page n passes index n - 1 to
                        // GetPageTable.
                        if (int.Parse(inputDto.Page) == 0)//数据可能为多条
                        {
                            resDictionary.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(dataTables[0]));
                        }
                        else
                        {
                            DataTable readyBackTable = GetPageTable(dataTables[0], int.Parse(inputDto.Page) - 1);
                            //返回数据
                            resDictionary.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(readyBackTable));
                        }
                    }
                    else
                    {
                        // The line branch has the same parameters, result layout and totals
                        // handling as the statistics branch above. A change to one usually needs
                        // the same change in the other.
                        string sql = $@"EXEC [dbo].[Wlt_Web_GetBTypeApArLineReport] @OperatorId = @OperatorId, -- int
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
                                                        @QueryInvoice = NULL -- bit ";
                        DataTable[] dataTables = db.ExecuteProcedureEx(sql, spParam, null, null, CommandType.Text);
                        // As above, set 1 holds the totals and set 0 the body rows.
                        DataTable SumDataTable = dataTables[1];
                        if (SumDataTable.Rows.Count > 0)
                        {
                            resDictionary.Add("SumYRTotal", SumDataTable.Rows[0]["SumYRTotal"]);
                            resDictionary.Add("SumYPTotal", SumDataTable.Rows[0]["SumYPTotal"]);
                            resDictionary.Add("SumARTotal", SumDataTable.Rows[0]["SumARTotal"]);
                            resDictionary.Add("SumAPTotal", SumDataTable.Rows[0]["SumAPTotal"]);
                            resDictionary.Add("SumTotal", SumDataTable.Rows[0]["SumTotal"]);
                        }
                        else
                        {
                            resDictionary.Add("SumYRTotal", "0");
                            resDictionary.Add("SumYPTotal", "0");
                            resDictionary.Add("SumARTotal", "0");
                            resDictionary.Add("SumAPTotal", "0");
                            resDictionary.Add("SumTotal", "0");
                        }
                        // The same paging rule as the statistics branch applies.
                        if (int.Parse(inputDto.Page) == 0)//数据可能为多条
                        {
                            resDictionary.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(dataTables[0]));
                        }
                        else
                        {
                            DataTable readyBackTable = GetPageTable(dataTables[0], int.Parse(inputDto.Page) - 1);
                            //返回数据
                            resDictionary.Add("BodyList", DataTableConverterList<GetBTypeApArReportReturnModel>(readyBackTable));
                        }
                    }
                    // Both branches build the same keys: five totals plus BodyList.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
        #endregion

        #region 应收账款明细查询
        /// <summary>
        /// 应收账款明细查询
        /// </summary>
        public ExecuteResult GetBTypeApArDetailReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            //参数格式转换
            GetBTypeApArDetailReportModel inputDto = JsonConvert.DeserializeObject<GetBTypeApArDetailReportModel>(Param.ToString());
            //初始化工厂
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
            {
                try
                {
                    // Unlike GetATypeDetailReport, CID here comes from the request rather than
                    // being fixed in the batch.
                    SqlDbParameters spParam = new SqlDbParameters();
                    spParam.Add("@OperatorId", inputDto.LoginID);
                    spParam.Add("@BeginDate", inputDto.BeginDate);
                    spParam.Add("@EndDate", inputDto.EndDate);
                    spParam.Add("@STypeID", inputDto.STypeID);
                    spParam.Add("@CID", inputDto.CID);
                    spParam.Add("@BTypeID", inputDto.BTypeID);
                    string sql = "";
                    // The batch names each argument explicitly, so only these six request values
                    // reach the procedure.
                    sql = $@" EXEC [dbo].[Wlt_Web_GetBTypeApArDetailReport] @OperatorId = @OperatorId, -- int
                                                    @BeginDate = @BeginDate, -- varchar(30)
                                                    @EndDate = @EndDate, -- varchar(30)
                                                    @STypeID = @STypeID, -- varchar(max)
                                                    @CID = @CID, -- int
                                                    @BTypeID = @BTypeID -- varchar(max) ";
                    // Result set 1 holds the opening balance in its first cell, and set 0 holds
                    // the detail rows.
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, spParam, null, null, CommandType.Text);
                    DataTable beforeTotalDataTable = dataTables[1];
                    // Without a row, BeforeTotal is the integer 0; with one, it is the raw cell
                    // value.
                    if (beforeTotalDataTable.Rows.Count > 0)
                    {
                        resDictionary.Add("BeforeTotal", beforeTotalDataTable.Rows[0][0]);
                    }
                    else
                    {
                        resDictionary.Add("BeforeTotal", 0);
                    }
                    DataTable dataTables1 = dataTables[0];
                    // Page "0" returns every detail row; Page n uses GetPageTable with index n -
                    // 1.
                    if (int.Parse(inputDto.Page) == 0)//数据可能为多条
                    {
                        resDictionary.Add("BodyList", DataTableConverterList<GetBTypeApArDetailReportReturnModel>(dataTables1));
                    }
                    else
                    {
                        DataTable readyBackTable = GetPageTable(dataTables1, int.Parse(inputDto.Page) - 1);
                        //返回数据
                        resDictionary.Add("BodyList", DataTableConverterList<GetBTypeApArDetailReportReturnModel>(readyBackTable));
                    }
                    // The response holds BeforeTotal and BodyList.
                    return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message);
                    return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
                }
            }
        }
        #endregion
        #endregion

        #region 销售统计
        /// <summary>
        /// 往来单位销售统计 GetBTypeSaleReport
        /// </summary>
        public ExecuteResult GetBTypeSaleReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            // dataList starts empty. When the body table has no rows, BodyList is an empty list,
            // as long as the totals row exists.
            IList<GetBTypeSaleReportBackModel> dataList = new List<GetBTypeSaleReportBackModel>();
            //参数格式转换
            GetBTypeSaleReportModel inputDto = JsonConvert.DeserializeObject<GetBTypeSaleReportModel>(Param.ToString());
            // The batch uses LoginID, BeginDate, EndDate, HasZero, SortParam, SortType,
            // SearchType, SearchValue, ParID, PIDs, BIDs, EIDs, KIDs, DIDs and SIDs. The five
            // GetTypeID calls each take the database name, a table name and the request ID, and
            // they run here before the try. A failure in any of them, or a null BTypeID on the
            // SIDs line, throws to the caller. SIDs becomes "00000" when BTypeID is empty.
            var paraTemp = new
            {
                LoginID = inputDto.LoginID,
                BeginDate = inputDto.BeginDate,
                EndDate = inputDto.EndDate,
                STypeID = inputDto.STypeID,
                BTypeID = inputDto.BTypeID,
                BTypeClassTag = inputDto.BTypeClassTag,
                KTypeID = inputDto.KTypeID,
                DTypeID = inputDto.DTypeID,
                ETypeID = inputDto.ETypeID,
                PTypeID = inputDto.PTypeID,
                ReportType = inputDto.ReportType,
                SearchType = inputDto.SearchType,
                SearchValue = inputDto.SearchValue,
                SortParam = inputDto.SortParam,
                SortType = inputDto.SortType,
                HasZero = inputDto.HasZero,
                Page = inputDto.Page,
                BIDs = GetTypeID(inputDto.ZTDBName, "Bas_BType", inputDto.BTypeID),
                DIDs = GetTypeID(inputDto.ZTDBName, "Bas_Department", inputDto.DTypeID),
                EIDs = GetTypeID(inputDto.ZTDBName, "Bas_Employee", inputDto.ETypeID),
                KIDs = GetTypeID(inputDto.ZTDBName, "Bas_Stock", inputDto.KTypeID),
                PIDs = GetTypeID(inputDto.ZTDBName, "Bas_PType", inputDto.PTypeID),
                ParID = "2",
                SIDs = inputDto.BTypeID.Length == 0 ? "00000" : inputDto.BTypeID
            };
            //定义返回格式
            try
            {
                //初始化工厂
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
                {
                    string sql = "";
                    // Exactly "StatisticsReport" selects Wlt_Web_GetSaleReport; anything else
                    // selects Wlt_Web_GetSaleLineReport. The two batch texts are otherwise
                    // identical and both send @inputType N'B'.
                    if (inputDto.ReportType == "StatisticsReport")
                    {
                        // @p25 is declared in the batch and set to 1 only so it can receive the
                        // @intRowCount output. The procedure's page number and size are fixed at 1
                        // and 10 in the text. The response is paged afterwards with GetPageTable.
                        // The bill type list and the unit, property, draft and brand arguments are
                        // literals as well.
                        sql = $@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleReport @inputType=N'B',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ";
                    }
                    else
                    {
                        sql = $@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleLineReport @inputType=N'B',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ";
                    }

                    // Set 0 holds the rows and set 1 the totals row.
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, paraTemp, null, null, CommandType.Text);
                    // Paging runs only when rows exist. Page n replaces set 0 with GetPageTable
                    // index n - 1 before conversion. Page "0" converts every row.
                    if (dataTables[0].Rows.Count > 0)
                    {
                        if (int.Parse(paraTemp.Page) != 0)
                            dataTables[0] = GetPageTable(dataTables[0], int.Parse(paraTemp.Page) - 1);
                        dataList = DataTableConverterList<GetBTypeSaleReportBackModel>(dataTables[0]);
                    }
                    // BodyList is added only together with the totals. If set 1 is empty, the
                    // dictionary stays empty even when rows were found, and success is still
                    // reported. The totals are strings, and a DBNull becomes "".
                    if (dataTables[1].Rows.Count > 0)
                    {
                        resDictionary.Add("SumQty", dataTables[1].Rows[0]["SumQty"].ToString());
                        resDictionary.Add("SumTotal", dataTables[1].Rows[0]["SumTotal"].ToString());
                        resDictionary.Add("SumMlTotal", dataTables[1].Rows[0]["SumMlTotal"].ToString());
                        resDictionary.Add("SumMlRate", dataTables[1].Rows[0]["SumMlRate"].ToString());
                        resDictionary.Add("BodyList", dataList);
                    }
                }

                // The success result is returned after the context is disposed, with whatever keys
                // the branch above added.
                return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 商品销售统计
        /// </summary>
        public ExecuteResult GetPTypeSaleReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            // Starts empty, so BodyList is an empty list when the body table has no rows but a
            // totals row exists.
            IList<GetPTypeSaleReportBackModel> dataList = new List<GetPTypeSaleReportBackModel>();
            //参数格式转换
            GetPTypeSaleReportModel InputDto = JsonConvert.DeserializeObject<GetPTypeSaleReportModel>(Param.ToString());
            // These defaults remain when the product lookup finds no row: an empty SIDs and
            // "00000" for ParID01.
            string SIDs = "";
            string ParID01 = "00000";
            // A separate short-lived context performs the lookup before the main query. It is
            // outside the try, so a failure here throws to the caller.
            using (var db = Manger.Resolve<IDbContextFactory>().CreateString(InputDto.ZTDBName))
            {
                // The PTypeID is bound as a parameter. Only the sonnum column of the first
                // matching row is read below.
                DataTable pTypeDataTable = db.QueryDataTable("SELECT sonnum,ParId,PID FROM dbo.Bas_PType WHERE typeId=@PTypeId", new { PTypeId = InputDto.PTypeID }, null, null, CommandType.Text);
                if (pTypeDataTable.Rows.Count > 0)
                {
                    //判断是否父级 || 判断是否存在下级节点 || 判断要查询的类型 1:只查询明细类型 0:同时查询明细和父级
                    if (pTypeDataTable.Rows[0]["sonnum"].ToString() != "0" && InputDto.PTypeClassTag == "0")
                    {
                        // A node whose sonnum is not "0", queried with PTypeClassTag "0", is sent
                        // as a parent. No specific product goes through the PTypeID and PIDs
                        // parameters, and the ID itself goes to @sid.
                        SIDs = "";
                        ParID01 = InputDto.PTypeID.Length == 0 ? "00000" : InputDto.PTypeID;
                    }
                    else
                    {
                        // Otherwise the ID is treated as a specific product, and ParID01 becomes
                        // the ID without its last five characters.
                        SIDs = InputDto.PTypeID;
                        // Example: PTypeID "0000100003" gives ParID01 "00001". An ID with one to
                        // four characters makes Substring throw, and because this lookup is
                        // outside the try, the exception reaches the caller.
                        ParID01 = InputDto.PTypeID.Length == 0 ? "00000" : InputDto.PTypeID.Substring(0, InputDto.PTypeID.Length - 5);
                    }
                }
            }
            // The property names shift meaning here. The PTypeID property carries SIDs, and PIDs
            // is GetTypeID applied to SIDs. The SIDs property carries ParID01, which the batch
            // sends as @sid. The GetTypeID calls also run outside the try.
            var paraTemp = new
            {
                LoginID = InputDto.LoginID,
                BeginDate = InputDto.BeginDate,
                EndDate = InputDto.EndDate,
                STypeID = InputDto.STypeID,
                BTypeID = InputDto.BTypeID,
                PTypeClassTag = InputDto.PTypeClassTag,
                KTypeID = InputDto.KTypeID,
                DTypeID = InputDto.DTypeID,
                ETypeID = InputDto.ETypeID,
                PTypeID = SIDs,
                ReportType = InputDto.ReportType,
                SearchType = InputDto.SearchType,
                SearchValue = InputDto.SearchValue,
                SortParam = InputDto.SortParam,
                SortType = InputDto.SortType,
                HasZero = InputDto.HasZero,
                Page = InputDto.Page,
                BIDs = GetTypeID(InputDto.ZTDBName, "Bas_BType", InputDto.BTypeID),
                DIDs = GetTypeID(InputDto.ZTDBName, "Bas_Department", InputDto.DTypeID),
                EIDs = GetTypeID(InputDto.ZTDBName, "Bas_Employee", InputDto.ETypeID),
                KIDs = GetTypeID(InputDto.ZTDBName, "Bas_Stock", InputDto.KTypeID),
                PIDs = GetTypeID(InputDto.ZTDBName, "Bas_PType", SIDs),
                ParID = "2",
                SIDs = ParID01
            };
            //定义返回格式
            try
            {
                //初始化工厂
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(InputDto.ZTDBName))
                {
                    string sql = "";
                    // This is the same choice as in GetBTypeSaleReport: "StatisticsReport" selects
                    // Wlt_Web_GetSaleReport and anything else the line procedure, here with
                    // @inputType N'P'.
                    if (InputDto.ReportType == "StatisticsReport")
                    {
                        sql = $@"   declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleReport @inputType=N'P',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ";
                    }
                    else
                    {
                        sql = $@"   declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleLineReport @inputType=N'P',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ";
                    }
                    // Set 0 holds the rows and set 1 the totals, handled exactly as in
                    // GetBTypeSaleReport.
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, paraTemp, null, null, CommandType.Text);
                    if (dataTables[0].Rows.Count > 0)
                    {
                        // Page n slices set 0 with GetPageTable index n - 1 only when rows exist.
                        if (int.Parse(paraTemp.Page) != 0)
                            dataTables[0] = GetPageTable(dataTables[0], int.Parse(paraTemp.Page) - 1);
                        dataList = DataTableConverterList<GetPTypeSaleReportBackModel>(dataTables[0]);
                    }
                    // BodyList appears only when the totals row exists, so an empty set 1 gives an
                    // empty dictionary with success.
                    if (dataTables[1].Rows.Count > 0)
                    {
                        resDictionary.Add("SumQty", dataTables[1].Rows[0]["SumQty"].ToString());
                        resDictionary.Add("SumTotal", dataTables[1].Rows[0]["SumTotal"].ToString());
                        resDictionary.Add("SumMlTotal", dataTables[1].Rows[0]["SumMlTotal"].ToString());
                        resDictionary.Add("SumMlRate", dataTables[1].Rows[0]["SumMlRate"].ToString());
                        resDictionary.Add("BodyList", dataList);
                    }
                }

                return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        /// <summary>
        /// 职员销售统计
        /// </summary>
        public ExecuteResult GetETypeSaleReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            // Starts empty, so BodyList is empty when no body rows exist but totals do.
            IList<GetETypeSaleReportBackModel> dataList = new List<GetETypeSaleReportBackModel>();
            //参数格式转换
            GetETypeSaleReportModel InputDto = JsonConvert.DeserializeObject<GetETypeSaleReportModel>(Param.ToString());
            // SIDs here is the ETypeID, or "00000" when ETypeID is empty. A null ETypeID throws on
            // Length, and the GetTypeID calls throw out of the method, since all of this precedes
            // the try.
            var paraTemp = new
            {
                LoginID = InputDto.LoginID,
                BeginDate = InputDto.BeginDate,
                EndDate = InputDto.EndDate,
                STypeID = InputDto.STypeID,
                BTypeID = InputDto.BTypeID,
                ETypeClassTag = InputDto.ETypeClassTag,
                KTypeID = InputDto.KTypeID,
                DTypeID = InputDto.DTypeID,
                ETypeID = InputDto.ETypeID,
                PTypeID = InputDto.PTypeID,
                ReportType = InputDto.ReportType,
                SearchType = InputDto.SearchType,
                SearchValue = InputDto.SearchValue,
                SortParam = InputDto.SortParam,
                SortType = InputDto.SortType,
                HasZero = InputDto.HasZero,
                Page = InputDto.Page,
                BIDs = GetTypeID(InputDto.ZTDBName, "Bas_BType", InputDto.BTypeID),
                DIDs = GetTypeID(InputDto.ZTDBName, "Bas_Department", InputDto.DTypeID),
                EIDs = GetTypeID(InputDto.ZTDBName, "Bas_Employee", InputDto.ETypeID),
                KIDs = GetTypeID(InputDto.ZTDBName, "Bas_Stock", InputDto.KTypeID),
                PIDs = GetTypeID(InputDto.ZTDBName, "Bas_PType", InputDto.PTypeID),
                ParID = "2",
                SIDs = InputDto.ETypeID.Length == 0 ? "00000" : InputDto.ETypeID
            };
            //定义返回格式
            try
            {
                //初始化工厂
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(InputDto.ZTDBName))
                {
                    string sql = "";
                    // This is the same statistics-or-line choice as the other sales reports, with
                    // @inputType N'E'.
                    if (InputDto.ReportType == "StatisticsReport")
                    {
                        sql = $@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleReport @inputType=N'E',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ";
                    }
                    else
                    {
                        sql = $@"      declare @p25 int
                                                    set @p25=1
                                                    exec Wlt_Web_GetSaleLineReport @inputType=N'E',@startDate=@BeginDate,@endDate=@EndDate,
                                                    @parid=@ParID,@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@chvOperatorID=@LoginID,
                                                    @chkXs=@HasZero,@billType=N'11,45,305,160,215',@did=@DIDs,@sid=@SIDs,@Explain=N'',@Comment=N'',
                                                    @unitconvert=3,@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',@SortParam=@SortParam,@SortType=@SortType,
                                                    @SearchType=@SearchType,@SearchValue=@SearchValue,
                                                    @intPageNo=1,@intPageSize=10,@intRowCount=@p25 output
                                            ";
                    }

                    // Set 0 holds the rows and set 1 the totals, with the same paging and
                    // conditional BodyList as the other sales reports.
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, paraTemp, null, null, CommandType.Text);
                    if (dataTables[0].Rows.Count > 0)
                    {
                        if (int.Parse(paraTemp.Page) != 0)
                            dataTables[0] = GetPageTable(dataTables[0], int.Parse(paraTemp.Page) - 1);
                        dataList = DataTableConverterList<GetETypeSaleReportBackModel>(dataTables[0]);
                    }
                    // Without a totals row, the response dictionary is empty even if rows were
                    // returned.
                    if (dataTables[1].Rows.Count > 0)
                    {
                        resDictionary.Add("SumQty", dataTables[1].Rows[0]["SumQty"].ToString());
                        resDictionary.Add("SumTotal", dataTables[1].Rows[0]["SumTotal"].ToString());
                        resDictionary.Add("SumMlTotal", dataTables[1].Rows[0]["SumMlTotal"].ToString());
                        resDictionary.Add("SumMlRate", dataTables[1].Rows[0]["SumMlRate"].ToString());
                        resDictionary.Add("BodyList", dataList);
                    }
                }

                return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        #endregion

        #region 销售单据统计
        /// <summary>
        /// 销售单据统计
        /// </summary>
        public ExecuteResult GetSaleDetailReport()
        {
            //定义出参格式
            Dictionary<string, object> resDictionary = new Dictionary<string, object>();
            // Starts empty, so BodyList is an empty list when there are no detail rows but a
            // totals row exists.
            IList<GetSaleDetailReportBackModel> dataList = new List<GetSaleDetailReportBackModel>();
            //参数格式转换
            GetSaleDetailReportModel inputDto = JsonConvert.DeserializeObject<GetSaleDetailReportModel>(Param.ToString());
            // Only IDs, dates and Page are carried. SIDs uses IsNullOrEmpty, so a null PTypeID
            // yields "00000" instead of throwing, unlike the Length checks in the sales
            // statistics. The GetTypeID calls still run before the try.
            var paraTemp = new
            {
                LoginID = inputDto.LoginID,
                BeginDate = inputDto.BeginDate,
                EndDate = inputDto.EndDate,
                STypeID = inputDto.STypeID,
                BTypeID = inputDto.BTypeID,
                KTypeID = inputDto.KTypeID,
                DTypeID = inputDto.DTypeID,
                ETypeID = inputDto.ETypeID,
                PTypeID = inputDto.PTypeID,

                Page = inputDto.Page,
                BIDs = GetTypeID(inputDto.ZTDBName, "Bas_BType", inputDto.BTypeID),
                DIDs = GetTypeID(inputDto.ZTDBName, "Bas_Department", inputDto.DTypeID),
                EIDs = GetTypeID(inputDto.ZTDBName, "Bas_Employee", inputDto.ETypeID),
                KIDs = GetTypeID(inputDto.ZTDBName, "Bas_Stock", inputDto.KTypeID),
                PIDs = GetTypeID(inputDto.ZTDBName, "Bas_PType", inputDto.PTypeID),
                ParID = "2",
                SIDs = string.IsNullOrEmpty(inputDto.PTypeID) ? "00000" : inputDto.PTypeID
            };
            //定义返回格式
            try
            {
                //初始化工厂
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
                {
                    // This uses a single procedure with no statistics-or-line choice. @parid is
                    // written as N'00000' in the text, @inputType is N'P', @OrderBy is empty, and
                    // @p26 receives @intRowCount. The procedure's page size is fixed at 10, and
                    // the response is paged afterwards with GetPageTable.
                    string sql = $@"   declare @p26 int
                                                    set @p26=3
                                                    exec Wlt_Web_GetSaleDetailReport @chvOperatorID=@LoginID,@startdate=@BeginDate,@enddate=@EndDate,
                                                    @parid=N'00000',@pid=@PIDs,@bid=N'',@dealbid=@BIDs,@eid=@EIDs,@kid=@KIDs,@inputType=N'P',
                                                    @makercode=NULL,@makername=NULL,@chkred=0,@billtype=N'11,45,305,160,215',@did=@DIDs,
                                                    @sid=@SIDs,@explain=N'',@comment=N'',@ptypeproperty=0,@pcid=N'',@isdraft=0,@brandid=N'',
                                                    @OrderBy=N'',@intPageNo=1,@intPageSize=10,@intRowCount=@p26 output
                                            ";
                    // Set 0 holds the detail rows and set 1 the totals row.
                    DataTable[] dataTables = db.ExecuteProcedureEx(sql, paraTemp, null, null, CommandType.Text);
                    if (dataTables[0].Rows.Count > 0)
                    {
                        // Page "0" converts every row; Page n keeps only GetPageTable's slice at
                        // index n - 1.
                        if (int.Parse(paraTemp.Page) != 0)
                            dataTables[0] = GetPageTable(dataTables[0], int.Parse(paraTemp.Page) - 1);
                        dataList = DataTableConverterList<GetSaleDetailReportBackModel>(dataTables[0]);
                    }
                    // BodyList is added only with the totals, so a missing totals row gives an
                    // empty dictionary and success.
                    if (dataTables[1].Rows.Count > 0)
                    {
                        resDictionary.Add("SumQty", dataTables[1].Rows[0]["SumQty"].ToString());
                        resDictionary.Add("SumTotal", dataTables[1].Rows[0]["SumTotal"].ToString());
                        resDictionary.Add("SumMlTotal", dataTables[1].Rows[0]["SumMlTotal"].ToString());
                        resDictionary.Add("SumMlRate", dataTables[1].Rows[0]["SumMlRate"].ToString());
                        resDictionary.Add("BodyList", dataList);
                    }
                }

                return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion

        #region 商品进销存子表查询
        /// <summary>
        /// 查询商品进销存子表数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult GetStockPTypeItemDetailReport()
        {
            //定义出参格式
            GetStockPTypeItemDetailReportOutputDto resDictionary = new GetStockPTypeItemDetailReportOutputDto();
            //参数格式转换
            GetStockPTypeItemDetailReportInputDto inputDto = JsonConvert.DeserializeObject<GetStockPTypeItemDetailReportInputDto>(Param.ToString());
            // Deserializing precedes this try, but the GetTypeID calls and the query run inside
            // it, so their failures become the Error result.
            try
            {
                using (var db = Manger.Resolve<IDbContextFactory>().CreateString(inputDto.ZTDBName))
                {
                    // STypeID, KTypeID and PTypeID go through GetTypeID, with STypeID against
                    // Bas_SType. ETypeID, BeginDate and EndDate are fixed empty strings, and
                    // ReportType and LogType are 0, so no date range comes from the request.
                    // ItemIDs is passed as MainITypeID.
                    var res = db.Query<StockItemDetailReport>("Wlt_Web_GetStockItemDetailReport", new
                    {
                        LoginID = inputDto.LoginID,
                        STypeID = GetTypeID(inputDto.ZTDBName, "Bas_SType", inputDto.STypeID),
                        KTypeID = GetTypeID(inputDto.ZTDBName, "Bas_Stock", inputDto.KTypeID),
                        ETypeID = "",
                        PTypeID = GetTypeID(inputDto.ZTDBName, "Bas_PType", inputDto.PTypeID),
                        BeginDate = "",
                        EndDate = "",
                        MainITypeID = inputDto.ItemIDs,
                        ReportType = 0,
                        LogType = 0
                    }, commandType: global::System.Data.CommandType.StoredProcedure).ToList();
                    // ToList returns a list, so the count decides. With no rows, SumQty and
                    // BodyList keep the output model's initial values, and success is still
                    // returned.
                    if (res != null && res.Count > 0)
                    {
                        // SumQty totals every row's BaseQty, not just the returned page. Each
                        // value is parsed with float.Parse under the current culture, so a null or
                        // non-numeric BaseQty throws and ends in the Error result. The sum is
                        // single precision before ToString.
                        resDictionary.SumQty = res.Sum(x => float.Parse(x.BaseQty)).ToString();
                        // Paging is done in memory with a fixed size of 50. Page "3" skips (3 - 1)
                        // * 50 = 100 rows and takes rows 101 to 150, and a page past the end gives
                        // an empty list. The test compares text, so "00" is not "0": it parses to
                        // 0, Skip(-50) skips nothing, and the first 50 rows are returned.
                        if (inputDto.Page != "0")
                        {
                            resDictionary.BodyList = res.Skip((int.Parse(inputDto.Page) - 1) * 50).Take(50).ToList();
                        }
                        else
                        {
                            // Page "0" returns every row the procedure produced.
                            resDictionary.BodyList = res.ToList();
                        }
                    }
                }
                // Success carries the typed output model, so its property names form the response
                // keys.
                return new ExecuteResult(ApiCode.Success, "查询成功！", resDictionary);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }
        #endregion
    }
}
