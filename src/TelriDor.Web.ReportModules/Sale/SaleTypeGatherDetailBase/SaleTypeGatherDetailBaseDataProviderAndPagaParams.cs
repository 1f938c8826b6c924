/*
 * Runs a sales summary-detail report by choosing one of several stored procedures from InputType
 * and passing the filters held in SaleTypeGatherDetailBasePagaParams. For the "B", "E" and default
 * branches, the procedure also returns three output strings: fee columns, fee totals and summary
 * names. Query saves these in sumData. AddSummaryItems and ExpandColumns then read sumData to add
 * dynamic summary items and fee columns, so they reflect whichever Query ran last. Before any
 * query runs, or when it returns no rows, they find empty strings and add no dynamic items.
 */
using System;
using System.Linq;
using Galbenia.Web.Script;
using System.Data;
using DbType = System.Data.DbType;
using JalviTec.ORM;
using System.Web;
using TelriDor.DbConnection;
using TelriDor.Versions;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;

namespace TelriDor.Web.ReportModules.Sale.SaleTypeGatherDetailBase
{
    /// <summary>
    /// 销售汇总统计查询
    /// </summary>
    [Serializable]
    public class SaleTypeGatherDetailBaseDataProvider : ReportMemoryDataSource<SaleTypeGatherDetailBasePagaParams>, IPagerDataColumnExpands
    {
        /// <summary>
        /// Holds the "feecolums", "sumtotalstr" and "sumnamestr" outputs of the last query. Query
        /// clears it on every call, and AddSummaryItems and ExpandColumns read it.
        /// </summary>
        protected IHashObject sumData = new HashObject();
        public SaleTypeGatherDetailBaseDataProvider(SaleTypeGatherDetailBasePagaParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
            IsFirstSkipQuery = false;
            // A menu launch skips the first query and presets defaults. InputType "P" matches no
            // case label, so it takes the switch's default branch in Query.
            if (queryParams.IsMenu)
            {
                IsFirstSkipQuery = true;
                queryParams.InputType = "P";
                queryParams.StartDate = UserConfigSetting.MothFirstDay;
                queryParams.EndDate = UserConfigSetting.NowDate;
                queryParams.BillType = "11,45,305,160,215";
            }
        }
        /// <summary>
        /// Only the fields listed here are copied from the argument. Every other field, such as
        /// InputType, Pid, Bid or the created-date windows, keeps its current value.
        /// </summary>
        public override void SetQueryParams(SaleTypeGatherDetailBasePagaParams argument)
        {
            queryParams.StartDate = argument.StartDate;
            queryParams.EndDate = argument.EndDate;
            queryParams.UserCode = argument.UserCode;
            queryParams.FullName = argument.FullName;
            queryParams.BillType = argument.BillType;
            queryParams.ChkRed = argument.ChkRed;
            queryParams.IsDraft = argument.IsDraft;
            queryParams.searchType = argument.searchType;
            queryParams.SortField = argument.SortField.AsEmptyIfNull();
            queryParams.StockTypeIds = argument.StockTypeIds.AsEmptyIfNull();
        }

