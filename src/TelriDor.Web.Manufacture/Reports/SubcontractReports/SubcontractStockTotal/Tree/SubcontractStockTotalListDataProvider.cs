/*
 * Loads the subcontract material summary tree in memory. Query binds the page's filter values as
 * SQL parameters and runs the stored procedure Web_SearchSubcontractStockTotalList on the session
 * connection. It then passes the table through GetResultTable, which adds a unit-relation text
 * column and blanks the unit texts on rows with a nonzero sonnum. AddSummaryItems lists the
 * columns that get totals, and masks the four amount totals unless the operator may see cost
 * prices.
 */
using System;
using System.Web;
using TelriDor.Web.Core;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using System.Data;
using TelriDor.DbConnection;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Tree
{
    /// <summary>
    /// 查询委外物料汇总树形表的结果集
    /// </summary>
    [Serializable]
	public class SubcontractStockTotalListDataProvider : ReportMemoryDataSource<SubcontractStockTotalListPageParams>
    {
        protected string BillType = "";
        //构造方法
        public SubcontractStockTotalListDataProvider(SubcontractStockTotalListPageParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true) { }        

        #region 报表运行方法
        /// <summary>
        /// 委外物料汇总树形表
        /// </summary>
		protected override DataTable Query()
        {
            var builder = new SqlDbParameters();
           builder.Add("@StartDate", queryParams.StartDate); 
           builder.Add("@EndDate", queryParams.EndDate); 
           // The ID-list filters are wrapped in AsEmptyIfNull, while the bill codes and the
           // product and material filters below are bound as they stand.
           builder.Add("@Parid", queryParams.Parid.AsEmptyIfNull()); 
           builder.Add("@SIds", queryParams.SID.AsEmptyIfNull()); 
           builder.Add("@DealBIds", queryParams.DealBID.AsEmptyIfNull()); 
           builder.Add("@BIds", queryParams.BID.AsEmptyIfNull()); 
           // The operator comes from the session, not from the page parameters.
           builder.Add("@OperatorId", SessionManager.EID);
           builder.Add("@SaleOrderBillCode", queryParams.SaleOrderBillCode); 
           builder.Add("@SubcontractTaskBillCode", queryParams.SubcontractTaskBillCode); 
           builder.Add("@PIDs", queryParams.PID); 
           builder.Add("@PCIDs", queryParams.PCID); 
           builder.Add("@BrandIDs", queryParams.BrandID); 
           builder.Add("@MaterialPids", queryParams.MaterialPid); 
           builder.Add("@MaterialPcids", queryParams.MaterialPcid); 
           builder.Add("@MaterialBrandIDs", queryParams.MaterialBrandid); 
           builder.Add("@BillType", queryParams.BillType); 
            // A context is created from the session connection string for each query and disposed
            // of once the table has been read.
            using (var context = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>(ConnectionUtils.GetSessionConnectionString).Create())
            {
                var reDt = context.QueryDataTable("Web_SearchSubcontractStockTotalList", builder, null, null, CommandType.StoredProcedure);
                // GetResultTable changes reDt in place by adding a column and rewriting cells, so
                // its return value is not needed here.
                GetResultTable(reDt);
                return reDt;
            }
        }
        #endregion


        /// <summary>
        /// Adds the string column dwgx and fills it row by row. Because the column is added, the
        /// table must not already have a dwgx column.
        /// </summary>
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", System.Type.GetType("System.String"));
            var isShowMultiUnit = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            foreach (DataRow item in dt.Rows)
            {
                // This compares the text of sonnum, so a value such as "0.00" counts as nonzero
                // here, while the decimal check below treats it as zero.
                if (!isShowMultiUnit && item["sonnum"].ToString() != "0")
                {
                    item["bufullname"] = "";
                }

                // A zero rate gives an empty dwgx. Otherwise rate must convert to a number.
                if (Convert.ToDouble(item["rate"]) == 0)
                {
                    item["dwgx"] = "";
                }
                else
                {
                  // Builds "1" + kufullname + "=" + formatted rate + bufullname. For example,
                  // kufullname "box", rate 12 and bufullname "pcs" give "1box=12pcs", with the
                  // digits of 12 shaped by FormaDigit for TranslateRate.
                  item["dwgx"] = $"1{item["kufullname"]}={Web.Config.DigitConfigSetting.FormaDigit(Convert.ToDecimal(item["rate"]), DigitType.TranslateRate)}{item["bufullname"]}";
                }

                // Rows with a nonzero sonnum lose all three unit texts, whatever the rate or the
                // double-unit setting.
                if (Convert.ToDecimal(item["sonnum"]) != 0)
                {
                    item["dwgx"] = "";
                    item["bufullname"] = "";
                    item["kufullname"] = "";
                }
            }

            return dt;
        }


        public override void SetQueryParams(SubcontractStockTotalListPageParams argument)
        {
            // Query reads queryParams, so this must be set before Query runs.
            queryParams = argument;
        }

        /// <summary>
        /// 增加统计
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // The twelve quantity columns from here on are totalled for every operator. Only the
            // four amount columns below depend on permissions.
            items.Add("iniqty");           
            items.Add("inikqty");            
            items.Add("inifloatqty");
            items.Add("bqaddqty");            
            items.Add("bqaddkqty");            
            items.Add("bqaddfloatqty");
            items.Add("bqreduceqty");            
            items.Add("bqreducekqty");            
            items.Add("bqreducefloatqty");            
            items.Add("qmqty");
            items.Add("qmkqty");          
            items.Add("qmfloatqty");

            // The amount totals show "****" unless the operator ID is 2 or LIMIT_CHECKCOSTPRICE is
            // granted.
            if (SessionManager.EID != 2 && !Web.Config.LimitSetting.LIMIT_CHECKCOSTPRICE)
            { 
                items.Add("initotal", "****"); 
                items.Add("bqaddtotal", "****"); 
                items.Add("bqreducetotal", "****"); 
                items.Add("qmtotal", "****"); 
            }
            else
            {
                items.Add("initotal");
                items.Add("bqaddtotal");
                items.Add("bqreducetotal");
                items.Add("qmtotal");
            }
        }

        public override string reportName() { return "委外物料汇总树形表"; }
    }
}
