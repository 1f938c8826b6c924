/*
 * Builds the serial comparison column page. Initialize runs Query against a stored procedure to
 * load serial rows, then pushes display flags, captions and the page parameters' names and batch
 * values into the script context. Date and batch-number flags are gated by
 * AllowDateGoodsnumberCosting, which combines the global costing mode with the costing method
 * passed in pageParams. Query sets the SQL parameters shared by both procedures and picks the
 * procedure according to the bill ID.
 */
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class SerialCompareColumnSelector : ParamsPagerController<SerialCompareColumnSelectorPageParam>
    {
        BillType billType;
        public IPublicAppService PublicAppService { get; }

        public SerialCompareColumnSelector()
        {
            // The service is resolved once, when the page object is created.
            PublicAppService = Resolve<IPublicAppService>();
        }

        protected IDbContextFactory DbContextFactory
        {
            // Resolved from the container on every read, so each Query call gets the factory
            // afresh.
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        public override void Initialize()
        {
            base.Initialize();
            billType = pageParams.BillType;
            Context["SerialDataSource"] = Query();
            Context["sysCount"] = new SystemConstants().SYSTEM_Count;

            Context["CostPrice"] = UserConfigSetting.Costing == 3;
            // Batch numbers are used only when the caller asked for them, the global setting is on
            // and AllowDateGoodsnumberCosting allows it.
            Context["IfUseGoodsNumber"] = pageParams.IfUseGoodsNum && UserConfigSetting.IfUseGoodsNumber && AllowDateGoodsnumberCosting();//是否使用批号判断(使用模式及数量)
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && AllowDateGoodsnumberCosting();//生产日期生效
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && AllowDateGoodsnumberCosting();//是否显示有效期
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace && billType == BillType.SALEORDER_VCHTYPE;//是否控制货位,且为销售订单时
            Context["IfUserFreeCustom"] = pageParams.ItemTypeId != -1 && UserConfigSetting.IsFreeItem;//是否启用辅助核算
            //新增订单判断货位是否有成本价
            Context["IfGoodsCostPrice"] = billType == BillType.SALEORDER_VCHTYPE && pageParams.CostingMethod == (int)ConstantsCosting.CostingMethodType.MethodFive && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["usercode"] = pageParams.UserCode;
            Context["fullname"] = pageParams.FullName;
            Context["kfullname"] = pageParams.KFullName;
            Context["cargofullname"] = pageParams.CargoFullName;
            Context["wfullname"] = pageParams.WFullName;
            Context["subcontractbfullname"] = pageParams.SubcontractBFullName;
            Context["itemname"] = pageParams.ItemName;
            Context["goodsnumber"] = pageParams.GoodsNumber;
            Context["producedate"] = pageParams.ProduceDate;
            Context["validdate"] = pageParams.ValidDate;
            Context["costprice"] = pageParams.CostPrice;
            Context["IfCargoFullname"] = UserConfigSetting.mngcargospace && billType == BillType.SALEORDER_VCHTYPE;//是否控制货位,且为销售订单时
            Context["IfKFullname"] = billType == BillType.SALEORDER_VCHTYPE;//是否为销售订单时
            Context["IfWFullname"] = billType == BillType.ProductInbound;  //是否为产品入库时
            Context["IfSubcontractBFullName"] = billType == BillType.SubcontractBuyIn; //是否为委外订加工入库时

            // The caption checks KID first, then WID, and falls back to the subcontract stock
            // caption when both are zero. A page with both KID and WID set therefore shows the
            // book stock caption.
            Context["stockcaption"] = pageParams.KID != 0 ? " 账面库存中" : pageParams.WID != 0 ? "车间库存中" : "委外库存中";
        }

        /// <summary>
        /// 判断是否启用批号核算
        /// </summary>
        /// <returns></returns>
        public bool AllowDateGoodsnumberCosting()
        {
            // Returns false when Costing is 1, or when Costing is 4 and the passed CostingMethod
            // is 1. For example, Costing 4 with CostingMethod 2 returns true, as does Costing 2
            // with any method.
            return UserConfigSetting.Costing != 1 && !(UserConfigSetting.Costing == 4 && pageParams.CostingMethod == 1);
        }



        #region 查询流水
        protected DataTable Query()
        {
            // These parameters are common to both stored procedures; SessionManager.EID supplies
            // the operator.
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@OperatorID", SessionManager.EID);
            dbParams.Add("@InOrOut", pageParams.InOrOut);
            dbParams.Add("@SID", pageParams.SID);
            dbParams.Add("@BillType", pageParams.BillType);
            dbParams.Add("@PID", pageParams.PID);
            dbParams.Add("@KID", pageParams.KID);
            dbParams.Add("@CargoId", pageParams.CargoId);
            dbParams.Add("@WID", pageParams.WID);
            dbParams.Add("@SubcontractBID", pageParams.DealBId);
            dbParams.Add("@ItemId", pageParams.ItemId);
            dbParams.Add("@GoodsNumber", pageParams.GoodsNumber);
            dbParams.Add("@ProduceDate", pageParams.ProduceDate);
            dbParams.Add("@ValidDate", pageParams.ValidDate);
            dbParams.Add("@CostPrice", pageParams.CostPrice);
            dbParams.Add("@Serial", pageParams.Serial);
            dbParams.Add("@Remarks1", pageParams.Remarks1);
            dbParams.Add("@Remarks2", pageParams.Remarks2);
            // The context is disposed when the using block ends, after QueryDataTable has returned
            // its table.
            using (var dbContext = DbContextFactory.Create())
            {//单据ID为-1时,刷新事的单据ID为0是也用流水查询方案
                // A bill ID of -1 or 0, or a stock refresh request, searches the serial flow with
                // Web_SearchSerialCompare and adds the repair property and lend-return fields. Any
                // other bill ID is passed as @BillID to Web_SearchSerialCompareBill, which
                // receives neither of those two fields.
                if (pageParams.BillID == -1 || pageParams.BillID == 0 || pageParams.IfRefreshStockSerial)
                {
                    dbParams.Add("@WxProperty", pageParams.WxProperty);//维修属性 修新机/修处理
                    dbParams.Add("@LendToSaleOrBuy", pageParams.LendToSaleOrBuy);//扩展查询准则带入,为借货归还前是销售或采购
                    return dbContext.QueryDataTable("Web_SearchSerialCompare", dbParams, null, null, CommandType.StoredProcedure);
                }
                else
                {
                    dbParams.Add("@BillID", pageParams.BillID);
                    return dbContext.QueryDataTable("Web_SearchSerialCompareBill", dbParams, null, null, CommandType.StoredProcedure);
                }
            }
        }

        #endregion
    }
}
