/*
 * Supplies the purchase summary detail report. When the report is opened from the menu or with no
 * bill types, the data provider first fills its parameters with month-to-date defaults. It then
 * runs one of two stored procedures, chosen by InputType. The procedure's three output strings are
 * kept in sumData, and they shape both the summary row, which gains one item per fee name plus a
 * fee total, and the expanded columns, which gain one caption and field per fee column. sumData is
 * cleared on every query and refilled only when rows come back, so AddSummaryItems and
 * ExpandColumns reflect the latest query.
 */
using System;
using System.Linq;
using System.Data;
using Galbenia.Web;
using Newtonsoft.Json;
using Galbenia.Web.Ajax;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.DataProviderQuery;
using DbType = System.Data.DbType;


namespace TelriDor.Web.ReportModules.Buy.BuySummaryDetailed
{
    [Serializable]
    public class BuySummaryDetailedDataProvider : ReportMemoryDataSource<BuySummaryDetailedPagaParams>,
        IPagerDataColumnExpands
    {
        /// <summary>
        /// Holds the fee column list, fee totals and fee names output by the last query; it stays
        /// empty until a query returns rows.
        /// </summary>
        protected IHashObject sumData = new HashObject();

        public BuySummaryDetailedDataProvider(BuySummaryDetailedPagaParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

            IsFirstSkipQuery = false;

            // Opening from the menu, or with no bill type chosen, skips the first query and resets
            // the parameters to product input, the current month-to-date range and the default
            // bill type list; otherwise the incoming dates and filters are kept.
            if (queryParams.IsMenu || string.IsNullOrEmpty(queryParams.BillType))
            {
                IsFirstSkipQuery = true;
                queryParams.InputType = "P";
                queryParams.StartDate = UserConfigSetting.MothFirstDay;
                queryParams.EndDate = UserConfigSetting.NowDate;
                queryParams.BillType = "11,45,305,160,215";

            }
        }


        #region 重载方法

        /// <summary>
        /// Copies only the maker, bill type, audit, draft, red-entry and sort settings from the
        /// request; dates and all other filters in queryParams keep their current values.
        /// </summary>
        public override void SetQueryParams(BuySummaryDetailedPagaParams argument)
        {
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.BillType = argument.BillType;
            queryParams.IsPass = argument.IsPass;
            queryParams.isdraft = argument.isdraft;
            queryParams.ChkRed = argument.ChkRed == null ? 0 : argument.ChkRed;
            queryParams.SortField = argument.SortField.AsEmptyIfNull();
        }


        protected override DataTable Query()
        {
            var sp = new SqlDbParameters();
            sp.Add("@chvOperatorID", SessionManager.EID);
            sp.Add("@chvStartDate", queryParams.StartDate);
            sp.Add("@chvENDDate", queryParams.EndDate);

            sp.Add("@chvPID", queryParams.Pid);
            sp.Add("@chvBID", queryParams.Bid);
            sp.Add("@chvEID", queryParams.Eid);
            sp.Add("@chvKID", queryParams.Kid);
            sp.Add("@chvDID", queryParams.Did);
            sp.Add("@chvSID", queryParams.Sid);
            sp.Add("@chvdealbid", queryParams.Dealbid);
            sp.Add("@Parid", queryParams.Parid);

            sp.Add("@sortfield", queryParams.SortField);

            sp.Add("@MakerCode", queryParams.UserCode);
            sp.Add("@MakerName", queryParams.FullName);
            sp.Add("@chvBilltype", queryParams.BillType);
            sp.Add("@chvExplain", queryParams.Explain);
            sp.Add("@chvComment", queryParams.Comment);
            sp.Add("@chvpcid", queryParams.Pcid);
            sp.Add("@ispass", queryParams.IsPass);
            sp.Add("@isdraft", queryParams.isdraft);
            sp.Add("@chkred", queryParams.ChkRed);
            sp.Add("@brandid", queryParams.BrandId);
            sp.Add("@arid", queryParams.ARID);

            // These three outputs are filled by the procedure and are read into sumData once the
            // query has returned rows.
            sp.Add("@feecolums", "", DbType.String, ParameterDirection.Output);
            sp.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output);
            sp.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output);
            sp.Add("@StockTypeIds", queryParams.StockTypeIds);

            sp.Add("@searchType", queryParams.searchType);

            sp.Add("@OnlyShowGift", queryParams.OnlyShowGift);

            // 单号筛选
            sp.Add("@chvBillCode", queryParams.BillCode);

            // 单表查询方式（true 显示合计，false 不显示）
            sp.Add("@DisplaySum", queryParams.DisplaySum);

            sp.Add("@DisplaySum", queryParams.DisplaySum);

