/*
 * A report data source that runs the Web_GetSeachOrderbill stored procedure for one bill and
 * shapes the grid around the result. Query fills the table and stores four comma-separated output
 * strings in sumData. AddSummaryItems and ExpandColumns later read that shared state to add
 * per-fee summary items and dynamic columns. Because sumData is only refilled by Query, those two
 * methods must run after Query; otherwise they see empty strings and add no fee columns.
 */
using JalviTec.ORM;

using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using TelriDor.Web.ReportModules.Common.ShowSortCondition;
using TelriDor.Web.ReportModules.Common.StatisticsInvoice;

namespace TelriDor.Web.ReportModules.Common.SearchOrder.SearchOrderBill
{
    [Serializable]
    public class SearchOrderBillDataDetailProvider : ReportMemoryDataSource<SearchOrderBillPageParam>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Holds the output strings from the last Query, keyed feecolums, Capationcolums,
        /// sumtotalstr and sumnamestr. It stays empty until a Query returns rows.
        /// </summary>
        protected IHashObject sumData = new HashObject();
        /// <summary>
        /// Takes the session connection-string getter as the base's connection source and hands the
        /// page parameters to the base.
        /// </summary>
        public SearchOrderBillDataDetailProvider(SearchOrderBillPageParam queryParams)
            :
            base(
            TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString,
            queryParams,
            true)
        { }

        #region DbPagerDataSource<SearchOrderBillPageParam> 成员

        /// <summary>
        /// Sends four filter inputs and four output parameters. The outputs are read back from
        /// param after the using block ends.
        /// </summary>
        protected override System.Data.DataTable Query()
        {
            var param = new SqlDbParameters();

            param.Add("@BillType", queryParams.BillType);
            param.Add("@BillNumberID", queryParams.BillNumberID);
            param.Add("@BillQcState", queryParams.BillQcState);
            param.Add("@PqSendState", queryParams.PqSendState);
            // The four outputs start empty and come back as comma-separated lists; the later
            // Split(',') calls rely on that format.
            param.Add("@feecolums", "", System.Data.DbType.String, ParameterDirection.Output);//过滤字段
            param.Add("@Capationcolums", "", System.Data.DbType.String, ParameterDirection.Output);//过滤字段
            param.Add("@sumtotalstr", "", System.Data.DbType.String, ParameterDirection.Output);//费用列
            param.Add("@sumnamestr", "", System.Data.DbType.String, ParameterDirection.Output);//费用列
            DataTable data = new DataTable();

            // A context is created for each query and disposed right after the procedure call.
            using (var context = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                data = context.QueryDataTable(
                    "Web_GetSeachOrderbill", param, null, null, CommandType.StoredProcedure);
            }
            // Cleared on every call so that column lists from an earlier bill never carry over;
            // with zero rows the outputs are ignored and sumData stays empty.
            sumData.Clear();
            if (data.Rows.Count > 0)
            {
                sumData.Add("feecolums", param.Get<string>("@feecolums"));
                sumData.Add("Capationcolums", param.Get<string>("@Capationcolums"));
                sumData.Add("sumtotalstr", param.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", param.Get<string>("@sumnamestr"));
            }
            return data;
        }

        #endregion

        /// <summary>
        /// A null argument keeps the current parameters instead of clearing them.
        /// </summary>
        public override void SetQueryParams(SearchOrderBillPageParam argument)
        {
            if (argument == null)
                return;
            this.queryParams = argument;
        }

        /// <summary>
        /// Adds the fixed quantity and money items, then one item per fee name from the last Query,
        /// so the result depends on Query having run.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            #region 添加合计项/统计列
            items.Add("mqty");
            items.Add("floatqty");
            items.Add("total");
            items.Add("discounttotal");
            items.Add("taxmoney");
            items.Add("taxtotal");
            items.Add("nmprice");
            items.Add("ntotal");
            items.Add("ndiscounttotal");
            items.Add("ntaxmoney");
            items.Add("ntaxtotal");
            items.Add("reachqty");
            items.Add("backqty");
            items.Add("pqreachqty");
            items.Add("pqreachfloatqty");
            items.Add("qcreachqty");
            items.Add("qcreachfloatqty");
            items.Add("pqqualifiedqty");
            items.Add("pqqualifiedfloatqty");
            items.Add("pqconcessionqty");
            items.Add("pqconcessionfloatqty");
            items.Add("pqrejectqty");
            items.Add("pqrejectfloatqty");



            // With sumnamestr "a,b", both a and b become summary items. An empty string splits to
            // one empty element, which the Any check rejects.
            string[] namescolum = sumData.GetValue<string>("sumnamestr", "").Split(',');
            if (namescolum.Any(a => a != ""))
            {
                string[] totalscolum = sumData.GetValue<string>("sumtotalstr", "").Split(',');
                foreach (var clum in namescolum)
                {

                    items.Add(clum);   //费用名称列
                }
                // Split always returns at least one element, so this test passes whenever fee
                // names exist and adds the fee total item.
                if (totalscolum.Length > 0)
                {
                    items.Add("费用合计");
                }
            }
            base.AddSummaryItems(items, false, true, TelriDor.Web.Config.UserConfigSetting.IsUseDefineTextSum);


            #endregion


        }

        /// <summary>
        /// Appends one entry and then gives every entry in the list the name Customer, the
        /// lower-cased fee fields and the captions in order. Any entries already in the list get
        /// the same fields appended to them.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            #region 添加动态列
            string[] feecolums = sumData.GetValue<string>("feecolums", "").Split(',');
            string[] Capationcolums = sumData.GetValue<string>("Capationcolums", "").Split(',');
            // If any element is empty, the whole list is dropped; for example, "a,,b" or "" yields
            // no dynamic fields at all.
            if (feecolums.Any(a => a == ""))
            {
                feecolums = new string[] { };
            }
            if (Capationcolums.Any(a => a == ""))
            {
                Capationcolums = new string[] { };
            }
            list.Add(new ColumnExpandInfo());
            foreach (ColumnExpandInfo info in list)
            {
                info.Name = "Customer";
                foreach (string field in feecolums)
                {
                    info.DataFields.Add(field.ToLower());
                }
                foreach (string caption in Capationcolums)
                {
                    info.Captions.Add(caption);
                }
            }
            #endregion
        }
        /// <summary>
        /// Bill type 300 maps to report "300"; every other type, such as 301 or 0, maps to "301".
        /// </summary>
        public override string reportName()
        {
            if (this.queryParams.BillType != 300)
            {
                return "301";
            }
            return "300";
        }
        public override string GetReportType()
        {
            return "bill";
        }
        public override int GetType()
        {
            return 2;

        }
    }
}
