/*
 * Loads the subcontract material summary line rows. Query maps the page parameters onto the
 * arguments of Web_SearchSubcontractStockTotalLine in a fresh database context. GetResultTable
 * adds the dwgx unit-conversion text and blanks the unit columns for some rows. AddSummaryItems
 * registers the ini, bq and qm quantity and money columns for totals, and masks money unless the
 * session passes the cost-price check.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Line
{
    [Serializable]
    public class SubcontractStockTotalLineDataProvider : TelriDor.Web.Core.DataProviderQuery.ReportMemoryDataSource<SubcontractStockTotalLinePageParams>
    {
        protected string BillType = "";
        public SubcontractStockTotalLineDataProvider(SubcontractStockTotalLinePageParams argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters param = new TelriDor.DbConnection.SqlDbParameters();
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            // Only the first filters go through AsEmptyIfNull. The code filters and id lists from
            // @SaleOrderBillCode on are passed as they are, so PCID and MaterialBrandid depend on
            // their empty-string defaults in the page parameters.
            param.Add("@Parid", queryParams.Parid.AsEmptyIfNull());
            param.Add("@SIds", queryParams.SID.AsEmptyIfNull());
            param.Add("@DealBIds", queryParams.DealBID.AsEmptyIfNull());
            param.Add("@BIds", queryParams.BID.AsEmptyIfNull());
            param.Add("@OperatorId", SessionManager.EID);

            param.Add("@SaleOrderBillCode", queryParams.SaleOrderBillCode);
            param.Add("@SubcontractTaskBillCode", queryParams.SubcontractTaskBillCode);
            param.Add("@PIDs", queryParams.PID);
            param.Add("@PCIDs", queryParams.PCID);
            param.Add("@BrandIDs", queryParams.BrandID);
            param.Add("@MaterialPids", queryParams.MaterialPid);
            param.Add("@MaterialPcids", queryParams.MaterialPcid);
            param.Add("@MaterialBrandIDs", queryParams.MaterialBrandid);
            // @DisplayZero is an int flag from the page. Unlike the detail query, this query has
            // no red-word, sort or custom-condition arguments.
            param.Add("@DisplayZero", queryParams.DisplayZero);
            param.Add("@BillType", queryParams.BillType);

            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = dbContext.QueryDataTable("Web_SearchSubcontractStockTotalLine", param, commandType: CommandType.StoredProcedure);

                return GetResultTable(dt);
            }
        }
        public override void SetQueryParams(SubcontractStockTotalLinePageParams argument)
        {
            queryParams = argument;
        }
        public DataTable GetResultTable(DataTable dt)
        {
            dt.Columns.Add("dwgx", typeof(String));

            //判断是否启用双计量单位
            bool isUseDoubleUnit = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            foreach (DataRow row in dt.Rows)
            {
                //当有库存，且不启用双计量的时候，双计量单位不显示
                if (!isUseDoubleUnit && row["sonnum"].ToString() != "0")
                {
                    row["bufullname"] = "";
                }
                // dwgx is built from the units as they stand at this point. For example, sonnum 0,
                // kufullname box, rate 12 and bufullname pc give roughly 1box=12pc, and a zero
                // rate gives empty text.
                if (Convert.ToDouble(row["rate"]) == 0)
                {
                    row["dwgx"] = "";
                }
                else
                {
                    row["dwgx"] = "1" + row["kufullname"] + "=" + TelriDor.Web.Config.DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["rate"]), TelriDor.DigitType.TranslateRate) + row["bufullname"];
                }

                // This runs after dwgx is built, so a row with a nonzero sonnum always ends with
                // all three unit columns empty, whatever its rate or the double-unit setting.
                if (Convert.ToDecimal(row["sonnum"]) != 0)
                {
                    row["dwgx"] = "";
                    row["bufullname"] = "";
                    row["kufullname"] = "";
                }
            }
            return dt;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            //数量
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



            //金额
            if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                // Money totals for all four stages are masked with **** unless the session EID is
                // 2 or LIMIT_CHECKCOSTPRICE is set. No further summary overload is called
                // afterward.
                items.Add("initotal","****");
                items.Add("bqaddtotal","****");
                items.Add("bqreducetotal","****");
                items.Add("qmtotal","****");
            }
            else
            {
                items.Add("initotal");
                items.Add("bqaddtotal");
                items.Add("bqreducetotal");
                items.Add("qmtotal");
            }
        }
        public override string reportName()
        {
            return "委外物料汇总线性表";
        }
    }
}