        protected override DataTable Query()
        {
            // These parameters are sent to every procedure. Each branch of the switch then adds
            // its own extra parameters.
            SqlDbParameters p = new SqlDbParameters();
            p.Add("@chvOperatorID", SessionManager.EID);
            p.Add("@chvStartDate", queryParams.StartDate);
            p.Add("@chvENDDate", queryParams.EndDate);
            p.Add("@chvPID", queryParams.Pid);
            p.Add("@chvBID", queryParams.Bid);
            p.Add("@chvEID", queryParams.Eid);
            p.Add("@chvKID", queryParams.Kid);
            p.Add("@chvDID", queryParams.Did);
            p.Add("@chvSID", queryParams.Sid);
            p.Add("@chvdealbid", queryParams.Dealbid);
            p.Add("@Parid", queryParams.Parid);
            p.Add("@sortfield", queryParams.SortField);
            p.Add("@MakerCode", queryParams.UserCode);
            p.Add("@MakerName", queryParams.FullName);
            p.Add("@chvBilltype", queryParams.BillType);

            p.Add("@chvExplain", queryParams.Explain);
            p.Add("@chvComment", queryParams.Comment);
            p.Add("@chvpcid", queryParams.Pcid);
            p.Add("@isdraft", queryParams.IsDraft);
            p.Add("@chkred", queryParams.ChkRed);
            p.Add("@brandid", this.queryParams.BrandId);
            p.Add("@diyconditon", this.queryParams.DiyConditon);
            p.Add("@StockTypeIds", this.queryParams.StockTypeIds);
            p.Add("@chvBillCode", this.queryParams.BillCode);

            DataTable queryTable = new DataTable();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // "B" and "E" add the created-date window, arid and the three output parameters.
                // "S" and "K" call their procedures with only the common parameters. Any other
                // value, including null, runs the default branch.
                switch (queryParams.InputType)
                {
                    //销售业务汇总明细
                    case "B":
                        p.Add("@createBStarteDate", this.queryParams.CreateBStartDate);
                        // A null end date stays null. Otherwise one day is added before it is
                        // passed, so a midnight end date becomes the next day's midnight.
                        p.Add("@createBEndDate", this.queryParams.CreateBEndDate == null ? (DateTime?) null : this.queryParams.CreateBEndDate.Value.AddDays(1));
                        // These three output parameters start as empty strings. After the call
                        // their values are copied into sumData.
                        p.Add("@feecolums", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@arid", this.queryParams.Arid);
                        p.Add("@ispass", this.queryParams.IsPass);
                        p.Add("@DisplaySum", this.queryParams.DisplaySum);
                        p.Add("@searchType", this.queryParams.searchType);
                        p.Add("@OnlyShowGift", this.queryParams.OnlyShowGift);
                        queryTable = db.QueryDataTable("Web_BTypeGatherDetailQuery", p, commandType: CommandType.StoredProcedure);
                        break;
                    //销售退货业务汇总明细 
                    case "E":
                        p.Add("@createBStarteDate", this.queryParams.CreateBStartDate);
                        p.Add("@createBEndDate", this.queryParams.CreateBEndDate == null ? (DateTime?)null : this.queryParams.CreateBEndDate.Value.AddDays(1));
                        p.Add("@feecolums", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output, null, null, null);

                        p.Add("@arid", this.queryParams.Arid);
                        p.Add("@ispass", this.queryParams.IsPass);

                        p.Add("@DisplaySum", this.queryParams.DisplaySum);
                        p.Add("@searchType", this.queryParams.searchType);
                        p.Add("@OnlyShowGift", this.queryParams.OnlyShowGift);
                        queryTable = db.QueryDataTable("Web_ETypeGatherDetailQuery", p, commandType: CommandType.StoredProcedure);
                        break;
                    //业务员汇总明细 
                    case "S":
                        queryTable = db.QueryDataTable("Web_SalesManGatherDetailQuery", p, commandType: CommandType.StoredProcedure);
                        break;
                    //库存汇总明细 
                    case "K":
                        queryTable = db.QueryDataTable("Web_KTypeGatherDetailQuery", p, commandType: CommandType.StoredProcedure);
                        break;
                    default:
                        //汇总主键“入口类别”，对应“QryType”
                        p.Add("@arid", this.queryParams.Arid);
                        p.Add("@AccountID", SessionManager.AccountId());
                        p.Add("@RootUrl", "" + HttpContext.Current.Request.Url.Scheme + @"://" + HttpContext.Current.Request.Url.Authority+this.queryParams.RootUrl);

                        p.Add("@createStarteDate", this.queryParams.CreateStartDate);
                        // The same one-day extension as in "B" and "E" is applied here, but to
                        // CreateEndDate.
                        p.Add("@createEndDate", this.queryParams.CreateEndDate == null ? (DateTime?)null : this.queryParams.CreateEndDate.Value.AddDays(1));
                        p.Add("@feecolums", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@sumtotalstr", "", DbType.String, ParameterDirection.Output, null, null, null);
                        p.Add("@sumnamestr", "", DbType.String, ParameterDirection.Output, null, null, null);

                        p.Add("@ispass", this.queryParams.IsPass);

                        p.Add("@DisplaySum", this.queryParams.DisplaySum);
                        p.Add("@searchType", this.queryParams.searchType);
                        p.Add("@OnlyShowGift", this.queryParams.OnlyShowGift);
                        queryTable = db.QueryDataTable("Web_PTypeGatherDetailQuery", p, commandType: CommandType.StoredProcedure);//查询

                        break;
                }
            }
            // sumData is cleared so that outputs from an earlier query never carry over. It is
            // refilled only when rows came back and the branch was not "S" or "K", because those
            // branches register no output parameters.
            sumData.Clear();
            if (queryTable.Rows.Count > 0&&queryParams.InputType!="S"&&queryParams.InputType!="K")
            {
                sumData.Add("feecolums", p.Get<string>("@feecolums"));
                sumData.Add("sumtotalstr", p.Get<string>("@sumtotalstr"));
                sumData.Add("sumnamestr", p.Get<string>("@sumnamestr"));

            }




            return queryTable;
        }
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            //备注:汇总合计结果跟收入合计结果要相等，添加额外摘要项目的时候，需要留意，否则会导致汇总总收入的错误。
            items.Add("qty");
            items.Add("nbrcqty");
            items.Add("mqty");
            items.Add("floatqty");
            items.Add("total");
            items.Add("ntotal");
            items.Add("discounttotal");
            items.Add("ndiscounttotal");
            items.Add("discountge");
            items.Add("ndiscountge");
            items.Add("taxtotal");
            items.Add("ntaxtotal");
            items.Add("taxge");
            items.Add("ntaxge");
            items.Add("totalinmoney");
            items.Add("costtotal");
            items.Add("maoli");
            // An empty "sumnamestr" splits into a single empty element, so Any is false and no
            // dynamic items are added. For "a,b", items "a" and "b" are added.
            var mulField = sumData.GetValue("sumnamestr", "").Split(',');
            if (mulField.Any(o => o != ""))
            {
                // Split always returns at least one element, so the "费用合计" item is added whenever
                // any summary name is present.
                var feemulField = sumData.GetValue("sumtotalstr", "").Split(',');
                for (int i = 0; i < mulField.Length; i++)
                {
                    items.Add(mulField[i]);   
                }
                if (feemulField.Length > 0)
                {
                    items.Add("费用合计");
                }    
            }
            base.AddSummaryItems(items, true, true, UserConfigSetting.IsUseDefineTextSum);
        }

