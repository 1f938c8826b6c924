/*
 * Shows product price information for a bill line and saves edits to it. Initialize stamps a fixed
 * UsePrice value onto the page parameters and works out which price columns and buttons are
 * visible from the bill type, audit flag, cost-sale flag and user limits. It then hands the same
 * parameter object to ShowPmPriceInfoProvider. The provider turns the id fields and the session
 * operator id into SQL parameters and loads rows through Web_ShowPriceinfo as a DataTable.
 * SavePTypeInfo is a web method that forwards edits to the price application service resolved from
 * the IoC container.
 */
using Galbenia.Web.Ajax;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Application.Dto.PtypePriceInfo;
using TelriDor.Web.BasicConfigModules.Application.Services.PtypePriceInfo;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Logger;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.DbConnection;
using System.Data;
using System;
using TelriDor.Web.Core;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class ShowPmPriceInfo : ParamsPagerController<ShowPmPriceInfoPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            pageParams.UsePrice = "商品物价信息";  //【使用】商品物价信息表

            // The received-price column is visible unless IfSType is on, and bill types 401, 402
            // and 403 then hide it regardless.
            Context["ifshowRecprice"] = !TelriDor.Web.Config.UserConfigSetting.IfSType;
            // Both special columns start hidden; at most one is turned on, by bill type 301 or
            // 300.
            Context["showrecappraisalprice"] = false;
            Context["showrecsendprice"] = false;
            if (pageParams.BillType == 301) //出货-受托加工
            {
                Context["showrecappraisalprice"] = true;
            }
            else if (pageParams.BillType == 300) //入库-受托加工
            {
                Context["showrecsendprice"] = true;
            }
            if (pageParams.BillType == 402 || pageParams.BillType == 403 || pageParams.BillType == 401)
            {
                Context["ifshowRecprice"] = false;
            }
            // Buy and sale columns default to visible and are only switched off by the bill-type
            // checks below, so an unlisted type such as 12 shows both.
            Context["ifshowBuyprice"] = true;
            Context["ifshowSaleprice"] = true;
            if (pageParams.BillType == 11 || pageParams.BillType == 45 || pageParams.BillType == 402 || pageParams.BillType == 403) //进货单、进货退货单、组装单、拆卸单 不显示进价
            {
                Context["ifshowBuyprice"] = false;
            }

            if (pageParams.BillType == 34 || pageParams.BillType == 6 || pageParams.BillType == 400 || pageParams.BillType == 401) //销售单、销售退货单 不显示售价
            {
                Context["ifshowSaleprice"] = false;
            }
            Context["useprice"] = pageParams.UsePrice;
            // The provider is built after UsePrice has been set, so it receives the parameter
            // object with that value in place.
            Context["PmPriceInfoDataSource"] = new ShowPmPriceInfoProvider(pageParams);
            var CostSale = pageParams.CostSale;
            // The modify button appears only when CostSale is false and the user holds the
            // price-modify limit.
            Context["modifyBtn"] = (!CostSale && LimitSetting.LIMIT_PRICE_MANAGE_INFO_MODIFY);

            // Needs both a bill type accepted by SelectPriceisVisible and a true _auditFlag; bill
            // 11 with _auditFlag false gives false.
            Context["selectprice"] = SelectPriceisVisible(pageParams.BillType) && pageParams._auditFlag;

            Context["showupdateprice"] = pageParams._auditFlag;

            Context["ReplaceCaption"] = new PriceNameSetUtils().GetListData();//获取自定义中文替换名称
        }

        /// <summary>
        /// Returns true for the 25 listed bill types and false for any other value, including 0.
        /// </summary>
        private bool SelectPriceisVisible(int billtype)
        {
            switch (billtype)
            {
                case 305:
                case 11:
                case 184:
                case 300:
                case 45:
                case 160:
                case 140:
                case 142:
                case 141:
                case 185:
                case 301:
                case 34:
                case 6:
                case 161:
                case 144:
                case 146:
                case 145:
                case 204:
                case 402:
                case 313:
                case 46:
                case 12:
                case 400:
                case 401:
                case 403:
                    return true;
                default:
                    return false;
            }
        }


        /// <summary>
        /// Container used by SavePTypeInfo, taken from the shared IocManager.Instance.
        /// </summary>
        protected IIocManager Manger = IocManager.Instance;

        /// <summary>
        /// Resolves the concrete PmPriceAppService on each call, passes the dto through unchanged
        /// and returns the service's integer result as it is.
        /// </summary>
        [WebMethod]
        public int SavePTypeInfo(SavePTypeInfoInput dto)
        {
            IPmPriceAppService service = Manger.Resolve<PmPriceAppService>();
            var result = service.SavePtypeInfo(dto);
            return result;
        }
    }

    /// <summary>
    /// Marked Serializable; the serializable provider below holds an instance of it as its
    /// queryParams.
    /// </summary>
    [Serializable]
    public class ShowPmPriceInfoPageParam : PageBaseParams
    {
        /// <summary>
        ///  单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 使用
        /// </summary>
        public string UsePrice { get; set; }

        /// <summary>
        /// Not sent to Web_ShowPriceinfo by Query, unlike the PID through cid fields below.
        /// </summary>
        public string Stypeid { get; set; }

        public string PID { get; set; }

        public string KID { get; set; }

        public string munit { get; set; }

        public string munitid { get; set; }

        public string Bid { get; set; }

        public string Sid { get; set; }

        public string cid { get; set; }

        /// <summary>
        /// When true, hides the modify button whatever the price-modify limit says.
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// Gates both the price-selection and the update-price context flags.
        /// </summary>
        public bool _auditFlag { get; set; }

    }

    [Serializable]
    public class ShowPmPriceInfoProvider :
        MemoryDataProviderBase<ShowPmPriceInfoPageParam>
    {
        /// <summary>
        /// Passes the session connection-string accessor and the query parameters to the base
        /// class.
        /// </summary>
        public ShowPmPriceInfoProvider(ShowPmPriceInfoPageParam queryParams)
            : base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams ,false)
        {
        }

        protected override DataTable Query()
        {
            // Nine parameters are sent; OperatorID comes from the session EID rather than the page
            // parameters, and the id fields go through as strings.
            var p = new SqlDbParameters();
            p.Add("@OperatorID", SessionManager.EID);
            p.Add("@Pid", queryParams.PID);
            p.Add("@KId", queryParams.KID);
            p.Add("@munit", queryParams.munit);
            p.Add("@munitid", queryParams.munitid);
            p.Add("@Bid", queryParams.Bid);
            p.Add("@BillType", queryParams.BillType);
            p.Add("@Sid", queryParams.Sid);
            p.Add("@Cid", queryParams.cid);
            // The context is disposed when the using block ends, after QueryDataTable has returned
            // its table.
            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_ShowPriceinfo", p);
            }
        }

        /// <summary>
        /// Replaces the parameter reference as a whole, so a later Query reads the new object's
        /// fields.
        /// </summary>
        public override void SetQueryParams(ShowPmPriceInfoPageParam queryParams)
        {
            this.queryParams = queryParams;
        }
    }
}
