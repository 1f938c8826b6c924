/*
 * Builds a grouped order-detail report page that serves either sale orders or purchase orders, as
 * chosen by pageParams.BillType, while SearchType values 1, 2 and 3 switch to grouping-specific
 * titles. Initialize fills Context with the title, permission flags, wording, user settings and a
 * data provider built from the same page parameters. IdentityID, InitConfigId and GetPageInfo
 * derive page ids from BillType and IsMenu, and GetPageInfo repeats the title rules from
 * Initialize. GetPageConfigID adjusts one column-config entry for purchase orders, and GetLoadUrl
 * is callable from the page's script.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Galbenia.Web;
using Galbenia.Web.Script.UI;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using TelriDor.Web.Models;

namespace TelriDor.Web.ReportModules.Order.OrderMxQuery
{    
    public class OrderMxQuery : ReportBaseController<OrderMxQueryPageParam>
    {
        /// <summary>
        /// base.Initialize runs first so pageParams is available before any Context value is
        /// derived from it.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Any BillType other than the sale-order type falls to the purchase title; SearchType
            // 0 or any value outside 1 to 3 keeps this default.
            string title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "销售订单分组明细表" : "采购订单分组明细表";

            if (this.pageParams.SearchType == 1)
            {
                title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "往来单位销售订单分组明细表" : "往来单位采购订单分组明细表";
            }

            if(this.pageParams.SearchType == 2)
            {
                title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "职员销售订单分组明细表" : "职员采购订单分组明细表";
                this.Context["startdate"] = this.pageParams.StartDate;
                this.Context["enddate"] = this.pageParams.EndDate;
            }

            if (this.pageParams.SearchType == 3)
            {
                title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "仓库销售订单分组明细表" : "仓库采购订单分组明细表";
                this.Context["startdate"] = this.pageParams.StartDate;
                this.Context["enddate"] = this.pageParams.EndDate;
            }

            this.Context["title"] = title;
            //记录当前这个页面 应该是销售或是采购的类型
            this.Context["billtype"] = (int)pageParams.BillType;
            // These two defaults stand for sale orders and are overwritten only in the
            // purchase-order branch below.
            this.Context["isTotalFee"] = true;
            this.Context["isBuyOrder"] = false;

            // If BillType is neither the sale nor the purchase type, isPrint and isExport are
            // never set.
            if (pageParams.BillType == BillType.SALEORDER_VCHTYPE)
            {
                this.Context["isPrint"] = LimitSetting.LIMIT_SALE_ORDER_GROUPMX_PRINT;
                this.Context["isExport"] = LimitSetting.LIMIT_SALE_ORDER_GROUPMX_EXPORT;

            }
            if (pageParams.BillType == BillType.BUYORDER_VCHTYPE)
            {
                this.Context["isPrint"] = LimitSetting.LIMIT_BUYORDER_MXINFO_PRINT;
                this.Context["isExport"] = LimitSetting.LIMIT_BUYORDER_MXINFO_EXPORT;
                this.Context["isTotalFee"] = false;
                // True only when the product classify setting equals one of the two listed strings
                // and AllowBuyQC is also on.
                this.Context["isBuyOrder"] = (SysDataSetting.ProdcutClassify == "1" || SysDataSetting.ProdcutClassify == "999") && UserConfigSetting.AllowBuyQC;
            }


            this.Context["searchtype"] = this.pageParams.SearchType;

            // Viewing the linked order is gated by the sale-order or the buy-order view
            // permission, matching the page's bill type.
            this.Context["showLoadOrder"] = (pageParams.BillType == BillType.SALEORDER_VCHTYPE ?  LimitSetting.LIMIT_SALE_ORDER_VIEW: LimitSetting.LIMIT_BUY_ORDER_VIEW);
           
            this.Context["usefreeitem"] = UserConfigSetting.IsFreeItem;

            // Gridtype 1 or 4 means tax columns are shown; BackHasTax below also requires
            // BackAffectsCompleteStatus.
            this.Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;


            this.Context["fh"] = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "发货" : "收货";
            this.Context["wfh"] = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "未发货" : "未收货";

            this.Context["BackAffectsCompleteStatus"] = UserConfigSetting.BackAffectsCompleteStatus;
            this.Context["BackHasTax"] = ( UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ) && UserConfigSetting.BackAffectsCompleteStatus;

            #region 
            if(pageParams.BillType == BillType.SALEORDER_VCHTYPE)
            {
                // An empty string leaves prices visible, while "****" masks them for users without
                // the sale-price (or, below, cost-price) permission.
                this.Context["ReplaceText"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
            }
            else
            {
                this.Context["ReplaceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            }
            #endregion

            // The provider receives the same pageParams object, so its query uses the same bill
            // type, search type and dates as this page.
            this.Context["OrderMx"] = new OrderMxQueryDataProvider(this.pageParams);
            //查看下面菜单下的报表取数时间
            if (!this.pageParams.IsMenu)
            {
                this.Context["startdate"] = this.pageParams.StartDate;
                this.Context["enddate"] = this.pageParams.EndDate;
            }
            else
            {
                this.Context["startdate"] = UserConfigSetting.MothFirstDay;
                this.Context["enddate"] = UserConfigSetting.NowDate;
            }

            //是否启用箱装量
            this.Context["IfMultiCode"] = UserConfigSetting.IfMultiCode;
            //是否启用生产日期
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate;
            //是否启用有效期
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate;
            //是否启用货号
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
        }

        /// <summary>
        /// 重写这里的文件
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {

            NameValueCollection queryString = this.Request.QueryString;
            IDictionary<string, string> columnConfig = base.GetPageConfigID(pageConfigID);
            // && binds tighter than ||, so this reads as (query has billtype equal to "301") OR
            // (BillType is the buy-order type); either alone triggers the remap.
            if (queryString.AllKeys.Contains("billtype") && queryString["billtype"].ToString() == "301"||
                (BillType)this.pageParams.BillType == BillType.BUYORDER_VCHTYPE)
            {
                // The value is replaced only when the key already exists; no key is added
                // otherwise.
                if (columnConfig.Keys.Contains("375"))
                {
                    columnConfig["375"] = "382";
                }
            }

            return columnConfig;
        }
        /// <summary>
        /// Exposed as a web method so client script can fetch the load URL for a given bill type.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// The base id is kept only for bill types other than sale and buy orders; e.g. a sale
        /// order yields "SALE_ORDER_GROUPMX_0".
        /// </summary>
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configID = base.InitConfigId(entity);
            if (pageParams.BillType == BillType.SALEORDER_VCHTYPE)
            {
                configID = "SALE_ORDER_GROUPMX";
            }
            if (pageParams.BillType == BillType.BUYORDER_VCHTYPE)
            {
                configID = "LIMIT_BUYORDER_MXINFO";
            }
            return string.Format("{0}_0", configID);

        }

        public override string IdentityID()
        {
            // Non-menu pages get the same fixed id whatever the bill type; the ids here must stay
            // aligned with the PageID values in GetPageInfo.
            if (!this.pageParams.IsMenu) return "123";
            if (this.pageParams.BillType == BillType.SALEORDER_VCHTYPE)
            {
                return "SALE_ORDER_GROUPMX";
            }
            else
            {
                return "LIMIT_BUYORDER_MXINFO";
            }
        }

        /// <summary>
        /// 重写此方法取得 页面头部字段信息
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            // Same title rules as Initialize; both places must be changed together or the header
            // and the page title will disagree.
            string title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "销售订单分组明细表" : "采购订单分组明细表";

            if (this.pageParams.SearchType == 1)
            {
                title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "往来单位销售订单分组明细表" : "往来单位采购订单分组明细表";
            }

            if (this.pageParams.SearchType == 2)
            {
                title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "职员销售订单分组明细表" : "职员采购订单分组明细表";
            }

            if (this.pageParams.SearchType == 3)
            {
                title = pageParams.BillType == BillType.SALEORDER_VCHTYPE ? "仓库销售订单分组明细表" : "仓库采购订单分组明细表";
            }

            // PageID follows the same IsMenu and BillType branches as IdentityID, so a non-menu
            // purchase page also gets "123".
            if (!this.pageParams.IsMenu) return new ReportPageInfo { PageID = "123", PageTitle = title };
            if (this.pageParams.BillType == BillType.SALEORDER_VCHTYPE)
            {

                return new ReportPageInfo { PageID = "SALE_ORDER_GROUPMX", PageTitle = title };
            }
            else
            {
                return new ReportPageInfo { PageID = "LIMIT_BUYORDER_MXINFO", PageTitle = title };
            }
        }
    }
}