        /// <summary>
        /// Adds fee columns to the grid from the "feecolums" output of the last query.
        /// </summary>
        public void ExpandColumns(ColumnExpandInfoList list)
        {
            var feesField = sumData.GetValue("feecolums", "").Split(',');
            // If any piece is empty, the whole fee list is dropped. This covers an empty string
            // and a value with a trailing or doubled comma.
            if (feesField.Any(o => o == ""))
            {
                feesField = new string[0];
            }
            // One new entry is appended. The loop then sets every entry in the list, including any
            // already there, to the name "Customer" and gives it all the fee columns.
            list.Add(new ColumnExpandInfo());
            foreach (var expandInfo in list)
            {
                expandInfo.Name = "Customer";
                
                foreach (var item in feesField)
                {
                    expandInfo.Captions.Add(item);
                    // Each fee keeps its text as the caption and uses its lower-case form as the
                    // data field, so "Freight" binds to "freight".
                    expandInfo.DataFields.Add(item.ToLower());
                }
            }
        }

        public override string reportName()
        {
            return "销售汇总明细表";
        }
    }

    /// <summary>
    /// Holds the report's filters and options. Query passes them to the stored procedures, and the
    /// constructor presets some of them for a menu launch.
    /// </summary>
    [Serializable]
    public class SaleTypeGatherDetailBasePagaParams : PageBaseParams
    {
        /// <summary>
        /// 入口类型
        /// </summary>
        public string InputType { get; set; }
        public string Parid { get; set; }
        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }
        /// <summary>
        /// Id filters default to empty strings, so Query sends "" unless a value is set.
        /// </summary>
        public string Pid { get; set; } = "";
        public string Bid { get; set; } = "";
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public string Dealbid { get; set; } = "";
        public string Eid { get; set; } = "";
        public string Eid1 { get; set; } = "";
        public string Kid { get; set; } = "";
        public string SortField { get; set; }
        /// <summary>
        /// 当前页
        /// </summary>
        public int IntPageNo { get; set; } = 1;
        
        /// <summary>
        /// The default page size comes from the user's configured row count.
        /// </summary>
        public int IntPageSize { get; set; } = Config.UserInfoSetting.UserDeRowCount;
        /// <summary>
        /// 数据类型
        /// </summary>
        public string BillType { get; set; } = "";

        public string Did { get; set; } = "";
        /// <summary>
        /// Arid is sent only by the "B", "E" and default branches.
        /// </summary>
        public string Arid { get; set; } = "";
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string ChrFlag { get; set; } = "1";
        public string Sid { get; set; } = "";
        public string Explain { get; set; } = "";
        public string Comment { get; set; } = "";
        public string Pcid { get; set; } = "";

        public int ChkRed { get; set; }

        public int PriceMode { get; set; }
        public int Ptypeproperty { get; set; }
        /// <summary>
        /// 是否显示汇总行
        /// </summary>
        public bool DisplaySum { get; set; }

        public bool IsDraft { get; set; }
        /// <summary>
        /// When true, the provider's constructor presets the date range, the bill types and
        /// InputType "P", and skips the first query.
        /// </summary>
        public bool IsMenu { get; set; } = false;

        /// <summary>
        /// 合计参数
        /// </summary>
        public int IsPass { get; set; } = 1;

        /// <summary>
        /// 品牌查询参数
        /// </summary>
        public string BrandId { get; set; } = "";

        /// <summary>
        /// RootUrl is used only by the default branch, where it is appended after the request's
        /// scheme and authority.
        /// </summary>
        public string RootUrl { get; set; }

        /// <summary>
        /// 自定义查询条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

        /// <summary>
        /// 交易日期开始时间
        /// </summary>
        public DateTime? CreateStartDate { get; set; }

        /// <summary>
        /// 交易日期结束时间
        /// </summary>
        public DateTime? CreateEndDate { get; set; }
        /// <summary>
        /// 交易日期开始时间
        /// </summary>
        public DateTime? CreateBStartDate { get; set; }

        /// <summary>
        /// 交易日期结束时间
        /// </summary>
        public DateTime? CreateBEndDate { get; set; }

        /// <summary>
        /// 摘要日期选择
        /// </summary>
        public int searchType { get; set; }

        /// <summary>
        /// 仓库类型
        /// </summary>
        public string StockTypeIds { get; set; }
        /// <summary>
        /// 导入生效开窗条件
        /// </summary>
        public string BillCode { get; set; } = "";

        /// <summary>
        /// OnlyShowGift is sent by every branch except "S" and "K".
        /// </summary>
        public bool OnlyShowGift { get; set; }
    }
}
