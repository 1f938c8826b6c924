/*
 * Backs a paged selector page that shows a product's history of sale quotes or purchase inquiries,
 * switching between the two on pageParams.Flag. Initialize runs the base setup first. It then
 * fills Context with display switches, permission masks, currency data and a
 * BillPtypeAskResponseHistoryPriceProvider built from pageParams, for the page to render. Three
 * web methods serve follow-up calls from the page: resolving a bill's entry URL, checking a
 * floating unit's conversion for a product, and loading the detail lines of one quote or inquiry
 * bill for a given product.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Data;

namespace TelriDor.Web.CommonModules.BillHelper
{
    /// <summary>
    /// 商品历史报价 | 商品历史询价
    /// 2012-10-22
    /// 商品历史报价根据商品查看历史销售报价单
    /// 商品历史询价根据商品查看历史采购询价单
    /// 同时查看此商品供应商或客户的报价
    /// 通过此报价提升为销售|采购单写入当前单据的单据详细信息
    /// </summary>
    public class BillPtypeAskResponseHistoryPrice : ParamsPagerController<BillPtypeAskResponseHistoryPriceParam>
    {
        /// <summary>
        /// Set once in the constructor and used by Initialize and CheckPtypeUnit; no other shown
        /// code assigns it.
        /// </summary>
        public IPublicAppService PublicAppService { get; private set; }

        public BillPtypeAskResponseHistoryPrice()
        {
            PublicAppService = Resolve<IPublicAppService>();
        }

        public override void Initialize()
        {
            // Base setup comes first, because every following line reads pageParams or writes
            // Context.
            base.Initialize();
            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;
            Context["Currencies"] = PublicAppService.GetAccountCurrency();//外币币别
            Context["DataSource"] = new BillPtypeAskResponseHistoryPriceProvider(pageParams);
            // Gridtype picks the grid columns: 2 gives discount only, 1 gives tax only, 4 gives
            // both, and any other value, such as 3, gives neither.
            Context["HasDiscount"] = (UserConfigSetting.Gridtype == 2
                || UserConfigSetting.Gridtype == 4);
            Context["HasTax"] = (UserConfigSetting.Gridtype == 1
                || UserConfigSetting.Gridtype == 4);
            // The value is 3 whenever BtypeAll is set; otherwise it is 1 for the quote side (Flag
            // 1) and 2 for the inquiry side. For example, BtypeAll false with Flag 0 gives 2.
            Context["btypelx"] = UserConfigSetting.BtypeAll ? 3 : (pageParams.Flag == 1 ? 1 : 2);
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            // Goods-number tracking needs both the user setting and the service's costing check.
            // Because && short-circuits, the service is not called at all when the setting is off.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();
            // Flag 1 selects the sale quote view; any other value, including 0, falls to the
            // purchase inquiry view.
            if (this.pageParams.Flag == 1)
            {
                // Prices are masked as **** unless the user holds the sale-price permission; an
                // empty string leaves them visible.
                Context["ReportSettings_Price"] = LimitSetting.LIMIT_CHECKSALEPRICE ? "" : "****";
                Context["Title"] = "商品历史报价";
                Context["BillTypeName"] = "报价类型";
                Context["BillBuyOrSale"] = "销售";
            }
            else
            {
                // The inquiry side checks the cost-price permission instead of the sale-price one.
                Context["ReportSettings_Price"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
                Context["Title"] = "商品历史询价";
                Context["BillTypeName"] = "询价类型";
                Context["BillBuyOrSale"] = "采购";
            }
        }

        /// <summary>
        /// 获取单据入口url并验证权限
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // This is the same call as on the purchase-price page, so both pages resolve bill
            // links the same way.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 库存体系判断，当选择的商品下的传入的单位为浮动单位时， 判断此浮动单位对应的换算率
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="uid"></param>
        [WebMethod]
        public IHashObject CheckPtypeUnit(int pid, int uid)
        {
            return PublicAppService.CheckPtypeUnit(pid, uid);
        }

        /// <summary>
        /// 获取具体商品的报价、询价列表
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="billnumberid"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetAskResponsePricePTypeList(long pid, long billnumberid, BillType billtype, long itemid, DateTime? startdate, DateTime? enddate, string goodsnumber)
        {
            // The factory creates a fresh context for each call, and the using block disposes it
            // once the DataTable is returned.
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // BillTypeOfTable picks the detail table name from billtype, so one query serves
                // every bill type. The INNER JOIN to Bill_AskResponsePriceIndex keeps only lines
                // whose bill has an index row of the same type. The LEFT JOINs add product, user
                // code, item and unit names, which stay null when no match exists. Every row
                // carries the constant Id '-1', the item name has one marker character replaced by
                // '/', and stopped lines (IsStop not 0) are left out.
                var sql = $@"SELECT '-1' as Id,
                                bb.BillType,
                                bb.StartDate,
                                bb.EndDate,
                                bb.PID,
                                bb.UID,
                                bb.SID,
                                bb.MUID,
                                bb.PBUserCodeID,
                                bb.MaxQty,
                                bb.MinQty,
                                bb.MaxMQty,
                                bb.MinMQty,
                                bb.MaxFloatQty,
                                bb.MinFloatQty,
                                bb.Price,
                                bb.MPrice,
                                bb.MaxTotal,
                                bb.MinTotal,
                                bb.NPrice,
                                bb.NMPrice,
                                bb.NMaxTotal,
                                bb.NMinTotal,
                                bb.Discount,
                                bb.DiscountPrice,
                                bb.MDiscountPrice,
                                bb.MaxDiscountTotal,
                                bb.MinDiscountTotal,
                                bb.NDiscountPrice,
                                bb.NMDiscountPrice,
                                bb.NMaxDiscountTotal,
                                bb.NMinDiscountTotal,
                                bb.Tax,
                                bb.TaxPrice,
                                bb.MTaxPrice,
                                bb.MaxTaxTotal,
                                bb.MaxTaxMoney,
                                bb.MinTaxTotal,
                                bb.MinTaxMoney,
                                bb.NTaxPrice,
                                bb.NMTaxPrice,
                                bb.NMaxTaxTotal,
                                bb.NMaxTaxMoney,
                                bb.NMinTaxTotal,
                                bb.NMinTaxMoney,
                                bb.MUnitRate,
                                bb.MUnitMsg,
                                bb.FloatUID,
                                bb.FloatUnitRate,
                                bb.FloatUnitMsg,
                                bb.Remarks,
                                bb.ARType,
                                bb.SplitId,
                                bb.IsGift,
                                bb.GoodsNumber,
                                bb.GoodsCostOrder,
	                            p.UserCode,                    
	                            p.FullName,                    
	                            p.ItemTypeid,
	                            bpi.ItemID,
	                            bpp.PBUsercode,
	                            REPLACE(bpi.FullName,'я','/')  AS itemname,     
	                            dbo.F_Get_PtypeEntryCode(bb.PID,bb.MUID) AS munitcode,  
	                            bpu.FullName as unit,  
	                            bpum.FullName as munit, 
	                            bpuf.FullName AS  floatunit,
                                p.costingmethod,
                                p.ifusegoodsnum
                    FROM dbo.{ BillTypeOfTable.GetDetailTable(billtype)} bb
                    INNER JOIN Bill_AskResponsePriceIndex c on c.BillNumberId = bb.BillNumberId and bb.billtype = c.billtype
                    LEFT JOIN dbo.Bas_PType  p ON p.PID=bb.PID
                    LEFT JOIN dbo.Bas_PType_PBUsercode bpp ON bpp._ID = bb.PBUsercodeID
                    LEFT JOIN dbo.Bas_PType_Item bpi ON bpi.ItemID=bb.ItemID
                    LEFT JOIN dbo.Bas_PType_Unit bpu ON bpu.UID=bb.UID  --基本单位
                    LEFT JOIN dbo.Bas_PType_Unit bpuf ON bpuf.UID=bb.FloatUID   --浮动单位
                    LEFT JOIN dbo.Bas_PType_Unit bpum ON bpum.UID=bb.MUID   --大单位（库存单位、销售单位、采购单位）
                    where bb.BillNumberID = @billNumberID and bb.BillType = @billtype and bb.pid=@pid and bb.itemid=@itemid and bb.goodsnumber=@goodsnumber and bb.IsStop=0";
                // These five names match the @ placeholders in the WHERE clause. Each one must
                // match exactly, so a line comes back only for this bill, bill type, product, item
                // and goods number together.
                var param = new SqlDbParameters();
                param.Add("@billNumberID", billnumberid);
                param.Add("@billtype", billtype);
                param.Add("@pid", pid);
                param.Add("@itemid", itemid);
                param.Add("@goodsnumber", goodsnumber);
                // The result has one row per matching detail line, or is an empty table when
                // nothing matches.
                return context.QueryDataTable(sql, param);
            }
        }

    }
}
