/*
 * Serves a report page that lists sales-return bills so their cost prices can be chosen, plus AJAX
 * web methods that set those costs in batch. Initialize puts permission flags, user configuration
 * switches and a data provider built from the page parameters into Context, and sends the earliest
 * editable date to the client. Most batch methods check the posted dto, stamp a cost source, its
 * display text, IsCostSet and the session SID on it, then pass it to a resolved
 * SaleBackCostUpdate. The data provider sends the filter parameters to a stored procedure and sums
 * quantity and cost totals.
 */
using Galbenia.Web.Ajax;
using TelriDor;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using System;
using System.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.Config;


namespace TelriDor.Web.ReportModules.Expense.SaleBackCost
{
    [NeedLogin]
    public class SaleBackCostSet : ReportBaseController<SaleBackCostSetParams>
    {
        #region 事件
        public override void Initialize()
        {
            base.Initialize();
            

            Context["Limit_Costcalculation"] = LimitSetting.LIMIT_COSTCALCULATION;
            Context["isPrint"] = LimitSetting.LIMIT_SALEBACK_COST_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_SALEBACK_COST_EXPORT;
            // The provider keeps pageParams as its query arguments, so the filters the page holds
            // at this point are the ones its Query sends to the stored procedure.
            Context["DataSource"] = new SaleBackCostSetDataProvider(pageParams);

            Context["usefreeitem"] = UserConfigSetting.IsFreeItem;//赠品
            Context["usegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;//启用商品
            Context["usecargo"] = UserConfigSetting.mngcargospace;//启用货位管理
            Context["useproducate"] = UserConfigSetting.IfUseProduceDate;//款商品的生产日期管理
            Context["usevaliddate"] = UserConfigSetting.IfUseValidDate;//款商品的有效期限管理
            Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;

            // A null result becomes DateTime.MinValue, so the client context always receives a
            // date value rather than null.
            var allowdate = Resolve<SaleBackCostUpdate>().GetAllowModifyDate(SessionManager.SID) ?? DateTime.MinValue;
            AddClientContext("allowdate", allowdate, true);
        }

        public override ReportPageInfo GetPageInfo()
        {
            // The same title string is returned by the data provider's reportName.
            return new ReportPageInfo() { PageID = "LIMIT_SALEBACK_COST_SEARCH", PageTitle = "销售退货指定成本" };
        }

        #endregion

        #region 事件处理动作

        [WebMethod]
        public ResultInfo BatchGetFormGoodStocksCostPrice(BatchChangeCostPriceDto dto)
        {
            // A missing body returns an error result instead of throwing when the dto is used
            // below.
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            dto.CostSetSource = BatchChangeCostPriceType.StockCostPrice;//从商品库存进货价
            // CostSetType is the description text of the CostSetSource enum field, so it has to be
            // set after CostSetSource.
            dto.CostSetType = EnumDescriptionAttribute.GetFieldText(dto.CostSetSource);
            // IsCostSet set to 1 marks the posted lines as having a specified cost; CloseCostSet
            // below does not set it.
            dto.IsCostSet = 1;
            // SID comes from the server session and overwrites whatever value the client posted.
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().UpdateFormGoodStocksCostPrice(dto);
        }

        [WebMethod]
        public ResultInfo BatchGetFormAllGoodStocksCostPrice(BatchChangeCostPriceDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            // This calls the same update method as BatchGetFormGoodStocksCostPrice, so only
            // CostSetSource tells the two requests apart.
            dto.CostSetSource = BatchChangeCostPriceType.AllStockCostPrice;//从商品库存进货价(全局进货价)
            dto.CostSetType = EnumDescriptionAttribute.GetFieldText(dto.CostSetSource);
            dto.IsCostSet = 1;
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().UpdateFormGoodStocksCostPrice(dto);
        }

        [WebMethod]
        public ResultInfo BatchGetFromBillPrice(BatchChangeCostPriceDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            // Bill prices go to UpdateFormBillCostPrice, a different update method from the
            // stock-price and last-price sources.
            dto.CostSetSource = BatchChangeCostPriceType.FromBill;//从单据进货价
            dto.CostSetType = EnumDescriptionAttribute.GetFieldText(dto.CostSetSource);
            dto.IsCostSet = 1;
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().UpdateFormBillCostPrice(dto);
        }

        [WebMethod]
        public ResultInfo BatchGetReferCostprice(BatchChangeCostPriceDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            // This source and RecPrice below both use the general Update method and differ only in
            // CostSetSource.
            dto.CostSetSource = BatchChangeCostPriceType.ReferCostprice;//从最后一次发生进货发票A价
            dto.CostSetType = EnumDescriptionAttribute.GetFieldText(dto.CostSetSource);
            dto.IsCostSet = 1;
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().Update(dto);
        }

        [WebMethod]
        public ResultInfo BatchGetRecprice(BatchChangeCostPriceDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            dto.CostSetSource = BatchChangeCostPriceType.RecPrice;//从最后一次入库价
            dto.CostSetType = EnumDescriptionAttribute.GetFieldText(dto.CostSetSource);
            dto.IsCostSet = 1;
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().Update(dto);
        }

        [WebMethod]
        public ResultInfo CloseCostSet(BatchChangeCostPriceDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            // Only SID is overwritten here; CostSetSource, CostSetType and IsCostSet keep the
            // values the client posted.
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().BatchUpdateCloseCostSet(dto);
        }

        [WebMethod]
        public ResultInfo UpdateCustomValueCostPrice(BatchChangeCostPriceDto dto)
        {
            if (dto == null)
            {
                return new ResultInfo().ToError("参数不能为空");
            }
            // The cost values themselves come from the posted dto; this method only labels the
            // source and stamps the session fields.
            dto.CostSetSource = BatchChangeCostPriceType.CustomValue;//指定成本值
            dto.CostSetType = EnumDescriptionAttribute.GetFieldText(dto.CostSetSource);
            dto.IsCostSet = 1;
            dto.SID = SessionManager.SID;
            return Resolve<SaleBackCostUpdate>().UpdateCustomValueCostPrice(dto);
        }

        [WebMethod]
        public ResultOutput GetAllowModifyDate()
        {
            // Unlike Initialize, no MinValue fallback is applied, so ResultData can be null.
            ResultOutput result = new ResultOutput();
            var entity = Resolve<SaleBackCostUpdate>();
            result.ResultData = entity.GetAllowModifyDate(SessionManager.SID);
            return result;
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // Returns the loader URL for the given bill type to the client unchanged.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        #endregion
    }

    [Serializable]
    public class SaleBackCostSetDataProvider : ReportMemoryDataSource<SaleBackCostSetParams>
    {
        public SaleBackCostSetDataProvider(SaleBackCostSetParams argument)
            : base(ConnectionUtils.GetSessionConnectionString, argument, true)
        {
        }

        public override void SetQueryParams(SaleBackCostSetParams argument)
        {
            // Query reads the filters from this field, so it must be set before the data is
            // loaded.
            queryParams = argument;
        }

        protected override System.Data.DataTable Query()
        {
            SqlDbParameters parameters = new SqlDbParameters();
            // OperatorId is the logged-in employee from the session, while @EID below is the
            // employee filter chosen on the page.
            parameters.Add("@OperatorId", SessionManager.EID);
            parameters.Add("@StartTime", queryParams.StartDate);
            parameters.Add("@EndTime", queryParams.EndDate);
            parameters.Add("@BillType", queryParams.BillType);
            parameters.Add("@BID", queryParams.BID);
            parameters.Add("@DealBID", queryParams.DealBID);
            parameters.Add("@EID", queryParams.EID);
            parameters.Add("@DID", queryParams.DID);
            parameters.Add("@KID", queryParams.KID);
            parameters.Add("@PID", queryParams.PID);
            parameters.Add("@PCID", queryParams.PCID);
            parameters.Add("@BrandId", queryParams.BrandId);
            parameters.Add("@comment", queryParams.Comment);
            parameters.Add("@explain", queryParams.Explain);
            parameters.Add("@remarks", queryParams.Remarks);
            parameters.Add("@billcode", queryParams.Billcode);
            parameters.Add("@IsCostSet", queryParams.IsCostSet);

            // The context is disposed when the block exits, after the DataTable has been filled
            // and returned.
            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_QuerySaleBackCostSet", parameters, commandType: CommandType.StoredProcedure);
            }
            
        }

        public override void AddSummaryItems(SummaryItemCollection items)
        {
            // Adds quantity and cost total as summary columns before the base class applies its
            // own summary options.
            items.Add("qty");
            items.Add("costtotal");
            base.AddSummaryItems(items, true,false, UserConfigSetting.IsUseDefineTextSum);
        }
        public override string reportName()
        {
            return "销售退货指定成本";
        }
    }

    [Serializable]
    public class SaleBackCostSetParams : PageBaseParams
    {
        /// <summary>
        /// Defaults cover the current month up to now; opened on the 15th at 10:00, the range runs
        /// from the 1st to the 15th at 10:00.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTimeExtensions.FirstDayOfMonth(DateTime.Now);
        public DateTime EndDate { get; set; } = DateTime.Now;

        public string BillType { get; set; }
        public string BID { get; set; }
        public string DealBID { get; set; }
        public string EID { get; set; }
        public string DID { get; set; }
        public string KID { get; set; }
        public string PCID { get; set; }
        public string BrandId { get; set; }
        public string PID { get; set; }
        public string Comment { get; set; }
        public string Explain { get; set; }
        public string Remarks { get; set; }
        public string Billcode { get; set; }

        public string IsCostSet { get; set; } = "";
    }
}
