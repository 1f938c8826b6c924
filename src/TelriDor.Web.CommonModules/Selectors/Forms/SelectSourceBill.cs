/*
 * Sets up a picker page for choosing a source bill and copying its lines. Initialize gives the
 * shared pageParams a default date range, from the month-processing date to today, and builds the
 * header-grid data provider from them. It also builds a separate detail-grid provider, then works
 * out column visibility, captions and price masking from user settings and the old bill type.
 * InitializeContext adds the client-side values: bill type, date range, a currency list with a
 * blank first row, the stock caption and the business-unit flag. The GetSourceDetail web method
 * reuses the same pageParams object, switched to detail mode, to load the lines of the bills the
 * user picked.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using System;
using Galbenia.Web.Ajax;
using System.Data;
using TelriDor.Web.Config;
using TelriDor.Web.Models;
using Galbenia.Language;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using Galbenia.Web.Script;
using System.Collections.Generic;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    /// <summary>
    /// Picker for source bills to copy lines from. It has a header grid and a detail grid, and
    /// price captions and masking that depend on the old bill type.
    /// </summary>
    public class SelectSourceBill : SelectBillBaseController<SelectSourceBillPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            // Casting the enum to int before ToString gives the numeric code, such as "34", and
            // not the member name. The ListContains checks and the switch in columnInfo compare
            // against these numeric codes.
            string oldBillType = ((int)base.pageParams.OldBillType).ToString();
            string billType = ((int)base.pageParams.BillType).ToString();
            int gridtype = UserConfigSetting.Gridtype;
            string startDate = StypeMonthProcSetting.MonthProcDate;
            // These assignments come before the provider on the next lines is built, so the header
            // provider carries this date range and IsDetail set to false.
            base.pageParams.StartDate = startDate;
            base.pageParams.EndDate = DateTime.Now.FormatCN();
            // False marks the header query. GetSourceDetail later sets this same object to true
            // before it queries detail rows.
            base.pageParams.IsDetail = false;


            base.Context["dataSource"] = new SelectSourceBillDataProvider(pageParams);
            base.Context["canuse"] = true;
            base.Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;//是否开启辅助属性
            base.Context["visablestype"] = UserConfigSetting.IfSType;//是否开启商品切换
            // The detail grid gets its own parameter object holding only IsDetail and OldBillType,
            // so the date range and other filters above do not reach it.
            base.Context["dataSource1"] = new SelectSourceBillDataProvider(new SelectSourceBillPageParam() { IsDetail = true, OldBillType = base.pageParams.OldBillType });
            base.Context["usercodecaption"] = AppLanguage.GetText("PTYPE_USERCODE", "商品编码");
            base.Context["fullnamecaption"] = AppLanguage.GetText("PTYPE_FULLNAME", "商品名称");

            // Produce date, valid date and batch number columns appear only when the feature is on
            // and the costing method is Default, ProduceDate, ProductNumber or ValidDate.
            base.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && (UserConfigSetting.Costing == (int)CostType.Default || UserConfigSetting.Costing == (int)CostType.ProduceDate || UserConfigSetting.Costing == (int)CostType.ProductNumber || UserConfigSetting.Costing == (int)CostType.ValidDate);
            base.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && (UserConfigSetting.Costing == (int)CostType.Default || UserConfigSetting.Costing == (int)CostType.ProduceDate || UserConfigSetting.Costing == (int)CostType.ProductNumber || UserConfigSetting.Costing == (int)CostType.ValidDate);
            base.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && (UserConfigSetting.Costing == (int)CostType.Default || UserConfigSetting.Costing == (int)CostType.ProduceDate || UserConfigSetting.Costing == (int)CostType.ProductNumber || UserConfigSetting.Costing == (int)CostType.ValidDate);
            // The commission column shows only when the old bill type is 140 or 144.
            base.Context["commssionVisible"] = "140,144".ListContains(oldBillType);
            base.Context["priceTitleVisible"] = UserConfigSetting.IsForeignCurrency;
            
            // Both codes go in as strings. The old bill type picks the caption set, and the target
            // bill type chooses between variants for 140, 144, 402 and 400.
            var title = columnInfo(oldBillType, billType);
            // The title array is indexed as 0 price, 1 amount, 2 returned quantity, 3 visibility
            // flag "1" or "0", and 4 original-currency price.
            base.Context["backTitle"] = title[2].ToString();
            base.Context["backTitleVisible"] = title[3].ToString() == "1";
            base.Context["npriceTitle"] = title[4].ToString();
            base.Context["priceTitle"] = title[0].ToString();
            base.Context["totalTitle"] = title[1].ToString();
            // An empty string means no masking. It is overwritten with "****" below only when the
            // matching price right is missing, and any other old bill type keeps it empty.
            base.Context["passWordText"] = "";
            // Prices are masked as "****" when the user lacks the cost-price right (for 34 and
            // 804) or the sale-price right (for 11 and 305).
            if ("34,804".ListContains(oldBillType))
            {
                // Only the cost-price right is checked here. The sale-price right is checked only
                // in the branch for 11 and 305.
                if (!LimitSetting.LIMIT_CHECKCOSTPRICE)
                {
                    base.Context["passWordText"] = "****";
                }
            }
            else if ("11,305".ListContains(oldBillType))
            {
                if (!LimitSetting.LIMIT_CHECKSALEPRICE)
                {
                    base.Context["passWordText"] = "****";

                }
            }
            // Grid type 4 shows both the discount and tax columns, 2 shows discount only, and 1
            // shows tax only.
            base.Context["disVisible"] = gridtype.Equals(2) || gridtype.Equals(4);
            base.Context["taxVisible"] = gridtype.Equals(1) || gridtype.Equals(4);
            base.Context["oldBillType"] = oldBillType;
            // The grid key carries the old bill type as a suffix, so old type 34 gives
            // "SelectSourceBill34".
            base.Context["SelectSourceBill"] = "SelectSourceBill" + oldBillType;
        }

        private string GetStockTitle()
        {
            var billType = ((int)base.pageParams.BillType).ToString();
            // Bill types 6, 145, 146 and 161 get the inbound caption "入库". Every other bill type
            // gets the outbound caption.
            if ("6,145,146,161".SplitContains(billType, ','))
            {
                return "入库";
            }
            else
            {
                return "出库";
            }
        }

        private bool IsShowBtype()
        {
            if (!UserConfigSetting.UsedThirdPartyPay)
                return false;
            // Bill 305 never shows the business unit, even when third-party pay is on.
            return ((int)base.pageParams.BillType).Equals(305) ? false : true;
        }

        protected override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("billtype", ((int)base.pageParams.BillType).ToString(), true);
            // These date defaults match the range written into pageParams in Initialize, so the
            // page's date inputs start at the range the header grid was loaded with.
            item.AddContext("startDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("endDate", DateTime.Now.FormatCN());
            item.AddContext("CurrencyVisible", CurrencyVisible(base.pageParams), true);
            // The blank row at index 0 from GetCurrencies becomes the first dropdown entry.
            item.AddContext("Currencies", GetCurrencies(), false);
            item.AddContext("showStype", UserConfigSetting.IfSType);
            item.AddContext("ktypeTitle", GetStockTitle(), false);
            item.AddContext("isShowBtype", IsShowBtype(), false);
        }

        /// <summary>
        /// 是否用外币
        /// </summary>
        /// <returns></returns>
        private bool CurrencyVisible(SelectSourceBillPageParam param)
        {
            if (!UserConfigSetting.IsForeignCurrency)
                return false;
            // Unlike the draft picker, CID is compared directly, with no null fallback.
            if (param.CID <= 0)
                return false;
            return true;
        }

        protected IHashObjectList GetCurrencies()
        {
            // The new empty list is replaced by the query result inside the using block. The
            // database context is disposed before the blank row is added.
            IHashObjectList item = new HashObjectList();
            string sql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency 
                        WHERE Deleted = 0 order by CID desc";

            using (IDbContext idx = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                item = idx.Select(sql);
            }
            // The keys repeat the selected column names, so the blank row has the same shape as
            // the rows from the database.
            var dic = new Dictionary<string, object>();
            dic.Add("cid", "");
            dic.Add("usercode", "");
            dic.Add("fullname", "");
            dic.Add("Sysrow", "");
            dic.Add("basistype", "");
            dic.Add("rate", "");
            item.Insert(0, new HashObject(dic));
            return item;
        }
        /// <summary>
        /// 根据不同的数据类型确定不同的价格列
        /// </summary>
        private string[] columnInfo(string oldBillType, string billType)
        {
            // Defaults: an old bill type with no case returns four empty captions and a visible
            // flag of "1". So does 402 not paired with 403, and 400 not paired with 401.
            string caption1 = "";
            string caption2 = "";
            string caption3 = "";
            bool visible = true;
            string caption4 = "";
            switch (oldBillType)
            {
                case "11":
                case "12":
                case "305":
                    caption1 = "销售单价（本位币）";
                    caption2 = "销售金额";
                    caption3 = "已退货数量";
                    // The returned-quantity column shows only if the sales-return quantity setting
                    // is on. Type 34 does the same using the purchase setting.
                    visible = UserConfigSetting.QtySaleBack;
                    caption4 = UserConfigSetting.IsForeignCurrency ? "销售单价（原币）" : "销售单价";
                    break;
                case "34":
                    caption1 = "采购单价（本位币）";
                    caption2 = "采购金额";
                    caption3 = "已退货数量";
                    visible = UserConfigSetting.QtyBuyBack;
                    caption4 = UserConfigSetting.IsForeignCurrency ? "采购单价（原币）" : "采购单价";
                    break;
                case "140":
                    // For old type 140, target 142 gets the consignment captions and any other
                    // target gets the delivery captions. For both 140 and 144, visible stays true,
                    // so the settled-quantity column always shows.
                    if (billType == "142")
                    {
                        caption1 = "委托单价（本位币）";
                        caption2 = "委托金额";
                        caption3 = "已按单结算数量";
                        caption4 = UserConfigSetting.IsForeignCurrency ? "委托单价（原币）" : "委托单价";
                    }
                    else
                    {
                        caption1 = "发货单价（本位币）";
                        caption2 = "发货金额";
                        caption3 = "已按单结算数量";
                        caption4 = UserConfigSetting.IsForeignCurrency ? "发货单价（原币）" : "发货单价";
                    }
                    break;
                case "144":
                    if (billType == "146")
                    {
                        caption1 = "受托单价（本位币）";
                        caption2 = "受托金额";
                        caption3 = "已按单结算数量";
                        caption4 = UserConfigSetting.IsForeignCurrency ? "受托单价（原币）" : "受托单价";
                    }
                    else
                    {
                        caption1 = "收货单价（本位币）";
                        caption2 = "收货金额";
                        caption3 = "已按单结算数量";
                        caption4 = UserConfigSetting.IsForeignCurrency ? "收货单价（原币）" : "收货单价";
                    }
                    break;
                case "402"://委托加工销货单
                    // This break leaves every caption empty when a 402 source is not loaded into a
                    // 403. Only the 402 to 403 pair gets captions. Its caption4 is the
                    // original-currency text whatever IsForeignCurrency says.
                    if (billType != "403")
                    {
                        break;
                    }
                    caption4 = "销售单价（原币）";
                    caption1 = "销售单价（本位币）";
                    caption2 = "销售金额";
                    caption3 = "已退货数量";
                    break;
                case "400"://委托加工商进货单
                    // The same rule applies here: only a 400 source loaded into a 401 gets
                    // purchase captions. Any other pairing returns empty captions.
                    if (billType != "401")
                    {
                        break;
                    }
                    caption4 = "采购单价（原币）";
                    caption1 = "采购单价（本位币）";
                    caption2 = "采购金额";
                    caption3 = "已退货数量";
                    break;
            }

            // Example: old type "34" with QtyBuyBack off returns {"采购单价（本位币）", "采购金额", "已退货数量",
            // "0", caption4}. caption4 is "采购单价（原币）" when foreign currency is on and "采购单价"
            // otherwise.
            return new string[] { caption1, caption2, caption3, visible ? "1" : "0", caption4 };
        }

        [WebMethod]
        public DataTable GetSourceDetail(List<int> billNumberIDList, int billType, string pid,string remarks)
        {
            // An empty id list returns null at once, with no query and no change to pageParams.
            if (billNumberIDList.Count == 0)
                return null;
            // Ids are joined with commas, for example [5, 9] becomes "5,9".
            string ids = string.Join(",", billNumberIDList);

            // These assignments change the controller's own pageParams, which were set up in
            // Initialize. Later reads of pageParams on this instance will see detail mode and
            // these ids.
            base.pageParams.IsDetail = true;
            base.pageParams.IDs = ids;
            // The int from the client is cast straight to the BillType enum before the provider
            // reads it.
            base.pageParams.BillType = (BillType)billType;
            base.pageParams.PID = pid;
            base.pageParams.Remarks = remarks;

            // A new provider is built from the updated pageParams, and its QueryData gives the
            // detail rows returned to the caller.
            var result = new SelectSourceBillDataProvider(pageParams).QueryData;
            return result;
        }
    }
}
