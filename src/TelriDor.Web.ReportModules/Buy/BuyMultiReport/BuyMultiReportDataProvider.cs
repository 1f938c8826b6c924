/*
 * Runs the stored procedure GP_Buy_MultiReport for one page of a multi-dimension purchase report
 * and turns its output parameters into summary-row totals and extra fee columns. Query builds the
 * inputs from queryParams and converts the row offset into a page number. It then runs the
 * procedure, refills the shared sumData from the output parameters and sets the item count. DoSum,
 * AddSummaryItems and ExpandColumns all read that sumData, so they reflect whatever the last Query
 * call stored. Amount totals are masked unless the operator id is 2 or LIMIT_CHECKCOSTPRICE is
 * set.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;
using System.Linq;
using DbType = System.Data.DbType;

namespace TelriDor.Web.ReportModules.Buy.BuyMultiReport
{
    [Serializable]
    public class BuyMultiReportDataProvider : SpDataProviderBase<BuyMultiReportPageParams>, IPagerDataColumnExpands
    {
        
        protected string Parid
        {
            get;
            set;
        }
        public BuyMultiReportDataProvider(BuyMultiReportPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            Parid = "00000";
        }
        /// <summary>
        /// Query reads queryParams when it runs, so values set here take effect on the next page
        /// fetch.
        /// </summary>
        public override void SetQueryParams(BuyMultiReportPageParams argument)
        {
            queryParams = argument;
        }
        protected override DataTable Query(int first, int count)
        {
            var sqlParams = new SqlDbParameters();
            sqlParams.Add("@datBeginDate", queryParams.StartDate);              //datetime,--开始日期
            sqlParams.Add("@@datEndDate", queryParams.EndDate);                 //datetime,--结束日期
            sqlParams.Add("@strPCTypeID", queryParams.PCTypeID);                //varchar(50),--供应商分类
            sqlParams.Add("@strPTypeID", queryParams.PTypeID);                  //varchar(1000),--商品ID
            sqlParams.Add("@strBrandID", queryParams.BrandID);                  //varchar(1000),--品牌ID
            sqlParams.Add("@ispass", queryParams.IsPass);                    //int,--业务状态设置 (0 不设置 1生效 2锁定 3失效)
            sqlParams.Add("@intIncludeDraft", queryParams.IsDraft);           //int,--草稿单
            sqlParams.Add("@strDealBTypeID", queryParams.DealBTypeID);          //varchar(1000),    --成交部门
            sqlParams.Add("@strETypeID", queryParams.ETypeID);                  //varchar(1000),--业务人员
            sqlParams.Add("@strKTypeID", queryParams.KTypeID);                  //varchar(1000),--仓库               
            sqlParams.Add("@strDTypeID", queryParams.DTypeID);                  //varchar(50),--账册
            sqlParams.Add("@strBillType", queryParams.Billtype);                //nvarchar(4000),--单据类型(001订购单)
            sqlParams.Add("@strExplain", queryParams.Explain);                  //nvarchar(4000)--业务备注
            sqlParams.Add("@strComment", queryParams.Comment);                  //nvarchar(4000),    --订单备注
            sqlParams.Add("@intIfBuyZero", queryParams.ChkXs);                //int ,          --0销售 1购货 2进货退货
            sqlParams.Add("@intDimension1", queryParams.Dimension1);            //int,--多维度查询维度1（）
            sqlParams.Add("@intLevel1", queryParams.Level1);                   //int,--多维度查询级别1 （0：单据级，1：商品级）
            sqlParams.Add("@intDimension2", queryParams.Dimension2);            //int,--多维度查询维度2（供应商1，商品3）
            sqlParams.Add("@intLevel2", queryParams.Level2);                   //int,--多维度查询级别2 （0：单据级，1：商品级）
            // The operator id comes from the session, not from the page parameters.
            sqlParams.Add("@intOPID", SessionManager.EID);                             //int,--操作员ID
            sqlParams.Add("@strOrder", string.Empty);                    //varchar(50),--order by后面的语句,这里暂时没用
            sqlParams.Add("@StockTypeIds", queryParams.StockTypeIds);
            // A zero page size is sent as 1, which also keeps the page-number division below from
            // dividing by zero.
            if (count == 0)
            {
                count = 1;
            }
            // Converts the zero-based row offset into a 1-based page number, rounding up. For
            // example, first=40 and count=20 give ceiling(41/20)=3, and first=10 with count=20
            // gives ceiling(11/20)=1.
            sqlParams.Add("@intPageNo", Math.Ceiling((decimal)(first + 1) / count));                          //int,--页码
            sqlParams.Add("@intPageSize", count);                       //int,--页面大小
            sqlParams.Add("@intNeedSumUp", queryParams.NeedSumUp);                                    //@intNeedSump int --是否需要统计小计
            // The procedure overwrites these output values, and they are read back by name through
            // Get<T> after execution.
            sqlParams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);   //out,--记录的条数         
            sqlParams.Add("@intPageCount", 0, DbType.Int32, ParameterDirection.Output);    //out,--分页

            // Decimal outputs with precision 28 and scale 8 are copied into sumData below under
            // shorter keys.
            sqlParams.Add("@decQty", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);           //decimal(28,8) OUT,  数量合计
            sqlParams.Add("@decMQty", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);          //decimal(28,8) OUT,  大单位合计数量合计
            sqlParams.Add("@decFloatQty", 0, DbType.Decimal, ParameterDirection.Output, 28, 8); //decimal(28,8) OUT,  浮动数量合计
            sqlParams.Add("@decZeroQty", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);      //decimal(28,8) OUT,   开单数量合计
            sqlParams.Add("@decGiftQty", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);      //decimal(28,8) OUT,  赠品合计
            sqlParams.Add("@decTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);        //decimal(28,8) OUT,   含税金额合计
            sqlParams.Add("@decNTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);      //decimal(28,8) OUT,  未税金额合计
            sqlParams.Add("@decDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8); //decimal(28,8) OUT,  折扣合计(含税)
            sqlParams.Add("@decNDiscountTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);  //decimal(28,8) OUT,   折扣合计(未税)
            sqlParams.Add("@decTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);        //decimal(28,8) OUT,   税额合计(含税)
            sqlParams.Add("@decNTaxTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);       //decimal(28,8) OUT,   未税税额合计
            sqlParams.Add("@decDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);  //decimal(28,8) OUT,   折扣后金额合计(含税)
            sqlParams.Add("@decNDiscountedTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);  //decimal(28,8) OUT,   折扣后金额合计(未税)
            sqlParams.Add("@decTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);       //decimal(28,8) OUT,   折扣且税后金额合计
            sqlParams.Add("@decNTaxedTotal", 0, DbType.Decimal, ParameterDirection.Output, 28, 8);      //decimal(28,8) OUT,  未税折扣且税后金额合计

            // These three string outputs hold comma-separated lists: fee column names, fee totals
            // and fee summary names. ExpandColumns and AddSummaryItems split them.
            sqlParams.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            sqlParams.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            sqlParams.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);

            DataTable dt;
            // The context is created for this call and disposed once the table has been loaded.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dt = dbContext.QueryDataTable("GP_Buy_MultiReport", sqlParams, null, 60 * 60, CommandType.StoredProcedure, true);
            }
            // sumData is cleared on every call so totals from an earlier page or filter do not
            // remain. When the page has no rows it stays empty, so AddSummaryItems writes zeros
            // and ExpandColumns adds no fee columns.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {
                sumData.Add("RowCount", sqlParams.Get<int>("@intRowCount"));
                sumData.Add("Qty", sqlParams.Get<decimal>("@decQty"));
                sumData.Add("MQty", sqlParams.Get<decimal>("@decMQty"));
                sumData.Add("FloatQty", sqlParams.Get<decimal>("@decFloatQty"));
                sumData.Add("ZeroQty", sqlParams.Get<decimal>("@decZeroQty"));
                sumData.Add("GiftQty", sqlParams.Get<decimal>("@decGiftQty"));
                sumData.Add("Total", sqlParams.Get<decimal>("@decTotal"));
                sumData.Add("NTotal", sqlParams.Get<decimal>("@decNTotal"));
                sumData.Add("DiscountTotal", sqlParams.Get<decimal>("@decDiscountTotal"));
                sumData.Add("NDiscountTotal", sqlParams.Get<decimal>("@decNDiscountTotal"));
                sumData.Add("TaxTotal", sqlParams.Get<decimal>("@decTaxTotal"));
                sumData.Add("NTaxTotal", sqlParams.Get<decimal>("@decNTaxTotal"));
                sumData.Add("DiscountedTotal", sqlParams.Get<decimal>("@decDiscountedTotal"));
                sumData.Add("NDiscountedTotal", sqlParams.Get<decimal>("@decNDiscountedTotal"));
                sumData.Add("TaxedTotal", sqlParams.Get<decimal>("@decTaxedTotal"));
                sumData.Add("NTaxedTotal", sqlParams.Get<decimal>("@decNTaxedTotal"));

                sumData.Add("feecolums", sqlParams.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", sqlParams.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", sqlParams.Get<string>("@sumnamestr"));
            }
            // The item count comes from the output row count even when the returned page is empty.
            SetItemCount(sqlParams.Get<int>("@intRowCount"));
            return dt;
        }
        /// <summary>
        /// Returns the same sumData that Query filled. The count falls back to 0 when RowCount is
        /// absent, which happens after an empty page.
        /// </summary>
        protected override IHashObject DoSum(out int itemCount)
        {
            itemCount = sumData.GetValue("RowCount", 0);
            return sumData;
        }
        /// <summary>
        /// Builds the summary row from sumData. A non-empty sumData yields totals, optional fee
        /// items and a grand fee total. An empty one yields zeros for the fixed keys only.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            if (sumData.Count > 0)
            {
                // Only the amount totals are masked as "****". The quantities below are shown in
                // either case.
                if (SessionManager.EID != 2 && !LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    items.Add("total", "****");
                    items.Add("ntotal", "****");
                    items.Add("discounttotal", "****");
                    items.Add("ndiscounttotal", "****");
                    items.Add("taxtotal", "****");
                    items.Add("ntaxtotal", "****");
                    items.Add("discountedtotal", "****");
                    items.Add("ndiscountedtotal", "****");
                    items.Add("taxedtotal", "****");
                    items.Add("ntaxedtotal", "****");
                }
                else
                {
                    items.Add("total", sumData["Total"]);
                    items.Add("ntotal", sumData["NTotal"]);
                    items.Add("discounttotal", sumData["DiscountTotal"]);
                    items.Add("ndiscounttotal", sumData["NDiscountTotal"]);
                    items.Add("taxtotal", sumData["TaxTotal"]);
                    items.Add("ntaxtotal", sumData["NTaxTotal"]);
                    items.Add("discountedtotal", sumData["DiscountedTotal"]);
                    items.Add("ndiscountedtotal", sumData["NDiscountedTotal"]);
                    items.Add("taxedtotal", sumData["TaxedTotal"]);
                    items.Add("ntaxedtotal", sumData["NTaxedTotal"]);
                }
                items.Add("qty", sumData["Qty"]);
                items.Add("mqty", sumData["MQty"]);
                items.Add("zeroqty", sumData["ZeroQty"]);
                items.Add("giftqty", sumData["GiftQty"]);
                items.Add("floatqty", sumData["FloatQty"]);

                // Splitting an empty string gives one empty entry, so when no fee names come back
                // the fee block is skipped.
                var names = sumData.GetValue("sumnamestr", "").Split(',');
                if (names.Any(a => a != ""))
                {
                    var tocalS = sumData.GetValue("sumtotalstr", "").Split(',');
                    // Names and totals are paired by index, so the totals string needs at least as
                    // many comma entries as the names string. Each total must also parse as a
                    // decimal for the sum below.
                    for (var i = 0; i < names.Length; i++)
                    {
                        items.Add(names[i], tocalS[i]);
                    }
                    if (tocalS.Length > 0)
                    {
                        // Adds the fee totals under one extra key. For example, "1.5,2" gives 3.5.
                        items.Add("费用合计", tocalS.Sum(a => decimal.Parse(a)));
                    }
                }
            }
            else
            {
                // No sums were produced, so every fixed key is reported as 0 and no fee items are
                // added.
                items.Add("qty", 0);
                items.Add("mqty", 0);
                items.Add("floatqty", 0);
                items.Add("zeroqty", 0);
                items.Add("giftqty", 0);
                items.Add("total", 0);
                items.Add("ntotal", 0);
                items.Add("discounttotal", 0);
                items.Add("ndiscounttotal", 0);
                items.Add("taxtotal", 0);
                items.Add("ntaxtotal", 0);
                items.Add("discountedtotal", 0);
                items.Add("ndiscountedtotal", 0);
                items.Add("taxedtotal", 0);
                items.Add("ntaxedtotal", 0);
            }
            // The base class is called in both branches, after this method's own items are in
            // place.
            base.AddSummaryItems(items, sumData);
        }
        /// <summary>
        /// Appends one new ColumnExpandInfo, then names every entry in the list "Customer",
        /// including any added earlier. Each fee name is appended to every entry as a caption and,
        /// lower-cased, as a data field. For example, "Freight,Tax" gives captions Freight and Tax
        /// and fields freight and tax.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            var names = sumData.GetValue("feecolums", "").Split(',');
            // If any entry is empty, all fee columns are dropped. This covers the no-data case ""
            // and also lists such as "A,,B" or "A,B,".
            if (names.Any(a => a == ""))
            {
                names = new string[] { };
            }
            list.Add(new ColumnExpandInfo());
            foreach (ColumnExpandInfo item in list)
            {
                item.Name = "Customer";
                foreach (var v in names)
                {
                    item.Captions.Add(v);
                    item.DataFields.Add(v.ToLower());
                }
            }
        }
    }
}
