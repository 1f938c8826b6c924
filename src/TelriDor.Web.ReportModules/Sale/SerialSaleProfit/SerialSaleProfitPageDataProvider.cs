/*
 * Acts as the paged data source for the serial-number sales gross profit report. Query maps
 * queryParams onto one of two stored procedures, chosen by searchType. A searchType of 1 runs the
 * details procedure, which returns per-fee names and totals as comma-separated strings, and any
 * other value returns a single fee total. Query stores the row count and the totals from output
 * parameters in private fields. AddSummaryItems and ExpandColumns read those fields, so they
 * reflect the most recent Query call and only make sense after it has run.
 */
using System;
using System.Linq;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using TelriDor;
using TelriDor.Web.Config;

namespace TelriDor.Web.ReportModules.Sale.SerialSaleProfit
{
    [Serializable]
    public class SerialSaleProfitPageDataProvider : SpDataProviderBase<SerialSaleProfitPage_DataProviderParams>, IPagerDataColumnExpands
    {
        /// <summary>
        /// The connection string comes from the session, and firstSkipQuery defaults to true before
        /// it is passed to the base class.
        /// </summary>
        public SerialSaleProfitPageDataProvider(SerialSaleProfitPage_DataProviderParams pageParams, bool firstSkipQuery = true)
            : base(ConnectionUtils.GetSessionConnectionString, pageParams, firstSkipQuery)
        {
        }



        /// <summary>
        /// Replaces the whole parameter object, and the next Query reads every filter from it.
        /// </summary>
        public override void SetQueryParams(SerialSaleProfitPage_DataProviderParams arguemnt)
        {
            this.queryParams = arguemnt;
        }

        /// <summary>
        /// 毛利合计
        /// </summary>
        private decimal profitTotal
        {
            // Set from the @ProfitTotal output on every Query and reported as "grossprofit".
            get;
            set;
        }
        /// <summary>
        /// 费用合计
        /// </summary>
        private decimal totalFee
        {
            // Set only when searchType is not 1, so in detail mode it keeps its previous value,
            // which starts at 0.
            get;
            set;
        }
        /// <summary>
        /// 销售合计
        /// </summary>
        private decimal saleTotal
        {
            get;
            set;
        }
        /// <summary>
        /// 成本合计
        /// </summary>
        private decimal buyTotal
        {
            get;
            set;
        }
        /// <summary>
        /// 费用集合，以逗号分割
        /// </summary>
        private string feecolums
        {
            // Holds fee column names from the details procedure, which ExpandColumns splits on
            // commas to build columns.
            get;
            set;
        }
        /// <summary>
        /// 合计集合，以逗号分割
        /// </summary>
        private string sumtotalstr
        {
            // Holds comma-separated fee totals that line up by position with the names in
            // sumnamestr.
            get;
            set;
        }
        /// <summary>
        /// 富用名称集合，以逗号分割
        /// </summary>
        private string sumnamestr
        {
            get;
            set;
        }


        /// <summary>
        /// Reads only the first sort order. Returns empty when there is none or when it sorts on an
        /// expanded base-info column. Otherwise it filters the field name, wraps it in brackets and
        /// appends " desc" when descending, so "saleprice" descending becomes "[saleprice] desc".
        /// </summary>
        private string getOrderColumn()
        {
            DataOrder dataOrder = Orders == null || Orders.Length == 0 ? null : Orders[0];
            if (dataOrder == null)
            {
                return string.Empty;
            }

            if (dataOrder.BaseInfoExpand == true)
            {
                return String.Empty;
            }
            var str = SqlHelper.FilterField(dataOrder.DataField);
            str = "[" + str + "]";
            if (dataOrder.Ascending == false)
            {
                str += " desc";
            }
            return str;
        }

        /// <summary>
        /// Returns " asc " or " desc " with surrounding spaces, and defaults to ascending when
        /// there is no order or when the order is on an expanded base-info column.
        /// </summary>
        private string getOrderBy()
        {
            DataOrder dataOrder = Orders == null || Orders.Length == 0 ? null : Orders[0];
            if (dataOrder == null)
            {
                return " asc ";
            }
            if (dataOrder.BaseInfoExpand == true)
            {
                return " asc ";
            }
            string by = "";
            if (dataOrder.Ascending == false)
            {
                by = " desc ";
            }
            else
            {
                by = " asc ";
            }
            return by;
        }

