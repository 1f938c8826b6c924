/*
 * Drives the dialog that lists ask-price bills in a header grid and their lines in a detail grid.
 * InitializeContext puts the date range, grid column options, currencies, the customer or supplier
 * mode and the order state dropdown into Context. Initialize then reads the date range back from
 * Context to build the header data provider, and sets up the detail provider with no bill number.
 * The remaining methods serve the load URL, the auditing flow check and the currency list, and
 * report the page identity and a fixed config mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class LoadAskPriceBill : SelectBillBaseController<LoadAskPriceBillPageParam>, IPageIdentity
    {
        public override void Initialize()
        {
            base.Initialize();
            // StartDate and EndDate are keys that InitializeContext adds, so they must already be
            // in Context here. The first query covers unaudited bills (IfAudit 0) in order states
            // 1 and 3, the same two states that OrderState marks as selected.
            var loadAskPriceBillPagerDataSourceProvider= new LoadAskPriceBillPagerDataSourceProvider(new LoadAskPriceBillQueryParams()
            {
                IfAudit = 0,
                SID = pageParams.SID,
                DID = pageParams.DID.ToString(),
                BillProperty = pageParams.BillProperty,
                StartDate = Context["StartDate"].ToString(),
                EndDate = Context["EndDate"].ToString(),
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                CID = pageParams.Cid,
                OrderState="1,3"
            });
            Context["RequestPagerDataSource"] = loadAskPriceBillPagerDataSourceProvider;
            // BillNumberId starts empty, so the detail provider is built without any bill number.
            var loadAskPriceBillDetailPagerDataSourceProvider= new LoadAskPriceBillDetailPagerDataSourceProvider(new LoadAskPriceBillDetailQueryParams()
            {
                OrderBillType = pageParams.OrderBillType,
                BillType = pageParams.BillType,
                BillNumberId = string.Empty
            });
           
            Context["RequestDetailPagerDataSource"] = loadAskPriceBillDetailPagerDataSourceProvider;

            Context["IsFreeItem"] = UserConfigSetting.IsFreeItem;
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            // The value is "LoadAskPriceBill" followed by the order bill type, so each order bill
            // type gets its own value.
            Context["LoadAskPriceBill"] = "LoadAskPriceBill" + pageParams.OrderBillType;
        }

        protected  override void InitializeContext(InitializeContextList item)
        {
            item.AddContext("StartDate",StypeMonthProcSetting.MonthProcDate,false);
            item.AddContext("EndDate", DateTime.Now.FormatCN(), false);
            item.AddContext("StypeVisible", UserConfigSetting.IfSType, false);

            item.AddContext("OrderBillType", (int)pageParams.OrderBillType, false);
            item.AddContext("BillType", (int)pageParams.BillType, false);
            item.AddContext("Cid",pageParams.Cid, false);
            item.AddContext("Currencies", GetCurrencies(), false);
            // Gridtype 4 turns on both columns. Gridtype 1 gives tax only, 2 gives discount only,
            // and any other value gives neither.
            item.AddContext("HasDiscount", UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4,false);
            item.AddContext("HasTax", UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4,false);

            //供应链状态
            var billinfo = ApplicationUtil.CheckBillInfo((int)pageParams.OrderBillType, 2, 4);
            // The bill style string from CheckBillInfo is used only to derive btypelx.
            item.AddContext("btypelx", getBtypeLx(billinfo), false);
            item.AddContext("showDealBID", true, false);
            item.AddContext("BillSettings_UsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay, false);

            var auditstatus = OrderState();

            item.AddContext("OrderState", auditstatus.Items, false);
            item.AddContext("OrderStateValue", auditstatus.DefaultValue, false);
            item.AddContext("OrderStateText", auditstatus.DisplayText, false);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// Returns 2 when no active (IfStopped = 0) auditing flow set with at least one detail row
        /// exists for the given SID and bill type, and 1 when one or more exist.
        /// </summary>
        public int IsExistsAuditingFlow(BillType billtype, int sid)
        {
            string sql = @"SELECT count(billtype)
                                        FROM RE_AuditingFlowSet
                                    WHERE   SID=@SID AND  BillType=@billtype AND IfStopped = 0
                                                    AND EXISTS(SELECT 1 FROM Re_AuditingFlowDetail WHERE Re_AuditingFlowDetail.AuditingID=RE_AuditingFlowSet.AuditingID)";

            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters parameter = new SqlDbParameters();
                parameter.Add("@billtype", billtype);
                parameter.Add("@SID", sid);
                var ret = dbcontext.QueryFirstOrDefault<int>(sql,parameter);
                if (ret == 0)
                {
                    return 2;
                }

                return 1;
            }
        }

        /// <summary>
        /// Items 1 and 3 are added as selected, which matches the "1,3" state filter of the first
        /// header query.
        /// </summary>
        private DropDownItemsModel OrderState()
        {
            var array = new DropDownItemsModel();
            array.AddItem(1, "未成交", true);
            array.AddItem(2, "已成交");
            array.AddItem(3, "部分成交", true);
            return array;
        }

    

        public IHashObjectList GetCurrencies()

        {
            // Lists non-deleted currencies with the highest CID first; InitializeContext stores
            // the result as Currencies.
            var sql = "SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by CID desc";
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                return dbcontext.Select(sql);
            }

        }

        /// <summary>
        /// 我是供应商还是客户
        /// </summary>
        /// <returns>btypelx：1--客户；2--供应商；3--供应商和客户都有</returns>
        private int getBtypeLx(string strBillStyle)
        {
            // When BtypeAll is set, the bill style is ignored and the result is 3.
            if (UserConfigSetting.BtypeAll)
            {
                return 3;
            }
            // B1B2 is tested before B1 because any string containing B1B2 also contains B1. For
            // example, "B2" gives 2, "B1B2" gives 3, and a string with none of these falls back to
            // 1.
            if (strBillStyle.IndexOf("B1B2") >= 0)
            {
                return 3;
            }
            else if (strBillStyle.IndexOf("B1") >= 0)
            {
                return 1;
            }
            else if (strBillStyle.IndexOf("B2") >= 0)
            {
                return 2;
            }
            return 1;
        }

        public override string IdentityID()
        {
            return "LoadAskPriceBill";
        }

        /// <summary>
        /// Always returns one fixed key and value pair.
        /// </summary>
        public override IDictionary<string, string> GetPageConfigID(IList<PageConfigIDEntity> pageConfigID)
        {
            var cfg = new Dictionary<string,string>();
            cfg.Add("510030199","132");
            return cfg;
        }
    }
}
