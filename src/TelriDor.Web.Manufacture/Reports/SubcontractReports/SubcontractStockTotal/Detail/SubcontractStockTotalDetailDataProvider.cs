/*
 * Loads the subcontract material summary detail rows for the report grid. Query turns the page
 * parameters into stored procedure arguments, calls Web_SearchSubcontractStockTotalDetail in a
 * fresh database context, and passes the table to GetResultTable. GetResultTable adds a readable
 * unit-conversion column. AddSummaryItems chooses which columns get totals and masks the money
 * totals unless the session passes the cost-price check.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractStockTotal.Detail
{
    [Serializable]
    public class SubcontractStockTotalDetailDataProvider : TelriDor.Web.Core.DataProviderQuery.ReportMemoryDataSource<SubcontractStockTotalDetailPageParams>
    {
        protected string BillType = "";
        public SubcontractStockTotalDetailDataProvider(SubcontractStockTotalDetailPageParams argument)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, argument, false)
        {
        }

        protected override DataTable Query()
        {
            TelriDor.DbConnection.SqlDbParameters param = new TelriDor.DbConnection.SqlDbParameters();
            // String filters go through AsEmptyIfNull, while the dates, the int flags and
            // DiyConditon are passed as they are.
            param.Add("@StartDate", queryParams.StartDate);
            param.Add("@EndDate", queryParams.EndDate);
            param.Add("@Parid", queryParams.Parid.AsEmptyIfNull());
            param.Add("@SIds", queryParams.SID.AsEmptyIfNull());
            param.Add("@DealBIds", queryParams.DealBID.AsEmptyIfNull());
            param.Add("@BIds", queryParams.BID.AsEmptyIfNull());
            // @OperatorId is the logged-in session's EID. The separate @EID argument below is a
            // filter value taken from the page parameters.
            param.Add("@OperatorId", SessionManager.EID);

            param.Add("@SaleOrderBillCode", queryParams.SaleOrderBillCode.AsEmptyIfNull());
            param.Add("@SubcontractTaskBillCode", queryParams.SubcontractTaskBillCode.AsEmptyIfNull());
            param.Add("@PIDs", queryParams.PID.AsEmptyIfNull());
            param.Add("@PCIDs", queryParams.PCID.AsEmptyIfNull());
            param.Add("@BrandIDs", queryParams.BrandID.AsEmptyIfNull());
            param.Add("@MaterialPids", queryParams.MaterialPid.AsEmptyIfNull());
            param.Add("@MaterialPcids", queryParams.MaterialPcid.AsEmptyIfNull());
            param.Add("@MaterialBrandIDs", queryParams.MaterialBrandid.AsEmptyIfNull());
            param.Add("@showRedWord", queryParams.ShowRedWord);
            param.Add("@BillType", queryParams.BillType.AsEmptyIfNull());
            param.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull());
            param.Add("@EID", queryParams.EID.AsEmptyIfNull());
            param.Add("@DID", queryParams.DID.AsEmptyIfNull());
            param.Add("@ShowYuLiang", queryParams.ShowYuLiang);
            param.Add("@OrderField", queryParams.OrderField.AsEmptyIfNull());
            param.Add("@Explain", queryParams.Explain.AsEmptyIfNull());
            param.Add("@Comment", queryParams.Comment.AsEmptyIfNull());
            param.Add("@OrderType", queryParams.OrderType);
            param.Add("@diyconditon", queryParams.DiyConditon);

            using (IDbContext dbContext = TelriDor.Web.FrameWorks.IocInstance.Resolve<IDbContextFactory>().Create())
            {
                DataTable dt = dbContext.QueryDataTable("Web_SearchSubcontractStockTotalDetail", param, commandType: CommandType.StoredProcedure);

                return GetResultTable(dt);
            }
        }
        public override void SetQueryParams(SubcontractStockTotalDetailPageParams argument)
        {
            queryParams = argument;
        }
        public DataTable GetResultTable(DataTable dt)
        {
            // Adds the display column dwgx. The procedure's result must supply rate, kufullname
            // and bufullname, and must not already contain a dwgx column, since DataTable rejects
            // duplicate column names.
            dt.Columns.Add("dwgx", typeof(String));

            //判断是否启用双计量单位
            bool isUseDoubleUnit = TelriDor.Web.Config.UserConfigSetting.DoubleUnit;
            foreach (DataRow row in dt.Rows)
            {

                // A zero rate leaves dwgx empty. Otherwise the text reads as one main unit equals
                // rate sub-units: kufullname box, rate 12 and bufullname pc give roughly
                // 1box=12pc, with the digits following FormaDigit's TranslateRate setting.
                if (Convert.ToDouble(row["rate"]) == 0)
                {
                    row["dwgx"] = "";
                }
                else
                {
                    row["dwgx"] = "1" + row["kufullname"] + "=" + TelriDor.Web.Config.DigitConfigSetting.FormaDigit(Convert.ToDecimal(row["rate"]), TelriDor.DigitType.TranslateRate) + row["bufullname"];
                }
            }
            return dt;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            //数量
            items.Add("bqaddqty");
            items.Add("bqaddkqty");
            items.Add("bqaddfloatqty");
            items.Add("bqreduceqty");
            items.Add("bqreducekqty");
            items.Add("bqreducefloatqty");

            //金额
            if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
            {
                // Unless the session EID is 2 or LIMIT_CHECKCOSTPRICE is set, money totals are
                // registered with the mask **** instead of a value.
                items.Add("bqaddtotal", "****");
                items.Add("bqreducetotal", "****");
            }
            else
            {
                items.Add("bqaddtotal");
                items.Add("bqreducetotal");
            }

            // The quantity and money items are registered first. The four-argument overload then
            // receives the collection along with IsUseDefineTextSum from user config.
            this.AddSummaryItems(items, false, true,UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "委外物料汇总明细表";
        }
        public override int GetType()
        {
            // Fixed value 3 handed back to the base report source.
            return 3;
        }
    }
}
