/*
 * Backs an order-alert reset page. Initialize fills the page Context with default filters, labels
 * chosen by type, a permission flag and a data provider. Three web methods each call a stored
 * procedure to cancel, delay or reset the alert on one bill. AlertResetDataProvider runs the
 * listing query with the filters held in AlertResetPageParams, and SetQueryParams replaces those
 * stored parameters. Each database call opens its own IDbContext from the IoC container and
 * disposes it before returning.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.Web.Core.DataProviderQuery;
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.ReportModules.Order.OrderAlarm
{
    public class AlertReset : ParamsPagerController<AlertResetPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Type is compared only against "sale". Any other value, including null, takes the
            // non-sale labels, the non-sale permission and the non-sale name label below.
            string type = pageParams.Type;
            // obj carries the initial filter values to the view: start and end dates from
            // UserConfigSetting.MothFirstDay and NowDate, plus the sid from the page parameters.
            HashObject obj = new HashObject();
            obj["startdate"] = UserConfigSetting.MothFirstDay;
            obj["enddate"] = UserConfigSetting.NowDate;
            obj["sid"] = pageParams.Sid;

            Context["klabel"] = type == "sale" ? "发货仓库" : "入库仓库";
            Context["dateLabel"] = type == "sale" ? "交货时间" : "到货时间";
            // The permission flag exposed as "alert" is either the sale or the buy alert setting,
            // chosen by the same "sale" test.
            Context["alert"] = pageParams.Type == "sale" ? LimitSetting.LIMIT_SALE_ORDER_ALERM_SET : LimitSetting.LIMIT_BUY_ORDER_ALERM_SET;
            string BtypeName = "";
            // When BtypeAll is set, both branches use the same label, so Type only changes the
            // name label when BtypeAll is off.
            if (type == "sale")
            {
                if (UserConfigSetting.BtypeAll)
                {
                    BtypeName = "往来单位：";
                }
                else
                {
                    BtypeName = "客户名称：";
                }
            }
            else
            {
                if (UserConfigSetting.BtypeAll)
                {
                    BtypeName = "往来单位：";
                }
                else
                {
                    BtypeName = "供 货 商：";
                }
            }
            obj["type"] = type;
            Context["obj"] = obj;
            Context["BtypeName"] = BtypeName;
            Context["type"] = obj["type"];

            // The provider is built from the same pageParams instance, so its first query uses the
            // filters the page was opened with.
            Context["ResetAlertDataSource"] = new AlertResetDataProvider(pageParams);
        }

        /// <summary>
        /// Succeeds only when GP_CancelAlertSave returns 0; any non-zero return value makes the
        /// method return false. The bill id is read from the "billnumberid" key of the posted
        /// object.
        /// </summary>
        [WebMethodAttribute]
        public bool CancelAlertSave(HashObject obj)
        {
            int count = 0;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@intBillNumberID", obj["billnumberid"]);
                count = ctx.ExecuteReturnValueProcedure("GP_CancelAlertSave", param);
            }
            if (count != 0)
            {
                return false;
            }
            return true;
        }

        [WebMethodAttribute]
        public int DelayAlertSave(string billnumberid,int delayType,string DelayValue)
        {
            int count = 0;
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@intBillNumberID", billnumberid);
                param.Add("@chvDelayType", delayType);
                param.Add("@chvDelayValue", DelayValue);
                count = ctx.ExecuteReturnValueProcedure("GP_DelayAlertSave", param);
            }
            return count;
        }

        [WebMethodAttribute]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        [WebMethodAttribute]
        public bool ResetAlertSave(string billnumberid)
        {

            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@intBillNumberID", billnumberid);
                // Returning from inside the using block still disposes the context. A non-zero
                // return value from GP_ResetAlertSave is reported as false.
                if (ctx.ExecuteReturnValueProcedure("GP_ResetAlertSave", param) != 0)
                {
                    return false;
                }
            }
            return true;
        }



    }
 

    #region ResetAlertDataSource

    /// <summary>
    /// Filters posted by the page are passed to Web_QueryOrderResetALert as they are. Type also
    /// steers the labels in AlertReset.Initialize.
    /// </summary>
    [Serializable]
    public class AlertResetPageParams : PageBaseParams
    {
        public string Type { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string ReachDate { get; set; }
        public string Sid { get; set; }
        public string Eid { get; set; }
        public string DealBid { get; set; }
        public string Kid { get; set; }
        public decimal BillCode { get; set; }
    }

    [Serializable]
    public class AlertResetDataProvider : MemoryDataProviderBase<AlertResetPageParams>
    {
        public AlertResetDataProvider(AlertResetPageParams param) : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {

        }

        public override void SetQueryParams(AlertResetPageParams argument)
        {
            // The whole parameter object is replaced, so any filter not set on argument reaches
            // the next query as its default value (null, or 0 for BillCode).
            this.queryParams = argument;
        }
        protected override DataTable Query()
        {
            DataTable dt = new DataTable();
            using (IDbContext ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters paramList = new SqlDbParameters();
                // The operator id comes from the session at query time, not from the page
                // parameters.
                paramList.Add("@OperatorID", SessionManager.EID);
                paramList.Add("@type", this.queryParams.Type);
                paramList.Add("@startdate", this.queryParams.StartDate);
                paramList.Add("@enddate", this.queryParams.EndDate);
                paramList.Add("@reachdate", this.queryParams.ReachDate);
                paramList.Add("@dealbid", this.queryParams.DealBid);
                paramList.Add("@eid", this.queryParams.Eid);
                paramList.Add("@billcode", this.queryParams.BillCode);
                paramList.Add("@sid", this.queryParams.Sid);
                paramList.Add("@kid", this.queryParams.Kid);
                dt = ctx.QueryDataTable("Web_QueryOrderResetALert", paramList, commandType: CommandType.StoredProcedure);
            }
            return dt;
        }
    }
    #endregion
   }
