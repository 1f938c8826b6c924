/*
 * Backs the workshop material free-item stock detail report. The controller requires login, loads
 * the visible grid column rights, and exposes permission and unit settings plus a data provider to
 * the page. The provider copies the posted parameters with AutoMapper and runs
 * Web_QueryWorkShopItem. It then appends a computed unitrelation text column to every row before
 * the grid totals qty, stockqty and floatqty.
 */
using System;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Config;
using TelriDor.Web.BillPublicService.Common;
using AutoMapper;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.ReportModules.Stocks.WorkShopItemList
{
    [NeedLogin]
    public class WorkShopItemList : ReportBaseController<WorkShopItemListPageParam>
    {
        public IPublicAppService PublicAppService { get; }

        public WorkShopItemList()
        {
            PublicAppService = Resolve<IPublicAppService>();
            // Column visibility is looked up under the stockStatus key for the current EID, so
            // this report uses that grid's column rights.
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }

        public override void Initialize()
        {
            base.Initialize();
            Context["isfreeitem"] = UserConfigSetting.IsFreeItem;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["DataSource"] =
                new WorkShopItemListDataProvider(pageParams);
            Context["isExport"] = LimitSetting.LIMIT_WORKSHOPITEMDETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_WORKSHOPITEMDETAIL_PRINT;
            Context["isusedoubleunit"] = UserConfigSetting.DoubleUnit;
        }

        private void BindData()
        {
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageID = "LIMIT_WORKSHOPITEMDETAIL_SEARCH",
                PageTitle = "车间物料库存自由项明细表"
            };
        }
    }

    [Serializable]
    public class WorkShopItemListPageParam:PageBaseParams
    {
        public WorkShopItemListPageParam()
        {
            // OperatorId defaults to the session EID at construction, so each new parameter object
            // starts bound to the current user.
            OperatorId = SessionManager.EID;
        }
        public int OperatorId { get; set; }
        public string SID { get; set; }
        public string WID { get; set; }
        public string PID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public string ItemID { get; set; }
        public int IncludeAllot { get; set; }
        public int QtyZero { get; set; }
        public int IncludeNoItem { get; set; }
    }

    [Serializable]
    public class WorkShopItemListDataProvider : MemoryDataProviderBase<WorkShopItemListPageParam>
    {
        /// <summary>
        /// Holds the most recent query result; each Query call overwrites it.
        /// </summary>
        private DataTable table = new DataTable();

        public WorkShopItemListDataProvider(WorkShopItemListPageParam pageparam)
            : base(ConnectionUtils.GetSessionConnectionString, pageparam, true)
        {
        }

        public override void SetQueryParams(WorkShopItemListPageParam argument)
        {
            // A new mapper configuration is built on every call; mapping the type onto itself
            // copies each matching public property from argument into the existing queryParams
            // instance instead of replacing that instance.
            var config = new MapperConfiguration(
                 cfg =>
                 {
                     cfg.CreateMap<WorkShopItemListPageParam, WorkShopItemListPageParam>();
                 });
            IMapper mapper = config.CreateMapper();
            mapper.Map(argument, queryParams);
        }

        protected override DataTable Query()
        {
            var args = new SqlDbParameters();
            // Operator and SID are taken from the session and user settings, while the remaining
            // filters come from queryParams.
            args.Add("@OperatorId", SessionManager.EID);
            args.Add("@SID", UserInfoSetting.SID);
            args.Add("@WID", queryParams.WID);
            args.Add("@PID", queryParams.PID);
            args.Add("@PCID", queryParams.PCID);
            args.Add("@BrandID", queryParams.BrandID);
            args.Add("@ItemID", queryParams.ItemID);
            args.Add("@QtyZero", queryParams.QtyZero);
            args.Add("@IncludeNoItem", queryParams.IncludeNoItem);


            using (var db = DbContextFactory.Create())
            {
                table = db.QueryDataTable("Web_QueryWorkShopItem", args, null, null, CommandType.StoredProcedure);
                // Post-processing runs before the table is returned, so every row the grid
                // receives already carries unitrelation.
                DoAfterJoin(table);
                return table;
            }
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Only these three quantity columns are registered for summary totals.
            items.Add("qty");
            items.Add("stockqty");
            items.Add("floatqty");
        }
        #region 数据源处理
        public void DoAfterJoin(DataTable table)
        {
            GetResultTable(table);
        }

        /// <summary>
        /// 获得中的表
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetResultTable(System.Data.DataTable dt)
        {
            //数量
            dt.Columns.Add("unitrelation", typeof(string));

            // DataTable.Columns.Add throws on a duplicate name, so the procedure's result must not
            // already contain a unitrelation column, or this method fails before the loop.
            foreach (DataRow dr in dt.Rows)
            {
                // Builds the text for converting one stock unit into base units, with the rate
                // formatted by FormatNumberZeroQty using 4 as its second argument. For example,
                // with stockfullname box, basefullname piece and a formatted rate of 12, the cell
                // reads 1box=12piece.
                dr["unitrelation"] = "1" + dr["stockfullname"] + "=" +
                                     ApplicationUtil.FormatNumberZeroQty(dr["rate"], 4) + dr["basefullname"];
            }
            return dt;
        }
        #endregion
    }
}
