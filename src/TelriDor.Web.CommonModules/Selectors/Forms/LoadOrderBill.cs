/*
 * Sets up the page that loads order bills into another bill. InitializeContext registers dates,
 * currencies, flags and the B-type kind. Initialize reads StartDate and EndDate back from Context
 * to build the order list and order detail data sources, then hands off to an
 * ILoadOrderBillManager provider for any further binding. Flags for goods numbers, production
 * dates and valid dates depend on both their own setting and the costing mode. The remaining
 * members return the load URL, test for active audit flows, list currencies and choose the column
 * configuration id from the order and target bill types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.FrameWorks;
using JalviTec.ORM;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.LoadOrderBill;
using Galbenia.Web.Script.UI;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class LoadOrderBill : SelectBillBaseController<LoadOrderBillPageParam>, IPageIdentity
    {
        public override void Initialize()
        {
            base.Initialize();
            // Costing modes 0, 2, 3 and 4 count as using accounting. Any other value, such as 1,
            // turns off the goods number, production date and valid date flags below.
            bool IsUseAccounting = UserConfigSetting.Costing == 0
                                || UserConfigSetting.Costing == 2
                                || UserConfigSetting.Costing == 3
                                || UserConfigSetting.Costing == 4;
            // A PQPurchaseBill target never gets this flag, whatever the setting.
            Context["backaffectscompletestatus"] = UserConfigSetting.BackAffectsCompleteStatus && pageParams.BillType != BillType.PQPurchaseBill;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && IsUseAccounting;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && IsUseAccounting;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && IsUseAccounting;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && IsUseAccounting;
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && IsUseAccounting;
            Context["billtype"] = (int)pageParams.BillType;
            Context["IsBuyPQSendBill"] = pageParams.BillType == BillType.PQPurchaseBill;
            Context["IsSaleorder"] = pageParams.OrderBillType == BillType.SALEORDER_VCHTYPE;
            // Sets the quantity column label: the purchase text for PQPurchaseBill, and the order
            // text for every other target.
            Context["qtyname2"] = pageParams.BillType == BillType.PQPurchaseBill ? "采购基本" : "订货";
            // Interpolating the enum writes its name, so a sales order gives
            // "LoadOrderBillSALEORDER_VCHTYPE"; a value without a name would give its number
            // instead.
            Context["LoadOrderBill"] = $"LoadOrderBill{pageParams.OrderBillType}";

            // StartDate and EndDate are read from Context under the keys InitializeContext
            // registers; if either is absent here, ToString on the null entry throws. IfAudit is
            // fixed at 0, and completed orders are always included.
            var provider = new OrderPagerDataSourceProvider(new LoadOrderQueryParams
            {
                IfAudit = 0,
                IsIni = pageParams.IsIni,
                SID = pageParams.SID,
                KID = pageParams.KID,
                DealBID = pageParams.DealBID,
                BID = pageParams.BID,
                BillProperty = pageParams.BillProperty,
                StartDate = Context["StartDate"].ToString(),
                EndDate = Context["EndDate"].ToString(),
                Cid = pageParams.Cid,
                OrderState = pageParams.OrderState,
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                QtyIntroduce = pageParams.QtyIntroduce,
                IsIncludeCompleted = true,
                ARID = pageParams.ARID
            });
            Context["OrderPagerDataSource"] = provider;
            // The detail source starts with an empty BillNumberId, so it is built before any order
            // is chosen. It shares the order type, bill type, order state and remarks with the
            // page.
            Context["OrderDetailPagerDataSource"] = new OrderDetailPagerDataSourceProvider(new LoadOrderDetailQueryParams
            {
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                BillNumberId = string.Empty,
                IsIncludeCompleted = true,
                Remarks = pageParams.Remarks,
                OrderState = pageParams.OrderState
            });
            // The manager is resolved with the page Context and parameters. A null provider ends
            // Initialize here, and since this is the last step, only BindContext is skipped.
            var loadOrderBilProvider = Resolve<ILoadOrderBillManager>(new { Context, pageParams }).CreateProvider();
            if (loadOrderBilProvider == null)
                return;
            loadOrderBilProvider.BindContext();

        }

        protected override void InitializeContext(InitializeContextList item)
        {
            // StartDate is the month processing date and EndDate is today, formatted by FormatCN.
            // These are the defaults Initialize passes to the order query.
            item.AddContext("StartDate", StypeMonthProcSetting.MonthProcDate);
            item.AddContext("EndDate", DateTime.Now.FormatCN());
            item.AddContext("StypeVisible", UserConfigSetting.IfSType);
            item.AddContext("Currencies", GetCurrencies());
            item.AddContext("OrderBillType", (int)pageParams.OrderBillType);
            item.AddContext("BillType", (int)pageParams.BillType);
            
            // The introduce column shows only when sales orders are loaded into a SaleBillStest
            // bill.
            item.AddContext("introduceVisible", pageParams.BillType == BillType.SaleBillStest && pageParams.OrderBillType == BillType.SALEORDER_VCHTYPE);
            item.AddContext("Cid", pageParams.Cid);
            // CheckBillInfo returns a style string for the order bill type, and getBtypeLx maps
            // that string to 1, 2 or 3.
            var BillInfo = ApplicationUtil.CheckBillInfo((int)pageParams.OrderBillType, 2, 4);
            item.AddContext("btypeLx", getBtypeLx(BillInfo));
            item.AddContext("showDealBID", true);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay);
            item.AddContext("IfMultiCode", UserConfigSetting.IfMultiCode);
        }

        /// <summary>
        ///获得对应单据类型的载入路径
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);

        }

        /// <summary>
        /// 判断订单对应的单据是否启用审核流程
        /// </summary>
        /// <returns></returns>
        public int IsExistsAuditingFlow(BillType billtype, int sid)
        {
            #region
            string strSql = @"SELECT count(billtype)
                                        FROM RE_AuditingFlowSet
                                    WHERE   SID=@SID AND  BillType=@billtype AND IfStopped = 0
                                                    AND EXISTS(SELECT 1 FROM Re_AuditingFlowDetail WHERE Re_AuditingFlowDetail.AuditingID=RE_AuditingFlowSet.AuditingID)";
            #endregion
            using (var JxcContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sqlParam = new SqlDbParameters() { { "@billtype", (int)billtype }, { "@SID", sid } };
                int ifExistsAuditing = JxcContext.QueryFirstOrDefault<int>(strSql, sqlParam);
                // Maps the count to a code: 0 gives 2, and any positive count gives 1. Only flows
                // that are not stopped and have at least one Re_AuditingFlowDetail row are
                // counted.
                if (ifExistsAuditing == 0) return 2; //无启用审核流程
                return 1;
            }
        }        

        public IHashObjectList GetCurrencies()
        {
            // Lists non-deleted currencies with the highest CID first; InitializeContext stores
            // the result under Currencies.
            string strSql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (var context = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return context.Select(strSql);
            }
        }
        
        /// <summary>
        ///取购销存类型
        ///strBillStyle:单据信息( B1,B2,B1B2)
        /// </summary>
        private int getBtypeLx(string strBillStyle)
        {
            #region 取购销存类型
            //如果系统单位、客户交易中心和供应商交易中心相同
            if (UserConfigSetting.BtypeAll)
            {
                // When BtypeAll is on, the bill style is not examined at all.
                return 3;//B1B2
            }
            // B1B2 must be tested before B1 because "B1" also occurs inside "B1B2". For example,
            // "B1B2" returns 3, "B2" falls through to 2, and a style containing neither code
            // returns 1.
            if (strBillStyle.IndexOf("B1B2") >= 0)
            {
                return 3;//B1B2
            }
            if (strBillStyle.IndexOf("B1") >= 0)
            {
                return 1;//B1
            }
            if (strBillStyle.IndexOf("B2") >= 0)
            {
                return 2;//B2
            }
            return 1;
            #endregion
        }

        #region IPageIdentity implement

        public override string IdentityID()
        {
            // This identity is fixed for the page and does not depend on the order bill type.
            return "LoadOrderBill";
        }
        #endregion

        /// <summary>
        ///销售订单.订货界面默认列头配置
        /// key:参照类型/值：组件ID
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID( IList<PageConfigIDEntity> pageConfigID)
        {
            // The incoming list is not read. The single entry maps 510030199 to 380 for buy orders
            // and to 372 for every other order type.
            IDictionary<string, string> dict = new Dictionary<string, string>();
            var configId = pageParams.OrderBillType == BillType.BUYORDER_VCHTYPE ? "380" : "372";
            dict.Add("510030199", configId);
            return dict;
        }


        public override string InitConfigId(ConfigIdCreatorEntity entity)
        {
            string configId = base.InitConfigId(entity);
            // The base id survives only when the order type is neither a buy nor a sale order, and
            // "_0" is always appended. For example, a sales order loaded into GoodsOutStest yields
            // "BUYORDER_BUYLOAD_0".
            switch (pageParams.OrderBillType)
            {
                case BillType.BUYORDER_VCHTYPE:
                    if (pageParams.BillType == BillType.PQPurchaseBill) configId = "BUYORDER_PQLOAD";
                    else configId = "BUYORDER_LOAD";
                    break;
                case BillType.SALEORDER_VCHTYPE:
                    if (pageParams.BillType == BillType.GoodsOutStest) configId = "BUYORDER_BUYLOAD";
                    else configId = "SALEORDER_LOAD";
                    break;
            }
            return $"{configId}_0";
        }
    }
}
