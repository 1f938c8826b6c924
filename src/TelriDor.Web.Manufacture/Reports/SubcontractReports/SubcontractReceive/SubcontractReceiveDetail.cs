/*
 * The subcontract completion-acceptance detail report, made up of a controller, a paged
 * stored-procedure data provider and its parameter class. The controller fills Context with grid
 * and feature settings, default dates of the first of the month through today, limit flags and the
 * provider. Each page request runs Query, which calls Web_SearchSubcontractReceiveDetail. The
 * first result table holds the rows, and the second holds the total row count and column totals.
 * Query stores those totals in sumData. AddSummaryItems and DoSum read sumData back afterwards, so
 * they depend on a Query having run first.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Pages;
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.ReportModules;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Manufacture;

namespace TelriDor.Web.Manufacture.Reports.SubcontractReports.SubcontractReceive
{
    public class SubcontractReceiveDetail : ReportBaseController<SubcontractReceiveDetailPageParams>
    {
        public override void Initialize()
        {
            // Here the base initializes before Context is filled, which is the opposite order to
            // the QC items report.
            base.Initialize();

            // taxgridtype is true only for grid types 1 and 4. Every other value gives false.
            Context["taxgridtype"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? true : false;
            Context["isthirdpay"] = UserConfigSetting.UsedThirdPartyPay;
            Context["DataSource"] = new SubcontractReceiveDetailDataProvider(this.pageParams);// 数据源
            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["useviceproduct"] = UserConfigSetting.allowsideproductfunction;


            // Both branches set the same default dates. The only difference is the style:
            // LabelStyle for menu entry, empty otherwise.
            if (this.pageParams.IsMenu)
            {
                Context["style"] = "LabelStyle";
                // The default range runs from the first day of the current month to today. For a
                // request made on the 17th, that covers the 1st to the 17th.
                Context["startdate"] = DateTimeExtensions.FirstDayOfMonth_String(DateTime.Now, "yyyy-MM-dd");
                Context["enddate"] = DateTime.Today.FormatCN();
            }
            else
            {
                Context["style"] = string.Empty;
                Context["startdate"] = DateTimeExtensions.FirstDayOfMonth_String(DateTime.Now, "yyyy-MM-dd");
                Context["enddate"] = DateTime.Today.FormatCN();
            }
            Context["isExport"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVEDETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVEDETAIL_PRINT;
            // The QC item column is shown only when subcontract QC is enabled and the user also
            // holds the QC report view limit.
            Context["showQCItem"] = UserConfigSetting.AllowSubcontractQC ? LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_VIEW : false;           
        }

        public override ReportPageInfo GetPageInfo()
        {
            var pageinfo = new ReportPageInfo()
            {
                PageID = "LIMIT_SUBCONTRACTRECEIVEDETAIL",
                PageTitle = "委外完工验收明细表"
            };
            // A page not opened from the menu is given a different page ID. IdentityID below makes
            // the same switch on the same condition, so the two must be changed together.
            if (!this.pageParams.IsMenu)
                pageinfo.PageID = "123123";
            return pageinfo;
        }

        public override string IdentityID()
        {
            if (!this.pageParams.IsMenu)
                return "123123";
            return "LIMIT_SUBCONTRACTRECEIVEDETAIL";
        }

        /// <summary>
        /// 获取单据加载Url
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
    }

    /// <summary>
    /// 委外完工验收明细表数据提供者
    /// </summary>
    [Serializable]
    public class SubcontractReceiveDetailDataProvider : ReportSpDataSource<SubcontractReceiveDetailPageParams>
    {
        /// <summary>
        /// Holds the result tables of the most recent procedure call. Query replaces the whole
        /// array each time.
        /// </summary>
        private DataTable[] table = new DataTable[2];
        public SubcontractReceiveDetailDataProvider(SubcontractReceiveDetailPageParams argument) : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
            // The constructor passes true to the base, but the flag is then reset here so that it
            // ends up true only when the page was opened from the menu.
            base.IsFirstSkipQuery = false;
            if (queryParams.IsMenu)
            {
                base.IsFirstSkipQuery = true;
            }
        }

        public override void SetQueryParams(SubcontractReceiveDetailPageParams arguemnt)
        {
            // Unlike the QC report provider, this method stores a null argument as it is.
            queryParams = arguemnt;
        }

        protected override DataTable Query(int first, int count)
        {
            SqlDbParameters parameters = new SqlDbParameters();

            // The page number is 1-based and worked out from the zero-based first row. With first
            // = 20 and count = 10, (20 + 1) / 10 = 2.1, which rounds up to page 3. With first = 0
            // it is 0.1, which gives page 1. A count of 0 keeps page 1 and sends a page size of 0.
            decimal pageNo = 1;
            if (count != 0) pageNo = ((decimal)(first) + 1) / (decimal)(count);
            pageNo = Math.Ceiling(pageNo);

            //参数
            parameters.Add("@OperatorId", SessionManager.EID);      //用户ID
            // Each nullable text filter goes through AsEmptyIfNull, while the integer fields and
            // DiyConditon are passed as they are.
            parameters.Add("@StartDate", queryParams.StartDate.AsEmptyIfNull()); //开始日期
            parameters.Add("@EndDate", queryParams.EndDate.AsEmptyIfNull()); //截至日期
            parameters.Add("@DealBID", queryParams.DealBID.AsEmptyIfNull());  //往来单位ID
            parameters.Add("@BID", queryParams.BID.AsEmptyIfNull());          //客户网店ID
            parameters.Add("@EID", queryParams.EID.AsEmptyIfNull());          //业务员ID  
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());          //部门ID
            parameters.Add("@KID", queryParams.KID.AsEmptyIfNull());          //类目网店ID
            parameters.Add("@PID", queryParams.PID.AsEmptyIfNull());          //商品ID
            parameters.Add("@DID", queryParams.DID.AsEmptyIfNull());          //部门ID
            parameters.Add("@PCID", queryParams.PCID.AsEmptyIfNull());        //商品类别ID
            parameters.Add("@BrandID", queryParams.BrandID.AsEmptyIfNull());  //商品品牌ID
            parameters.Add("@BillType", queryParams.BillType);  //单据类型
            parameters.Add("@OrderBy", queryParams.OrderBy);  //排序
            parameters.Add("@Comment", queryParams.Comment.AsEmptyIfNull()); //备注
            parameters.Add("@Explain", queryParams.Explain.AsEmptyIfNull()); //摘要
            parameters.Add("@OrderBy", queryParams.OrderBy.AsEmptyIfNull()); //跳转显示排序
            parameters.Add("@IsDraft", queryParams.IsDraft);//是否显示暂存单
            parameters.Add("@BillCode", queryParams.BillCode.AsEmptyIfNull()); //单据编号

            parameters.Add("@FinishType", queryParams.FinishType);//完工验收类型
            parameters.Add("@SubcontractType", queryParams.SubcontractType.AsEmptyIfNull());//委外加工类型

            //自定义查询条件
            parameters.Add("@DiyConditon", queryParams.DiyConditon);
            parameters.Add("@TrashType", queryParams.TrashType); //查询类型

            //分页参数
            parameters.Add("@PageNo", pageNo);
            parameters.Add("@PageSize", count);

            using (IDbContext dbContext = base.DbContextFactory.Create())
            {
                // ExecuteProcedureEx returns several tables. Index 0 holds the rows of this page,
                // and index 1 holds one summary row.
                this.table = dbContext.ExecuteProcedureEx("Web_SearchSubcontractReceiveDetail", parameters);
                // The total item count is read from the first row of the second table, so the
                // procedure must always return that row for paging to work.
                SetItemCount(Convert.ToInt32(table[1].Rows[0]["count"]));

                // sumData is cleared on every query, so totals from an earlier search never carry
                // over.
                sumData.Clear();
                // Totals are copied only when the current page has rows. On an empty page sumData
                // stays empty, and AddSummaryItems then adds nothing.
                if (table[0].Rows.Count > 0)
                {
                    var sumDataRow = table[1].Rows[0];
                    sumData.Add("qty", sumDataRow["qty"]);
                    sumData.Add("materialtotal", sumDataRow["materialtotal"]);
                    sumData.Add("discounttotal", sumDataRow["discounttotal"]);
                    sumData.Add("taxtotal", sumDataRow["taxtotal"]);
                    sumData.Add("taxmoney", sumDataRow["taxmoney"]);
                    sumData.Add("total", sumDataRow["total"]);
                    sumData.Add("instockqty", sumDataRow["instockqty"]);
                    sumData.Add("otherfee", sumDataRow["otherfee"]);
                    sumData.Add("costtotal", sumDataRow["costtotal"]);
                    // The base adds any further summed columns from the same summary table,
                    // following the user's custom-text summing setting.
                    base.SumDataAdd(sumData, table[1], true, true, UserConfigSetting.IsUseDefineTextSum);
                }
                return table[0];
            }
        }

        /// <summary>
        /// 添加汇总项
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items, IHashObject sumData)
        {
            // The items are filled only from totals that Query collected, and an empty sumData
            // leaves the collection untouched.
            if (sumData.Count > 0)
            {
                items.Add("qty", sumData["qty"]);
                items.Add("materialtotal", sumData["materialtotal"]);
                items.Add("discounttotal", sumData["discounttotal"]);
                items.Add("taxtotal", sumData["taxtotal"]);
                items.Add("taxmoney", sumData["taxmoney"]);
                items.Add("total", sumData["total"]);
                items.Add("otherfee", sumData["otherfee"]);
                items.Add("costtotal", sumData["costtotal"]);
                items.Add("instockqty", sumData["instockqty"]);

                base.AddSummaryItems(items, sumData, true, true, UserConfigSetting.IsUseDefineTextSum);
            }
        }

        protected override IHashObject DoSum(out int itemCount)
        {
            // The item count comes from the base class's rowCount entry named intRowCount, and the
            // totals returned are the ones stored by the last Query.
            itemCount = rowCount.GetValue<int>("intRowCount");
            return sumData;
        }

        public override string reportName()
        {
            return "委外完工验收明细表";
        }
    }

    /// <summary>
    /// 委外完工验收明细表参数类
    /// </summary>
    [Serializable]
    public class SubcontractReceiveDetailPageParams : PageBaseParams
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string DealBID { get; set; }

        /// <summary>
        /// 客户网店ID
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 员工ID
        /// </summary>
        public string EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public string DID { get; set; }

        /// <summary>
        /// 分类网店ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string PID { get; set; }

        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 商品品牌ID
        /// </summary>
        public string BrandID { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; } = "";

        /// <summary>
        /// 客户网店名称
        /// </summary>
        public string BFullName { get; set; } = "";

        /// <summary>
        /// 员工名称
        /// </summary>
        public string EFullName { get; set; } = "";

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; } = "";

        /// <summary>
        /// 分类名称
        /// </summary>
        public string KFullName { get; set; } = "";

        /// <summary>
        /// 商品名称
        /// </summary>
        public string PFullName { get; set; } = "";

        /// <summary>
        /// 商品类别名称
        /// </summary>
        public string PCFullName { get; set; } = "";

        /// <summary>
        /// 品牌名称
        /// </summary>
        public string BrandName { get; set; } = "";

        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillType { get; set; } = "";

        /// <summary>
        /// 单据名称
        /// </summary>
        public string BillName { get; set; } = "";

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; } = "";

        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否显示暂存单
        /// </summary>
        public int IsDraft { get; set; }

        /// <summary>
        /// 是否菜单进入
        /// </summary>
        public bool IsMenu { get; set; }

        /// <summary>
        /// 委外加工类型 2020-5-16
        /// </summary>
        public string SubcontractType { get; set; } = "";

        /// <summary>
        /// 查询完工验收类型，0：按调出仓查询；1：按调入仓查询，默认为0
        /// </summary>
        public int FinishType { get; set; }

        /// <summary>
        /// 自定义查询条件
        /// </summary>
        public string DiyConditon { get; set; } = "";

        /// <summary>
        /// 查询类型 2012-4-25
        /// </summary>
        public int TrashType { get; set; }
    }
}
