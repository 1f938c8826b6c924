/*
 * Builds the order due-alarm report, switched throughout by pageParams.Type. The value "sale"
 * selects sales permissions, titles and labels, and any other value selects the purchase ones.
 * Initialize fills the context with defaults, permission flags and an OrderAlarmDataProvider. The
 * provider runs Web_QueryOrderALert with the filters and the session operator, and returns an
 * empty table until all four dates are set. The web methods cancel, delay or restore the alarm on
 * a single order, each through one stored procedure in its own database context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using System.Collections.Specialized;
using TelriDor.DbConnection;

namespace TelriDor.Web.ReportModules.Order.OrderAlarm
{
    public class OrderAlarm : ReportBaseController<OrderAlarmPageParams>
    {
        override public void Initialize()
        {
            base.Initialize();
            // BindData writes the default date range, which runs from the first day of the month
            // to today.
            this.BindData();
            // The alarm-settings permission follows the same sale-or-else-buy switch as the rest
            // of the page.
            this.Context["alert"] = this.pageParams.Type == "sale" ? LimitSetting.LIMIT_SALE_ORDER_ALERM_SET : LimitSetting.LIMIT_BUY_ORDER_ALERM_SET;
            this.Context["stype"] = UserConfigSetting.IfSType;

            //销售
            if (this.pageParams.Type == "sale")
            {
                Context["title"] = "销售订单到期报警报表";
                Context["BtypeName"] = "往来单位名称";
                // When the BtypeAll setting is on, the shorter label replaces the one set just
                // above.
                if (UserConfigSetting.BtypeAll)
                {
                    Context["BtypeName"] = "往来单位";
                }
                // btypelx is 1 for sales and 2 for purchases, and is handed to the page as is.
                Context["btypelx"] = 1;
                this.Context["isPrint"] = LimitSetting.LIMIT_SALE_ORDER_ALERM_PRINT; //销售订单到期报警报表打印
                this.Context["isExport"] = LimitSetting.LIMIT_SALE_ORDER_ALERM_EXPORT; //销售订单到期报警报表导出
                this.Context["isShowOrder"] = LimitSetting.LIMIT_SALE_ORDER_VIEW;     //销售订单查看
                // Without the permission to check sale prices, the page gets "****" as the
                // replacement text for total amounts. With the permission, it gets an empty
                // string.
                this.Context["ReplaceTotalmoney"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            }
            //采购
            else
            {
                Context["title"] = "采购订单到期报警报表";
                Context["BtypeName"] = "往来单位名称";
                if (UserConfigSetting.BtypeAll)
                {
                    Context["BtypeName"] = "往来单位";
                }
                Context["btypelx"] = 2;
                this.Context["isPrint"] = LimitSetting.LIMIT_BUY_ORDER_ALERM_PRINT; //采购订单到期报警报表打印
                this.Context["isExport"] = LimitSetting.LIMIT_BUY_ORDER_ALERM_EXPORT; //采购订单到期报警报表导出
                this.Context["isShowOrder"] = LimitSetting.LIMIT_BUY_ORDER_VIEW;     //采购订单查看
                // Purchase pages test the cost-price permission instead of the sale-price
                // permission.
                this.Context["ReplaceTotalmoney"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            }
            Context["dateLabel"] = this.pageParams.Type == "sale" ? "交货时间：" : "到货时间：";
            Context["type"] = this.pageParams.Type;

            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;

            Context["OrderAlertDataSource"] = new OrderAlarmDataProvider(this.pageParams);
        }

        /// <summary>
        /// This method reads type from the raw query string rather than from pageParams. When type
        /// is "buy" and the base list contains key "374", that key's value is changed to "381". For
        /// example, {"374": "x"} becomes {"374": "381"}. All other cases return the base list
        /// unchanged.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            NameValueCollection queryString = this.Request.QueryString;
            var list = base.GetPageConfigID(pageConfigID);
            if (queryString.AllKeys.Contains("type"))
            {
                if (queryString["type"].ToString() == "buy")
                {
                    if (list.Keys.Contains("374"))
                    {
                        list["374"] = "381";
                    }
                }
            }
            return list;
        }
       

        /// <summary>
        /// 获取单据查看链接
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }


        /// <summary>
        /// 取消报警保存
        /// </summary>
        [WebMethod]
        public Boolean CancelAlertSave(long billnumberid, int id)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intBillNumberID", billnumberid);
                dbparams.Add("@id", id);

                try
                {
                    dbContext.ExecuteReturnValueProcedure("GP_CancelAlertSave", dbparams);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 延期报警保存
        /// </summary>
        [WebMethod]
        public int DelayAlertSave(long billnumberid, int delayType, string DelayValue, int id)
        {
            int re = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intBillNumberID", billnumberid);
                dbparams.Add("@chvDelayType", delayType);
                dbparams.Add("@chvDelayValue", DelayValue);
                dbparams.Add("@id", id);
                re = dbContext.ExecuteReturnValueProcedure("GP_DelayAlertSave", dbparams);
            }
            return re;
        }

        /// <summary>
        /// 绑定页面数据
        /// </summary>
        private void BindData()
        {
            Context["startdate"] = UserConfigSetting.MothFirstDay;
            Context["enddate"] = UserConfigSetting.NowDate;
        }

        /// <summary>
        /// 恢复报警保存
        /// </summary>
        [WebMethod]
        public HashObject ResetAlertSave(long billnumberid, int id)
        {
            // The result starts as success, with re set to 0 and the success message. Any
            // exception from the procedure switches it to re -1 and the failure message, so
            // callers check re rather than catching an error.
            HashObject re = new HashObject();
            re["re"] = 0;
            re["msg"] = "订单恢复报警保存成功";
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intBillNumberID", billnumberid);
                dbparams.Add("@ID", id);

                try
                {
                    dbContext.ExecuteReturnValueProcedure("GP_ResetAlertSave", dbparams);
                }
                catch (Exception)
                {
                    re["re"] = -1;
                    re["msg"] = "订单恢复报警保存不成功！";
                }
            }
            return re;
        }

        #region Report Info
        #region 产品权限 switch by  type

        // Info
        public override string IdentityID()
        {
            // "sale" selects the sales permission identity, and every other Type value falls
            // through to the purchase identity.
            if (this.pageParams.Type == "sale")

                return "LIMIT_SALE_ORDER_ALERM";

            return "LIMIT_BUY_ORDER_ALERM";
        }

        public override ReportPageInfo GetPageInfo()
        {
            // Both the page ID and the title follow the same sale-or-else-buy rule as IdentityID.
            if (this.pageParams.Type == "sale")
                return new ReportPageInfo()
                {
                    PageID = "LIMIT_SALE_ORDER_ALERM",
                    PageTitle = "销售订单到期报警报表"
                };

            return new ReportPageInfo()
            {
                PageID = "LIMIT_BUY_ORDER_ALERM",
                PageTitle = "采购订单到期报警报表"
            };
        }

        #endregion // 产品权限 switch by  type
        #endregion  //Report Info
    }

    [Serializable]
    public class OrderAlarmDataProvider : ReportMemoryDataSource<OrderAlarmPageParams>
    {
        public OrderAlarmDataProvider(OrderAlarmPageParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(OrderAlarmPageParams argument)
        {
            base.queryParams = argument;
        }

        /// <summary>
        /// The report loads its whole result at once, with no paging arguments.
        /// </summary>
        override protected System.Data.DataTable Query()
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                System.Data.DataTable dtHead = new System.Data.DataTable();
                // If any of the four date filters is blank or whitespace, the method returns an
                // empty table without calling the procedure.
                if (string.IsNullOrWhiteSpace(queryParams.StartDate) ||
                    string.IsNullOrWhiteSpace(queryParams.EndDate) ||
                    string.IsNullOrWhiteSpace(queryParams.StartDate1) ||
                    string.IsNullOrWhiteSpace(queryParams.EndDate1))
                {
                    return dtHead;
                }
                var dbparams = new SqlDbParameters();
                dbparams.Add("@OperatorID", SessionManager.EID);
                dbparams.Add("@type", queryParams.Type);
                dbparams.Add("@startdate", queryParams.StartDate);
                dbparams.Add("@enddate", queryParams.EndDate);
                dbparams.Add("@startdate1", queryParams.StartDate1);
                dbparams.Add("@enddate1", queryParams.EndDate1);

                //往来单位
                dbparams.Add("@DealBIDS", queryParams.DealBid);
                //经办人
                dbparams.Add("@EIDS", queryParams.Eid);

                dbparams.Add("@billcode", queryParams.BillCode);
                dbparams.Add("@comment", queryParams.Comment);
                dbparams.Add("@day", queryParams.Day);
                // The sid sent to the procedure comes from the user's settings, not from
                // queryParams.
                dbparams.Add("@sid", UserInfoSetting.SID);
                // IsReporting comes from the base data source and is forwarded so the procedure
                // can tell report runs apart.
                dbparams.Add("@isReporting", base.IsReporting);
                // IsLoginHit is always sent as 0 from this page.
                dbparams.Add("@IsLoginHit", 0);

                //是否包含已报警已处理订单
                dbparams.Add("@containdelayorder", queryParams.ContainDelayOrder);

                //是否停止预警
                dbparams.Add("@isstopalarm", queryParams.IsStopAlarm);

                dtHead = dbContext.QueryDataTable("Web_QueryOrderALert", dbparams);

                return dtHead;
            }
        }

        /// <summary>
        /// These four columns are totalled for the report footer before the base method adds its
        /// own summary items with the flags shown.
        /// </summary>
        public override void AddSummaryItems(SummaryItemCollection items)
        {
            items.Add("totalqty");
            items.Add("reachqty");
            items.Add("ntotal");
            items.Add("backqty");
            base.AddSummaryItems(items, true, false, UserConfigSetting.IsUseDefineTextSum);
        }

        public override string reportName()
        {
            // The report name follows the same sale-or-else-buy rule as the controller.
            if (queryParams.Type.ToString() == "sale")
            {
                return "销售订单到期报警";
            }
            else
            {
                return "采购订单到期预警";
            }
        }
    }
    /// <summary>
    /// The filters are bound from the page and kept with the serializable provider, so they are
    /// read again on each query.
    /// </summary>
    [Serializable]
    public class OrderAlarmPageParams : PageBaseParams
    {
        /// <summary>
        /// 单据类型(sale:销售订单;buy:采购订单)
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 截止时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartDate1 { get; set; }

        /// <summary>
        /// 截止时间
        /// </summary>
        public string EndDate1 { get; set; }

        /// <summary>
        /// 是否包含已报警已处理订单
        /// </summary>
        public int ContainDelayOrder { get; set; }

        /// <summary>
        /// sid
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        /// 经办人
        /// </summary>
        public string Eid { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DealBid { get; set; }

        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 延期天数
        /// </summary>
        public decimal Day { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 是否停止预警
        /// </summary>
        public int IsStopAlarm { get; set; }
    }
}
