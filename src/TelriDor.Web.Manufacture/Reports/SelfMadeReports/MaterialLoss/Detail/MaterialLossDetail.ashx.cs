/*
 * Backs the material-consumption detail report page. On load it registers a data provider that
 * stays empty until a search supplies new parameters. It also publishes the user's export, print,
 * query and cost-view permissions, and builds the finish-type option list, pre-selecting options
 * from the ids in the page parameters. Web methods let the page check, through the order-BOM
 * service, whether sale order, task and receive bills exist, and ask for a bill's load URL.
 * MaterialLossDetailPageParams carries the filter values that MaterialLossDetailDataProvider
 * forwards to its stored procedure.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Application.Base.OrderBom;
using System;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.MaterialLoss.Detail
{
    public class MaterialLossDetail : ReportBaseController<MaterialLossDetailPageParams>
    {
        /// <summary>
        /// Resolved once in the constructor and used by the three existence-check web methods.
        /// </summary>
        private readonly IOrderBomAppService _orderBomApp;
        public MaterialLossDetail()
            : base()
        {
            _orderBomApp = base.Resolve<IOrderBomAppService>();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Marks the initial page load so the provider's Query returns an empty table instead
            // of running the procedure before the user searches.
            base.pageParams.IsFirst = true;
            base.Context["DataSource"] = new MaterialLossDetailDataProvider(base.pageParams);
            Context["isExport"] = LimitSetting.LIMIT_MATERIALCONSUMPTION_STATISTICS_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_MATERIALCONSUMPTION_STATISTICS_PRINT;
            Context["isSearch"] = LimitSetting.LIMIT_MATERIALCONSUMPTION_STATISTICS_QUERY;
            // Users without the cost-price permission get the mask "****"; others get an empty
            // string.
            Context["Checkcost"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            // FinishTypes is a comma-separated id list: "0,2" selects the options with ids 0 and 2
            // and leaves id 1 unselected. Matching is exact string comparison, so an entry with a
            // space, such as " 2", selects nothing.
            var types = base.pageParams.FinishTypes.Split(',');
            var data = new HashObjectList();
            var value1 = new HashObject
            {
                {"text","正品" },
                {"id",0 }
            };
            if(Array.IndexOf(types,"0")!=-1)
            {
                value1.Add("selected", true);
            }
               
            // Every option stays enabled whatever its selection; only the "selected" key depends
            // on the request.
            value1.Add("enabled", true);
            data.Add(value1);
            var value2 = new HashObject
            {
                {"text","次品" },
                {"id",1 }
            };
            if (Array.IndexOf(types, "1") != -1)
            {
                value2.Add("selected", true);
            }
            value2.Add("enabled", true);
            data.Add(value2);
            var value3 = new HashObject
            {
                {"text","废品" },
                {"id",2 }
            };
            if (Array.IndexOf(types, "2") != -1)
            {
                value3.Add("selected", true);
            }
            value3.Add("enabled", true);
            data.Add(value3);
            Context["finishTypes"] = data;
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo
            {
                PageID = "LIMIT_MATERIALLOSSDETAIL_SEARCH",
                PageTitle = "物料耗用统计明细表"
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
        public bool ReceiveBillExists(long billNumberId,int id)
        {
            return _orderBomApp.ReceiveBillExists(billNumberId, id);
        }
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }



        #endregion
    }

    [Serializable]
    public class MaterialLossDetailPageParams : PageBaseParams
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
        public int DisplayRules { get; set; } = 1;
        /// <summary>
        /// Set to true by Initialize; while true, the data provider skips the database call.
        /// </summary>
        public bool IsFirst { get; set; }
        public string FinishTypes { get; set; }
    }
}
