/*
 * Prepares the batch or goods-number selector page. Initialize works out the costing method in
 * effect: the global setting, or the product's own method when the setting is 4. It then fills
 * Context with titles, visibility flags, product and warehouse names and a unit label, and finally
 * passes pageParams to GoodsNumberColumnSelectorDataProvider. GetPTypeUnits supplies the unit
 * names and rates, and the chosen rate is written into pageParams.UnitRate before the provider is
 * built. GetPtypeCosting and GetPTypeUnits each open their own database context through
 * IocInstance and dispose it on return.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Web;

using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;

using TelriDor.DbConnection;
using TelriDor.Web.Core;
using TelriDor.Web.Logger;
using JalviTec.ORM;

using TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    /// <summary>
    /// Initialize is the only method here that writes Context. The other two methods only read
    /// product data and are called from Initialize.
    /// </summary>
    public class GoodsNumberColumnSelector : ParamsPagerController<GoodsNumberColumnSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // Costing 4 means the costing method is set per product, so the product's own method
            // replaces the global one.
            int costing = UserConfigSetting.Costing;
            if (UserConfigSetting.Costing == 4)
            {
                // Worked case: with Costing 4 and a product method of 2, the title is the batch
                // title, ifcosting is false, IfCostingThree and IfUseCargo are false, and
                // IsShowFloat ends up false.
                costing = GetPtypeCosting(pageParams.PID);
            }

            // Costing 0, or an explicit goods-number request, uses batch-number titles and always
            // shows cost.
            if (costing == 0 || pageParams.IsSelectGoodsNumber == "goodsnumber")
            {
                // Both branches set ifcosting to true and differ only in the title. With goods
                // numbers on, the batch title is used only for sale orders when allowpopbatch is
                // set.
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    Context["Title"] = "【批号选择】";
                    if (pageParams.BillType == BillType.SALEORDER_VCHTYPE && UserConfigSetting.allowpopbatch)
                    {
                        Context["Title"] = "【批次选择】";
                    }

                    Context["ifcosting"] = true;
                }
                else
                {
                    Context["Title"] = "【批次选择】";
                    Context["ifcosting"] = true;
                }
            }
            else
            {
                Context["Title"] = "【批次选择】";
                if (costing == 2)
                {
                    // Cost is hidden for costing method 2.
                    Context["ifcosting"] = false;
                }
                else
                {
                    Context["ifcosting"] = true;
                }
            }

            // Cargo-space selection needs costing 3 or 0 and the mngcargospace setting. For
            // example, costing 1 hides it even when mngcargospace is on.
            Context["IfCostingThree"] = costing == 3;
            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;//是否有使用属性
            Context["IfUseCargo"] = (costing == 3 || costing == 0) && UserConfigSetting.mngcargospace;

            // Each name is looked up by id in its base table and prefixed with a fixed label. PID
            // and KID are used exactly as the caller passed them.
            Context["PtypeName"] = "商品：" + SelectorUtilsService.GetBaseInfoFullName("bas_ptype", string.Empty, "pid", pageParams.PID);
            Context["KtypeName"] = "仓库：" + SelectorUtilsService.GetBaseInfoFullName("bas_stock", string.Empty, "kid", pageParams.KID);

            // A null filter becomes an empty string, so the page always receives a string.
            Context["bindFilter"] = pageParams.Filter ?? "";//加这个判断是因为一个是表单中传值的 一个是页面url中传值的

            // If the given MUID is not a unit of this product, the product's default units are
            // used instead. ptypeUnit[0] assumes that fallback returns at least one row.
            var ptypeUnit = GetPTypeUnits(pageParams.PID, pageParams.MUID);
            if (ptypeUnit.Count == 0)
            {
                ptypeUnit = GetPTypeUnits(pageParams.PID, 0);
            }
            string unitName = "";
            decimal unitRate = 1M;
            // The base unit name always comes from the first row, whichever MUID query produced
            // it. "pcs" is the default value passed in for a missing column.
            var baseUnitName = ptypeUnit[0].GetValue<string>("baseunitname", "pcs");

            // Each case group reads a different name and rate pair from the same first row: sale,
            // buy, stock or base. When the MUID query matched, all four rates are that unit's
            // rate, so the bill type changes only the label.
            switch (pageParams.BillType)
            {
                case BillType.SALE_VCHTYPE:
                case BillType.SALEBACK_VCHTYPE:
                case BillType.SALEGOODS_EXCHANGE_VCHTYPE:
                case BillType.销售问题:
                case BillType.SALEORDER_VCHTYPE:
                case BillType.RETAILSALE_VCHTYPE:
                    unitName = ptypeUnit[0].GetValue<string>("saleunitname", "pcs");
                    // The rate is formatted with "0.########" to drop trailing zeros before
                    // conversion. For example, 12.50000000 becomes 12.5, shown as "unit=12.5pcs".
                    unitRate = Convert.ToDecimal(ptypeUnit[0].GetValue<decimal>("salerate", 1M).ToString("0.########")).ToTranslateRateDecimal();
                    Context["PtypeUnit"] = "销售单位：" + unitName + "=" + unitRate + baseUnitName;
                    Context["type"] = "销售";
                    // The data provider is created from pageParams further down, after this
                    // assignment, so it is given this converted rate.
                    pageParams.UnitRate = unitRate;
                    break;
                case BillType.BUYBACK_VCHTYPE:
                case BillType.BUY_VCHTYPE:
                case BillType.BUYGOODS_EXCHANGE_VCHTYPE:
                case BillType.BUYORDER_VCHTYPE:
                    unitName = ptypeUnit[0].GetValue<string>("buyunitname", "pcs");
                    unitRate = Convert.ToDecimal(ptypeUnit[0].GetValue<decimal>("buyrate", 1M).ToString("0.########")).ToTranslateRateDecimal();
                    Context["PtypeUnit"] = "采购单位：" + unitName + "=" + unitRate + baseUnitName;
                    Context["type"] = "采购";
                    pageParams.UnitRate = unitRate;
                    break;
                case BillType.OTHEROUTBILL_VCHTYPE:
                case BillType.OTHERINBILLL_VCHTYPE:
                case BillType.生产补料:
                case BillType.ALLOT_VCHTYPE:
                case BillType.调整出库:
                case BillType.调整入库:
                case BillType.生产退料:
                case BillType.生产领料:
                case BillType.虚拟生产领料单:
                    unitName = ptypeUnit[0].GetValue<string>("stockunitname", "pcs");
                    unitRate = Convert.ToDecimal(ptypeUnit[0].GetValue<decimal>("stockrate", 1M).ToString("0.########")).ToTranslateRateDecimal();
                    Context["PtypeUnit"] = "库存单位：" + unitName + "=" + unitRate + baseUnitName;
                    Context["type"] = "库存";
                    pageParams.UnitRate = unitRate;
                    break;
                // These bill types use the base unit and show no unit label.
                case BillType.虚拟生产装配:
                case BillType.生产装配单:
                case BillType.入库盘点单:
                case BillType.期初数量录入:
                case BillType.销售合同:
                case BillType.采购申请:
                case BillType.费用合同:
                    unitName = ptypeUnit[0].GetValue<string>("baseunitname", "pcs");
                    unitRate = Convert.ToDecimal(ptypeUnit[0].GetValue<decimal>("baserate", 1M).ToString("0.########")).ToTranslateRateDecimal();
                    Context["PtypeUnit"] = "";
                    Context["type"] = "库存";
                    pageParams.UnitRate = unitRate;
                    // Bill types not listed keep unitName empty, unitRate at 1, and
                    // pageParams.UnitRate unchanged, and they set no PtypeUnit or type.
                    break;
            }



            Context["kid"] = pageParams.KID;
            Context["pid"] = pageParams.PID;
            Context["bid"] = pageParams.BID;
            Context["sid"] = pageParams.SID;

            Context["cargoid"] = pageParams.CargoId;
            Context["itemid"] = pageParams.ItemId;
            Context["iscombined"] = pageParams.IsCombined;
            Context["billtypeid"] = pageParams.BillType;

            // Reads pageParams.UnitRate, so an unlisted bill type passes on whatever rate the
            // caller supplied.
            Context["unitrate"] = pageParams.UnitRate;
            // Virtual quantity is shown only for ALLOT_VCHTYPE bills under costing 3, and only
            // with AllotShowVirtualQty on.
            Context["showvirtualqty"] = UserConfigSetting.AllotShowVirtualQty && costing == 3 && pageParams.BillType == BillType.ALLOT_VCHTYPE;
            Context["ifuseproducedate"] = UserConfigSetting.IfUseProduceDate;
            Context["ifusevaliddate"] = UserConfigSetting.IfUseValidDate;
            Context["ifusegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;

            // Uses the same condition as the sale-blocking check below, so the explanation is
            // visible in exactly the setups where blocking can apply.
            if (ApplicationSetting.CheckCanSerial() || ApplicationSetting.GetEdition() == "6")
            {
                Context["ExplainVisible"] = true;
            }
            else
            {
                Context["ExplainVisible"] = false;
            }


            // Without the cost-price permission, cost is masked as ****.
            Context["costReplace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            
            Context["DateNow"] = UserConfigSetting.NowDate;

            // This is the default for every case; only the nested check below sets it to true.
            Context["IfSale"] = false;//不禁售



            // Expired-goods sale blocking applies only in serial-capable or edition "6" setups,
            // and only to outbound sale-like bill types.
            if (ApplicationSetting.CheckCanSerial() || ApplicationSetting.GetEdition() == "6")
            {
                if (UserConfigSetting.InvalidGoodsForbidSale == true)
                {
                    if (pageParams.BillType == BillType.SALE_VCHTYPE || pageParams.BillType == BillType.RETAILSALE_VCHTYPE || pageParams.BillType == BillType.虚拟销售订单 || pageParams.BillType == BillType.SALEGOODS_EXCHANGE_VCHTYPE || pageParams.BillType == BillType.虚拟销售出库 || pageParams.BillType == BillType.生产装配单)
                    {
                        Context["IfSale"] = true;  //禁售
                    }
                }
            }


            // The multi-select checkbox needs IsMult and is hidden whenever IsEntryCode is set,
            // even in multi-select mode.
            Context["mulcheckvisible"] = pageParams.IsMult && !pageParams.IsEntryCode;
            // The second-quantity column needs DoubleUnit and is hidden for 虚拟生产装配 and 生产装配单.
            Context["sqtyvisible"] = UserConfigSetting.DoubleUnit && (pageParams.BillType != BillType.虚拟生产装配 && pageParams.BillType != BillType.生产装配单);
            Context["nowx"] = false;
            // Built after every change to pageParams above, including UnitRate and IsZero-free
            // unit handling, so it receives the final parameter values.
            Context["GoodsNumberDataSource"] = new GoodsNumberColumnSelectorDataProvider(pageParams);


            // Reads ifcosting back from Context; every branch above sets it, so the cast has a
            // value.
            Context["IsShowFloat"] = (bool)Context["ifcosting"] && UserConfigSetting.DoubleUnit;
        }

        /// <summary>
        /// Reads CostingMethod from the first row for the product and converts it to int.
        /// Initialize calls this only when the global Costing is 4.
        /// </summary>
        public int GetPtypeCosting(int PID)
        {
            using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                String sql = @"SELECT CostingMethod FROM Bas_PType WHERE PID=@PID";
                parameters.Add("@PID", PID);

                return Convert.ToInt32(context.SelectFirstRow(sql, parameters, null, null, CommandType.Text, false)["CostingMethod"]);
            }
        }


    /// <summary>
    /// With MUID 0, returns base, sale, buy and stock units and rates from the product. Otherwise
    /// all four are reported as the single unit MUID, with its rate.
    /// </summary>
    protected IHashObjectList GetPTypeUnits(int PID, int MUID)
    {
        using (IDbContext context = IocInstance.Resolve<IDbContextFactory>().Create())
        {
            string sql = "";
            SqlDbParameters parameters = new SqlDbParameters();
            // MUID 0 selects the product's configured base, sale, buy and stock units. Any other
            // value asks for that single unit of the product.
            if (MUID == 0)
            {
                // Every rate comes from an inner join on Bas_PType_Unit_Assist. A product with no
                // assist row for its base, sale, buy or stock unit therefore yields no row, even
                // though the sale, buy and stock names are left-joined.
                sql = @"SELECT bpua.UnitRate AS BaseRate,BU.FullName AS BaseUnitName,spua.UnitRate AS SaleRate,SU.FullName AS SaleUnitName,bupua.UnitRate AS BuyRate,BUU.FullName AS BuyUnitName,stpua.UnitRate AS StockRate,STU.FullName AS StockUnitName FROM Bas_PType P
                                INNER JOIN Bas_PType_Unit BU ON P.BaseUnitId=BU.UId
                                LEFT JOIN Bas_PType_Unit SU ON P.SaleUnitId=SU.UId
                                LEFT JOIN Bas_PType_Unit BUU ON P.BuyUnitId=BUU.UId
                                LEFT JOIN Bas_PType_Unit STU ON P.StockUnitId=STU.UId
                                INNER JOIN dbo.Bas_PType_Unit_Assist bpua ON bpua.PID = P.PID AND bpua.UId = P.BaseUnitId
                                INNER JOIN dbo.Bas_PType_Unit_Assist spua ON spua.PID = P.PID AND spua.UId = P.SaleUnitId
                                INNER JOIN dbo.Bas_PType_Unit_Assist bupua ON bupua.PID = P.PID AND bupua.UId = P.BuyUnitId
                                INNER JOIN dbo.Bas_PType_Unit_Assist stpua ON stpua.PID = P.PID AND stpua.UId = P.StockUnitId
                                WHERE P.PID = @PID ";
                parameters.Add("@PID", PID);
            }
            else
            {
                    // The base unit name still comes from the product's base unit, while every
                    // rate and the other three names come from the MUID unit. If MUID is not among
                    // the product's assist units, the result is empty, which triggers the MUID 0
                    // retry in Initialize.
                    sql = @" SELECT PUA.UnitRate AS BaseRate,PA.FullName AS BaseUnitName, PUA.UnitRate AS SaleRate,PU.FullName AS SaleUnitName, PUA.UnitRate AS BuyRate,PU.FullName AS BuyUnitName, PUA.UnitRate AS StockRate,PU.FullName AS StockUnitName 
                             FROM Bas_PType P
                            INNER JOIN Bas_PType_Unit PA ON PA.UId=P.BaseUnitId 
                            INNER  JOIN Bas_PType_Unit_Assist PUA ON P.PID=PUA.PID
                            INNER JOIN Bas_PType_Unit PU ON PU.UId=PUA.UId
                                WHERE P.PID = @PID AND PU.UID=@MUID";
                parameters.Add("@PID", PID);
                parameters.Add("@MUID", MUID);
            }

            // Returns every matching row as a list; Initialize reads only the first.
            return context.Select(sql, parameters);
        }
        }

    }
}
