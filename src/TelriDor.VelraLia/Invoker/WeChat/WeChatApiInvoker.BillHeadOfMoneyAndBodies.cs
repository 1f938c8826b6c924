/*
 * Answers three WeChat-side queries for one bill, its head with money lines, order detail rows,
 * and product detail rows with their serial numbers, from the account-set database named by
 * ZTDBName. Every method follows the same path: it deserializes the inherited Param JSON into its
 * own request model, looks up a type id through GetTypeID with a quoted BillType, and opens a
 * database context for that account set. It then runs a stored procedure, converts the returned
 * rows into models or dictionaries, and wraps them in an ExecuteResult. An exception inside the
 * try block is logged and turned into a generic error result. The methods share no state beyond
 * the inherited Param, Manger and Logger.
 */
using TelriDor.DbConnection;
using TelriDor.VelraLia.Dto;
using TelriDor.VelraLia.Invoker.Basic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.VelraLia.Invoker.WeChat
{

    public partial class WeChatApiInvoker : BasicInvoker, IBasicInvoker
    {
        #region 获取平台登录人最大可审核单据

        /// <summary>
        /// 微信获取单据审核 头数据和表身数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetCommonBillHeadOfMoney()
        {
            var sql = new StringBuilder();
            var resultDir = new Dictionary<string, object>();
            // Both lists start empty and only one of them is replaced below, depending on
            // BillType, so the other is always returned as an empty list.
            IList<BillMoneyPayDataListBackModel> BillPayDataList = new List<BillMoneyPayDataListBackModel>();
            IList<BillGatherDataListBackModel> BillGatherDataList = new List<BillGatherDataListBackModel>();
            // This default head object is returned unchanged when the first result set has no
            // rows.
            var BillHeadData = new GetCommonBillHeadOfMoneyBackModel();
            //财务
            var apiParam = JsonConvert.DeserializeObject<GetCommonBillHeadOfMoneyModel>(Param.ToString());
            // The Param deserialization above and this GetTypeID lookup run before the try block,
            // so a malformed Param or a failing lookup throws to the caller instead of producing
            // the error result.
            var _param = new { BillNumberID = apiParam.BillNumberID, TypeID = GetTypeID(apiParam.ZTDBName, "Wlt_Sys_BillName", QuoteSqlLiteral(apiParam.BillType)) };
            try
            {
                // The connection string is picked per request from ZTDBName, and the context is
                // disposed when the using block ends, before the result is built.
                using (var conn = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(apiParam.ZTDBName)))
                {

                    // The result is read as two result sets, index 0 for the head and index 1 for
                    // the detail rows, and the indexing below assumes both come back.
                    sql.AppendFormat(@" exec Wlt_Web_GetCommonBillList @BillNumberID=@BillNumberID,@TakeType=2,@BillType=@BillType");

                    var dt = conn.ExecuteProcedureEx(sql.ToString(), _param);
                    if (dt[0].Rows.Count > 0)
                    {
                        // The head result set is converted into a single model.
                        BillHeadData = DataTableConverter<GetCommonBillHeadOfMoneyBackModel>(dt[0]);
                    }

                    if (dt[1].Rows.Count > 0)
                    {
                        // MoneyBill and CashBill rows are read as pay lines, and every other bill
                        // type goes to the gather list.
                        if ((new[] { "MoneyBill", "CashBill" }).Contains((string)apiParam.BillType))
                        {
                            BillPayDataList = DataTableConverterList<BillMoneyPayDataListBackModel>(dt[1]);
                        }
                        else
                        {
                            BillGatherDataList = DataTableConverterList<BillGatherDataListBackModel>(dt[1]);
                        }

                    }

                    // All three keys are always added, so the caller sees the head and both lists
                    // even when one list or both lists are empty.
                    resultDir.Add("BillHeadData", BillHeadData);
                    resultDir.Add("BillGatherDataList", BillGatherDataList);
                    resultDir.Add("BillPayDataList", BillPayDataList);
                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", resultDir);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the caller gets a generic failure text
                // with no data.
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 订单查询，获取净销售数据
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetOrderBillBody()
        {
            var sql = new StringBuilder();
            IList<GetOrderBillBodyBackModel> result = new List<GetOrderBillBodyBackModel>();
            var apiParam = JsonConvert.DeserializeObject<GetOrderBillBodyModel>(Param.ToString());
            // Same parameter building as the head query, and it also runs before the try block.
            var _param = new { BillNumberID = apiParam.BillNumberID, TypeID = GetTypeID(apiParam.ZTDBName, "Wlt_Sys_BillName", QuoteSqlLiteral(apiParam.BillType)) };
            try
            {
                using (var conn = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(apiParam.ZTDBName)))
                {

                    // QueryDataTable reads one table of detail rows, requested with TakeType=3.
                    sql.AppendFormat(@" exec Wlt_Web_GetOrderBillList @billnumberid=@BillNumberID,@TakeType=3,@BillType=@BillType");
                    var dt = conn.QueryDataTable(sql.ToString(), _param);

                    if (dt.Rows.Count > 0)
                    {
                        // Page "0" returns every row, and any other value is a one-based page
                        // number passed on as Page minus one, so Page "3" gives 2. A null or
                        // non-numeric Page makes Int32.Parse throw, and the catch turns that into
                        // the error result.
                        if (apiParam.Page != "0")
                            dt = GetPageTable(dt, Int32.Parse(apiParam.Page) - 1);
                        // With no rows the empty list from above is returned with a success code.
                        result = DataTableConverterList<GetOrderBillBodyBackModel>(dt);
                    }

                }
                return new ExecuteResult(ApiCode.Success, "查询成功！", result);
            }catch(Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// 公共数据接口，表身数据组
        /// </summary>
        /// <returns></returns>
        public ExecuteResult WxGetCommonBillBodyOfPType()
        {
            var sql = new StringBuilder();
            // One dictionary per detail row, filled by hand so that each row can also carry its
            // own nested serial list.
            List<Dictionary<string, object>> bodyResults = new List<Dictionary<string, object>>();
            Dictionary<string, object> bodyResult = null;
            //结构体表身
            IList<BodySerialListModel> BodySerialList = new List<BodySerialListModel>();
            var apiParam = JsonConvert.DeserializeObject<GetCommonBillBodyOfPTypeModel>(Param.ToString());
            var _param = new { BillNumberID = apiParam.BillNumberID, TypeID = GetTypeID(apiParam.ZTDBName, "Wlt_Sys_BillName", QuoteSqlLiteral(apiParam.BillType)) };

            try
            {
                using (var conn = Manger.Resolve<IDbContextFactory>().CreateDbContext(ConnectionUtils.GetConnectionString(apiParam.ZTDBName)))
                {

                    // Same procedure as the head query, but with TakeType=3 and read as a single
                    // table of detail rows.
                    sql.AppendFormat(@" exec Wlt_Web_GetCommonBillList @BillNumberID=@BillNumberID,@TakeType=3,@BillType=@BillType");

                    var dt = conn.QueryDataTable(sql.ToString(), _param);

                    if (dt.Rows.Count > 0)
                    {
                        // Same paging rule as the order query: "0" keeps all rows, and other
                        // values select page Page minus one.
                        if (apiParam.Page != "0")
                            dt = GetPageTable(dt, Int32.Parse(apiParam.Page) - 1);

                        // Each row triggers one more query on the same open connection, so a page
                        // of N rows costs N+1 database round trips, and paging keeps N bounded.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            bodyResult = new Dictionary<string, object>();
                            // Each column is copied as a string. The DataRow indexer throws if a
                            // named column is missing from the procedure output, and a database
                            // null becomes an empty string.
                            bodyResult.Add("BillNumberID", dt.Rows[i]["BillNumberID"].ToString());
                            bodyResult.Add("SourceBillType", dt.Rows[i]["SourceBillType"].ToString());
                            bodyResult.Add("SourceBillNumberID", dt.Rows[i]["SourceBillNumberID"].ToString());
                            bodyResult.Add("SourceDetailID", dt.Rows[i]["SourceDetailID"].ToString());
                            bodyResult.Add("RowNum", dt.Rows[i]["RowNum"].ToString());
                            bodyResult.Add("DetailID", dt.Rows[i]["DetailID"].ToString());
                            bodyResult.Add("GiftType", dt.Rows[i]["GiftType"].ToString());
                            bodyResult.Add("UsedType", dt.Rows[i]["UsedType"].ToString());
                            bodyResult.Add("KIDIn", dt.Rows[i]["KIDIn"].ToString());
                            bodyResult.Add("KTypeCodeIn", dt.Rows[i]["KTypeCodeIn"].ToString());
                            bodyResult.Add("KTypeNameIn", dt.Rows[i]["KTypeNameIn"].ToString());
                            bodyResult.Add("KIDOut", dt.Rows[i]["KIDOut"].ToString());
                            bodyResult.Add("KTypeCodeOut", dt.Rows[i]["KTypeCodeOut"].ToString());
                            bodyResult.Add("KTypeNameOut", dt.Rows[i]["KTypeNameOut"].ToString());
                            bodyResult.Add("CargoIDIn", dt.Rows[i]["CargoIDIn"].ToString());
                            bodyResult.Add("CargoNameIn", dt.Rows[i]["CargoNameIn"].ToString());
                            bodyResult.Add("CargoIDOut", dt.Rows[i]["CargoIDOut"].ToString());
                            bodyResult.Add("CargoNameOut", dt.Rows[i]["CargoNameOut"].ToString());
                            bodyResult.Add("BrandTypeID", dt.Rows[i]["BrandTypeID"].ToString());
                            bodyResult.Add("BrandTypeName", dt.Rows[i]["BrandTypeName"].ToString());
                            bodyResult.Add("PTypeType", dt.Rows[i]["PTypeType"].ToString());
                            bodyResult.Add("GroupPType", dt.Rows[i]["GroupPType"].ToString());
                            bodyResult.Add("GroupProductID", dt.Rows[i]["GroupProductID"].ToString());
                            bodyResult.Add("GroupPID", dt.Rows[i]["GroupPID"].ToString());
                            bodyResult.Add("PID", dt.Rows[i]["PID"].ToString());
                            bodyResult.Add("PTypeID", dt.Rows[i]["PTypeID"].ToString());
                            bodyResult.Add("PTypeCode", dt.Rows[i]["PTypeCode"].ToString());
                            bodyResult.Add("PTypeName", dt.Rows[i]["PTypeName"].ToString());
                            bodyResult.Add("Standard", dt.Rows[i]["Standard"].ToString());
                            bodyResult.Add("Type", dt.Rows[i]["Type"].ToString());
                            bodyResult.Add("Area", dt.Rows[i]["Area"].ToString());
                            bodyResult.Add("GoodsCostOrder", dt.Rows[i]["GoodsCostOrder"].ToString());
                            bodyResult.Add("GoodsNumber", dt.Rows[i]["GoodsNumber"].ToString());
                            bodyResult.Add("ProduceDate", dt.Rows[i]["ProduceDate"].ToString());
                            bodyResult.Add("ValidDate", dt.Rows[i]["ValidDate"].ToString());
                            bodyResult.Add("GoodsCostPrice", dt.Rows[i]["GoodsCostPrice"].ToString());
                            bodyResult.Add("UID", dt.Rows[i]["UID"].ToString());
                            bodyResult.Add("MUID", dt.Rows[i]["MUID"].ToString());
                            bodyResult.Add("UnitRate", dt.Rows[i]["UnitRate"].ToString());
                            bodyResult.Add("UnitName", dt.Rows[i]["UnitName"].ToString());
                            bodyResult.Add("PriceSource", dt.Rows[i]["PriceSource"].ToString());
                            bodyResult.Add("BaseQty", dt.Rows[i]["BaseQty"].ToString());
                            bodyResult.Add("UnitQty", dt.Rows[i]["UnitQty"].ToString());
                            bodyResult.Add("UnitPrice", dt.Rows[i]["UnitPrice"].ToString());
                            bodyResult.Add("Total", dt.Rows[i]["Total"].ToString());
                            bodyResult.Add("NUnitPrice", dt.Rows[i]["NUnitPrice"].ToString());
                            bodyResult.Add("NTotal", dt.Rows[i]["NTotal"].ToString());
                            bodyResult.Add("Discount", dt.Rows[i]["Discount"].ToString());
                            bodyResult.Add("DiscountPrice", dt.Rows[i]["DiscountPrice"].ToString());
                            bodyResult.Add("DiscountTotal", dt.Rows[i]["DiscountTotal"].ToString());
                            bodyResult.Add("NDiscountPrice", dt.Rows[i]["NDiscountPrice"].ToString());
                            bodyResult.Add("NDiscountTotal", dt.Rows[i]["NDiscountTotal"].ToString());
                            bodyResult.Add("TaxRate", dt.Rows[i]["TaxRate"].ToString());
                            bodyResult.Add("TaxPrice", dt.Rows[i]["TaxPrice"].ToString());
                            bodyResult.Add("TaxTotal", dt.Rows[i]["TaxTotal"].ToString());
                            bodyResult.Add("NTaxPrice", dt.Rows[i]["NTaxPrice"].ToString());
                            bodyResult.Add("NTaxTotal", dt.Rows[i]["NTaxTotal"].ToString());
                            bodyResult.Add("TaxMoney", dt.Rows[i]["TaxMoney"].ToString());
                            bodyResult.Add("NTaxMoney", dt.Rows[i]["NTaxMoney"].ToString());
                            bodyResult.Add("SideUID", dt.Rows[i]["SideUID"].ToString());
                            bodyResult.Add("SideUnitRate", dt.Rows[i]["SideUnitRate"].ToString());
                            bodyResult.Add("SideUnitName", dt.Rows[i]["SideUnitName"].ToString());
                            bodyResult.Add("SideUnitQty", dt.Rows[i]["SideUnitQty"].ToString());
                            bodyResult.Add("Comment", dt.Rows[i]["Comment"].ToString());
                            // BillType is passed raw here and binds as @BillType, unlike the
                            // quoted literal used for the type lookup. The batch maps BillType to
                            // a BillTypeID through Wlt_Sys_BillName and finds that id's serial
                            // detail table in Sys_BillName. It builds the table name into dynamic
                            // SQL, while BillNumberID and this row's DetailID stay sp_executesql
                            // parameters. Serial rows come back with ShowOrder as RowNum and
                            // Remarks1 as Comment.
                            var config = new { BillNumberID = apiParam.BillNumberID, BillType = apiParam.BillType, DetailID = dt.Rows[i]["DetailID"].ToString() };
                            //构件表身结构体数据
                            var dt1 = conn.QueryDataTable(@"
                                DECLARE @SerialDetailTable VARCHAR(100);
                                DECLARE @BillModule VARCHAR(100);--1,销售类,2采购类,3仓储类,5,往来类,6财务类,7会员类
                                DECLARE @billtypeid VARCHAR(max);
                                DECLARE @SerialSql NVARCHAR(max);
                                SELECT @billtypeid=BillTypeID FROM Wlt_Sys_BillName WHERE BillType=@BillType
                                SELECT @SerialDetailTable=SerialDetailTable,@BillModule=BillModule FROM dbo.Sys_BillName WHERE BillType=@billtypeid;	
                                SET @SerialSql=N'SELECT ShowOrder AS RowNum,Serial,Remarks1 AS Comment  FROM '+@SerialDetailTable+N' WHERE BillNumberID=@BillNumberID and BillDetailID=@DetailID';
                                EXEC sp_executesql @SerialSql,N'@BillNumberID NVARCHAR(max),@DetailID NVARCHAR(max)',@BillNumberID,@DetailID;", config);

                            // A new list is created for each row, so a row without serials gets an
                            // empty list instead of the previous row's list.
                            BodySerialList = new List<BodySerialListModel>();
                            if (dt1.Rows.Count > 0)
                            {
                                BodySerialList = DataTableConverterList<BodySerialListModel>(dt1);
                            }

                            // The serial list is stored as an object value, so each row's
                            // dictionary carries its serials as a nested collection.
                            bodyResult.Add("BodySerialList", BodySerialList);
                            bodyResults.Add(bodyResult);
                        }



                    }
                }
                // When the procedure yields no rows, an empty list is returned with a success
                // code.
                return new ExecuteResult(ApiCode.Success, "查询成功！", bodyResults);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                return new ExecuteResult(ApiCode.Error, "查询失败，请确认后重试！");
            }
        }

        /// <summary>
        /// Turns a value into a single-quoted SQL string literal, in the form passed to GetTypeID
        /// by all three queries.
        /// </summary>
        private static string QuoteSqlLiteral(string value)
        {
            // Embedded quotes are doubled and null becomes an empty literal, so ab'c gives 'ab''c'
            // and null gives ''.
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }
        #endregion
    }

}