            var dt = new DataTable();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // G and any other value, including P and null, run the product procedure with the
                // custom condition; J runs the supplier procedure, which receives no
                // custom-condition parameter.
                switch (queryParams.InputType)
                {
                    case "G":
                        sp.Add("@DiyConditon", queryParams.DiyConditon);

                        dt = dbContext.QueryDataTable("Web_PTypeBuySumarryQuery",
                            sp,
                            commandTimeout: 120);
                        break;
                    case "J":
                        dt = dbContext.QueryDataTable("Web_BTypeBuySumarryQuery",
                            sp,
                            commandTimeout: 120);
                        break;

                    default:
                        sp.Add("@DiyConditon", queryParams.DiyConditon);

                        dt = dbContext.QueryDataTable("Web_PTypeBuySumarryQuery",
                            sp,
                            commandTimeout: 120);
                        break;
                }
            }
            // Cleared first so that a query with no rows leaves no fee names or columns from an
            // earlier run.
            sumData.Clear();
            if (dt.Rows.Count > 0)
            {

                sumData.Add("feecolums", sp.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", sp.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", sp.Get<string>("@sumnamestr"));
            }
            return dt;
        }


        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("qty");
            items.Add("mqty");

            // The floating quantity is summed only when double units are enabled.
            if (UserConfigSetting.DoubleUnit) items.Add("floatqty");

            items.Add("total");
            items.Add("ntotal");
            items.Add("discounttotal");
            items.Add("ndiscounttotal");
            items.Add("taxtotal");
            items.Add("ntaxtotal");
            items.Add("discountge");
            items.Add("ndiscountge");
            items.Add("taxge");
            items.Add("ntaxge");
            items.Add("totalinmoney");


            // With no query output, the default empty string splits into a single empty entry, so
            // no fee items are added.
            var sumnameList = sumData.GetValue("sumnamestr", "")
                .Split(',');


            if (sumnameList.Any(a => a != ""))
            {

                var sumList = sumData.GetValue("sumtotalstr", "")
                    .Split(',');

                // Each fee name becomes its own summary item; for example, a name string of "a,b"
                // adds a and b.
                for (var i = 0; i < sumnameList.Length; i++)
                {
                    items.Add(sumnameList[i]);

                }

                // Split always returns at least one element, so the fee total item is added
                // whenever any fee name is present.
                if (sumList.Length > 0)
                {
                    items.Add("费用合计");
                }

            }

            // Passes the collection to the base overload together with the user's custom-text-sum
            // setting.
            AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        public void ExpandColumns(ColumnExpandInfoList list)
        {
            // Splitting the default empty string yields one empty entry; any empty entry drops the
            // whole list, so no fee columns are added.
            var feecolumnsList = sumData.GetValue("feecolums", "").Split(',');
            if (feecolumnsList.Any(a => a == ""))
            {
                feecolumnsList = new string[] { };
            }

            // One new entry is added, then every entry in the list, including any that were
            // already there, is named Customer and given the fee captions; each data field is the
            // caption in lowercase, so Freight maps to freight.
            list.Add(new ColumnExpandInfo());
            foreach (var a in list)
            {
                a.Name = "Customer";
                foreach (var feecolumns in feecolumnsList)
                {
                    a.Captions.Add(feecolumns);
                    a.DataFields.Add(feecolumns.ToLower());
                }
            }

        }


        #region 页面标题，此处用于日志信息

        public override string reportName()
        {

            return "采购汇总明细表";
        }


        #endregion

        #endregion
    }

    /// <summary>
    /// String filters default to empty, IsPass to 1 and isdraft to 0, so unset filters reach the
    /// procedures as those values, while Parid, SortField, UserCode, FullName and StockTypeIds have
    /// no initializer and stay null until set.
    /// </summary>
    [Serializable]
    public class BuySummaryDetailedPagaParams : PageBaseParams
    {
        /// <summary>
        /// 查询类型为： 
        /// 查询供应商（J）/查询商品（P）/组合查询（G）
        /// </summary>
        public string InputType { get; set; }
        /// <summary>
        /// Dates are passed to the procedures as strings; they stay null unless the request sets
        /// them or the provider's menu defaults fill them.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string Pid { get; set; } = "";
        public string Bid { get; set; } = "";
        public string Dealbid { get; set; } = "";
        public string Eid { get; set; } = "";
        public string Kid { get; set; } = "";
        public string BillType { get; set; } = "";
        public string Did { get; set; } = "";
        public string Sid { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Pcid { get; set; } = "";
        public string Parid { get; set; }
        public string SortField { get; set; }

        public string UserCode { get; set; }
        public string FullName { get; set; }
        public int ChkRed { get; set; }
        public int IsPass { get; set; } = 1; //审核

        public int Ptypeproperty { get; set; }

        public int isdraft { get; set; } = 0;

        public string BrandId { get; set; } = "";

        public string ARID { get; set; } = "";

        //0单品 1单品组合 4
        public string StockTypeIds { get; set; }

        public int searchType { get; set; }

        /// <summary>
        /// 仅显示赠品
        /// </summary>
        public bool OnlyShowGift { get; set; }

        /// <summary>
        /// 平台是否默认打开菜单平台
        /// </summary>
        public bool IsMenu { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; } = "";

        /// <summary>
        /// 自定义条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

        /// <summary>
        /// 单表查询方式（true 显示合计，false 不显示）
        /// </summary>
        public bool DisplaySum { get; set; }
    }

}
