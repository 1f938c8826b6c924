/*
 * Backs the material-consumption summary page. On load it registers the list data provider in its
 * first-load state and publishes export, print and query permissions. It also offers the three
 * finish-type options with ids 0 and 1 selected and id 2 unselected, regardless of the incoming
 * parameters. Its web methods check sale order and task bill existence through the order-BOM
 * service and return a bill's load URL. MaterialLossListPageParams holds the filters, which add
 * PCID and BrandID lists to those of the detail page.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.MaterialLoss.List
{
    public class MaterialLossList : ReportBaseController<MaterialLossListPageParams>
    {
        /// <summary>
        /// Resolved in the constructor and used only by the two existence checks.
        /// </summary>
        private readonly IOrderBomAppService _orderBomApp;
        public MaterialLossList()
            : base()
        {
            _orderBomApp = base.Resolve<IOrderBomAppService>(); 
        }
        public override void Initialize()
        {
            base.Initialize();
            // Keeps Query from calling the procedure until a search supplies new parameters.
            base.pageParams.IsFirst = true;
            base.Context["DataSource"] = new MaterialLossListDataProvider(base.pageParams);
            Context["isExport"] = LimitSetting.LIMIT_MATERIALCONSUMPTION_STATISTICS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_MATERIALCONSUMPTION_STATISTICS_PRINT;
            Context["isSearch"] = LimitSetting.LIMIT_MATERIALCONSUMPTION_STATISTICS_QUERY;
            // Unlike the detail page, the selection here is fixed, and FinishTypes from the
            // request is not consulted.
            var data = new HashObjectList();
            var value1 = new HashObject
            {
                {"text","正品" },
                {"id",0 },
                {"selected",true },
                {"enabled",true }
            };
            data.Add(value1);
            var value2 = new HashObject
            {
                {"text","次品" },
                {"id",1 },
                {"selected",true },
                {"enabled",true }
            };
            data.Add(value2);
            var value3 = new HashObject
            {
                {"text","废品" },
                {"id",2 },
                {"selected",false },
                {"enabled",true }
            };
            data.Add(value3);
            Context["finishTypes"] = data;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_MATERIALLOSSLIST_SEARCH",
                PageTitle = "物料耗用统计"
            };
        }
        #region 异步方法

        [WebMethod]
        public bool SaleOrderIndexExists(long billNumberId)
        {
            return _orderBomApp.SaleOrderIndexExists(billNumberId);
        }

        [WebMethod]
        public bool TaskBillExists(long billNumberId)
        {
            return _orderBomApp.TaskBillExists(billNumberId);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }



        #endregion
    }

    [Serializable]
    public class MaterialLossListPageParams : PageBaseParams
    {
        public int Standard { get; set; }
        public string SaleBillCode { get; set; }
        public string TaskBillCode { get; set; }
        public string ReceiveBillCode { get; set; }
        public string SaleStartDate { get; set; }
        public string SaleEndDate { get; set; }
        public string TaskStartDate { get; set; }
        public string TaskEndDate { get; set; }
        public string ReceiveStartDate { get; set; }
        public string ReceiveEndDate { get; set; }
        public string WID { get; set; }
        public string PID { get; set; }
        public string PRCID { get; set; }
        public string PCID { get; set; }
        public string BrandID { get; set; }
        public int DisplayRules { get; set; } = 1;
        /// <summary>
        /// Set to true on load; the provider returns an empty table while it is true.
        /// </summary>
        public bool IsFirst { get; set; }
        public string FinishTypes { get; set; }
    }
}
