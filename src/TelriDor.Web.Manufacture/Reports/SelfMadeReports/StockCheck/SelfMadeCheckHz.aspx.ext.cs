/*
 * Builds a parameter list from the page filters, runs the check-summary stored procedure once and
 * hands its rows back as a single DataTable. Query reads its filters from queryParams, which
 * SetQueryParams overwrites field by field between queries. AddSummaryItems names the result
 * columns to total. SelfMadeCheckHzPageParam carries the filters and takes OperatorId from the
 * session when built. SelfMadeSerialStockCheckBillModel is a plain property bag with no behaviour.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.Config;


namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockCheck
{
    /// <summary>
    /// Loads the whole check summary in memory from one stored procedure call.
    /// </summary>
    [Serializable]
    public class SelfMadeCheckHzDataProvider: MemoryDataProviderBase<SelfMadeCheckHzPageParam>
    {
        /// <summary>
        /// Passes the session connection-string source and the page filters to the base.
        /// </summary>
        public SelfMadeCheckHzDataProvider(SelfMadeCheckHzPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }


        protected override DataTable  Query()
        {
            var parameters = new SqlDbParameters();
            // The operator sent here is read from the session at query time, not taken from
            // queryParams.OperatorId, so the copied OperatorId has no effect on this query.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@WID", queryParams.WID.AsEmptyIfNull());
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull());
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull());
            parameters.Add("@UserCode", queryParams.UserCode.AsEmptyIfNull());
            parameters.Add("@FullName", queryParams.FullName.AsEmptyIfNull());
            // A null Flag becomes 1 and a null serial-check value becomes -1.
            parameters.Add("@Flag", queryParams.Flag ?? 1);
            // This first @StypeId takes its value from queryParams.Sid, which SetQueryParams never
            // updates, so it keeps whatever the object held when it was created.
            parameters.Add("@StypeId", queryParams.Sid.AsEmptyIfNull());
            parameters.Add("@ifserialcheck", queryParams.ifserialcheck ?? -1);
            // This empty table is replaced by the procedure's result inside the using block.
            DataTable dt = new DataTable();
            // The context is disposed as soon as the call returns, so the table must be fully read
            // before this block ends.
            using (var context = DbContextFactory.Create())
            {
                // "@StypeId" is added a second time here with the user's SID, after the value from
                // the query settings.
                parameters.Add("@StypeId", UserInfoSetting.SID);
                dt = context.QueryDataTable("Gp_SelfMadeCheckHzBill", parameters, commandType: CommandType.StoredProcedure);
            }
            return dt;
        }

        /// <summary>
        /// Copies only the fields listed here; Sid, WFullName and ifserialcheck keep their earlier
        /// values.
        /// </summary>
        public override void SetQueryParams(SelfMadeCheckHzPageParam argument)
        {
            queryParams.WID = argument.WID;
            queryParams.OperatorId = argument.OperatorId;
            queryParams.BillType = argument.BillType;
            queryParams.Flag = argument.Flag;
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
        }

        /// <summary>
        /// These columns get totals in the summary row.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Each name is a column of the procedure's result, listed in groups for the same
            // measure: counted, stock, overflow, loss and count quantities, then the two money
            // columns.
            items.Add("qty");
            items.Add("mqty");
            items.Add("floatqty");//类别物资数量合计

            items.Add("stockmqty");
            items.Add("stockqty");
            items.Add("stockfloatqty");//类别物资库存数量合计

            items.Add("overmqty");
            items.Add("overqty");
            items.Add("overnqty");//报溢主数量合计

            items.Add("losemqty");
            items.Add("loseqty");
            items.Add("losenqty");//报损主数量合计

            items.Add("countmqty");
            items.Add("countqty");
            items.Add("countnqty");

            items.Add("qtymoney");
            items.Add("countmoney");           
        }
    }

        [Serializable]
    public class SelfMadeCheckHzPageParam: PageBaseParams
    {
        /// <summary>
        /// A new parameter object already carries the current session's operator before any filter
        /// is set.
        /// </summary>
        public SelfMadeCheckHzPageParam()
        {
            OperatorId = SessionManager.EID;
        }

        public int OperatorId { get; set; }

        public string BillType { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string UserCode { get; set; }

        public string FullName { get; set; }

        public string Sid { get; set; }
        
        public string WID { get; set; }

        public string WFullName { get; set; }

        /// <summary>
        /// Nullable so that Query can send 1 when no flag was chosen.
        /// </summary>
        public int? Flag { get; set; }

        /// <summary>
        /// Nullable so that Query can send -1 when no choice was made. SetQueryParams never
        /// overwrites this value.
        /// </summary>
        public int? ifserialcheck { get; set; }

    }
    /// <summary>
    /// Holds one serial check line. Qty and NQty stand beside SQty and SNqty as integer quantities,
    /// while GoodsNumber and GoodsCostPrice are decimals.
    /// </summary>
    public class SelfMadeSerialStockCheckBillModel
    {
        public string Serial { get; set; }

        public string StockCheckSerial { get; set; }

        public int WID { get; set; }

        public int PID { get; set; }

        public decimal GoodsCostPrice { get; set; }

        public decimal GoodsNumber { get; set; }
        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        public int SQty { get; set; }

        public int StockCheckID { get; set; }

        public int Qty { get; set; }

        public int newNO { get; set; }

        public int ItemID { get; set; }

        public int NQty { get; set; }
        public int SNqty { get; set; }

    }
}
