/*
 * Loads bill data for a source-bill selection page as a DataTable by calling stored procedures.
 * Query chooses one path: when IsDetail is set it loads line details for the selected bills;
 * otherwise it maps the bill type code to a buy, sale or retail list procedure, and each of these
 * gets the same page filters. SetQueryParams writes new filter values into the instance's
 * parameter object between queries. GetType and reportName read that same object, so they reflect
 * whatever was last set. Each query opens its own database context from the inherited factory and
 * disposes it before returning.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 源单向导页面结果
    /// </summary>
    [Serializable]
    public class SelectSourceBillDataProvider : ReportMemoryDataSource<SelectSourceBillPageParam>
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="queryParams"></param>
        public SelectSourceBillDataProvider(SelectSourceBillPageParam queryParams) 
            : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        /// <summary>
        /// 查询数据库原始数据集
        /// </summary>
        /// <returns></returns>
        protected override System.Data.DataTable Query()
        {
            // This empty table is the fallback: if BillType is in none of the three lists below,
            // Query returns a table with no columns and no rows rather than null.
            System.Data.DataTable dt = new System.Data.DataTable();
            if (queryParams.IsDetail)
            {

                // Returning here means the bill type lists below are never checked for a detail
                // request, so detail loading works for any bill type.
                dt = GetSourceDetail();
                return dt;
            }
            else
            {
                // The three code lists share no value, so at most one of these ifs matches. They
                // are not chained with else, but none can overwrite another's result. For example,
                // a BillType whose value is 144 runs only BuyIndexQuery, and 215 runs only
                // RetailIndexQuery. BillType is cast to int because the lists hold raw numbers.
                if (new List<int> { 6, 34, 144, 146, 161 }.Contains((int)queryParams.BillType))  
                {
                    dt = BuyIndexQuery();

                }

                if (new List<int> { 11, 12, 45, 46, 140 ,142,160 }.Contains((int)queryParams.BillType))  
                {
                    dt = SaleIndexQuery();

                }

                if (new List<int> { 215 }.Contains((int)queryParams.BillType))
                {
                    dt = RetailIndexQuery();

                }
            }
            return dt;
        }

        /// <summary>
        /// Builds the same filter set as SaleIndexQuery and BuyIndexQuery and differs only in the
        /// procedure it calls. A new filter must be added to all three methods and copied in
        /// SetQueryParams, or it will silently be ignored on some paths.
        /// </summary>
        private System.Data.DataTable RetailIndexQuery()
        {
            SqlDbParameters sqlparameters = new SqlDbParameters();
            sqlparameters.Add("@BillType", queryParams.BillType);
            sqlparameters.Add("@OldBillType", queryParams.OldBillType);
            sqlparameters.Add("@chvBeginDate", queryParams.StartDate);
            sqlparameters.Add("@chvEndDate", queryParams.EndDate);
            sqlparameters.Add("@AID", queryParams.AreaId.AsEmptyIfNull());
            sqlparameters.Add("@BID", queryParams.BID.AsEmptyIfNull());
            sqlparameters.Add("@CID", queryParams.CID);
            sqlparameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            sqlparameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            sqlparameters.Add("@KID", queryParams.KID.AsEmptyIfNull());
            sqlparameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            sqlparameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            sqlparameters.Add("@SID", queryParams.SID);
            sqlparameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            sqlparameters.Add("@OperatorID", queryParams.OperatorID);
            sqlparameters.Add("@IsInit", queryParams.IsInit);
            sqlparameters.Add("@explain", queryParams.Explain);
            sqlparameters.Add("@comment", queryParams.Comment);
            sqlparameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            sqlparameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            sqlparameters.Add("@billcode", queryParams.BillCode.AsEmptyIfNull());


            // The context lives only for this one call, and the using block disposes it even when
            // the procedure throws. The DataTable is handed back fully filled.
            using (var db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable("Gp_QueryBill_RetailSourceBill", sqlparameters, null, null, System.Data.CommandType.StoredProcedure);
            }

        }

        /// <summary>
        /// Sends SID exactly as it is, so a null SID reaches the procedure unchanged. BuyIndexQuery
        /// handles this case differently.
        /// </summary>
        private System.Data.DataTable SaleIndexQuery()
        {
            SqlDbParameters sqlparameters = new SqlDbParameters();
            sqlparameters.Add("@BillType", queryParams.BillType);
            sqlparameters.Add("@OldBillType", queryParams.OldBillType);
            sqlparameters.Add("@chvBeginDate", queryParams.StartDate);
            sqlparameters.Add("@chvEndDate", queryParams.EndDate);
            sqlparameters.Add("@AID", queryParams.AreaId.AsEmptyIfNull());
            sqlparameters.Add("@BID", queryParams.BID.AsEmptyIfNull());
            sqlparameters.Add("@CID", queryParams.CID);
            sqlparameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            sqlparameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            sqlparameters.Add("@KID", queryParams.KID.AsEmptyIfNull());
            sqlparameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            sqlparameters.Add("@SID", queryParams.SID);
            sqlparameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            sqlparameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            sqlparameters.Add("@OperatorID", queryParams.OperatorID);
            sqlparameters.Add("@IsInit", queryParams.IsInit);
            sqlparameters.Add("@explain", queryParams.Explain);
            sqlparameters.Add("@comment", queryParams.Comment);
            sqlparameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            sqlparameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());
            sqlparameters.Add("@billcode", queryParams.BillCode.AsEmptyIfNull());


            // Same per-call context pattern as the retail query, here running the sale list
            // procedure.
            using (var db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable("Gp_QueryBill_SaleSourceBill", sqlparameters, null, null, System.Data.CommandType.StoredProcedure);
            }
        }
        private System.Data.DataTable BuyIndexQuery()
        {
            SqlDbParameters sqlparameters = new SqlDbParameters();
            sqlparameters.Add("@BillType", queryParams.BillType);
            sqlparameters.Add("@OldBillType", queryParams.OldBillType);
            sqlparameters.Add("@chvBeginDate", queryParams.StartDate);
            sqlparameters.Add("@chvEndDate", queryParams.EndDate);
            sqlparameters.Add("@AID", queryParams.AreaId.AsEmptyIfNull());
            sqlparameters.Add("@BID", queryParams.BID.AsEmptyIfNull());
            sqlparameters.Add("@CID", queryParams.CID);
            sqlparameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());
            sqlparameters.Add("@EID", queryParams.EID.AsEmptyIfNull());
            sqlparameters.Add("@KID", queryParams.KID.AsEmptyIfNull());
            sqlparameters.Add("@PID", queryParams.PID.AsEmptyIfNull());
            // SID is nullable, and in this method a null SID is sent as 0. The sale and retail
            // queries pass it without a default.
            sqlparameters.Add("@SID", queryParams.SID ?? 0);
            sqlparameters.Add("@DID", queryParams.DID.AsEmptyIfNull());
            sqlparameters.Add("@Maker", queryParams.Maker.AsEmptyIfNull());
            sqlparameters.Add("@OperatorID", queryParams.OperatorID);
            sqlparameters.Add("@IsInit", queryParams.IsInit);
            sqlparameters.Add("@explain", queryParams.Explain);
            sqlparameters.Add("@comment", queryParams.Comment);
            sqlparameters.Add("@billcode", queryParams.BillCode.AsEmptyIfNull());
            sqlparameters.Add("@Remarks", queryParams.Remarks.AsEmptyIfNull());
            sqlparameters.Add("@DiyConditon", queryParams.DiyConditon.AsEmptyIfNull());


            using (var db = this.DbContextFactory.Create())
            {
                // Runs the buy list procedure.
                return db.QueryDataTable("Gp_QueryBill_BuySourceBill", sqlparameters, null, null, System.Data.CommandType.StoredProcedure);
            }

        }

        /// <summary>
        /// 设置查询参数
        /// </summary>
        /// <param name="queryParams"></param>
        public override void SetQueryParams(SelectSourceBillPageParam queryParams)
        {
            // Copies only the filter fields listed here. OperatorID, IDs and IsDetail keep
            // their earlier values on this instance.
            this.queryParams.BillType = queryParams.BillType;
            // Assigns into the existing queryParams object instead of replacing it, so any other
            // code holding that same object also sees the new values.
            this.queryParams.OldBillType = queryParams.OldBillType;
            this.queryParams.StartDate = queryParams.StartDate;
            this.queryParams.EndDate = queryParams.EndDate;
            this.queryParams.SID = queryParams.SID;
            this.queryParams.CID = queryParams.CID;
            this.queryParams.DealBID = queryParams.DealBID;
            this.queryParams.BID = queryParams.BID;
            this.queryParams.DID = queryParams.DID;
            this.queryParams.KID = queryParams.KID;
            this.queryParams.EID = queryParams.EID;
            this.queryParams.Maker = queryParams.Maker;
            this.queryParams.IsInit = queryParams.IsInit;
            this.queryParams.Comment = queryParams.Comment;
            this.queryParams.Explain = queryParams.Explain;
            this.queryParams.BillCode = queryParams.BillCode;
            this.queryParams.AreaId = queryParams.AreaId;
            this.queryParams.PID = queryParams.PID;
            this.queryParams.Remarks = queryParams.Remarks;
            // Besides the fields left out here, nothing is cleared. A field set on an earlier call
            // stays set until a later call overwrites it.
            this.queryParams.DiyConditon = queryParams.DiyConditon;
        }

        /// <summary>
        /// 获取明细
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetSourceDetail()
        {
            // Unlike the list queries, this takes no dates or filter IDs. It sends only the bill
            // type, the selected IDs, PID, operator and remarks. Every bill type, buy and retail
            // included, goes to the same detail procedure.
            SqlDbParameters sqlparameters = new SqlDbParameters();
            sqlparameters.Add("@BillType", queryParams.BillType);
            // IDs is the only source of which bills to expand. SetQueryParams never copies it, so
            // it must already be set on this instance before a detail query.
            sqlparameters.Add("@BillNumberIDs", queryParams.IDs);
            sqlparameters.Add("@pid", queryParams.PID.AsEmptyIfNull());
            sqlparameters.Add("@OperatorID", queryParams.OperatorID);
            sqlparameters.Add("@Remarks", queryParams.Remarks);


            using (var db = this.DbContextFactory.Create())
            {
                return db.QueryDataTable("Gp_QueryBill_SaleSourceBillDetail", sqlparameters, null, null, System.Data.CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 获取报表类型
        /// </summary>
        /// <returns></returns>
        public override string GetReportType()
        {
            // A constant that does not depend on any query parameter.
            return "bill";
        }

        /// <summary>
        /// 获取类型
        /// </summary>
        /// <returns></returns>
        public override int GetType()
        {
            // Follows the same IsDetail flag that Query branches on, so the value always matches
            // the kind of table Query just built: 2 for the detail table and 1 for the list table.
            if (queryParams.IsDetail)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        ///取报表名称
        /// </summary>
        /// <returns></returns>
        public override string reportName()
        {
            // BuyApplyOrder is matched on the new BillType, but every other case is keyed on
            // OldBillType. Changing BillType alone therefore changes the result only for this one
            // type.
            if (this.queryParams.BillType == Models.BillType.BuyApplyOrder)
            {
                // Returns a fixed pair of codes in one comma-separated string instead of a single
                // number.
                return "11,35";
            }
            // Concatenating with an empty string turns the enum's integer value into text. For
            // example, an OldBillType whose value is 11 yields "11".
            return (int)this.queryParams.OldBillType + "";
        }

    }
}
