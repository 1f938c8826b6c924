/*
 * Supplies paged rows and summary totals for a purchase statistics report, grouped by goods or by
 * supplier. Query sends the filters and paging values to Web_StatTypeBuyDetailQuery. It takes the
 * page rows from the first result set and extra gather data from the second, and stores the output
 * totals in sumData. DoSum, AddSummaryItems and ExpandColumns all read that sumData, so they
 * reflect the most recent Query call. The page-param class holds the filters, most of them
 * defaulting to empty strings.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Buy.BuyCount.Detail
{
    [Serializable]
    public class StatTypeBuyDetailBaseDataProvider : ReportSpDataSource<StatTypeBuyDetailBasePageParam>, IPagerDataColumnExpands
    {
        public StatTypeBuyDetailBaseDataProvider(StatTypeBuyDetailBasePageParam param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            IsFirstSkipQuery = false;
        }

        /// <summary>
        /// Only these seven fields are taken from the argument; dates, ids and other filters keep
        /// the values the parameter object already holds.
        /// </summary>
        public override void SetQueryParams(StatTypeBuyDetailBasePageParam argument)
        {
            queryParams.MakerCode = argument.MakerCode;
            queryParams.MakerName = argument.MakerName;
            queryParams.ChkRed = argument.ChkRed;
            queryParams.IsDraft = argument.IsDraft;
            queryParams.IsPass = argument.IsPass;
            queryParams.Billtype = argument.Billtype;
            queryParams.StockTypeIds = argument.StockTypeIds;
        }

        protected override DataTable Query(int first, int count)
        {
            // A count of zero would divide by zero in the page-number calculation below, so it is
            // raised to one row per page.
            if (count == 0)
            {
                count = 1;
            }
            // Page number is derived from the zero-based first row: first=40, count=20 gives
            // ceiling(41/20)=3, and first=0 gives page 1.
            var prms = new SqlDbParameters
            {
                {"@chrInputType",queryParams.InputType},
                {"@chvStartDate",queryParams.StartDate },
{"@chvEndDate",queryParams.EndDate },
{"@parid",queryParams.Parid },
                {"@chvPId",queryParams.Pid},
                {"@chvBID",queryParams.Bid },
                {"@chvdealbid",queryParams.Dealbid },
                {"@chvEID",queryParams.Eid },
{"@chvKId",queryParams.Kid },
{"@chvOperatorID",SessionManager.EID },
{"@arid",queryParams.ARID },
{"@chvComment",queryParams.Comment },
{"@chvExplain",queryParams.Explain },
{"@makercode",queryParams.MakerCode },
{"@makername",queryParams.MakerName },
{"@chkred",queryParams.ChkRed},
{"@chvBilltype",queryParams.Billtype },
{"@chvDid",queryParams.Did },
{"@chvsid",queryParams.Sid },
{"@pcid",queryParams.Pcid },
{"@ispass",queryParams.IsPass },
{"@isdraft",queryParams.IsDraft },
{"@brandid",queryParams.BrandId },
{"@OrderBy",queryParams.OrderBy.AsEmptyIfNull() },
{"@StockTypeIds",queryParams.StockTypeIds },//库存类型
{"@intPageNo", Math.Ceiling((decimal) (first + 1)/count)},
{"@intPageSize", count },
            };
// These output parameters receive the total row count, decimal totals with precision 28 and scale
// 8, and three comma-separated strings for fee columns, summary names and summary values; all are
// read back after execution.
prms.Add("@intRowCount",0,DbType.Int32,direction:ParameterDirection.Output);
prms.Add("@qty",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@munitqty",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);//配送单位数量
prms.Add("@nqty",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);//副单位数量
prms.Add("@total",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@ntotal",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@discounttotal",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@ndiscounttotal",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@taxtotal",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@ntaxtotal",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@discountge",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@ndiscountge",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@taxge",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@ntaxge",0,DbType.Decimal,direction:ParameterDirection.Output,precision:28,scale:8);
prms.Add("@feecolums","",DbType.String,direction:ParameterDirection.Output);
prms.Add("@sumtotalstr","",DbType.String,direction:ParameterDirection.Output);
prms.Add("@sumnamestr","",DbType.String,direction:ParameterDirection.Output);


            DataTable dt;
            DataTable externalGatherData;
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The procedure must return at least two result sets: page rows first, then the
                // extra gather data. It runs with a 120-second timeout.
                var dss = context.ExecuteProcedureEx("Web_StatTypeBuyDetailQuery", prms, timeout: 120);
                dt = dss[0];
                externalGatherData = dss[1];
            }

            // Clearing first means a query with no rows leaves sumData empty. DoSum then reports
            // zero items, and AddSummaryItems falls back to zero totals.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", prms.Get<int>("@intRowCount"));
                sumData.Add("qty", prms.Get<decimal>("@qty"));
                sumData.Add("munitqty", prms.Get<decimal>("@munitqty"));//配送单位数量
                sumData.Add("nqty", prms.Get<decimal>("@nqty"));//副单位数量
                sumData.Add("total", prms.Get<decimal>("@total"));
                sumData.Add("ntotal", prms.Get<decimal>("@ntotal"));
                sumData.Add("discounttotal", prms.Get<decimal>("@discounttotal"));
                sumData.Add("ndiscounttotal", prms.Get<decimal>("@ndiscounttotal"));
                sumData.Add("taxtotal", prms.Get<decimal>("@taxtotal"));
                sumData.Add("ntaxtotal", prms.Get<decimal>("@ntaxtotal"));
                sumData.Add("discountge", prms.Get<decimal>("@discountge"));
                sumData.Add("ndiscountge", prms.Get<decimal>("@ndiscountge"));
                sumData.Add("taxge", prms.Get<decimal>("@taxge"));
                sumData.Add("ntaxge", prms.Get<decimal>("@ntaxge"));
                sumData.Add("feecolums", prms.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", prms.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", prms.Get<string>("@sumnamestr"));
                // Merges the second result set into sumData as head and detail sums, using the
                // user's custom text-sum setting.
                SumDataAdd(sumData, externalGatherData, IsHead: true, IsDetail: true, IsUseDefineTextSum: UserConfigSetting.IsUseDefineTextSum);
            }

            // The item count is set from the output parameter even when the page is empty, so the
            // pager still learns the total.
            SetItemCount(prms.Get<int>("@intRowCount"));

            return dt;
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // Reads the row count stored by Query, defaulting to 0 when nothing was stored.
            itemCount = sumData.GetValue("RowCount", 0);
            return sumData;
        }

        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("munitqty", sumData["munitqty"]);//配送单位数量
                // The secondary-unit quantity is shown only when grouping by goods ("G") and the
                // double-unit setting is on.
                if (queryParams.InputType == "G" && UserConfigSetting.DoubleUnit)
                {
                    items.Add("nqty", sumData["nqty"]);
                }
                items.Add("total", sumData["total"]);
                items.Add("ntotal", sumData["ntotal"]);
                items.Add("discounttotal", sumData["discounttotal"]);
                items.Add("ndiscounttotal", sumData["ndiscounttotal"]);
                items.Add("taxtotal", sumData["taxtotal"]);
                items.Add("ntaxtotal", sumData["ntaxtotal"]);
                items.Add("discountge", sumData["discountge"]);
                items.Add("ndiscountge", sumData["ndiscountge"]);
                items.Add("taxge", sumData["taxge"]);
                items.Add("ntaxge", sumData["ntaxge"]);

                // sumnamestr and sumtotalstr are parallel comma lists: names "A,B" with values
                // "10.5,4" add A=10.5 and B=4, then 费用合计=14.5. Splitting an empty string yields
                // one empty element, so the Any check skips this block when no names came back.
                var columns = sumData.GetValue("sumnamestr", "").Split(',');
                if (columns.Any(a => a != ""))
                {
                    var values = sumData.GetValue("sumtotalstr", "").Split(',');
                    for (int i = 0; i < columns.Length; i++)
                    {
                        items.Add(columns[i], values[i]);
                    }
                    if (values.Length != 0)
                    {
                        items.Add("费用合计", values.Sum(a => decimal.Parse(a)));
                    }
                }
                base.AddSummaryItems(items, sumData, IsHead: true, IsDetail: true, IsUseDefineTextSum: UserConfigSetting.IsUseDefineTextSum);
            }
            else
            {
                items.Add("qty", 0);
                items.Add("munitqty", 0);//配送单位数量
                if (queryParams.InputType == "G" && UserConfigSetting.DoubleUnit)
                {
                    items.Add("nqty", 0);
                }
                items.Add("total", 0);
                items.Add("ntotal", 0);
                items.Add("discounttotal", 0);
                items.Add("ndiscounttotal", 0);
                items.Add("taxtotal", 0);
                items.Add("ntaxtotal", 0);
                items.Add("discountge", 0);
                items.Add("ndiscountge", 0);
                items.Add("taxge", 0);
                items.Add("ntaxge", 0);
            }
        }

        /// <summary>
        /// Builds the dynamic fee columns from the feecolums list left by the last Query. If any
        /// entry is empty, including the case where the whole string is empty, no fee columns are
        /// added. Every entry in the list, including the one added here, is named "Customer". Each
        /// name becomes a caption, with its lowercase form as the data field, so "FeeA" maps to
        /// field "feea".
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            var columns = sumData.GetValue("feecolums", "").Split(',');
            if (columns.Any(a => a == ""))
            {
                columns = new string[] { };
            }


            list.Add(new ColumnExpandInfo());

            foreach (var item in list)
            {
                item.Name = "Customer";
                foreach (var cap in columns)
                {
                    item.Captions.Add(cap);
                    item.DataFields.Add(cap.ToLower());
                }
            }

        }

        /// <summary>
        /// Input type "G" gives 商品采购统计; any other value, including null, gives 供货商采购统计.
        /// </summary>
        public override string reportName()
        {
            string title = "";
            if (queryParams.InputType == "G")
            {
                title = "商品";
            }
            else
            {
                title = "供货商";
            }
            return title + "采购统计";
        }
    }

    /// <summary>
    /// Most string filters default to empty strings. InputType, the dates, Parid, MakerCode,
    /// MakerName and StockTypeIds stay null unless they are set.
    /// </summary>
    [Serializable]
    public class StatTypeBuyDetailBasePageParam : PageBaseParams
    {
        public string InputType { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Pid { get; set; } = "";
        public string Parid { get; set; }
        public string Bid { get; set; } = "";
        public string Dealbid { get; set; }="";
        public string Eid { get; set; } = "";

        public string ARID { get; set; } = "";

        public string Kid { get; set; } = "";

        public string MakerCode { get; set; }
        public string MakerName { get; set; }

        public int ChkRed { get; set; }

        public string Billtype { get; set; } = "";
        public string Did { get; set; } = "";
        public string Sid { get; set; } = "";

        public string Explain { get; set; } = "";

        public string Comment { get; set; } = "";
        public int Ptypeproperty { get; set; }

        public int IsPass { get; set; }

        public int IsDraft { get; set; }

        public string Pcid { get; set; } = "";

        public string BrandId { get; set; } = "";
        public string StockTypeIds { get; set; }    //库存类型
    }
}
