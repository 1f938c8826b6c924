/*
 * Backs the stock status detail report page. Initialize fills the view Context with labels,
 * visibility and permission flags, the formatted opening balances and the bill-type list, and
 * gives the grid a StockStatusDetailDataProvider built from the same page parameters. The opening
 * quantity, float quantity and amount come from the Gp_GetPreDateQtyOrTotal procedure through
 * GetPreDateQtyOrTotal, which the page can also call again as a web method. Other web methods
 * check for user-defined header columns, resolve bill URLs and decide how cost price is shown. The
 * constructor resolves the public service and loads the visible grid columns before any of this
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.ReportModules.Common;
using TelriDor.Web.Core;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.Stocks.StockStatus.Detail
{
    public class StockStatusDetail : ReportBaseController<StockStatusDetailPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // A goods id whose bas_ptype row has a nonzero sonnum is a category. That switches the
            // hint label and, when the page was not opened from the menu, hides the quantity
            // columns.
            var isParent = CheckBaseIsParent();
            Context["ptypeHint"] = isParent ? "商品类别：" : "所查商品：";
            Context["showNum"] = !(isParent && pageParams.IsNotFromMenu);
            // Float quantity follows the same rule as showNum and also needs double units to be
            // enabled.
            Context["showfloatqty"] = !(isParent && pageParams.IsNotFromMenu) && UserConfigSetting.DoubleUnit;

            Context["StockStatusDetailDataSource"] = new StockStatusDetailDataProvider(pageParams);
            // The casts below rely on GetPreDateQtyOrTotal always storing all three keys as
            // decimals, which are zero when the procedure returns no row.
            IDictionary<string, object> dr = GetPreDateQtyOrTotal(pageParams);
            var qty = ((decimal)dr["dcQty"]).ToQty(); ;
            var floatqty = ((decimal)dr["dcfloatQty"]).ToQty(); ;
            var total = ((decimal)dr["dcTotal"]).ToTotal();
            Context["iniqty"] = DigitConfigSetting.FormaDigit(qty, DigitType.Qty);
            Context["inifloatqty"] = DigitConfigSetting.FormaDigit(floatqty, DigitType.Qty);
            Context["initotal"] = DigitConfigSetting.FormaDigit(total, DigitType.Total);
            Context["billtypes"] = GetBillTypeList();
            Context["isExport"] = LimitSetting.LIMIT_GOODS_DETAIL_EXPORT;
            Context["isPrint"] = LimitSetting.LIMIT_GOODS_DETAIL_PRINT;
            Context["IsUseAllotOnpassage"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            // Without the cost-price permission the view gets a masked string instead of an empty
            // one.
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKRECPRICE ? "" : "****";
            Context["Limit_Costcalculation"] = LimitSetting.LIMIT_COSTCALCULATION;

        }
        public override IDictionary<string, string> GetPageConfigID(List<string> pageConfigID)
        {
            var result = base.GetPageConfigID(pageConfigID);
            // For the virtual-stock variant (pageUrl "v"), config id 385 is remapped to 386, but
            // only when the base result already has that key.
            if (pageParams.pageUrl == "v" && result.Keys.Contains("385"))//虚拟库存
            {
                result["385"] = "386";
            }

            return result;
        }
        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            var pageId = "LIMIT_GOOSSTOCKS_DETAIL";
            return string.Format("{0}_0", pageId);
        }
        public IPublicAppService PublicAppService { get; private set; }
        public StockStatusDetail()
        {
            PublicAppService = Resolve<IPublicAppService>();
            DtColumns = PublicAppService.GetReportGridVisibleControlRight("stockStatus", SessionManager.EID);
        }
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo() { PageID = "LIMIT_GOOSSTOCKS_DETAIL", PageTitle = "库存状况明细表" };
        }

        [WebMethod]
        public bool HasDefine(int billtype)
        {
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @"select count(*) ct From Sys_Column_ConfigMoudle scc 
left join  Sys_Column_UserDefine uf ON uf.ConfigModuleID = scc.ConfigModuleID  LEFT JOIN Sys_Column_UserDefineDisplayName ufName ON uf.ColumnID= ufName.ColumnID 
where scc.BillType=@billtype and scc.DetailPart=0 and uf.IsDisplay=1  ";
                var p = new SqlDbParameters();
                p.Add("@billtype", billtype);
                return ctx.ExecuteScalar<int>(sql, p) > 0;
            }
        }
        private bool CheckBaseIsParent()
        {
            bool isParent = false;
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@pid", pageParams.PID);
               
                var dt1 = ctx.QueryDataTable("select top 1 sonnum from bas_ptype where pid=@pid", p);
                if (dt1 != null && dt1.Rows.Count > 0 && dt1.Rows[0]["sonnum"].ToString() != "0")
                {
                    isParent = true;
                }
            }
            return isParent;
        }


        [WebMethod]
        public IHashObject GetPreDateQtyOrTotal(StockStatusDetailPageParam pageParams)
        {
            decimal qty = 0, floatqty = 0, total = 0;
            IHashObject result = new HashObject();
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@OperatorID", pageParams.OperatorId);
                p.Add("@StartDate", pageParams.StartDate);
                p.Add("@PID", pageParams.PID.AsEmptyIfNull());
                p.Add("@KID", pageParams.KID.AsEmptyIfNull());
                p.Add("@EID", pageParams.EID.AsEmptyIfNull());
                p.Add("@SID", pageParams.SID);
                p.Add("@IsShowAllot", pageParams.DisplayAllot);
                p.Add("@ItemId",pageParams.ItemId.AsEmptyIfNull());
                p.Add("@GoodsNumber", pageParams.GoodsNumber.AsEmptyIfNull());

                var dt = ctx.QueryDataTable("Gp_GetPreDateQtyOrTotal", p, commandType: CommandType.StoredProcedure);
                // If the procedure returns several rows, the last one wins. With none, all three
                // values stay zero.
                foreach (DataRow row in dt.Rows)
                {
                    qty = Convert.ToDecimal(row["qty"]);
                    floatqty = Convert.ToDecimal(row["floatqty"]);
                    total = Convert.ToDecimal(row["total"]);
                }
                result["dcQty"] = qty;
                result["dcfloatQty"] = floatqty;
                result["dcTotal"] = total;
            }
            return result;
        }

        private string FormatNumberZero(object number, int zero)
        {
            switch (zero)
            {
                case 2:
                case 4:
                    break;
                default:
                    zero = 4;
                    break;
            }
            if (number == DBNull.Value)
            {
                return "0";
            }


            if (zero == 2 && Convert.ToDecimal(number).ToString("N") == "0.00" || zero == 4 && Convert.ToDecimal(number).ToString("N4") == "0.0000")
            {
                return "0";
            }

            if (zero == 2)
            {
                return Convert.ToDecimal(number).ToString("N");
            }
            else
            {
                return Convert.ToDecimal(number).ToString("N4");
            }
        }


        private IHashObjectList GetBillTypeList()
        {
            // When Assets equals 1 the raw table is used. Otherwise a CASE gives bill types 84, 85
            // and 78 fixed-asset names.
            var sql = UserConfigSetting.Assets == 1 ? "select * from sys_billname " : "select Billtype, case billtype when 84 then '固定资产购买单' " +
                               " when 85 then '固定资产变卖单' when 78 then '固定资产折旧单'" +
                               " else billname end as BillName,Billtype,BillName,SortId,detailTable" +
                               " from sys_BillName";
            // Every later exclusion is appended with " and", so a where clause is added first: a
            // version branch's, or a neutral one when neither edition matches.
            if (VersionInfo.IsS9Version() || VersionInfo.IsS6Version())
            {
                sql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195)";
            }
            if (VersionInfo.IsS1OrS3Version())
            {
                sql += " where billtype not in (177,178,179,180,182,186,191,197,198,200,196,192,195,165,166,167,168,169,170,171,172,173,174,175,148,150,149,151,139,126)";
            }
            if (!sql.Contains(" where ")) sql += " where 1=1";
            // Each setting removes the bill types of a feature that is off: 187/188 without
            // IfSType, 205/206 unless Costing is 0, 2 or 4, 203 without serial support, and
            // 400–405 without invoicing.
            if (!UserConfigSetting.IfSType) sql += " and billtype not in (187,188)";
            if (UserConfigSetting.Costing != 0 && UserConfigSetting.Costing != 2 && UserConfigSetting.Costing != 4)
            {
                sql += " and billtype not in (205,206)";
            }
            if (!ApplicationSetting.CheckCanSerial())
            {
                sql += " and billtype not in (203)";
            }

            if (!UserConfigSetting.IsInvoice)
            {
                sql += " and billtype not in (400,401,402,403,404,405)";
            }
            // Types 421 and 422 are excluded in every case.
            sql += " and billtype not in(421,422) ";
            using (var ctx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return ctx.Select(sql);
            }
        }

        /// <summary>
        ///     打开单据
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }
        
        /// <summary>
        /// 显示成本价
        /// </summary>
        [WebMethod]
        public string ShowCostPrice(int pricetype)
        {
            return TelriDor.Web.ReportModules.Common.ReportCommonSettings.LimitConfig.ShowCostPrice(pricetype);
        }
    }
}
