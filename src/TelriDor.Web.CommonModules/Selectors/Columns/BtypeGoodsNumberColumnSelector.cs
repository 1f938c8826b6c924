/*
 * Prepares the view context for a page that selects stock lots of one product for a given
 * outsourcing unit. Initialize works out an effective costing value. It starts from the user
 * setting and, when that is 4, uses the product's own value from GetPtypeCosting. From that value
 * it derives the title, the ifcosting flag and several visibility flags. It then reads the
 * product's unit names through GetPTypeUnits, copies the page parameters into the context and
 * registers a BtypeGoodsNumberColumnSelectorDataProvider as the grid source. Both helpers open
 * their own database context and dispose of it before returning.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class BtypeGoodsNumberColumnSelector : ParamsPagerController<BtypeGoodsNumberColumnSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            int costing = UserConfigSetting.Costing;
            // A global costing of 4 defers to the product, so the product's CostingMethod replaces
            // it and every later check uses the product's value.
            if (UserConfigSetting.Costing == 4)
            {
                costing = GetPtypeCosting(this.pageParams.PID);
            }
            // Costing 0, or an explicit "goodsnumber" request, takes the first branch, where
            // ifcosting is true whichever title is chosen. In the else branch, only costing 2 sets
            // it to false.
            if (costing == 0 || this.pageParams.IsSelectGoodsNumber == "goodsnumber")
            {
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    this.Context["Title"] = "【批号选择】";
                    this.Context["ifcosting"] = true;
                }
                else
                {
                    this.Context["Title"] = "【批次选择】";
                    this.Context["ifcosting"] = true;
                }
            }
            else
            {
                this.Context["Title"] = "【批次选择】";
                if (costing == 2)
                {
                    this.Context["ifcosting"] = false;
                }
                else
                    this.Context["ifcosting"] = true;
            }
            this.Context["IfCostingThree"] = costing == 3;
            this.Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            // Cargo-space columns show only when cargo management is on and the effective costing
            // is 3 or 0.
            this.Context["IfUseCargo"] = ((costing == 3 || costing == 0) && UserConfigSetting.mngcargospace);
            this.Context["PtypeName"] = "商品：" + SelectorUtilsService.GetBaseInfoFullName("bas_ptype", string.Empty, "pid", this.pageParams.PID);
            this.Context["BtypeName"] = "委外加工单位：" + SelectorUtilsService.GetBaseInfoFullName("bas_btype", string.Empty, "bid", this.pageParams.DealBID);

            IHashObjectList units = GetPTypeUnits(this.pageParams.PID, this.pageParams.MUID);
            // The rate stays 1 and is written back to pageParams.UnitRate, so the unitrate context
            // entry and the provider built below both see 1. For example, a base unit "pcs"
            // renders as "基本单位：pcs=1pcs".
            decimal rate = 1;
            // Only the first returned row is read, and a missing base unit name falls back to
            // "pcs" through GetValue's default.
            string baseUnitName = units[0].GetValue<string>("baseunitname", "pcs");
            this.Context["PtypeUnit"] = "基本单位：" + baseUnitName + "=" + rate + baseUnitName;
            this.Context["type"] = "库存";
            this.pageParams.UnitRate = rate;

            this.Context["dealbid"] = this.pageParams.DealBID;
            this.Context["pid"] = this.pageParams.PID;
            this.Context["sid"] = this.pageParams.SID;
            this.Context["itemid"] = this.pageParams.ItemId;
            this.Context["iscombined"] = this.pageParams.IsCombined;
            this.Context["billtypeid"] = this.pageParams.BillType;
            this.Context["unitrate"] = this.pageParams.UnitRate;
            this.Context["ifuseproducedate"] = UserConfigSetting.IfUseProduceDate;
            this.Context["ifusevaliddate"] = UserConfigSetting.IfUseValidDate;
            this.Context["ifusegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;
            if (ApplicationSetting.CheckCanSerial() || ApplicationSetting.GetEdition() == "6")
            {
                this.Context["ExplainVisible"] = true;
            }
            else
                this.Context["ExplainVisible"] = false;

            this.Context["costReplace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
            this.Context["DateNow"] = UserConfigSetting.NowDate;
            this.Context["mulcheckvisible"] = pageParams.IsMult && !pageParams.IsEntryCode;
            this.Context["sqtyvisible"] = (UserConfigSetting.DoubleUnit && pageParams.BillType != BillType.产品组装单 && pageParams.BillType != BillType.产品拆卸单);
            this.Context["nowx"] = false;
            // Built from the same pageParams after UnitRate has been set to 1 above.
            this.Context["GoodsNumberDataSource"] = new BtypeGoodsNumberColumnSelectorDataProvider(this.pageParams);
            // Reads ifcosting back out of the context, so it must stay after the branches above,
            // each of which stores a bool there.
            this.Context["IsShowFloat"] = ((bool)this.Context["ifcosting"]) && UserConfigSetting.DoubleUnit;
        }
        /// <summary>
        /// 查询商品的核算方式
        /// </summary>
        public int GetPtypeCosting(int PID)
        {
            // Returns the CostingMethod of the Bas_PType row with this PID. The value is converted
            // with Convert.ToInt32, so the column must hold something convertible to int.
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlParameters = new SqlDbParameters();
                sqlParameters.Add("@PID", PID);
                IHashObject sqlObject = dbContext.SelectFirstRow(@"SELECT CostingMethod FROM Bas_PType WHERE PID=@PID", sqlParameters);
                return System.Convert.ToInt32(sqlObject["CostingMethod"]);
            }
        }
        /// <summary>
        /// With MUID 0, returns the product's base and stock unit names with their rates. Otherwise
        /// returns the unit whose UId equals MUID, with that unit's rate in both the BaseRate and
        /// StockRate columns next to the product's base unit name.
        /// </summary>
        protected IHashObjectList GetPTypeUnits(int PID, int MUID)
        {
            using (IDbContext dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "";
                SqlDbParameters sqlParameters = new SqlDbParameters();

                if (MUID == 0)
                {
                    // The assist table is inner-joined on both the base and the stock unit. A
                    // product missing either assist row therefore returns no rows, even though the
                    // stock unit name itself is only left-joined.
                    sql = @"SELECT bpua.UnitRate AS BaseRate,BU.FullName AS BaseUnitName,stpua.UnitRate AS StockRate,STU.FullName AS StockUnitName FROM Bas_PType P
                                INNER JOIN Bas_PType_Unit BU ON P.BaseUnitId=BU.UId
                                LEFT JOIN Bas_PType_Unit STU ON P.StockUnitId=STU.UId
                                INNER JOIN dbo.Bas_PType_Unit_Assist bpua ON bpua.PID = P.PID AND bpua.UId = P.BaseUnitId
                                INNER JOIN dbo.Bas_PType_Unit_Assist stpua ON stpua.PID = P.PID AND stpua.UId = P.StockUnitId
                                WHERE P.PID = @PID ";
                    sqlParameters.Add("@PID", PID);
                }
                else
                {
                    sql = @" SELECT PUA.UnitRate AS BaseRate,PA.FullName AS BaseUnitName, PUA.UnitRate AS StockRate,PU.FullName AS StockUnitName 
                             FROM Bas_PType P
                            INNER JOIN Bas_PType_Unit PA ON PA.UId=P.BaseUnitId 
                            INNER  JOIN Bas_PType_Unit_Assist PUA ON P.PID=PUA.PID
                            INNER JOIN Bas_PType_Unit PU ON PU.UId=PUA.UId
                                WHERE P.PID = @PID AND PU.UID=@MUID";
                    sqlParameters.Add("@PID", PID);
                    sqlParameters.Add("@MUID", MUID);
                }
                return dbContext.Select(sql, sqlParameters);
            }
        }
    }
}
