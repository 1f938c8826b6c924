/*
 * Prepares the workshop batch and goods-number selector. It first settles the costing method,
 * using the product's own CostingMethod from Bas_PType when the global Costing is 4, and from that
 * sets the title, costing and cargo flags. It then looks up the product and workshop names and the
 * product's units, fixes the unit rate at 1, and copies parameters and settings into the script
 * context. Finally it hands pageParams to WtypeGoodsNumberColumnSelectorDataProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.DbConnection;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class WtypeGoodsNumberColumnSelector : ParamsPagerController<WtypeGoodsNumberColumnSelectorPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            int ptypecostingmethod = UserConfigSetting.Costing;
            if (UserConfigSetting.Costing == 4)
            {
                // Only in this mode does the per-product method override the global setting;
                // otherwise the product row is not read.
                ptypecostingmethod = GetPtypeCosting(pageParams.PID);
            }

            //判断表格标题
            if (ptypecostingmethod == (int)ConstantsCosting.GrassCostingMethodHz.MethodHaveGn || pageParams.IsSelectGoodsNumber == "goodsnumber")
            {
                // In the goods-number branch, ifcosting is always true and only the title depends
                // on IfUseGoodsNumber. An explicit request through IsSelectGoodsNumber enters this
                // branch even when the costing method differs.
                if (UserConfigSetting.IfUseGoodsNumber)
                {
                    Context["Title"] = "【批号选择】";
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

                // Outside the goods-number branch, only MethodDateMultiUnit turns ifcosting off.
                if (ptypecostingmethod == (int)ConstantsCosting.GrassCostingMethodHz.MethodDateMultiUnit)
                    Context["ifcosting"] = false;
                else
                    Context["ifcosting"] = true;
            }
            Context["IfCostingThree"] = ptypecostingmethod == (int)ConstantsCosting.GrassCostingMethodHz.MethodSingleBatch;




            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;//辅助核算
            // Cargo selection needs cargo management switched on and a costing method of either
            // MethodSingleBatch or 0.
            Context["IfUseCargo"] = (ptypecostingmethod == (int)ConstantsCosting.GrassCostingMethodHz.MethodSingleBatch || 0 == ptypecostingmethod) && UserConfigSetting.mngcargospace;//启用货位，销售订单货位指定
            Context["PtypeName"] = "商品：" + SelectorUtilsService.GetBaseInfoFullName("bas_ptype", "", "pid", pageParams.PID); //商品名称
            Context["WtypeName"] = "车间：" + SelectorUtilsService.GetBaseInfoFullName("bas_workshop", "", "wid", pageParams.WID); //车间名称


            // Only the first row of the unit query is read, and its base unit name falls back to
            // pcs.
            IHashObjectList list = GetPTypeUnits(pageParams.PID, pageParams.MUID);
            // The rate is fixed at 1, so the caption always reads as an identity; for example, a
            // base unit of box gives 基本单位：box=1box.
            decimal baserate = 1;
            string baseunitname = list[0].GetValue("baseunitname", "pcs");
            Context["PtypeUnit"] = "基本单位：" + baseunitname + "=" + baserate + baseunitname;//以基本单位显示

            Context["type"] = "库存";
            // UnitRate is overwritten before the data provider is built from pageParams at the end
            // of Initialize, so the provider sees the base rate 1.
            pageParams.UnitRate = baserate;
            Context["wid"] = pageParams.WID;
            Context["pid"] = pageParams.PID;
            Context["sid"] = pageParams.SID;
            Context["itemid"] = pageParams.ItemId;
            Context["iscombined"] = pageParams.IsCombined;
            Context["billtypeid"] = pageParams.BillType;
            Context["unitrate"] = pageParams.UnitRate;
            Context["ifuseproducedate"] = UserConfigSetting.IfUseProduceDate;//使用生产日期
            Context["ifusevaliddate"] = UserConfigSetting.IfUseValidDate;//是使用有效期
            Context["ifusegoodsnumber"] = UserConfigSetting.IfUseGoodsNumber;//使用批号
            if (ApplicationSetting.CheckCanSerial() || ApplicationSetting.GetEdition() == ConstantsItem.ErpEdition.OEM)
                Context["ExplainVisible"] = true;//查看流水显示隐藏
            else
                Context["ExplainVisible"] = false;
            Context["costReplace"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";//成本价替换
            Context["DateNow"] = UserConfigSetting.NowDate;//系统当前系统时间
            Context["mulcheckvisible"] = pageParams.IsMult && !pageParams.IsEntryCode; //乘积
            // The second quantity is shown when double units are on, except for assembly orders
            // and item assembly outbound.
            Context["sqtyvisible"] = UserConfigSetting.DoubleUnit && pageParams.BillType != BillType.AssemblyOrder && pageParams.BillType != BillType.ItemAssemblyOutbound;


            Context["nowx"] = false;
            Context["GoodsNumberDataSource"] = new WtypeGoodsNumberColumnSelectorDataProvider(pageParams);
            // Reads back ifcosting, which every branch of the title logic above has set, so the
            // cast always finds a bool.
            Context["IsShowFloat"] = ((bool)Context["ifcosting"] && UserConfigSetting.DoubleUnit);
        }

        /// <summary>
        /// 获取商品单据核算方式
        /// </summary>
        /// <param name="PID">商品ID</param>
        /// <returns></returns>
        public int GetPtypeCosting(int PID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //获取核算方式
                SqlDbParameters dbParams = new SqlDbParameters();
                dbParams.Add("@PID", PID);
                // Takes the CostingMethod of the first matching product row and converts it to
                // int.
                IDictionary<string, object> dr = dbContext.SelectFirstRow("SELECT CostingMethod FROM Bas_PType WHERE PID=@PID", dbParams);
                return Convert.ToInt32(dr["CostingMethod"]);
            }
        }

        protected IHashObjectList GetPTypeUnits(int PID, int MUID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = "";
                SqlDbParameters dbParams = new SqlDbParameters();
                // MUID 0 returns the base and stock unit rates and names. Any other MUID returns
                // the base unit name together with the rate and name of that unit, which fill both
                // the base and stock rate columns.
                if (MUID == 0)
                {
                    //基本单位及库存单位
                    sql = @"SELECT bpua.UnitRate AS BaseRate,BU.FullName AS BaseUnitName,stpua.UnitRate AS StockRate,STU.FullName AS StockUnitName FROM Bas_PType P
                                INNER JOIN Bas_PType_Unit BU ON P.BaseUnitId=BU.UId
                                LEFT JOIN Bas_PType_Unit STU ON P.StockUnitId=STU.UId
                                INNER JOIN dbo.Bas_PType_Unit_Assist bpua ON bpua.PID = P.PID AND bpua.UId = P.BaseUnitId
                                INNER JOIN dbo.Bas_PType_Unit_Assist stpua ON stpua.PID = P.PID AND stpua.UId = P.StockUnitId
                                WHERE P.PID = @PID ";
                    dbParams.Add("@PID", PID);
                }
                else//单据单位及库存单位
                {
                    sql = " SELECT PUA.UnitRate AS BaseRate,PA.FullName AS BaseUnitName, PUA.UnitRate AS StockRate,PU.FullName AS StockUnitName \r\n                             FROM Bas_PType P\r\n                            INNER JOIN Bas_PType_Unit PA ON PA.UId=P.BaseUnitId \r\n                            INNER  JOIN Bas_PType_Unit_Assist PUA ON P.PID=PUA.PID\r\n                            INNER JOIN Bas_PType_Unit PU ON PU.UId=PUA.UId\r\n                                WHERE P.PID = @PID AND PU.UID=@MUID";
                    dbParams.Add("@PID", PID);
                    dbParams.Add("@MUID", MUID);
                }
                return dbContext.Select(sql, dbParams);
            }
        }
    }
}