        protected override System.Data.DataTable Query(int first, int count)
        {
         
            // Printing or exporting forces a page size of 999999999, so everything comes back on
            // one page.
            if (IsReporting)
            {
                count = 999999999;
            }
            // Turns the zero-based row offset into a 1-based page number: first=0 with count=20
            // gives ceil(1/20)=1, and first=20 gives ceil(21/20)=2. The 1M keeps the division
            // decimal, and a count of zero or less gives page 0.
            var pageIndex = count <= 0 ? 0 : Convert.ToInt32(Math.Ceiling((first + 1M) / count));

            var session = IocInstance.Resolve<ITelriDorSession>();
            var operatorCode = session.UserId;

            var option = new SqlDbParameters();

            option.Add("@startDate", queryParams.StartDate);
            option.Add("@endDate", queryParams.EndDate);
            option.Add("@OperatorID", operatorCode);
            option.Add("@PageIndex", pageIndex);
            option.Add("@PageSize", count);
            option.Add("@SID", queryParams.SID);
            option.Add("@Brandid",queryParams.BrandID);
            option.Add("@PID", queryParams.PID);
            option.Add("@PCID", queryParams.PCID);
            option.Add("@DealBID", queryParams.DealBID);
            option.Add("@EID", queryParams.EID);
            option.Add("@BuyEID", queryParams.Buyhander);
            option.Add("@KID", queryParams.KID);
            option.Add("@ItemID", queryParams.ItemID);
            option.Add("@serial", queryParams.Serial);
            // The column comes from getOrderColumn and may already include " desc", while the
            // direction comes from queryParams.OrderBy, with null sent as empty.
            option.Add("@OrderColumn", getOrderColumn());
            option.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull());
            option.Add("@RowCount", 0, DbType.Int32, ParameterDirection.Output);   
            option.Add("@Remarks1", queryParams.Remarks1);
            option.Add("@Remarks2", queryParams.Remarks2);
            option.Add("@ProfitTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            option.Add("@BuyTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            option.Add("@SaleTotal", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            string sproc = "Web_QuerySerialSaleProfit"; 

            // Each procedure's output parameters must be declared here, because they are read back
            // by name after the call.
            if (queryParams.searchType == 1)
            {
                option.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
                option.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
                option.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);
                sproc = "Web_QuerySerialSaleProfitDetails";
            }
            else
            {
                option.Add("@totalfee", 0, DbType.Decimal, ParameterDirection.Output, null, 28, 8);
            }
            // Opens a report connection for the session's tenant and disposes of it when the query
            // is done.
            using (var db = IocInstance.Resolve<IDbContextFactory>().CreateModuleConn_Report(session.TenantId, ComponentInReport.Report))
            {
                var topResult = db.QueryDataTable(sproc, option, null, null, CommandType.StoredProcedure);
                // Output values are only available after QueryDataTable returns, so they are read
                // here.
                int rowCount = option.Get<int>("@RowCount");
                profitTotal = option.Get<decimal>("@ProfitTotal");
                
                if (queryParams.searchType == 1)
                {
                    feecolums = option.Get<string>("@feecolums");
                    sumtotalstr = option.Get<string>("@sumtotalstr");
                    sumnamestr = option.Get<string>("@sumnamestr");
                }
                else
                {
                    totalFee = option.Get<decimal>("@totalfee");
                }              
                // Gives the pager the full row count from the procedure rather than the number of
                // rows on this page.
                SetItemCount(rowCount);
                return topResult;
            }

        }


        /// <summary>
        /// Always adds "grossprofit" and "totalfee". In detail mode it adds each fee name with its
        /// total at the same index, then "费用合计" as their sum. For example, names "a,b" with totals
        /// "10.5,2" add a=10.5, b=2 and 费用合计=12.5.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            base.AddSummaryItems(items, sumData);

            items.Add("grossprofit", profitTotal);
            items.Add("totalfee", totalFee);
            if (queryParams.searchType == 1)
            {
                var totalnames = sumnamestr.Split(',');
                // An empty name string splits into a single "", so no fee items are added.
                if (totalnames.Any(a => a != ""))
                {
                    var totalvalues = sumtotalstr.Split(',');
                    for (int i = 0; i < totalnames.Length; i++)
                    {
                        items.Add(totalnames[i], totalvalues[i]);
                    }
                    if (totalvalues.Length>0)
                    {
                        // Each total is a string, so it is parsed to decimal for the sum, while
                        // the per-fee items above keep the raw strings.
                        items.Add("费用合计", totalvalues.Sum(a=>decimal.Parse(a)));
                    }
                }
            }
        }


        #region  扩展栏目功能，补充基于业务的栏目
        /// <summary>
        /// 扩展列
        /// </summary>
        /// <param name="list">字段集合</param>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // In detail mode this adds one entry and names every entry in the list "Customer",
            // including any that were already there. It then gives each entry one caption and one
            // lower-cased data field per fee, so "Freight,Pack" gives fields "freight" and "pack".
            if (queryParams.searchType == 1)
            {
                var feecolums2 = feecolums.Split(',');
                // If any piece is empty, for example when the string is "", no fee columns are
                // added at all.
                if (feecolums2.Any(a => a == ""))
                {
                    feecolums2 = new string[] { };
                }
                
                list.Add(new ColumnExpandInfo());
                foreach (var coll in list)
                {
                    coll.Name = "Customer";
                    foreach (var item in feecolums2)
                    {
                        coll.Captions.Add(item);
                        coll.DataFields.Add(item.ToLower());
                    }

                }
            }
            else
            {
                // Outside detail mode the "Customer" entry is added with no fee columns.
                list.Add(new ColumnExpandInfo());
                foreach (var coll in list)
                {
                    coll.Name = "Customer";
                }
            }
        }
        #endregion



    }

}
